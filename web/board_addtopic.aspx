<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.board_addtopic" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title><%= _TplHeader_.HtmlTitle %> - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<div id="header"><h1><a href="index.aspx"><%= _TplHeader_.BbsName %></a></h1></div>
	<h3><a href="board.aspx?boardid=<%= _TplEditor_.BoardId %>"><%= CurrentBoardType %></a> - <%= LastTitle %></h3>
	<form name="editor_form" method="post" action="board_addtopic.aspx?boardid=<%= _TplEditor_.BoardId %>&amp;pt=<%= _HtmlAction_ %>"<%= _HtmlAction_ == "3" ? " enctype=\"multipart/form-data\"" : "" %>>
		<input type="hidden" name="DvHtmlEditorSubmit" value="1" />
		<input type="hidden" name="boardid" value="<%= _TplEditor_.BoardId %>" />
		<input type="hidden" name="username" value="<%= Server.HtmlEncode(_TplEditor_.UserName) %>" />
		<input type="hidden" name="token" value="<%= _TplEditor_.Token %>" />
		<input type="hidden" name="audit_settings_id" value="<%= _TplEditor_.audit_settings_id %>" />
		<input type="hidden" name="UsingTag" value="1" />
		<p>标题：<input type="text" name="title" size="60" value="<%= Server.HtmlEncode(_TplEditor_.Title) %>" /></p>
		<% if (_TplEditor_.BoardClass != null && _TplEditor_.BoardClass.Rows.Count > 0) { %><p>分类：<select name="class"><option value="0">不分类</option><% foreach (System.Data.DataRow c in _TplEditor_.BoardClass.Rows) { %><option value="<%= c["id"] %>"><%= Server.HtmlEncode(c["classname"].ToString()) %></option><% } %></select></p><% } %>
		<% if (_HtmlAction_ == "1") { %>
		<p>投票项目 (每行一项)：<br /><textarea name="vote" rows="4" cols="40"></textarea> 天数 <input type="text" name="votetimeout" value="7" size="3" /></p>
		<p>投票方式：<select name="votetype"><option value="0">单选投票</option><option value="1">多选投票</option><option value="2">问卷调查</option></select>
			<select name="lockvote"><option value="1">开放投票</option><option value="0">锁定投票</option></select><br />
			每行一项，投票：问题@@选项1$$选项2$$@@得分1$$得分2$$；问卷调查：问题@@类型 (0 单选, 1 多选, 2 填写)@@选项1$$选项2$$@@得分1$$得分2$$</p>
		<% } else if (_HtmlAction_ == "6") { %>
		<p>正方观点：<input type="text" name="zhltitle" size="40" /> 反方观点：<input type="text" name="fantitle" size="40" /> 中立观点：<input type="text" name="zhetitle" size="40" /></p>
		<p>截止时间 (0 为不限)：<input type="text" name="endtime" value="0" size="20" />
			<label><input type="checkbox" name="isUserPk" value="1" />允许下注</label> 最小下注 <input type="text" name="minmoney" value="1" size="4" /> 最大下注 (0 为不限) <input type="text" name="maxmoney" value="0" size="4" /> 金钱</p>
		<% } else if (_HtmlAction_ == "3") { %>
		<p>商品名称：<input type="text" name="proname" size="40" /> 类型：<select name="protype"><option value="全新">全新</option><option value="二手">二手</option></select>
			图片 (50K 以内)：<input type="file" name="proimg" /></p>
		<p>原价：<input type="text" name="prooldprice" size="6" /> 现价：<input type="text" name="pronowprice" size="6" /> 元 数量：<input type="text" name="procount" value="1" size="4" />
			所在地：<input type="text" name="proaddress" size="20" /> 有效期至：<input type="text" name="proenddate" size="20" /></p>
		<p>运费：<select name="protrasport"><option value="0">卖家承担</option><option value="1">买家承担</option></select>
			平邮 <input type="text" name="propostage_mail" value="0" size="4" /> 快递 <input type="text" name="propostage_express" value="0" size="4" /> EMS <input type="text" name="propostage_ems" value="0" size="4" /> 元</p>
		<p>柜台介绍：<input type="text" name="counterdesc" size="60" /><br />商品介绍：<input type="text" name="productdesc" size="60" /></p>
		<% } else if (_HtmlAction_ == "2") { %>
		<p>活动类别：<input type="text" name="className" size="20" /> 地点：<input type="text" name="place" size="30" /> 所在城市：<input type="text" name="address" size="20" /></p>
		<p><label><input type="radio" name="activitytime" value="0" checked="checked" />活动时间</label> <input type="text" name="start_time_from" size="20" />
			<label><input type="radio" name="activitytime" value="1" />从</label> <input type="text" name="start_time_to" size="20" /> 到 <input type="text" name="start_time_from_1" size="20" /></p>
		<p>报名截止：<input type="text" name="expiration" size="20" /> 性别：<select name="sex"><option value="0">不限</option><option value="1">男</option><option value="2">女</option></select>
			人数：<input type="text" name="dimensions" size="4" /> 每人费用：<input type="text" name="payment" value="0" size="4" /> 元</p>
		<% } else if (_HtmlAction_ == "4") { %>
		<p>悬赏金钱：<input type="text" name="reword_money" size="6" /></p>
		<% } %>
		<p>内容 (可用 UBB 代码)：<br /><textarea name="body" rows="10" cols="70"><%= Server.HtmlEncode(_TplEditor_.Content) %></textarea></p>
		<p>附件编号 (以逗号分隔)：<input type="text" name="attachids" /> <iframe src="attach_upload.aspx?boardid=<%= _TplEditor_.BoardId %>" width="500" height="40" frameborder="0"></iframe></p>
		<p><input type="submit" formaction="post_preview.aspx" formtarget="_blank" value="预览" /> <input type="submit" value="发表" /></p>
	</form>
</body>
</html>
