<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_randadvertise" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>随机广告</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="随机广告" />
	<table class="adlist">
		<tr><th>广告</th><th>操作</th></tr>
		<asp:Repeater id="list" runat="server"><ItemTemplate>
		<tr><td><gal:Span id="name" runat="server" /></td><td><gal:Anchor id="alter" runat="server" Text="修改" /> <gal:Anchor id="remove" runat="server" Text="删除" /></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
	<h3>添加随机广告</h3>
	<form runat="server">
		<p>名称：<asp:TextBox id="name" runat="server" /></p>
		<p>内容 (HTML)：<br /><asp:TextBox id="content" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></p>
		<p><input type="submit" value="添加" /></p>
	</form>
</body>
</html>
