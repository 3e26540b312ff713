<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_user_search" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>用户资料查询</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="用户资料查询" />
	<form method="get" action="admin_user_search.aspx">
		<input type="hidden" name="action" value="search" />
		<p>注册名开头：<input type="text" id="name" runat="server" /> 最后登录IP：<input type="text" id="ip" runat="server" /> (可用 * 通配)</p>
		<p>最后登录早于：<input type="text" id="lasttime" runat="server" /> (如 2008-1-1) 积分从 <input type="text" id="expmin" runat="server" size="6" /> 到 <input type="text" id="expmax" runat="server" size="6" /></p>
		<p><input type="checkbox" id="islock" runat="server" value="1" />锁定的会员 <input type="checkbox" id="iswaitactivate" runat="server" value="1" />待激活的会员 <input type="submit" value="查询" /></p>
	</form>
	<form runat="server">
		<table class="userlist">
			<tr id="initrow" runat="server"><td>请输入查询条件</td></tr>
			<asp:Repeater id="list" runat="server">
			<HeaderTemplate><tr><th>选择</th><th>注册名</th><th>性别</th><th>用户组</th><th>状态</th><th>帖子</th><th>积分</th><th>最后IP</th><th>最后登录</th><th>注册</th><th>操作</th></tr></HeaderTemplate>
			<ItemTemplate>
			<tr><td><gal:Span id="box" runat="server" /></td><td><gal:Anchor id="name" runat="server" /></td><td><gal:Span id="sex" runat="server" /></td>
				<td><gal:Span id="level" runat="server" /></td><td><gal:Span id="status" runat="server" /></td><td><gal:Span id="post" runat="server" /></td>
				<td><gal:Span id="experience" runat="server" /></td><td><gal:Span id="lastip" runat="server" /></td><td><gal:Span id="lasttime" runat="server" /></td>
				<td><gal:Span id="jointime" runat="server" /></td><td><gal:Anchor id="alter" runat="server" Text="编辑" /></td></tr>
			</ItemTemplate></asp:Repeater>
			<tr id="operaterow" runat="server"><td>对选中的会员：<input type="radio" id="activate" name="operate" runat="server" />激活 <input type="radio" id="delete" name="operate" runat="server" />删除 <input type="submit" value="执行" /></td></tr>
		</table>
		<gal:Pager id="pager" runat="server" />
		<gal:Span id="result" runat="server" />
	</form>
</body>
</html>
