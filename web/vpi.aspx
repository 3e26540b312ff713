<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.vpi" %>
<%@ Import Namespace="System.Data" %>
<% string query = "pstr=" + pstr + "&amp;topicid=" + topicid; %>
<% if (_TplHeader_.Visible) { %><!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>悬赏金钱 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
<% } %>
	<h3>悬赏金钱：<%= FormData.Rows[0]["title"] %></h3>
	<p class="reward">悬赏 <b class="total"><%= FormData.Rows[0]["brepostmoney"] %></b> 金钱，<% if (FormData.Rows[0]["arepostmoney"].ToString() == "-1") { %><b class="left">已结帖</b><% } else { %>还剩 <b class="left"><%= FormData.Rows[0]["arepostmoney"] %></b> 金钱<% } %></p>
<% if (a == "1") { %>
	<p>这个回帖已得到 <b class="given"><%= mready %></b> 金钱。</p>
	<form method="post" action="vpi.aspx?a=1&amp;<%= query %>&amp;topreid=<%= topreid %>&amp;repid=<%= repid %>">
		<p>悬赏给这个回帖：<input type="text" name="SendMoney" size="6" /> 金钱 <input type="submit" value="悬赏" /></p>
	</form>
<% } else { %>
	<table class="category replies">
		<tr><th>回帖人</th><th>时间</th><th>得到的金钱</th><th></th></tr>
		<% bool author = false;
		foreach (DataRow row in CurPostData.Rows) { if (row["announceid"].ToString() == topreid && row["username"].ToString() == user.Name) author = true; }
		for (int i = 0; i <= rec; i++) { DataRow row = CurPostData.Rows[i]; string id = row["announceid"].ToString(); bool mine = !user.IsGuest && row["username"].ToString() == user.Name; %>
		<tr id="post<%= id %>"><td class="name"><%= Server.HtmlEncode(row["username"].ToString()) %></td><td><%= row["dateandtime"] %></td>
		<% if (id == topreid) { %>
			<td class="money">楼主</td>
			<td><% if (mine && row["arepostmoney"].ToString() != "-1") { %><a href="vpi.aspx?a=3&amp;<%= query %>&amp;topreid=<%= id %>&amp;repid=<%= id %>">结帖</a><% } %></td>
		<% } else if (row["arepostmoney"].ToString() == "-1") { %>
			<td class="money">已领取</td><td></td>
		<% } else { %>
			<td class="money"><%= row["arepostmoney"] %></td>
			<td><% if (mine && (int)row["arepostmoney"] > 0) { %><a href="vpi.aspx?a=3&amp;<%= query %>&amp;topreid=<%= id %>&amp;repid=<%= id %>">领取</a><% } else if (author && FormData.Rows[0]["arepostmoney"].ToString() != "-1") { %><a href="vpi.aspx?a=1&amp;<%= query %>&amp;topreid=<%= topreid %>&amp;repid=<%= id %>">悬赏</a><% } %></td>
		<% } %>
		</tr>
		<% } %>
	</table>
<% } %>
<% if (_TplHeader_.Visible) { %>
</body>
</html>
<% } %>
