<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Archiver.XML.board" %><%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %><%@ Register TagPrefix="galbbs" Namespace="Galraria.bbs.Controls" Assembly="Galraria" %><?xml version="1.0" encoding="utf-8"?>
<board>
	<id><gal:Span id="boardid" runat="server" /></id>
	<name><gal:Span id="boardname" runat="server" /></name>
	<galbbs:ArchiverPager id="pager" runat="server" />
	<asp:Repeater id="list" runat="server"><ItemTemplate>
	<topic><id><gal:Span id="topicid" runat="server" /></id><title><gal:Span id="title" runat="server" /></title><author><gal:Span id="author" runat="server" /></author><updatetime><gal:Span id="updatetime" runat="server" /></updatetime><clicks><gal:Span id="clicks" runat="server" /></clicks><replies><gal:Span id="replies" runat="server" /></replies><istop><gal:Span id="istop" runat="server" /></istop></topic></ItemTemplate></asp:Repeater>
	<galbbs:ArchiverXmlAppInfoNode id="appInfoNode" runat="server" />
</board>
