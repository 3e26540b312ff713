<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_move" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>删除源版面</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="删除源版面" />
	<p>版面 <%= boardid %> 的 <%= topics %> 个主题、<%= replies %> 个回复已转移。</p>
	<p><a href="admin_board_move.aspx?Act=<%= Act %>&amp;boardid=<%= boardid %>">删除源版面</a> | <a href="admin_board_list.aspx">返回版面总览</a></p>
</body>
</html>
