<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.Recommendtopic" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>推荐主题 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>推荐主题</h3>
	<table class="category commends">
		<tr><th>主题</th><th>作者</th><th>回复/查看</th><th>最后发表</th><th>推荐时间</th></tr>
		<% foreach (System.Data.DataRow row in CommendTopic.Rows) { %>
		<tr class="commend" id="commend<%= row["commendid"] %>">
			<td><a href="topic.aspx?topicid=<%= row["topicid"] %>"><%= row["title"] %></a> <a href="board.aspx?boardid=<%= row["boardid"] %>">[版面]</a></td>
			<td class="author"><%= Server.HtmlEncode(row["postusername"].ToString()) %></td>
			<td><%= row["child"] %>/<%= row["hits"] %></td>
			<td><%= row["lastposttime"] %></td>
			<td><%= row["DateAndTime"] %></td>
		</tr>
		<% } %>
	</table>
	<% if (CommendTopic.Rows.Count == 0) { %><p class="empty">还没有推荐的主题。</p><% } %>
</body>
</html>
