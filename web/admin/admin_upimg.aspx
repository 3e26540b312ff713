<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_upimg" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>上传图片</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="上传图片" />
	<form method="post" enctype="multipart/form-data" action="admin_upimg.aspx">
		<p>图片 (.jpg 或 .gif，存到 files/uploadfiles/)：<input type="file" name="upfile" /> <input type="submit" value="上传" /></p>
	</form>
</body>
</html>
