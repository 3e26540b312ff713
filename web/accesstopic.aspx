<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.accesstopic" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>审核管理列表 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3>审核管理列表</h3>
	<% if (Title != null) { %>
	<div class="auditpost">
		<h4 class="audittitle"><%= Title %></h4>
		<div class="auditbody"><%= Content %></div>
		<p class="audittime"><%= DataAndTime %></p>
	</div>
	<% } %>
	<form method="post" action="accesstopic.aspx" class="auditsearch">
		<p><select name="PostBBS">
			<option value="<%= Galraria.Utils.Fetch.TablePrefix %>topic">主题</option>
			<% foreach (System.Data.DataRow table in GetPostTables().Rows) { %><option value="<%= table["TableName"] %>"<%= PostTable == table["TableName"].ToString() ? " selected=\"selected\"" : "" %>>回复 (<%= table["TableName"] %>)</option><% } %>
		</select>
			版面ID：<input type="text" name="boardid" size="4" value="<%= boardid == 0 ? "" : boardid.ToString() %>" />
			关键字：<input type="text" name="keyword" value="<%= Server.HtmlEncode(keyword) %>" />
			发表时间：<input type="text" name="sposttime" size="10" value="<%= Server.HtmlEncode(sposttime) %>" /> 至 <input type="text" name="eposttime" size="10" value="<%= Server.HtmlEncode(eposttime) %>" />
			<input type="submit" value="查找" /></p>
	</form>
	<form method="post" action="accesstopic.aspx" class="auditlist">
		<input type="hidden" name="PostBBS" value="<%= PostTable %>" />
		<input type="hidden" name="boardid" value="<%= boardid %>" />
		<table class="category audits">
			<tr><th>选择</th><th>标题</th><th>版面</th><th>作者</th><th>发表时间</th></tr>
			<% foreach (System.Data.DataRow row in List.Rows) { %>
			<tr class="audit" id="audit<%= row["DealID"] %>">
				<td><input type="checkbox" name="OptionID" value="<%= row["DealID"] %>" /></td>
				<td><a href="accesstopic.aspx?Act=list&amp;mboardid=<%= row["boardid"] %>&amp;PostBBS=<%= PostTable %>&amp;DealID=<%= row["DealID"] %>&amp;topicid=<%= row["TopicID"] %>"><%= row["title"] %></a></td>
				<td><a href="board.aspx?boardid=<%= row["boardid"] %>"><%= row["BoardType"] %></a></td>
				<td class="author"><%= Server.HtmlEncode(row["PostUserName"].ToString()) %></td>
				<td><%= row["DateAndTime"] %></td>
			</tr>
			<% } %>
		</table>
		<p><select name="DealType">
			<option value="Success">审核通过</option>
			<option value="DeleteAll">删除</option>
			<option value="CheckAll">设为待审核</option>
		</select> <input type="submit" name="Submit" value="执行" /></p>
	</form>
	<p class="pages"><%= _TplPager.InitPager() %><% for (int i = 1; i <= _TplPager.MaxPage; i++) { %> <a href="<%= _TplPager.setPage(_TplPager.Url, i) %>"><%= i %></a><% } %></p>
</body>
</html>
