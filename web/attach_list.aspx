<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.attach_list" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛附件集 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form method="get" action="attach_list.aspx">
		<p>上传者：<input type="text" name="uploader" value="<%= Server.HtmlEncode(uploader) %>" />
			<select name="filter"><option value="all">全部</option><option value="image">图片</option><option value="nonimage">其他文件</option></select>
			<input type="submit" value="查看" /></p>
	</form>
	<p class="statistic"><%= attachstatistic %></p>
	<p class="result"><%= result %></p>
	<form method="post" action="attach_list.aspx">
	<table class="category attachs">
		<tr><th style="display:<%= operaterow %>">选择</th><th>文件</th><th>上传者</th><th>大小</th><th>下载</th><th>主题</th><th>时间</th></tr>
		<% foreach (Galraria.bbs.Kernel.Attach_list a in AttachList) { %>
		<tr class="attach"><td style="display:<%= operaterow %>"><input type="checkbox" name="attachid" value="<%= a.f_id %>" /></td>
			<td><a href="attach.aspx?attachid=<%= a.f_id %>"><%= Server.HtmlEncode(a.F_Viewname) %></a></td>
			<td><%= Server.HtmlEncode(a.F_Username) %></td><td><%= a.F_FileSize %></td><td class="downs"><%= a.F_DownNum %></td>
			<td><a href="topic.aspx?topicid=<%= a.topicid %>"><%= a.title %></a></td><td><%= a.F_Addtime %></td></tr>
		<% } %>
	</table>
	<p style="display:<%= operaterow %>"><input type="submit" value="删除选中的附件" /></p>
	</form>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
