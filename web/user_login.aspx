<%@ Page Language="C#" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>会员登录</title>
</head>
<body>
	<h3>会员登录</h3>
	<form method="post" action="index1.aspx">
		<input type="hidden" name="do_action" value="DoLogin" />
		<p>用户名：<input type="text" name="name" /></p>
		<p>密　码：<input type="password" name="password" /></p>
		<p>Cookie：<select name="savedays"><option value="0">不保存</option><option value="1">保存一天</option><option value="30">保存一月</option><option value="365">保存一年</option></select></p>
		<p><input type="submit" value="登录" /> <a href="user_reg.aspx">注册</a> <a href="user_getback.aspx">忘记密码</a></p>
	</form>
</body>
</html>
