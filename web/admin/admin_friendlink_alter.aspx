<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_friendlink_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改友情链接</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改友情链接" />
	<form runat="server">
		<p>名称：<asp:TextBox id="text" runat="server" /> 地址：<asp:TextBox id="url" runat="server" /></p>
		<p>图标地址：<asp:TextBox id="logo" runat="server" /> 宽：<asp:TextBox id="mwidth" runat="server" Columns="4" /> 高：<asp:TextBox id="mheight" runat="server" Columns="4" /></p>
		<p>排序：<asp:TextBox id="sortid" runat="server" Columns="4" /> <input type="submit" value="保存" /> <a href="admin_friendlink.aspx">返回</a></p>
	</form>
</body>
</html>
