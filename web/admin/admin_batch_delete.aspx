<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_batch_delete" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>批量删除</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="批量删除" />
	<form runat="server">
		<asp:Panel id="searchPanel" runat="server">
			<p>发表时间：<input type="text" id="time1" runat="server" /> 至 <input type="text" id="time2" runat="server" /> (yyyy-MM-dd)</p>
			<p>作者：<asp:TextBox id="users" runat="server" /> (多个用“,”分隔)</p>
			<p>内容含有：<asp:TextBox id="keywords" runat="server" /> (多个用“,”分隔)</p>
			<asp:CheckBox id="subExperience" runat="server" Visible="false" /><asp:CheckBox id="subMoney" runat="server" Visible="false" />
			<p><asp:Button id="search" runat="server" Text="查找" OnClick="ondelete" /></p>
		</asp:Panel>
		<asp:Panel id="confirmPanel" runat="server" Visible="false">
			<p><gal:Span id="confirmMessage" runat="server" /> 确定删除吗？</p>
			<input type="hidden" id="topicids" runat="server" /><input type="hidden" id="replyids" runat="server" />
			<p><label><input type="checkbox" name="deduct" value="1" /> 按用户组设置扣除作者的经验和财富</label></p>
			<p><asp:Button id="ok" runat="server" Text="删除" OnClick="onok" /> <asp:Button id="cancel" runat="server" Text="取消" OnClick="oncancel" /></p>
		</asp:Panel>
	</form>
</body>
</html>
