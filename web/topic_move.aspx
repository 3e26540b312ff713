<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic_move" %>
<%@ Import Namespace="Galraria.bbs.Entity" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><%= _TplHeader_.HtmlTitle %></h3>
	<form method="post" action="topic_move.aspx?topicid=<%= Server.UrlEncode(Request.QueryString["topicid"]) %>">
		<input type="hidden" name="do_action" value="1" />
		<input type="hidden" name="oldboardid" value="<%= OldBoardId %>" />
		<input type="hidden" name="title" value="<%= Server.HtmlEncode(Title) %>" />
		<input type="hidden" name="replies" value="<%= Replies %>" />
		<input type="hidden" name="token" value="<%= Token %>" />
		<p>共 <%= Replies %> 个回帖随主题一起转移。</p>
		<p>移至版面：<select name="new_boardid">
		<% foreach (BoardJumpList.BoardInfo board in boardJumpList) { %>
			<option value="<%= board.Depth == 0 ? "" : board.BoardId.ToString() %>"<%= board.BoardId.ToString() == OldBoardId ? " selected=\"selected\"" : "" %>><%= new string('　', board.Depth) %><%= board.BoardType %></option>
		<% } %>
		</select></p>
		<p><input type="submit" value="转移" /></p>
	</form>
</body>
</html>
