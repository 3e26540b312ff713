<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.search" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛搜索 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form method="post" action="search.aspx">
		<input type="hidden" name="isPostBack" value="1" />
		<p>关键字：<input type="text" name="keyword" value="<%= Server.HtmlEncode(SearchKeyWord) %>" />
			<select name="keywordin"><option value="title">标题</option><option value="content">内容</option><option value="author">作者</option></select>
			<select name="posttype"><option value="1">主题</option><option value="0">帖子</option></select>
			版面编号：<input type="text" name="boardid" value="<%= BoardID ?? "0" %>" size="3" />
			<input type="submit" value="搜索" /></p>
	</form>
	<% if (drs != null) { %>
	<table class="category results">
		<tr><th>主题</th><th>作者</th><th>版面</th><th>时间</th></tr>
		<% foreach (System.Data.DataRow row in drs) { %>
		<tr class="result"><td><a href="topic.aspx?topicid=<%= row["id"] %>"><%= row["title"] %></a></td><td><%= Server.HtmlEncode(row["username"].ToString()) %></td>
			<td><a href="board.aspx?boardid=<%= row["boardid"] %>"><%= row["boardtype"] %></a></td><td><%= row["addtime"] %></td></tr>
		<% } %>
	</table>
	<p><%= bbslist %></p>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<% } %>
</body>
</html>
