<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.choose_face" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>选择头像 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<h3>论坛头像</h3>
	<div class="faces">
	<% foreach (string file in System.IO.Directory.GetFiles(Server.MapPath("~/uploadfaces/userface"))) { string face = "userface/" + System.IO.Path.GetFileName(file); %>
		<a href="user_chgface.aspx?chgface=1&amp;face=<%= Server.UrlEncode(face) %>&amp;facewidth=32&amp;faceheight=32"><img src="uploadfaces/<%= face %>" alt="<%= face %>" /></a>
	<% } %>
	</div>
</body>
</html>
