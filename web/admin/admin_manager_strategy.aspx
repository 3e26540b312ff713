<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_manager_strategy" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>管理权限</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="用户组的管理权限" />
	<p><a href="admin_usergroup.aspx">返回用户组列表</a></p>
	<form id="form" runat="server">
		<table class="strategy">
			<tr><td>删除主题</td><td><asp:RadioButtonList id="AllowDeleteTopic" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>删除回帖</td><td><asp:RadioButtonList id="AllowDeleteReply" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>移动主题</td><td><asp:RadioButtonList id="AllowMoveTopic" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>锁定主题</td><td><asp:RadioButtonList id="AllowLockTopic" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>置顶主题</td><td><asp:RadioButtonList id="AllowTopTopic" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>设置精华</td><td><asp:RadioButtonList id="AllowEliteTopic" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>编辑帖子</td><td><asp:RadioButtonList id="AllowEditPost" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>审核帖子</td><td><asp:RadioButtonList id="AllowCheckPost" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>查看IP</td><td><asp:RadioButtonList id="AllowViewIp" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>锁定会员</td><td><asp:RadioButtonList id="AllowLockUser" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>评价帖子</td><td><asp:RadioButtonList id="AllowAppraise" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>推荐主题</td><td><asp:RadioButtonList id="AllowRecommend" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>管理附件</td><td><asp:RadioButtonList id="AllowManageAttach" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
			<tr><td>管理公告</td><td><asp:RadioButtonList id="AllowManageAnnounce" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow"><asp:ListItem Value="1">是</asp:ListItem><asp:ListItem Value="0">否</asp:ListItem></asp:RadioButtonList></td></tr>
		</table>
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
