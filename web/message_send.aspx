<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.message_send" %>
<%@ Register TagPrefix="gal" TagName="leftmsgbar" Src="leftmsgbar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>发送短消息 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<gal:leftmsgbar id="msgbar" runat="server" />
	<h3>发送短消息</h3>
	<form method="post" action="message_send.aspx">
		<input type="hidden" name="self" value="<%= Server.HtmlEncode(user.Name) %>" />
		<p>收件人：<input type="text" name="recipient" value="<%= Server.HtmlEncode(recipient) %>" /></p>
		<p>标题：<input type="text" name="title" size="50" value="<%= Server.HtmlEncode(title) %>" /></p>
		<p><textarea name="content" rows="8" cols="60"><%= Server.HtmlEncode(content) %></textarea></p>
		<p><input type="submit" value="发送" /> <button type="submit" name="draft" value="draft">存为草稿</button></p>
	</form>
</body>
</html>
