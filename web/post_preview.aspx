<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.post_preview" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>预览帖子</title>
	<link rel="stylesheet" href="templates/<%= CurrentTemplateName %>/skins/<%= CurrentSkinName %>/style.css" />
</head>
<body>
	<h3 class="title"><%= Server.HtmlEncode(Request.Form["title"]) %></h3>
	<div class="preview"><%= new Galraria.Utils.UbbCode().GetClientSideContent(Galraria.Utils.Text.ShitEncode(Request.Form["body"]), 1, false) %></div>
</body>
</html>
