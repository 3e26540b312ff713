<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.quan_admin_type" %>
<%@ Import Namespace="System.Data" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>圈子分类 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<h3>圈子分类</h3>
	<p><a href="quan_admin_type.aspx">分类列表</a> | <a href="quan_admin_type.aspx?action=addnew">添加分类</a></p>
	<p class="msg"><%= Msg %></p>
	<% if (action == "addnew") { %>
	<form method="post" action="quan_admin_type.aspx?action=addnew"><p>分类名称：<input type="text" name="type_title" /> <input type="submit" value="添加" /></p></form>
	<% } else if (action == "edit" && GroupType != null && GroupType.Rows.Count > 0) { %>
	<form method="post" action="quan_admin_type.aspx?action=edit&amp;id=<%= GroupType.Rows[0]["id"] %>"><p>分类名称：<input type="text" name="type_title" value="<%= Server.HtmlEncode(GroupType.Rows[0]["title"].ToString()) %>" /> <input type="submit" value="修改" /></p></form>
	<% } else if (GroupType != null) { %>
	<table class="category types">
		<tr><th>分类</th><th>创建时间</th><th>操作</th></tr>
		<% foreach (DataRow r in GroupType.Rows) { %>
		<tr><td><a href="quan_1.aspx?typeid=<%= r["id"] %>"><%= Server.HtmlEncode(r["title"].ToString()) %></a></td><td><%= r["createdate"] %></td>
			<td><a href="quan_admin_type.aspx?action=edit&amp;id=<%= r["id"] %>">修改</a> <a href="quan_admin_type.aspx?delete_id=<%= r["id"] %>">删除</a></td></tr>
		<% } %>
	</table>
	<% } %>
</body>
</html>
