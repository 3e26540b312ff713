<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_prompt" %>
<%@ Import Namespace="Galraria.bbs.UI.Forum" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>保密相册 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<div class="prompt">
		<h3>这是保密相册，请输入相册的密码</h3>
		<form method="post">
			<p>密码：<input type="password" name="txtAccPwd" /> <input type="submit" name="ok" value="确定" /></p>
		</form>
	</div>
</body>
</html>
