<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_bbs" %>
<%@ Import Namespace="Galraria.bbs.UI.Forum" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<p class="nav"><% for (int i = 0; i < _TplNav_.Count; i++) { %><%= i > 0 ? " &raquo; " : "" %><% if (_TplNav_.GetLinkByIndex(i).Length > 0) { %><a href="<%= _TplNav_.GetLinkByIndex(i) %>"><%= _TplNav_.GetTitleByIndex(i) %></a><% } else { %><%= _TplNav_.GetTitleByIndex(i) %><% } } %>
		| <a href="album_index.aspx">相册首页</a> <a href="album_photolist.aspx">相片</a> <a href="album_list.aspx">相册</a><% if (!user.IsGuest) { %> <a href="album_self.aspx">我的相册</a> <a href="album_edit.aspx?type=0">创建相册</a> <a href="album_bbs.aspx">我的评论</a><% } %></p>
	<h3><% if (Album != null) { %><%= Album.albumtitle %> 的评论<% } else { %><%= Server.HtmlEncode(Owner.UserName) %> 的相片收到的评论<% } %></h3>
	<ul class="bbs">
		<% for (int i = 0; i < BbsLen; i++) { PHOTO_BBS b = BbsArr[i]; %>
		<li class="comment"><b><%= Server.HtmlEncode(b.username) %></b> <%= b.createdate %> <a href="album_photo.aspx?photoid=<%= b.imgid %>">相片</a>：<%= b.bbstext %> <a href="album_bbs.aspx?delbbs=<%= b.id %>">删除</a></li>
		<% } %>
	</ul>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
