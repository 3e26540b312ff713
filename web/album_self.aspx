<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_self" %>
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
	<p class="owner"><img src="<%= getface(user) %>" alt="" /> <%= Server.HtmlEncode(Owner.UserName) %>：相册 <%= Owner.AlbumTotal %> 收藏的相册 <%= Owner.FavAlbumTotal %> 收藏的相片 <%= Owner.FavPhotoTotal %></p>
	<p><a href="album_self.aspx">我的相册</a> <a href="album_self.aspx?pagetype=2">收藏的相册</a> <a href="album_self.aspx?pagetype=3">收藏的相片</a></p>
	<% if (PageType == 3) { %>
	<ul class="photos">
		<% for (int i = 0; i < FavPhotoLen; i++) { ALBUM_PHOTO p = FavPhotoArr[i]; %>
		<li class="photo"><a href="album_photo.aspx?photoid=<%= p.id %>"><img src="<%= p.ZoomFile %>" alt="" /> <%= p.imgtitle %></a> <%= Server.HtmlEncode(p.username) %> 查看 <%= p.clickcount %> 评论 <%= p.bbscount %> <a href="album_self.aspx?pagetype=3&amp;delfavphotoid=<%= p.id %>">取消收藏</a></li>
		<% } %>
	</ul>
	<% } else if (PageType == 2) { %>
	<ul class="albums">
		<% for (int i = 0; i < AlbumLen; i++) { ALBUM a = AlbumArr[i]; %>
		<li class="album"><a href="album_show.aspx?albumid=<%= a.id %>"><img src="<%= a.TopZoomFile %>" alt="" /> <%= a.albumtitle %></a> <a href="album_list.aspx?userid=<%= a.userid %>"><%= Server.HtmlEncode(a.username) %></a> 相片 <%= a.photonum %> <%= a.AccessName %> <a href="album_self.aspx?pagetype=2&amp;delfavalbumid=<%= a.id %>">取消收藏</a></li>
		<% } %>
	</ul>
	<% } else { %>
	<ul class="albums">
		<% for (int i = 0; i < AlbumLen; i++) { ALBUM a = AlbumArr[i]; %>
		<li class="album"><a href="album_show.aspx?albumid=<%= a.id %>"><img src="<%= a.TopZoomFile %>" alt="" /> <%= a.albumtitle %></a> <a href="album_list.aspx?userid=<%= a.userid %>"><%= Server.HtmlEncode(a.username) %></a> 相片 <%= a.photonum %> <%= a.AccessName %>
			<a href="album_photoedit.aspx?type=0&amp;albumid=<%= a.id %>">上传相片</a> <a href="album_photoself.aspx?albumid=<%= a.id %>">管理相片</a> <a href="album_edit.aspx?type=1&amp;albumid=<%= a.id %>">编辑</a> <a href="album_bbs.aspx?albumid=<%= a.id %>">评论</a> <a href="album_self.aspx?delalbumid=<%= a.id %>">删除</a></li>
		<% } %>
	</ul>
	<% } %>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<p class="favs">收藏我的相册或相片的会员：<% for (int i = 0; i < MyFavLen; i++) { %> <a href="album_list.aspx?userid=<%= MyFavArr[i].userid %>"><%= Server.HtmlEncode(MyFavArr[i].username) %></a><% } %></p>
	<h3>最新评论</h3>
	<ul class="bbs"><% for (int i = 0; i < NewBbsLen; i++) { %><li><a href="album_photo.aspx?photoid=<%= NewBbsArr[i].imgid %>"><%= NewBbsArr[i].bbstext %></a> <%= Server.HtmlEncode(NewBbsArr[i].username) %></li><% } %></ul>
</body>
</html>
