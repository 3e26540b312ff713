<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_photoself" %>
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
	<h3><%= Album.albumtitle %></h3>
	<p>相片 <%= Album.photonum %> 封面：<%= TopImgTitle %> <a href="album_photoedit.aspx?type=0&amp;albumid=<%= AlbumId %>">上传相片</a> <a href="album_show.aspx?albumid=<%= AlbumId %>">查看相册</a> <a href="album_photoself.aspx?albumid=<%= AlbumId %>&amp;delall=1">删除全部相片</a></p>
	<ul class="photos">
		<% for (int i = 0; i < Album.PhotosLen; i++) { ALBUM_PHOTO p = Album.photos[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %>
			<a href="album_photoedit.aspx?type=1&amp;albumid=<%= AlbumId %>&amp;photoid=<%= p.id %>">编辑</a> <a href="album_photoself.aspx?albumid=<%= AlbumId %>&amp;topimgid=<%= p.id %>">设为封面</a> <a href="album_photoself.aspx?albumid=<%= AlbumId %>&amp;delphotoid=<%= p.id %>">删除</a></li>
		<% } %>
	</ul>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<p class="favs">收藏这个相册的会员：<% for (int i = 0; i < MyFavLen; i++) { %> <%= Server.HtmlEncode(MyFavArr[i].username) %><% } %></p>
</body>
</html>
