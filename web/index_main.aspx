<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.index_main" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.BbsName %></title>
</head>
<frameset cols="180,*">
	<frame name="left" src="index_left.aspx" />
	<frame name="main" src="<%= Server.HtmlEncode(Url) %>" />
</frameset>
</html>
