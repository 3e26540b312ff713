<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_sort" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面排序</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="版面排序" />
	<form runat="server">
		<p class="result"><gal:Span id="result" runat="server" /></p>
		<table class="boardsort">
			<tr><th>版面</th><th>排序号</th><th></th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="boardtype" runat="server" /></td><td><gal:Span id="orders" runat="server" /></td><td><gal:Span id="isdisplay" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" value="保存排序" /></p>
	</form>
</body>
</html>
