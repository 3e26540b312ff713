<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_review_reply" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>查看回帖</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="查看回帖" />
	<p>作者：<gal:Anchor id="name" runat="server" /> 时间：<gal:Span id="addtime" runat="server" /></p>
	<div class="content"><gal:Span id="content" runat="server" /></div>
	<p><a href="admin_reply.aspx">返回回帖回收站</a></p>
</body>
</html>
