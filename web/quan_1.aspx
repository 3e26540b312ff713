<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.quan_1" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(Convert.ToString(mGroupTypeName)) %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<p class="types">圈子分类 (共 <%= groupcounts %> 个圈子)：<% foreach (DataRow r in mGetGroupType.Rows) { %> <a href="quan_1.aspx?typeid=<%= r["id"] %>"><%= Server.HtmlEncode(r["title"].ToString()) %></a><% } %></p>
	<form method="get" action="quan_1.aspx"><input type="hidden" name="typeid" value="<%= Server.HtmlEncode(Request.QueryString["typeid"]) %>" /><input type="text" name="keyword" /> <input type="submit" value="搜索圈子" /></form>
	<table class="category groups">
		<tr><th>圈子</th><th>创建人</th><th>成员</th><th>帖子</th><th>创建时间</th></tr>
		<% foreach (DataRow r in mBoardList.Rows) { %>
		<tr><td><a href="my_group_list.aspx?GroupId=<%= r["id"] %>"><%= Server.HtmlEncode(r["GroupName"].ToString()) %></a><br /><%= Server.HtmlEncode(r["GroupInfo"].ToString()) %></td>
			<td><%= Server.HtmlEncode(r["AppUserName"].ToString()) %></td><td><%= r["UserNum"] %></td><td><%= r["PostNum"] %></td><td><%= r["AppDate"] %></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
