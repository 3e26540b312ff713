<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.index" %>
<%@ Import Namespace="Galraria.bbs.Entity" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<meta name="keywords" content="<%= _TplHeader_.MetaKeyWords %>" />
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header">
		<h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1>
		<div class="userbar">
		<% if (user.IsGuest) { %>
			您好，游客。<a href="user_reg.aspx">注册</a>
		<% } else { %>
			欢迎您，<b class="username"><%= Server.HtmlEncode(user.Name) %></b>
			<% if (mInMessage != null && mInMessage.Length > 0 && mInMessage[0] != null) { %>
				<a href="message_inbox.aspx">您有 <b class="newmessages"><%= mInMessage.Length %></b> 条新的短消息</a>
			<% } %>
			<a href="user_switchfade.aspx"><%= user.IsFade ? "正常登录" : "隐身登录" %></a> <a href="user_abandon.aspx?action=logout">退出</a>
		<% } %>
		</div>
	</div>
	<% foreach (BoardList category in ModuleHelper.GetBoardList()) { %>
	<table class="category" id="category<%= category.BoardId %>">
		<caption><%= category.BoardType %></caption>
		<tr><th>版面</th><th>主题</th><th>帖子</th><th>今日</th><th>最后发表</th></tr>
		<% foreach (BoardList.BoardInfo board in category.Children) { %>
		<tr class="board" id="board<%= board.BoardId %>">
			<td><a href="board.aspx?boardid=<%= board.BoardId %>"><%= board.BoardType %></a><div class="readme"><%= board.Readme %></div></td>
			<td class="topicnum"><%= board.TopicNum %></td>
			<td class="postnum"><%= board.CurrentPostNum %></td>
			<td class="todaynum"><%= board.TodayNum %></td>
			<td><% if (board.LastTopicId > 0) { %><a href="topic.aspx?topicid=<%= board.LastTopicId %>"><%= Server.HtmlEncode(board.LastTopicTitle) %></a> <%= Server.HtmlEncode(board.LastTopicUser) %> <%= board.LastTopicTime.ToString("g") %><% } %></td>
		</tr>
		<% } %>
	</table>
	<% } %>
	<div class="stats">
		主题 <span class="forum-topics"><%= ModuleHelper.ForumStatsInfo.TopicNum %></span>，
		帖子 <span class="forum-posts"><%= ModuleHelper.ForumStatsInfo.PostNum %></span>，
		今日 <%= ModuleHelper.ForumStatsInfo.TodayTopics %>，
		会员 <span class="forum-users"><%= ModuleHelper.ForumStatsInfo.UserNum %></span>，
		新会员 <%= Server.HtmlEncode(ModuleHelper.ForumStatsInfo.NewMember) %>，
		在线 <a href="online.aspx"><%= Online.OnlineList.OnlineTotal %></a> 人
	</div>
	<div class="groups">
	<% foreach (UserGroupInfo group in UserGroupList) { if (group.IsEnable) { %><span><%= group.Title %></span> <% } } %>
	</div>
	<% if (ModuleHelper.GetFriendLinks().Length > 0) { %>
	<div class="friendlinks">友情链接：
	<% foreach (Galraria.bbs.UI.Forum.IndexModuleHelper.FriendLinkInfo link in ModuleHelper.GetFriendLinks()) { %><a href="<%= link.Url %>" target="_blank"><% if (link.Logo != null && link.Logo.Length > 0) { %><img src="<%= link.Logo %>" width="<%= link.Width %>" height="<%= link.Height %>" alt="<%= link.Title %>" /><% } else { %><%= link.Title %><% } %></a> <% } %>
	</div>
	<% } %>
	<div id="footer">
		<%= _TplFooter_.CompanyName %> <%= _TplFooter_.BbsVersion %> <%= _TplFooter_.BbsIcp %>
		查询 <%= _TplFooter_.Queries %> 次，用时 <%= _TplFooter_.ProcessedTime.ToString("0") %> 毫秒
	</div>
</body>
</html>
