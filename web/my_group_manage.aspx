<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_manage" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= ActionTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<% string m = "my_group_manage.aspx?GroupID=" + GroupId + "&amp;Action="; %>
	<p class="menu"><a href="<%= m %>ManageGroup">圈子管理</a> | <a href="<%= m %>EditGroup">编辑圈子</a> | <a href="<%= m %>ManageUser">成员管理</a> | <a href="<%= m %>ManageChild">栏目管理</a> | <a href="<%= m %>AddChild">添加栏目</a> | <a href="<%= m %>SetGoodArticle">文章推荐</a> | <a href="my_group_list.aspx?GroupId=<%= GroupId %>">进入圈子</a></p>
	<h3><%= ActionTitle %></h3>
	<% if (mGroupInfo != null) { %>
	<table class="groupinfo"><tr><th>名称</th><td><%= Server.HtmlEncode(mGroupInfo[0]) %></td></tr><tr><th>简介</th><td><%= Server.HtmlEncode(mGroupInfo[1]) %></td></tr>
		<tr><th>创建人</th><td><%= Server.HtmlEncode(mGroupInfo[2]) %></td></tr><tr><th>封面</th><td><%= mGroupInfo[3].Length > 0 ? "<img class=\"circlelogo\" src=\"" + Galraria.Utils.Config.uploadfaces + Server.HtmlEncode(mGroupInfo[3]) + "\" alt=\"\" />" : "" %></td></tr>
		<tr><th>成员/主题/帖子</th><td><%= mGroupInfo[4] %>/<%= mGroupInfo[5] %>/<%= mGroupInfo[6] %></td></tr><tr><th>状态</th><td><%= mGroupInfo[7] %></td></tr></table>
	<% } else if (__HTMLAction__ == "ManageUser") { %>
	<table class="category users"><tr><th>成员</th><th>简介</th><th>状态</th><th>操作</th></tr>
		<% foreach (DataRow r in Group.GetGroupUser(conn, GroupId).Rows) { string u = m + "ManageUser__{0}&amp;GroupUserId=" + r["id"]; %>
		<tr id="user<%= r["id"] %>"><td><%= Server.HtmlEncode(r["UserName"].ToString()) %></td><td><%= Server.HtmlEncode(r["Intro"].ToString()) %></td><td><%= new string[] { "审核中", "正常", "管理员" }[(int)r["IsLock"]] %></td>
			<td><a href="<%= string.Format(u, "HAU") %>">通过</a> <a href="<%= string.Format(u, "HAM") %>">设为管理员</a> <a href="<%= string.Format(u, "HAE") %>">编辑</a> <a href="<%= string.Format(u, "HADM") %>">删除</a></td></tr>
		<% } %>
	</table>
	<% } else if (mUserInfo != null) { %>
	<form method="post" action="<%= Server.HtmlEncode(Request.RawUrl) %>">
		<p>成员：<%= Server.HtmlEncode(mUserInfo[0]) %></p>
		<p>简介：<input type="text" name="Intro" value="<%= Server.HtmlEncode(mUserInfo[1]) %>" /></p>
		<p>状态：<select name="IsLock"><% for (int i = 0; i < 3; i++) { %><option value="<%= i %>"<%= mUserInfo[2] == i.ToString() ? " selected=\"selected\"" : "" %>><%= new string[] { "审核中", "正常", "管理员" }[i] %></option><% } %></select></p>
		<p><input type="submit" name="SaveGroupUser" value="保存" /></p>
	</form>
	<% } else if (__HTMLAction__ == "EditGroup") { %>
	<form method="post" action="<%= m %>EditGroup">
		<p>名称：<input type="text" name="GroupName" value="<%= Server.HtmlEncode(Group.GroupName) %>" /></p>
		<p>封面：<input type="text" id="CircleLogo" name="CircleLogo" value="<%= Server.HtmlEncode(Group.CircleLogo) %>" /> <a href="Up_CircleLogo.aspx?GroupID=<%= GroupId %>" target="_blank">上传封面</a></p>
		<p>简介：<textarea name="GroupInfo" rows="4" cols="50"><%= Server.HtmlEncode(Group.GroupInfo) %></textarea></p>
		<p>创建人：<input type="text" name="AppUserName" value="<%= Server.HtmlEncode(Group.AppUserName) %>" /></p>
		<p>状态：<input type="text" name="Stats" value="<%= Group.Stats %>" size="2" /> (1 正常, 2 锁定, 3 关闭) 锁定：<input type="text" name="Locked" value="<%= Group.Locked %>" size="2" /> 浏览：<input type="text" name="viewflag" value="<%= Group.viewflag %>" size="2" /></p>
		<p><input type="submit" name="SaveGroup" value="保存" /></p>
	</form>
	<% } else if (__HTMLAction__ == "AddChild") { %>
	<form method="post" action="<%= m %>AddChild">
		<p>栏目名称：<input type="text" name="BoardName" /></p>
		<p>栏目说明：<input type="text" name="BoardInfo" /></p>
		<p>栏目图片：<input type="text" name="IndexIMG" /></p>
		<p>状态：<select name="BoardStats"><option value="1">开放</option><option value="0">关闭</option></select></p>
		<p><input type="submit" name="NewChild" value="添加" /></p>
	</form>
	<% } else if (mGroupBoardList != null) { %>
	<table class="category boards"><tr><th>栏目</th><th>主题/帖子</th><th>操作</th></tr>
		<% foreach (DataRow r in mGroupBoardList.Rows) { %>
		<tr><td><a href="my_group_index.aspx?GBoardId=<%= r["id"] %>&amp;GroupId=<%= GroupId %>"><%= Server.HtmlEncode(r["BoardName"].ToString()) %></a></td><td><%= r["TopicNum"] %>/<%= r["PostNum"] %></td>
			<td><a href="<%= m %>ManageChildACE&amp;BoardId=<%= r["id"] %>">编辑</a> <a href="<%= m %>ManageChildACD&amp;BoardId=<%= r["id"] %>">删除</a></td></tr>
		<% } %>
	</table>
	<% } else if (mGetBoardInfo != null && mGetBoardInfo.Rows.Count > 0) { DataRow b = mGetBoardInfo.Rows[0]; %>
	<form method="post" action="<%= Server.HtmlEncode(Request.RawUrl) %>">
		<p>栏目名称：<input type="text" name="BoardName" value="<%= Server.HtmlEncode(b["BoardName"].ToString()) %>" /></p>
		<p>栏目说明：<input type="text" name="BoardInfo" value="<%= Server.HtmlEncode(b["BoardInfo"].ToString()) %>" /></p>
		<p>栏目图片：<input type="text" name="IndexIMG" value="<%= Server.HtmlEncode(b["IndexIMG"].ToString()) %>" /></p>
		<p>状态：<input type="text" name="BoardStats" value="<%= b["BoardStats"] %>" size="2" /></p>
		<p><input type="submit" name="EditChild" value="保存" /></p>
	</form>
	<% } else if (_goodaticle != null) { %>
	<form method="post" action="<%= m %>SetGoodArticle">
	<table class="category posts"><tr><th></th><th>主题</th><th>推荐</th></tr>
		<% foreach (DataRow r in _goodaticle.Rows) { %>
		<tr><td><input type="checkbox" name="opgroupid" value="<%= r["topicid"] %>" /></td><td><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a></td>
			<td><%= new string[] { "", "圈子主页", "圈子聚合主页", "圈子主页, 圈子聚合主页" }[(int)r["isgoodpost"]] %></td></tr>
		<% } %>
	</table>
	<p><input type="submit" name="Submit" value="推荐/取消推荐 => 圈子主页" /> <input type="submit" name="Submit" value="推荐/取消推荐 => 圈子聚合主页" /></p>
	</form>
	<p class="pages"><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<% } %>
</body>
</html>
