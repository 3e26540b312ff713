<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic_SetTopTime" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>设置贴子置顶到期时间</h3>
	<form method="post" action="topic_SetTopTime.aspx?topicid=<%= Tid %>">
		<input type="hidden" name="do_action" value="1" />
		<input type="hidden" name="bid" value="<%= Bid %>" />
		<input type="hidden" name="tid" value="<%= Tid %>" />
		<input type="hidden" name="token" value="<%= Token %>" />
		<p>主题编号：<%= Tid %> (<a href="board.aspx?boardid=<%= Bid %>">返回版面</a>)</p>
		<p>操作：<select name="action"><option value="top">置顶</option><option value="topall">总置顶</option></select></p>
		<p>置顶到期时间：<input type="text" name="endtime" value="0" /> (如 <%= DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm") %>，0 为不限)</p>
		<p><input type="submit" value="确定" /></p>
	</form>
</body>
</html>
