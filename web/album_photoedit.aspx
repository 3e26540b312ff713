<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_photoedit" %>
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
	<h3><%= AlbumPhoto.album.albumtitle %></h3>
	<% if (ModeType == 1) { %><p><img src="<%= AlbumPhoto.ZoomFile %>" alt="" /></p><% } %>
	<form method="post" enctype="multipart/form-data" action="album_photoedit.aspx?type=<%= ModeType %>&amp;albumid=<%= AlbumId %>&amp;photoid=<%= PhotoId %>">
		<p>相片标题：<input type="text" name="PhotoTitle" value="<%= AlbumPhoto.imgtitle %>" /></p>
		<p>相片说明：<textarea name="PhotoText" rows="4" cols="50"><%= AlbumPhoto.imgtext %></textarea></p>
		<p>相片文件：<input type="file" name="PhotoFile" /> (gif、jpg，不超过 2M<% if (ModeType == 1) { %>；不更换请留空<% } %>)</p>
		<p><input type="submit" name="save" value="保存" /></p>
	</form>
</body>
</html>
