<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_log" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛日志</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="论坛日志" />
	<p><a href="admin_log.aspx">全部</a> | <a href="admin_log.aspx?LogType=1">管理</a> | <a href="admin_log.aspx?LogType=2">删除</a> | <a href="admin_log.aspx?LogType=5">后台登录</a> | <a href="admin_log.aspx?LogType=6">拒绝</a>
		| <a href="admin_log.aspx?action=clear" onclick="return confirm('确定要清空论坛日志吗？')">清空日志</a></p>
	<form method="get" action="admin_log.aspx">
		<p>查找 <input type="text" id="keyword" runat="server" /> 在 <select name="KeyType"><option value="0">全部</option><option value="1">页面</option><option value="2">内容</option><option value="3">IP</option><option value="4">用户</option></select>
			<input type="hidden" name="LogType" value="<%= Server.HtmlEncode(LogType) %>" /><input type="hidden" name="BoardID" value="<%= Server.HtmlEncode(BoardID) %>" /> <input type="submit" value="查找" /></p>
	</form>
	<form runat="server">
		<table class="loglist">
			<tr><th>删除</th><th>操作</th><th>页面</th><th>用户</th><th>IP</th><th>时间</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="remove" runat="server" /></td><td><gal:Span id="action" runat="server" /></td><td><gal:Anchor id="upage" runat="server" /></td>
				<td><gal:Anchor id="name" runat="server" /></td><td><gal:Span id="ip" runat="server" /></td><td><gal:Span id="time" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<gal:Pager id="pager" runat="server" />
		<p><input type="submit" value="删除选中的日志" /> <gal:Span id="result" runat="server" /></p>
	</form>
</body>
</html>
