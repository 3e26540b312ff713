<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_category_sort" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>分类排序</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="分类排序" />
	<form runat="server">
		<p class="result"><gal:Span id="result" runat="server" /></p>
		<table class="categorysort">
			<tr><th>分类</th><th>排序号</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="name" runat="server" /></td><td><gal:Span id="sortid" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" value="保存排序" /></p>
	</form>
</body>
</html>
