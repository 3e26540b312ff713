<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.tradesuccess" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>财付通支付返回 - <%= _TplHeader_.BbsName %></title>
</head>
<body>
	<p>财付通的支付结果已返回论坛。</p>
	<p><a href="index.aspx">返回论坛首页</a></p>
</body>
</html>
