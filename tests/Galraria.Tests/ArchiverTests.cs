/*
 * Tests the archiver's XML pages and RSS feeds, reading them as XML as a guest and as members.
 * Topics are posted through ForumServer helpers and then looked up by id or title in board, topic
 * and feed documents. The tests check paging when many topics arrive at once, that hidden post
 * text is removed for guests, and that hidden boards and missing ids are refused.
 */
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 无图版 (archiver/xml): 版面列表、主题列表、主题与回复、会员资料的转向, 以及 RSS
	/// </summary>
	[Collection("forum")]
	public class ArchiverTests
	{
		readonly ForumServer forum;

		public ArchiverTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// the archiver's pages are XML documents
		static XDocument Xml(HttpClient client, string path)
		{
			return XDocument.Parse(ForumServer.Get(client, path));
		}

		// the feed is written in GB2312, as its declaration says
		static XDocument Rss(HttpClient client, string path)
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
			// Loading from raw bytes lets XDocument take the encoding from the XML declaration;
			// the provider registration makes GB2312 available to .NET.
			return XDocument.Load(new MemoryStream(client.GetByteArrayAsync(path).Result));
		}

		[Fact]
		public void TopicsPostedInTheSameSecondAreEachOnOneArchiverPage()
		{
			// Thirty members post one topic each back to back, so many topics share a timestamp.
			var members = Enumerable.Range(1, 30).Select(i => forum.NewMember("arc_fast" + i)).ToList();
			var posted = members.Select(m => ForumServer.NewTopicId(ForumServer.PostTopic(m, "快速主题", "快速发表的内容"))).ToList();
			members.ForEach(m => m.Dispose());
			using var guest = forum.NewClient();
			var listed = new[] { 1, 2 }.SelectMany(page => Xml(guest, "archiver/xml/board.aspx?boardid=2&page=" + page).Descendants("topic").Select(t => int.Parse(t.Element("id").Value))).ToList();
			// Ids are gathered from pages 1 and 2 of board 2, and each new topic must appear
			// exactly once, neither dropped nor repeated where the pages meet.
			Assert.All(posted, id => Assert.Single(listed, l => l == id));
			// the forum's pages show the times as before, to the minute
			Assert.Matches("id=\"topic" + posted[29] + "\">(?:.|\\n)*?<td class=\"last\">\\d+/\\d+/\\d{4} \\d+:\\d\\d [^<]*</td>", ForumServer.Get(guest, "board.aspx?boardid=2"));
			Assert.Matches("<span class=\"time\">\\d+/\\d+/\\d{4} \\d+:\\d\\d</span>", ForumServer.Get(guest, "topic.aspx?topicid=" + posted[29]));
		}

		[Fact]
		public void BoardsTopicsRepliesAndFeedShowWhatMembersPosted()
		{
			using var amy = forum.NewMember("arc_amy");
			using var ben = forum.NewMember("arc_ben");
			using var cat = forum.NewMember("arc_cat");
			// The [hide] part is what guests must not see and the replier must see after replying.
			int first = ForumServer.NewTopicId(ForumServer.PostTopic(amy, "无图版的第一个主题", "开头 [hide]只给回复者[/hide] 结尾"));
			int second = ForumServer.NewTopicId(ForumServer.PostTopic(cat, "无图版的第二个主题", "第二个主题的内容"));
			Assert.Contains("您已成功发表了回帖", ForumServer.Reply(ben, first, "本的回复"));
			using var guest = forum.NewClient();

			Assert.Contains("综合讨论区", Xml(guest, "archiver/xml/index.aspx").Descendants("name").Select(e => e.Value));
			var board = Xml(guest, "archiver/xml/board.aspx?boardid=2").Descendants("title").Select(e => e.Value).ToList();
			Assert.Contains("无图版的第一个主题", board);
			Assert.Contains("无图版的第二个主题", board);

			var posts = Xml(guest, "archiver/xml/topic.aspx?topicid=" + first).Descendants("post").ToList();
			Assert.Equal(2, posts.Count);
			// For a guest the hidden part is replaced by a fixed notice, while the text around it
			// stays.
			Assert.Equal("开头 -------  此处隐藏部分内容须回复后才可见  ------- 结尾", posts[0].Element("content").Value);
			Assert.Equal("arc_ben", posts[1].Element("author").Value);
			Assert.Equal("本的回复", posts[1].Element("content").Value);
			// who has replied sees the hidden part
			Assert.Contains("只给回复者", ForumServer.Get(ben, "archiver/xml/topic.aspx?topicid=" + first));

			foreach (string feed in new[] { "archiver/xml/rss.aspx", "archiver/xml/rss.aspx?boardid=2" })
			{
				var items = Rss(guest, feed).Descendants("item").ToList();
				foreach (int topic in new[] { first, second })
				{
					// Each topic must have exactly one item, found by its link's ending, in both
					// the all-boards feed and board 2's feed.
					var item = items.Single(i => i.Element("link").Value.EndsWith("/archiver/xml/topic_" + topic + ".aspx"));
					Assert.DoesNotContain("只给回复者", item.Element("description").Value);
					// An item's title must match the title in the topic document its link opens.
					Assert.Equal(item.Element("title").Value, XDocument.Parse(ForumServer.Get(guest, item.Element("link").Value)).Root.Element("title").Value);
				}
			}

			var profile = guest.GetAsync("archiver/xml/userprofile.aspx?name=arc_amy").Result;
			// HttpClient follows the redirect, so the request URI is the final address, the member
			// profile page.
			Assert.EndsWith("/user_info.aspx?name=arc_amy", profile.RequestMessage.RequestUri.ToString());
			Assert.Contains("arc_amy", profile.Content.ReadAsStringAsync().Result);
		}

		[Fact]
		public void HiddenBoardAndMissingTopicAreRefused()
		{
			using var admin = forum.NewAdmin();
			// The add-topic page's hidden fields are copied so the post carries whatever the form
			// needs, then title and body are set.
			var form = ForumServer.Hidden(ForumServer.Get(admin, "board_addtopic.aspx?boardid=3&pt=0"));
			form["title"] = "管理区的无图版主题";
			form["body"] = "只给管理人员";
			int topic = ForumServer.NewTopicId(ForumServer.Post(admin, "board_addtopic.aspx?boardid=3&pt=0", form));
			Assert.Equal("管理区的无图版主题", Xml(admin, "archiver/xml/topic.aspx?topicid=" + topic).Root.Element("title").Value);

			using var guest = forum.NewClient();
			Assert.Contains("你没有权限进入该版面的主题。", ForumServer.Get(guest, "archiver/xml/topic.aspx?topicid=" + topic));
			Assert.Contains("你没有权限进入该版面。", ForumServer.Get(guest, "archiver/xml/board.aspx?boardid=3"));
			Assert.DoesNotContain(Rss(guest, "archiver/xml/rss.aspx").Descendants("title"), t => t.Value == "管理区的无图版主题");
			Assert.Contains("主题不存在或已被删除", ForumServer.Get(guest, "archiver/xml/topic.aspx?topicid=999999"));
			Assert.Contains("版面不存在", ForumServer.Get(guest, "archiver/xml/board.aspx?boardid=999"));
		}
	}
}
