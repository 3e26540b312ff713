<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= TopicInfo["title"] %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1>
		<div class="userbar"><% if (user.IsGuest) { %>游客<% } else { %><b class="username"><%= Server.HtmlEncode(user.Name) %></b> <a href="topic_mine.aspx">我的主题</a><% } %></div></div>
	<p class="nav"><a href="board.aspx?boardid=<%= TopicInfo["boardid"] %>"><%= TopicInfo["BoardType"] %></a></p>
	<h2 class="title"><%= TopicInfo["title"] %></h2>
	<p><a href="topic_addreply.aspx?topicid=<%= TopicId %>">发表回复</a>
	<% if ((int)TopicInfo["class_label"] == 6) { %> <a href="dealpkpost.aspx?a=2&amp;topicid=<%= TopicId %>">参与PK下注</a><% } %>
	<% if ((int)TopicInfo["class_label"] == 4) { %> <a href="vpi.aspx?a=0&amp;pstr=<%= TopicInfo["posttable"] %>&amp;topicid=<%= TopicId %>&amp;topreid=<%= FirstPostId %>">悬赏金钱</a><% } %></p>
<% if (Vote != null && Vote.Visible) {
	string[] items = Vote.GetItems(); %>
	<div class="vote">
	<p class="voteinfo"><%= Vote.VoteType == 2 ? "问卷调查" : (Vote.VoteType == 1 ? "多选投票" : "单选投票") %><%= Vote.LockVote ? "，投票已结束" : "，还剩 " + Vote.LeftDays + " 天" %>
		<a href="vote_content.aspx?topicid=<%= TopicId %>&amp;voteid=<%= Vote.VoteId %>&amp;uid=<%= user.UserID %>&amp;action=viewresult">查看投票结果</a></p>
	<% if (Vote.Voted) { %>
	<p class="voted">您已经投过票了。</p>
	<% } else if (!Vote.LockVote) { %>
	<form method="post" action="action.aspx?topicid=<%= TopicId %>&amp;action=savevote">
		<input type="hidden" name="voteid" value="<%= Vote.VoteId %>" />
		<input type="hidden" name="votetype" value="<%= Vote.VoteType %>" />
		<input type="hidden" name="votenum" value="<%= Server.HtmlEncode(Vote.Tickets) %>" />
		<input type="hidden" name="canjoin" value="<%= !user.IsGuest && Vote.Limited ? "true" : "false" %>" />
		<% for (int i = 0; i < items.Length; i++) {
			string[] f = items[i].Split('@');
			string kind = Vote.VoteType == 2 ? (f.Length > 1 ? f[1].Substring(0, 1) : "0") : Vote.VoteType.ToString();
			string[] options = (Vote.VoteType == 2 ? (f.Length > 2 ? f[2] : "") : (f.Length > 1 ? f[1] : "")).Split('$'); %>
		<p><%= i + 1 %>. <%= Server.HtmlEncode(f[0]) %><% if (Vote.VoteType == 2) { %><input type="hidden" name="mintype_<%= i %>" value="<%= kind %>" /><% } %><br />
		<% if (kind == "2") { %><input type="text" name="text_<%= i %>" size="40" />
		<% } else { for (int j = 0; j < options.Length - 1; j++) { %>
			<label><input type="<%= kind == "1" ? "checkbox" : "radio" %>" name="<%= kind == "1" ? "ckbox_" : "radio_" %><%= i %>" value="<%= i %>_<%= j %>" /><%= Server.HtmlEncode(options[j]) %></label>
		<% } } %></p>
		<% } %>
		<p><input type="submit" value="投票" /></p>
	</form>
	<% } %>
	</div>
<% } %>
	<% foreach (DataRow post in Posts.Rows) { %>
	<div class="post" id="post<%= post["AnnounceID"] %>">
		<p class="author"><b><%= Server.HtmlEncode(post["UserName"].ToString()) %></b> <span class="time"><%= ((DateTime)post["DateAndTime"]).ToString("g") %></span>
			<a href="topic_addreply.aspx?topicid=<%= TopicId %>&amp;replyid=<%= post["AnnounceID"] %>">引用回复</a></p>
		<div class="body"><%= new Galraria.Utils.UbbCode().GetClientSideContent(Galraria.Utils.Text.ShitEncode(post["Body"].ToString()), 1, false) %></div>
	</div>
	<% } %>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
