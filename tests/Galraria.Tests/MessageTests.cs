/*
 * Exercises private messages and the guest book between fresh members on the shared forum. Send
 * posts message_send.aspx with its fields directly. Id finds a message's id from its title link in
 * a box's HTML. Tick posts a checkbox selection together with a button's text as submit, and that
 * text tells the server whether to delete, restore, send or discard. The tests chain these steps:
 * send, find the id in the inbox or draft box, act on it, then read the lists again. The
 * guest-book test reads the ids it needs from the profile and the add form, then checks the short
 * numeric answers of the manage page.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 短消息: 发送、收件箱、发件箱、草稿箱、阅读与回复、短消息菜单; 会员的留言本
	/// </summary>
	[Collection("forum")]
	public class MessageTests
	{
		readonly ForumServer forum;

		public MessageTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// the send form filled in as a member fills it; draft: the 存为草稿 button
		static string Send(HttpClient client, string self, string to, string title, string content, bool draft = false)
		{
			// self carries the sender's name as a form field. The tests pass the name of the
			// member signed in on the client.
			var form = new Dictionary<string, string> { { "self", self }, { "recipient", to }, { "title", title }, { "content", content } };
			if (draft)
				form["draft"] = "draft";
			return ForumServer.Post(client, "message_send.aspx", form);
		}

		// the id of the message with this title in a box's list
		static string Id(string html, string title)
		{
			// Matches the messageid of a link whose text is exactly the title, for example ">你好<".
			// Regex.Escape keeps the title literal. The result is an empty string when the title
			// is not listed.
			return Regex.Match(html, "messageid=(\\d+)[^\"]*\">" + Regex.Escape(title) + "<").Groups[1].Value;
		}

		static string Tick(HttpClient client, string page, string ids, string submit)
		{
			// ids may be one id or several joined by commas. submit must be the button's exact
			// text, including the full-width spaces some buttons use.
			return ForumServer.Post(client, page, new Dictionary<string, string> { { "selection", ids }, { "submit", submit } });
		}

		[Fact]
		public void SentMessagesReachTheInboxAndLeaveIt()
		{
			using var a = forum.NewMember("msg_ann");
			using var b = forum.NewMember("msg_ben");
			Assert.Contains("短消息已经发送成功", Send(a, "msg_ann", "msg_ben", "你好", "第一条"));
			Assert.Contains("短消息已经发送成功", Send(a, "msg_ann", "msg_ben", "第二条", "第二条的内容"));
			// Both unread messages are counted on the recipient's front page.
			Assert.Contains("<b class=\"newmessages\">2</b> 条新的短消息", ForumServer.Get(b, "index.aspx"));

			string inbox = ForumServer.Get(b, "message_inbox.aspx");
			Assert.Contains("<a href=\"message_outbox.aspx\">发件箱</a>", inbox); // the message bar
			Assert.Equal(2, Regex.Matches(inbox, "<b>新</b>").Count);
			string first = Id(inbox, "你好"), second = Id(inbox, "第二条");

			// 删除 moves it to the recycle bin, 还原 brings it back, 彻底删除 takes it out of both
			Tick(b, "message_inbox.aspx", first, "删除");
			Assert.DoesNotContain(">你好<", ForumServer.Get(b, "message_inbox.aspx"));
			Assert.Contains(">你好<", ForumServer.Get(b, "message_inbox.aspx?type=recyclebin"));
			Tick(b, "message_inbox.aspx?type=recyclebin", first, "还原");
			Assert.Contains(">你好<", ForumServer.Get(b, "message_inbox.aspx"));
			// Two ids joined by a comma are removed from the inbox in one post.
			Tick(b, "message_inbox.aspx", first + "," + second, "彻底删除");
			Assert.DoesNotContain("messageid=", ForumServer.Get(b, "message_inbox.aspx"));
			Assert.DoesNotContain("messageid=", ForumServer.Get(b, "message_inbox.aspx?type=recyclebin"));
			// the sender still has them in its outbox
			Assert.Contains(">第二条<", ForumServer.Get(a, "message_outbox.aspx"));

			// eleven messages, all read but the first: the unread one leads page 1, page 2 holds the oldest read one
			for (int i = 1; i <= 11; i++)
			{
				// The inbox is read again before each message is opened, because Id needs the
				// current list.
				Send(a, "msg_ann", "msg_ben", "分页" + i, "分页的内容");
				if (i > 1)
					ForumServer.Get(b, "message_read.aspx?messageid=" + Id(ForumServer.Get(b, "message_inbox.aspx"), "分页" + i));
			}
			string page2 = ForumServer.Get(b, "message_inbox.aspx?page=2");
			Assert.Contains(">分页2<", page2);
			Assert.DoesNotContain(">分页1<", page2);
		}

		[Fact]
		public void ReadingMarksReadAndOffersTheReply()
		{
			using var a = forum.NewMember("msg_cat");
			using var b = forum.NewMember("msg_dan");
			using var c = forum.NewMember("msg_eve");
			Send(a, "msg_cat", "msg_dan", "问候", "[b]早上好[/b]");
			string id = Id(ForumServer.Get(b, "message_inbox.aspx"), "问候");

			string read = ForumServer.Get(b, "message_read.aspx?messageid=" + id);
			Assert.Contains("<b>早上好</b>", read);
			// The read page links to a reply form that carries the message id and the sender's
			// name.
			Assert.Contains("message_send.aspx?reid=" + id + "&recipient=msg_cat", read);
			Assert.DoesNotContain("<b>新</b>", ForumServer.Get(b, "message_inbox.aspx"));
			Assert.DoesNotContain("newmessages", ForumServer.Get(b, "index.aspx"));
			// The sender's outbox also shows the message as read.
			Assert.Contains("已读", ForumServer.Get(a, "message_outbox.aspx"));

			// the reply form comes filled in with the sender, the title and a quote
			string reply = ForumServer.Get(b, "message_send.aspx?reid=" + id + "&recipient=msg_cat");
			Assert.Contains("name=\"recipient\" value=\"msg_cat\"", reply);
			Assert.Contains("value=\"re: 问候\"", reply);
			Assert.Contains("[quote][b]早上好[/b][/quote]", reply);
			Send(b, "msg_dan", "msg_cat", "re: 问候", "收到");
			Assert.Contains(">re: 问候<", ForumServer.Get(a, "message_inbox.aspx"));

			// A third member is refused this message, and an id with no message gets its own
			// prompt.
			Assert.Contains("这条信息不属于你", ForumServer.Get(c, "message_read.aspx?messageid=" + id));
			Assert.Contains("短消息不存在", ForumServer.Get(c, "message_read.aspx?messageid=999999"));
		}

		[Fact]
		public void OutboxAndDrafts()
		{
			using var a = forum.NewMember("msg_fay");
			using var b = forum.NewMember("msg_gus");
			Send(a, "msg_fay", "msg_gus", "已发出", "内容");
			// With draft=true the form gains the draft field, so the message goes only to the
			// sender's draft box.
			Assert.Contains("短消息已经存为草稿", Send(a, "msg_fay", "msg_gus", "草稿一", "还没写完", true));
			Assert.Contains("短消息已经存为草稿", Send(a, "msg_fay", "msg_gus", "草稿二", "不要了", true));
			Assert.DoesNotContain(">草稿一<", ForumServer.Get(b, "message_inbox.aspx"));
			string outbox = ForumServer.Get(a, "message_outbox.aspx");
			Assert.Contains(">已发出<", outbox);
			Assert.DoesNotContain(">草稿一<", outbox);

			string drafts = ForumServer.Get(a, "message_draft.aspx");
			string one = Id(drafts, "草稿一"), two = Id(drafts, "草稿二");
			// edit a draft on the read page, then send it from the draft box; throw the other away
			Assert.Contains("短消息保存成功", ForumServer.Post(a, "message_read.aspx?messageid=" + one + "&draft=1", new Dictionary<string, string> {
				{ "send", "发 送" }, { "draft2", "存为草稿" }, { "recipient", "msg_gus" }, { "title", "草稿一改" }, { "content", "写完了" } }));
			// The edit posted with draft=1 saved the new title and content under the same id. The
			// draft box's send button now delivers it, as the read by that id in the inbox shows.
			Tick(a, "message_draft.aspx", one, "发　送");
			Tick(a, "message_draft.aspx", two, "丢　弃");
			// Both drafts are gone from the box: one was sent and the other discarded.
			Assert.DoesNotContain("messageid=", ForumServer.Get(a, "message_draft.aspx"));
			Assert.Contains(">草稿一改<", ForumServer.Get(b, "message_inbox.aspx"));
			Assert.Contains("写完了", ForumServer.Get(b, "message_read.aspx?messageid=" + one));

			// the outbox's delete only hides it from the sender
			string sent = Id(outbox, "已发出");
			// sent comes from the outbox HTML read before the drafts were handled.
			Tick(a, "message_outbox.aspx", sent, "删除");
			Assert.DoesNotContain(">已发出<", ForumServer.Get(a, "message_outbox.aspx"));
			Assert.Contains(">已发出<", ForumServer.Get(b, "message_inbox.aspx"));
		}

		[Fact]
		public void SendingMistakesAnswerWithAPrompt()
		{
			using var a = forum.NewMember("msg_hal");
			// msg_ivy only needs to exist as a recipient, so its client is closed at once.
			forum.NewMember("msg_ivy").Dispose();
			Assert.Contains("没有填写接收者的昵称", Send(a, "msg_hal", "", "标题", "内容"));
			Assert.Contains("不存在“msg_nobody”这个会员", Send(a, "msg_hal", "msg_nobody", "标题", "内容"));
			Assert.Contains("不要自言自语", Send(a, "msg_hal", "msg_hal", "标题", "内容"));
			Assert.Contains("没有填写短消息标题", Send(a, "msg_hal", "msg_ivy", "", "内容"));
			Assert.Contains("没有填写短消息内容", Send(a, "msg_hal", "msg_ivy", "标题", ""));
			// 1025 single-byte characters are one over the 1024-byte limit.
			Assert.Contains("短消息内容长度限制1024个字节以内", Send(a, "msg_hal", "msg_ivy", "标题", new string('x', 1025)));
			// None of the refused sends reaches the outbox.
			Assert.DoesNotContain("messageid=", ForumServer.Get(a, "message_outbox.aspx"));
			using var guest = forum.NewClient();
			Assert.Contains("你还没有登录", ForumServer.Get(guest, "message_send.aspx"));
		}

		[Fact]
		public void GuestBookNotesAreLeftAnsweredAndDeleted()
		{
			using var a = forum.NewMember("msg_jon");
			using var b = forum.NewMember("msg_kim");
			using var c = forum.NewMember("msg_lee");
			// The owner's user id comes from a link on the profile, and the writer's own id from
			// the hidden userId field of the add form.
			string owner = Regex.Match(ForumServer.Get(a, "user_info.aspx?name=msg_kim"), "oweruserid=(\\d+)").Groups[1].Value;
			string self = Regex.Match(ForumServer.Get(a, "usermsg_manage.aspx?option=Add&oweruserid=" + owner), "name=\"userId\" value=\"(\\d+)\"").Groups[1].Value;
			var note = new Dictionary<string, string> { { "userId", self }, { "userName", "msg_jon" }, { "recipient", owner }, { "Content", "到此一游" } };
			// The manage page answers with bare text instead of a page: 0 for AddMsg, 1 for ReMsg
			// and 2 for DelMsg.
			Assert.Equal("0", ForumServer.Post(a, "usermsg_manage.aspx?option=Add&Manage=AddMsg&oweruserid=" + owner, note));
			string list = ForumServer.Get(b, "usermsg.aspx?userid=" + owner);
			Assert.Contains("到此一游", list);
			string id = Regex.Match(list, "option=delmsg&amp;id=(\\d+)").Groups[1].Value;

			// only the owner, the writer and the administrators may answer or delete it
			Assert.Contains("您没有管理该留言的权限", ForumServer.Get(c, "usermsg_manage.aspx?option=delmsg&id=" + id + "&oweruserid=" + owner));
			Assert.Contains("您没有回复该留言的权限", ForumServer.Get(c, "usermsg_manage.aspx?option=remsg&id=" + id + "&oweruserid=" + owner));
			note["Content"] = "欢迎再来";
			// The owner answers with the same field set; only Content is changed.
			Assert.Equal("1", ForumServer.Post(b, "usermsg_manage.aspx?option=remsg&Manage=ReMsg&id=" + id + "&oweruserid=" + owner, note));
			Assert.Contains("的回复:</span><br />欢迎再来", ForumServer.Get(a, "usermsg.aspx?userid=" + owner));
			note["Del"] = "0";
			// The delete post adds the Del field to the same fields.
			Assert.Equal("2", ForumServer.Post(b, "usermsg_manage.aspx?option=delmsg&Manage=DelMsg&id=" + id + "&oweruserid=" + owner, note));
			Assert.DoesNotContain("到此一游", ForumServer.Get(a, "usermsg.aspx?userid=" + owner));
		}
	}
}
