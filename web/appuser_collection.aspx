<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.ServerOnly.appuser_collection" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛使用者列表 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form runat="server">
	<p>排序：<select id="sort" runat="server" onchange="location='appuser_collection.aspx?sort='+this.value">
		<option value="days">使用时间</option><option value="data">数据量</option><option value="version">版本</option>
		<option value="firsttime">首次登记</option><option value="lasttime">最后登记</option></select></p>
	<table class="category collection">
		<tr><th></th><th>论坛</th><th>地址</th><th>版本</th><th>首次登记</th><th>最后登记</th><th>数据量</th></tr>
		<asp:Repeater id="list" runat="server"><ItemTemplate>
		<tr class="site"><td><gal:Span id="box" runat="server" /></td><td><gal:Anchor id="bbsname" runat="server" /></td><td><gal:Anchor id="bbslink" runat="server" /></td>
			<td><gal:Span id="version" runat="server" /></td><td><gal:Span id="addtime" runat="server" /></td><td><gal:Span id="signintime" runat="server" /></td><td><gal:Span id="datacount" runat="server" /></td></tr>
		</ItemTemplate></asp:Repeater>
	</table>
	<gal:Pager id="pager" runat="server" />
	<p><input type="submit" value="删除选中的记录" /> <gal:Span id="result" runat="server" /></p>
	</form>
</body>
</html>
