<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>个人管理中心 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<script runat="server">
	// 悬赏主题的状态 (topic.ext_info)
	string RewardState(string ext) { return ext == "" ? "进行中" : ext == "0" ? "已取消" : ext == "-1" ? "已结帖" : "最佳答案：回复 " + ext; }
</script>
<body>
	<h3>个人管理中心：<%= Server.HtmlEncode(user.Name) %></h3>
	<p class="mymenu"><a href="my.aspx">我的交易</a> <a href="my.aspx?a=1&amp;stat=6">购买管理</a> <a href="my.aspx?a=2&amp;stat=6">售出管理</a>
		<a href="my.aspx?a=10">我的PK</a> <a href="my.aspx?a=11">我的活动</a> <a href="my.aspx?a=12">我的悬赏</a>
		<a href="user_friend.aspx">我的好友</a> <a href="exp_strategy.aspx">积分策略</a> <a href="pop_strategy.aspx">权限策略</a></p>
	<% if (_A_ == "0" || _A_ == "-1") { string[] names = { "在售商品", "未到期商品", "成交金额", "成交件数", "交易中件数" }; %>
	<table class="category mytrade">
		<% for (int i = 0; i < names.Length && i < GetMyCrede.Rows.Count; i++) { object c = GetMyCrede.Rows[i]["c"]; %>
		<tr><th><%= names[i] %></th><td class="figure"><%= c == DBNull.Value ? "0" : c.ToString() %></td></tr>
		<% } %>
	</table>
	<% } else if (GetMyCrede != null) { %>
	<table class="category mylist">
		<tr><% foreach (System.Data.DataColumn col in GetMyCrede.Columns) { %><th><%= col.ColumnName %></th><% } %></tr>
		<% foreach (System.Data.DataRow row in GetMyCrede.Rows) { %>
		<tr><% foreach (System.Data.DataColumn col in GetMyCrede.Columns) { %><td><%= col.ColumnName == "title" ? "<a href=\"topic.aspx?topicid=" + row["topicid"] + "\">" + row["title"] + "</a>" : col.ColumnName == "ext_info" ? RewardState(row[col].ToString()) : Server.HtmlEncode(row[col].ToString()) %></td><% } %></tr>
		<% } %>
	</table>
	<% if (_A_ == "10" || _A_ == "11" || _A_ == "12") { %><p class="pages"><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p><% } %>
	<% } %>
</body>
</html>
