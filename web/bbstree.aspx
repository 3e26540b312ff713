<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.bbstree" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>论坛树形目录 - <%= _TplHeader_.BbsName %></title>
	<link rel="stylesheet" href="<%= CurrentSkinPath %>style.css" />
</head>
<body>
	<ul id="tree"></ul>
	<script type="text/javascript">
	var arr = [];
<%= boardlist %>
	var lists = { 0: document.getElementById('tree') };
	for (var i = 0; i < arr.length; i++) {
		var li = document.createElement('li'), a = document.createElement('a');
		a.href = (arr[i].level == 0 ? 'index.aspx' : 'board.aspx') + '?boardid=' + arr[i].id;
		a.appendChild(document.createTextNode(arr[i].name));
		li.appendChild(a);
		lists[arr[i].id] = li.appendChild(document.createElement('ul'));
		(lists[arr[i].pid] || lists[0]).appendChild(li);
	}
	</script>
</body>
</html>
