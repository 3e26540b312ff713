<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.Kernel.AdminMain" %>
<%@ Import Namespace="System.Data" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>扩展积分</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="扩展积分 (files/localfiles/exexp.xml)" />
	<table class="exexplist">
		<tr><th>字段</th><th>名称</th><th>单位</th><th>初始值</th><th>启用</th><th>显示</th><th>操作</th></tr>
<% foreach (DataRow row in Galraria.bbs.Handlers.UserHandler.ExtExps.Rows) { %>
		<tr><td><%= row["Field"] %></td><td><%= Server.HtmlEncode(row["Name"].ToString()) %></td><td><%= Server.HtmlEncode(row["Unit"].ToString()) %></td><td><%= row["Initialization"] %></td>
			<td><%= row["Enabled"] %></td><td><%= row["Visible"] %></td><td><a href="admin_extend_experience_alter.aspx?field=<%= row["Field"] %>">修改</a></td></tr>
<% } %>
	</table>
</body>
</html>
