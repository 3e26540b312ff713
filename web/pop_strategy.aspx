<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.pop_strategy" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>查看权限策略 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<table class="category popstrategy"><%= list1 %></table>
	<table class="category popstrategy"><%= list2 %></table>
</body>
</html>
