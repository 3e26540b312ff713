/*
 * Drives the forum's moderation pages over HTTP against the shared ForumServer fixture: topic
 * actions, deleting topics and replies, moving topics between boards, and timed pinning. Each test
 * creates its own members and an administrator, posts a topic, and scrapes the board list for its
 * id. It then performs one moderation step and checks the result in that topic's row of the board
 * HTML or in counters on the home page. Forms are replayed by reading a fetched page's hidden
 * fields and form action, overriding the chosen fields and posting them back. Home page counts go
 * through IndexWhen, which polls because that page is cached.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 主题管理: 主题操作 (action)、删除主题与回帖、转移主题、置顶到期时间
	/// </summary>
	[Collection("forum")]
	public class ModerationTests
	{
		/// <summary>
		/// The fixture is shared by the "forum" collection, so every test here runs against the
		/// same server and xUnit does not run them in parallel with other tests of that collection.
		/// </summary>
		readonly ForumServer forum;

		public ModerationTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static void PostTopic(HttpClient client, string title)
		{
			// The body is the title plus a fixed suffix, so each test's posted text stays as
			// unique as its title.
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(client, title, title + "的内容"));
		}

		static int TopicId(HttpClient client, string title, int board = 2)
		{
			// Takes the first link on the board's page whose text is exactly the title, which
			// Regex.Escape keeps literal. If the title is missing from that page, the group is
			// empty and int.Parse throws, so the test fails here rather than later.
			return int.Parse(Regex.Match(ForumServer.Get(client, "board.aspx?boardid=" + board), "topicid=(\\d+)\">" + Regex.Escape(title) + "<").Groups[1].Value);
		}

		// the topic's row in the board's list, empty when it is not listed
		static string Row(HttpClient client, int topic, string query = "boardid=2")
		{
			// The lazy (?:.|\n)*? stops at the first </tr> after the row's start, so the match is
			// this topic's row only. The row keeps its class attribute, which lets tests tell
			// "topic top" from "topic" with StartsWith. An empty string means the topic is not on
			// that page of that board or filter.
			return Regex.Match(ForumServer.Get(client, "board.aspx?" + query), "<tr class=\"[^\"]*\" id=\"topic" + topic + "\">(?:.|\\n)*?</tr>").Value;
		}

		static string Action(HttpClient client, int topic, string action)
		{
			// The page's message is returned unchecked; each caller asserts the answer it expects,
			// success or refusal.
			return ForumServer.Get(client, "action.aspx?topicid=" + topic + "&action=" + action);
		}

		// a page's form sent back as the browser sends it: its hidden fields, what the user chose, to its action
		static string Submit(HttpClient client, string page, Dictionary<string, string> chosen = null)
		{
			string html = ForumServer.Get(client, page);
			var form = ForumServer.Hidden(html);
			// Chosen values overwrite hidden fields of the same name. This is how tests send
			// altered hidden fields such as effectreplies, replies or tid, which the server
			// answers with its tamper message.
			foreach (var kv in chosen ?? new Dictionary<string, string>())
				form[kv.Key] = kv.Value;
			// The action attribute is HTML-encoded in the page, so &amp; between query parameters
			// must be decoded before the URL is posted to.
			string action = WebUtility.HtmlDecode(Regex.Match(html, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
			return ForumServer.Post(client, action, form);
		}

		// no page lists the posts' ids yet (the topic page is not built): find the reply through the quote
		// page, which answers 没有找到记录 past the last post and quotes the post's text otherwise
		static int ReplyId(HttpClient client, int topic, string body)
		{
			// replyid is a post id, not a position in the topic. The page's answer tells whether
			// that id exists.
			Func<int, string> quote = id => ForumServer.Get(client, "topic_addreply.aspx?topicid=" + topic + "&replyid=" + id);
			// The search first doubles high until an id past the last post is found. For a last
			// post id of 13 it probes 2, 4, 8 and 16, leaving low 8 and high 16. The bisection
			// then probes 12 (found, low 12), 14 (missing, high 14) and 13 (found, low 13). The
			// search treats every id below the first missing one as found.
			int low = 1, high = 2;
			while (!quote(high).Contains("没有找到记录"))
			{
				low = high;
				high *= 2;
			}
			while (high - low > 1)
			{
				int middle = (low + high) / 2;
				if (quote(middle).Contains("没有找到记录")) high = middle; else low = middle;
			}
			// From the last id downward, the quoted text identifies the reply: only the post whose
			// quote legend is followed by this body matches. If none does, the method throws.
			for (int id = low; id > 0; id--)
				if (quote(id).Contains("在大作中提到&lt;/legend&gt;" + body))
					return id;
			throw new Exception("reply not found: " + body);
		}

		// the home page caches its board list for about 40 seconds: wait until it shows what is awaited.
		// Members look: the page keeps the board list of whoever built it for 10 seconds, an administrator's
		// would show the hidden board to guests.
		internal static string IndexWhen(HttpClient client, Func<string, bool> shows)
		{
			string html = ForumServer.Get(client, "index.aspx");
			// There are at most 30 retries 2 seconds apart, about 60 seconds in all, which is
			// longer than the cache's 40 seconds.
			for (int i = 0; i < 30 && !shows(html); i++)
			{
				Thread.Sleep(2000);
				html = ForumServer.Get(client, "index.aspx");
			}
			// On timeout the assertion message carries board 2's row, so the failure shows what
			// the page still listed.
			Assert.True(shows(html), "the home page did not catch up; its board 2: " + BoardRow(html, 2));
			return html;
		}

		internal static string BoardRow(string index, int board)
		{
			// As in Row, the lazy match ends at the board row's first </tr>. It is empty when the
			// board is not on the page.
			return Regex.Match(index, "id=\"board" + board + "\">(?:.|\\n)*?</tr>").Value;
		}

		internal static int Count(string index, int board, string cell)
		{
			// The cell is picked by its class, e.g. topicnum or postnum. A missing cell makes
			// int.Parse throw.
			return int.Parse(Regex.Match(BoardRow(index, board), "<td class=\"" + cell + "\">(\\d+)</td>").Groups[1].Value);
		}

		internal static int Stat(string index, string name)
		{
			// Matches the name directly before the closing quote of an attribute, followed by the
			// number as the element's text, e.g. forum-topics.
			return int.Parse(Regex.Match(index, name + "\">(\\d+)<").Groups[1].Value);
		}

		#region action.aspx
		[Fact]
		public void MarkSolvedIsForTheAuthorOrABoardMaster()
		{
			using var author = forum.NewMember("mod_solve_a");
			PostTopic(author, "求助的问题");
			int topic = TopicId(author, "求助的问题");
			using var other = forum.NewMember("mod_solve_b");
			// A member who is neither the author nor a board master is refused before anything
			// changes.
			Assert.Contains("你没有权限进行该项操作。", Action(other, topic, "setfixed"));
			Assert.Contains("已成功将这个帖子标记“已解决”。", Action(author, topic, "setfixed"));
			Assert.Contains(">[已解决]求助的问题</a>", Row(author, topic));
			// A second setfixed is refused once the title starts with the marker, so the prefix is
			// never added twice.
			Assert.Contains("该主题的标题开头已有“[已解决]”关键字。", Action(author, topic, "setfixed"));

			PostTopic(other, "管理员来标记");
			using var admin = forum.NewAdmin(); // power 1: counts as every board's master
			int second = TopicId(admin, "管理员来标记");
			Assert.Contains("已成功将这个帖子标记“已解决”。", Action(admin, second, "setfixed"));
			Assert.Contains(">[已解决]管理员来标记</a>", Row(other, second));
		}

		[Fact]
		public void PinAndEliteShowInTheBoardList()
		{
			using var author = forum.NewMember("mod_pin_a");
			PostTopic(author, "要置顶的主题");
			using var admin = forum.NewAdmin();
			int topic = TopicId(admin, "要置顶的主题");
			Assert.Contains("操作成功，谢谢您的管理与维护。", Action(admin, topic, "istop"));
			// A pinned topic's row carries the extra class "top"; notop brings back the plain
			// "topic" class.
			Assert.StartsWith("<tr class=\"topic top\"", Row(author, topic));
			Action(admin, topic, "notop");
			Assert.StartsWith("<tr class=\"topic\"", Row(author, topic));

			// The classical filter lists only elite topics, so the row is empty before isclassical
			// and again after noclassical.
			Assert.Equal("", Row(author, topic, "boardid=2&filter=classical"));
			Assert.Contains("操作成功，谢谢您的管理与维护。", Action(admin, topic, "isclassical"));
			Assert.NotEqual("", Row(author, topic, "boardid=2&filter=classical"));
			Action(admin, topic, "noclassical");
			Assert.Equal("", Row(author, topic, "boardid=2&filter=classical"));
		}

		[Fact]
		public void TopAllShowsInEveryBoard()
		{
			using var author = forum.NewMember("mod_all_a");
			PostTopic(author, "全站置顶的主题");
			using var admin = forum.NewAdmin();
			int topic = TopicId(admin, "全站置顶的主题");
			// The topic lives in board 2, so board 3 lists it only while it has the site-wide pin.
			Assert.Equal("", Row(admin, topic, "boardid=3"));
			Assert.Contains("操作成功，谢谢您的管理与维护。", Action(admin, topic, "istopall"));
			Assert.StartsWith("<tr class=\"topic top\"", Row(admin, topic, "boardid=3"));
			Action(admin, topic, "notopall");
			Assert.Equal("", Row(admin, topic, "boardid=3"));
		}

		[Fact]
		public void LockedTopicRefusesMembersReplies()
		{
			using var author = forum.NewMember("mod_lock_a");
			PostTopic(author, "要锁定的主题");
			using var admin = forum.NewAdmin();
			int topic = TopicId(admin, "要锁定的主题");
			using var replier = forum.NewMember("mod_lock_b");
			Assert.Contains("操作成功，谢谢您的管理与维护。", Action(admin, topic, "islock"));
			// The refusal comes when the reply form is opened, before any reply is sent.
			Assert.Contains("此主题已经被锁，你不能对它发表回帖。", ForumServer.Get(replier, "topic_addreply.aspx?topicid=" + topic));
			Action(admin, topic, "nolock");
			Assert.Contains("您已成功发表了回帖", ForumServer.Reply(replier, topic, "解锁后的回复"));
		}

		[Fact]
		public void GoUpAndGoDownMoveTheTopicInTheList()
		{
			using var first = forum.NewMember("mod_order_a");
			PostTopic(first, "先发的主题");
			using var second = forum.NewMember("mod_order_b");
			PostTopic(second, "后发的主题");
			using var admin = forum.NewAdmin();
			int older = TopicId(admin, "先发的主题"), newer = TopicId(admin, "后发的主题");
			// These are the positions of each topic's row in a fresh board page, or -1 when the
			// row is absent. A newer last post comes earlier, so the newer topic starts above the
			// older one.
			Func<int> olderPlace = () => ForumServer.Get(admin, "board.aspx?boardid=2").IndexOf("id=\"topic" + older + "\"");
			Func<int> newerPlace = () => ForumServer.Get(admin, "board.aspx?boardid=2").IndexOf("id=\"topic" + newer + "\"");
			Assert.True(newerPlace() < olderPlace());
			Thread.Sleep(1100); // the last post time counts in seconds
			// go_up moves the older topic above the newer one. The sleep before it makes its new
			// time differ from the newer topic's.
			Assert.Contains("操作成功，谢谢您的管理与维护。", Action(admin, older, "go_up"));
			Assert.True(olderPlace() < newerPlace());
			Assert.Contains("操作成功，谢谢您的管理与维护。", Action(admin, older, "go_down"));
			int place = olderPlace(); // a year back: after the newer one, or off the first page
			Assert.True(place == -1 || place > newerPlace());
		}

		[Fact]
		public void MaskedReplyIsHiddenWhenQuoted()
		{
			using var author = forum.NewMember("mod_mask_a");
			PostTopic(author, "有回帖要屏蔽");
			int topic = TopicId(author, "有回帖要屏蔽");
			using var replier = forum.NewMember("mod_mask_b");
			ForumServer.Reply(replier, topic, "要被屏蔽的回帖");
			using var admin = forum.NewAdmin();
			int reply = ReplyId(admin, topic, "要被屏蔽的回帖");
			string quote = "topic_addreply.aspx?topicid=" + topic + "&replyid=" + reply;
			// lonemask and dislonemask need the replyid as well as the topicid.
			Assert.Contains("操作成功，谢谢您的管理与维护。", ForumServer.Get(admin, "action.aspx?topicid=" + topic + "&action=lonemask&replyid=" + reply));
			// While the reply is masked, quoting it shows the masked notice instead of its text;
			// unmasking brings the text back.
			Assert.Contains("被引用的内容已被屏蔽！", ForumServer.Get(author, quote));
			ForumServer.Get(admin, "action.aspx?topicid=" + topic + "&action=dislonemask&replyid=" + reply);
			Assert.Contains("要被屏蔽的回帖", ForumServer.Get(author, quote));
		}

		[Fact]
		public void ActionAnswersMembersWithoutRightsAndBadRequests()
		{
			using var member = forum.NewMember("mod_act_m");
			// Topic 1 serves as any existing topic: a plain member is refused for each of these
			// actions before the topic matters.
			Assert.Contains("对不起,您当前没有置顶主题的权限。", Action(member, 1, "istop"));
			Assert.Contains("对不起,您当前没有取消主题置顶的权限。", Action(member, 1, "notop"));
			Assert.Contains("对不起,您当前没有总置顶主题的权限。", Action(member, 1, "istopall"));
			Assert.Contains("对不起,您当前没有锁定主题的权限。", Action(member, 1, "islock"));
			Assert.Contains("对不起,您当前没有取消主题锁定的权限。", Action(member, 1, "nolock"));
			Assert.Contains("对不起,您当前没有设置主题精华的权限。", Action(member, 1, "isclassical"));
			// An id with no topic, or a request without an action, gets an error page instead of a
			// rights check.
			Assert.Contains("主题不存在，或者已经被删除。", Action(member, 99999, "istop"));
			Assert.Contains("未指定操作，本页不能直接访问，请返回。", ForumServer.Get(member, "action.aspx?topicid=1"));
		}
		#endregion

		#region topic_delete.aspx
		[Fact]
		public void DeletingAReplyLowersTheTopicsRepliesAndCountsAgainstTheAuthor()
		{
			using var author = forum.NewMember("mod_delr_a");
			PostTopic(author, "回帖将被删除");
			int topic = TopicId(author, "回帖将被删除");
			using var replier = forum.NewMember("mod_delr_b");
			ForumServer.Reply(replier, topic, "违规的回帖");
			// The replies cell starts with the reply count before the slash, so one reply reads
			// "1/".
			Assert.Contains("<td class=\"replies\">1/", Row(author, topic));
			using var admin = forum.NewAdmin();
			int reply = ReplyId(admin, topic, "违规的回帖");
			string page = "topic_delete.aspx?dept=0&topicid=" + topic + "&replyid=" + reply;
			Assert.Contains("确定要删除帖子吗?", ForumServer.Get(admin, page));
			// The reason field is filled in the way the user would type it before confirming.
			Assert.Contains("操作完毕，已经成功删除了这个帖子。", Submit(admin, page, new Dictionary<string, string> { { "reason", "广告" } }));
			string row = Row(author, topic);
			Assert.Contains("<td class=\"replies\">0/", row);
			// After the only reply is deleted, the row no longer names its author.
			Assert.DoesNotContain("mod_delr_b", row);
			// The deleted reply counts against its author on his own info page.
			Assert.Contains("被删 1)", ForumServer.Get(replier, "user_info.aspx"));
		}

		[Fact]
		public void DeletingATopicRemovesItAndCorrectsTheCounts()
		{
			using var author = forum.NewMember("mod_delt_a");
			PostTopic(author, "整个主题将被删除");
			using var admin = forum.NewAdmin();
			int topic = TopicId(admin, "整个主题将被删除");
			using var replier = forum.NewMember("mod_delt_b");
			ForumServer.Reply(replier, topic, "主题下的回帖");
			// The counts to compare are read only once the cached home page shows this topic and
			// its replier for board 2. Only then do the topic and its reply appear in "before".
			string before = IndexWhen(author, html => BoardRow(html, 2).Contains("topicid=" + topic + "\"") && BoardRow(html, 2).Contains("mod_delt_b"));

			string page = "topic_delete.aspx?topicid=" + topic;
			Assert.Contains("删除主题同时会删除所有跟帖，确定要删除这 1 个主题吗?", ForumServer.Get(admin, page));
			// Deleting a topic also deletes its replies, and the page reports both numbers.
			Assert.Contains("操作完毕，1个主题及相关1个回帖被删除。", Submit(admin, page));
			Assert.Equal("", Row(author, topic));
			// The deleted topic counts against its author, not against the administrator who
			// deleted it.
			Assert.Contains("被删 1)", ForumServer.Get(author, "user_info.aspx?name=mod_delt_a"));

			// The cached page is awaited again until board 2 no longer shows the deleted topic.
			string after = IndexWhen(author, html => !BoardRow(html, 2).Contains("topicid=" + topic + "\""));
			Assert.Equal(Count(before, 2, "topicnum") - 1, Count(after, 2, "topicnum"));
			Assert.Equal(Count(before, 2, "postnum") - 2, Count(after, 2, "postnum")); // the topic and its reply
			Assert.Equal(Stat(before, "forum-topics") - 1, Stat(after, "forum-topics"));
			// The site-wide post total after the deletion is at most the earlier total minus the
			// two deleted posts.
			Assert.True(Stat(after, "forum-posts") <= Stat(before, "forum-posts") - 2);
		}

		[Fact]
		public void DeleteAnswersMembersWithoutRightsAndBadRequests()
		{
			using var author = forum.NewMember("mod_delc_a");
			PostTopic(author, "不能被会员删除");
			int topic = TopicId(author, "不能被会员删除");
			using var replier = forum.NewMember("mod_delc_b");
			ForumServer.Reply(replier, topic, "会员删不掉的回帖");
			using var admin = forum.NewAdmin();
			int reply = ReplyId(admin, topic, "会员删不掉的回帖");

			// Each refusal comes back after the form is submitted. The topic is still listed
			// afterwards.
			Assert.Contains("对不起,您当前没有删除主题的权限。", Submit(author, "topic_delete.aspx?topicid=" + topic));
			Assert.Contains("对不起,您当前没有删除回帖的权限。", Submit(replier, "topic_delete.aspx?dept=0&topicid=" + topic + "&replyid=" + reply));
			Assert.NotEqual("", Row(author, topic));
			// Changing the hidden effectreplies field from the page's value gets the tamper
			// message, and nothing is deleted.
			Assert.Contains("请勿非法篡改HTML隐藏表单控件 !", Submit(admin, "topic_delete.aspx?topicid=" + topic, new Dictionary<string, string> { { "effectreplies", "0" } }));
			// A request with no parameters and one naming a reply id that does not exist get
			// different errors.
			Assert.Contains("没有传入参数", ForumServer.Get(admin, "topic_delete.aspx"));
			Assert.Contains("数据不存在。", ForumServer.Get(admin, "topic_delete.aspx?dept=0&topicid=" + topic + "&replyid=999999"));
		}
		#endregion

		#region topic_move.aspx
		// the counts are read on the home page as a member sees it: board 3 is hidden from members
		[Fact]
		public void MovingATopicAwayAndBackCorrectsTheBoardsCounts()
		{
			using var author = forum.NewMember("mod_move_a");
			Thread.Sleep(1100); // the newest topic by its last post time, in seconds, is the board's last topic
			PostTopic(author, "放错版面的主题");
			int topic = TopicId(author, "放错版面的主题");
			Func<string, bool> last = html => BoardRow(html, 2).Contains("topicid=" + topic + "\"");
			// This is the baseline, read once the cached home page shows the new topic for board
			// 2.
			string before = IndexWhen(author, last);

			using var admin = forum.NewAdmin();
			string page = "topic_move.aspx?topicid=" + topic;
			Assert.Contains("转移主题:    放错版面的主题", ForumServer.Get(admin, page));
			// new_boardid holds the target board chosen from the page's select; board 3 is only
			// seen by the administrator.
			Assert.Contains("操作完成，帖子已经转移成功", Submit(admin, page, new Dictionary<string, string> { { "new_boardid", "3" } }));
			Assert.Equal("", Row(author, topic));
			Assert.NotEqual("", Row(admin, topic, "boardid=3"));
			// After the move, board 2's row must stop showing the topic before its topic count is
			// compared.
			string away = IndexWhen(author, html => !last(html));
			Assert.Equal(Count(before, 2, "topicnum") - 1, Count(away, 2, "topicnum"));

			// Moving back uses the same page and form with board 2 as the target.
			Assert.Contains("操作完成，帖子已经转移成功", Submit(admin, page, new Dictionary<string, string> { { "new_boardid", "2" } }));
			Assert.Equal("", Row(admin, topic, "boardid=3"));
			Assert.NotEqual("", Row(author, topic));
			string back = IndexWhen(author, last);
			// After the round trip, board 2's topic count is back to what it was before.
			Assert.Equal(Count(before, 2, "topicnum"), Count(back, 2, "topicnum"));
		}

		[Fact]
		public void MoveAnswersMembersWithoutRightsAndBadChoices()
		{
			using var author = forum.NewMember("mod_movc_a");
			PostTopic(author, "原地不动的主题");
			int topic = TopicId(author, "原地不动的主题");
			string page = "topic_move.aspx?topicid=" + topic;
			Assert.Contains("对不起,您当前没有转移主题的权限。", ForumServer.Get(author, page));
			using var admin = forum.NewAdmin();
			// Choosing the board the topic is already in is refused, and an empty choice gets its
			// own message.
			Assert.Contains("转移失败，你选择了这个主题原来所在的版面。", Submit(admin, page, new Dictionary<string, string> { { "new_boardid", "2" } }));
			Assert.Contains("请选择要移至的具体版面，不要选择版面分区", Submit(admin, page, new Dictionary<string, string> { { "new_boardid", "" } }));
			// Altering the hidden replies field gets the tamper message, even with a valid target
			// board.
			Assert.Contains("请勿非法篡改HTML隐藏表单控件 !", Submit(admin, page, new Dictionary<string, string> { { "new_boardid", "3" }, { "replies", "5" } }));
			Assert.NotEqual("", Row(author, topic));
			// Unknown ids, malformed ids and a missing id each get their own error; the malformed
			// one is echoed back.
			Assert.Contains("没有找到任何主题，请返回。", ForumServer.Get(admin, "topic_move.aspx?topicid=999999"));
			Assert.Contains("错误的参数：1x", ForumServer.Get(admin, "topic_move.aspx?topicid=1x"));
			Assert.Contains("没有传入参数", ForumServer.Get(admin, "topic_move.aspx"));
		}
		#endregion

		#region topic_SetTopTime.aspx
		static Dictionary<string, string> Pin(string action, string endtime)
		{
			// These are the two fields the set-top-time form is submitted with: the kind of pin
			// and its end time.
			return new Dictionary<string, string> { { "action", action }, { "endtime", endtime } };
		}

		[Fact]
		public void PinningUntilATimeShowsTheTopicOnTopUntilThen()
		{
			using var author = forum.NewMember("mod_until_a");
			PostTopic(author, "限时置顶的主题");
			using var admin = forum.NewAdmin();
			int topic = TopicId(admin, "限时置顶的主题");
			// The end time is five seconds ahead, to the second, so the pin ends well within the
			// polling below.
			string soon = DateTime.Now.AddSeconds(5).ToString("yyyy-MM-dd HH:mm:ss");
			Assert.Contains("操作成功！有1个主题被置顶，谢谢维护。", Submit(admin, "topic_SetTopTime.aspx?topicid=" + topic, Pin("top", soon)));
			Assert.StartsWith("<tr class=\"topic top\"", Row(author, topic));
			// the forum's timer (Global.asax, every 30 seconds) takes the pin off once it ends
			string row = Row(author, topic);
			// The check runs up to 30 times 2 seconds apart, about 60 seconds, enough for at least
			// one pass of a 30-second timer after the end.
			for (int i = 0; i < 30 && row.StartsWith("<tr class=\"topic top\""); i++)
			{
				Thread.Sleep(2000);
				row = Row(author, topic);
			}
			Assert.StartsWith("<tr class=\"topic\"", row);

			using var second = forum.NewMember("mod_until_b");
			PostTopic(second, "限时总置顶的主题");
			int all = TopicId(admin, "限时总置顶的主题");
			// topall with an end time of "0" is accepted, and it pins the topic in board 3 too.
			Assert.Contains("操作成功！有1个主题被总置顶，谢谢维护。", Submit(admin, "topic_SetTopTime.aspx?topicid=" + all, Pin("topall", "0")));
			Assert.StartsWith("<tr class=\"topic top\"", Row(admin, all, "boardid=3"));
			// notopall takes the site-wide pin off, so the topic stops being listed in every
			// board.
			Action(admin, all, "notopall");
		}

		[Fact]
		public void PinTimeAnswersMembersWithoutRightsAndBadTimes()
		{
			using var author = forum.NewMember("mod_untilc_a");
			PostTopic(author, "置顶时间填错了");
			int topic = TopicId(author, "置顶时间填错了");
			string page = "topic_SetTopTime.aspx?topicid=" + topic;
			string week = DateTime.Now.AddDays(7).ToString("yyyy-MM-dd HH:mm");
			// The member is refused before the end time is looked at.
			Assert.Contains("对不起,您当前没有置顶主题的权限。", Submit(author, page, Pin("top", week)));
			using var admin = forum.NewAdmin();
			// A time in the past, a time that does not parse, and a missing action each get their
			// own message.
			Assert.Contains("置顶到期时间时间要晚于当前时间。", Submit(admin, page, Pin("top", DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd HH:mm"))));
			Assert.Contains("错误的参数：置顶到期时间。", Submit(admin, page, Pin("top", "下周")));
			Assert.Contains("没有指定操作。", Submit(admin, page, Pin("", week)));
			// Adding a tid field that the page did not send gets the tamper message.
			Assert.Contains("请勿非法篡改HTML隐藏表单控件 !", Submit(admin, page, new Dictionary<string, string> { { "action", "top" }, { "endtime", week }, { "tid", "1" } }));
			// None of the refused submissions pinned the topic.
			Assert.StartsWith("<tr class=\"topic\"", Row(author, topic));
			Assert.Contains("参数错误!", ForumServer.Get(admin, "topic_SetTopTime.aspx?topicid=abc"));
			// An unknown topic id is refused with the same message as a malformed one, even with a
			// valid form.
			Assert.Contains("参数错误!", Submit(admin, "topic_SetTopTime.aspx?topicid=999999", Pin("top", "0")));
		}
		#endregion
	}
}
