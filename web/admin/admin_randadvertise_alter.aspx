<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_randadvertise_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改随机广告</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改随机广告" />
	<form runat="server">
		<p>名称：<asp:TextBox id="name" runat="server" /></p>
		<p>内容 (HTML)：<br /><asp:TextBox id="content" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></p>
		<p><input type="submit" value="保存" /> <a href="admin_randadvertise.aspx">返回</a></p>
	</form>
</body>
</html>
