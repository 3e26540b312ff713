<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_info" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _header %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><%= _header %></h3>
	<table class="category userinfo">
		<tr><td rowspan="8"><img src="<%= face %>" alt="" /><div><%= role %><%= badge %></div></td>
			<th>会员名</th><td class="name"><%= Server.HtmlEncode(_name) %></td><th>状态</th><td class="status"><%= status %></td></tr>
		<tr><th>等级</th><td class="level"><%= level %></td><th>性别</th><td><%= sex %></td></tr>
		<tr><th>积分</th><td class="experience"><%= experience %></td><th>金钱</th><td class="money"><%= money %></td></tr>
		<tr><th>威望</th><td><%= power %></td><th>登录次数</th><td><%= logins %></td></tr>
		<tr><th>发帖</th><td><%= articles %> (主题 <%= topics %>, 回复 <%= replies %>, 被删 <%= deletes %>)</td><th>头衔</th><td><%= rank %></td></tr>
		<tr><th>注册时间</th><td><%= jointime %></td><th>最后登录</th><td><%= lasttime %></td></tr>
		<tr><th>电子邮件</th><td class="email"><%= email %></td><th>真实姓名</th><td class="truename"><%= truename %></td></tr>
		<tr><th>主页</th><td><%= homepage %></td><th>QQ / MSN</th><td><%= qq %> <%= msn %></td></tr>
		<tr><th>电话 / 手机</th><td colspan="4"><%= telephone %> <%= mobile %> <%= address %></td></tr>
		<tr><th>IP</th><td colspan="4"><%= firstip %> / <%= lastip %></td></tr>
		<tr><th>勋章</th><td colspan="4"><%= medal %></td></tr>
		<tr><th>签名</th><td colspan="4" class="signature"><%= userSign %></td></tr>
	</table>
	<p><%= search %> <%= message %> <a href="<%= addfriendurl %>">加为好友</a></p>
	<% if (groups.Length > 0) { %><p>加入的圈子：<% foreach (Galraria.bbs.Kernel.userGroup g in groups) { %><a href="my_group_list.aspx?GroupId=<%= g.GroupId %>"><%= g.GroupName %></a> <% } %></p><% } %>
	<% if (arr != null && arr.Length > 0) { %><p class="albums">相册：<% foreach (Galraria.bbs.UI.Forum.ALBUM a in arr) { %><a href="album_show.aspx?albumid=<%= a.id %>"><%= a.albumtitle %></a> <% } %><a href="album_list.aspx?userid=<%= userid %>">更多</a></p><% } %>
	<div class="usermsg">
		<h4>留言本</h4>
		<% foreach (Galraria.bbs.Kernel.UserMsg msg in Msgs) { %>
		<div class="msg"><b><%= Server.HtmlEncode(msg.UserName) %></b> <%= msg.AddTime.ToString("g") %><div><%= msg.Content %></div></div>
		<% } %>
		<% if (!user.IsGuest && user.UserID != userid) { %>
		<form method="post" action="user_info.aspx?option=Add&amp;oweruserid=<%= userid %>&amp;userid=<%= userid %>">
			<textarea name="Content" rows="3" cols="50"></textarea> <input type="submit" value="留言" />
		</form>
		<% } %>
	</div>
</body>
</html>
