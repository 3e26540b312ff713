<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.viewproitem" %>
<%@ Import Namespace="System.Data" %>
<% DataRow pro = mproduct.GetCounterPro(conn, TopicID, ProductId).Rows[0]; sellcredit = pro["sellcredit"].ToString(); %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= Server.HtmlEncode(pro["proname"].ToString()) %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>查看商品：<span class="proname"><%= Server.HtmlEncode(pro["proname"].ToString()) %></span> (<%= Server.HtmlEncode(pro["protype"].ToString()) %>)</h3>
	<% if (pro["proimg"].ToString() != "") { %><p><img src="<%= Galraria.Utils.Config.uploadfiles + pro["proimg"] %>" alt="" /></p><% } %>
	<p>卖家：<a class="seller" href="creditlist.aspx?name=<%= Server.UrlEncode(pro["username"].ToString()) %>"><%= Server.HtmlEncode(pro["username"].ToString()) %></a> 卖家信用：<span class="credit <%= sellcredit %>"><%= pro["sellcredit"] %></span></p>
	<p>现价：<span class="price"><%= pro["pronowprice"] %></span> 元 原价：<%= pro["prooldprice"] %> 元 数量：<%= pro["procount"] %> 已售：<%= pro["trasucesscount"] %> 交易中：<%= pro["traingcount"] %></p>
	<p>所在地：<%= Server.HtmlEncode(pro["proaddress"].ToString()) %> 有效期至：<%= pro["proenddate"] %> 运费：<%= pro["protrasport"].ToString() == "0" ? "卖家承担" : "平邮 " + pro["propostage_mail"] + " 元，快递 " + pro["propostage_express"] + " 元，EMS " + pro["propostage_ems"] + " 元" %></p>
	<p>商品介绍：<%= Server.HtmlEncode(pro["prodesc"].ToString()) %></p>
	<p><a href="trade.aspx?s=1&amp;productid=<%= pro["cid"] %>">购买</a> <a href="topic.aspx?topicid=<%= pro["topicid"] %>">查看柜台</a></p>
</body>
</html>
