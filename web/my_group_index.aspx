<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_index" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(__mGroupInfos__[mTopicList == null ? 0 : 1]) %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<h2 class="groupname"><%= Server.HtmlEncode(__mGroupInfos__[0]) %></h2>
	<p>状态：<%= mGroupInfos.GroupNameStat[0] %> 管理者：<%= Server.HtmlEncode(string.Join(", ", mGroupManagers)) %>
		| <a href="my_group_index.aspx?GroupId=<%= mGroupInfos.GroupId %>&amp;Action=AddGroupMe">加入圈子</a> | <a href="my_group_user.aspx?GroupId=<%= mGroupInfos.GroupId %>">圈子成员</a>
		<% if (IsUseManagerBar) { %> | <a href="my_group_manage.aspx?GroupID=<%= mGroupInfos.GroupId %>&amp;Action=ManageGroup">管理圈子</a><% } %></p>
	<% if (mTopicList != null) { %>
	<h3 class="boardname"><%= Server.HtmlEncode(__mGroupInfos__[1]) %></h3>
	<p><a href="my_group_post.aspx?GBoardId=<%= GBoardId %>">发表新主题</a> 排序：<a href="my_group_index.aspx?GBoardId=<%= GBoardId %>&amp;OrderBy=0">最新发表</a> <a href="my_group_index.aspx?GBoardId=<%= GBoardId %>&amp;OrderBy=1">回复最多</a></p>
	<form method="post" action="my_group_index.aspx?GBoardId=<%= GBoardId %>&amp;GroupId=<%= mGroupInfos.GroupId %>">
	<table class="category topics">
		<tr><th></th><th>主题</th><th>作者</th><th>回复/查看</th><th>最后发表</th></tr>
		<% foreach (DataRow r in mTopicList.Rows) { %>
		<tr class="topic" id="topic<%= r["topicid"] %>"><td><% if (IsUseManagerBar) { %><input type="checkbox" name="_TopicID_" value="<%= r["topicid"] %>" /><% } %></td>
			<td><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a><%= (int)r["IsBest"] == 1 ? " [精华]" : "" %><%= (int)r["IsLock"] == 1 ? " [锁定]" : "" %></td>
			<td><%= Server.HtmlEncode(r["PostUserName"].ToString()) %></td><td><%= r["ReplyNum"] %>/<%= r["Hits"] %></td><td><%= r["LastPostTime"] %> <%= Server.HtmlEncode(r["LastPostUserName"].ToString()) %></td></tr>
		<% } %>
	</table>
	<% if (IsUseManagerBar) { %><p><select name="OPA"><option value="isbest">精华/取消精华</option><option value="lock">锁定/解除锁定</option><option value="dele">删除</option></select> <input type="submit" name="Submit" value="执行" /></p><% } %>
	</form>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<h3>圈子成员</h3>
	<ul class="users"><% foreach (DataRow r in mGroupUsers.Rows) { %><li><%= Server.HtmlEncode(r["UserName"].ToString()) %></li><% } %></ul>
	<% } else { %>
	<h3>圈子栏目</h3>
	<ul class="boards"><% foreach (DataRow r in mBoardList.Rows) { %><li><a href="my_group_index.aspx?GBoardId=<%= r["id"] %>&amp;GroupId=<%= GroupId %>"><%= Server.HtmlEncode(r["BoardName"].ToString()) %></a> (<%= r["TopicNum"] %>/<%= r["PostNum"] %>) <%= Server.HtmlEncode(r["BoardInfo"].ToString()) %></li><% } %></ul>
	<h3>最新主题</h3>
	<ul class="posts"><% foreach (DataRow r in mGetIndexTopPost.Rows) { %><li><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a> <%= Server.HtmlEncode(r["PostUserName"].ToString()) %></li><% } %></ul>
	<% } %>
	<h3>热门圈子</h3>
	<ul class="groups"><% foreach (DataRow r in mGetHostGroup.Rows) { %><li><a href="my_group_index.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a></li><% } %></ul>
	<h3>最新圈子</h3>
	<ul class="groups"><% foreach (DataRow r in mGetNewGroupTop.Rows) { %><li><a href="my_group_index.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a></li><% } %></ul>
</body>
</html>
