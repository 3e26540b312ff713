<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_strategy" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面权限</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="版面权限" />
	<p><gal:Anchor id="returnRoleList" runat="server" Text="返回版面的用户组列表" /></p>
	<form id="form" runat="server">
		<table class="strategy">
			<tr><td>浏览版面</td><td><asp:RadioButtonList id="AllowAccess" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>发表主题</td><td><asp:RadioButtonList id="AllowNewTopic" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>发表回复</td><td><asp:RadioButtonList id="AllowNewReply" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>发起投票</td><td><asp:RadioButtonList id="AllowNewVote" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>引用</td><td><asp:RadioButtonList id="AllowQuote" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>上传附件</td><td><asp:RadioButtonList id="AllowUpload" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>阅读积分最多设为</td><td><asp:TextBox id="BrowseRequireLimit" runat="server" Columns="6" /></td></tr>
			<tr><td>阅读金钱最多设为</td><td><asp:TextBox id="BrowseMoneyLimit" runat="server" Columns="6" /></td></tr>
			<tr><td>隐藏内容</td><td><asp:RadioButtonList id="AllowHide" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>代码</td><td><asp:RadioButtonList id="AllowCode" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>Flash</td><td><asp:RadioButtonList id="AllowFlash" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>多媒体</td><td><asp:RadioButtonList id="AllowMedia" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>查看精华</td><td><asp:RadioButtonList id="AllowElite" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>参与投票</td><td><asp:RadioButtonList id="AllowVote" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
		</table>
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
