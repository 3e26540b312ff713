<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_topic" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(mGroupInfos.Title) %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<h2 class="title"><%= Server.HtmlEncode(mGroupInfos.Title) %></h2>
	<p><a href="my_group_post.aspx?Action=NewRe&amp;TopicID=<%= TopicID %>">发表回复</a> | <a href="my_group_post.aspx?GBoardId=<%= GBoardId %>">发表新主题</a>
		<% if (IsAdmin) { %> | <a href="my_group_post.aspx?Action=GoodPost&amp;TopicID=<%= TopicID %>">设为精华</a><% } %></p>
	<% foreach (DataRow r in mTopicList.Rows) { bool first = r["depth"].ToString() == "1" && _TplPager.CurrentPage == 1; %>
	<div class="post" id="post<%= r["AnnounceID"] %>">
		<div class="author"><img src="<%= r["facepath"] %>" width="<%= r["userwidth"] %>" height="<%= r["userheight"] %>" alt="" />
			<b><a href="user_info.aspx?name=<%= Server.UrlEncode(r["UserName"].ToString()) %>"><%= Server.HtmlEncode(r["UserName"].ToString()) %></a></b> <%= r["rolename"] %> <%= r["level"] %> <%= r["medal"] %> <%= r["onlinestr"] %></div>
		<p class="time"><%= r["DateAndTime"] %> <a href="my_group_post.aspx?Action=NewReAccId&amp;AnnounceID=<%= r["AnnounceID"] %>">引用</a>
			<% if (r["IsLock"].ToString() == "2") { %><a href="my_group_post.aspx?Action=<%= first ? "EditTop" : "EditRe" %>&amp;AnnounceID=<%= r["AnnounceID"] %>">编辑</a>
			<a href="my_group_post.aspx?Action=DelSump&amp;AnnounceID=<%= r["AnnounceID"] %><%= first ? "&amp;deltop=1" : "" %>">删除</a><% } %></p>
		<h4><%= Server.HtmlEncode(r["Title"].ToString()) %></h4>
		<div class="body"><%= r["body"] %></div>
		<div class="sign"><%= r["UserSign"] %></div><%= r["ads"] %>
	</div>
	<% } %>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
