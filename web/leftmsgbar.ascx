<%@ Control Language="C#" AutoEventWireup="false" Inherits="Galraria.DotNet.leftmsgbar" %>
<%@ Register TagPrefix="gal" Namespace="Galraria.Controls" Assembly="Galraria" %>
<div class="msgbar">
	<gal:Img id="face" runat="server" Visible="false" />
	<gal:Span id="_logins" runat="server" /><gal:Span id="_topics" runat="server" /><gal:Span id="_replie" runat="server" /><gal:Span id="_deletes" runat="server" /><gal:Span id="_role" runat="server" />
	<gal:Span id="_boxmsg" runat="server" /><gal:Span id="_experience" runat="server" /><gal:Span id="_joinTime" runat="server" /><gal:Span id="_money" runat="server" /><gal:Span id="_strPower" runat="server" />
	<a href="message_send.aspx">发送短消息</a> | <a href="message_inbox.aspx">收件箱</a> | <a href="message_outbox.aspx">发件箱</a> | <a href="message_draft.aspx">草稿箱</a> | <a href="message_inbox.aspx?type=recyclebin">废件箱</a>
</div>
