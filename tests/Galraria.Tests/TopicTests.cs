/*
 * Checks topic viewing through HTTP clients of the shared forum: how posts render, where the reply
 * redirect leads, hit counting, paging, refusal on a hidden board, poll voting, the links from PK
 * and reward topics, and image attachments. Each test creates fresh members with their own names,
 * posts through ForumServer helpers, then reads pages and pulls links out of them with regular
 * expressions. Jump gives the URL that a prompt page auto-jumps to, and Hits reads a topic's view
 * count from the listing of board 2.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 浏览主题 (topic.aspx): 帖子、分页、查看数、权限、投票、PK与悬赏的链接、附件; 拒绝下载时的替代图片 (attach.aspx)
	/// </summary>
	[Collection("forum")]
	public class TopicTests
	{
		readonly ForumServer forum;

		public TopicTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// where the prompt's auto-jump leads
		static string Jump(string prompt)
		{
			// Takes the hidden __Prompt_AutoJump__ value and HTML-decodes it, so &amp; becomes &
			// before the URL is requested. With no match it returns an empty string.
			return WebUtility.HtmlDecode(Regex.Match(prompt, "name=\"__Prompt_AutoJump__\" value=\"([^\"]*)\"").Groups[1].Value);
		}

		static string Hits(HttpClient client, int topic)
		{
			// The lazy match takes the topic's row up to its first </tr>. The replies cell reads
			// "replies/views", and the second number is returned as text.
			string row = Regex.Match(ForumServer.Get(client, "board.aspx?boardid=2"), "id=\"topic" + topic + "\">(?:.|\\n)*?</tr>").Value;
			return Regex.Match(row, "class=\"replies\">\\d+/(\\d+)<").Groups[1].Value;
		}

		[Fact]
		public void TopicShowsItsPostsAndTheReplierLandsOnTheLastPage()
		{
			using var author = forum.NewMember("tp_amy");
			string posted = ForumServer.PostTopic(author, "读帖的主题", "[b]粗体[/b] <i>斜体</i>");
			int topic = ForumServer.NewTopicId(posted);
			string page = ForumServer.Get(author, Jump(posted));
			Assert.Contains("<h2 class=\"title\">读帖的主题</h2>", page);
			// The BBCode [b] becomes a tag, while the raw <i> is escaped to text.
			Assert.Contains("<b>粗体</b> &lt;i&gt;斜体", page); // as the preview shows it
			Assert.Contains("<b>tp_amy</b>", page);

			using var replier = forum.NewMember("tp_ben");
			string replied = ForumServer.Reply(replier, topic, "第一条回复");
			// A reply redirects to page 65535. topic.aspx serves that the same as the last page,
			// as the paging test also shows.
			Assert.Equal("topic.aspx?topicid=" + topic + "&page=65535", Jump(replied));
			// Hits is read before the replier opens the topic and again after it, so exactly one
			// view must add exactly one.
			string hits = Hits(author, topic);
			page = ForumServer.Get(replier, Jump(replied));
			Assert.Equal(int.Parse(hits) + 1, int.Parse(Hits(author, topic)));
			int first = page.IndexOf("粗体"), reply = page.IndexOf("第一条回复");
			Assert.True(first > 0 && reply > first);
			// The reply's post id is taken from the post block whose author is tp_ben. Its quote
			// link is then decoded and opened by the topic's author.
			string replyId = Regex.Match(page, "id=\"post(\\d+)\"[^<]*<p class=\"author\"><b>tp_ben</b>").Groups[1].Value;
			string quote = WebUtility.HtmlDecode(Regex.Match(page, "href=\"(topic_addreply\\.aspx\\?topicid=" + topic + "&amp;replyid=" + replyId + ")\"").Groups[1].Value);
			Assert.Contains("第一条回复", ForumServer.Get(author, quote)); // the quote form holds the post
		}

		[Fact]
		public void PagerLeadsToTheSecondPage()
		{
			using var author = forum.NewMember("tp_cy");
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "很多回复的主题", "主题内容"));
			// At 10 posts a page, the topic's first post and replies 1 to 9 fill page one, which
			// pushes reply 10 onto page two.
			for (int i = 1; i <= 10; i++) // a page holds 10 posts (the board's setting)
			{
				using var replier = forum.NewMember("tp_r" + i);
				Assert.Contains("您已成功发表了回帖", ForumServer.Reply(replier, topic, "回复第" + i + "号"));
			}
			string one = ForumServer.Get(author, "topic.aspx?topicid=" + topic);
			Assert.Contains("主题内容", one);
			Assert.Contains("回复第9号", one);
			Assert.DoesNotContain("回复第10号", one);
			string link = WebUtility.HtmlDecode(Regex.Match(one, "<a href=\"([^\"]*page=2)\">2</a>").Groups[1].Value);
			string two = ForumServer.Get(author, link);
			Assert.Contains("回复第10号", two);
			Assert.DoesNotContain("回复第9号", two);
			// Page 65535 renders the same as page two, because page two is the last page.
			Assert.Equal(two, ForumServer.Get(author, "topic.aspx?topicid=" + topic + "&page=65535"));
		}

		[Fact]
		public void HiddenBoardsAndBadIdsAreRefused()
		{
			using var admin = forum.NewAdmin();
			var form = ForumServer.Hidden(ForumServer.Get(admin, "board_addtopic.aspx?boardid=3"));
			form["title"] = "管理区的主题";
			form["body"] = "只给管理人员看";
			// Board 3 is hidden; only the admin's client can post there and read the topic back.
			int topic = ForumServer.NewTopicId(ForumServer.Post(admin, "board_addtopic.aspx?boardid=3", form));
			Assert.Contains("只给管理人员看", ForumServer.Get(admin, "topic.aspx?topicid=" + topic));
			using var guest = forum.NewClient();
			string refused = ForumServer.Get(guest, "topic.aspx?topicid=" + topic);
			Assert.Contains("您没有权限进入隐含版面", refused);
			Assert.DoesNotContain("只给管理人员看", refused);
			// A non-numeric id gives a parameter error, while an unknown id or a missing id both
			// read as a deleted topic.
			Assert.Contains("参数错误", ForumServer.Get(guest, "topic.aspx?topicid=x"));
			Assert.Contains("主题不存在或已被删除", ForumServer.Get(guest, "topic.aspx?topicid=987654"));
			Assert.Contains("主题不存在或已被删除", ForumServer.Get(guest, "topic.aspx"));
		}

		[Fact]
		public void PollTopicTakesTheVoteOnItsBallot()
		{
			using var author = forum.NewMember("tp_dan");
			// The name/value pairs after the body supply the poll's fields.
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "[投票]水果", "投票吧", "1",
				"vote", "最喜欢的水果@@苹果$$香蕉$$@@1$$1$$", "votetimeout", "7", "votetype", "0", "lockvote", "1"));
			using var voter = forum.NewMember("tp_eve");
			string page = ForumServer.Get(voter, "topic.aspx?topicid=" + topic);
			// Options are numbered from zero, so the second option of question 0 carries the value
			// 0_1.
			Assert.Contains("<input type=\"radio\" name=\"radio_0\" value=\"0_1\" />香蕉", page);
			string action = WebUtility.HtmlDecode(Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
			Assert.Equal("action.aspx?topicid=" + topic + "&action=savevote", action);
			// The ballot starts from the page's hidden fields and adds the chosen radio value. It
			// is then posted to the form's own action.
			var ballot = ForumServer.Hidden(page);
			ballot["radio_0"] = "0_1";
			Assert.Contains("您已投票成功", ForumServer.Post(voter, action, ballot));

			page = ForumServer.Get(voter, "topic.aspx?topicid=" + topic);
			Assert.Contains("您已经投过票了", page);
			// The result link is taken from the page after voting; the tally shows one ticket for
			// the chosen option and none for the other.
			string result = ForumServer.Get(voter, WebUtility.HtmlDecode(Regex.Match(page, "href=\"(vote_content\\.aspx[^\"]*)\">查看投票结果").Groups[1].Value));
			Assert.Contains("<td>香蕉</td><td class=\"tickets\">1</td>", result);
			Assert.Contains("<td>苹果</td><td class=\"tickets\">0</td>", result);
		}

		[Fact]
		public void PkAndRewardTopicsLinkToTheirPages()
		{
			using var author = forum.NewMember("tp_fay");
			int pk = ForumServer.NewTopicId(ForumServer.PostTopic(author, "猫还是狗", "来PK", "6", "zhltitle", "猫", "fantitle", "狗", "zhetitle", "都好",
				"endtime", "0", "isUserPk", "1", "minmoney", "1", "maxmoney", "8"));
			string link = WebUtility.HtmlDecode(Regex.Match(ForumServer.Get(author, "topic.aspx?topicid=" + pk), "href=\"(dealpkpost\\.aspx[^\"]*)\"").Groups[1].Value);
			// The PK topic links to dealpkpost.aspx, whose form posts back with a=2 for the same
			// topic.
			Assert.Contains("action=\"dealpkpost.aspx?a=2&amp;topicid=" + pk + "\"", ForumServer.Get(author, link));

			using var asker = forum.NewMember("tp_gil"); // a second topic at once would be posted too fast
			// reword_money sets a reward of 5; the vpi.aspx page shows that total and marks the
			// topic's author in the money column.
			int reward = ForumServer.NewTopicId(ForumServer.PostTopic(asker, "求助：哪里好玩", "请推荐", "4", "reword_money", "5"));
			link = WebUtility.HtmlDecode(Regex.Match(ForumServer.Get(asker, "topic.aspx?topicid=" + reward), "href=\"(vpi\\.aspx[^\"]*)\"").Groups[1].Value);
			string list = ForumServer.Get(asker, link);
			Assert.Contains("悬赏 <b class=\"total\">5</b> 金钱", list);
			Assert.Contains("<td class=\"money\">楼主</td>", list);
		}

		// a one-pixel GIF of its own, not the placeholder
		static readonly byte[] Pixel = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs=");

		[Fact]
		public void AttachedImageShowsAndGuestsGetThePlaceholder()
		{
			using var author = forum.NewMember("tp_hal");
			// The Referrer header is set once on this client, so every upload request that follows
			// carries the topic form's address.
			author.DefaultRequestHeaders.Referrer = new Uri(forum.BaseUrl + "board_addtopic.aspx?boardid=2");
			var form = ForumServer.Hidden(ForumServer.Get(author, "attach_upload.aspx?boardid=2"));
			string done = ForumServer.PostFile(author, "attach_upload.aspx?boardid=2", form, "upfile", "dot.gif", Pixel, "image/gif");
			// The upload reply contains an [uploadimage] code. Its numeric id is reused in the
			// body and in attachids, and attachids ends with a comma.
			var code = Regex.Match(done, "\\[uploadimage\\](\\d+),[^\\[]*\\[/uploadimage\\]");
			string id = code.Groups[1].Value;
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "带图片的主题", "看图" + code.Value, "0", "attachids", id + ","));
			Assert.Contains("<img src=\"attach.aspx?attachid=" + id + "\"", ForumServer.Get(author, "topic.aspx?topicid=" + topic));
			// The author gets back exactly the uploaded bytes.
			Assert.Equal(Pixel, author.GetByteArrayAsync("attach.aspx?attachid=" + id).Result);

			byte[] worn = System.IO.File.ReadAllBytes(System.IO.Path.Combine(forum.WebRoot, "images", "worn.gif"));
			using var guest = forum.NewClient();
			var refused = guest.GetAsync("attach.aspx?attachid=" + id).Result;
			Assert.Equal("image/gif", refused.Content.Headers.ContentType.MediaType);
			// A guest gets images/worn.gif, served as image/gif, instead of the attachment. An
			// unknown attachment id yields the same bytes.
			Assert.Equal(worn, refused.Content.ReadAsByteArrayAsync().Result);
			Assert.Equal(worn, guest.GetByteArrayAsync("attach.aspx?attachid=987654").Result);
		}
	}
}
