<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.Dv_Demo" %>
<%@ Import Namespace="System.Xml" %>
<!DOCTYPE html>
<html>
<head>
	<meta charset="utf-8" />
	<title>新闻调用演示 - <%= _TplHeader_.BbsName %></title>
</head>
<body>
	<h3>新闻调用演示 (共 <span class="childs"><%= Childs %></span> 个)</h3>
	<% foreach (XmlNode code in NewsCode) { %>
	<pre><%= Server.HtmlEncode(code.InnerText) %></pre>
	<% } %>
</body>
</html>
