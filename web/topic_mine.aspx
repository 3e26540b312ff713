<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic_mine" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>我的主题 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p><a href="topic_mine.aspx?isPostBack=1&amp;keywordin=author&amp;posttype=1&amp;keyword=<%= Server.UrlEncode(user.Name) %>">我发表的主题</a>
		<a href="topic_mine.aspx?isPostBack=1&amp;keywordin=author&amp;posttype=0&amp;keyword=<%= Server.UrlEncode(user.Name) %>">我参与的帖子</a></p>
	<% if (drs != null) { %>
	<table class="category mytopics">
		<tr><th>主题</th><th>版面</th><th>时间</th></tr>
		<% foreach (System.Data.DataRow row in drs) { %>
		<tr class="mytopic"><td><a href="topic.aspx?topicid=<%= row["id"] %>"><%= row["title"] %></a></td><td><a href="board.aspx?boardid=<%= row["boardid"] %>"><%= row["boardtype"] %></a></td><td><%= row["addtime"] %></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<% } %>
</body>
</html>
