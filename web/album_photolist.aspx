<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_photolist" %>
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
	<p class="albumtypes">相册分类：<% for (int i = 0; i < AlbumTypeCount; i++) { %> <a href="album_list.aspx?albumtypeid=<%= AlbumTypeArr[i].id %>"><%= AlbumTypeArr[i].albumtype %></a><% } %></p>
	<p><a href="album_photolist.aspx">最新相片</a> <a href="album_photolist.aspx?pagetype=1">热门相片</a> <a href="album_photolist.aspx?pagetype=2">推荐相片</a> <a href="album_photolist.aspx?pagetype=3">收藏相片</a></p>
	<h3>全部相片</h3>
	<ul class="photos">
		<% for (int i = 0; i < PhotoCount; i++) { ALBUM_PHOTO p = PhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<h3><%= PageTitle %></h3>
	<ul class="photos">
		<% for (int i = 0; i < CommendPhotoCount; i++) { ALBUM_PHOTO p = CommendPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
</body>
</html>
