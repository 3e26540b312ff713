<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_group" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>圈子管理</title>
	<script type="text/javascript">
	function ChkSelected(select, value) { for (var i = 0; i < select.options.length; i++) if (select.options[i].value == value) select.options[i].selected = true; }
	function isDelete(url) { if (confirm('确定要删除这个圈子吗？')) location.href = url; }
	function IEvent(type, input) { }
	</script>
</head>
<body>
	<admin:Header id="header" runat="server" Title="圈子管理" />
	<p><a href="admin_group.aspx">圈子列表</a> | <a href="admin_group.aspx?orders=1">申请中</a> | <a href="admin_group.aspx?orders=2">已通过</a> | <a href="admin_group.aspx?orders=3">按帖数</a> | <a href="admin_group.aspx?orders=4">按人数</a> | <a href="admin_group.aspx?HtmlMark=view">圈子成员</a></p>
<% if (HtmlMark == "view") { %>
	<form name="theform" method="post" action="admin_group.aspx?HtmlMark=view&amp;groupid=<%= Server.HtmlEncode(Request.QueryString["groupid"] ?? "") %>">
		<p>成员名：<input type="text" name="S_keyword" /> 圈子名：<input type="text" name="S_GroupName" /> <input type="submit" value="查找" /></p>
		<table class="grouplist">
			<tr><th>选择</th><th>成员</th><th>介绍</th><th>圈子</th><th>状态</th></tr>
			<asp:Repeater id="list2" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="lid" runat="server" /></td><td><gal:Anchor id="UserName" runat="server" /></td><td><gal:Span id="Intro" runat="server" /></td>
				<td><gal:Span id="GroupName" runat="server" /></td><td><gal:Span id="IsLock" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" name="act" value="删除选中的成员" /> <input type="submit" name="act1" value="更新选中成员的状态" /></p>
	</form>
<% } else { %>
	<form method="get" action="admin_group.aspx"><p>圈子名：<input type="text" name="keyword" value="<%= Server.HtmlEncode(keyword) %>" /> <input type="submit" value="查找" /></p></form>
	<form name="batchform" method="post" action="admin_group.aspx?HtmlMark=edit2">
		<table class="grouplist">
			<tr><th>选择</th><th>圈子</th><th>创建人</th><th>成员</th><th>帖子</th><th>主题</th><th>每天发帖限制</th><th>申请时间</th><th>状态</th><th>操作</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="groupid" runat="server" /></td><td><gal:Span id="GroupName" runat="server" /></td><td><gal:Anchor id="AppUserName" runat="server" /></td>
				<td><gal:Span id="UserNum" runat="server" /></td><td><gal:Span id="PostNum" runat="server" /></td><td><gal:Span id="TopicNum" runat="server" /></td>
				<td><gal:Span id="LimitUser" runat="server" /></td><td><gal:Span id="AppDate" runat="server" /></td><td><gal:Span id="stats" runat="server" /></td><td><gal:Span id="edit" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" value="更新选中的圈子" /></p>
	</form>
	<h3><%= HtmlMark == "edit" ? "修改圈子" : "添加圈子" %></h3>
	<form method="post" action="<%= HtmlMark == "edit" ? "admin_group.aspx?HtmlMark=save&amp;groupid=" + Server.HtmlEncode(Request.QueryString["groupid"]) : "admin_group.aspx" %>">
		<p>圈子名称：<input type="text" name="GroupName" value="<%= Server.HtmlEncode(mGroupName ?? "") %>" /> 创建人：<input type="text" name="AppUserName" value="<%= Server.HtmlEncode(mAppUserName ?? "") %>" /></p>
		<p>简介：<textarea name="GroupInfo" rows="3" cols="50"><%= Server.HtmlEncode(mGroupInfo ?? "") %></textarea></p>
		<p>状态：<input type="text" name="GroupStats" value="<%= mStat ?? "1" %>" size="2" /> (0 审核 1 正常 2 锁定 3 关闭)
			每天发帖限制：<input type="text" name="LimitUser" value="<%= mLimitUser ?? "0" %>" size="4" />
			圈友审核：<input type="text" name="Locked" value="<%= mLocked ?? "0" %>" size="2" /> 帖子审核：<input type="text" name="ViewFlag" value="<%= mViewFlag ?? "0" %>" size="2" /> (1 是 0 否)</p>
		<p><input type="submit" name="<%= HtmlMark == "edit" ? "Save" : "AddNew" %>" value="保存" /></p>
	</form>
<% } %>
	<gal:Pager id="pager" runat="server" />
</body>
</html>
