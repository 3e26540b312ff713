<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.creditlist" %>
<%@ Import Namespace="System.Data" %>
<% string name = Server.UrlEncode(Name); %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>信用评价 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><%= Server.HtmlEncode(Name) %> 的信用评价</h3>
	<p>卖家信用：<span class="sellcredit <%= sellcredit %>"><%= GeCtradData[2] %></span> 买家信用：<span class="buycredit <%= buycredit %>"><%= GeCtradData[1] %></span> 注册时间：<%= GeCtradData[3] %></p>
	<p><a href="creditlist.aspx?name=<%= name %>">评价统计</a> <a href="creditlist.aspx?a=0&amp;name=<%= name %>">收到的评价</a> <a href="creditlist.aspx?a=1&amp;name=<%= name %>">来自买家的评价</a>
		<a href="creditlist.aspx?a=2&amp;name=<%= name %>">来自卖家的评价</a> <a href="creditlist.aspx?a=3&amp;name=<%= name %>">给他人的评价</a></p>
<% if (_A_ == "4") { DataRow c = GetCreditList.Rows[0]; string[] kinds = { "好评", "中评", "差评" }; %>
	<table class="category credits">
		<tr><th></th><th>最近一周</th><th>最近一月</th><th>最近六月</th><th>六个月前</th></tr>
		<% for (int i = 0; i < 6; i++) { %>
		<tr class="credit<%= i %>"><td><%= i < 3 ? "来自买家" : "来自卖家" %><%= kinds[i % 3] %></td><% for (int j = 0; j < 4; j++) { %><td><%= c["c" + (i * 4 + j)] %></td><% } %></tr>
		<% } %>
	</table>
<% } else if (GetMyCrede != null) { string[] kinds = { "", "好评", "中评", "差评" }; %>
	<table class="category credits">
		<tr><th>评价</th><th>评语</th><th>商品</th><th>金额</th><th>评价人</th><th>被评价人</th></tr>
		<% foreach (DataRow row in GetMyCrede.Rows) { int stat = (int)row["credstat"]; %>
		<tr><td class="credstat"><%= stat >= 1 && stat <= 3 ? kinds[stat] : stat.ToString() %></td><td><%= Server.HtmlEncode(row["credfdesc"].ToString()) %></td><td><%= Server.HtmlEncode(row["proname"].ToString()) %></td>
			<td><%= row["tramoney"] %></td><td><%= Server.HtmlEncode(row["credfusername"].ToString()) %></td><td><%= Server.HtmlEncode(row["credtusername"].ToString()) %></td></tr>
		<% } %>
	</table>
<% } %>
</body>
</html>
