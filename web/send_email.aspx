<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.send_email" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>发送邀请码</h3>
	<form method="post" action="send_email.aspx?act=send&amp;Code=<%= Server.UrlEncode(Request.QueryString["Code"]) %>">
		<p>发送人：<input type="text" name="From" value="<%= user.IsGuest ? "" : Server.HtmlEncode(user.Name) %>" /></p>
		<p>接收者地址：<input type="text" name="To" /></p>
		<p>主题：<input type="text" name="subject" value="邀请您加入<%= _TplHeader_.BbsName %>" /></p>
		<p>内容：<textarea name="Content" rows="6" cols="60">您的邀请码是 <%= Server.HtmlEncode(Request.QueryString["Code"]) %>，请到 user_reg.aspx 注册。</textarea></p>
		<p><input type="submit" value="发送" /></p>
	</form>
</body>
</html>
