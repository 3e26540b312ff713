<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.choose_emote" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>插入表情 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
	<script type="text/javascript">
	function emote(code) {
		var body = window.opener ? window.opener.document.getElementsByName('body')[0] : null;
		if (body) { body.value += code; window.close(); }
		return false;
	}
	</script>
</head>
<body>
	<p class="emotes">
	<% string dir = Server.MapPath(CurrentSkinPath + "emot"); if (System.IO.Directory.Exists(dir)) foreach (string file in System.IO.Directory.GetFiles(dir, "*.gif")) { string src = CurrentSkinPath + "emot/" + System.IO.Path.GetFileName(file); %>
		<a href="#" onclick="return emote('[img]<%= src %>[/img]')"><img src="<%= src %>" alt="<%= System.IO.Path.GetFileNameWithoutExtension(file) %>" /></a>
	<% } %>
	</p>
</body>
</html>
