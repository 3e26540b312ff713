<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_message" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>短信管理</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="批量删除短信" />
	<p>短信共 <gal:Span id="total" runat="server" /> 条，已读 <gal:Span id="read" runat="server" /> 条，收发双方都已删除 <gal:Span id="predel" runat="server" /> 条。</p>
	<form runat="server">
		<p>删除 <asp:DropDownList id="days" runat="server">
				<asp:ListItem Value="-1">所有日期</asp:ListItem><asp:ListItem Value="1">一天前</asp:ListItem><asp:ListItem Value="7">一星期前</asp:ListItem>
				<asp:ListItem Value="30" Selected="True">一个月前</asp:ListItem><asp:ListItem Value="90">三个月前</asp:ListItem><asp:ListItem Value="180">半年前</asp:ListItem><asp:ListItem Value="365">一年前</asp:ListItem>
			</asp:DropDownList> 发送的
			<asp:DropDownList id="items" runat="server">
				<asp:ListItem Value="1">收发双方都已删除的短信</asp:ListItem><asp:ListItem Value="2">已读的短信</asp:ListItem><asp:ListItem Value="3">所有短信</asp:ListItem>
			</asp:DropDownList> <input type="submit" value="删除" onclick="return confirm('确定要删除吗？')" /></p>
		<p><gal:Span id="result" runat="server" /></p>
	</form>
</body>
</html>
