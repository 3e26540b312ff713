<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.index1" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="System.Collections.Specialized" %>
<%@ Import Namespace="Galraria.bbs.Entity" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.BbsName %><%= KeyWord %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header">
		<h1><a href="index1.aspx"><%= _TplHeader_.BbsName %></a></h1>
		<div class="userbar">
		<% if (user.IsGuest) { %>
			<form method="post" action="index1.aspx">
				<input type="hidden" name="do_action" value="DoLogin" />
				用户名 <input type="text" name="name" size="10" /> 密码 <input type="password" name="password" size="10" />
				<select name="savedays"><option value="0">不保存</option><option value="1">保存一天</option><option value="30">保存一月</option><option value="365">保存一年</option></select>
				<input type="submit" value="登录" /> <a href="user_reg.aspx">注册</a>
			</form>
		<% } else { %>
			<%= UserFace %> 欢迎您，<b class="username"><%= Server.HtmlEncode(user.Name) %></b>
			(<%= UserGrade %> <%= UserRole %>，经验 <%= UserExperience %>，金钱 <%= UserMoney %>，上次访问 <%= LastVisit %>)
			<a href="user_abandon.aspx?action=logout">退出</a>
		<% } %>
		</div>
	</div>
	<p><a href="index1.aspx?mode=default">全部版面</a> <a href="index1.aspx?mode=custom">我收藏的版面</a></p>
	<% foreach (BoardList category in BoardListArray) { %>
	<table class="category" id="category<%= category.BoardId %>">
		<caption><a href="index1.aspx?boardid=<%= category.BoardId %>"><%= category.BoardType %></a></caption>
		<tbody style="<%= ("," + CString + ",").IndexOf("," + category.BoardId + ",") >= 0 ? "display:none" : "" %>">
		<tr><th>版面</th><th>主题</th><th>帖子</th><th>今日</th><th>最后发表</th></tr>
		<% foreach (BoardList.BoardInfo board in category.Children) { %>
		<tr class="board" id="board<%= board.BoardId %>">
			<td><a href="board.aspx?boardid=<%= board.BoardId %>"><%= board.BoardType %></a><div class="readme"><%= board.Readme %></div></td>
			<td><%= board.TopicNum %></td><td><%= board.CurrentPostNum %></td><td><%= board.TodayNum %></td>
			<td><% if (board.LastTopicId > 0) { %><a href="topic.aspx?topicid=<%= board.LastTopicId %>"><%= Server.HtmlEncode(board.LastTopicTitle) %></a> <%= Server.HtmlEncode(board.LastTopicUser) %><% } %></td>
		</tr>
		<% } %>
		</tbody>
	</table>
	<% } %>
	<div class="stats">
		主题 <span class="forum-topics"><%= TopicNumber %></span>，帖子 <%= PostNumber %>，今日 <%= TodayNumber %>，昨日 <%= YestodayNumber %>，最高日 <%= MaxPost %>，
		会员 <%= UserNumber %>，新会员 <%= NewUser %>，最高在线 <%= MaxOnline %> (<%= MaxTime %>)
	</div>
	<div class="stats">
		在线 <%= OnlineUserTotalNumber %> 人：会员 <%= OnlineUserNumber %>，游客 <%= OnlineGuestNumber %>
		<% if (OnlineList != null) foreach (DataRow row in OnlineList) { %><span><%= Server.HtmlEncode(row["username"].ToString()) %></span> <% } %>
	</div>
	<div class="groups">
	<% foreach (UserGroupInfo group in GroupList) { if (group.IsEnable) { %><span><%= group.Title %></span> <% } } %>
	</div>
	<div class="links">
	<% if (LinkList != null) foreach (NameValueCollection link in LinkList) { %><a href="<%= link["url"] %>" target="_blank"><%= link["text"] %></a> <% } %>
	</div>
	<div id="footer">
		<%= _TplFooter_.CompanyName %> <%= _TplFooter_.BbsVersion %> <%= _TplFooter_.BbsIcp %>
	</div>
</body>
</html>
