<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_removetopic" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>清理版面主题</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="清理版面主题" />
	<form runat="server">
		<p>版面：<gal:Span id="boardname" runat="server" /></p>
		<p class="msg"><asp:Label id="MsgOnly" runat="server" /> <asp:Label id="MsgAll" runat="server" /></p>
		<table class="topiclist">
			<tr><th></th><th>主题</th><th>作者</th><th>发表时间</th></tr>
			<asp:Repeater id="topiclist" runat="server"><ItemTemplate>
			<tr><td><input type="checkbox" name="allchkbox" value="<%# Eval("topicid") %>" /></td><td><gal:Anchor id="topictitle" runat="server" /></td>
				<td><gal:Span id="topicauthor" runat="server" /></td><td><gal:Span id="topicdate" runat="server" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<gal:Pager id="pager" runat="server" />
		<p><input type="submit" name="delonly" value="删除选中的主题" /> <input type="submit" name="delall" value="删除版面的全部主题" onclick="return confirm('确定要删除这个版面的全部主题和回复吗？')" /></p>
	</form>
</body>
</html>
