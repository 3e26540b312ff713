<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.my_group_create" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>创建圈子 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><a href="quan.aspx">个性圈子</a> &gt; 创建圈子</p>
	<form method="post" action="my_group_create.aspx?act=newGroup">
		<p>圈子名称：<input type="text" name="GroupName" /></p>
		<p>圈子简介：<textarea name="GroupInfo" rows="4" cols="50"></textarea></p>
		<p>创建人：<input type="text" name="AppUserName" value="<%= Server.HtmlEncode(user.Name) %>" /></p>
		<p>状态：<select name="Stats"><option value="1">正常</option><option value="0">审核</option></select>
			浏览：<select name="ViewFlag"><option value="1">所有人</option><option value="0">成员</option></select></p>
		<p><input type="submit" value="创建圈子" /></p>
	</form>
</body>
</html>
