<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.quan_admin_index" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>圈子聚合首页设置</title>
</head>
<body>
	<h3>圈子聚合首页设置</h3>
	<p><a href="quan_admin_index.aspx?modle=9">首页项目</a> | <a href="quan_admin_type.aspx">圈子分类</a> | <a href="quan.aspx" target="_blank">查看圈子聚合</a></p>
	<p class="msg"><%= Msg %></p>
	<% if (quan_items_obj != null) { %>
	<form method="post" enctype="multipart/form-data" action="quan_admin_index.aspx?modle=9">
		<p>快捷导航说明：<textarea name="desc_top1" rows="3" cols="60"><%= Server.HtmlEncode(quan_items_obj.desc_top1) %></textarea></p>
		<p>导航链接一：<input type="text" name="links_2" size="60" value="<%= Server.HtmlEncode(quan_items_obj.links_2) %>" /></p>
		<p>导航链接二：<input type="text" name="links_3" size="60" value="<%= Server.HtmlEncode(quan_items_obj.links_3) %>" /></p>
		<p>首页图片 (.gif, .jpg, .bmp)：<input type="file" name="uppic_1" /> <%= quan_items_obj.uppic_1.Length > 0 ? "<img src=\"" + Galraria.Utils.Config.uploadfiles + quan_items_obj.uppic_1 + "\" alt=\"\" />" : "" %></p>
		<p>图片链接：<input type="text" name="uppic_1_link" size="60" value="<%= Server.HtmlEncode(quan_items_obj.uppic_1_link) %>" /></p>
		<p><input type="submit" name="sub_module9" value="保存" /></p>
	</form>
	<% } %>
</body>
</html>
