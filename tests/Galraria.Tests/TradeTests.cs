/*
 * Tests the shop features end to end over HTTP: posting deal and activity topics, ordering,
 * confirming the order, paying through the gateway's signed redirect, closing the trade, rating
 * the seller and viewing the item page. Member registers a fresh name and returns two clients that
 * share one cookie container, so raw acts in the same session but stops at redirects. PostDeal
 * saves the seller's payment account and then posts the deal, returning the product id. Buy places
 * an order and returns the trade number. State reads the trade's status code and payment text. A
 * signed payment result is taken only when it is signed with Key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;
using static Galraria.Tests.ForumServer;

namespace Galraria.Tests
{
	/// <summary>
	/// 交易: 发布商品与活动 (board_addtopic pt=3/2)、购买与订单 (trade)、财付通支付 (替身网关, tradesuccess, queryresult)、
	/// 评价 (newcredit, creditlist)、查看商品 (viewproitem)
	/// </summary>
	[Collection("forum")]
	public class TradeTests
	{
		const string Key = "galraria-tenpay-key"; // futongkey in web/files/config/settings.config
		readonly ForumServer forum;

		public TradeTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// a member who has just registered: a browser, and the same session not following redirects (headers read as UTF-8)
		(HttpClient browser, HttpClient raw) Member(string name)
		{
			// Both handlers share this container, so registering through browser also applies to
			// raw. raw does not follow redirects, so Location can read the 302, and it decodes
			// header values as UTF-8 so Chinese text in Location stays intact.
			var cookies = new CookieContainer();
			var browser = new HttpClient(new SocketsHttpHandler { CookieContainer = cookies }) { BaseAddress = new Uri(forum.BaseUrl) };
			var raw = new HttpClient(new SocketsHttpHandler { CookieContainer = cookies, AllowAutoRedirect = false, ResponseHeaderEncodingSelector = (_, _) => Encoding.UTF8 }) { BaseAddress = new Uri(forum.BaseUrl) };
			ForumServer.Post(browser, "user_reg.aspx", Form("IsAllow", "1", "name", name, "password", "secret12", "email", name + "@example.com", "sex", "1"));
			return (browser, raw);
		}

		static string Md5(string s)
		{
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
		}

		static string Location(HttpClient raw, string path)
		{
			var r = raw.GetAsync(path).Result;
			// The test fails unless the status is exactly 302 Found. The first Location value is
			// returned as the server sent it, whether relative or absolute.
			Assert.Equal(HttpStatusCode.Found, r.StatusCode);
			return r.Headers.GetValues("Location").First();
		}

		// the seller sets his TenPay account and posts a deal; the product's id, from the counter's newest item
		static int PostDeal(HttpClient seller, string proname, string price)
		{
			// The account is saved first because without one the deal form redirects to account
			// setup, as the first test shows.
			ForumServer.Post(seller, "trade.aspx?s=3", Form("trafutong", "88001234", "send", "1"));
			string html = ForumServer.PostTopic(seller, "出售" + proname, "好东西", "3", "proname", proname, "protype", "二手", "prooldprice", "50",
				"pronowprice", price, "procount", "3", "proaddress", "北京", "proenddate", "2030-01-01", "protrasport", "1", "propostage_mail", "5",
				"propostage_express", "10", "propostage_ems", "20", "counterdesc", "小店", "productdesc", proname);
			Assert.Contains("您已成功发表新的主题", html);
			string item = ForumServer.Get(seller, "viewproitem.aspx?TopicID=" + ForumServer.NewTopicId(html));
			Assert.Contains(proname, item);
			// The product id comes from the item page's buy link, whose & is HTML-encoded as
			// &amp;.
			return int.Parse(Regex.Match(item, "trade\\.aspx\\?s=1&amp;productid=(\\d+)").Groups[1].Value);
		}

		// the buyer orders one piece; the trade's number
		static string Buy(HttpClient buyer, int product, string price)
		{
			string html = ForumServer.Post(buyer, "trade.aspx?s=1&productid=" + product, Form("protrasport", "1", "tracount", "1", "tramoney", price,
				"tratuser", "张三", "trataddress", "北京路1号", "tratzip", "100000", "send", "1"));
			Assert.Contains("成功下订单", html);
			// The trade number, NB- followed by digits and dashes, is read from the order
			// confirmation.
			return Regex.Match(html, "protradeid=(NB-[0-9-]+)").Groups[1].Value;
		}

		// the trade's state and its payment text, as trade.aspx shows them
		static string State(HttpClient client, string trade)
		{
			// Returns the status digits and the payment text joined by a space, for example "0
			// 尚未付款". If the markup is absent, the result is a single space.
			var m = Regex.Match(ForumServer.Get(client, "trade.aspx?s=2&protradeid=" + trade), "class=\"trastat\">(\\d+)</span> <span class=\"payresult\">([^<]*)<");
			return m.Groups[1].Value + " " + m.Groups[2].Value;
		}

		[Fact]
		public void DealAndActivityTopicsArePostedFromThePostingForm()
		{
			var (seller, sellerRaw) = Member("tdseller");
			// no TenPay account yet: the deal form sends the seller to set it first, then back
			Assert.Contains("trade.aspx?s=3&reurl=", Location(sellerRaw, "board_addtopic.aspx?boardid=2&pt=3"));
			string saved = ForumServer.Post(seller, "trade.aspx?s=3&reurl=" + Uri.EscapeDataString(forum.BaseUrl + "board_addtopic.aspx?boardid=2&pt=3"), Form("trafutong", "12345678", "send", "1"));
			// After saving, the reply's script sends the parent window to the reurl.
			Assert.Contains("parent.window.location.href='" + forum.BaseUrl + "board_addtopic.aspx?boardid=2&pt=3'", saved);
			string form = ForumServer.Get(seller, "board_addtopic.aspx?boardid=2&pt=3");
			Assert.Contains("name=\"proname\"", form);
			Assert.Contains("name=\"propostage_ems\"", form);

			PostDeal(seller, "旧台灯", "25");

			var (organizer, _) = Member("tdorganizer");
			Assert.Contains("name=\"dimensions\"", ForumServer.Get(organizer, "board_addtopic.aspx?boardid=2&pt=2"));
			string[] activity = { "className", "户外", "activitytime", "0", "start_time_from", "2030-05-01", "expiration", "2030-04-30", "sex", "0",
				"place", "香山", "address", "北京", "dimensions", "20", "payment", "0" };
			// When "20" is replaced by a non-numeric value, the post is refused with the scale
			// message. The unchanged list then posts.
			Assert.Contains("活动的规模", ForumServer.PostTopic(organizer, "周末爬山", "一起去", "2", activity.Select(v => v == "20" ? "很多" : v).ToArray()));
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(organizer, "周末爬山", "一起去", "2", activity));
			// an activity over days: its end must come after its start
			var (ranger, _) = Member("tdranger");
			string[] days = activity.Concat(new[] { "activitytime", "1", "start_time_to", "2030-05-01", "start_time_from_1", "2030-05-03" }).ToArray();
			// activitytime 1 makes a multi-day activity. Appending a second start_time_to makes
			// the post fail the end-after-start check, while the list without it posts.
			Assert.Contains("活动结整时间经晚于活动开始时间", ForumServer.PostTopic(ranger, "长假露营", "三天", "2", days.Append("start_time_to").Append("2030-05-04").ToArray()));
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(ranger, "长假露营", "三天", "2", days));

			string board = ForumServer.Get(seller, "board.aspx?boardid=2");
			Assert.Contains(">出售旧台灯</a>", board);
			Assert.Contains(">周末爬山</a>", board);
		}

		[Fact]
		public void BuyerOrdersPaysThroughTheGatewayAndRatesTheSeller()
		{
			var (seller, _) = Member("tbseller");
			var (buyer, buyerRaw) = Member("tbbuyer");
			int product = PostDeal(seller, "旧书", "20");
			// The seller cannot buy his own product, while the buyer is given the order form.
			Assert.Contains("不能购买自己出售的商品", ForumServer.Get(seller, "trade.aspx?s=1&productid=" + product));
			Assert.Contains("name=\"trataddress\"", ForumServer.Get(buyer, "trade.aspx?s=1&productid=" + product));
			string trade = Buy(buyer, product, "20");
			Assert.Equal("0 尚未付款", State(buyer, trade));

			// the seller confirms the order with two pieces: the money follows the count
			Assert.Contains("成功更新下订单", ForumServer.Post(seller, "trade.aspx?s=2&protradeid=" + trade, Form("tracount", "2", "tratuser", "张三", "trataddress", "北京路1号", "send", "1")));
			// Confirming two pieces at a price of 20 makes the money 2 × 20 = 40.
			Assert.Contains("class=\"money\">40<", ForumServer.Get(buyer, "trade.aspx?s=2&protradeid=" + trade));

			// step 4 sends the buyer to the gateway with the signed request
			string pay = Uri.UnescapeDataString(Location(buyerRaw, "trade.aspx?s=4&protradeid=" + trade));
			Assert.StartsWith("tenpay/pay.aspx?cmdno=12&seller=88001234&mch_name=" + trade + "_旧书&mch_price=40&", pay);
			Assert.Contains("&mch_returl=" + forum.BaseUrl + "tradesuccess.aspx&", pay);
			int sign = pay.IndexOf("&sign=");
			// The sign is the MD5 of everything between ? and &sign=. For "p?a=1&sign=x", the
			// hashed text is "a=1". No key is appended on this side.
			Assert.Equal(Md5(pay.Substring(pay.IndexOf('?') + 1, sign - pay.IndexOf('?') - 1)), pay.Substring(sign + 6));

			// the stand-in gateway returns "not paid"
			string back = Location(buyerRaw, pay);
			Assert.StartsWith(forum.BaseUrl + "tradesuccess.aspx?", back);
			// Requesting the gateway's return page moves the trade from state 0 to state 1.
			ForumServer.Get(buyer, back);
			Assert.Equal("1 交易创建，买家未付款", State(buyer, trade));

			// a paid result: refused with a wrong sign, taken with the forum's key
			string paid = "cmdno=12&status=3&cft_tid=2000001&pay_cftid=buyerqq&mch_name=" + trade + "_旧书";
			// The sign covers the unescaped fields plus &key=, while the URL carries mch_name
			// escaped. With another key the state stays at 1; with Key it moves to 3.
			string url = "tradesuccess.aspx?cmdno=12&status=3&cft_tid=2000001&pay_cftid=buyerqq&mch_name=" + Uri.EscapeDataString(trade + "_旧书") + "&sign=";
			ForumServer.Get(buyer, url + Md5(paid + "&key=another-key"));
			Assert.Equal("1 交易创建，买家未付款", State(buyer, trade));
			ForumServer.Get(buyer, url + Md5(paid + "&key=" + Key));
			Assert.Equal("3 买家付款成功", State(buyer, trade));
			// NBID is a numeric id for queryresult.aspx, separate from the NB- trade number.
			string id = Regex.Match(ForumServer.Get(buyer, "trade.aspx?s=2&protradeid=" + trade), "queryresult\\.aspx\\?NBID=(\\d+)").Groups[1].Value;
			Assert.Contains("class=\"payresult\">买家付款成功<", ForumServer.Get(buyer, "queryresult.aspx?NBID=" + id));

			// The seller's close action, s=3-2, moves the paid trade to state 5.
			Assert.Contains("成功关闭订单", ForumServer.Get(seller, "trade.aspx?s=3-2&protradeid=" + trade));
			Assert.StartsWith("5 ", State(buyer, trade));

			// the buyer rates the seller, once
			var rate = Form("newcredit", "1", "credfdesc", "很好的卖家", "send", "1");
			// Here productid takes the trade number. A second rating of the same trade is refused.
			Assert.Contains("评价签写成功", ForumServer.Post(buyer, "newcredit.aspx?productid=" + trade, rate));
			Assert.Contains("一笔交易不能多次评分", ForumServer.Post(buyer, "newcredit.aspx?productid=" + trade, rate));
			string credits = ForumServer.Get(buyer, "creditlist.aspx?name=tbseller");
			// The seller's credit count and the good-rating-from-buyer row each show 1. The
			// comment appears in the a=0 list for the seller and not in the one for the buyer.
			Assert.Contains("class=\"sellcredit xinxin.gif\">1<", credits);
			Assert.Contains("<tr class=\"credit0\"><td>来自买家好评</td><td>1</td>", credits);
			string list = ForumServer.Get(buyer, "creditlist.aspx?a=0&name=tbseller");
			Assert.Contains("很好的卖家", list);
			Assert.Contains("tbbuyer", list);
			Assert.DoesNotContain("很好的卖家", ForumServer.Get(buyer, "creditlist.aspx?a=0&name=tbbuyer"));
		}

		[Fact]
		public void OrderRulesClosingAndTheItemPage()
		{
			var (seller, _) = Member("tcseller");
			var (buyer, buyerRaw) = Member("tcbuyer");
			int product = PostDeal(seller, "茶杯", "8");
			// An order without trataddress is refused with the address message.
			Assert.Contains("收货人地址", ForumServer.Post(buyer, "trade.aspx?s=1&productid=" + product, Form("protrasport", "1", "tracount", "1", "tramoney", "8", "tratuser", "李四", "send", "1")));
			string trade = Buy(buyer, product, "8");
			// Asking for 9 pieces exceeds the stock of 3 that PostDeal set.
			Assert.Contains("数量超过库存量", ForumServer.Post(buyer, "trade.aspx?s=2&protradeid=" + trade, Form("tracount", "9", "tratuser", "李四", "trataddress", "上海路", "send", "1")));

			// the item page, also reached from the trade's number
			Assert.Matches("^/viewproitem\\.aspx\\?id=" + product + "&TopicID=\\d+$", Location(buyerRaw, "viewproitem.aspx?protradeid=" + trade));
			string item = ForumServer.Get(buyer, "viewproitem.aspx?protradeid=" + trade);
			Assert.Contains("class=\"proname\">茶杯<", item);
			Assert.Contains("class=\"price\">8<", item);

			// The buyer's close request is recorded with its reason. After that, editing the order
			// is refused because its state has changed.
			Assert.Contains("订单半闭请求", ForumServer.Post(buyer, "trade.aspx?s=3-1&protradeid=" + trade, Form("trasclosedesc", "不想要了", "send", "1")));
			Assert.Contains("买家已请求关闭交易：不想要了", ForumServer.Get(buyer, "trade.aspx?s=2&protradeid=" + trade));
			Assert.Contains("订单态态已改变", ForumServer.Post(buyer, "trade.aspx?s=2&protradeid=" + trade, Form("tracount", "1", "tratuser", "李四", "trataddress", "上海路", "send", "1")));
		}
	}
}
