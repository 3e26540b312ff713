<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_commend" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>会员推荐</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="会员推荐" />
	<p><a href="admin_commend.aspx">等待审核的推荐</a> | <a href="admin_commend.aspx?action=all">所有推荐</a> | <a href="../Recommendtopic.aspx" target="_blank">推荐主题</a></p>
	<% if (Action == "set") { %>
	<form runat="server" action="admin_commend.aspx">
		<p>主题：<gal:Span id="Title" runat="server" /><gal:Span id="CommendID" runat="server" /></p>
		<p>推荐标题：<asp:TextBox id="AliasTitle" runat="server" Columns="50" /> (为空时用主题的标题)</p>
		<p><input type="hidden" name="action" value="saveset" /><input type="submit" value="审核并保存" /></p>
	</form>
	<% } else { %>
	<form runat="server" action="admin_commend.aspx">
		<table class="commendlist">
			<tr><th></th><th>主题</th><th>作者</th><th>推荐时间</th><th>状态</th><th></th></tr>
			<asp:Repeater id="list" runat="server" EnableViewState="false"><ItemTemplate>
			<tr><td><gal:Span id="CommendID" runat="server" /></td><td><gal:Anchor id="Title" runat="server" /></td><td><gal:Anchor id="PostUserName" runat="server" /></td>
				<td><gal:Span id="DateAndTime" runat="server" /></td><td><gal:Span id="AuditStatu" runat="server" /></td><td><gal:Anchor id="Modify" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><select name="action"><option value="audit">审核通过</option><option value="delete">删除</option></select> <input type="submit" value="执行" /></p>
	</form>
	<% } %>
</body>
</html>
