<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_usergroup_alter" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改用户组</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改用户组" />
	<p><a href="admin_usergroup.aspx">返回用户组列表</a></p>
	<form runat="server">
		<p>用户组名称：<asp:TextBox id="title" runat="server" /></p>
		<table class="strategy">
			<tr><th>项</th><th>权限</th><th>设置 (开关项 1 允许 0 不允许)</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><%# Eval("index") %></td><td><%# Eval("name") %></td><td><input type="text" name="strategy<%# Eval("index") %>" value="<%# Server.HtmlEncode(Eval("value").ToString()) %>" size="10" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
