<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.message_read" %>
<%@ Register TagPrefix="gal" TagName="leftmsgbar" Src="leftmsgbar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= title %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<gal:leftmsgbar id="msgbar" runat="server" />
	<% if (Request.QueryString["draft"] == null) { %>
	<h3 class="title"><%= title %></h3>
	<p><%= direction %> <%= name %> <%= sendtime %></p>
	<div class="content"><%= content %></div>
	<form method="post" action="<%= reply.Length > 0 ? "message_inbox.aspx" : "message_outbox.aspx" %>">
		<p><%= reply %> <input type="hidden" name="selection" value="<%= messageid %>" /><input type="submit" name="submit" value="删除" /></p>
	</form>
	<p><% if (prev_messageid != null) { %><a href="message_read.aspx?messageid=<%= prev_messageid %>">上一条</a><% } %>
		<% if (next_messageid != null) { %><a href="message_read.aspx?messageid=<%= next_messageid %>">下一条</a><% } %></p>
	<% } else { %>
	<h3>修改短消息</h3>
	<form method="post" action="message_read.aspx?messageid=<%= messageid %>&amp;draft=1">
		<input type="hidden" name="send" value="发 送" />
		<p>收件人：<input type="text" name="recipient" value="<%= Server.HtmlEncode(name_nohref) %>" /></p>
		<p>标题：<input type="text" name="title" size="50" value="<%= title %>" /></p>
		<p><textarea name="content" rows="8" cols="60"><%= Server.HtmlEncode(content) %></textarea></p>
		<p><input type="submit" value="发 送" /> <input type="submit" name="draft2" value="存为草稿" /></p>
	</form>
	<% } %>
</body>
</html>
