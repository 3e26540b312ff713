<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.announcements" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛公告 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<% if (action == "showone") { %>
	<div class="announcement">
		<h3 class="title"><%= title %></h3>
		<p class="info">发布人：<%= Server.HtmlEncode(name) %> 发布时间：<%= addtime %> <%= bgs %></p>
		<div class="content"><%= new Galraria.Utils.UbbCode().GetClientSideContent(content, 1, true) %></div>
	</div>
	<% } else if (action == "list") { %>
	<p><a href="announcements.aspx?action=add">发布公告</a></p>
	<form method="post" action="announcements.aspx?action=list">
	<table class="category announcements">
		<tr><th></th><th>标题</th><th>版面</th><th>发布人</th><th>发布时间</th><th></th></tr>
		<% foreach (System.Data.DataRow row in list.Tables[0].Rows) { %>
		<tr class="announcement"><td><input type="checkbox" name="chkbox" value="<%= row["id"] %>" /></td>
			<td><a href="announcements.aspx?action=showone&amp;newid=<%= row["id"] %>"><%= row["title"] %></a></td><td><%= row["boardid"] %></td>
			<td><%= Server.HtmlEncode(row["username"].ToString()) %></td><td><%= row["addtime"] %></td>
			<td><a href="announcements.aspx?action=edit&amp;newid=<%= row["id"] %>">编辑</a></td></tr>
		<% } %>
	</table>
	<p><input type="submit" value="删除选中的公告" /></p>
	</form>
	<% } else { %>
	<p><a href="announcements.aspx?action=list">公告列表</a></p>
	<form method="post" action="announcements.aspx?action=<%= action %>">
		<input type="hidden" name="<%= action == "edit" ? "savenews" : "addnews" %>" value="1" />
		<input type="hidden" name="newid" value="<%= newid %>" />
		<p>版面：<select name="BoardJumpList"><option value="0"<%= BoardJumpList == "0" ? " selected=\"selected\"" : "" %>>论坛首页</option>
			<% Galraria.bbs.Entity.BoardJumpList boards = Galraria.bbs.Entity.ForumCaching.GetBoardJumpList(); if (boards != null) foreach (Galraria.bbs.Entity.BoardJumpList.BoardInfo b in boards) { %>
			<option value="<%= b.BoardId %>"<%= BoardJumpList == b.BoardId.ToString() ? " selected=\"selected\"" : "" %>><%= b.BoardType %></option><% } %></select></p>
		<p>标题：<input type="text" name="title" size="60" value="<%= title %>" /></p>
		<p>内容：<br /><textarea name="content" rows="8" cols="70"><%= content %></textarea></p>
		<p>背景音乐：<input type="text" name="bgs" size="60" value="<%= bgs %>" /></p>
		<p><input type="submit" value="<%= action == "edit" ? "保存" : "发布" %>" /></p>
	</form>
	<% } %>
</body>
</html>
