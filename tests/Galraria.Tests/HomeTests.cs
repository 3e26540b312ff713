/*
 * Checks the forum home page as a guest. It looks for the seeded category and board with their
 * link and topic count. It also checks that hidden board 3 is left off the list and refused with a
 * system prompt.
 */
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 论坛首页与提示页 (index.aspx, prompt.aspx)
	/// </summary>
	[Collection("forum")]
	public class HomeTests
	{
		/// <summary>
		/// The one server shared by the xUnit collection, so data left by other tests in it may
		/// already be present.
		/// </summary>
		readonly ForumServer forum;

		public HomeTests(ForumServer forum)
		{
			this.forum = forum;
		}

		[Fact]
		public void HomeListsSeededCategoryAndBoardWithCounts()
		{
			using var client = forum.NewClient();
			string html = ForumServer.Get(client, "index.aspx");
			Assert.Contains("默认分类", html);
			Assert.Contains("<a href=\"board.aspx?boardid=2\">综合讨论区</a>", html);
			// (.|\n) lets the lazy match run across lines, because . alone stops at a newline; any
			// digit count passes.
			Assert.Matches("id=\"board2\">(.|\\n)*?<td class=\"topicnum\">\\d+</td>", html);
		}

		[Fact]
		public void HiddenBoardIsLeftOutAndRefusedToGuests()
		{
			using var client = forum.NewClient();
			Assert.DoesNotContain("管理区", ForumServer.Get(client, "index.aspx"));
			string html = ForumServer.Get(client, "index.aspx?boardid=3");
			Assert.Contains("您没有权限进入隐含版面", html);
			Assert.Contains("系统提示", html);
		}
	}
}
