<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.index_left" %>
<%@ Import Namespace="Galraria.bbs.Entity" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<% foreach (BoardList category in GetBoardList()) { %>
	<dl class="category" id="category<%= category.BoardId %>">
		<dt><a href="index.aspx?boardid=<%= category.BoardId %>" target="main"><%= category.BoardType %></a></dt>
		<% foreach (BoardList.BoardInfo board in category.Children) { %>
		<dd class="board" id="board<%= board.BoardId %>"><a href="board.aspx?boardid=<%= board.BoardId %>" target="main"><%= board.BoardType %></a></dd>
		<% } %>
	</dl>
	<% } %>
</body>
</html>
