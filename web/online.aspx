<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.online" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛在线情况 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="barmsg"><%= _barmsg %></p>
	<form method="get" action="online.aspx"><input type="text" name="filterName" /> <input type="submit" value="查找" /></form>
	<table class="category online">
		<tr><th>用户</th><th>身份</th><th>IP</th><th>位置</th><th>进入时间</th><th>停留</th></tr>
		<% foreach (System.Data.DataRow row in Onlines) { string name = (bool)row["isfade"] && row["username"].ToString() != "游客" ? "隐身会员" : row["username"].ToString(); %>
		<tr><td class="user"><%= name == "游客" || name == "隐身会员" ? name : "<a href=\"user_info.aspx?name=" + Server.UrlEncode(name) + "\">" + Server.HtmlEncode(name) + "</a>" %></td>
			<td class="identity"><%= row["identity"] %></td><td><%= row["ip"] %></td><td><%= row["stats"] %></td><td><%= row["startime"] %></td><td><%= row["stay"] %></td></tr>
		<% } %>
	</table>
	<%= _TplPager.InitPager() %>
</body>
</html>
