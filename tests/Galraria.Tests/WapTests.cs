using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// WAP 页面: wap/default.aspx (论坛列表、版面的主题分页) 与 wap/WebBbs.aspx (主题内容), 链接名 index.aspx / bbscontent.aspx
	/// </summary>
	[Collection("forum")]
	public class WapTests
	{
		readonly ForumServer forum;

		public WapTests(ForumServer forum)
		{
			this.forum = forum;
		}

		[Fact]
		public void WapListsBoardsPagesTopicsAndShowsATopic()
		{
			// 21 topics, one a member (a member posts once in the board's 3 seconds)
			for (int i = 0; i <= 20; i++)
				using (var member = forum.NewMember("wap_m" + i))
					ForumServer.PostTopic(member, "wap_page_" + i, "wap body " + i + " text");
			using var phone = forum.NewClient();

			Assert.Contains("<a href=\"index.aspx?boardid=1\">默认分类</a>", ForumServer.Get(phone, "wap/default.aspx"));
			Assert.Contains("<a href=\"index.aspx?boardid=2\">综合讨论区</a>", ForumServer.Get(phone, "wap/index.aspx?boardid=1"));
			string page1 = ForumServer.Get(phone, "wap/index.aspx?boardid=2");
			Assert.Contains(">wap_page_20</a>", page1);
			Assert.DoesNotContain(">wap_page_0</a>", page1);
			Assert.DoesNotContain("上一页", page1);
			string next = Regex.Match(page1, "href=\"([^\"]*)\">下一页").Groups[1].Value;
			Assert.Equal("index.aspx?boardid=2&pagenum=2", WebUtility.HtmlDecode(next));
			string page2 = ForumServer.Get(phone, "wap/" + WebUtility.HtmlDecode(next));
			Assert.Contains(">wap_page_0</a>", page2);
			Assert.Contains("<a href=\"index.aspx?boardid=2&amp;pagenum=1\">上一页</a>", page2);

			// the topic's link from the list: its posts' text, and the way back to the list's page
			string link = WebUtility.HtmlDecode(Regex.Match(page2, "href=\"([^\"]*)\">wap_page_0<").Groups[1].Value);
			Assert.StartsWith("bbscontent.aspx?topicid=", link);
			using var replier = forum.NewMember("wap_replier");
			ForumServer.Reply(replier, int.Parse(Regex.Match(link, "topicid=(\\d+)").Groups[1].Value), "wap reply text");
			string topic = ForumServer.Get(phone, "wap/" + link);
			Assert.Contains("wap body 0 text", topic);
			Assert.Contains("wap reply text", topic);
			Assert.Contains("<a href=\"index.aspx?boardid=2&amp;pagenum=2\">返回</a>", topic);
		}
	}
}
