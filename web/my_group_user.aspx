<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_user" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(grouptitle) %> 圈子成员 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<h2><%= Server.HtmlEncode(grouptitle) %></h2>
	<p><a href="my_group_list.aspx?GroupId=<%= groupid %>&amp;Action=AddGroupMe">加入圈子</a></p>
	<table class="category users">
		<tr><th>成员</th><th>帖子</th><th>经验</th><th>金钱</th><th>登录</th><th>加入时间</th></tr>
		<% foreach (DataRow r in list.Rows) { %>
		<tr><td><a href="user_info.aspx?name=<%= Server.UrlEncode(r["name"].ToString()) %>"><%= Server.HtmlEncode(r["name"].ToString()) %></a></td><td><%= r["post"] %></td><td><%= r["experience"] %></td><td><%= r["moneys"] %></td><td><%= r["logins"] %></td><td><%= r["jointime"] %></td></tr>
		<% } %>
	</table>
</body>
</html>
