<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.trade" %>
<%@ Import Namespace="System.Data" %>
<% if (_TplHeader_.Visible) { %><!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>交易 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
<% } %>
<% if (_A_ == "1") { DataRow pro = GetCounterPro.Rows[0]; sellcredit = pro["sellcredit"].ToString(); %>
	<h3>购买商品：<span class="proname"><%= Server.HtmlEncode(pro["proname"].ToString()) %></span></h3>
	<p>卖家：<span class="seller"><%= Server.HtmlEncode(pro["username"].ToString()) %></span> 卖家信用：<span class="credit <%= sellcredit %>"><%= pro["sellcredit"] %></span></p>
	<p>单价：<span class="price"><%= pro["pronowprice"] %></span> 元 (原价 <%= pro["prooldprice"] %> 元) 数量：<%= pro["procount"] %> 已售：<%= pro["trasucesscount"] %> 交易中：<%= pro["traingcount"] %> 所在地：<%= Server.HtmlEncode(pro["proaddress"].ToString()) %></p>
	<form method="post" action="trade.aspx?s=1&amp;productid=<%= ProductId %>">
		<p>运费：<% if (pro["protrasport"].ToString() == "0") { %><input type="hidden" name="protrasport" value="0" />卖家承担运费<% } else { %>
			<select name="protrasport"><option value="1">平邮 <%= pro["propostage_mail"] %> 元</option><option value="2">快递 <%= pro["propostage_express"] %> 元</option><option value="3">EMS <%= pro["propostage_ems"] %> 元</option></select><% } %></p>
		<p>购买数量：<input type="text" name="tracount" value="1" size="4" /> 金额：<input type="text" name="tramoney" value="<%= pro["pronowprice"] %>" size="8" /> 元</p>
		<p>收货人姓名：<input type="text" name="tratuser" /> 收货地址：<input type="text" name="trataddress" size="40" /> 邮编：<input type="text" name="tratzip" size="8" /></p>
		<p>电话：<input type="text" name="trattel" /> 手机：<input type="text" name="tratmobi" /></p>
		<p>给卖家的留言：<br /><textarea name="trafmsg" rows="3" cols="60"></textarea></p>
		<p><input type="submit" name="send" value="下订单" /></p>
	</form>
<% } else if (_A_ == "2") { DataRow tr = GetTrade.Rows[0]; string stat = tr["trastat"].ToString(); bool buyer = tr["tratusername"].ToString() == user.Name, seller = tr["trafusername"].ToString() == user.Name; %>
	<h3>订单 <span class="protradeid"><%= tr["protradeid"] %></span>：<%= Server.HtmlEncode(tr["proname"].ToString()) %></h3>
	<p>卖家：<span class="seller"><%= Server.HtmlEncode(tr["trafusername"].ToString()) %></span> 买家：<span class="buyer"><%= Server.HtmlEncode(tr["tratusername"].ToString()) %></span>
		数量：<%= tr["tracount"] %> 金额：<span class="money"><%= tr["tramoney"] %></span> 元 运费：<%= tr["tragivemoney"] %> 元</p>
	<p>收货人：<%= Server.HtmlEncode(tr["tratuser"].ToString()) %> <%= Server.HtmlEncode(tr["trataddress"].ToString()) %> <%= Server.HtmlEncode(tr["tratzip"].ToString()) %> 电话：<%= Server.HtmlEncode(tr["trattel"].ToString()) %> <%= Server.HtmlEncode(tr["tratmobi"].ToString()) %></p>
	<p>交易状态：<span class="trastat"><%= stat %></span> <span class="payresult"><%= tr["PayResultStr"].ToString() == "" ? "尚未付款" : Server.HtmlEncode(tr["PayResultStr"].ToString()) %></span>
		<% if (stat == "4") { %>买家已请求关闭交易：<%= Server.HtmlEncode(tr["trasclosedesc"].ToString()) %><% } else if (stat == "5") { %>交易成功<% } %></p>
	<p><% if (buyer) { %><a href="trade.aspx?s=4&amp;protradeid=<%= tr["protradeid"] %>">到财付通付款</a> <a href="trade.aspx?s=3-1&amp;protradeid=<%= tr["protradeid"] %>">关闭交易</a> <% } %>
		<% if (seller) { %><a href="trade.aspx?s=3-2&amp;protradeid=<%= tr["protradeid"] %>">确认交易成功</a> <% } %>
		<% if (buyer || seller) { %><a href="newcredit.aspx?productid=<%= tr["protradeid"] %>">评价对方</a> <% } %>
		<a href="queryresult.aspx?NBID=<%= tr["id"] %>">支付结果</a> <a href="viewproitem.aspx?protradeid=<%= tr["protradeid"] %>">查看商品</a></p>
	<% if (stat == "0") { %>
	<form method="post" action="trade.aspx?s=2&amp;protradeid=<%= tr["protradeid"] %>">
		<p>修改订单：数量 <input type="text" name="tracount" value="<%= tr["tracount"] %>" size="4" /> 收货人姓名 <input type="text" name="tratuser" value="<%= Server.HtmlEncode(tr["tratuser"].ToString()) %>" />
			收货地址 <input type="text" name="trataddress" size="40" value="<%= Server.HtmlEncode(tr["trataddress"].ToString()) %>" /> 邮编 <input type="text" name="tratzip" size="8" value="<%= Server.HtmlEncode(tr["tratzip"].ToString()) %>" /></p>
		<p>电话 <input type="text" name="trattel" value="<%= Server.HtmlEncode(tr["trattel"].ToString()) %>" /> 手机 <input type="text" name="tratmobi" value="<%= Server.HtmlEncode(tr["tratmobi"].ToString()) %>" />
			留言 <input type="text" name="trafmsg" size="40" value="<%= Server.HtmlEncode(tr["trafmsg"].ToString()) %>" /> <input type="submit" name="send" value="确认订单" /></p>
	</form>
	<% } %>
<% } else if (_A_ == "3-1") { %>
	<h3>关闭交易 <%= Server.HtmlEncode(ProtradeId) %></h3>
	<form method="post" action="trade.aspx?s=3-1&amp;protradeid=<%= Server.UrlEncode(ProtradeId) %>">
		<p>关闭原因：<br /><textarea name="trasclosedesc" rows="3" cols="60"></textarea></p>
		<p><input type="submit" name="send" value="关闭交易" /></p>
	</form>
<% } else if (_A_ == "3") { %>
	<h3>设置财付通帐号</h3>
	<p>发布商品前请先设置你收款的财付通帐号。</p>
	<form method="post" action="<%= Server.HtmlEncode(Request.RawUrl) %>">
		<p>财付通帐号：<input type="text" name="trafutong" value="<%= Server.HtmlEncode(user.trafutong ?? "") %>" /> <input type="submit" name="send" value="保存" /></p>
	</form>
<% } %>
<% if (_TplHeader_.Visible) { %>
</body>
</html>
<% } %>
