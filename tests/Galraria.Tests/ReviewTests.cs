/*
 * Exercises appraisal (topic_signed), the review queue (accesstopic), topic recommendation and
 * gathered news over HTTP, and checks the page text. For tests that need held posts, Scheme
 * overwrites a review settings file and, when disposed, puts back the earlier bytes or deletes the
 * file. Those tests hold it in a using, so the settings stay in force until the test ends. A post
 * containing Banned stays off the board until an admin approves or deletes it through Deal, which
 * names the post table: Dv_topic for topics and Dv_bbs1 for replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 鉴定、审核、推荐与采集新闻: topic_signed, accesstopic, Recommendtopic, gather_view
	/// </summary>
	[Collection("forum")]
	public class ReviewTests
	{
		const string Banned = "审核禁词"; // the word the tests' review scheme holds posts for
		readonly ForumServer forum;

		public ReviewTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static int PostTopic(HttpClient client, string title, string body)
		{
			string html = ForumServer.PostTopic(client, title, body);
			Assert.Contains("您已成功发表新的主题", html);
			return ForumServer.NewTopicId(html);
		}

		static string BoardRow(HttpClient client, int topic)
		{
			// Takes the topic's row in board 2 from its id attribute to the first </tr>. The
			// (?:.|\n) part lets the match cross line breaks, and the result is "" when the topic
			// is not listed.
			return Regex.Match(ForumServer.Get(client, "board.aspx?boardid=2"), "id=\"topic" + topic + "\">(?:.|\\n)*?</tr>").Value;
		}

		// board 2's review scheme (audit_settings_id 3 in the seed) switched on for posts holding the word, in admin_board_check's format
		sealed class Scheme : IDisposable
		{
			readonly string file;
			/// <summary>
			/// The file's earlier bytes, or null when the file did not exist.
			/// </summary>
			readonly byte[] original;

			public Scheme(string webRoot)
			{
				file = Path.Combine(webRoot, "files", "localfiles", "checksetting_3.xml");
				original = File.Exists(file) ? File.ReadAllBytes(file) : null;
				// Writes the settings in gb2312 with new topics and new replies in scope and
				// Banned as the only sensitive word.
				File.WriteAllText(file, "<?xml version=\"1.0\" encoding=\"gb2312\" ?>\r\n<settings>\r\n<visenable>1</visenable>\r\n<settings_name>测试审核</settings_name>\r\n"
					+ "<scope>\r\n<newtopic>1</newtopic>\r\n<newtopic>1</newtopic>\r\n<newreply>1</newreply>\r\n<reedit>0</reedit>\r\n</scope>\r\n"
					+ "<sensitive_character_list><![CDATA[" + Banned + "]]></sensitive_character_list>\r\n<exempt_user_list><![CDATA[]]></exempt_user_list>\r\n"
					+ "<checkaney>0</checkaney>\r\n<delete_morethan>0</delete_morethan>\r\n<register_lessthan>0</register_lessthan>\r\n</settings>\r\n", Encoding.GetEncoding("gb2312"));
			}

			public void Dispose()
			{
				// Restores the earlier state so that later posts in the shared server are not
				// held.
				if (original == null)
					File.Delete(file);
				else
					File.WriteAllBytes(file, original);
			}
		}

		// the review list's form: the table and board it shows, plus the chosen items and deal
		static string Deal(HttpClient admin, string postTable, string optionIds, string dealType)
		{
			// Sends the queue's action form directly. OptionID holds the chosen ids, and DealType
			// Success approves while DeleteAll removes, as the tests show.
			return ForumServer.Post(admin, "accesstopic.aspx", new Dictionary<string, string> { { "PostBBS", postTable }, { "boardid", "0" },
				{ "OptionID", optionIds }, { "DealType", dealType }, { "Submit", "执行" } });
		}

		static string ReviewList(HttpClient admin, string postTable)
		{
			// Empty filters list every held item in the named table.
			return ForumServer.Post(admin, "accesstopic.aspx", new Dictionary<string, string> { { "PostBBS", postTable }, { "boardid", "" },
				{ "keyword", "" }, { "sposttime", "" }, { "eposttime", "" } });
		}

		static string Appraise(HttpClient client, string topic, string type)
		{
			// Fetches the page for its hidden fields, then posts the chosen appraisal type.
			var form = ForumServer.Hidden(ForumServer.Get(client, "topic_signed.aspx?topicid=" + topic + "&boardid=2"));
			form["signedtypeid"] = type;
			form["submit"] = "鉴定";
			return ForumServer.Post(client, "topic_signed.aspx?topicid=" + topic + "&boardid=2", form);
		}

		[Fact]
		public void AppraisingATopicWithOneOfTheTypes()
		{
			using var author = forum.NewMember("rev_ava");
			int topic = PostTopic(author, "待鉴定的主题", "请鉴定");
			using var judge = forum.NewMember("rev_ben");
			string page = ForumServer.Get(judge, "topic_signed.aspx?topicid=" + topic + "&boardid=2");
			Assert.Contains("<option value=\"1\">精华</option>", page);
			Assert.Contains("<option value=\"2\">原创</option>", page);
			string done = Appraise(judge, topic.ToString(), "2");
			Assert.Contains("恭喜，鉴定完成。", done);
			Assert.DoesNotContain("需要管理员身份", done);
			Assert.Contains("topic.aspx?topicid=" + topic, done);
		}

		[Fact]
		public void AnAppraisalIsChangedOnlyByTheAdministrator()
		{
			using var author = forum.NewMember("rev_cal");
			int topic = PostTopic(author, "已鉴定的主题", "鉴定过了");
			// The author appraises first, so the later appraisals are changes to an existing one.
			Appraise(author, topic.ToString(), "1");
			using var other = forum.NewMember("rev_dot");
			Assert.Contains("需要管理员身份才能重新更改以下鉴定类型。Topicid => " + topic, Appraise(other, topic.ToString(), "4"));
			using var admin = forum.NewAdmin();
			string changed = Appraise(admin, topic.ToString(), "4");
			Assert.Contains("恭喜，鉴定完成。", changed);
			Assert.DoesNotContain("需要管理员身份", changed);
			// A topic id that is not a number is refused.
			Assert.Contains("错误的参数：主题ID不正确。", Appraise(other, "1x", "1"));
			Assert.Contains("你还没有登录", ForumServer.Get(forum.NewClient(), "topic_signed.aspx?topicid=" + topic + "&boardid=2"));
		}

		[Fact]
		public void ApprovingAHeldTopicShowsItInTheBoard()
		{
			using var scheme = new Scheme(forum.WebRoot);
			using var member = forum.NewMember("rev_eli");
			int topic = PostTopic(member, "被扣留的主题", "内容里有" + Banned);
			// A held topic has no row on the board.
			Assert.Equal("", BoardRow(member, topic));
			using var admin = forum.NewAdmin();
			string list = ForumServer.Get(admin, "accesstopic.aspx");
			Assert.Contains("id=\"audit" + topic + "\"", list);
			// The detail page marks the banned word in red.
			string detail = ForumServer.Get(admin, "accesstopic.aspx?Act=list&mboardid=2&PostBBS=Dv_topic&DealID=" + topic + "&topicid=" + topic);
			Assert.Contains("内容里有<font color=\"red\">" + Banned + "</font>", detail);
			Assert.Contains("操作完毕。", Deal(admin, "Dv_topic", topic.ToString(), "Success"));
			Assert.Contains(">被扣留的主题</a>", BoardRow(member, topic));
			Assert.DoesNotContain("id=\"audit" + topic + "\"", ForumServer.Get(admin, "accesstopic.aspx"));
		}

		[Fact]
		public void RemovingHeldPostsTakesThemOut()
		{
			using var scheme = new Scheme(forum.WebRoot);
			using var author = forum.NewMember("rev_fay");
			int topic = PostTopic(author, "有待审回复的主题", "干净的内容");
			using var replier = forum.NewMember("rev_gus");
			ForumServer.Reply(replier, topic, "回复里有" + Banned);
			// The replies column counts the held reply until it is deleted, when it drops to 0.
			Assert.Contains("<td class=\"replies\">1/", BoardRow(author, topic));
			using var admin = forum.NewAdmin();
			string replies = ReviewList(admin, "Dv_bbs1");
			// Reads the held reply's id from its DealID link. NotEqual fails the test if the link
			// is missing.
			string reply = Regex.Match(replies, "DealID=(\\d+)&amp;topicid=" + topic + "\"").Groups[1].Value;
			Assert.NotEqual("", reply);
			Assert.Contains("操作完毕。", Deal(admin, "Dv_bbs1", reply, "DeleteAll"));
			Assert.DoesNotContain("id=\"audit" + reply + "\"", ReviewList(admin, "Dv_bbs1"));
			Assert.Contains("<td class=\"replies\">0/", BoardRow(author, topic));

			using var poster = forum.NewMember("rev_gwen");
			int held = PostTopic(poster, "要删除的待审主题", Banned + "在内容里");
			Assert.Contains("id=\"audit" + held + "\"", ForumServer.Get(admin, "accesstopic.aspx"));
			Assert.Contains("操作完毕。", Deal(admin, "Dv_topic", held.ToString(), "DeleteAll"));
			Assert.DoesNotContain("id=\"audit" + held + "\"", ForumServer.Get(admin, "accesstopic.aspx"));
		}

		[Fact]
		public void TheReviewListChecksRightsChoicesAndDates()
		{
			using var member = forum.NewMember("rev_hal");
			Assert.Contains("你没有操作权限。", ForumServer.Get(member, "accesstopic.aspx"));
			using var admin = forum.NewAdmin();
			// OptionID is checked for being empty, for being a malformed list, and for matching no
			// held item.
			Assert.Contains("请选择操作的项。", Deal(admin, "Dv_topic", "", "Success"));
			Assert.Contains("参数 OptionID 不合法。", Deal(admin, "Dv_topic", "1;2", "Success"));
			Assert.Contains("没有找到数据。", Deal(admin, "Dv_topic", "99999", "Success"));
			var search = new Dictionary<string, string> { { "PostBBS", "Dv_topic" }, { "boardid", "" }, { "keyword", "" },
				{ "sposttime", "2030-02-01" }, { "eposttime", "2030-01-01" } };
			// The search refuses a start date later than the end date, and also an empty end date.
			Assert.Contains("开始时间不能大于结束时间", ForumServer.Post(admin, "accesstopic.aspx", search));
			search["eposttime"] = "";
			Assert.Contains("发表时间(结束)格式错误，或没有填写", ForumServer.Post(admin, "accesstopic.aspx", search));
		}

		[Fact]
		public void RecommendingATopicWaitsForTheAdministratorsAudit()
		{
			using var author = forum.NewMember("rev_ivy");
			int topic = PostTopic(author, "值得推荐的主题", "好内容");
			var recommend = new Dictionary<string, string> { { "event", "recommend" }, { "chkbox", topic.ToString() } };
			// a member without moderation rights only gets the board back
			Assert.DoesNotContain("被推荐", ForumServer.Post(author, "board.aspx?boardid=2", recommend));
			using var admin = forum.NewAdmin();
			// An admin's recommendation waits for audit, and recommending the same topic again is
			// refused.
			Assert.Contains("操作成功！有1个主题被推荐，等待管理员审核，谢谢维护。", ForumServer.Post(admin, "board.aspx?boardid=2", recommend));
			Assert.Contains("所选主题已经推荐过了，不必重复推荐。", ForumServer.Post(admin, "board.aspx?boardid=2", recommend));
			// the list shows audited recommendations only
			string list = ForumServer.Get(author, "Recommendtopic.aspx?boardid=2");
			Assert.Contains("<h3>推荐主题</h3>", list);
			Assert.DoesNotContain("topicid=" + topic + "\"", list);
		}

		[Fact]
		public void GatheredNewsShowsItsTitleSourceAndBody()
		{
			using var client = forum.NewClient();
			// NewsID=1 is an item the database already holds. An unknown id and a missing id both
			// give the not-found message.
			string news = ForumServer.Get(client, "gather_view.aspx?NewsID=1");
			Assert.Contains("<h3 class=\"newstitle\">论坛开通了新闻采集</h3>", news);
			Assert.Contains("来源：Galraria BBS 作者：admin", news);
			Assert.Contains("<p>采集来的新闻在这里阅读。</p>", news);
			Assert.Contains("没有找到这条新闻。", ForumServer.Get(client, "gather_view.aspx?NewsID=99999"));
			Assert.Contains("没有找到这条新闻。", ForumServer.Get(client, "gather_view.aspx"));
		}
	}
}
