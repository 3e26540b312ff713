<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_upface" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>上传头像 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<form method="post" action="user_upface.aspx" enctype="multipart/form-data">
		<p>上传头像 (.jpg 或 .gif, 小于 25KB)：<input type="file" name="file" /> <input type="submit" value="上传" /></p>
	</form>
</body>
</html>
