<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_user_alter" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>编辑会员资料</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="编辑会员资料" />
	<form runat="server">
		<p>注册名：<gal:Anchor id="name" runat="server" Target="_blank" /> <gal:Anchor id="offline" runat="server" Text="强制下线" />
			<gal:Anchor id="addmedal" runat="server" Href="admin_medal_add.aspx?name=$username" Text="授予勋章" /> <gal:Anchor id="medallist" runat="server" Href="../user_info.aspx?name=$username" Target="_blank" Text="查看勋章" /></p>
		<p>登录 <gal:Span id="logins" runat="server" /> 次，最后登录 <gal:Span id="lasttime" runat="server" />，注册于 <gal:Span id="jointime" runat="server" />；
			注册IP <gal:Span id="firstip" runat="server" />，最后IP <gal:Span id="lastip" runat="server" /> <gal:Anchor id="refuseip" runat="server" Text="限制该IP段" />；
			帖子 <gal:Span id="posts" runat="server" />，被删 <gal:Span id="deletes" runat="server" /></p>
		<table class="useralter">
			<tr><td>用户组</td><td><asp:DropDownList id="power" runat="server" /></td></tr>
			<tr><td>锁定天数</td><td><asp:TextBox id="lockdays" runat="server" Columns="4" /> (0 为不锁定)</td></tr>
			<tr><td>激活</td><td><asp:DropDownList id="isactivated" runat="server"><asp:ListItem Value="0">未激活</asp:ListItem><asp:ListItem Value="1">已激活</asp:ListItem></asp:DropDownList></td></tr>
			<tr><td>隐身</td><td><asp:DropDownList id="ishide" runat="server"><asp:ListItem Value="0">否</asp:ListItem><asp:ListItem Value="1">是</asp:ListItem></asp:DropDownList></td></tr>
			<tr><td>积分</td><td><asp:TextBox id="experience" runat="server" Columns="8" /></td></tr>
			<tr><td>金钱</td><td><asp:TextBox id="money" runat="server" Columns="8" /></td></tr>
			<tr><td>今日已上传附件</td><td><asp:TextBox id="todayuploads" runat="server" Columns="4" /></td></tr>
			<tr><td>头衔</td><td><asp:TextBox id="rank" runat="server" /></td></tr>
			<tr><td>新密码</td><td><asp:TextBox id="password" runat="server" /> (不改请留空)</td></tr>
			<tr><td>真实姓名</td><td><asp:TextBox id="truename" runat="server" /></td></tr>
			<tr><td>性别</td><td><asp:DropDownList id="sex" runat="server"><asp:ListItem Value="0">男</asp:ListItem><asp:ListItem Value="1">女</asp:ListItem></asp:DropDownList></td></tr>
			<tr><td>电子邮件</td><td><asp:TextBox id="email" runat="server" /></td></tr>
			<tr><td>主页</td><td><asp:TextBox id="homepage" runat="server" /></td></tr>
			<tr><td>QQ</td><td><asp:TextBox id="qq" runat="server" /></td></tr>
			<tr><td>MSN</td><td><asp:TextBox id="msn" runat="server" /></td></tr>
			<tr><td>电话</td><td><asp:TextBox id="telephone" runat="server" /></td></tr>
			<tr><td>手机</td><td><asp:TextBox id="mobile" runat="server" /></td></tr>
			<tr><td>地址</td><td><asp:TextBox id="address" runat="server" /></td></tr>
			<tr><td>头像</td><td><asp:TextBox id="face" runat="server" /> 宽 <asp:TextBox id="facewidth" runat="server" Columns="4" /> 高 <asp:TextBox id="faceheight" runat="server" Columns="4" /></td></tr>
			<tr><td>签名</td><td><asp:TextBox id="signature" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
		</table>
		<p><gal:Span id="buttons" runat="server"><input type="submit" value="保存" /></gal:Span></p>
	</form>
</body>
</html>
