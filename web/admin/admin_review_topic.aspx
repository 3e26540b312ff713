<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_review_topic" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>查看主题</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="查看主题" />
	<table class="postlist">
		<asp:Repeater id="list" runat="server"><ItemTemplate>
		<tr><td><gal:Span id="mark" runat="server" /> <gal:Anchor id="name" runat="server" /> <gal:Span id="addtime" runat="server" /></td></tr>
		<tr><td class="content"><gal:Span id="content" runat="server" /></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
	<gal:Pager id="pager" runat="server" />
</body>
</html>
