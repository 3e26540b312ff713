<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.topic_addreply" %>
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
	<form name="editor_form" method="post" action="topic_addreply.aspx?topicid=<%= Request.QueryString["topicid"] %>">
		<input type="hidden" name="DvHtmlEditorSubmit" value="1" />
		<input type="hidden" name="boardid" value="<%= _TplEditor_.BoardId %>" />
		<input type="hidden" name="topicid" value="<%= Request.QueryString["topicid"] %>" />
		<input type="hidden" name="username" value="<%= Server.HtmlEncode(_TplEditor_.UserName) %>" />
		<input type="hidden" name="hiddentitle" value="<%= Server.HtmlEncode(_TplEditor_.HiddenTitle) %>" />
		<input type="hidden" name="token" value="<%= _TplEditor_.Token %>" />
		<input type="hidden" name="audit_settings_id" value="<%= _TplEditor_.audit_settings_id %>" />
		<input type="hidden" name="UsingTag" value="1" />
		<p>内容 (可用 UBB 代码)：<br /><textarea name="body" rows="10" cols="70"><%= Server.HtmlEncode(_TplEditor_.Content) %></textarea></p>
		<p>附件编号 (以逗号分隔)：<input type="text" name="attachids" /> <iframe src="attach_upload.aspx?boardid=<%= _TplEditor_.BoardId %>" width="500" height="40" frameborder="0"></iframe></p>
		<p><input type="submit" value="回复" /></p>
	</form>
</body>
</html>
