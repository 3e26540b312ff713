<%@ Page Language="C#" AutoEventWireup="false" Inherits="Galraria.bbs.UI.Archiver.XML.topic" %><%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %><%@ Register TagPrefix="galbbs" Namespace="Galraria.bbs.Controls" Assembly="Galraria" %><?xml version="1.0" encoding="utf-8"?>
<topic>
	<board><id><gal:Span id="boardid" runat="server" /></id><name><gal:Span id="boardname" runat="server" /></name></board>
	<id><gal:Span id="topicid" runat="server" /></id>
	<title><gal:Span id="topictitle" runat="server" /></title>
	<galbbs:ArchiverPager id="pager" runat="server" />
	<asp:Repeater id="list" runat="server"><ItemTemplate>
	<post><floor><gal:Span id="floor" runat="server" /></floor><author><gal:Span id="author" runat="server" /></author><posttime><gal:Span id="posttime" runat="server" /></posttime><content><gal:Span id="content" runat="server" /></content></post></ItemTemplate></asp:Repeater>
	<galbbs:ArchiverXmlAppInfoNode id="appInfoNode" runat="server" />
</topic>
