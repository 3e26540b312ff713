<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.board" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="galbbs" Namespace="Galraria.bbs.Controls" Assembly="Galraria" %>
<%@ Import Namespace="Galraria.bbs.Entity" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= CurrentBoardType %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1>
		<div class="userbar"><% if (user.IsGuest) { %>游客<% } else { %><b class="username"><%= Server.HtmlEncode(user.Name) %></b> <a href="topic_mine.aspx">我的主题</a><% } %></div></div>
	<h2 class="boardtype"><%= CurrentBoardType %></h2>
	<p>版主：<%= BoardMaster %> <gal:Span id="admins" runat="server" /></p>
	<asp:Panel id="announcePanel" runat="server" Visible="false"><gal:Span id="announce" runat="server" /></asp:Panel>
	<p><a href="board_addtopic.aspx?boardid=<%= BoardStatus.BoardId %>"><gal:Img id="addtopic" runat="server" alt="发表新主题" />发表新主题</a>
		<a href="board_addtopic.aspx?boardid=<%= BoardStatus.BoardId %>&amp;pt=1"><gal:Img id="addvote" runat="server" alt="发起新投票" />发起新投票</a>
		<a href="board_addtopic.aspx?boardid=<%= BoardStatus.BoardId %>&amp;pt=3">发布商品</a> <a href="board_addtopic.aspx?boardid=<%= BoardStatus.BoardId %>&amp;pt=2">发起活动</a>
		<gal:Anchor id="classical" runat="server" /> <gal:Anchor id="collect" runat="server" />
		<a href="search.aspx?boardid=<%= BoardStatus.BoardId %>">搜索</a></p>
	<asp:Repeater id="boardlist" runat="server" /><asp:Repeater id="classlist" runat="server" /><asp:Repeater id="userlist" runat="server" /><asp:Repeater id="topiclist" runat="server" />
	<table class="category topics">
		<tr id="topicclass" runat="server"><th>主题</th><th>作者</th><th>回复/查看</th><th>最后发表</th></tr>
		<% foreach (Topic[] list in new Topic[][] { TopTopicList, TopicList }) { foreach (Topic topic in list) { %>
		<tr class="topic<%= topic.IsTop || topic.IsTopAll ? " top" : "" %>" id="topic<%= topic.Id %>">
			<td><% if (ismanage) { %><input type="checkbox" name="chkbox" value="<%= topic.Id %>" form="manage" /><% } %><%= GetTopicIcon(topic) %><a <%= GetTitleColor(topic.TitleColor.ToString()) %> href="topic.aspx?topicid=<%= topic.Id %>"><%= topic.Title %></a></td>
			<td class="author"><%= Server.HtmlEncode(topic.PostUserName) %></td>
			<td class="replies"><%= topic.ReplyNum %>/<%= topic.Hits %></td>
			<td class="last"><%= topic.LastPostTime.ToString("g") %> <%= Server.HtmlEncode(topic.LastReplyUserName) %></td>
		</tr>
		<% } } %>
	</table>
	<% if (ismanage) { %><form id="manage" method="post" action="board.aspx?boardid=<%= BoardStatus.BoardId %>"><p>管理选中的主题：<select name="event">
		<option value="recommend">推荐</option><option value="mask">屏蔽</option><option value="dismask">解除屏蔽</option>
		<option value="lock">锁定</option><option value="nolock">解除锁定</option><option value="top">置顶</option><option value="notop">取消置顶</option>
		<option value="topall">总置顶</option><option value="notopall">取消总置顶</option><option value="classical">设为精华</option><option value="noclassical">取消精华</option>
		<option value="go_down">沉底</option><option value="go_up">提升</option><option value="decoration0">取消标题修饰</option>
		<option value="decoration1">红色</option><option value="decoration2">绿色</option><option value="decoration3">蓝色</option><option value="decoration4">橙色</option>
		<option value="decoration5">红色加粗</option><option value="decoration6">绿色加粗</option><option value="decoration7">蓝色加粗</option><option value="decoration8">橙色加粗</option><option value="decoration9">灰色</option>
	</select> <input type="submit" value="执行" /></p></form><% } %>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<galbbs:TableHeader id="onlinelistheader" runat="server">快速发表新主题</galbbs:TableHeader>
	<form method="post" action="board.aspx?boardid=<%= BoardStatus.BoardId %>">
		<input type="hidden" name="DvHtmlEditorSubmit" value="1" />
		<input type="hidden" name="boardid" value="<%= BoardStatus.BoardId %>" />
		<input type="hidden" name="UsingTag" value="1" />
		<input type="hidden" name="username" value="<%= Server.HtmlEncode(_TplEditor_.UserName) %>" />
		<input type="hidden" name="token" value="<%= _TplEditor_.Token %>" />
		<p>标题：<input type="text" name="title" size="60" /></p>
		<p><textarea name="body" rows="6" cols="70"></textarea></p>
		<p><select id="operate" runat="server"><option value="">管理操作</option></select> <input type="submit" value="发表" /></p>
	</form>
</body>
</html>
