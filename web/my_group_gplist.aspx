<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_gplist" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(grouptitle) %> 推荐文章 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<h2><%= Server.HtmlEncode(grouptitle) %></h2>
	<table class="category posts">
		<tr><th>主题</th><th>作者</th></tr>
		<% foreach (DataRow r in list.Rows) { if ((int)r["isgoodpost"] % 2 == 0) continue; %>
		<tr><td><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a></td><td><%= Server.HtmlEncode(r["PostUserName"].ToString()) %></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
