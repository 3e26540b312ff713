<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.prompt" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
	<% if (AutoJump != null && AutoJump.Length > 0) { %><meta http-equiv="refresh" content="5;url=<%= AutoJump %>" /><% } %>
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<div class="prompt">
		<h3><%= Title %></h3>
		<p class="message"><%= Message %></p>
		<ul>
		<% for (int i = 0; i < 10; i++) { if (Links[i, 1] != null) { %>
			<li><a href="<%= Links[i, 1] %>" target="<%= Links[i, 2] %>"><%= Links[i, 0] %></a></li>
		<% } } %>
		<% if (ShowBack) { %><li><a href="javascript:history.go(-1)">返回上一页</a></li><% } %>
		</ul>
	</div>
</body>
</html>
