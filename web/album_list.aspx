<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_list" %>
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
	<% if (AlbumType != null && AlbumType.tags != null) { %><p class="tags">标签：<% foreach (string tag in AlbumType.tags) { %> <a href="album_list.aspx?albumtag=<%= Server.UrlEncode(tag) %>"><%= tag %></a><% } %></p><% } %>
	<% if (AlbumOwner != null) { %><p class="owner"><%= Server.HtmlEncode(AlbumOwner.UserName) %> 的相册 <%= AlbumOwner.AlbumTotal %> 个<% if (OtherAlbum != null) { %>，新相册 <a href="album_show.aspx?albumid=<%= OtherAlbum.id %>"><%= OtherAlbum.albumtitle %></a><% } %></p><% } %>
	<h3><%= PageTitle %></h3>
	<ul class="albums">
		<% for (int i = 0; i < AlbumCount; i++) { ALBUM a = AlbumArr[i]; %>
		<li class="album"><a href="album_show.aspx?albumid=<%= a.id %>"><img src="<%= a.TopZoomFile %>" alt="" /> <%= a.albumtitle %></a> <a href="album_list.aspx?userid=<%= a.userid %>"><%= Server.HtmlEncode(a.username) %></a> 相片 <%= a.photonum %> <%= a.AccessName %></li>
		<% } %>
	</ul>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
	<h3>推荐相册</h3>
	<ul class="albums">
		<% for (int i = 0; i < CommendAlbumCount; i++) { ALBUM a = CommendAlbumArr[i]; %>
		<li class="album"><a href="album_show.aspx?albumid=<%= a.id %>"><img src="<%= a.TopZoomFile %>" alt="" /> <%= a.albumtitle %></a> <a href="album_list.aspx?userid=<%= a.userid %>"><%= Server.HtmlEncode(a.username) %></a> 相片 <%= a.photonum %> <%= a.AccessName %></li>
		<% } %>
	</ul>
</body>
</html>
