<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_setting_Invite" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>邀请注册设置</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="邀请注册设置" />
	<p><a href="admin_setting_Invite.aspx">邀请注册列表</a> | <a href="admin_setting_Invite.aspx?Act=AddSetting">添加用户组的邀请设置</a> (邀请注册的开关是 files/config/settings.config 的 EnableUsedInvite)</p>
	<div style="display:<%# displayList %>">
		<form method="post" action="admin_setting_Invite.aspx?Act=DelInfo">
			<table class="invitelist">
				<tr><th>删除</th><th>用户组</th><th>邀请码数</th><th>操作</th></tr>
				<asp:Repeater id="list" runat="server"><ItemTemplate>
				<tr><td><gal:Span id="delete" runat="server" /></td><td><gal:Span id="usergroup" runat="server" /></td><td><gal:Span id="codenum" runat="server" /></td><td><gal:Span id="Edit" runat="server" /></td></tr>
				</ItemTemplate></asp:Repeater>
			</table>
			<p><input type="submit" value="删除选中的设置" /></p>
		</form>
	</div>
	<div style="display:<%# displayAddSetting %>">
		<form method="post" action="admin_setting_Invite.aspx?Act=<%# action %>&amp;id=<%# Server.UrlEncode(Get("id")) %>">
			<p>用户组：<select name="usergroup"><% foreach (string g in (strusergroups ?? "").Split('$')) { string[] p = g.Split('|'); if (p.Length == 2) { %>
				<option value="<%= p[0] %>"<%= p[0] == groupid.ToString() ? " selected=\"selected\"" : "" %>><%= p[1] %></option><% } } %>
			</select></p>
			<p>每个会员的邀请码数：<input type="text" name="codenum" value="<%# codenum %>" size="6" /> 注册满几天后可邀请 / 邀请码有效天数：<input type="text" name="InDate" value="<%# InDate %>" size="6" /></p>
			<p>每个邀请码扣除金钱：<input type="text" name="submoney" value="<%# submoney %>" size="6" /> 扣除经验：<input type="text" name="subEP" value="<%# subEP %>" size="6" /></p>
			<p>被邀请人注册时邀请人得到金钱：<input type="text" name="InvitorAddMoney" value="<%# InvitorAddMoney %>" size="6" /> 经验：<input type="text" name="InvitorAddEP" value="<%# InvitorAddEP %>" size="6" /></p>
			<p>被邀请人得到金钱：<input type="text" name="InvitedAddMoney" value="<%# InvitedAddMoney %>" size="6" /> 经验：<input type="text" name="InvitedAddEP" value="<%# InvitedAddEP %>" size="6" /></p>
			<p><input type="submit" value="保存" /></p>
		</form>
	</div>
</body>
</html>
