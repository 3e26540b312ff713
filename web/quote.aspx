<%@ Page Language="C#" AutoEventWireup="false" ContentType="text/javascript" Inherits="Galraria.bbs.UI.Forum.quote" %>
<% if (TopicList != null) { foreach (System.Data.DataRow d in TopicList) { %>document.write('<li><a href="<%= d["TitleHref"] %>" target="_blank"><%= d["ShortTitle"] %></a> <a href="<%= d["AuthorHref"] %>"><%= d["PostUserName"] %></a> <%= d["AddTimeStrFormat"] %></li>');
<% } } %><% if (UserList != null) { foreach (System.Data.DataRow d in UserList) { %>document.write('<li><a href="<%= d["NameHref"] %>" target="_blank"><%= JavaScriptEncode(d["UserName"].ToString()) %></a> <%= d["Role"] %> <%= d["JoinTimeStrFormat"] %></li>');
<% } } %><% if (PictureList != null) { foreach (System.Data.DataRow d in PictureList) { %>document.write('<li><a href="<%= d["TopicHref"] %>" target="_blank"><img src="<%= d["PictureSrc"] %>" alt="<%= JavaScriptEncode(d["TopicShortTitle"].ToString()) %>" /></a></li>');
<% } } %>
