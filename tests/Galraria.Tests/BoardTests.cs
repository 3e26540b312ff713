/*
 * Exercises the forum's board pages over HTTP. Each fact gets a guest or newly registered member
 * client from the shared ForumServer fixture, drives pages such as board.aspx, quote.aspx,
 * search.aspx and additem.aspx, and checks the returned HTML for the server's Chinese status
 * messages or markup. Members have distinct names per test, so their topics and search hits can be
 * told apart. The home-page count test compares before and after values rather than fixed totals.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 版面与主题: 主题列表、发表主题与回复、调用、预览、搜索、我的主题、收藏
	/// </summary>
	[Collection("forum")]
	public class BoardTests
	{
		readonly ForumServer forum;

		/// <summary>
		/// xUnit builds a new instance for each test and passes in the one ForumServer shared by
		/// the "forum" collection.
		/// </summary>
		public BoardTests(ForumServer forum)
		{
			this.forum = forum;
		}

		/// <summary>
		/// Finds a topic id in a board listing by the link whose text is exactly the title. The
		/// title is escaped so its characters match literally, and the trailing '&lt;' keeps a
		/// longer title with the same start from matching: `topicid=42"&gt;待回复的主题&lt;` gives 42.
		/// With no match the group is empty and int.Parse throws FormatException, failing the test.
		/// </summary>
		static int TopicId(string html, string title)
		{
			return int.Parse(Regex.Match(html, "topicid=(\\d+)\">" + Regex.Escape(title) + "<").Groups[1].Value);
		}

		[Fact]
		public void NewTopicShowsInTheBoardAndRaisesTheCounts()
		{
			using var client = forum.NewMember("post_ann");
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(client, "安的主题", "主题的内容"));
			Assert.Contains(">安的主题</a>", ForumServer.Get(client, "board.aspx?boardid=2"));
			// the home page caches its board list for a while: read it once it shows each new topic as the board's last post
			string before = ModerationTests.IndexWhen(client, html => ModerationTests.BoardRow(html, 2).Contains(">安的主题</a>"));
			// A second member posts the later topic because one member posting twice in a row is
			// refused as too fast, as the next test shows.
			using var other = forum.NewMember("post_ann2");
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(other, "安之后的主题", "主题的内容"));
			string after = ModerationTests.IndexWhen(client, html => ModerationTests.BoardRow(html, 2).Contains(">安之后的主题</a>"));
			// Both pages already show their own newest topic as the board's last post, so the
			// counts differ by exactly one, e.g. 5 before and 6 after, whatever earlier tests
			// posted.
			Assert.Equal(ModerationTests.Count(before, 2, "topicnum") + 1, ModerationTests.Count(after, 2, "topicnum"));
			Assert.Equal(ModerationTests.Stat(before, "forum-topics") + 1, ModerationTests.Stat(after, "forum-topics"));
		}

		[Fact]
		public void PostingChecksTitleBodyRightsAndPace()
		{
			using var client = forum.NewMember("post_bob");
			Assert.Contains("请填写帖子标题", ForumServer.PostTopic(client, "", "有内容"));
			Assert.Contains("帖子内容应在", ForumServer.PostTopic(client, "有标题", "x"));
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(client, "鲍勃的主题", "第一次发帖"));
			// The two refused attempts did not count as posts, since the third call still
			// succeeded; this one comes straight after that success and trips the pace check.
			Assert.Contains("您发帖太快了", ForumServer.PostTopic(client, "又一个", "紧接着再发"));
			using var guest = forum.NewClient();
			// A guest is refused as soon as it opens the new-topic form, without posting anything.
			Assert.Contains("没有发表新主题的权限", ForumServer.Get(guest, "board_addtopic.aspx?boardid=2"));
		}

		[Fact]
		public void ReplyUpdatesTheTopicsCountAndLastPost()
		{
			using var author = forum.NewMember("reply_cy");
			ForumServer.PostTopic(author, "待回复的主题", "请回复");
			int topic = TopicId(ForumServer.Get(author, "board.aspx?boardid=2"), "待回复的主题");
			using var replier = forum.NewMember("reply_di");
			Assert.Contains("您已成功发表了回帖", ForumServer.Reply(replier, topic, "我来回复"));
			// Cuts the topic's table row out of the listing with a lazy match from id="topicN" to
			// the first </tr>. It uses (?:.|\n) because '.' does not cross newlines without
			// Singleline.
			string row = Regex.Match(ForumServer.Get(replier, "board.aspx?boardid=2"), "id=\"topic" + topic + "\">(?:.|\\n)*?</tr>").Value;
			// The replies cell starts with the reply count, 1 after the single reply, then a
			// slash.
			Assert.Contains("<td class=\"replies\">1/", row);
			Assert.Contains("reply_di", row);
			// A topic id with no topic behind it gets the not-found message instead of a reply.
			Assert.Contains("帖子不存在", ForumServer.Reply(replier, 99999, "没有这个主题"));
		}

		[Fact]
		public void QuoteWritesTheNewestTopicsAsScript()
		{
			using var client = forum.NewMember("quote_ed");
			ForumServer.PostTopic(client, "被调用的主题", "内容");
			string js = ForumServer.Get(client, "quote.aspx?list=topic&sort=new&loops=3");
			// The quote page answers with script that writes list items; TrimStart allows
			// whitespace before the first document.write.
			Assert.StartsWith("document.write('<li><a href=\"", js.TrimStart());
			Assert.Contains(">被调用的主题</a>", js);
			Assert.Contains("quote_ed</a>", ForumServer.Get(client, "quote.aspx?list=user&sort=new&loops=50"));
		}

		[Fact]
		public void PreviewShowsTheUbbCodeAsHtml()
		{
			using var client = forum.NewClient();
			// A guest can preview without saving anything: the body mixes UBB tags with a raw
			// script tag.
			string html = ForumServer.Post(client, "post_preview.aspx", new Dictionary<string, string> {
				{ "title", "预览" }, { "body", "[b]粗[/b] [url=http://example.com]链接[/url] <script>alert(1)</script>" } });
			Assert.Contains("<b>粗</b>", html);
			Assert.Contains("<a href=\"http://example.com\" target=\"_blank\">链接</a>", html);
			// Only the absence of the literal opening script tag is checked, not how it was
			// rendered instead.
			Assert.DoesNotContain("<script>alert", html);
		}

		[Fact]
		public void SearchFindsTopicsByTitleContentAndAuthor()
		{
			using var client = forum.NewMember("find_fei");
			ForumServer.PostTopic(client, "独特标题甲乙", "独特内容丙丁");
			// One form is reused for all four searches; only keyword and keywordin change, while
			// boardid 0 and posttype 1 stay fixed.
			var form = new Dictionary<string, string> { { "isPostBack", "1" }, { "boardid", "0" }, { "posttype", "1" } };
			form["keyword"] = "独特标题"; form["keywordin"] = "title";
			Assert.Contains(">独特标题甲乙</a>", ForumServer.Post(client, "search.aspx", form));
			form["keyword"] = "独特内容"; form["keywordin"] = "content";
			Assert.Contains(">独特标题甲乙</a>", ForumServer.Post(client, "search.aspx", form));
			// An author search uses the member name registered above.
			form["keyword"] = "find_fei"; form["keywordin"] = "author";
			Assert.Contains(">独特标题甲乙</a>", ForumServer.Post(client, "search.aspx", form));
			form["keyword"] = "没有这样的标题"; form["keywordin"] = "title";
			Assert.Contains("您查找的数据暂不存在", ForumServer.Post(client, "search.aspx", form));
		}

		[Fact]
		public void MyTopicsListsOnlyTheMembersOwn()
		{
			using var client = forum.NewMember("mine_gil");
			ForumServer.PostTopic(client, "吉尔的主题", "内容");
			string mine = ForumServer.Get(client, "topic_mine.aspx?isPostBack=1&keywordin=author&posttype=1&keyword=mine_gil");
			Assert.Contains(">吉尔的主题</a>", mine);
			// The welcome banner text must not appear on the results page.
			Assert.DoesNotContain("欢迎使用 Galraria BBS", mine);
			Assert.Contains("您查找的数据暂不存在", ForumServer.Get(client, "topic_mine.aspx?isPostBack=1&keywordin=author&posttype=1&keyword=nobody_posts"));
		}

		[Fact]
		public void FavouritesAddOnceUpToTheLimit()
		{
			using var client = forum.NewMember("fav_hu");
			// Adding topic 1 succeeds the first time; the same id again is refused as already
			// collected.
			Assert.Contains("已经成功添加到您的收藏夹", ForumServer.Get(client, "additem.aspx?item=topic&itemid=1"));
			Assert.Contains("您已经收藏该主题了", ForumServer.Get(client, "additem.aspx?item=topic&itemid=1"));
			for (int i = 2; i <= 20; i++) // the members' group allows 20 (pop_strategy FavouriteCount)
				ForumServer.Get(client, "additem.aspx?item=topic&itemid=" + i);
			// After ids 1 to 20 the member holds 20 items, so id 21 hits the limit. The loop's own
			// responses are not checked; only this refusal is.
			Assert.Contains("您的收藏项目数量已经达到限制数量", ForumServer.Get(client, "additem.aspx?item=topic&itemid=21"));
			// A fresh guest client is told to log in first.
			Assert.Contains("请先登录", ForumServer.Get(forum.NewClient(), "additem.aspx?item=topic&itemid=1"));
		}
	}
}
