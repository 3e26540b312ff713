<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_board" %>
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
	<p>管理者：<%= Server.HtmlEncode(string.Join(", ", mGroupManagers)) %></p>
	<% if (mTopicList != null) { %>
	<h3 class="boardname"><%= Server.HtmlEncode(__mGroupInfos__[1]) %></h3>
	<p><a href="my_group_post.aspx?GBoardId=<%= GBoardId %>">发表新主题</a></p>
	<table class="category topics">
		<tr><th>主题</th><th>作者</th><th>回复/查看</th><th>最后发表</th></tr>
		<% foreach (DataRow r in mTopicList.Rows) { %>
		<tr class="topic"><td><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a></td><td><%= Server.HtmlEncode(r["PostUserName"].ToString()) %></td>
			<td><%= r["ReplyNum"] %>/<%= r["Hits"] %></td><td><%= r["LastPostTime"] %> <%= Server.HtmlEncode(r["LastPostUserName"].ToString()) %></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<% } else { %>
	<h3>圈子栏目</h3>
	<ul class="boards"><% foreach (DataRow r in mBoardList.Rows) { %><li><a href="my_group_board.aspx?GBoardId=<%= r["id"] %>"><%= Server.HtmlEncode(r["BoardName"].ToString()) %></a> (<%= r["TopicNum"] %>/<%= r["PostNum"] %>)</li><% } %></ul>
	<% } %>
</body>
</html>
