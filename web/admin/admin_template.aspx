<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_template" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>模板管理</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="模板管理" />
	<% string doAction = Request.QueryString["do_action"]; Galraria.Utils.TemplateInfo tpl = Galraria.Utils.TemplateInfo.CreateInstance(Request.QueryString["tpl_name"]);
	   string fileName = Request.QueryString["tpl_file_name"], skinName = Request.QueryString["skin_name"]; %>
	<p><a href="admin_template.aspx">模板列表</a> | <a href="admin_template_custom_label.aspx">自定义标签</a></p>
	<% if (tpl == null) { %>
	<form method="post" action="admin_template.aspx?do_action=delete_selected_tpl">
		<table class="tpllist">
			<tr><th></th><th>模板</th><th>操作</th></tr>
			<% foreach (string name in Galraria.Utils.TemplateInfo.GetTemplateNames()) { string q = Server.UrlEncode(name); %>
			<tr><td><input type="checkbox" name="tpl_list" value="<%= Server.HtmlEncode(name) %>" /></td><td><%= Server.HtmlEncode(name) %></td>
				<td><a href="admin_template.aspx?do_action=list_tpl&amp;tpl_name=<%= q %>">模板文件</a> <a href="admin_template.aspx?do_action=list_skin&amp;tpl_name=<%= q %>">风格</a>
					<a href="admin_template.aspx?do_action=rebuild_all_tpl&amp;tpl_name=<%= q %>">重新生成</a></td></tr>
			<% } %>
		</table>
		<p><input type="submit" value="删除选中的模板" onclick="return confirm('确定删除吗？')" /></p>
	</form>
	<% } else if (doAction == "edit_tpl") { %>
	<form method="post" action="admin_template.aspx?do_action=edit_tpl&amp;tpl_name=<%= Server.UrlEncode(tpl.Name) %>&amp;tpl_file_name=<%= Server.UrlEncode(fileName) %>">
		<p>模板 <%= Server.HtmlEncode(tpl.Name) %> 的文件 <%= Server.HtmlEncode(fileName) %> (自定义标签写作 {$标签名})：</p>
		<p><textarea name="tpl_content" rows="20" cols="90"><%= Server.HtmlEncode(tpl.GetTemplateFileContent(fileName, Request.ContentEncoding)) %></textarea></p>
		<p><input type="submit" value="保存" /></p>
	</form>
	<% } else if (doAction == "edit_skin" && tpl.GetTemplateSkinInfo(skinName) != null) { %>
	<form method="post" action="admin_template.aspx?do_action=edit_skin&amp;tpl_name=<%= Server.UrlEncode(tpl.Name) %>&amp;skin_name=<%= Server.UrlEncode(skinName) %>">
		<p>风格 <%= Server.HtmlEncode(skinName) %> 的 style.css：</p>
		<p><textarea name="tpl_content" rows="20" cols="90"><%= Server.HtmlEncode(tpl.GetTemplateSkinInfo(skinName).GetSkinFileContent(Request.ContentEncoding)) %></textarea></p>
		<p><input type="submit" value="保存" /></p>
	</form>
	<% } else if (doAction == "list_skin") { %>
	<form method="post" action="admin_template.aspx?do_action=delete_selected_skin&amp;tpl_name=<%= Server.UrlEncode(tpl.Name) %>">
		<p>模板 <%= Server.HtmlEncode(tpl.Name) %> 的风格：</p>
		<ul class="skinlist">
			<% foreach (string name in tpl.GetSkinNames()) { %>
			<li><input type="checkbox" name="skin_list" value="<%= Server.HtmlEncode(name) %>" /> <a href="admin_template.aspx?do_action=edit_skin&amp;tpl_name=<%= Server.UrlEncode(tpl.Name) %>&amp;skin_name=<%= Server.UrlEncode(name) %>"><%= Server.HtmlEncode(name) %></a></li>
			<% } %>
		</ul>
		<p><input type="submit" value="删除选中的风格" onclick="return confirm('确定删除吗？')" /></p>
	</form>
	<% } else { string[,] files = tpl.GetFiles(); %>
	<p>模板 <%= Server.HtmlEncode(tpl.Name) %> 的文件 (html/ 下，重新生成时写成 aspx/ 下的页面)：</p>
	<ul class="filelist">
		<% for (int i = 0; i < files.GetLength(0); i++) { %>
		<li><a href="admin_template.aspx?do_action=edit_tpl&amp;tpl_name=<%= Server.UrlEncode(tpl.Name) %>&amp;tpl_file_name=<%= Server.UrlEncode(files[i, 0]) %>"><%= Server.HtmlEncode(files[i, 0]) %></a></li>
		<% } %>
	</ul>
	<form method="get" action="admin_template.aspx">
		<p>新建模板文件：<input type="text" name="tpl_file_name" value=".html" /> <input type="hidden" name="do_action" value="edit_tpl" /><input type="hidden" name="tpl_name" value="<%= Server.HtmlEncode(tpl.Name) %>" /><input type="submit" value="编辑" /></p>
	</form>
	<% } %>
</body>
</html>
