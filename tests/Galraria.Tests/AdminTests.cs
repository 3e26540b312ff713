/*
 * Tests drive the console's sign-in, category and board pages, and check that their changes show
 * on the public pages. AddBoard, Alter and Move wrap the board forms and links, and each new
 * board's id is read back from the board list. BoardNames turns a list page into board names in
 * page order, so sorting is checked by positions in that array. Members signed in through the
 * fixture post topics and open boards to show that rights, review schemes and moderation take
 * effect. One test writes a per-board group rights file into the web root and deletes it in a
 * finally block.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 后台: 登录 (admin_login), 框架、菜单与首页, 分类, 版面的添加、修改、排序、权限、审核方案、清理与删除
	/// </summary>
	[Collection("forum")]
	public class AdminTests
	{
		/// <summary>
		/// Shared server handed in through the constructor.
		/// </summary>
		readonly ForumServer forum;

		public AdminTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// a board added under parent through admin_board_add, its id read from the board list
		static int AddBoard(HttpClient admin, string name, string parent = "1")
		{
			// The whole add form is sent; the success check makes a failed add stop here instead
			// of at a later step.
			Assert.Contains("添加成功", ForumServer.PostBack(admin, "admin/admin_board_add.aspx", "boardtype", name, "parentboard", parent,
				"readme", name + "的说明", "aliasname", "", "boardmaster", "", "indeximg", "", "rules", "", "adsList", "0", "BoardSettingIdList", "2", "boardckeck", "0"));
			// The name is escaped for the regex, an optional </b> is allowed after it, and the
			// first edit link after it gives the id; int.Parse throws when the board is not
			// listed.
			return int.Parse(Regex.Match(ForumServer.Get(admin, "admin/admin_board_list.aspx"), Regex.Escape(name) + "(?:</b>)?</span>(?:.|\\n)*?admin_board_alter\\.aspx\\?boardid=(\\d+)").Groups[1].Value);
		}

		static string Alter(HttpClient admin, int board, string name, string parent, string check = "0")
		{
			// check is sent as boardckeck: "0" by default, or a review scheme's id to put the
			// board under that scheme.
			return ForumServer.PostBack(admin, "admin/admin_board_alter.aspx?boardid=" + board, "boardtype", name, "parentboard", parent, "readme", "改过的说明",
				"aliasname", "", "boardmaster", "", "indeximg", "", "rules", "", "adsList", "0", "BoardList", "2", "boardckeck", check);
		}

		// the board list's link that moves the board up (0) or down (1)
		static string Move(HttpClient admin, int board, string action)
		{
			string list = ForumServer.Get(admin, "admin/admin_board_list.aspx");
			// Takes the whole link up to its closing quote and turns &amp; back into & so the URL
			// can be requested; it is relative to admin/.
			return Regex.Match(list, "admin_board_list\\.aspx\\?boardid=" + board + "&amp;action=" + action + "[^\"]*").Value.Replace("&amp;", "&");
		}

		static string PostTopic(HttpClient client, int board, string title)
		{
			// Posts the topic form with a body made from the title.
			return ForumServer.PostBack(client, "board_addtopic.aspx?boardid=" + board, "title", title, "body", title + "的内容");
		}

		static string[] BoardNames(string listHtml)
		{
			var names = new List<string>();
			// Skips the optional <b> and the leading full-width spaces, | and － that indent child
			// boards, then captures the name up to the next tag.
			foreach (Match m in Regex.Matches(listHtml, "boardtype_\\d+\">(?:<b>)?[　|－]*([^<]+)"))
				names.Add(m.Groups[1].Value);
			return names.ToArray();
		}

		[Fact]
		public void AdministratorSignsInToTheConsoleOthersAreRefused()
		{
			using var guest = forum.NewClient();
			// A guest is told to sign in to the forum first, and console pages refuse
			// non-administrators.
			Assert.Contains("请先登录论坛", ForumServer.Get(guest, "admin_login.aspx"));
			Assert.Contains("你不是管理员", ForumServer.Get(guest, "admin/admin_board_list.aspx"));

			using var member = forum.NewMember("adm_nobody");
			Assert.Contains("请先使用具有管理员身份的注册账号登录论坛", ForumServer.Get(member, "admin_login.aspx"));
			// The console sign-in form posted directly, with the administrator's name and
			// password.
			var signIn = new Dictionary<string, string> { { "do_action", "do_admin_login" }, { "admin", "admin" }, { "password", "admin888" } };
			// A member who is not an administrator fails even with the right password.
			Assert.Contains("登录失败", ForumServer.Post(member, "admin_login.aspx", signIn));
			Assert.Contains("你不是管理员", ForumServer.Get(member, "admin/index.aspx"));

			using var admin = forum.NewAdmin();
			// NewAdmin is signed in to the forum but not to the console: the login page asks for
			// the password and console pages ask for console sign-in.
			Assert.Contains("name=\"password\"", ForumServer.Get(admin, "admin_login.aspx"));
			Assert.Contains("请先登录论坛后台管理", ForumServer.Get(admin, "admin/admin_menu.aspx"));
			// A wrong password fails and the console stays closed.
			signIn["password"] = "wrong888";
			Assert.Contains("登录失败", ForumServer.Post(admin, "admin_login.aspx", signIn));
			Assert.Contains("请先登录论坛后台管理", ForumServer.Get(admin, "admin/index.aspx"));
			signIn["password"] = "admin888";
			// The right password answers with the frameset holding the menu and the console home.
			string console = ForumServer.Post(admin, "admin_login.aspx", signIn);
			Assert.Contains("src=\"admin_menu.aspx\"", console);
			Assert.Contains("src=\"admin_readme.aspx\"", console);
			string menu = ForumServer.Get(admin, "admin/admin_menu.aspx");
			Assert.Contains("<span id=\"adminname\">admin</span>", menu);
			Assert.Contains("href=\"admin_board_list.aspx\"", menu);
			string readme = ForumServer.Get(admin, "admin/admin_readme.aspx");
			Assert.Contains("后台管理系统 - 后台首页", readme);
			// The console home shows nonzero board and member counts.
			Assert.Matches("id=\"dv_boards\">[1-9]\\d*<", readme);
			Assert.Matches("id=\"dv_users\">[1-9]\\d*<", readme);
		}

		[Fact]
		public void CategoriesAreAddedRenamedAndSorted()
		{
			using var admin = forum.NewConsoleAdmin();
			Assert.Contains("新分类已添加成功", ForumServer.PostBack(admin, "admin/admin_category_add.aspx", "categoryname", "分类甲"));
			// A second category with the same name is refused.
			Assert.Contains("这个分类名称已经存在", ForumServer.PostBack(admin, "admin/admin_category_add.aspx", "categoryname", "分类甲"));
			// The category's id is read from its option on the rename page.
			string id = Regex.Match(ForumServer.Get(admin, "admin/admin_category_alter.aspx"), "value=\"(\\d+)\">分类甲<").Groups[1].Value;
			Assert.Contains("分类名已修改成功", ForumServer.PostBack(admin, "admin/admin_category_alter.aspx", "categories", id, "categoryname", "分类乙", "alter", "修改"));
			// The renamed category gets sort number 0 and the seeded category 1 gets "x"; the bad
			// value is left unchanged and reported as one unmodified number.
			string sorted = ForumServer.PostBack(admin, "admin/admin_category_sort.aspx", "_CategoryItem_" + id, "0", "_CategoryItem_1", "x");
			Assert.Contains("有1个分类排序号未被修改", sorted);
			// With sort number 0 the renamed category is first, at name_0.
			Assert.Equal("分类乙", Regex.Match(sorted, "name_0\">([^<]*)<").Groups[1].Value);
		}

		[Fact]
		public void BoardIsAddedEditedSortedMovedAndTakesTopics()
		{
			using var admin = forum.NewConsoleAdmin();
			// Parent "0" makes a top-level board; the next board is its child.
			int top = AddBoard(admin, "后台一级版面", "0");
			int board = AddBoard(admin, "后台新版面", top.ToString());
			// The same name under the same parent is refused.
			Assert.Contains("这个版面名称已经存在", ForumServer.PostBack(admin, "admin/admin_board_add.aspx?parentboardid=" + top, "boardtype", "后台新版面", "parentboard", top.ToString(),
				"readme", "", "aliasname", "", "boardmaster", "", "indeximg", "", "rules", "", "adsList", "0", "BoardSettingIdList", "2", "boardckeck", "0"));

			using var member = forum.NewMember("adm_poster");
			// A member can post in the new board and sees the topic on its page.
			Assert.Contains("您已成功发表新的主题", PostTopic(member, board, "新版面的第一帖"));
			Assert.Contains("新版面的第一帖", ForumServer.Get(member, "board.aspx?boardid=" + board));

			// renamed and moved under the seeded category (sort number 1), then first there by its own sort number
			Assert.Contains("修改成功", Alter(admin, board, "后台改名版面", "1"));
			// The board's own sort number is set to 1 after moving it.
			string sorted = ForumServer.PostBack(admin, "admin/admin_board_sort.aspx", "_BoardItem_" + board, "1");
			Assert.Contains("版面已按新规则排序", sorted);
			var names = BoardNames(sorted);
			// The renamed board comes right after the seeded category in the sorted list.
			Assert.Equal("后台改名版面", names[System.Array.IndexOf(names, "默认分类") + 1]);
			// the top-level board goes up before the seeded category and down again
			names = BoardNames(ForumServer.Get(admin, "admin/" + Move(admin, top, "0")));
			// Action 0 moves the top-level board up, past the seeded category.
			Assert.True(System.Array.IndexOf(names, "后台一级版面") < System.Array.IndexOf(names, "默认分类"));
			names = BoardNames(ForumServer.Get(admin, "admin/" + Move(admin, top, "1")));
			Assert.True(System.Array.IndexOf(names, "后台一级版面") > System.Array.IndexOf(names, "默认分类"));

			// the home page caches its board list for up to about 30 seconds
			string home = ForumServer.Get(member, "index.aspx");
			// Polls up to 20 times, 2 seconds apart, until the home page shows the renamed board.
			for (int i = 0; i < 20 && !home.Contains("后台改名版面"); i++)
			{
				System.Threading.Thread.Sleep(2000);
				home = ForumServer.Get(member, "index.aspx");
			}
			// The board's row must appear inside category1's table, before that table ends.
			Assert.Matches("id=\"category1\">(?:(?!</table>)(?:.|\\n))*id=\"board" + board + "\"", home);

			// the staff board, moved under another board and back, keeps its browse requirement
			string MoveStaffBoard(string parent) => ForumServer.PostBack(admin, "admin/admin_board_alter.aspx?boardid=3", "boardtype", "管理区", "parentboard", parent,
				"readme", "管理人员的版面", "aliasname", "", "boardmaster", "", "indeximg", "", "rules", "", "adsList", "0", "BoardList", "2", "boardckeck", "0", "IsHidden", "on");
			Assert.Contains("修改成功", MoveStaffBoard("2"));
			// A fresh guest is refused the staff board's archive page while it sits under board 2.
			Assert.Contains("你没有权限进入该版面。", ForumServer.Get(forum.NewClient(), "archiver/xml/board.aspx?boardid=3"));
			// The staff board is put back under board 1.
			Assert.Contains("修改成功", MoveStaffBoard("1"));
		}

		[Fact]
		public void GroupRightsInABoardTakeEffectUntilRemoved()
		{
			using var admin = forum.NewConsoleAdmin();
			int board = AddBoard(admin, "后台权限版面");
			string roles = "admin/admin_boardrole_list.aspx?boardid=" + board;
			// Adds group 9's row to the board's role list.
			Assert.Contains("添加成功", ForumServer.PostBack(admin, roles, "rolelist", "9", "add", "添加"));
			// The role's id is read from its strategy link.
			string role = Regex.Match(ForumServer.Get(admin, roles), "admin_board_strategy\\.aspx\\?roleid=(\\d+)").Groups[1].Value;
			string strategy = "admin/admin_board_strategy.aspx?roleid=" + role + "&boardid=" + board;
			// New topics are switched off for the group, with the other rights on and limits of
			// 50.
			Assert.Contains("保存修改成功", ForumServer.PostBack(admin, strategy, "AllowAccess", "1", "AllowNewTopic", "0", "AllowNewReply", "1", "AllowNewVote", "1",
				"AllowQuote", "1", "AllowUpload", "1", "BrowseRequireLimit", "50", "BrowseMoneyLimit", "50", "AllowHide", "1", "AllowCode", "1", "AllowFlash", "1",
				"AllowMedia", "1", "AllowElite", "1", "AllowVote", "1"));
			// The saved limit shows on the strategy page again.
			Assert.Contains("value=\"50\"", ForumServer.Get(admin, strategy));
			using var member = forum.NewMember("adm_newbie"); // 新手上路 (group 9)
			// The group-9 member is refused the new-topic page in this board.
			Assert.Contains("没有权限", ForumServer.Get(member, "board_addtopic.aspx?boardid=" + board));

			// Once the role row is deleted the group's default rights apply again and the member
			// can post.
			Assert.Contains("删除成功", ForumServer.PostBack(admin, roles, "ids", role, "submit", "提 交"));
			Assert.Contains("您已成功发表新的主题", PostTopic(member, board, "去掉权限之后"));
		}

		[Fact]
		public void ReviewSchemeIsWrittenAndTurnsReviewOnForItsBoard()
		{
			using var admin = forum.NewConsoleAdmin();
			int board = AddBoard(admin, "后台审核版面");
			using var early = forum.NewMember("adm_early");
			// Posted before review is turned on, so it stays visible later.
			Assert.Contains("您已成功发表新的主题", PostTopic(early, board, "审核之前的主题"));

			// A scheme without a name is refused.
			Assert.Contains("请输入审核名称", ForumServer.Post(admin, "admin/admin_board_check.aspx?Id=-1&action=new",
				new Dictionary<string, string> { { "settings_name", "" }, { "Submit", "保存" } }));
			// Id=-1 with action=new makes a new scheme with review on for new topics and replies.
			Assert.Contains("操作成功", ForumServer.Post(admin, "admin/admin_board_check.aspx?Id=-1&action=new", new Dictionary<string, string> {
				{ "settings_name", "后台全审" }, { "visenable", "1" }, { "checkaney", "1" }, { "newtopic", "1" }, { "newreply", "1" }, { "Submit", "保存" } }));
			// The scheme id is the uid span of the row that names 后台全审, matched without leaving
			// the row.
			string scheme = Regex.Match(ForumServer.Get(admin, "admin/admin_board_check.aspx"), "uid_\\d+\">(\\d+)</span>(?:(?!</tr>)(?:.|\\n))*后台全审").Groups[1].Value;
			Assert.Contains("name=\"visenable\" value=\"1\" checked", ForumServer.Get(admin, "admin/admin_board_check.aspx?Id=" + scheme + "&action=new"));
			// The scheme id goes in as the board's review setting.
			Assert.Contains("修改成功", Alter(admin, board, "后台审核版面", "1", scheme));

			using var member = forum.NewMember("adm_reviewed");
			Assert.Contains("您已成功发表新的主题", PostTopic(member, board, "审核之后的主题"));
			string list = ForumServer.Get(member, "board.aspx?boardid=" + board);
			Assert.Contains("审核之前的主题", list);
			// The topic posted after review was turned on waits for review and is not listed; the
			// earlier one stays.
			Assert.DoesNotContain("审核之后的主题", list);
		}

		[Fact]
		public void BoardIsEmptiedThenDeleted()
		{
			using var admin = forum.NewConsoleAdmin();
			int board = AddBoard(admin, "后台清理版面");
			using var one = forum.NewMember("adm_cleaner1");
			using var two = forum.NewMember("adm_cleaner2"); // one topic each: members post at most every 3 seconds
			Assert.Contains("您已成功发表新的主题", PostTopic(one, board, "清理主题甲"));
			Assert.Contains("您已成功发表新的主题", PostTopic(two, board, "清理主题乙"));

			string page = "admin/admin_board_removetopic.aspx?boardid=" + board;
			// The topic's id is read from its link on the cleaning page.
			string topic = Regex.Match(ForumServer.Get(admin, page), "topicid=(\\d+)\">清理主题甲<").Groups[1].Value;
			// Deletes only the ticked topic.
			string left = ForumServer.PostBack(admin, page, "allchkbox", topic, "delonly", "删除选中的主题");
			Assert.Contains("共删除1条主题", left);
			Assert.DoesNotContain("清理主题甲", left);
			Assert.Contains("清理主题乙", left);
			// The removal page counts the one topic left.
			Assert.Contains("这个版面下有1个主题", ForumServer.Get(admin, "admin/admin_board_remove.aspx?boardid=" + board));
			// delall deletes the rest of the board's topics.
			Assert.Contains("成功删除该版面下1条主题", ForumServer.PostBack(admin, page, "delall", "删除版面的全部主题"));

			// The now empty board is deleted.
			Assert.Contains("该版面已被删除", ForumServer.PostBack(admin, "admin/admin_board_remove.aspx?boardid=" + board));
			Assert.DoesNotContain("后台清理版面", ForumServer.Get(admin, "admin/admin_board_list.aspx"));
		}

		[Fact]
		public void ChildBoardMovesOneStepUpOrDownAndStopsAtTheEnds()
		{
			using var admin = forum.NewConsoleAdmin();
			// A top-level board with four children, added in this order, so the sort order starts
			// as 甲, 乙, 丙, 丁.
			int root = AddBoard(admin, "排序分类", "0");
			var ids = new Dictionary<string, int>();
			foreach (string name in new[] { "排序甲", "排序乙", "排序丙", "排序丁" })
				ids[name] = AddBoard(admin, name, root.ToString());
			string[] Children(string html)
			{
				var names = BoardNames(html);
				// The four child names right after the parent, taken with a range slice.
				return names[(System.Array.IndexOf(names, "排序分类") + 1)..(System.Array.IndexOf(names, "排序分类") + 5)];
			}
			// Moving 丁 up swaps it with 丙.
			Assert.Equal(new[] { "排序甲", "排序乙", "排序丁", "排序丙" }, Children(ForumServer.Get(admin, "admin/" + Move(admin, ids["排序丁"], "0"))));
			// Moving 甲 down swaps it with 乙.
			Assert.Equal(new[] { "排序乙", "排序甲", "排序丁", "排序丙" }, Children(ForumServer.Get(admin, "admin/" + Move(admin, ids["排序甲"], "1"))));
			// 乙 is now first, so moving it up leaves the order as it was.
			Assert.Equal(new[] { "排序乙", "排序甲", "排序丁", "排序丙" }, Children(ForumServer.Get(admin, "admin/" + Move(admin, ids["排序乙"], "0"))));
			// 丙 is last, so moving it down changes nothing.
			Assert.Equal(new[] { "排序乙", "排序甲", "排序丁", "排序丙" }, Children(ForumServer.Get(admin, "admin/" + Move(admin, ids["排序丙"], "1"))));
		}

		[Fact]
		public void ModeratorTicksTopicsOnTheBoardPageAndActsOnThem()
		{
			using var admin = forum.NewConsoleAdmin();
			int board = AddBoard(admin, "版主工具版面");
			using var first = forum.NewMember("tool_ann");
			using var second = forum.NewMember("tool_ben");
			Assert.Contains("您已成功发表新的主题", PostTopic(first, board, "工具甲"));
			Assert.Contains("您已成功发表新的主题", PostTopic(second, board, "工具乙"));
			string page = "board.aspx?boardid=" + board;
			string member = ForumServer.Get(first, page);
			// A plain member's board page has neither the action list nor the topic boxes.
			Assert.DoesNotContain("name=\"event\"", member);
			Assert.DoesNotContain("name=\"chkbox\"", member);

			string list = ForumServer.Get(admin, page);
			int a = int.Parse(Regex.Match(list, "topicid=(\\d+)\">工具甲<").Groups[1].Value), b = int.Parse(Regex.Match(list, "topicid=(\\d+)\">工具乙<").Groups[1].Value);
			// The manage form's action is posted to directly by Act and later by the pinning
			// member.
			string action = Regex.Match(list, "<form id=\"manage\" method=\"post\" action=\"([^\"]+)\"").Groups[1].Value;
			// the manager's form as a browser sends it: the chosen action and each ticked topic's box
			string Act(string word, params int[] ticked)
			{
				// The event value is the option whose text is the given word; an unknown word
				// sends an empty value.
				var form = new List<KeyValuePair<string, string>> { new("event", Regex.Match(list, "<option value=\"(\\w+)\">" + word + "</option>").Groups[1].Value) };
				foreach (int topic in ticked)
				{
					// Each ticked topic must have a box on the page before it is sent.
					Assert.Contains("name=\"chkbox\" value=\"" + topic + "\"", list);
					form.Add(new("chkbox", topic.ToString()));
				}
				string answer = ForumServer.Post(admin, action, form);
				// The page is read again after each action so Order and the next Act see the new
				// state.
				list = ForumServer.Get(admin, page);
				return answer;
			}
			// Topic ids in the order their rows appear on the board page.
			int[] Order() => Regex.Matches(list, "id=\"topic(\\d+)\"").Select(m => int.Parse(m.Groups[1].Value)).ToArray();

			// Recommending both topics queues them on the console's recommendation page.
			Assert.Contains("操作成功！有2个主题被推荐，等待管理员审核", Act("推荐", a, b));
			string waiting = ForumServer.Get(admin, "admin/admin_commend.aspx");
			Assert.Contains("topicid=" + a + "\"", waiting);
			Assert.Contains("topicid=" + b + "\"", waiting);

			Assert.Contains("有1个主题被锁定", Act("锁定", a));
			// The locked topic's first cell shows the lock icon.
			Assert.Matches("id=\"topic" + a + "\">\\s*<td>[^\\n]*alt=\"锁定主题\"", list);
			// Replies to the locked topic are refused.
			Assert.Contains("此主题已经被锁，你不能对它发表回帖。", ForumServer.Get(second, "topic_addreply.aspx?topicid=" + a));

			// Before sinking, b is listed above a; sinking b puts it below a, and pinning b brings
			// it back to the top.
			Assert.Equal(new[] { b, a }, Order());
			Assert.Contains("有1个主题被沉底", Act("沉底", b));
			Assert.Equal(new[] { a, b }, Order());
			Assert.Contains("有1个主题被置顶", Act("置顶", b));
			Assert.Equal(new[] { b, a }, Order());
			// An action with no ticked topic is refused.
			Assert.Contains("参数错误，请选择要管理的主题！", Act("锁定"));

			// a member whose group may only pin topics here sees the tools and is refused the actions it may not take
			string strategy = Path.Combine(forum.WebRoot, "files", "localfiles", "board_id-" + board + "-usergroups_id-9.xml");
			// Group 9's rights file is copied; its lines are split on CRLF, and the second line
			// holds the rights separated by semicolons.
			var lines = File.ReadAllText(Path.Combine(forum.WebRoot, "files", "localfiles", "usergroups_pop_9.xml")).Split("\r\n");
			var rights = lines[1].Split(';');
			rights[40] = "1"; // 置顶
			lines[1] = string.Join(";", rights);
			// Written as the board's own rights for group 9, so only this board changes.
			File.WriteAllText(strategy, string.Join("\r\n", lines));
			try
			{
				using var pinner = forum.NewMember("tool_cal");
				Assert.Contains("name=\"event\"", ForumServer.Get(pinner, page));
				// The member sees the tools but is refused masking and pushing a topic down.
				Assert.Contains("您当前没有单帖屏蔽的权限", ForumServer.Post(pinner, action, ForumServer.Form("event", "mask", "chkbox", a.ToString())));
				Assert.Contains("您当前没有提升帖子的权限", ForumServer.Post(pinner, action, ForumServer.Form("event", "go_down", "chkbox", a.ToString())));
			}
			finally
			{
				// Deleted in finally so later requests see the group's default rights even if an
				// assertion failed.
				File.Delete(strategy);
			}
		}
	}
}
