<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_class_add" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>主题分类</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="主题分类" />
	<p><gal:Anchor id="returntoboard" runat="server" Text="返回版面设置" /></p>
	<table class="classlist">
		<tr><th>分类</th><th>说明</th><th>操作</th></tr>
		<asp:Repeater id="inclass" runat="server"><ItemTemplate>
		<tr><td><gal:Span id="classname" runat="server" /></td><td><gal:Span id="desc" runat="server" /></td>
			<td><gal:Anchor id="alter" runat="server" Text="修改" /> <gal:Anchor id="remove" runat="server" Text="删除" /></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
	<form runat="server">
		<p>分类名称：<input type="text" name="classname" /> 说明：<input type="text" name="description" /> <input type="submit" value="添加分类" /></p>
	</form>
</body>
</html>
