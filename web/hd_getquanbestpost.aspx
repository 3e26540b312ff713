<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.hd_getquanbestpost" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>圈子推荐主题 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><a href="quan.aspx">个性圈子</a> &gt; 圈子推荐主题</p>
	<table class="category posts">
		<tr><th>主题</th><th>作者</th><th>圈子</th></tr>
		<% foreach (DataRow r in activedata.Rows) { if ((int)r["isgoodpost"] < 2) continue; %>
		<tr><td><a href="my_group_topic.aspx?TopicID=<%= r["topicid"] %>"><%= Server.HtmlEncode(r["Title"].ToString()) %></a></td><td><%= Server.HtmlEncode(r["PostUserName"].ToString()) %></td>
			<td><a href="my_group_list.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
