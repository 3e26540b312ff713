<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_category_add" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>添加分类</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="添加分类" />
	<form runat="server">
		<p>分类名称：<asp:TextBox id="categoryname" runat="server" /> <input type="submit" value="添加" /></p>
	</form>
</body>
</html>
