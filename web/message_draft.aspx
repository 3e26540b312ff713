<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.message_draft" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="gal" TagName="leftmsgbar" Src="leftmsgbar.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>我的草稿箱 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<gal:leftmsgbar id="msgbar" runat="server" />
	<h3>我的草稿箱</h3>
	<p><gal:Span id="result" runat="server" /></p>
	<form method="post" action="message_draft.aspx">
	<table class="category messages">
		<tr><th>选择</th><th>标题</th><th>收件人</th><th>时间</th></tr>
		<% foreach (Galraria.bbs.Kernel.Message m in OutboxMessage) { %>
		<tr class="message"><td><input type="checkbox" name="selection" value="<%= m.ID %>" /></td>
			<td><a href="message_read.aspx?messageid=<%= m.ID %>&amp;draft=1"><%= Server.HtmlEncode(m.Title) %></a></td>
			<td><a href="user_info.aspx?name=<%= Server.UrlEncode(m.Incept) %>"><%= Server.HtmlEncode(m.Incept) %></a></td><td><%= m.Sendtime.ToString("g") %></td></tr>
		<% } %>
	</table>
	<p><input type="submit" name="submit" value="发　送" /> <input type="submit" name="submit" value="丢　弃" /></p>
	</form>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
