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
	<h4>帖子管理</h4>
	<ul class="adminmenu">
		<li><a href="admin_batch_delete.aspx" target="main">批量删除</a></li>
		<li><a href="admin_attach_list.aspx" target="main">附件管理</a></li>
		<li><a href="admin_reply.aspx" target="main">回帖回收站</a></li>
		<li><a href="admin_commend.aspx" target="main">会员推荐</a></li>
		<li><a href="admin_postsigned.aspx" target="main">鉴定类型</a></li>
	</ul>
	<h4>论坛设置</h4>
	<ul class="adminmenu">
		<li><a href="admin_friendlink.aspx" target="main">友情链接</a></li>
		<li><a href="admin_randadvertise.aspx" target="main">随机广告</a></li>
		<li><a href="admin_template.aspx" target="main">模板管理</a></li>
		<li><a href="admin_template_custom_label.aspx" target="main">自定义标签</a></li>
		<li><a href="admin_upimg.aspx" target="main">上传图片</a></li>
	</ul>
	<h4>数据管理</h4>
	<ul class="adminmenu">
		<li><a href="admin_cache_remove.aspx" target="main">缓存管理</a></li>
		<li><a href="admin_data_fix.aspx" target="main">数据修复</a></li>
		<li><a href="admin_data_counter.aspx" target="main">数据统计</a></li>
		<li><a href="admin_robotsadvent.aspx" target="main">搜索引擎来访</a></li>
	</ul>
	<h4>功能搜索</h4>
	<form onsubmit="return searchFunction(this.keyword.value)">
		<input type="text" name="keyword" size="10" /> <input type="submit" value="搜索" />
	</form>
	<div id="searchresult"></div>
	<script type="text/javascript">
	// admin_function_search answers 0 (nothing), go&link (one page: opened) or the links found
	function searchFunction(keyword) {
		var x = new XMLHttpRequest();
		x.open("GET", "admin_function_search.aspx?keyword=" + encodeURIComponent(keyword), true);
		x.onload = function () {
			var t = x.responseText, r = document.getElementById("searchresult");
			if (t.indexOf("go&") == 0) { parent.frames["main"].location.href = t.substring(3); r.innerHTML = ""; }
			else r.innerHTML = t == "0" ? "没有找到。" : t.replace(/target="frmright"/g, 'target="main"');
		};
		x.send();
		return false;
	}
	</script>
</body>
</html>
