<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Admin.admin_medal_setting" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<%@ Register TagPrefix="admin" TagName="Header" Src="AdminHeader.ascx" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>勋章设置</title>
	<script type="text/javascript">
	function onInputIcon(input) { document.getElementById(input.name + 'show').innerHTML = '<img src="../templates/default/skins/default/medal/' + input.value + '" alt="" />'; }
	</script>
</head>
<body>
	<admin:Header id="header" runat="server" Title="勋章设置" />
	<p><a href="admin_medal_add.aspx">授予勋章</a></p>
	<form runat="server">
		<table class="medallist">
			<tr><th>删除</th><th>名称</th><th>说明</th><th>图片 (skins/风格/medal/ 下的文件)</th><th></th></tr>
			<gal:Place id="list" runat="server" />
			<tr><td>新增</td><td><input type="text" name="newName" /></td><td><input type="text" name="newRemark" size="40" /></td><td><input type="text" name="newIcon" /></td><td></td></tr>
		</table>
		<p><input type="submit" value="保存" /></p>
	</form>
</body>
</html>
