<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_category_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改分类</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改分类" />
	<form runat="server">
		<p>分类：<asp:DropDownList id="categories" runat="server" /> 新名称：<asp:TextBox id="categoryname" runat="server" /></p>
		<p><asp:Button id="alter" runat="server" Text="修改" /> <asp:Button id="delete" runat="server" Text="删除" /></p>
	</form>
</body>
</html>
