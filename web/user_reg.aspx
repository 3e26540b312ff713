<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.user_reg" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>注册新会员 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<% if (regform != "block") { %>
	<div class="rules">
		<h3>论坛注册协议</h3>
		<p>请遵守国家法律法规，不得发表违法、侵权或攻击他人的内容。</p>
		<a href="user_reg.aspx?apply=true">同意协议，继续注册</a>
	</div>
	<% } else { %>
	<form method="post" action="user_reg.aspx" class="regform">
		<input type="hidden" name="IsAllow" value="1" />
		<input type="hidden" name="referrer" value="<%= Server.HtmlEncode(referrer) %>" />
		<p>会员名：<input type="text" name="name" maxlength="<%= limit %>" /> (3-<%= limit %> 个字母及数字<%= RegChnOnly ? "，只能用汉字" : "" %>)</p>
		<p>密码：<input type="password" name="password" maxlength="20" /> (6-20 位)</p>
		<p>电子邮件：<input type="text" name="email" /></p>
		<p>性别：<label><input type="radio" name="sex" value="0" checked="checked" />男</label> <label><input type="radio" name="sex" value="1" />女</label></p>
		<p>密码问题：<input type="text" name="question" /> 答案：<input type="text" name="answer" /></p>
		<p>真实姓名：<input type="text" name="truename" /></p>
		<p>主页：<input type="text" name="homepage" /> QQ：<input type="text" name="qq" /> MSN：<input type="text" name="msn" /></p>
		<p>电话：<input type="text" name="telephone" /> 手机：<input type="text" name="mobile" /> 地址：<input type="text" name="address" /></p>
		<p>头像：<input type="text" name="face" value="userface/image1.gif" /> 宽 <input type="text" name="facewidth" value="32" size="3" /> 高 <input type="text" name="faceheight" value="32" size="3" /></p>
		<p>签名：<textarea name="signature" rows="3" cols="50"></textarea></p>
		<p>邀请码：<input type="text" name="InviteCode" /></p>
		<p><input type="submit" value="注册" /></p>
	</form>
	<% } %>
</body>
</html>
