<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_show" %>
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
	<h3 class="albumtitle"><%= Album.albumtitle %></h3>
	<p><a href="album_list.aspx?userid=<%= Album.userid %>"><%= Server.HtmlEncode(Album.username) %></a> <%= Album.albumtype %> <%= Album.albumsubtype %> <%= Album.AccessName %> <%= Album.AlbumClassName %> 相片 <%= Album.photonum %> 收藏 <%= Album.favcount %> 创建于 <%= Album.createdate %>
		<a href="album_show.aspx?albumid=<%= Album.id %>&amp;fav=1">收藏相册</a><% if (user.Power == 1 || user.Power == 2) { %> <a href="album_show.aspx?albumid=<%= Album.id %>&amp;delete=1">删除相册</a><% } %></p>
	<p class="albumtext"><%= Album.albumtext %></p>
	<ul class="photos">
		<% for (int i = 0; i < Album.PhotosLen; i++) { ALBUM_PHOTO p = Album.photos[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<h3>热门相片</h3>
	<ul class="photos">
		<% for (int i = 0; i < HotPhotoCount; i++) { ALBUM_PHOTO p = HotPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %></li>
		<% } %>
	</ul>
	<p class="owner"><%= Server.HtmlEncode(AlbumOwner.UserName) %> (<%= AlbumOwner.RoleName %>) 相册 <%= AlbumOwner.AlbumTotal %><% if (OtherAlbum != null) { %> 其他相册 <a href="album_show.aspx?albumid=<%= OtherAlbum.id %>"><%= OtherAlbum.albumtitle %></a><% } %></p>
	<h3>最新评论</h3>
	<ul class="bbs"><% for (int i = 0; i < NewBbsLen; i++) { %><li><a href="album_photo.aspx?photoid=<%= NewBbsArr[i].imgid %>"><%= NewBbsArr[i].bbstext %></a> <%= Server.HtmlEncode(NewBbsArr[i].username) %></li><% } %></ul>
</body>
</html>
