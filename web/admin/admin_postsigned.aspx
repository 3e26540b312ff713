<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_postsigned" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>鉴定类型</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="鉴定类型" />
	<p><a href="admin_postsigned.aspx">鉴定类型列表</a> | <a href="admin_postsigned.aspx?action=new">添加鉴定类型</a></p>
	<% if (action == "new" || action == "edit") { %>
	<form method="post" enctype="multipart/form-data" action="admin_postsigned.aspx?action=<%= action %><% if (action == "edit") { %>&amp;id=<%= Server.HtmlEncode(Request.QueryString["id"]) %><% } %>">
		<p>名称：<input type="text" name="title" value="<%= post == null ? "" : Server.HtmlEncode(post.Title) %>" /></p>
		<p>标图：<input type="file" name="pic_up" /> (.gif .jpg .bmp，不大于 250 K)<% if (post != null && post.Pic != "") { %> <img src="../uploadfiles/<%= post.Pic %>" alt="" /><% } %></p>
		<p><input type="submit" name="SubSigned" value="保存" /></p>
	</form>
	<% } else { %>
	<form method="post" action="admin_postsigned.aspx">
		<table class="signedlist">
			<tr><th>删除</th><th>编号</th><th>名称</th><th>标图</th><th>使用次数</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="delete" runat="server" /></td><td><gal:Span id="id" runat="server" /></td><td><gal:Anchor id="title" runat="server" /></td>
				<td><gal:Span id="pic" runat="server" /></td><td><gal:Span id="usecount" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" value="删除选中的类型" /></p>
	</form>
	<% } %>
</body>
</html>
