<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.exp_strategy" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>查看积分策略 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form id="exp_s" runat="server">
	<asp:Repeater id="list" runat="server" />
	<table class="category expstrategy">
		<tr><th>操作</th><th>积分</th><th>金钱</th><%= extentstr %></tr>
		<% string[] s = exps.Split(';'); string[] actions = { "登录", "注册", "发表主题", "发表回复", "主题被加精华", "主题被置顶", "主题被删除", "回复被删除", "参与投票", "搜索", "下载附件" };
		   int ext = Galraria.bbs.Handlers.UserHandler.ExtExps.Rows.Count;
		   for (int i = 0; i < actions.Length && i * 12 + 1 < s.Length; i++) { %>
		<tr><th><%= actions[i] %></th><td><%= s[i * 12] %></td><td><%= s[i * 12 + 1] %></td><% for (int k = 0; k < ext && i * 12 + 2 + k < s.Length; k++) { %><td><%= s[i * 12 + 2 + k] %></td><% } %></tr>
		<% } %>
	</table>
	</form>
</body>
</html>
