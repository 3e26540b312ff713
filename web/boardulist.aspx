<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.boardulist" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面在线名单</title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<p class="onlinecount">本版在线：会员 <b class="member"><%= Member %></b> 人，游客 <b class="guest"><%= Guest %></b> 人 <%= OnlineListTitle %></p>
	<% if (UserList != null) { %>
	<ul class="onlineuserlist">
	<% foreach (System.Data.DataRow row in UserList.Rows) { %>
		<li><% if (row["IconSrc"].ToString() != "") { %><img src="<%= CurrentSkinPath %><%= row["IconSrc"] %>" alt="" /><% } %><%= row["AnchorHref"].ToString() != "" ? "<a href=\"" + row["AnchorHref"] + "\" target=\"_blank\">" + Server.HtmlEncode(row["AnchorName"].ToString()) + "</a>" : row["AnchorName"] %></li>
	<% } %>
	</ul>
	<p class="pages"><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>" target="ListIframe"><%= i %></a><% } %></p>
	<% } %>
</body>
</html>
