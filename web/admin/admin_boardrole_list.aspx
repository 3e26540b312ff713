<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_boardrole_list" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面的用户组</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="版面的用户组" />
	<p><gal:Anchor id="returnAlter" runat="server" Text="返回版面资料" /></p>
	<form runat="server">
		<table class="rolelist">
			<tr><th>删除</th><th>用户组</th><th>所需经验</th><th>等级</th><th>徽章</th><th>版面权限</th><th>积分策略</th><th>用户组权限</th></tr>
			<asp:Repeater id="memberrolelist" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="delete" runat="server" /></td><td><gal:Span id="rolename" runat="server" /></td><td><gal:Span id="limexp" runat="server" /></td>
				<td><gal:Span id="rank" runat="server" /></td><td><gal:Span id="badge" runat="server" /></td>
				<td><a href="admin_board_strategy.aspx?roleid=<%# Eval("id") %>&amp;boardid=<%# Eval("boardid") %>">查看/编辑</a></td>
				<td><gal:Anchor id="exp_strategy" runat="server" /></td><td><gal:Anchor id="pop_strategy" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" name="submit" value="提 交" /> (删除选中的用户组)</p>
		<p>为版面添加用户组：<select id="rolelist" runat="server" multiple="true" size="6" /> <input type="submit" name="add" value="添加" /></p>
	</form>
</body>
</html>
