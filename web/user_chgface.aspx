<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_chgface" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改头像 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<h3>当前头像</h3>
	<p><img class="face" src="<%= face.StartsWith("http://") ? face : "uploadfaces/" + face %>" width="<%= facewidth %>" height="<%= faceheight %>" alt="" /></p>
	<form method="post" action="user_chgface.aspx">
		<input type="hidden" name="chgface" value="1" />
		<p>头像地址：<input type="text" name="face" value="<%= face %>" /> 宽 <input type="text" name="facewidth" value="<%= facewidth %>" size="3" /> 高 <input type="text" name="faceheight" value="<%= faceheight %>" size="3" /> <input type="submit" value="修改" /></p>
	</form>
	<p><a href="choose_face.aspx">从论坛头像中选择</a></p>
	<form method="post" action="user_chgface.aspx?chgface=1&amp;canupface=1" enctype="multipart/form-data">
		<p>上传头像 (.jpg 或 .gif, 小于 25KB)：<input type="file" name="file" /> <input type="submit" value="上传" /></p>
	</form>
</body>
</html>
