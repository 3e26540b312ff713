<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_remove" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>删除版面</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="删除版面" />
	<form runat="server">
		<p>确定要删除版面“<gal:Span id="boardname" runat="server" />”吗？它的子版面将成为一级版面。</p>
		<p><input type="submit" value="删除" /></p>
	</form>
</body>
</html>
