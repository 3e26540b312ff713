/*
 * Checks the pages that summarise the forum: board statistics and the board's online users, the
 * site list with its delete form, announcements from adding to deleting, the help index and the
 * ForumInfo.xml file. Assertions either compare exact messages taken by Message from a page's
 * class="message" element, or match short regular expressions over the markup, so changing counts
 * still pass. The static using of ForumServer lets Form be called without its class name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Galraria.Tests.ForumServer;

namespace Galraria.Tests
{
	/// <summary>
	/// 论坛的列表: 版面统计 (boardstat)、版面在线 (boardulist)、使用者列表 (appuser_collection)、公告、帮助、论坛信息文件 (ForumInfo)
	/// </summary>
	[Collection("forum")]
	public class ForumListTests
	{
		readonly ForumServer forum;

		public ForumListTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static string Message(string html)
		{
			// Takes the text up to the first tag inside the element with class="message"; with no
			// such element the result is empty, and Assert.Equal shows that.
			var m = Regex.Match(html, "class=\"message\">([^<]*)");
			return m.Groups[1].Value;
		}

		[Fact]
		public void BoardStatisticsAndBoardUsersShow()
		{
			using var member = forum.NewMember("bs_hal");
			// Visits the board first so the member counts as online there for the counts that
			// follow.
			ForumServer.Get(member, "board.aspx?boardid=2");
			Assert.Matches("<a href=\"board.aspx\\?boardid=2\">综合讨论区</a></th>\\s*<td class=\"count\">\\d+</td>", ForumServer.Get(member, "boardstat.aspx?action=lasttopicnum"));
			// [1-9] demands a nonzero first digit, so at least the member just seen must be
			// counted.
			Assert.Matches("综合讨论区</a></th>\\s*<td class=\"count\">[1-9]", ForumServer.Get(member, "boardstat.aspx?action=online"));
			Assert.Matches("<th>新手上路</th>\\s*<td class=\"count\">[1-9]", ForumServer.Get(member, "boardstat.aspx?action=onlineUserinfo"));

			Assert.Matches("会员 <b class=\"member\">[1-9]", ForumServer.Get(member, "boardulist.aspx?boardid=2"));
			// Pages 1 to 20 are fetched and the member must appear on one of them; at 18 a page
			// that reaches 360 users.
			Assert.Contains(Enumerable.Range(1, 20).Select(p => ForumServer.Get(member, "boardulist.aspx?boardid=2&page=" + p)), // 18 a page
				page => page.Contains("<a href=\"user_info.aspx?name=bs_hal\" target=\"_blank\">bs_hal</a>"));
			// Without a boardid the list comes back empty.
			Assert.Equal("", ForumServer.Get(member, "boardulist.aspx"));
		}

		[Fact]
		public void SiteListIsSortedAndAGroupAboveSevenDeletes()
		{
			using var guest = forum.NewClient();
			string byData = ForumServer.Get(guest, "appuser_collection.aspx?sort=data");
			// Sorted by data, the three sample sites appear in this order, and a guest gets no
			// recordid checkboxes.
			Assert.True(byData.IndexOf("旅行俱乐部") < byData.IndexOf("示例论坛") && byData.IndexOf("示例论坛") < byData.IndexOf("读书论坛"));
			Assert.Contains(">★★★<", byData);
			string byVersion = ForumServer.Get(guest, "appuser_collection.aspx?sort=version");
			Assert.True(byVersion.IndexOf("读书论坛") > byVersion.IndexOf("示例论坛"));
			Assert.DoesNotContain("name='recordid'", byData);

			using var member = forum.NewMember("co_ivy"); // 新手上路, group 9
			string page = ForumServer.Get(member, "appuser_collection.aspx?sort=data");
			// The first recordid on the page is used, with the rest of the form built from the
			// page by ForumServer.Hidden.
			string id = Regex.Match(page, "name='recordid' value='(\\d+)'").Groups[1].Value;
			var form = ForumServer.Hidden(page);
			// An id with extra text affects no rows; the plain id then deletes exactly one, which
			// leaves the list.
			form["recordid"] = id + ";x";
			Assert.Contains("执行完毕，0条记录受影响。", ForumServer.Post(member, "appuser_collection.aspx?sort=data", form));
			form["recordid"] = id;
			Assert.Contains("执行完毕，1条记录受影响。", ForumServer.Post(member, "appuser_collection.aspx?sort=data", form));
			Assert.DoesNotContain("value='" + id + "'", ForumServer.Get(member, "appuser_collection.aspx"));
		}

		[Fact]
		public void AnnouncementIsAddedShownEditedAndDeleted()
		{
			using var admin = forum.NewAdmin();
			using var member = forum.NewMember("an_jo");
			// The member lacks the right to post; the admin's title of a single space counts as
			// empty.
			Assert.Equal("你没有权限发布公告。", Message(ForumServer.Post(member, "announcements.aspx?action=add", Form("addnews", "1", "BoardJumpList", "0", "title", "x", "content", "y"))));
			Assert.Equal("请填写标题。", Message(ForumServer.Post(admin, "announcements.aspx?action=add", Form("addnews", "1", "BoardJumpList", "0", "title", " ", "content", "y"))));
			Assert.Equal("公告添加成功。", Message(ForumServer.Post(admin, "announcements.aspx?action=add", Form("addnews", "1", "BoardJumpList", "0", "title", "维护通知", "content", "今晚[b]维护[/b]"))));

			// Finds the announcement's newid from its title link in the admin list.
			string id = Regex.Match(ForumServer.Get(admin, "announcements.aspx?action=list"), "newid=(\\d+)\">维护通知</a>").Groups[1].Value;
			string shown = ForumServer.Get(member, "announcements.aspx?action=showone&newid=" + id);
			Assert.Contains("<h3 class=\"title\">维护通知</h3>", shown);
			Assert.Contains("今晚<b>维护</b>", shown);
			Assert.Equal("公告修改成功。", Message(ForumServer.Post(admin, "announcements.aspx?action=edit", Form("savenews", "1", "newid", id, "BoardJumpList", "2", "title", "维护改期", "content", "明晚"))));
			Assert.Contains("维护改期", ForumServer.Get(member, "announcements.aspx?action=showone&newid=" + id));

			// A chkbox value carrying SQL text is rejected as a bad parameter and deletes nothing,
			// so the plain id still deletes it afterwards.
			Assert.Equal("参数不正确", Message(ForumServer.Post(admin, "announcements.aspx?action=list", Form("chkbox", id + ") or (1=1"))));
			Assert.Equal("删除成功。", Message(ForumServer.Post(admin, "announcements.aspx?action=list", Form("chkbox", id))));
			Assert.Equal("公告已被删除。", Message(ForumServer.Get(member, "announcements.aspx?action=showone&newid=" + id)));
		}

		[Fact]
		public void HelpListsItsEntries()
		{
			using var guest = forum.NewClient();
			string help = ForumServer.Get(guest, "help.aspx");
			Assert.Contains("<h4 class=\"helpsection\">注册与登录</h4>", help);
			Assert.Contains("<a href=\"help.aspx?content=3\">如何注册成为会员？</a>", help);
			Assert.Contains("论坛元老 :", help);
			Assert.Contains("填写用户名、密码和电子邮件", ForumServer.Get(guest, "help.aspx?content=3"));
			Assert.Contains("<h4 class=\"helpsection\">", ForumServer.Get(guest, "help.aspx?content=x")); // not a number: the index
		}

		[Fact]
		public void ForumInformationFileIsWritten()
		{
			string file = Path.Combine(forum.WebRoot, "files", "localfiles", "ForumInfo.xml");
			// After the page is requested, the file must hold a forum element with these
			// attributes; the counts are only checked to be numbers.
			ForumServer.Get(forum.NewClient(), "ForumInfo.aspx");
			string xml = File.ReadAllText(file);
			Assert.Matches("<forum Type=\"Galraria 论坛\" URL=\"http://localhost/\" Users=\"\\d+\" Topics=\"\\d+\" Replies=\"\\d+\"", xml);
		}
	}
}
