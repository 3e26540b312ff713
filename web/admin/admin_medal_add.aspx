<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_medal_add" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>授予勋章</title>
	<script type="text/javascript">
	function onclicktr(icon, name) { document.getElementById('medal').value = icon; }
	</script>
</head>
<body>
	<admin:Header id="header" runat="server" Title="授予勋章" />
	<p><a href="admin_medal_setting.aspx">勋章设置</a></p>
	<form runat="server">
		<table class="medallist">
			<tr><th>勋章 (点选)</th><th>名称</th><th>说明</th><th>图片</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr id="row" runat="server"><td><gal:Img id="iconshow" runat="server" alt="" /></td><td><gal:Span id="name" runat="server" /></td><td><gal:Span id="remark" runat="server" /></td><td><gal:Span id="icon" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p>授予会员：<asp:TextBox id="username" runat="server" /> 勋章图片：<asp:TextBox id="medal" runat="server" /> 说明：<asp:TextBox id="remark" runat="server" Columns="40" /></p>
		<p><input type="submit" value="授予" /></p>
	</form>
</body>
</html>
