<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_friend" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>我的好友列表 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form method="get" action="additem.aspx"><input type="hidden" name="item" value="friend" />
		<p>添加好友：<input type="text" name="name" /> <input type="submit" value="添加" /></p></form>
	<form method="post" action="user_friend.aspx">
	<table class="category friends">
		<tr><th></th><th>好友</th><th>性别</th><th>积分</th><th>最后登录</th><th>添加时间</th></tr>
		<% foreach (System.Data.DataRow row in list.Tables[0].Rows) { %>
		<tr class="friend"><td><input type="checkbox" name="chkbox" value="<%= row["id"] %>" /></td>
			<td><a href="user_info.aspx?name=<%= Server.UrlEncode(row["friendname"].ToString()) %>"><%= Server.HtmlEncode(row["friendname"].ToString()) %></a><%= row["isonline"] is bool && (bool)row["isonline"] ? " (在线)" : "" %></td>
			<td><%= row["sex"] is bool && (bool)row["sex"] ? "女" : "男" %></td><td><%= row["experience"] %></td><td><%= row["lasttime"] %></td><td><%= row["addtime"] %></td></tr>
		<% } %>
	</table>
	<p><input type="submit" value="删除选中的好友" /></p>
	</form>
	<p class="pages"><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
