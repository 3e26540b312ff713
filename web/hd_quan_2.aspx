<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.hd_quan_2" %>
<div class="quanbar"><%= Msg %><a href="quan.aspx">圈子聚合</a> | <a href="hd_getquanbestpost.aspx">圈子推荐主题</a> | <a href="ad2group.aspx">申请圈子</a></div>
