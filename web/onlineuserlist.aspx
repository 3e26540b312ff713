<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.onlineuserlist" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>在线名单</title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<ul class="onlineuserlist">
	<% foreach (System.Data.DataRow row in list.Tables[0].Rows) { string name = (bool)row["isfade"] && row["username"].ToString() != "游客" ? "隐身会员" : row["username"].ToString(); %>
		<li title="<%= row["identity"] %>"><%= name == "游客" || name == "隐身会员" ? name : "<a href=\"user_info.aspx?name=" + Server.UrlEncode(name) + "\" target=\"_blank\">" + Server.HtmlEncode(name) + "</a>" %></li>
	<% } %>
	</ul>
	<%= _TplPager.InitPager() %>
</body>
</html>
