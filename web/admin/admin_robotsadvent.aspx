<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_robotsadvent" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>搜索引擎来访</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="搜索引擎来访" />
	<form method="get" action="admin_robotsadvent.aspx">
		<p>客户端含有：<input type="text" id="keyword" runat="server" /> <input type="submit" value="查找" /> <a href="admin_robotsadvent.aspx?action=clear" onclick="return confirm('确定清空全部记录吗？')">清空记录</a></p>
	</form>
	<form runat="server">
		<p class="result"><gal:Span id="result" runat="server" /></p>
		<table class="robotlist">
			<tr><th></th><th>页面</th><th>地址</th><th>搜索引擎</th><th>时间</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="remove" runat="server" /></td><td><gal:Anchor id="pagetitle" runat="server" /></td><td><gal:Anchor id="rawurl" runat="server" /></td>
				<td><gal:Anchor id="agent" runat="server" /></td><td><gal:Span id="happentime" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<gal:Pager id="pager" runat="server" />
		<p><input type="submit" value="删除选中的记录" /></p>
	</form>
</body>
</html>
