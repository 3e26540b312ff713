<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_add" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>添加版面</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="添加版面" />
	<form runat="server">
		<p>版面名称：<asp:TextBox id="boardtype" runat="server" /></p>
		<p>版面别名：<asp:TextBox id="aliasname" runat="server" /> (用于地址改写，可不填)</p>
		<p>所属版面：<asp:DropDownList id="parentboard" runat="server" /></p>
		<p>版面说明：<asp:TextBox id="readme" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
		<p>版主：<asp:TextBox id="boardmaster" runat="server" /> (多个版主用“,”分隔)</p>
		<p>版面图标：<asp:TextBox id="indeximg" runat="server" /></p>
		<p>版规：<asp:TextBox id="rules" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
		<p>广告方案：<asp:DropDownList id="adsList" runat="server" /> 版面设置：<asp:DropDownList id="BoardSettingIdList" runat="server" /> 审核方案：<asp:DropDownList id="boardckeck" runat="server" /></p>
		<p><label><input type="checkbox" id="IsHidden" runat="server" /> 隐藏版面</label></p>
		<p><input type="submit" value="添加" /></p>
	</form>
</body>
</html>
