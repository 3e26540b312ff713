<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_index" %>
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
	<h3>最新相片</h3>
	<ul class="photos">
		<% for (int i = 0; i < NewPhotoCount; i++) { ALBUM_PHOTO p = NewPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<h3>热门相片</h3>
	<ul class="photos">
		<% for (int i = 0; i < HotPhotoCount; i++) { ALBUM_PHOTO p = HotPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<h3>评论最多的相片</h3>
	<ul class="photos">
		<% for (int i = 0; i < BbsPhotoCount; i++) { ALBUM_PHOTO p = BbsPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<h3>收藏最多的相片</h3>
	<ul class="photos">
		<% for (int i = 0; i < FavPhotoCount; i++) { ALBUM_PHOTO p = FavPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<h3>最新相册</h3>
	<ul class="albums">
		<% for (int i = 0; i < NewAlbumCount; i++) { ALBUM a = NewAlbumArr[i]; %>
		<li class="album"><a href="album_show.aspx?albumid=<%= a.id %>"><img src="<%= a.TopZoomFile %>" alt="" /> <%= a.albumtitle %></a> <a href="album_list.aspx?userid=<%= a.userid %>"><%= Server.HtmlEncode(a.username) %></a> 相片 <%= a.photonum %> <%= a.AccessName %></li>
		<% } %>
	</ul>
	<h3>最受欢迎的相册</h3>
	<ul class="albums">
		<% for (int i = 0; i < FavAlbumCount; i++) { ALBUM a = FavAlbumArr[i]; %>
		<li class="album"><a href="album_show.aspx?albumid=<%= a.id %>"><img src="<%= a.TopZoomFile %>" alt="" /> <%= a.albumtitle %></a> <a href="album_list.aspx?userid=<%= a.userid %>"><%= Server.HtmlEncode(a.username) %></a> 相片 <%= a.photonum %> <%= a.AccessName %></li>
		<% } %>
	</ul>
</body>
</html>
