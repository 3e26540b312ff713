<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_data_fix" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>数据修复</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="数据修复" />
	<form runat="server">
		<p><label><input type="radio" id="fixtotal" name="options" value="fixtotal" runat="server" checked /> 重新计算论坛的总数据 (会员、主题、帖子、今日帖)</label></p>
		<p><label><input type="radio" id="fixboards" name="options" value="fixboards" runat="server" /> 重新计算各版面的主题和帖子数，并据此计算总数据</label></p>
		<p><input type="submit" value="开始计算" /></p>
	</form>
	<table id="result" runat="server" class="result">
		<tr><th>计算结果</th></tr>
		<tr><td></td></tr>
	</table>
</body>
</html>
