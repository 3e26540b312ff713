<%@ Control Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.UserControls.AdminHeader" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<h2 class="adminheader"><gal:Span id="title" runat="server" EnableViewState="false" /></h2>
