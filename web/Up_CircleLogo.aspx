<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.Up_CircleLogo" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>上传圈子封面 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<form method="post" enctype="multipart/form-data" action="Up_CircleLogo.aspx?GroupID=<%= Request.QueryString["GroupID"] %>">
		<p>圈子封面 (.jpg 或 .gif，小于 25KB)：<input type="file" name="file" /> <input type="submit" value="上传" /></p>
	</form>
</body>
</html>
