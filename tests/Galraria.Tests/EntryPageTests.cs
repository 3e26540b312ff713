/*
 * Checks the forum's entry and utility pages as plain HTTP requests: signing in through
 * index1.aspx, the frame and tree pages that list boards, reopening a forum put into maintenance,
 * the environment tester and three small pages. The restart test edits settings.config under the
 * web root, waits with IndexShows until the cached settings change, and restores the saved text in
 * finally. SignIn and Restart only post their forms and return the page for the caller to assert
 * on.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 登录页与第二首页 (user_login.aspx, index1.aspx), 框架页, 树形目录, 重新开启论坛, 环境检测与小页面
	/// </summary>
	[Collection("forum")]
	public class EntryPageTests
	{
		readonly ForumServer forum;

		public EntryPageTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static string SignIn(System.Net.Http.HttpClient client, string name, string password)
		{
			// Posts the DoLogin form with savedays 0 and returns the page text whatever the
			// outcome.
			return ForumServer.Post(client, "index1.aspx", new Dictionary<string, string> { { "do_action", "DoLogin" },
				{ "name", name }, { "password", password }, { "savedays", "0" } });
		}

		[Fact]
		public void MemberSignsInAgainThroughTheLoginPage()
		{
			using var client = forum.NewMember("login_ivy");
			// Logs the new member out first so the guest versions of the pages are seen.
			ForumServer.Get(client, "user_abandon.aspx?action=logout");
			string guest = ForumServer.Get(client, "index1.aspx");
			Assert.Contains("<a href=\"board.aspx?boardid=2\">综合讨论区</a>", guest);
			Assert.Contains("name=\"do_action\" value=\"DoLogin\"", guest);

			string login = ForumServer.Get(client, "user_login.aspx");
			Assert.Contains("action=\"index1.aspx\"", login);
			Assert.Contains("name=\"savedays\"", login);
			Assert.Contains("会员名或密码不正确", SignIn(client, "login_ivy", "wrong99"));
			// An empty name and password get the same message as a wrong password.
			Assert.Contains("会员名或密码不正确", SignIn(client, "", ""));
			// Failed attempts leave the client a guest.
			Assert.Contains("您好，游客", ForumServer.Get(client, "index.aspx"));

			Assert.Contains("恭喜，您已经顺利通过登录。", SignIn(client, "login_ivy", "secret12"));
			Assert.Contains("<b class=\"username\">login_ivy</b>", ForumServer.Get(client, "index.aspx"));
			Assert.Contains("<b class=\"username\">login_ivy</b>", ForumServer.Get(client, "index1.aspx?mode=custom"));
		}

		[Fact]
		public void FramePagesAndTreeListTheBoards()
		{
			using var client = forum.NewClient();
			string frames = ForumServer.Get(client, "index_main.aspx");
			Assert.Contains("src=\"index_left.aspx\"", frames);
			Assert.Contains("src=\"index.aspx?actleft=null\"", frames);
			// actleft names the page for the main frame. It is sent URL-encoded and comes back
			// HTML-encoded in the src, with actleft=null appended.
			Assert.Contains("src=\"board.aspx?boardid=2&amp;actleft=null\"", ForumServer.Get(client, "index_main.aspx?actleft=board.aspx%3Fboardid%3D2"));

			Assert.Contains("<a href=\"board.aspx?boardid=2\" target=\"main\">综合讨论区</a>", ForumServer.Get(client, "index_left.aspx"));
			string all = ForumServer.Get(client, "leftbar.aspx");
			Assert.Contains("id=\"board1\"", all);
			Assert.Contains("id=\"board2\"", all);
			// boards limits the list to the listed ids, so board 1 is left out.
			string asked = ForumServer.Get(client, "leftbar.aspx?boards=2,3");
			Assert.Contains("id=\"board2\"", asked);
			Assert.Contains("id=\"board3\"", asked);
			Assert.DoesNotContain("id=\"board1\"", asked);
			// A list that is not numbers is rejected.
			Assert.Contains("参数错误, 请返回。", ForumServer.Get(client, "leftbar.aspx?boards=x"));

			// The tree page lists boards as script object literals with level, id, pid and name
			// fields.
			Assert.Contains("{level:1, id:2, pid:1, name:'综合讨论区'", ForumServer.Get(client, "bbstree.aspx"));
		}

		[Fact]
		public void RestartOpensTheClosedForumForTheAdministrator()
		{
			using var client = forum.NewClient();
			string settings = Path.Combine(forum.WebRoot, "files/config/settings.config");
			// The original text is kept so finally can put the file back exactly.
			string saved = File.ReadAllText(settings);
			try
			{
				// While the forum is open, the restart page says there is nothing to reopen.
				Assert.Contains("不必重新开启", ForumServer.Get(client, "restart.aspx"));
				// ServiceDown is turned on by replacing its exact attribute text in the saved
				// settings.
				File.WriteAllText(settings, saved.Replace("key=\"ServiceDown\" value=\"false\"", "key=\"ServiceDown\" value=\"true\""));
				Assert.True(IndexShows(client, "论坛正在维护"));
				Assert.Contains("name=\"adminpass\"", ForumServer.Get(client, "restart.aspx"));

				Assert.Contains("请输入管理名和密码", Restart(client, "", ""));
				Assert.Contains("管理名或密码不正确", Restart(client, "admin", "wrong99"));
				Assert.Contains("操作成功，论坛已被开启。", Restart(client, "admin", "admin888"));
				Assert.Contains("综合讨论区", ForumServer.Get(client, "index.aspx"));
			}
			finally
			{
				File.WriteAllText(settings, saved);
				// Waits for the board list to show again; the result is not asserted.
				IndexShows(client, "综合讨论区");
			}
		}

		// the settings file is watched by the cache: a change shows within a second or two
		static bool IndexShows(System.Net.Http.HttpClient client, string text)
		{
			// Up to 50 tries; the sleep in the loop's iterator runs after every failed try, so the
			// wait lasts about 5 seconds. Returns false if the text never shows.
			for (int i = 0; i < 50; i++, Thread.Sleep(100))
				if (ForumServer.Get(client, "index.aspx").Contains(text))
					return true;
			return false;
		}

		static string Restart(System.Net.Http.HttpClient client, string name, string password)
		{
			return ForumServer.Post(client, "restart.aspx?start=1", new Dictionary<string, string> { { "adminname", name }, { "adminpass", password } });
		}

		[Fact]
		public void TesterReportsItsChecks()
		{
			using var client = forum.NewClient();
			string html = ForumServer.Get(client, "tester.aspx");
			Assert.Contains("您所安装的版本为v4.", html);
			Assert.Contains("Galraria.bbs.dll", html);
			Assert.Contains("存放数据的目录已具有权限，检测通过。", html);
			Assert.Contains("请按上述红色字的说明进行操作", html);
			// After the page runs, the accessibility test file under files must hold the success
			// text.
			Assert.Contains("was successfully accessed", File.ReadAllText(Path.Combine(forum.WebRoot, "files/directory_accessibility_test.txt")));
		}

		[Fact]
		public void SmallPagesShowWhatTheirCodeMakes()
		{
			using var client = forum.NewClient();
			// yyy gives the year with at least three digits, M the month without padding and dd a
			// two-digit day.
			Assert.StartsWith(DateTime.Now.ToString("yyy-M-dd"), ForumServer.Get(client, "test.aspx"));
			Assert.Contains("<h3>mytest</h3>", ForumServer.Get(client, "mytest.aspx"));
			Assert.Contains("共 <span class=\"childs\">0</span> 个", ForumServer.Get(client, "Dv_Demo.aspx"));
		}
	}
}
