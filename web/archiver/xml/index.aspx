<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Archiver.XML.index" %><%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %><%@ Register TagPrefix="galbbs" Namespace="Galraria.bbs.Controls" Assembly="Galraria" %><?xml version="1.0" encoding="utf-8"?>
<forum>
	<asp:Repeater id="list" runat="server"><ItemTemplate>
	<gal:Span id="catefoot" runat="server" /><gal:Span id="catehead" runat="server" Text="{0}" />
	<board><id><gal:Span id="boardid" runat="server" /></id><name><gal:Span id="boardname" runat="server" /></name><readme><gal:Span id="boardsubject" runat="server" /></readme><topics><gal:Span id="topics" runat="server" /></topics><posts><gal:Span id="posts" runat="server" /></posts><indent><gal:Span id="indent" runat="server" /></indent></board></ItemTemplate></asp:Repeater>
	<galbbs:ArchiverXmlAppInfoNode id="appInfoNode" runat="server" />
</forum>
