<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_extend_experience_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改扩展积分</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改扩展积分" />
	<p><a href="admin_extend_experience.aspx">返回扩展积分列表</a></p>
	<form runat="server">
		<p>字段：<gal:Span id="field" runat="server" /></p>
		<p>名称：<asp:TextBox id="name" runat="server" /> 单位：<asp:TextBox id="unit" runat="server" Columns="6" /> 新会员初始值：<asp:TextBox id="initialization" runat="server" Columns="6" /></p>
		<p><input type="checkbox" id="enabled" runat="server" />启用 <input type="checkbox" id="visibled" runat="server" />显示</p>
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
