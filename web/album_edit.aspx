<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.album_edit" %>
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
	<form method="post" action="album_edit.aspx?type=<%= ModeType %>&amp;albumid=<%= Album.id %>">
		<p>相册标题：<input type="text" name="AlbumTitle" value="<%= Album.albumtitle %>" /></p>
		<p>相册分类：<select name="AlbumType"><% for (int i = 0; i < AlbumTypeLen; i++) { %><option<%= AlbumTypeArr[i].albumtype == Album.albumtype ? " selected=\"selected\"" : "" %>><%= AlbumTypeArr[i].albumtype %></option><% } %></select>
			标签：<input type="text" name="AlbumSubType" value="<%= Album.albumsubtype %>" /></p>
		<p>相册说明：<textarea name="AlbumText" rows="4" cols="50"><%= Album.albumtext %></textarea></p>
		<p>开放：<% string[] access = { "不公开", "公开", "保密" }; for (int i = 0; i < 3; i++) { %><label><input type="radio" name="RadioGroupIsHowDo" value="<%= i %>"<%= Album.ishowdo == i ? " checked=\"checked\"" : "" %> /><%= access[i] %></label> <% } %>
			保密相册的密码：<input type="text" name="AlbumPwd" value="<%= Album.accesspwd %>" /></p>
		<p>级别：<% string[] classes = { "普通", "推荐", "精华" }; for (int i = 0; i < 3; i++) { %><label><input type="radio" name="RadioGroupAlbumClass" value="<%= i %>"<%= Album.albumclass == i ? " checked=\"checked\"" : "" %> /><%= classes[i] %></label> <% } %></p>
		<p><input type="submit" name="save" value="保存" /></p>
	</form>
</body>
</html>
