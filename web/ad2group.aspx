<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.ad2group" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>申请圈子 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= _TplNav_.GetTitleByIndex(i) %></a><% } %></p>
	<p class="msg"><%= Msg %></p>
	<form method="post" action="ad2group.aspx?Action=NewGroup">
		<p>圈子名称：<input type="text" name="GroupName" /></p>
		<p>圈子分类：<select name="group_typeid"><% foreach (DataRow r in mGetGroupType.Rows) { %><option value="<%= r["id"] %>"><%= Server.HtmlEncode(r["title"].ToString()) %></option><% } %></select></p>
		<p>圈子简介：<textarea name="GroupInfo" rows="4" cols="50"></textarea></p>
		<p><input type="submit" value="申请圈子" /></p>
	</form>
</body>
</html>
