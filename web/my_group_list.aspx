<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_list" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(__mGroupInfos__[0]) %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<div class="group">
		<% if (mTopicList == null && __mGroupInfos__[2].Length > 0) { %><img class="circlelogo" src="<%= Galraria.Utils.Config.uploadfaces + __mGroupInfos__[2] %>" alt="圈子封面" /><% } %>
		<h2 class="groupname"><%= Server.HtmlEncode(__mGroupInfos__[0]) %></h2>
		<p>状态：<%= mGroupInfos.GroupNameStat[0] %> 创建人：<a href="user_info.aspx?userid=<%= GroupUserId %>"><%= Server.HtmlEncode(GroupUserName) %></a></p>
		<% if (mTopicList == null) { %><p class="groupinfo"><%= Server.HtmlEncode(__mGroupInfos__[1]) %></p><% } %>
		<p><a href="my_group_list.aspx?GroupId=<%= mGroupInfos.GroupId %>&amp;Action=AddGroupMe">加入圈子</a> | <a href="my_group_user.aspx?GroupId=<%= mGroupInfos.GroupId %>">圈子成员</a> | <a href="my_group_gplist.aspx?GroupId=<%= mGroupInfos.GroupId %>">推荐文章</a>
		<% if (IsUseManagerBar) { %> | <a href="my_group_manage.aspx?GroupID=<%= mGroupInfos.GroupId %>&amp;Action=ManageGroup">管理圈子</a><% } %></p>
	</div>
	<% if (mTopicList != null) { %>
	<p><a href="my_group_post.aspx?GBoardId=<%= GBoardId %>">发表新主题</a></p>
	<ul class="topics"><% foreach (DataRow r in mTopicList.Rows) { %><li><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a> <%= Server.HtmlEncode(r["PostUserName"].ToString()) %></li><% } %></ul>
	<% } else { %>
	<h3>圈子栏目</h3>
	<ul class="boards"><% foreach (DataRow r in mBoardList.Rows) { %><li><a href="my_group_index.aspx?GBoardId=<%= r["id"] %>&amp;GroupId=<%= GroupId %>"><%= Server.HtmlEncode(r["BoardName"].ToString()) %></a> (<%= r["TopicNum"] %>/<%= r["PostNum"] %>)</li><% } %></ul>
	<h3>最新主题</h3>
	<ul class="posts"><% foreach (DataRow r in mGetIndexTopPost.Rows) { %><li><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a> <%= Server.HtmlEncode(r["PostUserName"].ToString()) %></li><% } %></ul>
	<h3>推荐主题</h3>
	<ul class="goodposts"><% foreach (DataRow r in mGetIndexTopPostIsGood.Rows) { %><li><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a></li><% } %></ul>
	<h3>新成员</h3>
	<ul class="newusers"><% foreach (DataRow r in mGetGroupNewUsers.Rows) { %><li><a href="user_info.aspx?userid=<%= r["UserID"] %>"><%= Server.HtmlEncode(r["UserName"].ToString()) %></a></li><% } %></ul>
	<h3>成员最多的圈子</h3>
	<ul class="groups"><% foreach (DataRow r in mGetMaxUserNumGroup.Rows) { %><li><a href="my_group_list.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a></li><% } %></ul>
	<% } %>
	<h3>热门圈子</h3>
	<ul class="groups"><% foreach (DataRow r in mGetHostGroup.Rows) { %><li><a href="my_group_list.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a></li><% } %></ul>
	<h3>最新圈子</h3>
	<ul class="groups"><% foreach (DataRow r in mGetNewGroupTop.Rows) { %><li><a href="my_group_list.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a></li><% } %></ul>
	<h3>论坛最新主题</h3>
	<ul class="news"><% foreach (DataRow r in mNewsTops.Rows) { %><li><a href="topic.aspx?topicid=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["title"].ToString()) %></a></li><% } %></ul>
	<p class="usersign"><%= Server.HtmlEncode(GrouupUserSinged) %></p>
</body>
</html>
