<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.leftbar" %>
<%@ Import Namespace="Galraria.bbs.Entity" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<ul>
	<% foreach (BoardJumpList.BoardInfo board in BoardInfoArray) { %>
		<li class="depth<%= board.Depth %>" id="board<%= board.BoardId %>"><a href="<%= board.Depth == 0 ? "index.aspx" : "board.aspx" %>?boardid=<%= board.BoardId %>" target="main"><%= board.BoardType %></a></li>
	<% } %>
	</ul>
</body>
</html>
