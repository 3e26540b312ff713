<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.queryresult" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>支付结果 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>支付结果</h3>
	<p class="payresult"><%= Server.HtmlEncode(PayResult ?? "") %></p>
</body>
</html>
