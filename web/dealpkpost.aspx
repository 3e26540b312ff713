<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.dealpkpost" %>
<%@ Import Namespace="System.Data" %>
<% string topicid = Server.HtmlEncode(Request.QueryString["topicid"]); %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplNav_.Count > 0 ? _TplNav_.GetTitleByIndex(_TplNav_.Count - 1) : "PK帖" %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><%= _TplNav_.Count > 0 ? _TplNav_.GetTitleByIndex(_TplNav_.Count - 1) : "PK帖" %></h3>
<% if (A == "2") { %>
	<p class="mybets">您已下注：正方 <b class="zhengfang"><%= zhengfangs %></b> 金钱，反方 <b class="fanfang"><%= fanfangs %></b> 金钱。</p>
	<form method="post" action="dealpkpost.aspx?a=2&amp;topicid=<%= topicid %>">
		<p><label><input type="radio" name="uPkType" value="1" checked="checked" />支持正方</label>
			<label><input type="radio" name="uPkType" value="2" />支持反方</label></p>
		<p>下注金钱：<input type="text" name="inmoney" size="6" /> <input type="submit" name="send" value="下注" /></p>
	</form>
	<p><a href="dealpkpost.aspx?a=3&amp;topicid=<%= topicid %>">查看PK下注情况</a></p>
<% } else if (A == "1" || A == "3") { %>
	<% if (mGetDealedPost == null || mGetDealedPost.Rows.Count == 0) { %>
	<p class="nobets">没有下注记录。</p>
	<% } else { DataRow pk = mGetDealedPost.Rows[0]; bool closed = pk["closed"].ToString() == "1"; %>
	<p class="pk">正方：<%= Server.HtmlEncode(pk["zhltitle"].ToString()) %>；反方：<%= Server.HtmlEncode(pk["fantitle"].ToString()) %>；中立：<%= Server.HtmlEncode(pk["zhetitle"].ToString()) %></p>
	<% if (A == "1") { %><p class="totals">正方共下注 <b class="square"><%= pk["squaremoneys"] %></b> 金钱，反方共下注 <b class="against"><%= pk["againstmoneys"] %></b> 金钱。</p><% } %>
	<table class="category bets">
		<tr><th>会员</th><th>支持</th><th>下注金钱</th></tr>
		<% foreach (DataRow row in mGetDealedPost.Rows) { %>
		<tr class="bet"><td class="name"><%= Server.HtmlEncode(row["username1"].ToString()) %></td><td class="side"><%= row["des"] %></td><td class="inmoney"><%= row["money"] %></td></tr>
		<% } %>
	</table>
	<% if (closed) { %>
	<p class="closed">PK已结束，获胜方：<b class="winner"><%= pk["winstat"].ToString() == "1" ? "正方" : (pk["winstat"].ToString() == "2" ? "反方" : "中立") %></b>。<a href="dealpkpost.aspx?a=4&amp;topicid=<%= topicid %>">领取赢得的金钱</a></p>
	<% } else if (A == "1") { %>
	<form method="post" action="dealpkpost.aspx?a=1&amp;topicid=<%= topicid %>">
		<p>获胜方：<label><input type="radio" name="uPkType" value="1" checked="checked" />正方</label>
			<label><input type="radio" name="uPkType" value="2" />反方</label>
			<label><input type="radio" name="uPkType" value="3" />中立</label>
			<input type="submit" name="send" value="结帖" /></p>
	</form>
	<% } %>
	<% } %>
<% } else if (A == "4" && mGetDealedPost != null) { DataRow win = mGetDealedPost.Rows[0]; %>
	<p class="win">您支持<b><%= win["des"] %></b>，下注 <b class="inmoney"><%= win["inmoney"] %></b> 金钱，赔率 <b class="peilu"><%= win["peilu"] %></b>，可领取 <b class="winmoney"><%= win["winmoney"] %></b> 金钱。</p>
	<form method="post" action="dealpkpost.aspx?a=4&amp;topicid=<%= topicid %>">
		<p><input type="submit" name="getnow" value="领取" /></p>
	</form>
<% } %>
</body>
</html>
