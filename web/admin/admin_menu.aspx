<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_menu" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>管理菜单</title>
</head>
<body>
	<p>用户：<gal:Span id="username" runat="server" /><br />管理名：<gal:Span id="adminname" runat="server" /></p>
	<ul class="adminmenu">
		<li><a href="admin_readme.aspx" target="main">后台首页</a></li>
		<li><a href="../index.aspx" target="_blank">论坛首页</a></li>
	</ul>
	<h4>版面管理</h4>
	<ul class="adminmenu">
		<li><a href="admin_board.aspx" target="main">版面管理</a></li>
		<li><a href="admin_board_list.aspx" target="main">版面总览</a></li>
		<li><a href="admin_board_add.aspx" target="main">添加版面</a></li>
		<li><a href="admin_board_sort.aspx" target="main">版面排序</a></li>
		<li><a href="admin_board_check.aspx" target="main">审核方案</a></li>
	</ul>
	<h4>分类管理</h4>
	<ul class="adminmenu">
		<li><a href="admin_category_add.aspx" target="main">添加分类</a></li>
		<li><a href="admin_category_alter.aspx" target="main">修改分类</a></li>
		<li><a href="admin_category_sort.aspx" target="main">分类排序</a></li>
	</ul>
</body>
</html>
