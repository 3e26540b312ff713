/*
 * Exercises the forum's admin pages for posts through HTTP clients. The areas covered are batch
 * deletion by author, keyword and date; the reply recycle bin's review, restore and permanent
 * removal; attachment filters and deletion; appraisal types; member recommendations; and per-board
 * topic classes. Each test makes its own members and console admin from the shared ForumServer
 * fixture and posts content on board 2. It then drives the admin pages and checks the returned
 * HTML and messages. The helpers wrap the batch-delete search and confirm round trip, uploads from
 * the editor frame, and regex lookups of ids in list pages.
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
	/// 后台的帖子管理: 批量删除、回帖回收站与查看、附件管理、鉴定类型、会员推荐、主题分类
	/// </summary>
	[Collection("forum")]
	public class AdminPostTests
	{
		/// <summary>
		/// Bytes uploaded as an image in several tests and later compared byte for byte with what
		/// the server serves back.
		/// </summary>
		static readonly byte[] Pixel = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACwAAAAAAQABAAACAkQBADs=");
		/// <summary>
		/// Read once from the local clock as yyyy-MM-dd; Search uses it for both ends of the date
		/// range, so a default search covers only today's posts.
		/// </summary>
		static readonly string Today = DateTime.Now.ToString("yyyy-MM-dd");
		/// <summary>
		/// Shared through the "forum" collection, so all tests here work against one server and its
		/// data; each test's ap_ member names keep its searches apart.
		/// </summary>
		readonly ForumServer forum;

		public AdminPostTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// a file the member uploads from the editor's frame; its attachment id
		string Upload(HttpClient member, string fileName, byte[] data)
		{
			// The header stays on the client's default headers, so later requests from this member
			// also carry the new-topic editor as referrer.
			member.DefaultRequestHeaders.Referrer = new Uri(forum.BaseUrl + "board_addtopic.aspx?boardid=2");
			var form = ForumServer.Hidden(ForumServer.Get(member, "attach_upload.aspx?boardid=2"));
			string done = ForumServer.PostFile(member, "attach_upload.aspx?boardid=2", form, "upfile", fileName, data, "image/gif");
			// The id is read from the script in the response, e.g. attachids.value += '42', gives
			// "42"; a failed match returns an empty string, not an exception.
			return Regex.Match(done, "attachids.value \\+= '(\\d+),'").Groups[1].Value;
		}

		static string Search(HttpClient admin, string users, string keywords, string from = null, string to = null)
		{
			// Presses the search button with author names and keywords; from and to default to
			// Today, and a non-date such as "someday" yields the time-format message.
			return ForumServer.PostBack(admin, "admin/admin_batch_delete.aspx", "users", users, "keywords", keywords,
				"time1", from ?? Today, "time2", to ?? Today, "search", "查找");
		}

		static string Confirm(HttpClient admin, string found)
		{
			// The page Search just returned is posted back with its own form fields plus the ok
			// button, so the delete acts on exactly what that search found.
			var form = ForumServer.Hidden(found);
			form["ok"] = "删除";
			return ForumServer.Post(admin, "admin/admin_batch_delete.aspx", form);
		}

		// the recycled post whose body holds the text, from the reply bin's list
		static string Recycled(HttpClient admin, string body)
		{
			// Ties a checkbox value to a link whose text begins with body, returning the first
			// such post's id or an empty string when the bin lists none.
			return Regex.Match(ForumServer.Get(admin, "admin/admin_reply.aspx"), "value='(\\d+)' /></span></td><td><a [^>]*>" + body).Groups[1].Value;
		}

		static string BoardRow(HttpClient client, int topic)
		{
			// Lazily matches from the row marked topicN to the first closing tr; an empty result
			// means the board no longer lists the topic, and the row's replies cell starts with
			// the reply count and a slash.
			return Regex.Match(ForumServer.Get(client, "board.aspx?boardid=2"), "id=\"topic" + topic + "\">(?:.|\\n)*?</tr>").Value;
		}

		[Fact]
		public void BatchDeleteTakesAMembersTopicAndTheBinRemovesItWithItsFile()
		{
			using var member = forum.NewMember("ap_ann");
			string attach = Upload(member, "ap_notes.txt", Encoding.ASCII.GetBytes("notes"));
			// The topic is posted with the uploaded attachment id in attachids, which ties the
			// file to the topic's first post.
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(member, "要批量删除的主题", "批量删除的内容", "0", "attachids", attach + ","));
			using var admin = forum.NewConsoleAdmin();

			// The search must find nothing for an unknown author or for a range starting tomorrow,
			// and must reject a malformed date.
			Assert.Contains("没有找到任何符合条件的主题和回帖！", Search(admin, "ap_nobody", ""));
			Assert.Contains("请正确填写时间格式！", Search(admin, "ap_ann", "", "someday"));
			string tomorrow = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
			Assert.Contains("没有找到任何符合条件的主题和回帖！", Search(admin, "ap_ann", "", tomorrow, tomorrow));
			string found = Search(admin, "ap_ann", "");
			// The topic's own first post is counted as a reply, hence one topic and one reply for
			// a single new topic.
			Assert.Contains("找到符合条件的 1 个主题和 1 个回帖.", found);
			Assert.Contains("已经删除1个主题,1个回帖", Confirm(admin, found));
			Assert.Equal("", BoardRow(member, topic));

			// the attachment now belongs to a deleted topic, which the console still shows
			Assert.Contains("href=\"admin_review_topic.aspx?topicid=" + topic + "\"", ForumServer.Get(admin, "admin/admin_attach_list.aspx?uploader=ap_ann"));
			// Even after deletion, the console's review page still shows the topic with its
			// starter and body.
			string review = ForumServer.Get(admin, "admin/admin_review_topic.aspx?topicid=" + topic);
			Assert.Contains("主题发起者", review);
			Assert.Contains("批量删除的内容", review);

			// The deleted topic's first post sits in the reply bin; removing it there also removes
			// its attachment, reported as one post and one file.
			string post = Recycled(admin, "批量删除的内容");
			Assert.Contains("批量删除的内容", ForumServer.Get(admin, "admin/admin_review_reply.aspx?replyid=" + post));
			Assert.Contains("1篇回帖及1个相关个附件被彻底删除", ForumServer.PostBack(admin, "admin/admin_reply.aspx", "primarykey", post, "operate", "remove"));
			Assert.Equal("", Recycled(admin, "批量删除的内容"));
			Assert.Contains("没有查询到记录", ForumServer.Get(admin, "admin/admin_review_reply.aspx?replyid=" + post));
			// its file went with it: the download now gets the placeholder image
			byte[] worn = File.ReadAllBytes(Path.Combine(forum.WebRoot, "images", "worn.gif"));
			// Compared with the worn.gif file read straight from the web root on disk.
			Assert.Equal(worn, admin.GetByteArrayAsync("attach.aspx?attachid=" + attach).Result);
		}

		[Fact]
		public void ARecycledReplyIsRestoredToItsTopic()
		{
			using var author = forum.NewMember("ap_bob");
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "有回帖的主题", "主题内容"));
			using var replier = forum.NewMember("ap_cat");
			ForumServer.Reply(replier, topic, "要还原的回帖");
			using var admin = forum.NewConsoleAdmin();
			// With an empty author, the keyword alone finds only the reply, 0 topics and 1 reply;
			// confirming drops the board row's reply count to 0.
			string found = Search(admin, "", "要还原的回帖");
			Assert.Contains("找到符合条件的 0 个主题和 1 个回帖.", found);
			Confirm(admin, found);
			Assert.Contains("<td class=\"replies\">0/", BoardRow(author, topic));

			string reply = Recycled(admin, "要还原的回帖");
			// Restore with no key is rejected, and a key list with an extra ";1" gets the idList
			// parameter error before the plain id succeeds.
			Assert.Contains("没有选中任何记录", ForumServer.PostBack(admin, "admin/admin_reply.aspx", "operate", "restore"));
			Assert.Contains("参数不正确idList", ForumServer.PostBack(admin, "admin/admin_reply.aspx", "primarykey", reply + ";1", "operate", "restore"));
			Assert.Contains("1个回帖已被还原到论坛中", ForumServer.PostBack(admin, "admin/admin_reply.aspx", "primarykey", reply, "operate", "restore"));
			// After restore, the count is back to 1 and the topic page shows the reply again.
			Assert.Contains("<td class=\"replies\">1/", BoardRow(author, topic));
			Assert.Contains("要还原的回帖", ForumServer.Get(author, "topic.aspx?topicid=" + topic));
		}

		[Fact]
		public void AReplysAttachmentIsTiedToItAndGoesWhenTheBinRemovesIt()
		{
			using var author = forum.NewMember("ap_ivy");
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "回帖带附件的主题", "主题内容"));
			using var replier = forum.NewMember("ap_jon");
			// The upload frame is fetched with this topic's reply editor as referrer, rather than
			// the new-topic editor Upload uses.
			replier.DefaultRequestHeaders.Referrer = new Uri(forum.BaseUrl + "topic_addreply.aspx?topicid=" + topic);
			string done = ForumServer.PostFile(replier, "attach_upload.aspx?boardid=2", ForumServer.Hidden(ForumServer.Get(replier, "attach_upload.aspx?boardid=2")), "upfile", "ap_reply.gif", Pixel, "image/gif");
			// The response carries [uploadimage]id,path[, so group 1 is the attachment id and
			// group 2 the path under uploadfiles; e.g. [uploadimage]7,x/a.gif[ gives 7 and
			// x/a.gif.
			var uploaded = Regex.Match(done, "\\[uploadimage\\](\\d+),([^\\[]+)\\[");
			string file = "uploadfiles/" + uploaded.Groups[2].Value;
			// The stored file is served directly here, which gives the baseline for the NotFound
			// check after removal.
			Assert.Equal(System.Net.HttpStatusCode.OK, replier.GetAsync(file).Result.StatusCode);
			var reply = ForumServer.Hidden(ForumServer.Get(replier, "topic_addreply.aspx?topicid=" + topic));
			reply["body"] = "带附件的回帖";
			// The id goes in with a trailing comma, the same list format the upload script
			// appends.
			reply["attachids"] = uploaded.Groups[1].Value + ",";
			Assert.Contains("您已成功发表了回帖", ForumServer.Post(replier, "topic_addreply.aspx?topicid=" + topic, reply));

			using var admin = forum.NewConsoleAdmin();
			// The reply is batch deleted by keyword and then removed from the bin, and its file
			// under uploadfiles must be gone with it.
			Confirm(admin, Search(admin, "", "带附件的回帖"));
			Assert.Contains("1篇回帖及1个相关个附件被彻底删除", ForumServer.PostBack(admin, "admin/admin_reply.aspx", "primarykey", Recycled(admin, "带附件的回帖"), "operate", "remove"));
			Assert.Equal(System.Net.HttpStatusCode.NotFound, replier.GetAsync(file).Result.StatusCode);
		}

		[Fact]
		public void AttachmentsAreFilteredAndDeletedWithTheirFiles()
		{
			using var member = forum.NewMember("ap_dan");
			string picture = Upload(member, "ap_dot.gif", Pixel);
			string text = Upload(member, "ap_doc.txt", Encoding.ASCII.GetBytes("doc"));
			using var admin = forum.NewConsoleAdmin();
			// inboards=2 limits the list to board 2, and the page marks that option selected; both
			// uploads must show.
			string all = ForumServer.Get(admin, "admin/admin_attach_list.aspx?uploader=ap_dan&inboards=2");
			Assert.Contains("attachid=" + picture + "\"", all);
			Assert.Contains("attachid=" + text + "\"", all);
			Assert.Contains("<option value=\"2\" selected=\"selected\">", all);
			// filter=image lists only the picture, and filter=nonimage must leave it out.
			string images = ForumServer.Get(admin, "admin/admin_attach_list.aspx?uploader=ap_dan&filter=image");
			Assert.Contains("attachid=" + picture + "\"", images);
			Assert.DoesNotContain("attachid=" + text + "\"", images);
			Assert.DoesNotContain("attachid=" + picture + "\"", ForumServer.Get(admin, "admin/admin_attach_list.aspx?uploader=ap_dan&filter=nonimage"));

			const string path = "admin/admin_attach_list.aspx?uploader=ap_dan";
			// No attachid gives the nothing-selected message, and an id followed by extra text
			// gets the parameter error; only the plain id deletes.
			Assert.Contains("没有选中任何记录。", ForumServer.PostBack(admin, path));
			Assert.Contains("对不起，地址栏参数错误，请不要私自篡改！", ForumServer.PostBack(admin, path, "attachid", text + " or 1=1"));
			Assert.Contains("执行完毕，1个附件被删除", ForumServer.PostBack(admin, path, "attachid", text));
			Assert.DoesNotContain("attachid=" + text + "\"", ForumServer.Get(admin, path));
			// The other upload is untouched: downloading the picture still returns exactly Pixel.
			Assert.Equal(Pixel, admin.GetByteArrayAsync("attach.aspx?attachid=" + picture).Result);
		}

		static string SaveAppraisal(HttpClient admin, string query, string title, string fileName, byte[] data)
		{
			// Posts a multipart form with title, the save button and the icon in pic_up; query
			// chooses new or edit with an id.
			return ForumServer.PostFile(admin, "admin/admin_postsigned.aspx?" + query, new Dictionary<string, string> { { "title", title }, { "SubSigned", "保存" } },
				"pic_up", fileName, data, "image/gif");
		}

		[Fact]
		public void AnAppraisalTypeIsAddedUsedEditedAndDeleted()
		{
			using var admin = forum.NewConsoleAdmin();
			// A .txt icon is refused as a wrong picture format, and an empty title with a valid
			// icon is refused; only then is a full entry created.
			Assert.Contains("图片格式不对", SaveAppraisal(admin, "action=new", "推荐阅读", "star.txt", new byte[] { 1, 2 }));
			Assert.Contains("请输入标题和鉴定标图。", SaveAppraisal(admin, "action=new", "", "star.gif", Pixel));
			Assert.Contains("创建成功。", SaveAppraisal(admin, "action=new", "推荐阅读", "star.gif", Pixel));
			string list = ForumServer.Get(admin, "admin/admin_postsigned.aspx");
			// Group 2 is the displayed id and group 3 the icon path: six digits, a slash and a
			// .gif name; on failure the assert prints the whole list page.
			var row = Regex.Match(list, "id_(\\d+)\">(\\d+)</span></td><td><a [^>]*href=\"admin_postsigned\\.aspx\\?action=edit&amp;id=\\d+\">推荐阅读</a></td>\\s*<td><span [^>]*><a href=\"\\.\\./uploadfiles/(\\d{6}/[^\"]+\\.gif)\"");
			Assert.True(row.Success, list);
			string id = row.Groups[2].Value, pic = row.Groups[3].Value;
			// the icon is kept in this month's upload folder
			Assert.Equal(Pixel, admin.GetByteArrayAsync("uploadfiles/" + pic).Result);

			using var author = forum.NewMember("ap_eve");
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "待鉴定", "内容"));
			// The topic's appraisal page offers the new type by id; posting it as signedtypeid
			// appraises the topic and raises the type's use count to 1.
			string signing = ForumServer.Get(admin, "topic_signed.aspx?topicid=" + topic + "&boardid=2");
			Assert.Contains("<option value=\"" + id + "\">推荐阅读</option>", signing);
			var form = ForumServer.Hidden(signing);
			form["signedtypeid"] = id;
			form["submit"] = "鉴定";
			Assert.Contains("恭喜，鉴定完成。", ForumServer.Post(admin, "topic_signed.aspx?topicid=" + topic + "&boardid=2", form));
			Assert.Matches("推荐阅读</a></td>\\s*<td><span [^>]*>(?:.|\\n)*?usecount_\\d+\">1<", ForumServer.Get(admin, "admin/admin_postsigned.aspx"));

			Assert.Contains("value=\"推荐阅读\"", ForumServer.Get(admin, "admin/admin_postsigned.aspx?action=edit&id=" + id));
			// An edit with an empty file and a new title still succeeds, and the new title
			// replaces the old one in the appraisal options.
			Assert.Contains("修改完成。", SaveAppraisal(admin, "action=edit&id=" + id, "好文推荐", "", new byte[0]));
			Assert.Contains("<option value=\"" + id + "\">好文推荐</option>", ForumServer.Get(admin, "topic_signed.aspx?topicid=" + topic + "&boardid=2"));
			// Deletion posts the id in the delete field; afterwards the type is no longer offered.
			Assert.Contains("删除成功。", ForumServer.Post(admin, "admin/admin_postsigned.aspx", new Dictionary<string, string> { { "delete", id } }));
			Assert.DoesNotContain("好文推荐", ForumServer.Get(admin, "topic_signed.aspx?topicid=" + topic + "&boardid=2"));
		}

		[Fact]
		public void ARecommendationIsApprovedRetitledAndShown()
		{
			using var author = forum.NewMember("ap_fay");
			int topic = ForumServer.NewTopicId(ForumServer.PostTopic(author, "会员推荐的主题", "好内容"));
			using var admin = forum.NewConsoleAdmin();
			// The console admin recommends the topic through the board page's event form; it then
			// waits in the console and is not yet on the public list.
			ForumServer.Post(admin, "board.aspx?boardid=2", new Dictionary<string, string> { { "event", "recommend" }, { "chkbox", topic.ToString() } });
			string waiting = ForumServer.Get(admin, "admin/admin_commend.aspx");
			// CommendID is taken from the checkbox in the same row as the topic link; an empty id
			// means the recommendation was not listed.
			string id = Regex.Match(waiting, "name=\"CommendID\" value=\"(\\d+)\"[^>]*/></span></td><td><a [^>]*topicid=" + topic + "\"").Groups[1].Value;
			Assert.NotEqual("", id);
			Assert.DoesNotContain("topicid=" + topic + "\"", ForumServer.Get(author, "Recommendtopic.aspx"));

			// An id with appended text is refused with the dangerous-parameter message, while the
			// plain id approves the recommendation.
			Assert.Contains("发现危险参数!", ForumServer.PostBack(admin, "admin/admin_commend.aspx", "CommendID", id + " or 1=1", "action", "audit"));
			Assert.Contains("操作成功!", ForumServer.PostBack(admin, "admin/admin_commend.aspx", "CommendID", id, "action", "audit"));
			Assert.Contains(">会员推荐的主题</a>", ForumServer.Get(author, "Recommendtopic.aspx"));
			Assert.DoesNotContain("topicid=" + topic + "\"", ForumServer.Get(admin, "admin/admin_commend.aspx"));
			// The default list shows only waiting entries, so the approved one appears only under
			// action=all, marked as audited.
			Assert.Contains("已审", ForumServer.Get(admin, "admin/admin_commend.aspx?action=all"));

			string set = ForumServer.Get(admin, "admin/admin_commend.aspx?action=set&commendid=" + id);
			// The set page's own form is posted back with AliasTitle, and the public list then
			// shows that title in place of the topic's.
			var form = ForumServer.Hidden(set);
			form["AliasTitle"] = "推荐标题";
			Assert.Contains("操作成功!", ForumServer.Post(admin, "admin/admin_commend.aspx", form));
			Assert.Contains("topicid=" + topic + "\">推荐标题</a>", ForumServer.Get(author, "Recommendtopic.aspx"));
			// the list of all posts back to the plain address, where the chosen action counts
			form = ForumServer.Hidden(ForumServer.Get(admin, "admin/admin_commend.aspx?action=all"));
			form["CommendID"] = id;
			form["action"] = "delete";
			// Deleting removes the recommendation from the public list.
			Assert.Contains("操作成功!", ForumServer.Post(admin, "admin/admin_commend.aspx", form));
			Assert.DoesNotContain("topicid=" + topic + "\"", ForumServer.Get(author, "Recommendtopic.aspx"));
		}

		[Fact]
		public void ABoardGetsATopicClassThatPostsAndTheBoardListUse()
		{
			using var admin = forum.NewConsoleAdmin();
			// An empty class name is refused; a valid add then shows an edit link carrying the new
			// classid for board 2.
			Assert.Contains("分类名称必须填写", ForumServer.PostBack(admin, "admin/admin_class_add.aspx?boardid=2", "classname", "", "description", ""));
			Assert.Contains("添加成功。", ForumServer.PostBack(admin, "admin/admin_class_add.aspx?boardid=2", "classname", "提问", "description", "求助的主题"));
			string id = Regex.Match(ForumServer.Get(admin, "admin/admin_class_add.aspx?boardid=2"), "classid=(\\d+)&amp;boardid=2\">修改</a>").Groups[1].Value;
			// Renaming through the alter page updates both the name and the description in the
			// board's class list.
			Assert.Contains("修改成功。", ForumServer.PostBack(admin, "admin/admin_class_alter.aspx?classid=" + id + "&boardid=2", "classname", "问答", "description", "问与答"));
			Assert.Matches(">问答</span></td><td><span [^>]*>问与答<", ForumServer.Get(admin, "admin/admin_class_add.aspx?boardid=2"));

			using var member = forum.NewMember("ap_gus");
			// The editor offers the class, and of the two new topics, only the one posted with
			// class set appears when the board is filtered by classid.
			Assert.Contains("<option value=\"" + id + "\">问答</option>", ForumServer.Get(member, "board_addtopic.aspx?boardid=2"));
			ForumServer.PostTopic(member, "分了类的主题", "内容", "0", "class", id);
			using var other = forum.NewMember("ap_hal");
			ForumServer.PostTopic(other, "没分类的主题", "内容");
			string board = ForumServer.Get(member, "board.aspx?boardid=2&classid=" + id);
			Assert.Contains(">分了类的主题<", board);
			Assert.DoesNotContain(">没分类的主题<", board);

			// Deletion is a plain GET on the remove page; afterwards the class is gone from the
			// board's list.
			Assert.Contains("删除成功。", ForumServer.Get(admin, "admin/admin_class_remove.aspx?classid=" + id));
			Assert.DoesNotContain(">问答<", ForumServer.Get(admin, "admin/admin_class_add.aspx?boardid=2"));
		}
	}
}
