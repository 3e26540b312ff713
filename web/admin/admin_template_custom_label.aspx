<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_template_custom_label" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>自定义标签</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="自定义标签" />
	<p><a href="admin_template_custom_label.aspx">标签列表</a> | <a href="admin_template_custom_label.aspx?do_action=new_label">新建标签</a> | <a href="admin_template.aspx">模板管理</a></p>
	<% string doAction = Request.QueryString["do_action"]; if (doAction == "new_label" || doAction == "edit_label") { %>
	<form method="post" action="admin_template_custom_label.aspx?do_action=<%= doAction %>">
		<input type="hidden" name="submit_flag" value="1" /><input type="hidden" name="label_id" value="<%= LabelId %>" />
		<p>标签名称：<input type="text" name="label_name" value="<%= Server.HtmlEncode(LabelName) %>" /> (模板中写作 {$标签名称})</p>
		<p>说明：<input type="text" name="label_description" value="<%= Server.HtmlEncode(LabelDescription) %>" size="50" /></p>
		<p>内容：<br /><textarea name="label_content" rows="8" cols="80"><%= Server.HtmlEncode(LabelContent) %></textarea></p>
		<% if (TemplateList.Length > 0) { %><p>使用它的模板文件：<% foreach (System.Data.DataRow row in TemplateList) { %> <%= Server.HtmlEncode(row["tpl_name"] + "/" + row["file_name"]) %><% } %></p><% } %>
		<p><input type="submit" value="保存"<%= LabelType == 1 ? " disabled=\"disabled\"" : "" %> /></p>
	</form>
	<% } else { %>
	<form method="post" action="admin_template_custom_label.aspx?do_action=delete_selected_tpl">
		<table class="labellist">
			<tr><th></th><th>标签</th><th>说明</th><th>建立时间</th></tr>
			<% foreach (System.Data.DataRow row in CustomLabelList) { %>
			<tr id="label<%= row["label_id"] %>"><td><input type="checkbox" name="label_id[]" value="<%= row["label_id"] %>" /></td>
				<td><a href="admin_template_custom_label.aspx?do_action=edit_label&amp;label_id=<%= row["label_id"] %>">{$<%= Server.HtmlEncode(row["label_name"].ToString()) %>}</a></td>
				<td><%= Server.HtmlEncode(row["description"].ToString()) %></td><td><%= row["creation_date"] %></td></tr>
			<% } %>
		</table>
		<p><input type="submit" value="删除选中的标签" onclick="return confirm('确定删除吗？')" /></p>
	</form>
	<% } %>
</body>
</html>
