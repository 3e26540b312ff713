<%@ Page Language="C#" AutoEventWireup="true" Inherits="Galraria.bbs.UI.Forum.tester" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= appName %>运行环境检测</title>
</head>
<body>
	<h3><%= appName %>运行环境检测</h3>
	<ol>
		<li class="clr"><%= gv3 %></li>
		<li class="bin"><%= gv %></li>
		<li class="write"><%= gv1 %><%= gv2 %></li>
	</ol>
	<p class="result"><%= result %></p>
	<p><a href="<%= testUrl %>index.aspx">进入<%= appName %></a></p>
</body>
</html>
