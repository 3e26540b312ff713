<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_gather_view" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>查看采集的新闻</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="查看采集的新闻" />
	<% if (dtNews != null && dtNews.Rows.Count > 0) { System.Data.DataRow news = dtNews.Rows[0]; %>
	<h3 class="newstitle"><%= Server.HtmlEncode(news["NewsTitle"].ToString()) %></h3>
	<p class="newsinfo">来源：<%= Server.HtmlEncode(news["NewsFrom"].ToString()) %> 作者：<%= Server.HtmlEncode(news["NewsWriter"].ToString()) %> 日期：<%= news["NewsDate"] %></p>
	<div class="newsbody"><%= news["NewsBody"] %></div>
	<% } else { %>
	<p class="empty">没有找到这条新闻。</p>
	<% } %>
</body>
</html>
