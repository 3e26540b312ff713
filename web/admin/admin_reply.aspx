<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_reply" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>回帖回收站</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="回帖回收站" />
	<form runat="server">
		<p class="result"><gal:Span id="result" runat="server" /></p>
		<table class="replylist">
			<tr><th></th><th>内容</th><th>主题</th><th>作者</th><th>时间</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="primarykey" runat="server" /></td><td><gal:Anchor id="content" runat="server" /></td>
				<td><gal:Anchor id="topic" runat="server" Text="查看" /> <gal:Span id="topicid" runat="server" /></td>
				<td><gal:Anchor id="name" runat="server" /></td><td><gal:Span id="addtime" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<gal:Pager id="pager" runat="server" />
		<p><label><input type="radio" id="restore" name="operate" runat="server" /> 还原到论坛</label> <label><input type="radio" id="remove" name="operate" runat="server" /> 彻底删除</label>
			<input type="submit" value="执行" /></p>
	</form>
</body>
</html>
