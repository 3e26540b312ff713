/*
 * Drives the circle feature end to end through its pages. Members apply for a circle at
 * ad2group.aspx, the owner adds boards and admits members through my_group_manage.aspx, and topics
 * and replies go through my_group_post.aspx. The static helpers chain in that order: NewCircle
 * returns the group id that NewBoard and Join need, and Write's result feeds TopicId, each reading
 * the ids it returns out of the HTML the server sends back. Tests that alter forum files under the
 * web root, a group strategy file or settings.config, undo the change in finally blocks.
 * CircleHomeTests covers the administrator's items for the circle home page quan.aspx.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 圈子: 申请与创建, 加入与审核, 栏目、主题与回复, 管理, 推荐, 封面, 分类与聚合页
	/// </summary>
	[Collection("forum")]
	public class CircleTests
	{
		// a 1x1 GIF, small enough for any cover or picture upload
		internal static readonly byte[] Gif = Convert.FromHexString("47494638396101000100800000000000ffffff21f90401000000002c00000000010001000002024401003b");
		readonly ForumServer forum;

		public CircleTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static string Get(HttpClient c, string path) => ForumServer.Get(c, path);

		/// <summary>
		/// Builds the form from name/value pairs taken in turn, e.g. ("a","1","b","2") sends a=1
		/// and b=2. An odd number of strings reads past the end and throws
		/// IndexOutOfRangeException, and a repeated name keeps its last value.
		/// </summary>
		static string Post(HttpClient c, string path, params string[] fields)
		{
			var form = new Dictionary<string, string>();
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			return ForumServer.Post(c, path, form);
		}

		// the circle the member applies for at ad2group.aspx, by its id
		internal static int NewCircle(HttpClient owner, string name, string type = "0")
		{
			string html = Post(owner, "ad2group.aspx?Action=NewGroup", "GroupName", name, "GroupInfo", name + "的简介", "group_typeid", type);
			Assert.Contains("恭喜，圈子申请成功。", html);
			// The id comes from the first my_group_list.aspx?GroupId= link on the success page.
			// The message is asserted first, so a refusal fails with the page text rather than a
			// parse error.
			return int.Parse(Regex.Match(html, "my_group_list\\.aspx\\?GroupId=(\\d+)").Groups[1].Value);
		}

		// the base page takes any boardid in the address for a forum board's: circle board 3 would meet
		// the hidden staff board in my_group_manage's BoardId, so the tests' circles never use it
		static int NewBoard(HttpClient owner, int group, string name)
		{
			Assert.Contains("恭喜，栏目添加成功。", Post(owner, "my_group_manage.aspx?GroupID=" + group + "&Action=AddChild", "BoardName", name, "BoardInfo", "", "IndexIMG", "", "BoardStats", "1", "NewChild", "添加"));
			// The new id is read back from the board list: the last ManageChildACE link, with
			// &amp; as it appears in HTML, is taken as the newest board.
			var ids = Regex.Matches(Get(owner, "my_group_manage.aspx?GroupID=" + group + "&Action=ManageChild"), "ManageChildACE&amp;BoardId=(\\d+)");
			int id = int.Parse(ids[ids.Count - 1].Groups[1].Value);
			// When the new board gets id 3, another board with the same name is added and its id
			// used instead. Board 3 stays in the circle unused.
			return id == 3 ? NewBoard(owner, group, name) : id;
		}

		// the member asks to join, the owner lets the newest applicant in
		static void Join(HttpClient owner, HttpClient member, int group)
		{
			// Asking to join only queues the request for the owner's approval.
			Assert.Contains("请等待圈子管理员审核", Get(member, "my_group_list.aspx?GroupId=" + group + "&Action=AddGroupMe"));
			// Approval links on the member page contain ManageUser__HAU; the last one is taken as
			// the newest applicant's.
			var pass = Regex.Matches(Get(owner, "my_group_manage.aspx?GroupID=" + group + "&Action=ManageUser"), "href=\"([^\"]*ManageUser__HAU[^\"]*)\"");
			// The href is HTML-encoded in the page, so &amp; is decoded back to & before the link
			// is requested.
			Assert.Contains("恭喜，成员资料已更新。", Get(owner, WebUtility.HtmlDecode(pass[pass.Count - 1].Groups[1].Value)));
		}

		static string Write(HttpClient c, string query, string title, string body)
		{
			// Every post through Write sends DvHtmlEditorSubmit=1. The query decides between a new
			// topic (GBoardId=…) and a reply (Action=NewRe&TopicID=…).
			return Post(c, "my_group_post.aspx?" + query, "DvHtmlEditorSubmit", "1", "title", title, "body", body);
		}

		static int TopicId(string html)
		{
			// The success message is checked before the topic id is parsed from the
			// my_group_topic.aspx link, so a refusal fails with a clear assertion.
			Assert.Contains("您已成功发表新的主题。", html);
			return int.Parse(Regex.Match(html, "my_group_topic\\.aspx\\?TopicID=(\\d+)").Groups[1].Value);
		}

		[Fact]
		public void MembersJoinACircleAndPostInIt()
		{
			using var owner = forum.NewMember("q_owner");
			using var member = forum.NewMember("q_member");
			int group = NewCircle(owner, "读书圈");
			int board = NewBoard(owner, group, "好书推荐");
			// Before joining, the member's post is refused.
			Assert.Contains("您还不是该圈子的成员，不能发帖。", Write(member, "GBoardId=" + board, "偷偷发帖", "内容"));
			Join(owner, member, group);
			// Asking again after approval gets the already-a-member message.
			Assert.Contains("您已经是该圈子的成员", Get(member, "my_group_list.aspx?GroupId=" + group + "&Action=AddGroupMe"));

			int topic = TopicId(Write(member, "GBoardId=" + board, "三体", "[b]好看[/b]"));
			Assert.Contains("您已成功发表回复。", Write(owner, "Action=NewRe&TopicID=" + topic, "", "同意"));
			// A second topic, by the owner, shows that the board index lists both authors' topics.
			TopicId(Write(owner, "GBoardId=" + board, "活着", "也好看"));
			string page = Get(member, "my_group_topic.aspx?TopicID=" + topic);
			Assert.Contains("<b>好看</b>", page);
			Assert.Contains("同意", page);
			Assert.Contains(">q_owner</a>", page);
			string list = Get(owner, "my_group_index.aspx?GBoardId=" + board + "&GroupId=" + group);
			Assert.Contains(">三体</a>", list);
			Assert.Contains(">活着</a>", list);
			Assert.Contains(">三体</a>", Get(member, "my_group_board.aspx?GBoardId=" + board));
			Assert.Contains(">好书推荐</a>", Get(member, "my_group_list.aspx?GroupId=" + group));
			Assert.Contains(">q_member</a>", Get(owner, "my_group_user.aspx?GroupId=" + group));
			// An approved member still has no management rights.
			Assert.Contains("非圈子管理员,创建人,论坛管理员没有圈子管理权限。", Get(member, "my_group_manage.aspx?GroupID=" + group + "&Action=ManageGroup"));
		}

		[Fact]
		public void OwnerLocksRecommendsAndDeletesTopics()
		{
			using var owner = forum.NewMember("q_locker");
			using var member = forum.NewMember("q_poster");
			int group = NewCircle(owner, "摄影圈");
			int board = NewBoard(owner, group, "作品");
			Join(owner, member, group);
			int mine = TopicId(Write(member, "GBoardId=" + board, "日落", "照片"));
			int hers = TopicId(Write(owner, "GBoardId=" + board, "日出", "照片"));

			// The lock goes through the board index's batch form, where OPA names the action and
			// _TopicID_ the topic.
			Post(owner, "my_group_index.aspx?GBoardId=" + board + "&GroupId=" + group, "OPA", "lock", "_TopicID_", mine.ToString(), "Submit", "执行");
			Assert.Contains("日落</a> [锁定]", Get(member, "my_group_index.aspx?GBoardId=" + board));
			// A locked topic refuses even opening the reply form.
			Assert.Contains("该主题已被锁定。", Get(member, "my_group_post.aspx?Action=NewRe&TopicID=" + mine));

			string manage = "my_group_manage.aspx?GroupID=" + group + "&Action=SetGoodArticle";
			// The Submit caption picks the target. The first recommends to the circle's own page
			// (checked on my_group_gplist.aspx), the second to the circle home page (checked on
			// hd_getquanbestpost.aspx), and each topic shows only where it was sent.
			Assert.Contains("恭喜，推荐设置成功。", Post(owner, manage, "opgroupid", mine.ToString(), "Submit", "推荐/取消推荐 => 圈子主页"));
			Assert.Contains("恭喜，推荐设置成功。", Post(owner, manage, "opgroupid", hers.ToString(), "Submit", "推荐/取消推荐 => 圈子聚合主页"));
			string circle = Get(member, "my_group_gplist.aspx?GroupId=" + group);
			Assert.Contains(">日落</a>", circle);
			Assert.DoesNotContain(">日出</a>", circle);
			string best = Get(member, "hd_getquanbestpost.aspx?groupid=" + group);
			Assert.Contains(">日出</a>", best);
			Assert.DoesNotContain(">日落</a>", best);

			// The first id="postN" on a topic page is read as that topic's post id. DelSump with
			// deltop=1 is refused for the member on the owner's topic, then succeeds for the owner
			// on the member's topic, which leaves the board index.
			string first = Regex.Match(Get(member, "my_group_topic.aspx?TopicID=" + hers), "id=\"post(\\d+)\"").Groups[1].Value;
			Assert.Contains("您没有修改或删除这个帖子的权限。", Get(member, "my_group_post.aspx?Action=DelSump&deltop=1&AnnounceID=" + first));
			first = Regex.Match(Get(owner, "my_group_topic.aspx?TopicID=" + mine), "id=\"post(\\d+)\"").Groups[1].Value;
			Assert.Contains("帖子已删除。", Get(owner, "my_group_post.aspx?Action=DelSump&deltop=1&AnnounceID=" + first));
			Assert.DoesNotContain(">日落</a>", Get(owner, "my_group_index.aspx?GBoardId=" + board));
		}

		[Fact]
		public void OwnerKeepsBoardsAndMembers()
		{
			using var owner = forum.NewMember("q_keeper");
			using var member = forum.NewMember("q_helper");
			int group = NewCircle(owner, "园艺圈");
			int full = NewBoard(owner, group, "花草");
			int empty = NewBoard(owner, group, "空栏目");
			string manage = "my_group_manage.aspx?GroupID=" + group + "&Action=";
			// Editing posts the same fields as adding, with EditChild in place of NewChild, and
			// renames the board.
			Post(owner, manage + "ManageChildACE&BoardId=" + full, "BoardName", "花草树木", "BoardInfo", "", "IndexIMG", "", "BoardStats", "1", "EditChild", "保存");
			Assert.Contains(">花草树木</a>", Get(owner, manage + "ManageChild"));
			Join(owner, member, group);
			TopicId(Write(member, "GBoardId=" + full, "月季", "开了"));
			// A board that still holds a topic cannot be deleted; the empty one can.
			Assert.Contains("该栏目下还有主题，不能删除。", Get(owner, manage + "ManageChildACD&BoardId=" + full));
			Assert.Contains("栏目已删除。", Get(owner, manage + "ManageChildACD&BoardId=" + empty));
			Assert.DoesNotContain(">空栏目</a>", Get(owner, manage + "ManageChild"));

			// Takes the GroupUserId from the first ManageUser__HAM link on the member list.
			string user = Regex.Match(Get(owner, manage + "ManageUser"), "ManageUser__HAM&amp;GroupUserId=(\\d+)").Groups[1].Value;
			Get(owner, manage + "ManageUser__HAM&GroupUserId=" + user);
			// After the HAM action the member can open the member-management page.
			Assert.Contains("<h3>成员管理</h3>", Get(member, manage + "ManageUser"));
			// HADM takes the member out again, so posting is refused as for a non-member.
			Get(owner, manage + "ManageUser__HADM&GroupUserId=" + user);
			Assert.Contains("您还不是该圈子的成员，不能发帖。", Write(member, "GBoardId=" + full, "再发", "内容"));
		}

		[Fact]
		public void OwnerUploadsACoverWithinItsLimits()
		{
			using var owner = forum.NewMember("q_cover");
			using var member = forum.NewMember("q_viewer");
			int group = NewCircle(owner, "旅行圈");
			string up = "Up_CircleLogo.aspx?GroupID=" + group;
			var none = new Dictionary<string, string>();
			// The upload carries no other form fields, only the file part named "file".
			string done = ForumServer.PostFile(owner, up, none, "file", "cover.gif", Gif, "image/gif");
			Assert.Contains("圈子封面已上传成功", done);
			string logo = Regex.Match(done, "obj.value='(\\d+_" + group + "\\.jpg)'").Groups[1].Value; // the page fills the manage form's CircleLogo
			// The saved name is digits, an underscore, the group id and .jpg, even for a GIF
			// upload, and the file must exist under uploadfaces.
			Assert.True(File.Exists(Path.Combine(forum.WebRoot, "uploadfaces", logo)), logo);
			// 26 * 1024 = 26624 zero bytes, over the 25 KB limit the message names.
			Assert.Contains("圈子封面图片必须小于25kb", ForumServer.PostFile(owner, up, none, "file", "big.gif", new byte[26 * 1024], "image/gif"));
			// An empty file counts as no file chosen.
			Assert.Contains("请先选择要上传的圈子封面图片", ForumServer.PostFile(owner, up, none, "file", "empty.gif", new byte[0], "image/gif"));
			Assert.Contains("非圈子管理员", ForumServer.PostFile(member, up, none, "file", "cover.gif", Gif, "image/gif"));

			// Saving the group form with CircleLogo set to the stored name makes the circle page
			// show that image.
			Assert.Contains("恭喜，圈子资料修改成功。", Post(owner, "my_group_manage.aspx?GroupID=" + group + "&Action=EditGroup", "GroupName", "旅行圈", "CircleLogo", logo,
				"GroupInfo", "去远方", "AppUserName", "q_cover", "Stats", "1", "Locked", "0", "viewflag", "1", "SaveGroup", "保存"));
			Assert.Contains("src=\"uploadfaces/" + logo + "\"", Get(member, "my_group_list.aspx?GroupId=" + group));
		}

		// settings.config is cached until the file changes: wait (bounded) until the forum sees the change
		void SetCircleSwitch(HttpClient client, string value, string expect)
		{
			string file = Path.Combine(forum.WebRoot, "files", "config", "settings.config");
			// Rewrites only the CircleSwitch value in place and keeps the rest of the file as
			// read.
			File.WriteAllText(file, Regex.Replace(File.ReadAllText(file), "key=\"CircleSwitch\" value=\"\\w+\"", "key=\"CircleSwitch\" value=\"" + value + "\""));
			// Polls up to 100 times, 200 ms apart, about 20 seconds, until my_group_create.aspx
			// shows the expected text. On timeout it returns without failing, so callers assert
			// afterwards.
			for (int i = 0; i < 100 && !Get(client, "my_group_create.aspx").Contains(expect); i++)
				Thread.Sleep(200);
		}

		[Fact]
		public void CirclesAreCreatedAsTheSettingsAllow()
		{
			using var member = forum.NewMember("q_applier");
			// The strategy file for board 0 and group 9 is a copy of group 9's rights with one
			// flag changed. It is deleted in finally so later tests see the default rights again.
			string strategy = Path.Combine(forum.WebRoot, "files", "localfiles", "board_id-0-usergroups_id-9.xml");
			// Lines are split on \r\n, and the second line holds the rights separated by ';'.
			var lines = File.ReadAllText(Path.Combine(forum.WebRoot, "files", "localfiles", "usergroups_pop_9.xml")).Split("\r\n");
			var rights = lines[1].Split(';');
			rights[53] = "0"; // may create circles
			lines[1] = string.Join(";", rights);
			File.WriteAllText(strategy, string.Join("\r\n", lines));
			try
			{
				Assert.Contains("当前设置不允许创建圈子。", Get(member, "ad2group.aspx"));
			}
			finally
			{
				File.Delete(strategy);
			}
			// With the file gone, the same member can create a circle.
			int circle = NewCircle(member, "美食圈");
			// A second circle for the same member is refused.
			Assert.Contains("一个用户只能添加一个圈子。", Post(member, "ad2group.aspx?Action=NewGroup", "GroupName", "第二个", "GroupInfo", "x", "group_typeid", "0"));

			string create = "my_group_create.aspx?act=newGroup";
			// my_group_create.aspx makes a circle for the named AppUserName. An unknown name is
			// reported, and a user who already owns a circle is refused.
			Assert.Contains("用户(nobody_here)不存在。", Post(member, create, "GroupName", "代建", "GroupInfo", "x", "AppUserName", "nobody_here", "Stats", "1", "ViewFlag", "1"));
			Assert.Contains("一个用户只能添加一个圈子", Post(member, create, "GroupName", "代建", "GroupInfo", "x", "AppUserName", "q_applier", "Stats", "1", "ViewFlag", "1"));
			// Registers q_other only so the name exists as a new owner; its client is disposed at
			// once.
			forum.NewMember("q_other").Dispose();
			string done = Post(member, create, "GroupName", "代建圈", "GroupInfo", "x", "AppUserName", "q_other", "Stats", "1", "ViewFlag", "1");
			Assert.Contains("恭喜，圈子申请成功。", done);
			try
			{
				// Switched off, the creation page reports the feature closed. The finally switches
				// it back on and waits for the form label, so later tests find circles open.
				SetCircleSwitch(member, "false", "圈子功能未开放！");
				Assert.Contains("圈子功能未开放！", Get(member, "my_group_create.aspx"));
				// With the switch off, even the owner's management action is refused.
				Assert.Contains("圈子功能未开放！", Post(member, "my_group_manage.aspx?GroupID=" + circle + "&Action=AddChild", "BoardName", "关闭时的栏目", "BoardInfo", "", "IndexIMG", "", "BoardStats", "1", "NewChild", "添加"));
			}
			finally
			{
				SetCircleSwitch(member, "true", "圈子名称：");
			}
		}

		[Fact]
		public void CircleTypesListTheirCircles()
		{
			using var member = forum.NewMember("q_typer");
			// An ordinary member uses the type admin page here; adding the same name twice is
			// refused.
			Assert.Contains("添加成功。", Post(member, "quan_admin_type.aspx?action=addnew", "type_title", "运动"));
			Assert.Contains("此分类名已存在", Post(member, "quan_admin_type.aspx?action=addnew", "type_title", "运动"));
			// The type id comes from the quan_1.aspx link whose text is the type name.
			string type = Regex.Match(Get(member, "quan_admin_type.aspx"), "quan_1\\.aspx\\?typeid=(\\d+)\">运动<").Groups[1].Value;
			Assert.Contains("分类修改成功。", Post(member, "quan_admin_type.aspx?action=edit&id=" + type, "type_title", "运动健身"));
			// The circle is filed under the renamed type, whose list page then uses the new name
			// in its title.
			int group = NewCircle(member, "跑步圈", type);
			string list = Get(member, "quan_1.aspx?typeid=" + type);
			Assert.Contains("<title>运动健身", list);
			Assert.Contains(">跑步圈</a>", list);
			// A keyword filter keeps the circle only when its name matches.
			Assert.Contains(">跑步圈</a>", Get(member, "quan_1.aspx?typeid=" + type + "&keyword=跑步"));
			Assert.DoesNotContain(">跑步圈</a>", Get(member, "quan_1.aspx?typeid=" + type + "&keyword=游泳"));
			Assert.Contains(">跑步圈</a>", Get(member, "quan_1.aspx")); // no type: every circle
			// A type in use cannot be deleted, so it stays after the test.
			Assert.Contains("目前已有圈子使用此分类，无法删除。", Get(member, "quan_admin_type.aspx?delete_id=" + type));
			Assert.Contains("href=\"ad2group.aspx\">申请圈子</a>", Get(member, "hd_quan_2.aspx"));
		}
	}

	/// <summary>
	/// 圈子聚合首页: 管理员在后台 (admin_login.aspx 登录后) 设置首页项目, quan.aspx 显示
	/// </summary>
	[Collection("forum")]
	public class CircleHomeTests
	{
		readonly ForumServer forum;

		public CircleHomeTests(ForumServer forum)
		{
			this.forum = forum;
		}

		[Fact]
		public void AdministratorSetsTheCircleHomeItems()
		{
			using var member = forum.NewMember("q_home");
			// A plain member is refused the module page.
			Assert.Contains("你不是管理员", ForumServer.Get(member, "quan_admin_index.aspx?modle=9"));
			using var admin = forum.NewAdmin();
			// The client from NewAdmin also signs in at admin_login.aspx before the module 9 form
			// appears.
			ForumServer.Post(admin, "admin_login.aspx", new Dictionary<string, string> { { "do_action", "do_admin_login" }, { "admin", "admin" }, { "password", "admin888" } });
			Assert.Contains("name=\"sub_module9\"", ForumServer.Get(admin, "quan_admin_index.aspx?modle=9"));
			// Fields for module 9: a description, two link slots with the second cleared, a link
			// target for the uploaded picture, and sub_module9 as the save button.
			var items = new Dictionary<string, string> { { "desc_top1", "欢迎来到圈子聚合" }, { "links_2", "<a href=\"quan_1.aspx?typeid=1\">热门分类</a>" }, { "links_3", "" }, { "uppic_1_link", "ad2group.aspx" }, { "sub_module9", "保存" } };
			// The picture travels as the uppic_1 file part alongside these fields.
			ForumServer.PostFile(admin, "quan_admin_index.aspx?modle=9", items, "uppic_1", "home.gif", CircleTests.Gif, "image/gif");
			CircleTests.NewCircle(member, "聚合圈");
			string home = ForumServer.Get(member, "quan.aspx");
			Assert.Contains("欢迎来到圈子聚合", home);
			Assert.Contains(">热门分类</a>", home);
			// The home page wraps the picture in the uppic_1_link address and serves it from
			// uploadfiles as a .gif.
			Assert.Matches("<a href=\"ad2group.aspx\"><img class=\"uppic\" src=\"uploadfiles/[^\"]+\\.gif\"", home);
			Assert.Contains(">聚合圈</a>", home);
		}
	}
}
