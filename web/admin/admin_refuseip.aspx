<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_refuseip" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>IP 限制</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="IP 限制" />
	<h3>登录限制的 IP 段</h3>
	<ul class="iplist">
		<asp:Repeater id="loglist" runat="server"><ItemTemplate>
		<li><gal:Span id="logiprange" runat="server" /> <gal:Anchor id="logremove" runat="server" Text="删除" /></li>
		</ItemTemplate></asp:Repeater>
	</ul>
	<h3>注册限制的 IP 段</h3>
	<ul class="iplist">
		<asp:Repeater id="reglist" runat="server"><ItemTemplate>
		<li><gal:Span id="regiprange" runat="server" /> <gal:Anchor id="regremove" runat="server" Text="删除" /></li>
		</ItemTemplate></asp:Repeater>
	</ul>
	<form runat="server">
		<p>添加 IP 段：从 <asp:TextBox id="startip" runat="server" /> 到 <asp:TextBox id="endip" runat="server" />
			<asp:DropDownList id="DenyRange" runat="server"><asp:ListItem Value="0">登录限制</asp:ListItem><asp:ListItem Value="1">注册限制</asp:ListItem></asp:DropDownList>
			<input type="submit" value="添加" /></p>
	</form>
</body>
</html>
