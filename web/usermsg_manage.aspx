<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.usermsg_manage" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>我要留言 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<% string id = Request.QueryString["id"], ower = Request.QueryString["oweruserid"]; %>
	<h3><%= Manage == "ReMsg" ? "回复留言" : Manage == "DelMsg" ? "删除留言" : "我要留言" %></h3>
	<% if (content != null) { %><div class="msg"><%= content %></div><% } %>
	<form method="post" action="usermsg_manage.aspx?option=<%= Server.UrlEncode(Request.QueryString["option"]) %>&amp;Manage=<%= Manage %>&amp;id=<%= Server.UrlEncode(id) %>&amp;oweruserid=<%= Server.UrlEncode(ower) %>">
		<input type="hidden" name="userId" value="<%= self %>" />
		<input type="hidden" name="userName" value="<%= Server.HtmlEncode(user.Name) %>" />
		<input type="hidden" name="recipient" value="<%= Server.HtmlEncode(ower) %>" />
		<% if (Manage == "DelMsg") { %>
		<p><label><input type="radio" name="Del" value="0" checked="checked" /> 删除</label> <label><input type="radio" name="Del" value="1" /> 屏蔽，理由：</label></p>
		<% } %>
		<p><textarea name="Content" rows="4" cols="60"></textarea></p>
		<p><input type="submit" value="提交" /></p>
	</form>
</body>
</html>
