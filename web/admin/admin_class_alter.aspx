<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_class_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改主题分类</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改主题分类" />
	<form runat="server">
		<p>分类名称：<asp:TextBox id="classname" runat="server" /></p>
		<p>说明：<asp:TextBox id="description" runat="server" /></p>
		<p><input type="submit" value="修改" /> <gal:Anchor id="returnto" runat="server" Text="返回分类列表" /></p>
	</form>
</body>
</html>
