<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic_delete" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>删除主题或帖子</h3>
	<form method="post" action="topic_delete.aspx?topicid=<%= Tid %>&amp;replyid=<%= ReplyId %>&amp;dept=<%= ReplyId == "" ? "1" : "0" %>">
		<input type="hidden" name="do_action" value="1" />
		<input type="hidden" name="bid" value="<%= Bid %>" />
		<input type="hidden" name="tid" value="<%= Tid %>" />
		<input type="hidden" name="effectreplies" value="<%= EffectReplies %>" />
		<input type="hidden" name="token" value="<%= Token %>" />
		<p><gal:Span id="clue" runat="server" CssClass="clue"><%= Clue %></gal:Span></p>
		<p>删除理由 (以短消息通知作者，可不填)：<br /><textarea name="reason" rows="4" cols="60"></textarea></p>
		<p><label><input type="checkbox" name="deduct" value="1" /> 同时扣除作者的金钱、积分</label></p>
		<p><input type="submit" value="删除" /></p>
	</form>
</body>
</html>
