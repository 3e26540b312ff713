<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_update_ads" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>版面广告方案</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="版面广告方案" />
	<form method="post" action="admin_update_ads.aspx?action=edit&amp;boardid=<%= HttpUtility.HtmlAttributeEncode(boardid) %>&amp;adsid=<%= HttpUtility.HtmlAttributeEncode(ads_id) %>">
		<p>方案名称：<input type="text" name="ads_type" value="<%= HttpUtility.HtmlAttributeEncode(ads_type) %>" /></p>
		<p>说明：<input type="text" name="description" value="<%= HttpUtility.HtmlAttributeEncode(description) %>" /></p>
		<p>版头广告：<br /><textarea name="ads_top" rows="3" cols="60"><%= HttpUtility.HtmlEncode(ads_top) %></textarea></p>
		<p>版尾广告：<br /><textarea name="ads_bottom" rows="3" cols="60"><%= HttpUtility.HtmlEncode(ads_bottom) %></textarea></p>
		<p><input type="submit" name="AddNewTemp" value="保存" /> <a href="admin_update_ads.aspx?action=deletereset&amp;boardid=<%= HttpUtility.HtmlAttributeEncode(boardid) %>">改用论坛默认广告</a></p>
	</form>
</body>
</html>
