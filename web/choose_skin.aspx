<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.choose_skin" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>选择论坛风格 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form method="post" action="choose_skin.aspx">
		<ul class="skins">
		<% foreach (string tpl in System.IO.Directory.GetDirectories(Server.MapPath("templates"))) { foreach (string skin in System.IO.Directory.GetDirectories(System.IO.Path.Combine(tpl, "skins"))) { string value = System.IO.Path.GetFileName(tpl) + "/" + System.IO.Path.GetFileName(skin); %>
			<li><label><input type="radio" name="selected_skin" value="<%= value %>"<%= value == CurrentTemplateName + "/" + CurrentSkinName ? " checked=\"checked\"" : "" %> /> <%= value %></label></li>
		<% } } %>
		</ul>
		<p><input type="submit" value="使用选中的风格" /></p>
	</form>
</body>
</html>
