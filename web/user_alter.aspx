<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_alter" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>修改个人资料 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>修改个人资料：<%= name %></h3>
	<form method="post" action="user_alter.aspx" class="alterform">
		<input type="hidden" name="postform" value="1" />
		<p>原密码：<input type="password" name="oldpass" /> (修改密码时填写)</p>
		<p>新密码：<input type="password" name="password" /> (不修改请留空, 6-12 位)</p>
		<p>电子邮件：<input type="text" name="email" value="<%= Server.HtmlEncode(email) %>" /></p>
		<p>性别：<%= sex %></p>
		<p>密码问题：<input type="text" name="question" value="<%= Server.HtmlEncode(question) %>" /> 新答案：<input type="text" name="answer" /></p>
		<p>真实姓名：<input type="text" name="truename" value="<%= Server.HtmlEncode(truename) %>" /></p>
		<p style="display:<%= rankrow %>">头衔：<input type="text" name="rank" value="<%= Server.HtmlEncode(rank) %>" /></p>
		<p>主页：<input type="text" name="homepage" value="<%= Server.HtmlEncode(homepage) %>" /> QQ：<input type="text" name="qq" value="<%= Server.HtmlEncode(qq) %>" /> MSN：<input type="text" name="msn" value="<%= Server.HtmlEncode(msn) %>" /></p>
		<p>电话：<input type="text" name="telephone" value="<%= Server.HtmlEncode(telephone) %>" /> 手机：<input type="text" name="mobile" value="<%= Server.HtmlEncode(mobile) %>" /> 地址：<input type="text" name="address" value="<%= Server.HtmlEncode(address) %>" /></p>
		<p>头像：<input type="text" name="face" value="<%= Server.HtmlEncode(face) %>" /> 宽 <input type="text" name="facewidth" value="<%= facewidth %>" size="3" /> 高 <input type="text" name="faceheight" value="<%= faceheight %>" size="3" />
			<a href="user_chgface.aspx">选择头像</a> <a href="user_upface.aspx">上传头像</a></p>
		<p>签名：<textarea name="signature" rows="3" cols="50"><%= Server.HtmlEncode(signature) %></textarea></p>
		<p>推荐注册链接：<%= Server.HtmlEncode(forreferrer) %></p>
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
