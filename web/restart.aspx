<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.restart" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>重新开启论坛 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><%= _TplHeader_.BbsName %></h1></div>
	<h3>重新开启论坛</h3>
	<form method="post" action="restart.aspx?start=1">
		<p>管理员：<input type="text" name="adminname" /></p>
		<p>密　码：<input type="password" name="adminpass" /></p>
		<p><input type="submit" value="开启论坛" /></p>
	</form>
</body>
</html>
