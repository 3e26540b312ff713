/*
 * Exercises a member's own pages on the shared forum from the "forum" collection. Each test
 * registers fresh members through ForumServer.NewMember, whose cookies keep them signed in, drives
 * pages with the static Get and Post helpers, and checks either markup in the returned HTML or the
 * prompt text that Message pulls out. All tests share one server and one database, so every test
 * uses its own member names. The best-answer test first finds the reply's id with LastPost. It
 * then walks the openwopt.aspx cases in an order where each step depends on the reward state the
 * previous one left.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;
using static Galraria.Tests.ForumServer;

namespace Galraria.Tests
{
	/// <summary>
	/// 会员自己的页面: 个人管理中心 (my)、好友 (user_friend)、积分与权限策略、风格与表情、悬赏主题的最佳答案 (openwopt)
	/// </summary>
	[Collection("forum")]
	public class MemberPageTests
	{
		/// <summary>
		/// Shared server injected by xUnit. Every test in the collection sees the same database, so
		/// names registered here must differ from those in other tests.
		/// </summary>
		readonly ForumServer forum;

		public MemberPageTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// the message of the prompt a page answers with (shown, or carried in the prompt form's fields)
		static string Message(string html)
		{
			// Group 1 is the text of a shown element with class "message", and group 2 is the
			// value of a hidden __Prompt_Message__ field. The Success of group 1 tells which form
			// the page used. If neither alternative matches, group 2 is unmatched and the result
			// is an empty string.
			var m = Regex.Match(html, "class=\"message\">([^<]*)|name=\"__Prompt_Message__\" value=\"([^\"]*)\"");
			return m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
		}

		[Fact]
		public void PanelShowsTheMembersFiguresAndNeedsASignIn()
		{
			using var member = forum.NewMember("my_ann");
			string panel = ForumServer.Get(member, "my.aspx");
			Assert.Contains("个人管理中心：my_ann", panel);
			// On a brand-new member's panel, each figure must read 0 with exactly this th/td
			// markup.
			foreach (string figure in new[] { "在售商品", "未到期商品", "成交金额", "成交件数", "交易中件数" })
				Assert.Contains("<th>" + figure + "</th><td class=\"figure\">0</td>", panel);
			// The a and stat query values pick another panel view; its header is expected to show
			// trastat as it stands.
			Assert.Contains("<th>trastat</th>", ForumServer.Get(member, "my.aspx?a=1&stat=6"));
			// A fresh client carries no cookies, so the same page answers with the not-signed-in
			// prompt instead of the panel.
			Assert.Contains("你还没有登录", Message(ForumServer.Get(forum.NewClient(), "my.aspx")));
		}

		[Fact]
		public void FriendIsAddedListedAndRemovedWithItsChecks()
		{
			using var member = forum.NewMember("fr_bob");
			using var friend = forum.NewMember("fr_cat");
			Assert.Contains("成功添加 [ fr_cat] 为您的好友", ForumServer.Get(member, "additem.aspx?item=friend&name=fr_cat"));
			Assert.Contains("已经是您的好友，不能重复添加", ForumServer.Get(member, "additem.aspx?item=friend&name=fr_cat"));
			Assert.Contains("不能添加自己为自己的好友", ForumServer.Get(member, "additem.aspx?item=friend&name=fr_bob"));
			Assert.Contains("[fr_nobody] 用户不存在或者被删除", ForumServer.Get(member, "additem.aspx?item=friend&name=fr_nobody"));

			string list = ForumServer.Get(member, "user_friend.aspx");
			string id = Regex.Match(list, "name=\"chkbox\" value=\"(\\d+)\"").Groups[1].Value;
			Assert.Contains(">fr_cat</a>", list);
			Assert.Contains("地址栏参数错误", ForumServer.Post(member, "user_friend.aspx", Form("chkbox", id + ";delete")));
			ForumServer.Post(friend, "user_friend.aspx", Form("chkbox", id)); // not his row
			Assert.Contains(">fr_cat</a>", ForumServer.Get(member, "user_friend.aspx"));
			Assert.DoesNotContain(">fr_cat</a>", ForumServer.Post(member, "user_friend.aspx", Form("chkbox", id)));
		}

		[Fact]
		public void StrategyPagesShowTheGroupsRules()
		{
			using var member = forum.NewMember("st_dan");
			string exp = ForumServer.Get(member, "exp_strategy.aspx");
			Assert.Contains("<th>发表主题</th><td>2</td><td>2</td>", exp);
			Assert.Contains("<th>主题被删除</th><td>-2</td><td>-2</td>", exp);
			Assert.Contains("<td> 魅力</td>", exp);
			string pop = ForumServer.Get(member, "pop_strategy.aspx");
			Assert.Contains("允许访问论坛</td><td>√</td>", pop);
			Assert.Contains("允许查看IP</td><td>0</td>", pop);
			Assert.Contains("你还没有登录", Message(ForumServer.Get(forum.NewClient(), "pop_strategy.aspx")));
		}

		[Fact]
		public void SkinAndEmoteArePicked()
		{
			using var member = forum.NewMember("sk_eve");
			Assert.Contains("value=\"default/default\" checked=\"checked\"", ForumServer.Get(member, "choose_skin.aspx"));
			ForumServer.Get(member, "choose_skin.aspx?action=chooseskin&skin=night");
			Assert.Contains("href=\"templates/default/skins/night/style.css\"", ForumServer.Get(member, "help.aspx"));
			ForumServer.Post(member, "choose_skin.aspx", Form("selected_skin", "default/default"));
			Assert.Contains("href=\"templates/default/skins/default/style.css\"", ForumServer.Get(member, "help.aspx"));

			var emotes = Regex.Matches(ForumServer.Get(member, "choose_emote.aspx"), "emote\\('\\[img\\]([^\\[]+)\\[/img\\]'\\)").Select(m => m.Groups[1].Value).ToList();
			Assert.Equal(4, emotes.Count);
			var image = member.GetAsync(emotes[0]).Result;
			Assert.Equal("image/gif", image.Content.Headers.ContentType?.MediaType);
		}

		// the id of the newest post of a topic, from the reward page that lists them (post ids are never below the topic's)
		static int LastPost(HttpClient client, int topic)
		{
			// Starts at the topic id because post ids are never below it, and tries topreid values
			// upward. The first page that lists any post rows gives the answer, taken from its
			// last row. For example, if the page for topreid=40 lists rows post40 and post41, the
			// result is 41. It gives up after 1000 tries.
			for (int post = topic; post < topic + 1000; post++)
			{
				var m = Regex.Matches(ForumServer.Get(client, "vpi.aspx?a=0&pstr=Dv_bbs1&topicid=" + topic + "&topreid=" + post), "<tr id=\"post(\\d+)\">");
				if (m.Count > 0)
					return int.Parse(m[m.Count - 1].Groups[1].Value);
			}
			throw new Xunit.Sdk.XunitException("no posts in topic " + topic);
		}

		[Fact]
		public void AuthorSetsTheBestAnswerOfAQuestion()
		{
			using var author = forum.NewMember("ba_fay");
			// pt "4" posts a reward topic, and the extra field reword_money is sent with the value
			// 3.
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "求助：哪种茶好", "请推荐", "4", "reword_money", "3"));
			using var helper = forum.NewMember("ba_gus");
			ForumServer.Reply(helper, topic, "龙井不错");
			// Reply returns only the page HTML, so the author reads the reply's id back from the
			// reward page.
			int reply = LastPost(author, topic);
			string set = "openwopt.aspx?pt=4-1&topicid=" + topic + "&replyid=";

			// The error cases run first while the reward is open. The cancel (4-2) and restart
			// (4-3) steps then leave it open again, so the set at the end can succeed.
			Assert.Equal("错误的参数。", Message(ForumServer.Get(author, set + "x")));
			Assert.Equal("只有主题作者才能进行该操作。", Message(ForumServer.Get(helper, set + reply)));
			Assert.Equal("没有找到该回复，可能已被管理员删除或转移", Message(ForumServer.Get(author, set + (reply - 1)))); // the question itself
			// Topic 1 is expected not to be a reward topic, so this call gets the topic-type
			// prompt.
			Assert.Equal("该主题不是悬赏主题。", Message(ForumServer.Get(author, "openwopt.aspx?pt=4-1&topicid=1&replyid=" + reply)));
			Assert.Equal("恭喜，悬赏取消成功。", Message(ForumServer.Get(author, "openwopt.aspx?pt=4-2&topicid=" + topic)));
			Assert.Equal("该悬赏已取消，请先启动悬赏。", Message(ForumServer.Get(author, set + reply)));
			Assert.Equal("恭喜，悬赏启动成功。", Message(ForumServer.Get(author, "openwopt.aspx?pt=4-3&topicid=" + topic)));

			Assert.Equal("恭喜，最佳答案设置成功。", Message(ForumServer.Get(author, set + reply)));
			// On the panel, a=12 is expected to list the best answer, naming the reply by its post
			// id.
			Assert.Contains("<td>最佳答案：回复 " + reply + "</td>", ForumServer.Get(author, "my.aspx?a=12"));
		}
	}
}
