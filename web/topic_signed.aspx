<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic_signed" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>帖子鉴定 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>帖子鉴定</h3>
	<form method="post" action="topic_signed.aspx?topicid=<%= Server.UrlEncode(Get("topicid")) %>&amp;boardid=<%= Server.UrlEncode(Get("boardid")) %>">
		<input type="hidden" name="topicid" value="<%= Server.HtmlEncode(Get("topicid")) %>" />
		<p>鉴定类型：<select name="signedtypeid"><% foreach (string option in mSignTitle) { %><%= option %><% } %></select></p>
		<p class="signedpics"><% foreach (string pic in mSignedPic.Split('&')) { %><img src="<%= mpicPath + pic %>" alt="" /> <% } %></p>
		<p><input type="submit" name="submit" value="鉴定" /></p>
	</form>
</body>
</html>
