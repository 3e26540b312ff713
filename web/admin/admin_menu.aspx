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
	<h4>用户管理</h4>
	<ul class="adminmenu">
		<li><a href="admin_user_search.aspx" target="main">用户资料查询</a></li>
		<li><a href="admin_usergroup.aspx" target="main">用户组与权限</a></li>
		<li><a href="admin_medal_setting.aspx" target="main">勋章设置</a></li>
		<li><a href="admin_medal_add.aspx" target="main">授予勋章</a></li>
		<li><a href="admin_extend_experience.aspx" target="main">扩展积分</a></li>
		<li><a href="admin_setting_Invite.aspx" target="main">邀请注册设置</a></li>
		<li><a href="admin_message.aspx" target="main">批量删除短信</a></li>
		<li><a href="admin_refuseip.aspx" target="main">IP 限制</a></li>
		<li><a href="admin_group.aspx" target="main">圈子管理</a></li>
		<li><a href="admin_log.aspx" target="main">论坛日志</a></li>
	</ul>
</body>
</html>
