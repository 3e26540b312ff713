<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_photo" %>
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
	<h3 class="phototitle"><%= photo.imgtitle %></h3>
	<p>第 <%= CurrPhotoIdx %>/<%= photo.album.PhotosLen %> 张<% if (PrevPhotoId > 0) { %> <a href="album_photo.aspx?photoid=<%= PrevPhotoId %>">上一张</a><% } %><% if (NextPhotoId > 0) { %> <a href="album_photo.aspx?photoid=<%= NextPhotoId %>">下一张</a><% } %>
		<a href="album_show.aspx?albumid=<%= AlbumId %>">返回相册</a> <a href="album_photo.aspx?photoid=<%= CurPhotoId %>&amp;fav=1">收藏相片</a><% if (user.Power == 1 || user.Power == 2) { %> <a href="album_photo.aspx?photoid=<%= CurPhotoId %>&amp;delete=1">删除相片</a><% } %></p>
	<p><img src="<%= photo.ImgFile %>" alt="<%= photo.imgtitle %>" /></p>
	<p class="phototext"><%= photo.imgtext %></p>
	<p class="counts"><a href="album_list.aspx?userid=<%= photo.userid %>"><%= Server.HtmlEncode(photo.username) %></a> 上传于 <%= photo.uploaddate %> 大小 <%= photo.FileSize %>K 查看 <span class="clickcount"><%= photo.clickcount %></span> 评论 <%= photo.bbscount %> 收藏 <%= photo.favcount %></p>
	<p class="owner">相册主人：<%= Server.HtmlEncode(AlbumOwner.UserName) %> (<%= AlbumOwner.RoleName %>) 相册 <%= AlbumOwner.AlbumTotal %></p>
	<h3>评论</h3>
	<ul class="bbs">
		<% for (int i = 0; i < photo.BbsLen; i++) { PHOTO_BBS b = photo.bbs[i]; %>
		<li class="comment"><b><%= Server.HtmlEncode(b.username) %></b> <%= b.createdate %>：<%= b.bbstext %><% if (user.Power == 1 || user.Power == 2 || user.UserID == photo.userid) { %> <a href="album_photo.aspx?photoid=<%= CurPhotoId %>&amp;delbbs=<%= b.id %>">删除</a><% } %></li>
		<% } %>
	</ul>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<form method="post" action="album_photo.aspx?photoid=<%= CurPhotoId %>">
		<p><textarea name="bbstext" rows="4" cols="60"></textarea></p>
		<p><input type="submit" name="submitbbs" value="发表评论" /></p>
	</form>
</body>
</html>
