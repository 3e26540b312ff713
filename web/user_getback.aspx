<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_getback" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>找回密码 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3 class="step"><%= stepheader %></h3>
	<form method="post" action="user_getback.aspx">
		<input type="hidden" name="nextstepmark" value="<%= nextstepmark %>" />
		<input type="hidden" name="identitymark" value="<%= Server.HtmlEncode(identitymark) %>" />
		<p style="display:<%= step1 %>">注册名：<input type="text" name="name" /></p>
		<p style="display:<%= step2 %>">密码问题：<span class="question"><%= Server.HtmlEncode(question) %></span><br />答案：<input type="text" name="answer" /></p>
		<p style="display:<%= step3 %>">新密码：<input type="password" name="newpwd" /> (6-12 位)</p>
		<p><input type="submit" value="下一步" /></p>
	</form>
</body>
</html>
