/*
 * Tests polls, PK (betting) topics and reward topics through vote_content.aspx, dealpkpost.aspx
 * and vpi.aspx against the shared ForumServer fixture. Each test posts a topic of one pt type with
 * extra form fields. It then finds the poll's number or the topic's first post by probing pages,
 * and drives each page's form through Submit. Submit posts a fetched page's hidden fields back to
 * its action, with chosen name/value pairs added. Money moves are checked by reading a member's
 * money on his info page before and after. The static using of ForumServer brings Form into scope
 * for posts that skip fetching a page.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;
using static Galraria.Tests.ForumServer;

namespace Galraria.Tests
{
	/// <summary>
	/// 投票、PK帖与悬赏帖: 投票与结果 (vote_content)、下注/结帖/领取 (dealpkpost)、发放悬赏 (vpi)
	/// </summary>
	[Collection("forum")]
	public class PollTests
	{
		/// <summary>
		/// This is the same collection fixture as the other test classes, so these tests share one
		/// forum server.
		/// </summary>
		readonly ForumServer forum;

		public PollTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// a topic of type pt posted by the member; its id
		static int PostTopic(HttpClient client, string pt, string title, params string[] fields)
		{
			// fields are passed on to the topic form as alternating names and values. The id is
			// read from the success page the post returns.
			string html = ForumServer.PostTopic(client, title, title + "，请参与", pt, fields);
			Assert.Contains("您已成功发表新的主题", html);
			return ForumServer.NewTopicId(html);
		}

		static int Money(HttpClient client, string name)
		{
			// The pattern allows a leading minus, so a negative balance still parses.
			return int.Parse(Regex.Match(ForumServer.Get(client, "user_info.aspx?name=" + name), "class=\"money\">(-?\\d+)<").Groups[1].Value);
		}

		// a page's form: where it posts and its hidden fields, plus the choices made
		static string Submit(HttpClient client, string page, params string[] choices)
		{
			// This Submit takes the page HTML already fetched, not a URL. So one client's page can
			// be posted by another, e.g. a guest posting the author's ballot. choices alternate
			// name and value; an odd count indexes past the end and throws.
			string action = WebUtility.HtmlDecode(Regex.Match(page, "<form method=\"post\" action=\"([^\"]*)\"").Groups[1].Value);
			var form = ForumServer.Hidden(page);
			for (int i = 0; i < choices.Length; i += 2)
				form[choices[i]] = choices[i + 1];
			return ForumServer.Post(client, action, form);
		}

		#region 投票 (vote_content)

		static string Result(int topic, int vote, string action = "viewresult", int uid = 0)
		{
			// uid matters only for the per-user views (viewinfo, myinjoin); 0 is sent otherwise.
			return "vote_content.aspx?topicid=" + topic + "&voteid=" + vote + "&uid=" + uid + "&action=" + action;
		}

		// the poll's number: its author may open the result of his own poll, not of the others'
		static int VoteId(HttpClient author, int topic)
		{
			// Poll numbers 1 to 99 are tried in turn. Only the result page of this topic's poll
			// links back to the topic, and only for its author.
			for (int vote = 1; vote < 100; vote++)
				if (ForumServer.Get(author, Result(topic, vote)).Contains("topic.aspx?topicid=" + topic + "\""))
					return vote;
			throw new Xunit.Sdk.XunitException("no poll for topic " + topic);
		}

		static string Tickets(string html, string option)
		{
			// Returns the ticket count shown for the option, or an empty string when the option's
			// row is not found.
			return Regex.Match(html, "<td>" + option + "</td><td class=\"tickets\">(\\d+)</td><td>(\\d+%)</td>").Groups[1].Value;
		}

		[Fact]
		public void VoteCountsInThePollsResult()
		{
			using var author = forum.NewMember("poll_ann");
			int topic = PostTopic(author, "1", "[投票]颜色", "vote", "你喜欢哪种颜色@@红$$绿$$蓝$$@@1$$1$$1$$", "votetimeout", "7", "votetype", "0", "lockvote", "1");
			int vote = VoteId(author, topic);
			string ballot = ForumServer.Get(author, Result(topic, vote));
			// Radio values are question index and option index: the third option of question 0 is
			// 0_2, the first is 0_0.
			Assert.Contains("<input type=\"radio\" name=\"radio_0\" value=\"0_2\" />蓝", ballot);

			using var voter = forum.NewMember("poll_ben");
			// The voter posts the ballot page the author fetched; the vote counts for whoever
			// sends the form.
			Assert.Contains("您已投票成功", Submit(voter, ballot, "radio_0", "0_2"));
			string result = ForumServer.Get(voter, Result(topic, vote));
			Assert.Equal("1", Tickets(result, "蓝"));
			Assert.Equal("0", Tickets(result, "红"));
			Assert.Contains("您已经投过票了", result);
			// Once a member has voted, his result page carries no form to vote again.
			Assert.DoesNotContain("<form", result);

			Assert.Contains("您已投票成功", Submit(author, ForumServer.Get(author, Result(topic, vote)), "radio_0", "0_0"));
			result = ForumServer.Get(author, Result(topic, vote));
			Assert.Equal("1", Tickets(result, "红"));
			Assert.Equal("1", Tickets(result, "蓝"));
			// The voters are listed in the order they voted, each followed by a comma.
			Assert.Contains("已投票：poll_ben,poll_ann,", result);
			string voters = ForumServer.Get(voter, Result(topic, vote, "viewall"));
			Assert.Contains("<li>poll_ann</li>", voters);
			Assert.Contains("<li>poll_ben</li>", voters);
		}

		[Fact]
		public void OnlyVotersSeeTheResultAndOnlyMembersVote()
		{
			using var author = forum.NewMember("poll_cy");
			int topic = PostTopic(author, "1", "[投票]季节", "vote", "最喜欢的季节@@春$$秋$$@@1$$1$$", "votetimeout", "7", "votetype", "0", "lockvote", "1");
			int vote = VoteId(author, topic);
			using var member = forum.NewMember("poll_di");
			Assert.Contains("请勿非法查看投票信息", ForumServer.Get(member, Result(topic, vote)));
			using var guest = forum.NewClient();
			Assert.Contains("请勿非法查看投票信息", ForumServer.Get(guest, Result(topic, vote)));
			// A guest posting the same ballot is refused, while guests and members who have not
			// voted cannot open the result.
			Assert.Contains("您当前没有参与投票的权限", Submit(guest, ForumServer.Get(author, Result(topic, vote)), "radio_0", "0_0"));
			Assert.Contains("请以正确的参数进入本页面", ForumServer.Get(member, Result(topic, vote, "delete")));
			// the page checks its ids while it is being made: the prompt still wins over what fails after it
			Assert.Contains("请以正确的参数进入本页面", ForumServer.Get(member, "vote_content.aspx?voteid=x"));
		}

		[Fact]
		public void QuestionnaireScoresEachAnswer()
		{
			using var author = forum.NewMember("poll_ed");
			int topic = PostTopic(author, "1", "[问卷]运动", "votetype", "2", "lockvote", "1", "votetimeout", "7",
				"vote", "喜欢的运动@@0@@足球$$篮球$$@@5$$3$$\r\n常用的设备@@1@@电脑$$手机$$@@2$$1$$\r\n建议@@2@@无$$@@0$$");
			int vote = VoteId(author, topic);
			using var member = forum.NewMember("poll_fay");
			Assert.Contains("您已完成此次问卷调查", Submit(member, ForumServer.Get(author, Result(topic, vote)),
				"radio_0", "0_1", "ckbox_1", "1_0,1_1", "text_2", "多办活动"));

			// The voter's uid is read from the viewinfo link on the list of voters.
			string uid = Regex.Match(ForumServer.Get(member, Result(topic, vote, "viewall")), "uid=(\\d+)&amp;action=viewinfo").Groups[1].Value;
			// The author opens this voter's answers. The single-choice question took option 1, the
			// multiple-choice one both options, and the text question free text.
			string answers = ForumServer.Get(author, Result(topic, vote, "viewinfo", int.Parse(uid)));
			Assert.Contains("得分 <b class=\"score\">6</b>", answers); // 篮球 3 + 电脑 2 + 手机 1
			Assert.Contains("<td class=\"answer\">篮球 </td>", answers);
			Assert.Contains("<td class=\"answer\">多办活动</td>", answers);
			// myinjoin lists the polls a user has taken part in, linked by title.
			Assert.Contains(">[问卷]运动</a>", ForumServer.Get(member, "vote_content.aspx?uid=" + uid + "&action=myinjoin"));
			Assert.Contains("<td>足球</td><td class=\"score\">5</td>", ForumServer.Get(member, Result(topic, vote, "viewvote")));
		}

		#endregion

		#region PK帖 (dealpkpost)

		static int PostPk(HttpClient author, string title)
		{
			// Every PK test topic gets the same three sides and the bet limits 1 to 8, which the
			// limit test relies on.
			return PostTopic(author, "6", title, "zhltitle", "猫更可爱", "fantitle", "狗更可爱", "zhetitle", "都可爱",
				"endtime", "0", "isUserPk", "1", "minmoney", "1", "maxmoney", "8");
		}

		static string Pk(string a, int topic)
		{
			// Going by the tests, a selects the page: 1 closes the PK, 2 places a bet, 3 lists the
			// bets and the winner, and 4 collects winnings.
			return "dealpkpost.aspx?a=" + a + "&topicid=" + topic;
		}

		static string Bet(HttpClient client, int topic, string side, string money)
		{
			// The bet form is fetched by the bettor himself, then submitted with his side (1 is
			// 正方, 2 is 反方), his amount and the send button's value.
			return Submit(client, ForumServer.Get(client, Pk("2", topic)), "uPkType", side, "inmoney", money, "send", "下注");
		}

		[Fact]
		public void BetTakesTheMoneyAndShowsInTheBets()
		{
			using var author = forum.NewMember("pk_gil");
			int topic = PostPk(author, "猫和狗");
			using var bettor = forum.NewMember("pk_hu");
			int before = Money(bettor, "pk_hu");
			Assert.Contains("恭喜，您下注成功。你支持<b>正方</b>，下注金钱<b>5</b>金钱", Bet(bettor, topic, "1", "5"));
			Assert.Equal(before - 5, Money(bettor, "pk_hu"));
			// The bet page shows each side's running total.
			Assert.Contains("正方 <b class=\"zhengfang\">5</b>", ForumServer.Get(bettor, Pk("2", topic)));
			Assert.Contains("<td class=\"name\">pk_hu</td><td class=\"side\">正方</td><td class=\"inmoney\">5</td>", ForumServer.Get(author, Pk("3", topic)));
		}

		[Fact]
		public void WinnerCollectsAfterTheAuthorCloses()
		{
			using var author = forum.NewMember("pk_ivy");
			int topic = PostPk(author, "咖啡和茶");
			using var winner = forum.NewMember("pk_jo");
			using var loser = forum.NewMember("pk_kai");
			Bet(winner, topic, "1", "5");
			Bet(loser, topic, "2", "4");
			string close = ForumServer.Get(author, Pk("1", topic));
			// The close page shows both sides' totals to the author before he picks the winner.
			Assert.Contains("正方共下注 <b class=\"square\">5</b> 金钱，反方共下注 <b class=\"against\">4</b> 金钱", close);
			// The author closes by submitting his chosen side as uPkType; side 1 wins here.
			Assert.Contains("帖结整完成", Submit(author, close, "uPkType", "1", "send", "结帖"));
			Assert.Contains("获胜方：<b class=\"winner\">正方</b>", ForumServer.Get(winner, Pk("3", topic)));

			int before = Money(winner, "pk_jo");
			string collect = ForumServer.Get(winner, Pk("4", topic));
			Assert.Contains("可领取 <b class=\"winmoney\">9</b> 金钱", collect); // 5 back and the losers' 4
			Assert.Contains("金钱领取完成", Submit(winner, collect, "getnow", "领取"));
			Assert.Equal(before + 9, Money(winner, "pk_jo"));
			// A second collection, posted without fetching the page, finds nothing left; the
			// losing side has nothing to collect either.
			Assert.Contains("没有可领取的金钱", ForumServer.Post(winner, Pk("4", topic), Form("getnow", "领取")));
			Assert.Contains("没有可领取的金钱", ForumServer.Get(loser, Pk("4", topic)));
			// After the close, a second close and any further bet are refused.
			Assert.Contains("该帖已经结束PK", ForumServer.Post(author, Pk("1", topic), Form("uPkType", "2", "send", "结帖")));
			Assert.Contains("ＰＫ已结束，无法下注", ForumServer.Post(loser, Pk("2", topic), Form("uPkType", "2", "inmoney", "1", "send", "下注")));
		}

		[Fact]
		public void BetsKeepToTheMoneyTheLimitsAndTheRights()
		{
			using var author = forum.NewMember("pk_lu");
			int topic = PostPk(author, "冬天和夏天");
			using var bettor = forum.NewMember("pk_mo");
			int money = Money(bettor, "pk_mo");
			// A bet above the topic's maxmoney of 8 is refused, with the limit and the amount
			// named.
			Assert.Contains("当前最大下注金额为：8，你下注金钱：9不符合规则", Bet(bettor, topic, "1", "9"));
			// One more than the member's money is refused, with his balance named in the message.
			Assert.Contains("您没有这么多金钱下注。您当前只有" + money + "金钱", Bet(bettor, topic, "1", (money + 1).ToString()));
			Assert.Contains("请不要输入零金钱", Bet(bettor, topic, "1", "0"));
			Assert.Contains("请您输入正确的金钱值", Bet(bettor, topic, "1", "五"));
			Assert.Contains("自已发起的PK帖自己不能下注", Bet(author, topic, "2", "1"));
			// None of the refused bets moved any money.
			Assert.Equal(money, Money(bettor, "pk_mo"));

			Bet(bettor, topic, "1", "3");
			Assert.Contains("没有下注记录", ForumServer.Get(bettor, Pk("1", topic))); // only the author closes
			using var guest = forum.NewClient();
			// A guest closing by a direct post is refused, and so is a guest opening the bet list.
			Assert.Contains("游客不能操作此项", ForumServer.Post(guest, Pk("1", topic), Form("uPkType", "1", "send", "结帖")));
			Assert.Contains("你还没有登录", ForumServer.Get(guest, Pk("3", topic)));
		}

		#endregion

		#region 悬赏帖 (vpi)

		// the reward page lists the posts of a topic, the first one (the author's) first, whichever post it is opened with
		static int FirstPost(HttpClient client, int topic)
		{
			// topreid values from 1 to 999 are tried until the page lists any post; the first
			// row's id is the author's post.
			for (int post = 1; post < 1000; post++)
			{
				var m = Regex.Match(ForumServer.Get(client, "vpi.aspx?a=0&pstr=Dv_bbs1&topicid=" + topic + "&topreid=" + post), "<tr id=\"post(\\d+)\">");
				if (m.Success)
					return int.Parse(m.Groups[1].Value);
			}
			throw new Xunit.Sdk.XunitException("no posts in topic " + topic);
		}

		static string Rewards(int topic, int first)
		{
			// Every reward link used below is read from this list page, opened with the topic's
			// first post.
			return "vpi.aspx?a=0&pstr=Dv_bbs1&topicid=" + topic + "&topreid=" + first;
		}

		static string Link(string html, string text)
		{
			// Returns the decoded href of the link whose text is exactly text, or an empty string
			// when there is none.
			return WebUtility.HtmlDecode(Regex.Match(html, "<a href=\"([^\"]*)\">" + text + "</a>").Groups[1].Value);
		}

		[Fact]
		public void RewardGoesToTheReplyAndTheRestBackToTheAuthor()
		{
			using var author = forum.NewMember("rw_nan");
			// reword_money sets the reward the author puts up, 6 here.
			int topic = PostTopic(author, "4", "求助：怎么学编程", "reword_money", "6");
			using var helper = forum.NewMember("rw_oz");
			ForumServer.Reply(helper, topic, "多写多练");
			int first = FirstPost(author, topic);

			string list = ForumServer.Get(author, Rewards(topic, first));
			Assert.Contains("悬赏 <b class=\"total\">6</b> 金钱，还剩 <b class=\"left\">6</b> 金钱", list);
			// two awards to the same reply add up
			Assert.Contains("悬赏完成", Submit(author, ForumServer.Get(author, Link(list, "悬赏")), "SendMoney", "2"));
			// The list is fetched again, so the second award uses a freshly read link.
			Assert.Contains("悬赏完成", Submit(author, ForumServer.Get(author, Link(ForumServer.Get(author, Rewards(topic, first)), "悬赏")), "SendMoney", "2"));
			list = ForumServer.Get(helper, Rewards(topic, first));
			// After two awards of 2, 6 - 2 - 2 leaves 2.
			Assert.Contains("还剩 <b class=\"left\">2</b> 金钱", list);

			int helperBefore = Money(helper, "rw_oz");
			// Collecting answers with the bare text "success", not a page.
			Assert.Equal("success", ForumServer.Get(helper, Link(list, "领取")));
			Assert.Equal(helperBefore + 4, Money(helper, "rw_oz"));
			Assert.Contains("<td class=\"money\">已领取</td>", ForumServer.Get(helper, Rewards(topic, first)));

			int authorBefore = Money(author, "rw_nan");
			// Closing pays the 2 still unawarded back to the author.
			Assert.Equal("success", ForumServer.Get(author, Link(ForumServer.Get(author, Rewards(topic, first)), "结帖")));
			Assert.Equal(authorBefore + 2, Money(author, "rw_nan"));
			Assert.Contains("<b class=\"left\">已结帖</b>", ForumServer.Get(author, Rewards(topic, first)));
		}

		[Fact]
		public void RewardChecksTheAmountAndWhoCollects()
		{
			using var author = forum.NewMember("rw_pia");
			var form = ForumServer.Hidden(ForumServer.Get(author, "board_addtopic.aspx?boardid=2&pt=4"));
			form["title"] = "悬赏太多"; form["body"] = "悬赏太多的主题"; form["reword_money"] = "5000";
			// A reward larger than the author's money is refused when the topic is posted, with
			// the amount named.
			Assert.Contains("不够支付 5000 金钱的悬赏", ForumServer.Post(author, "board_addtopic.aspx?boardid=2&pt=4", form));
			int topic = PostTopic(author, "4", "求助：哪里有书", "reword_money", "6");
			using var helper = forum.NewMember("rw_quin");
			ForumServer.Reply(helper, topic, "去图书馆");
			int first = FirstPost(author, topic);
			string give = Link(ForumServer.Get(author, Rewards(topic, first)), "悬赏");
			// The amount must parse as a whole number, be above zero and not exceed the remaining
			// 6. Only 3 is then granted.
			Assert.Contains("请输入正整数", ForumServer.Post(author, give, Form("SendMoney", "x")));
			Assert.Contains("请输入一个大于零的数值", ForumServer.Post(author, give, Form("SendMoney", "0")));
			Assert.Contains("当前只剩下 6 金钱，请不要进行超值的悬赏", ForumServer.Post(author, give, Form("SendMoney", "7")));
			Assert.Contains("悬赏完成", ForumServer.Post(author, give, Form("SendMoney", "3")));

			// The collect link is read from the list as the helper sees it.
			string collect = Link(ForumServer.Get(helper, Rewards(topic, first)), "领取");
			using var other = forum.NewMember("rw_ray");
			int otherMoney = Money(other, "rw_ray");
			Assert.Equal("", ForumServer.Get(other, collect)); // not his post
			Assert.Equal("", ForumServer.Get(author, collect));
			// The refused collection left the other member's money unchanged.
			Assert.Equal(otherMoney, Money(other, "rw_ray"));
			Assert.Equal("success", ForumServer.Get(helper, collect));
			Assert.Equal("", ForumServer.Get(helper, collect)); // collected already
			Assert.Equal("", ForumServer.Get(helper, "vpi.aspx?a=3&pstr=Dv_bbs1&topicid=" + topic + "&topreid=" + first + "&repid=" + first)); // only the author closes
			// With anything after the table name in pstr, the list page answers with an empty
			// body.
			Assert.Equal("", ForumServer.Get(author, "vpi.aspx?a=0&pstr=Dv_bbs1;drop&topicid=" + topic + "&topreid=" + first));
		}

		#endregion
	}
}
