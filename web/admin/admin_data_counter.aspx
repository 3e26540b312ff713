<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_data_counter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>数据统计</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="数据统计" />
	<table id="table1" runat="server" class="counter">
		<tr><th colspan="5">论坛近期数据 <select id="selection" runat="server" onchange="location.href='admin_data_counter.aspx?counttype='+this.value"><option value="1">按日</option><option value="2">按周</option><option value="3">按月</option></select></th></tr>
		<tr><td></td><td colspan="4"></td></tr>
		<tr><td></td><td></td><td></td><td></td><td></td></tr>
		<tr><td>新会员</td><td></td><td></td><td></td><td></td></tr>
		<tr><td>新主题</td><td></td><td></td><td></td><td></td></tr>
		<tr><td>新帖子</td><td></td><td></td><td></td><td></td></tr>
		<tr><td>新附件</td><td></td><td></td><td></td><td></td></tr>
	</table>
	<table id="table2" runat="server" class="counter">
		<tr><th colspan="2">论坛总数据</th></tr>
		<tr><td>会员</td><td></td></tr>
		<tr><td>主题</td><td></td></tr>
		<tr><td>帖子</td><td></td></tr>
		<tr><td>附件</td><td></td></tr>
	</table>
	<table id="table3" runat="server" class="counter">
		<tr><th colspan="2">在线</th></tr>
		<tr><td>在线人数</td><td></td></tr>
		<tr><td>最高在线</td><td></td></tr>
		<tr><td>在线修正</td><td></td></tr>
	</table>
</body>
</html>
