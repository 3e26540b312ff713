<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_friendlink" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>友情链接</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="友情链接" />
	<table class="linklist">
		<tr><th>排序</th><th>名称</th><th>图标</th><th>地址</th><th>操作</th></tr>
		<asp:Repeater id="list" runat="server"><ItemTemplate>
		<tr><td><gal:Span id="sortid" runat="server" /></td><td><gal:Span id="text" runat="server" /></td><td><gal:Img id="logo" runat="server" /></td>
			<td><gal:Anchor id="url" runat="server" /></td><td><gal:Anchor id="alter" runat="server" Text="修改" /> <gal:Anchor id="remove" runat="server" Text="删除" /></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
	<h3>添加友情链接</h3>
	<form runat="server">
		<p>名称：<asp:TextBox id="text" runat="server" /> 地址：<asp:TextBox id="url" runat="server" Text="http://" /></p>
		<p>图标地址：<asp:TextBox id="logo" runat="server" /> 宽：<asp:TextBox id="mwidth" runat="server" Text="88" Columns="4" /> 高：<asp:TextBox id="mheight" runat="server" Text="31" Columns="4" /></p>
		<p>排序：<asp:TextBox id="sortid" runat="server" Text="0" Columns="4" /> <input type="submit" value="添加" /></p>
	</form>
</body>
</html>
