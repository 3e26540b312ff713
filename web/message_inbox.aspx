<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.message_inbox" %>
<%@ Register TagPrefix="gal" TagName="leftmsgbar" Src="leftmsgbar.ascx" %>
<% bool recycle = Request.QueryString["type"] == "recyclebin"; %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= recycle ? "我的废件箱" : "我收到的短消息" %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<gal:leftmsgbar id="msgbar" runat="server" />
	<h3><%= recycle ? "我的废件箱" : "我收到的短消息" %></h3>
	<form method="post" action="message_inbox.aspx<%= recycle ? "?type=recyclebin" : "" %>">
	<table class="category messages">
		<tr><th>选择</th><th>标题</th><th>发件人</th><th>时间</th></tr>
		<% foreach (Galraria.bbs.Kernel.Message m in InboxMessage) { %>
		<tr class="message<%= m.Flag ? "" : " new" %>"><td><input type="checkbox" name="selection" value="<%= m.ID %>" /></td>
			<td><a href="message_read.aspx?messageid=<%= m.ID %>"><%= Server.HtmlEncode(m.Title) %></a><%= m.Flag ? "" : " <b>新</b>" %></td>
			<td><a href="user_info.aspx?name=<%= Server.UrlEncode(m.Sender) %>"><%= Server.HtmlEncode(m.Sender) %></a></td><td><%= m.Sendtime.ToString("g") %></td></tr>
		<% } %>
	</table>
	<p><input type="submit" name="submit" value="<%= recycle ? "还原" : "删除" %>" /> <input type="submit" name="submit" value="彻底删除" /></p>
	</form>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
