<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_usergroup" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>用户组</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="用户组" />
	<p>当前风格：<gal:Span id="skinname" runat="server" /></p>
	<table class="grouplist">
		<tr><th>编号</th><th>图标</th><th>用户组</th><th>状态</th><th>系统组</th><th>操作</th></tr>
		<asp:Repeater id="list" runat="server"><ItemTemplate>
		<tr><td><gal:Span id="groupid" runat="server" /></td><td><gal:Img id="icon" runat="server" alt="" /></td><td><gal:Span id="groupname" runat="server" /></td>
			<td><gal:Span id="enabled" runat="server" /></td><td><gal:Span id="required" runat="server" /></td>
			<td><gal:Anchor id="alter" runat="server" Text="修改" /> <a href="admin_manager_strategy.aspx?roleid=<%# Eval("id") %>">管理权限</a></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
</body>
</html>
