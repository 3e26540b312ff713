<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.admin_login" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><%= _TplHeader_.HtmlTitle %></h3>
	<form method="post" action="admin_login.aspx">
		<input type="hidden" name="do_action" value="do_admin_login" />
		<p>管理名：<input type="text" name="admin" /></p>
		<p>密　码：<input type="password" name="password" /></p>
		<% if (isCheckVerifyCode) { %><p>校验码：<input type="text" name="verifycode" size="6" /></p><% } %>
		<p><input type="submit" value="登录后台" /></p>
	</form>
</body>
</html>
