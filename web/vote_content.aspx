<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.vote_content" %>
<%@ Import Namespace="System.Data" %>
<% if (_TplHeader_.Visible) { %><!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= TopicTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
<% } %>
	<h3><%= TopicTitle %></h3>
<% if (ViewAction == "viewresult") {
	DataTable topic = GetTopicInfo(VoteID);
	string[] items = Vote.GetItems(); %>
	<% if (topic.Rows.Count > 0) { %><p class="topic"><a href="topic.aspx?topicid=<%= topic.Rows[0]["topicid"] %>"><%= topic.Rows[0]["title"] %></a> (<%= Server.HtmlEncode(topic.Rows[0]["PostUserName"].ToString()) %>)</p><% } %>
	<p class="voteinfo"><%= Vote.VoteType == 2 ? "问卷调查" : (Vote.VoteType == 1 ? "多选投票" : "单选投票") %>，发起于 <%= Vote.AddTime.ToString("g") %>，期限 <%= Vote.Days %> 天<%= Vote.LockVote ? "，投票已结束" : "，还剩 " + Vote.LeftDays + " 天" %></p>
	<table class="category vote">
	<% for (int i = 0; i < items.Length; i++) {
		string[] f = items[i].Split('@');
		bool text = Vote.VoteType == 2 && f.Length > 1 && f[1].StartsWith("2");
		string[] options = (Vote.VoteType == 2 ? (f.Length > 2 ? f[2] : "") : (f.Length > 1 ? f[1] : "")).Split('$');
		string[] tickets = Vote.GetTickets(i);
		int total = Vote.GetVoteTotal(i); %>
		<tr class="question"><th colspan="3"><%= i + 1 %>. <%= Server.HtmlEncode(f[0]) %></th></tr>
		<% if (text) { %>
		<tr class="option"><td>填写人数</td><td class="tickets"><%= total %></td><td></td></tr>
		<% } else { for (int j = 0; j < options.Length - 1; j++) { int n = j < tickets.Length && tickets[j] != "" ? int.Parse(tickets[j]) : 0; %>
		<tr class="option"><td><%= Server.HtmlEncode(options[j]) %></td><td class="tickets"><%= n %></td><td><%= total > 0 ? n * 100 / total : 0 %>%</td></tr>
		<% } } %>
	<% } %>
	</table>
	<p class="voters">已投票：<%= Server.HtmlEncode(Vote.Users) %></p>
	<% if (Vote.Voted) { %>
	<p class="voted">您已经投过票了。</p>
	<% } else if (!Vote.LockVote) { %>
	<form method="post" action="action.aspx?topicid=<%= TopicId %>&amp;action=savevote">
		<input type="hidden" name="voteid" value="<%= VoteID %>" />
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
	<p><a href="vote_content.aspx?topicid=<%= TopicId %>&amp;voteid=<%= VoteID %>&amp;uid=<%= UID %>&amp;action=viewall">查看参与投票的会员</a></p>
<% } else if (ViewAction == "viewall") { %>
	<% if (OnlyAll) { %>
	<ul class="voters">
	<% foreach (string name in GetAllUsers().Split(',')) { if (name != "") { %>
		<li><%= Server.HtmlEncode(name) %></li>
	<% } } %>
	</ul>
	<% } else { %>
	<table class="category voteusers">
		<tr><th>会员</th><th>得分</th><th>时间</th><th></th></tr>
		<% foreach (DataRow row in GetVoteScore(VoteID).Rows) { %>
		<tr><td class="name"><%= Server.HtmlEncode(GetUserName((int)row["userid"])) %></td><td class="score"><%= row["votescore"] %></td><td><%= row["votedate"] %></td>
			<td><a href="vote_content.aspx?topicid=<%= TopicId %>&amp;voteid=<%= VoteID %>&amp;uid=<%= row["userid"] %>&amp;action=viewinfo">查看答卷</a></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<% } %>
<% } else if (ViewAction == "viewinfo") {
	bool answered = false;
	foreach (DataRow row in GetVoteScore(VoteID).Rows) { if ((int)row["userid"] == UID) answered = true; } %>
	<% if (!answered) { %>
	<p class="message"><%= Server.HtmlEncode(userName) %> 没有参与这个问卷调查。</p>
	<% } else {
		string[] items = GetVoteItem(VoteID);
		string[] answers = GetVoteOption().Split('|'); %>
	<p><b class="name"><%= Server.HtmlEncode(userName) %></b> 的答卷，得分 <b class="score"><%= GetVoteScore() %></b>，时间 <%= GetVoteTime() %></p>
	<table class="category voteinfo">
	<% for (int i = 0; i < items.Length; i++) {
		string[] f = items[i].Split('@');
		string answer = i < answers.Length ? answers[i] : "";
		string[] options = (f.Length > 2 ? f[2] : "").Split('$');
		string shown = answer;
		if (f.Length > 1 && !f[1].StartsWith("2")) {
			shown = "";
			foreach (string k in answer.Split('$')) { int n; if (int.TryParse(k, out n) && n < options.Length) shown += Server.HtmlEncode(options[n]) + " "; }
		} else { shown = Server.HtmlEncode(answer); } %>
		<tr><th><%= i + 1 %>. <%= Server.HtmlEncode(f[0]) %></th><td class="answer"><%= shown %></td></tr>
	<% } %>
	</table>
	<% } %>
<% } else if (ViewAction == "viewvote") { %>
	<table class="category votescore">
	<% foreach (string item in GetVoteItem(VoteID)) {
		string[] f = item.Split('@');
		bool four = f.Length > 3;
		string[] options = (four ? f[2] : (f.Length > 1 ? f[1] : "")).Split('$');
		string[] scores = (four ? f[3] : (f.Length > 2 ? f[2] : "")).Split('$'); %>
		<tr class="question"><th colspan="2"><%= Server.HtmlEncode(f[0]) %></th></tr>
		<% for (int j = 0; j < options.Length - 1; j++) { %>
		<tr class="option"><td><%= Server.HtmlEncode(options[j]) %></td><td class="score"><%= j < scores.Length ? Server.HtmlEncode(scores[j]) : "" %></td></tr>
		<% } %>
	<% } %>
	</table>
<% } else { %>
	<table class="category myvotes">
		<tr><th>问卷调查 / 投票</th><th>作者</th><th></th></tr>
		<% foreach (DataRow row in GetVoteID(UID).Rows) { DataTable topic = GetTopicInfo((int)row["voteid"]); if (topic.Rows.Count == 0) continue; %>
		<tr><td><a href="topic.aspx?topicid=<%= topic.Rows[0]["topicid"] %>"><%= topic.Rows[0]["title"] %></a></td><td><%= Server.HtmlEncode(topic.Rows[0]["PostUserName"].ToString()) %></td>
			<td><a href="vote_content.aspx?topicid=<%= topic.Rows[0]["topicid"] %>&amp;voteid=<%= row["voteid"] %>&amp;uid=<%= UID %>&amp;action=viewinfo">查看答卷</a></td></tr>
		<% } %>
	</table>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
<% } %>
<% if (_TplHeader_.Visible) { %>
</body>
</html>
<% } %>
