<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改版面</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="修改版面" />
	<p>版面：<gal:Anchor id="boardlink" runat="server" /> | <gal:Anchor id="rolerequire" runat="server" Text="用户组权限" /> | <gal:Anchor id="boardclass" runat="server" Text="主题分类" />
		| <a href="admin_board_removetopic.aspx?boardid=<%= _boardid %>">清理主题</a> | <a href="admin_board_remove.aspx?boardid=<%= _boardid %>">删除版面</a></p>
	<form runat="server">
		<p>版面名称：<asp:TextBox id="boardtype" runat="server" /></p>
		<p>版面别名：<asp:TextBox id="aliasname" runat="server" /></p>
		<p>所属版面：<asp:DropDownList id="parentboard" runat="server" /></p>
		<p>版面说明：<asp:TextBox id="readme" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
		<p>版主：<asp:TextBox id="boardmaster" runat="server" /> (多个版主用“,”分隔)</p>
		<p>版面图标：<asp:TextBox id="indeximg" runat="server" /></p>
		<p>版规：<asp:TextBox id="rules" runat="server" TextMode="MultiLine" Rows="3" Columns="50" /></p>
		<p>广告方案：<asp:DropDownList id="adsList" runat="server" /> 版面设置：<asp:DropDownList id="BoardList" runat="server" /> 审核方案：<asp:DropDownList id="boardckeck" runat="server" /></p>
		<p><label><input type="checkbox" id="IsHidden" runat="server" /> 隐藏版面</label></p>
		<asp:DropDownList id="category" runat="server" Visible="false" /><gal:Anchor id="addclass" runat="server" Visible="false" />
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
