<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.Kernel.AdminMain" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>后台管理</title>
</head>
<frameset cols="180,*">
	<frame name="menu" src="admin_menu.aspx" />
	<frame name="main" src="admin_readme.aspx" />
</frameset>
</html>
