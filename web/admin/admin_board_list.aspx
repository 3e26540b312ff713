<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_list" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面总览</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="版面总览" />
	<p><a href="admin_board_add.aspx">添加版面</a> | <a href="admin_board_sort.aspx">版面排序</a></p>
	<table class="boardlist">
		<tr><th>版面</th><th>版主</th><th>主题</th><th>帖子</th><th>操作</th></tr>
		<asp:Repeater id="boardlist" runat="server"><ItemTemplate>
		<tr><td id="indent" runat="server"><gal:Span id="boardtype" runat="server" /></td>
			<td><gal:Span id="boardmaster" runat="server" /></td>
			<td><gal:Span id="topics" runat="server" /></td>
			<td><gal:Span id="posts" runat="server" /></td>
			<td><gal:Anchor id="addboard" runat="server" Text="添加子版面" /> <gal:Anchor id="alter" runat="server" Text="修改" /> <gal:Anchor id="remove" runat="server" Text="删除" />
				<gal:Anchor id="up" runat="server" Text="上移" /> <gal:Anchor id="down" runat="server" Text="下移" /></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
</body>
</html>
