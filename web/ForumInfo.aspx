<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Forum.ForumInfo" %>
<p>论坛信息文件 files/localfiles/ForumInfo.xml 已更新。</p>
