<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_cache_remove" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>缓存管理</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="缓存管理" />
	<form runat="server">
		<p>论坛的缓存项 (删除后下一次用到时重新建立)：</p>
		<gal:Span id="cacheditems" runat="server" />
		<p><input type="submit" value="删除选中的缓存项" /></p>
	</form>
</body>
</html>
