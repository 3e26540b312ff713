/*
 * Tests drive the console's site pages over HTTP against the shared ForumServer. Each test signs
 * in a console administrator and calls pages through ForumServer.Get, PostBack, Post or PostFile,
 * then checks the returned HTML for the page's own messages. Ids of new records are read from list
 * pages with regexes and fed into later edit and delete requests, so the steps within a test must
 * run in order. Pages whose data the home page caches are checked through FreshHome, which empties
 * every cache item before reading the home page. Names made here carry an as_ prefix to keep them
 * apart from other tests' records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 后台的论坛设置与数据: 友情链接、随机广告、缓存、自定义标签与模板、数据修复与统计、搜索引擎来访、
	/// 功能搜索、采集新闻、上传图片、版面广告方案 (要求注册授权)
	/// </summary>
	[Collection("forum")]
	public class AdminSiteTests
	{
		/// <summary>
		/// Bytes of an image used as upload content: the downloaded file is compared byte for byte
		/// with this array, and the same bytes sent under a .txt name exercise the type check.
		/// </summary>
		static readonly byte[] Pixel = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs=");
		/// <summary>
		/// Shared server handed in through the constructor; gives signed-in clients, the web root
		/// and the request helpers' base.
		/// </summary>
		readonly ForumServer forum;

		public AdminSiteTests(ForumServer forum)
		{
			this.forum = forum;
		}

		/// <summary>
		/// The url ends in the sort number so each link gets a distinct address. The sort number is
		/// sent as given, so a value such as "x" reaches the page's integer check. Returns the page
		/// HTML after the post.
		/// </summary>
		static string AddLink(HttpClient admin, string text, string sortid)
		{
			return ForumServer.PostBack(admin, "admin/admin_friendlink.aspx", "text", text, "url", "http://www.example.com/" + sortid,
				"logo", "", "sortid", sortid, "mwidth", "88", "mheight", "31");
		}

		// the home page keeps its data (friend links, figures) for some seconds; the console's cache page, whose items
		// all come checked, clears them at once
		static string FreshHome(HttpClient admin)
		{
			// Each checkbox value on the cache page names one cache item; all of them are gathered
			// so the post removes every item at once.
			var items = new List<string>();
			foreach (Match m in Regex.Matches(ForumServer.Get(admin, "admin/admin_cache_remove.aspx"), "name='senditems' value='([^']*)'"))
				items.Add(m.Groups[1].Value);
			// When the page lists no items nothing is posted, because a post without items only
			// answers that none were removed and the assertion would fail.
			if (items.Count > 0)
				Assert.Contains("个缓存项已被删除", ForumServer.PostBack(admin, "admin/admin_cache_remove.aspx", "senditems", string.Join(",", items)));
			// Read after clearing, so the home page is rebuilt from the current data.
			return ForumServer.Get(admin, "index.aspx");
		}

		[Fact]
		public void AFriendLinkIsAddedEditedShownOnTheHomePageAndDeleted()
		{
			using var admin = forum.NewConsoleAdmin();
			// A sort number that is not an integer is refused before any link is stored.
			Assert.Contains("排序号必须是一个整数", AddLink(admin, "坏链接", "x"));
			AddLink(admin, "友情站点", "7");
			string list = ForumServer.Get(admin, "admin/admin_friendlink.aspx");
			// The lazy match crosses line breaks from the link's name to the first edit link after
			// it and takes its item id; it is empty when the name is missing, which the next
			// assertion catches.
			string item = Regex.Match(list, ">友情站点</span>(?:.|\\n)*?admin_friendlink_alter\\.aspx\\?item=(\\d+)").Groups[1].Value;
			Assert.NotEqual("", item);
			Assert.Contains("<a href=\"http://www.example.com/7\" target=\"_blank\">友情站点</a>", FreshHome(admin));
			// Reading the home page refilled the friend-link cache, so the cache page lists that
			// item again.
			Assert.Contains("value='ForumCaching::IndexFriendLinks'", ForumServer.Get(admin, "admin/admin_cache_remove.aspx"));

			Assert.Contains("value=\"友情站点\"", ForumServer.Get(admin, "admin/admin_friendlink_alter.aspx?item=" + item));
			// A width that is not an integer is refused, with the other size fields valid.
			Assert.Contains("宽度必须是一个整数", ForumServer.PostBack(admin, "admin/admin_friendlink_alter.aspx?item=" + item, "sortid", "7", "mwidth", "wide", "mheight", "31"));
			ForumServer.PostBack(admin, "admin/admin_friendlink_alter.aspx?item=" + item, "text", "改名站点", "url", "http://www.example.com/7",
				"logo", "images/logo.gif", "sortid", "7", "mwidth", "88", "mheight", "31");
			// With a logo set, the home page shows an image with the stored size instead of a text
			// link.
			Assert.Contains("<img src=\"images/logo.gif\" width=\"88\" height=\"31\" alt=\"改名站点\" />", FreshHome(admin));
			// The console page sits under admin/, so it shows the same logo with a ../ prefix.
			Assert.Contains("<img src=\"../images/logo.gif\"", ForumServer.Get(admin, "admin/admin_friendlink.aspx"));

			// A GET of the list page with item= deletes that link.
			ForumServer.Get(admin, "admin/admin_friendlink.aspx?item=" + item);
			Assert.DoesNotContain("改名站点", ForumServer.Get(admin, "admin/admin_friendlink.aspx"));
			Assert.DoesNotContain("改名站点", FreshHome(admin));
			// A post that sends no senditems removes nothing, and the page says so.
			Assert.Contains("没有缓存项被删除", ForumServer.PostBack(admin, "admin/admin_cache_remove.aspx"));
		}

		[Fact]
		public void ARandomAdvertIsAddedEditedAndDeleted()
		{
			using var admin = forum.NewConsoleAdmin();
			// Content holds markup so the edit page can be checked for escaping.
			ForumServer.PostBack(admin, "admin/admin_randadvertise.aspx", "name", "春季广告", "content", "<b>春</b>");
			// Same lazy match as for friend links: from the advert's name to the first edit link
			// after it.
			string item = Regex.Match(ForumServer.Get(admin, "admin/admin_randadvertise.aspx"), ">春季广告</span>(?:.|\\n)*?admin_randadvertise_alter\\.aspx\\?item=(\\d+)").Groups[1].Value;
			Assert.NotEqual("", item);
			// The edit page shows the stored markup escaped inside its form.
			Assert.Contains("&lt;b&gt;春&lt;/b&gt;", ForumServer.Get(admin, "admin/admin_randadvertise_alter.aspx?item=" + item));
			ForumServer.PostBack(admin, "admin/admin_randadvertise_alter.aspx?item=" + item, "name", "夏季广告", "content", "夏");
			string list = ForumServer.Get(admin, "admin/admin_randadvertise.aspx");
			Assert.Contains(">夏季广告</span>", list);
			Assert.DoesNotContain("春季广告", list);
			// As with friend links, a GET with item= on the list page deletes the advert.
			ForumServer.Get(admin, "admin/admin_randadvertise.aspx?item=" + item);
			Assert.DoesNotContain("夏季广告", ForumServer.Get(admin, "admin/admin_randadvertise.aspx"));
		}

		/// <summary>
		/// Posts the label form directly, with submit_flag set and the action in the query. id
		/// stays "0" for a new label and is the scraped id when editing.
		/// </summary>
		static string Label(HttpClient client, string action, string name, string content, string id = "0")
		{
			return ForumServer.Post(client, "admin/admin_template_custom_label.aspx?do_action=" + action, new Dictionary<string, string> {
				{ "submit_flag", "1" }, { "label_id", id }, { "label_name", name }, { "label_description", "说明" }, { "label_content", content } });
		}

		[Fact]
		public void ACustomLabelIsMadeUsedByATemplateAndRebuiltIntoItsPage()
		{
			using var member = forum.NewMember("as_ann");
			// A plain member is refused; the later list check shows the label was not made.
			Assert.Contains("你不是管理员", Label(member, "new_label", "as_evil", "x"));
			using var admin = forum.NewConsoleAdmin();
			Assert.Contains("标签的内容不能为空", Label(admin, "new_label", "as_notice", ""));
			Assert.Contains("新建标签成功！", Label(admin, "new_label", "as_notice", "<b>欢迎</b>"));
			Assert.Contains("您要新建的标签已存在！", Label(admin, "new_label", "as_notice", "x"));
			Assert.DoesNotContain("as_evil", ForumServer.Get(admin, "admin/admin_template_custom_label.aspx"));
			// The label's id is read from the list link that precedes its {$as_notice} text.
			string id = Regex.Match(ForumServer.Get(admin, "admin/admin_template_custom_label.aspx"), "label_id=(\\d+)\">\\{\\$as_notice\\}").Groups[1].Value;
			Assert.Contains("编辑标签成功！", Label(admin, "edit_label", "as_notice", "<b>欢迎光临</b>", id));

			// a template file that uses it; the label's page lists the file and keeps the label
			var file = new Dictionary<string, string> { { "tpl_content", "<%@ Page Language=\"C#\" %>\n<p>公告：{$as_notice}</p>" } };
			// A file name that climbs out of the template folder is refused.
			Assert.Contains("模板文件修改失败。", ForumServer.Post(admin, "admin/admin_template.aspx?do_action=edit_tpl&tpl_name=default&tpl_file_name=../x.html", file));
			Assert.Contains("模板文件修改成功。", ForumServer.Post(admin, "admin/admin_template.aspx?do_action=edit_tpl&tpl_name=default&tpl_file_name=as_notice.html", file));
			Assert.Contains(">as_notice.html</a>", ForumServer.Get(admin, "admin/admin_template.aspx?do_action=list_tpl&tpl_name=default"));
			// The label's edit page lists each template file that uses it.
			Assert.Contains("default/as_notice.html", ForumServer.Get(admin, "admin/admin_template_custom_label.aspx?do_action=edit_label&label_id=" + id));
			var delete = new Dictionary<string, string> { { "label_id[]", id } };
			// Deletion is refused while a template file still references the label.
			Assert.Contains("已被模板文件引用", ForumServer.Post(admin, "admin/admin_template_custom_label.aspx?do_action=delete_selected_tpl", delete));

			// Rebuilding turns the template file into an aspx page with the label's current
			// content put in its place.
			Assert.Contains("所有操作已成功完成！", ForumServer.Get(admin, "admin/admin_template.aspx?do_action=rebuild_all_tpl&tpl_name=default"));
			Assert.Contains("<p>公告：<b>欢迎光临</b></p>", ForumServer.Get(admin, "templates/default/aspx/as_notice.aspx"));
			// Deleting the only template is refused.
			Assert.Contains("无法删除所有的模板！", ForumServer.Post(admin, "admin/admin_template.aspx?do_action=delete_selected_tpl", new Dictionary<string, string> { { "tpl_list", "default" } }));

			// Once the file no longer uses the label, the same delete request succeeds.
			Assert.Contains("模板文件修改成功。", ForumServer.Post(admin, "admin/admin_template.aspx?do_action=edit_tpl&tpl_name=default&tpl_file_name=as_notice.html",
				new Dictionary<string, string> { { "tpl_content", "<p>no label</p>" } }));
			Assert.Contains("共有1个标签被删除！", ForumServer.Post(admin, "admin/admin_template_custom_label.aspx?do_action=delete_selected_tpl", delete));
		}

		[Fact]
		public void TheSkinFileIsEditedFromTheConsole()
		{
			using var admin = forum.NewConsoleAdmin();
			string skin = ForumServer.Get(admin, "admin/admin_template.aspx?do_action=edit_skin&tpl_name=default&skin_name=default");
			// The current stylesheet is read back from the textarea and decoded, so the post keeps
			// it and only appends one rule; an empty match fails the next assertion.
			string css = System.Net.WebUtility.HtmlDecode(Regex.Match(skin, "<textarea name=\"tpl_content\"[^>]*>([^<]*)</textarea>").Groups[1].Value);
			Assert.NotEqual("", css);
			Assert.Contains("皮肤文件修改成功。", ForumServer.Post(admin, "admin/admin_template.aspx?do_action=edit_skin&tpl_name=default&skin_name=default",
				new Dictionary<string, string> { { "tpl_content", css + "\n.as-added { color: red; }" } }));
			// The served stylesheet now ends with the appended rule.
			Assert.EndsWith(".as-added { color: red; }", admin.GetStringAsync("templates/default/skins/default/style.css").Result);
			// Deleting the only skin is refused.
			Assert.Contains("无法删除所有的皮肤！", ForumServer.Post(admin, "admin/admin_template.aspx?do_action=delete_selected_skin&tpl_name=default",
				new Dictionary<string, string> { { "skin_list", "default" } }));
		}

		static string Figure(string html, string name)
		{
			// Reads the number in the nf1 span after "name: "; empty when the figure is missing.
			return Regex.Match(html, name + ": <span class='nf1'>(\\d+)</span>").Groups[1].Value;
		}

		[Fact]
		public void TheFiguresAreRecountedToMatchTheTopicsAndPosts()
		{
			using var member = forum.NewMember("as_bob");
			ForumServer.PostTopic(member, "计数的主题", "内容");
			using var admin = forum.NewConsoleAdmin();
			// Recount of totals after one new topic; its page shows the counted figures.
			string total = ForumServer.PostBack(admin, "admin/admin_data_fix.aspx", "options", "fixtotal");
			string topics = Figure(total, "主题数"), users = Figure(total, "会员数");
			Assert.NotEqual("", topics);
			string home = FreshHome(admin);
			// The refreshed home page shows the same numbers as the recount.
			Assert.Contains("<span class=\"forum-topics\">" + topics + "</span>", home);
			Assert.Contains("<span class=\"forum-users\">" + users + "</span>", home);

			string boards = ForumServer.PostBack(admin, "admin/admin_data_fix.aspx", "options", "fixboards");
			Assert.Contains("并已将此结果更新到各个版面的记录", boards);
			// The recount by boards lists each board's figure; this one is read for the seeded
			// board 综合讨论区.
			string board = Regex.Match(boards, "<span>综合讨论区</span> : &nbsp; <span class='nf3'>(\\d+)</span>").Groups[1].Value;
			Assert.Contains("<td class=\"topicnum\">" + board + "</td>", FreshHome(admin));

			string counter = ForumServer.Get(admin, "admin/admin_data_counter.aspx");
			// After the 新主题 label, three cells hold any count and the fourth must be at least 1.
			Assert.Matches("新主题</td>(?:\\s*<td>\\d+ 个</td>){3}\\s*<td>[1-9]\\d* 个</td>", counter);
			// the last recount (by boards) is what the totals show
			Assert.Contains("<font color='blue'>" + Figure(boards, "主题数") + "</font> 个", counter);
			// With counttype=3 and fixonline=1 the counter page reports its figure as corrected.
			Assert.Contains("[已修正]", ForumServer.Get(admin, "admin/admin_data_counter.aspx?counttype=3&fixonline=1"));
		}

		[Fact]
		public void SearchRobotVisitsAreRecordedListedAndDeleted()
		{
			using var robot = forum.NewClient();
			// The Googlebot user agent makes this client's visit count as a search robot's.
			robot.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (compatible; Googlebot/2.1)");
			ForumServer.Get(robot, "board.aspx?boardid=2");
			using var admin = forum.NewConsoleAdmin();
			string list = ForumServer.Get(admin, "admin/admin_robotsadvent.aspx?keyword=Googlebot");
			// Finds the checkbox value of the row that names the board's topic list and links
			// Google, without crossing the row's end tag.
			var visit = Regex.Match(list, "value='(\\d+)' />(?:(?!</tr>)(?:.|\\n))*综合讨论区主题列表(?:(?!</tr>)(?:.|\\n))*>Google</a>");
			// On failure the whole list is shown as the message.
			Assert.True(visit.Success, list);
			Assert.DoesNotContain("综合讨论区主题列表", ForumServer.Get(admin, "admin/admin_robotsadvent.aspx?keyword=Baiduspider"));
			// A post with no selected record deletes nothing.
			Assert.Contains("没有选中任何记录", ForumServer.PostBack(admin, "admin/admin_robotsadvent.aspx"));
			Assert.Contains("操作完成, 1条记录被删除。", ForumServer.PostBack(admin, "admin/admin_robotsadvent.aspx", "remove", visit.Groups[1].Value));
			// A second visit is recorded so that clearing has more than one record to empty.
			ForumServer.Get(robot, "archiver/xml/index.aspx");
			Assert.Contains("记录列表已被清空", ForumServer.Get(admin, "admin/admin_robotsadvent.aspx?action=clear"));
			Assert.Contains("共 0 条", ForumServer.Get(admin, "admin/admin_robotsadvent.aspx"));
		}

		[Fact]
		public void TheMenuSearchNewsImageUploadAndLicensedPage()
		{
			using var admin = forum.NewConsoleAdmin();
			// A keyword with one match answers with a go& redirect to that page instead of a link
			// list.
			Assert.Equal("go&admin_attach_list.aspx", ForumServer.Get(admin, "admin/admin_function_search.aspx?keyword=" + Uri.EscapeDataString("附件")));
			// A keyword with several matches answers with menu links that open in the right frame.
			Assert.Contains("<a href=\"admin_board_add.aspx\" target=\"frmright\">添加版面</a>", ForumServer.Get(admin, "admin/admin_function_search.aspx?keyword=" + Uri.EscapeDataString("版面")));
			// A keyword with no match answers "0".
			Assert.Equal("0", ForumServer.Get(admin, "admin/admin_function_search.aspx?keyword=nothing"));
			Assert.Contains("href=\"admin_template_custom_label.aspx\"", ForumServer.Get(admin, "admin/admin_menu.aspx"));
			Assert.Contains("<h3 class=\"newstitle\">论坛开通了新闻采集</h3>", ForumServer.Get(admin, "admin/admin_gather_view.aspx?NewsID=1"));

			// The image upload stores the file under files/uploadfiles with its own name.
			Assert.Contains("图片上传成功!", ForumServer.PostFile(admin, "admin/admin_upimg.aspx", new Dictionary<string, string>(), "upfile", "as_logo.gif", Pixel, "image/gif"));
			Assert.Equal(Pixel, admin.GetByteArrayAsync("files/uploadfiles/as_logo.gif").Result);
			// A .txt name is refused even with image bytes, and the file is not written.
			Assert.Contains("图片类型只能是.jpg或.gif", ForumServer.PostFile(admin, "admin/admin_upimg.aspx", new Dictionary<string, string>(), "upfile", "as_notes.txt", Pixel));
			Assert.False(File.Exists(Path.Combine(forum.WebRoot, "files", "uploadfiles", "as_notes.txt")));

			// the licence check stays: without a registered licence the page only shows the notice
			string ads = ForumServer.Get(admin, "admin/admin_update_ads.aspx?action=deletereset&boardid=2");
			Assert.Contains("本功能仅对已注册授权的论坛开放", ads);
			Assert.DoesNotContain("广告方案修改成功", ads);
		}
	}
}
