<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.newcredit" %>
<%@ Import Namespace="System.Data" %>
<% DataRow tr = GetTrade.Rows[0]; string partner = tr["trafusername"].ToString() == user.Name ? tr["tratusername"].ToString() : tr["trafusername"].ToString(); %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>评价交易 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>评价交易 <%= tr["protradeid"] %>：<%= Server.HtmlEncode(tr["proname"].ToString()) %></h3>
	<p>被评价的一方：<a class="partner" href="creditlist.aspx?name=<%= Server.UrlEncode(partner) %>"><%= Server.HtmlEncode(partner) %></a> 金额：<%= tr["tramoney"] %> 元</p>
	<form method="post" action="newcredit.aspx?productid=<%= Server.UrlEncode(productid) %>">
		<p><label><input type="radio" name="newcredit" value="1" checked="checked" />好评</label> <label><input type="radio" name="newcredit" value="2" />中评</label> <label><input type="radio" name="newcredit" value="3" />差评</label></p>
		<p>评语：<br /><textarea name="credfdesc" rows="3" cols="60"></textarea></p>
		<p><input type="submit" name="send" value="评价" /></p>
	</form>
</body>
</html>
