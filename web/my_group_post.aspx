<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_post" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>发表帖子 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %> &gt; <a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= Server.HtmlEncode(_TplNav_.GetTitleByIndex(i)) %></a><% } %></p>
	<form name="editor_form" method="post" action="<%= Server.HtmlEncode(Request.RawUrl) %>">
		<input type="hidden" name="DvHtmlEditorSubmit" value="1" />
		<p>标题：<input type="text" name="title" size="60" value="<%= Server.HtmlEncode(_TplEditor_.Title) %>" /></p>
		<p>内容 (可用 UBB 代码)：<br /><textarea name="body" rows="10" cols="70"><%= Server.HtmlEncode(_TplEditor_.Content) %></textarea></p>
		<p><input type="submit" value="发表" /></p>
	</form>
</body>
</html>
