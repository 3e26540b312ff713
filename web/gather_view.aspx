<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.gather_view" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><% if (dtNews != null && dtNews.Rows.Count > 0) { %><%= Server.HtmlEncode(dtNews.Rows[0]["NewsTitle"].ToString()) %> - <% } %><%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<% if (dtNews != null && dtNews.Rows.Count > 0) { System.Data.DataRow news = dtNews.Rows[0]; %>
	<div class="news">
		<h3 class="newstitle"><%= Server.HtmlEncode(news["NewsTitle"].ToString()) %></h3>
		<p class="newsinfo">来源：<%= Server.HtmlEncode(news["NewsFrom"].ToString()) %> 作者：<%= Server.HtmlEncode(news["NewsWriter"].ToString()) %> 日期：<%= news["NewsDate"] %></p>
		<div class="newsbody"><%= news["NewsBody"] %></div>
	</div>
	<% } else { %>
	<p class="empty">没有找到这条新闻。</p>
	<% } %>
</body>
</html>
