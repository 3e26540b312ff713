<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_readme" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>后台首页</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="后台首页" />
	<p class="userbar"><gal:Span id="userbar" runat="server" /></p>
	<table class="readme">
		<tr><th colspan="2">服务器</th></tr>
		<tr><td>服务器地址</td><td><gal:Span id="ServerIp" runat="server" /></td></tr>
		<tr><td>运行环境</td><td><gal:Span id="dv_servernet" runat="server" /></td></tr>
		<tr><td>FSO 文件读写</td><td><gal:Span id="dv_serFos" runat="server" /></td></tr>
		<tr><td>JMail 邮件组件</td><td><gal:Span id="dv_serJmail" runat="server" /></td></tr>
		<tr><th colspan="2">论坛 <gal:Span id="bbsname" runat="server" /></th></tr>
		<tr><td>论坛名称</td><td><gal:Span id="dv_bbsName" runat="server" /></td></tr>
		<tr><td>论坛版本</td><td><gal:Span id="dv_version" runat="server" /></td></tr>
		<tr><td>版面数</td><td class="boards"><gal:Span id="dv_boards" runat="server" /></td></tr>
		<tr><td>主题数</td><td class="topics"><gal:Span id="dv_topicnum" runat="server" /></td></tr>
		<tr><td>回复数</td><td class="posts"><gal:Span id="dv_postnum" runat="server" /></td></tr>
		<tr><td>会员数</td><td class="users"><gal:Span id="dv_users" runat="server" /></td></tr>
	</table>
	<p><gal:Span id="bbsversion" runat="server" /> <gal:Span id="copyright" runat="server" /> <gal:Span id="_version" runat="server" /><gal:Span id="iframesrc" runat="server" /></p>
</body>
</html>
