<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.help" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛使用帮助 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><%= bbsnamestr %> 使用帮助 (版本 <%= bbsversionstr %>)</h3>
	<% if (Content > 0) { System.Data.DataTable c = GetContent(Content); %>
	<div class="helpcontent"><%= c.Rows.Count > 0 ? c.Rows[0]["H_Content"] : "没有找到该帮助。" %></div>
	<p><a href="help.aspx">返回帮助目录</a></p>
	<% } else { %>
	<% foreach (System.Data.DataRow section in GetFirstClass().Rows) { %>
	<h4 class="helpsection"><%= section["H_Title"] %></h4>
	<ul><% foreach (System.Data.DataRow entry in GetHelpContent((int)section["H_ID"]).Rows) { %><li><a href="help.aspx?content=<%= entry["H_ID"] %>"><%= entry["H_Title"] %></a></li><% } %></ul>
	<% } %>
	<h4>全部帮助</h4>
	<ul class="helplist"><% foreach (System.Data.DataRow entry in GetAllHelp()) { %><li><a href="help.aspx?content=<%= entry["H_ID"] %>"><%= entry["H_Title"] %></a></li><% } %></ul>
	<p class="pages"><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<h4>用户等级</h4>
	<p class="levels"><%= showlevelsstr %></p>
	<% } %>
</body>
</html>
