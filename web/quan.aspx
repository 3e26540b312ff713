<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.quan" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>圈子聚合 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><a href="quan.aspx">个性圈子</a><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= _TplNav_.GetTitleByIndex(i) %></a><% } %></p>
	<div class="quanitems">
		<p class="desc"><%= quan_items_obj.desc_top1 %></p>
		<p class="links"><%= quan_items_obj.links_2 %> <%= quan_items_obj.links_3 %></p>
		<% if (!string.IsNullOrEmpty(quan_items_obj.uppic_1)) { %><p><a href="<%= quan_items_obj.uppic_1_link %>"><img class="uppic" src="<%= Galraria.Utils.Config.uploadfiles + quan_items_obj.uppic_1 %>" alt="" /></a></p><% } %>
	</div>
	<p class="types">圈子分类 (共 <%= groupcounts %> 个圈子)：<% foreach (DataRow r in mGetGroupType.Rows) { %> <a href="quan_1.aspx?typeid=<%= r["id"] %>"><%= Server.HtmlEncode(r["title"].ToString()) %></a><% } %></p>
	<% foreach (object[] list in new object[][] { new object[] { "热门圈子", mGetHostGroup }, new object[] { "成员最多", mGetUserOrderGroup }, new object[] { "最新圈子", mGetCreateDateGroup }, new object[] { "人气圈子", mGetHitsGroup }, new object[] { "新建圈子", mGetNewGroupTop } }) { %>
	<h3><%= list[0] %></h3>
	<ul class="groups"><% foreach (DataRow r in ((DataTable)list[1]).Rows) { %><li><a href="my_group_list.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a> (<%= r["UserNum"] %> 成员, <%= r["PostNum"] %> 帖子)</li><% } %></ul>
	<% } %>
	<h3>圈子推荐主题 <a href="hd_getquanbestpost.aspx">更多</a></h3>
	<ul class="posts"><% foreach (DataRow r in mGetIndexTopPost.Rows) { %><li><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a> - <%= Server.HtmlEncode(r["GroupName"].ToString()) %></li><% } %></ul>
	<h3>论坛最新主题</h3>
	<ul class="news"><% foreach (DataRow r in mNewsTops.Rows) { %><li><a href="topic.aspx?topicid=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["title"].ToString()) %></a></li><% } %></ul>
</body>
</html>
