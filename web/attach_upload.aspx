<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.attach_upload" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>上传附件</title>
	<link rel="stylesheet" href="templates/<%= CurrentTemplateName %>/skins/<%= CurrentSkinName %>/style.css" />
</head>
<body>
	<% if (DisplayUploadForm) { %>
	<form id="uploadform" runat="server" enctype="multipart/form-data">
		<input type="file" id="upfile" runat="server" /> <input type="submit" value="上传" />
	</form>
	<% } %>
	<p class="upload-info"><%= OutputText %></p>
</body>
</html>
