<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面管理</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="版面管理" />
	<ul>
		<li><a href="admin_board_list.aspx">版面总览</a>：修改、删除、移动版面，设置版面权限、审核方案与清理主题</li>
		<li><a href="admin_board_add.aspx">添加版面</a></li>
		<li><a href="admin_board_sort.aspx">版面排序</a></li>
		<li><a href="admin_board_check.aspx">审核方案</a></li>
		<li><a href="admin_category_add.aspx">添加分类</a> | <a href="admin_category_alter.aspx">修改分类</a> | <a href="admin_category_sort.aspx">分类排序</a></li>
	</ul>
	<form runat="server" visible="false">
		<asp:Repeater id="list" runat="server" />
		<gal:Pager id="pager" runat="server" />
		<input type="radio" id="restore" runat="server" /> <input type="radio" id="remove" runat="server" />
		<gal:Span id="result" runat="server" />
	</form>
</body>
</html>
