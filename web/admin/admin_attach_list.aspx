<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_attach_list" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="gal2" Namespace="Galraria.bbs.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>附件管理</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="附件管理" />
	<form method="get" action="admin_attach_list.aspx">
		<p>上传者：<input type="text" id="uploader" runat="server" /> 主题ID：<input type="text" id="topicid" runat="server" size="6" /> 回帖ID：<input type="text" id="replyid" runat="server" size="6" />
			版面：<gal2:BoardSelect id="inboards" runat="server" />
			<select id="filter" runat="server"><option value="">所有附件</option><option value="image">图片</option><option value="nonimage">非图片</option></select>
			<input type="submit" value="查找" /></p>
	</form>
	<form runat="server">
		<p class="result"><gal:Span id="result" runat="server" /></p>
		<table class="attachlist">
			<tr><th></th><th>附件</th><th>大小</th><th>下载</th><th>主题</th><th>主题ID</th><th>上传者</th><th>上传时间</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="attachid" runat="server" /></td><td><gal:Anchor id="attachname" runat="server" /></td><td><gal:Span id="attachsize" runat="server" /></td>
				<td><gal:Span id="downs" runat="server" /></td><td><gal:Anchor id="topictitle" runat="server" /></td><td><gal:Span id="topicid" runat="server" /></td>
				<td><gal:Anchor id="username" runat="server" /></td><td><gal:Span id="uploadtime" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<gal:Pager id="pager" runat="server" />
		<p><input type="submit" value="删除选中的附件" /></p>
	</form>
</body>
</html>
