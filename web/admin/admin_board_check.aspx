<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_board_check" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>审核方案</title>
</head>
<body>
	<admin:Header id="header" runat="server" Title="审核方案" />
	<asp:DropDownList id="groupid" runat="server" Visible="false" />
	<% if (action == "list") { %>
	<p><a href="admin_board_check.aspx?action=new">新建审核方案</a> (在版面的修改页为版面选用方案)</p>
	<form method="post" action="admin_board_check.aspx">
		<table class="checklist">
			<tr><th>删除</th><th>编号</th><th>方案</th></tr>
			<asp:Repeater id="list" runat="server"><ItemTemplate>
			<tr><td><gal:Span id="delete" runat="server" /></td><td><gal:Span id="uid" runat="server" /></td><td><gal:Anchor id="type" runat="server" /><gal:Anchor id="use" runat="server" Visible="false" /></td></tr>
			</ItemTemplate></asp:Repeater>
		</table>
		<p><input type="submit" value="删除选中的方案" /></p>
	</form>
	<% } else { %>
	<form method="post" action="admin_board_check.aspx?Id=<%= cheBoar.Id %>&amp;action=new">
		<p>方案名称：<input type="text" name="settings_name" value="<%= Server.HtmlEncode(cheBoar.Setting("settings_name")) %>" /></p>
		<p><label><input type="checkbox" name="visenable" value="1"<%= cheBoar.Setting("visenable") == "1" ? " checked=\"checked\"" : "" %> /> 启用审核</label>
			<label><input type="checkbox" name="checkaney" value="1"<%= cheBoar.Setting("checkaney") == "1" ? " checked=\"checked\"" : "" %> /> 审核全部帖子</label></p>
		<p>审核范围：<label><input type="checkbox" name="newtopic" value="1"<%= cheBoar.Setting("scope/newtopic") == "1" ? " checked=\"checked\"" : "" %> /> 新主题</label>
			<label><input type="checkbox" name="newreply" value="1"<%= cheBoar.Setting("scope/newreply") == "1" ? " checked=\"checked\"" : "" %> /> 回复</label>
			<label><input type="checkbox" name="reedit" value="1"<%= cheBoar.Setting("scope/reedit") == "1" ? " checked=\"checked\"" : "" %> /> 编辑</label></p>
		<p>含有以下内容时审核：<label><input type="checkbox" name="view" value="1"<%= cheBoar.Setting("check_content_misc/pic_audit") == "1" ? " checked=\"checked\"" : "" %> /> 图片</label>
			<label><input type="checkbox" name="link_audit" value="1"<%= cheBoar.Setting("check_content_misc/link_audit") == "1" ? " checked=\"checked\"" : "" %> /> 链接</label>
			<label><input type="checkbox" name="flash_audit" value="1"<%= cheBoar.Setting("check_content_misc/flash_audit") == "1" ? " checked=\"checked\"" : "" %> /> Flash</label>
			<label><input type="checkbox" name="media_audit" value="1"<%= cheBoar.Setting("check_content_misc/media_audit") == "1" ? " checked=\"checked\"" : "" %> /> 多媒体</label>
			<label><input type="checkbox" name="realplayer_audit" value="1"<%= cheBoar.Setting("check_content_misc/realplayer_audit") == "1" ? " checked=\"checked\"" : "" %> /> RealPlayer</label></p>
		<p>敏感词 (以 | 分隔)：<br /><textarea name="sensitive_character_list" rows="3" cols="50"><%= Server.HtmlEncode(cheBoar.Setting("sensitive_character_list")) %></textarea></p>
		<p>不审核的会员 (以 | 分隔)：<br /><textarea name="exempt_user_list" rows="2" cols="50"><%= Server.HtmlEncode(cheBoar.Setting("exempt_user_list")) %></textarea></p>
		<p>注册不足 <input type="text" name="register_lessthan" size="4" value="<%= cheBoar.Setting("register_lessthan") %>" /> 天的会员的帖子要审核；
			超过 <input type="text" name="delete_morethan" size="4" value="<%= cheBoar.Setting("delete_morethan") %>" /> 天未审核的帖子删除</p>
		<p>审核的时段：<% string[] hours = cheBoar.Setting("filtertime").Split(','); for (int i = 0; i < 24; i++) { %>
			<label><input type="checkbox" name="FilterWords(<%= i %>)" value="1"<%= i < hours.Length && hours[i] == "1" ? " checked=\"checked\"" : "" %> /><%= i %></label><% } %></p>
		<p><input type="submit" name="Submit" value="保存" /></p>
	</form>
	<% } %>
</body>
</html>
