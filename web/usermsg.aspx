<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.usermsg" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>留言本 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>留言本</h3>
	<% string owner = Request.QueryString["userid"]; %>
	<div class="usermsg">
		<% foreach (Galraria.bbs.Kernel.UserMsg msg in Msgs) { %>
		<div class="msg" id="msg<%= msg.Id %>"><b><%= Server.HtmlEncode(msg.UserName) %></b> <%= msg.AddTime.ToString("g") %>
			<a href="usermsg_manage.aspx?option=remsg&amp;id=<%= msg.Id %>&amp;oweruserid=<%= msg.OwerUserId %>">回复</a>
			<a href="usermsg_manage.aspx?option=delmsg&amp;id=<%= msg.Id %>&amp;oweruserid=<%= msg.OwerUserId %>">删除</a>
			<div><%= msg.Content %></div></div>
		<% } %>
		<% if (!user.IsGuest && user.UserID.ToString() != owner) { %><p><a href="usermsg_manage.aspx?option=Add&amp;oweruserid=<%= Server.UrlEncode(owner) %>">我要留言</a></p><% } %>
	</div>
	<p class="pages"><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="usermsg.aspx?userid=<%= Server.UrlEncode(owner) %>&amp;page=<%= i %>"><%= i %></a><% } %></p>
</body>
</html>
