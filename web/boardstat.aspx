<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.boardstat" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>查看论坛状态图例 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p><a href="boardstat.aspx?action=today">今日帖数</a> <a href="boardstat.aspx?action=lasttopicnum">主题数</a> <a href="boardstat.aspx?action=lastbbsnum">帖子数</a>
		<a href="boardstat.aspx?action=online">在线用户</a> <a href="boardstat.aspx?action=onlineUserinfo">在线用户组</a></p>
	<p class="barmsg"><%= _barmsg %></p>
	<% if (list.Tables.Count > 0) { bool groups = action == "onlineUserinfo"; %>
	<table class="category boardstat">
		<% foreach (System.Data.DataRow row in list.Tables[0].Rows) { int n = Convert.ToInt32(row[groups ? 2 : 1]); %>
		<tr><th><%= groups ? row["title"] : "<a href=\"board.aspx?boardid=" + row["boardid"] + "\">" + row["BoardType"] + "</a>" %></th>
			<td class="count"><%= n %></td><td><div class="bar" style="background:#69c;height:10px;width:<%= n * 300 / mCount %>px"></div></td></tr>
		<% } %>
		<% if (action == "online") { %><tr><th>其他页面</th><td class="count"><%= mOther %></td><td></td></tr><% } %>
	</table>
	<% } %>
</body>
</html>
