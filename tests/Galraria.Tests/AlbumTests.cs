/*
 * Tests the forum's photo albums end to end over HTTP, with every test signed in as fresh members
 * of the shared ForumServer. Helpers chain one way: CreateAlbum posts the album form and reads the
 * new id back from the member's album list, and AddPhoto uploads through Upload and reads the
 * photo id back from the album's photo list. Assertions then compare the page's message paragraph,
 * or ids and titles found by regular expressions in the returned HTML. Each test uses its own
 * member names and titles, so one test's albums never match another test's patterns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 相册: 创建与编辑相册 (album_edit)、上传与管理相片 (album_photoedit, album_photoself)、相册首页与列表
	/// (album_index, album_list, album_photolist)、相册与相片 (album_show, album_photo)、评论 (album_bbs)、
	/// 我的相册与收藏 (album_self, User2)、保密相册的密码 (album_prompt)
	/// </summary>
	[Collection("forum")]
	public class AlbumTests
	{
		/// <summary>
		/// The server is shared by every class in the "forum" collection, so tests here see data
		/// other classes created.
		/// </summary>
		readonly ForumServer forum;

		public AlbumTests(ForumServer forum)
		{
			this.forum = forum;
		}

		// a 1x1 GIF of the given grey
		static byte[] Gif(byte shade)
		{
			byte[] gif = Convert.FromBase64String("R0lGODlhAQABAIAAAP///wAAACH5BAEAAAAALAAAAAABAAEAAAICRAEAOw==");
			// Writing one value to all three bytes gives each shade different file contents, which
			// is how the first test can tell which photo a download came from.
			gif[13] = gif[14] = gif[15] = shade;
			return gif;
		}

		static string Message(string html)
		{
			// Captures text up to the first '<' after the message paragraph, or an empty string
			// when the page has none, so a failed Assert.Equal shows what the page said instead.
			return Regex.Match(html, "<p class=\"message\">([^<]*)").Groups[1].Value;
		}

		// ishowdo: 0 private, 1 public, 2 password; the new album's id from the member's album list
		static int CreateAlbum(HttpClient client, string title, string ishowdo = "1", string pwd = "", string type = "风景", string tag = "")
		{
			// The form posts to type=0 and albumid=0, the create path; ishowdo, pwd and tag pass
			// through unchanged so callers can make private, password or tagged albums.
			string html = ForumServer.Post(client, "album_edit.aspx?type=0&albumid=0", new Dictionary<string, string> { { "AlbumTitle", title },
				{ "AlbumType", type }, { "AlbumSubType", tag }, { "AlbumText", title + "的说明" }, { "RadioGroupIsHowDo", ishowdo },
				{ "AlbumPwd", pwd }, { "RadioGroupAlbumClass", "0" }, { "save", "1" } });
			Assert.Equal("操作成功:相册信息已保存", Message(html));
			// The title goes into the pattern unescaped, so it must be unique among the member's
			// albums and free of regex metacharacters; with no match, int.Parse gets an empty
			// string and throws.
			return int.Parse(Regex.Match(ForumServer.Get(client, "album_self.aspx"), "album_show\\.aspx\\?albumid=(\\d+)\"><img [^>]*> " + title + "</a>").Groups[1].Value);
		}

		static string Upload(HttpClient client, string path, string title, byte[] data, string fileName = "p.gif")
		{
			var form = new Dictionary<string, string> { { "PhotoTitle", title }, { "PhotoText", title + "的说明" }, { "save", "1" } };
			// A null data posts the plain form, as edits with no new file do; otherwise the bytes
			// go in the PhotoFile field typed image/gif whatever fileName says.
			return data == null ? ForumServer.Post(client, path, form) : ForumServer.PostFile(client, path, form, "PhotoFile", fileName, data, "image/gif");
		}

		// the photo's id from the album's photo list
		static int AddPhoto(HttpClient client, int album, string title, byte shade = 0)
		{
			Assert.Equal("操作成功！", Message(Upload(client, "album_photoedit.aspx?type=0&albumid=" + album + "&photoid=0", title, Gif(shade))));
			return PhotoId(ForumServer.Get(client, "album_photoself.aspx?albumid=" + album), title);
		}

		static int PhotoId(string html, string title)
		{
			string id = Regex.Match(html, "album_photo\\.aspx\\?photoid=(\\d+)\"><img [^>]*> " + title + "</a>").Groups[1].Value;
			// Returns 0 instead of throwing, so a test can assert that a photo no longer appears.
			return id.Length > 0 ? int.Parse(id) : 0;
		}

		static string Owner(string html)
		{
			// Lazy match, so only the first owner paragraph is read, which is where the figure
			// counts are.
			return Regex.Match(html, "<p class=\"owner\">(.*?)</p>").Groups[1].Value;
		}

		[Fact]
		public void UploadedPhotosShowInTheAlbumTheMembersAlbumsTheHomeAndTheLists()
		{
			using var amy = forum.NewMember("alb_amy");
			int album = CreateAlbum(amy, "amy的旅行", tag: "amy海边");
			int sunrise = AddPhoto(amy, album, "amy日出", 10), sunset = AddPhoto(amy, album, "amy日落", 200);
			// Ids must grow in upload order, so sunrise, uploaded first, has the smaller one.
			Assert.True(sunrise > 0 && sunset > sunrise);

			Assert.Contains("相片 2 公开", ForumServer.Get(amy, "album_self.aspx"));
			string show = ForumServer.Get(amy, "album_show.aspx?albumid=" + album);
			Assert.Equal(sunrise, PhotoId(show, "amy日出"));
			Assert.Equal(sunset, PhotoId(show, "amy日落"));
			Assert.Equal(sunset, PhotoId(ForumServer.Get(amy, "album_index.aspx"), "amy日落"));
			Assert.Equal(sunrise, PhotoId(ForumServer.Get(amy, "album_photolist.aspx"), "amy日出"));
			Assert.Contains("album_show.aspx?albumid=" + album + "\">amy的旅行</a>", ForumServer.Get(amy, "user_info.aspx?name=alb_amy"));
			// The same album must appear in the list by owner (the id is read from the show page's
			// link), by type id 1 and by the tag it was created with.
			foreach (string list in new[] { "userid=" + Regex.Match(show, "album_list\\.aspx\\?userid=(\\d+)").Groups[1].Value, "albumtypeid=1", "albumtag=amy%E6%B5%B7%E8%BE%B9" })
				Assert.Contains("album_show.aspx?albumid=" + album + "\">", ForumServer.Get(amy, "album_list.aspx?" + list));

			// the upload is kept under the album folder, with its thumbnail
			string photo = ForumServer.Get(amy, "album_photo.aspx?photoid=" + sunset);
			string src = Regex.Match(photo, "<p><img src=\"(uploadfiles/album/\\d+/[^\"]+)\"").Groups[1].Value;
			// The stored file must equal the shade-200 bytes exactly; the shade-10 photo in the
			// same album would not match, so this checks which upload the page points to.
			Assert.Equal(Gif(200), amy.GetByteArrayAsync(src).Result);
			string thumb = Regex.Match(show, "<img src=\"(uploadfiles/album/[^\"]+)\" alt=\"\" /> amy日落").Groups[1].Value;
			// The thumbnail path is relative to the site root, so it is checked on disk under
			// WebRoot and printed if missing.
			Assert.True(File.Exists(Path.Combine(forum.WebRoot, thumb)), thumb);
		}

		[Fact]
		public void OpeningAPhotoCountsTheViewAndMembersCommentOnIt()
		{
			using var bob = forum.NewMember("alb_bob");
			using var cat = forum.NewMember("alb_cat");
			int album = CreateAlbum(bob, "bob的猫");
			int photo = AddPhoto(bob, album, "bob的猫睡觉");
			// Each call opens the photo again as cat, so the count must climb by one per open: 1,
			// then 2.
			string Views() => Regex.Match(ForumServer.Get(cat, "album_photo.aspx?photoid=" + photo), "<span class=\"clickcount\">(\\d+)</span>").Groups[1].Value;
			Assert.Equal("1", Views());
			Assert.Equal("2", Views());

			var comment = new Dictionary<string, string> { { "bbstext", "cat说真可爱" }, { "submitbbs", "1" } };
			Assert.Equal("操作成功:评论已发表！", Message(ForumServer.Post(cat, "album_photo.aspx?photoid=" + photo, comment)));
			Assert.Contains("<b>alb_cat</b>", ForumServer.Get(cat, "album_photo.aspx?photoid=" + photo));
			// A new client has no login, so posting the same comment form must be refused.
			Assert.Contains("你还没有登录", Message(ForumServer.Post(forum.NewClient(), "album_photo.aspx?photoid=" + photo, comment)));

			// the owner reads the comments on his photos, by album too, and removes one; others may not
			string mine = ForumServer.Get(bob, "album_bbs.aspx");
			Assert.Contains("cat说真可爱", ForumServer.Get(bob, "album_bbs.aspx?albumid=" + album));
			// Without single-line mode '.*?' stops at a newline, so the delete link must sit on
			// the same line as the commenter's name.
			string id = Regex.Match(mine, "<b>alb_cat</b>.*?delbbs=(\\d+)").Groups[1].Value;
			Assert.Equal("操作失败:没有权限删除评论！", Message(ForumServer.Get(cat, "album_bbs.aspx?delbbs=" + id)));
			Assert.Equal("错误信息:非法访问,该相册不属于您,因些无法访问相关评论信息！", Message(ForumServer.Get(cat, "album_bbs.aspx?albumid=" + album)));
			Assert.Equal("操作成功:评论已删除！", Message(ForumServer.Get(bob, "album_bbs.aspx?delbbs=" + id)));
			Assert.DoesNotContain("cat说真可爱", ForumServer.Get(bob, "album_bbs.aspx"));
			// Deleting the only comment must bring the photo's count back to 0.
			Assert.Contains("评论 0", ForumServer.Get(bob, "album_photo.aspx?photoid=" + photo));
		}

		[Fact]
		public void TheOwnerEditsAndDeletesAPhotoAndSetsTheCover()
		{
			using var dan = forum.NewMember("alb_dan");
			using var eve = forum.NewMember("alb_eve");
			int album = CreateAlbum(dan, "dan的花");
			int rose = AddPhoto(dan, album, "dan玫瑰"), lily = AddPhoto(dan, album, "dan百合");
			string edit = "album_photoedit.aspx?type=1&albumid=" + album + "&photoid=" + rose;
			// Editing with no file renames rose in place; the list below must still give the same
			// id for the new title.
			Assert.Equal("操作成功！", Message(Upload(dan, edit, "dan红玫瑰", null)));
			Assert.Equal("操作错误:没有权限编辑不属于你的相片！", Message(Upload(eve, edit, "eve的", null)));
			// "dan百合" is already taken in this album, so a new upload with that title fails even
			// though its bytes differ.
			Assert.Equal("操作失败:检查相片标题是否重复！", Message(Upload(dan, "album_photoedit.aspx?type=0&albumid=" + album + "&photoid=0", "dan百合", Gif(1))));
			// Only the file name differs from an accepted upload, since the bytes and content type
			// are the same, so the refusal rests on the name's extension.
			Assert.StartsWith("相片上传失败！允许上传的文件类型为", Message(Upload(dan, "album_photoedit.aspx?type=0&albumid=" + album + "&photoid=0", "dan文本", Gif(1), "a.txt")));

			string self = "album_photoself.aspx?albumid=" + album;
			string list = ForumServer.Get(dan, self);
			Assert.Equal(rose, PhotoId(list, "dan红玫瑰"));
			// The file path is read before deleting so its removal from disk can be checked
			// afterwards.
			string file = Regex.Match(list, "<img src=\"(uploadfiles/[^\"]+)\" alt=\"\" /> dan百合").Groups[1].Value;
			Assert.True(File.Exists(Path.Combine(forum.WebRoot, file)));
			Assert.Equal("操作成功:相片已删除！", Message(ForumServer.Get(dan, self + "&delphotoid=" + lily)));
			Assert.Equal(0, PhotoId(ForumServer.Get(dan, self), "dan百合"));
			Assert.False(File.Exists(Path.Combine(forum.WebRoot, file)));
			Assert.Equal("相片不存在！", Message(ForumServer.Get(dan, "album_photo.aspx?photoid=" + lily)));
			// With lily gone the member's album page counts one public photo.
			Assert.Contains("相片 1 公开", ForumServer.Get(dan, "album_self.aspx"));

			// an album shows in the home's album lists once it has a cover
			Assert.DoesNotContain("dan的花</a>", ForumServer.Get(dan, "album_index.aspx"));
			Assert.Equal("设置相册封面成功!", Message(ForumServer.Get(dan, self + "&topimgid=" + rose)));
			Assert.Contains("封面：dan红玫瑰", ForumServer.Get(dan, self));
			Assert.Contains("dan的花</a>", ForumServer.Get(dan, "album_index.aspx"));
			// Eve may not even open the add form for dan's album.
			Assert.Equal("操作错误:URL参数错误,没有权限添加相片到不属于你的相册！", Message(ForumServer.Get(eve, "album_photoedit.aspx?type=0&albumid=" + album)));
		}

		[Fact]
		public void ALockedAlbumAsksOthersItsPasswordAndAPrivateOneStaysClosed()
		{
			using var fay = forum.NewMember("alb_fay");
			using var gus = forum.NewMember("alb_gus");
			// "2" makes the album password-protected with "sesame".
			int locked = CreateAlbum(fay, "fay的日记", "2", "sesame");
			int photo = AddPhoto(fay, locked, "fay的秘密");
			Assert.Contains("密码：<input type=\"password\" name=\"txtAccPwd\"", ForumServer.Get(gus, "album_photo.aspx?photoid=" + photo));
			var wrong = new Dictionary<string, string> { { "txtAccPwd", "open" }, { "ok", "1" } };
			// A wrong password answers with the prompt again, and the album page still asks for
			// it.
			Assert.Contains("name=\"txtAccPwd\"", ForumServer.Post(gus, "album_prompt.aspx?photoid=" + photo, wrong));
			Assert.Contains("name=\"txtAccPwd\"", ForumServer.Get(gus, "album_show.aspx?albumid=" + locked));
			// The same form is reused with the right password.
			wrong["txtAccPwd"] = "sesame";
			Assert.Contains("<h3 class=\"phototitle\">fay的秘密</h3>", ForumServer.Post(gus, "album_prompt.aspx?photoid=" + photo, wrong));
			// After the right password the album page opens without the prompt, so the access
			// given at the photo is remembered across gus's later requests.
			Assert.Contains("<h3 class=\"albumtitle\">fay的日记</h3>", ForumServer.Get(gus, "album_show.aspx?albumid=" + locked));

			int closed = CreateAlbum(fay, "fay的私人", "0");
			// Private albums are closed to others but still open to their owner.
			Assert.Equal("不能访问相册:该相册为私人相册！", Message(ForumServer.Get(gus, "album_show.aspx?albumid=" + closed)));
			Assert.Contains("<h3 class=\"albumtitle\">fay的私人</h3>", ForumServer.Get(fay, "album_show.aspx?albumid=" + closed));
		}

		[Fact]
		public void MembersKeepFavouritesAndTheirAlbumFiguresFollow()
		{
			using var hal = forum.NewMember("alb_hal");
			using var ivy = forum.NewMember("alb_ivy");
			int album = CreateAlbum(hal, "hal的狗"), other = CreateAlbum(hal, "hal的鸟");
			int photo = AddPhoto(hal, album, "hal的狗跑");
			// Hal counts both of his albums and no favourites.
			Assert.Contains("相册 2 收藏的相册 0 收藏的相片 0", Owner(ForumServer.Get(hal, "album_self.aspx")));
			Assert.Equal("操作成功:删除相册操作成功", Message(ForumServer.Get(hal, "album_self.aspx?delalbumid=" + other)));
			Assert.Contains("相册 1 收藏的相册 0", Owner(ForumServer.Get(hal, "album_self.aspx")));
			Assert.Equal("操作错误:没有权限删除不于您的相册！", Message(ForumServer.Get(ivy, "album_self.aspx?delalbumid=" + album)));

			Assert.Equal("操作成功:相册已收藏！", Message(ForumServer.Get(ivy, "album_show.aspx?albumid=" + album + "&fav=1")));
			Assert.Equal("操作失败:要收藏的相册已存在，不能重复收藏！", Message(ForumServer.Get(ivy, "album_show.aspx?albumid=" + album + "&fav=1")));
			Assert.Equal("操作成功:相片已收藏！", Message(ForumServer.Get(ivy, "album_photo.aspx?photoid=" + photo + "&fav=1")));
			// Favouriting one's own photo is refused, so the counts below come only from ivy.
			Assert.Equal("操作失败:用户不允许收藏自己的相片！", Message(ForumServer.Get(hal, "album_photo.aspx?photoid=" + photo + "&fav=1")));
			Assert.Contains("相册 0 收藏的相册 1 收藏的相片 1", Owner(ForumServer.Get(ivy, "album_self.aspx")));
			// Page type 2 lists favourite albums and type 3 favourite photos.
			Assert.Contains("hal的狗</a>", ForumServer.Get(ivy, "album_self.aspx?pagetype=2"));
			Assert.Equal(photo, PhotoId(ForumServer.Get(ivy, "album_self.aspx?pagetype=3"), "hal的狗跑"));
			// The match runs from the favs paragraph to the end of its line, where the names of
			// members who favourited hal's albums must include ivy.
			Assert.Contains(">alb_ivy</a>", Regex.Match(ForumServer.Get(hal, "album_self.aspx"), "<p class=\"favs\">.*").Value);
			Assert.Contains("收藏 1", ForumServer.Get(hal, "album_photo.aspx?photoid=" + photo));

			Assert.Equal("操作成功:删除收藏的相片操作成功", Message(ForumServer.Get(ivy, "album_self.aspx?pagetype=3&delfavphotoid=" + photo)));
			Assert.Equal("操作成功:删除收藏的相册操作成功", Message(ForumServer.Get(ivy, "album_self.aspx?pagetype=2&delfavalbumid=" + album)));
			Assert.Contains("收藏的相册 0 收藏的相片 0", Owner(ForumServer.Get(ivy, "album_self.aspx")));
		}

		[Fact]
		public void HarmlessMistakesAnswerWithTheirMessages()
		{
			using var jon = forum.NewMember("alb_jon");
			// Each bad or missing id maps to the exact message the page must show; 99999 is
			// assumed to match no row.
			var pages = new Dictionary<string, string> {
				{ "album_photo.aspx?photoid=99999", "相片不存在！" },
				{ "album_photo.aspx?photoid=abc", "参数错误, 请返回。" },
				{ "album_show.aspx?albumid=99999", "相册不存在！" },
				{ "album_list.aspx?albumtypeid=99999", "页面禁止访问,URL参数无效：相册分类不存在!" },
				{ "album_list.aspx?userid=99999", "页面禁止访问,URL参数无效：‘99999’用户ID不存在!" },
				{ "album_photolist.aspx?pagetype=x", "参数错误, 请返回。" },
				{ "album_edit.aspx", "非法操作:URL参数被非法篡改！" },
				{ "album_edit.aspx?type=1&albumid=99999", "错误信息:相册不存在！" },
				{ "album_photoedit.aspx?type=0", "非法操作:URL参数被非法篡改！" },
				{ "album_photoedit.aspx?type=1&albumid=1&photoid=99999", "操作错误:编辑的相片不存在！" },
				{ "album_photoself.aspx", "非法操作:URL参数被非法篡改！" },
				{ "album_photoself.aspx?albumid=99999", "错误信息:相册不存在！" },
				{ "album_bbs.aspx?delbbs=99999", "操作失败:评论不存在！" },
				{ "album_self.aspx?delalbumid=99999", "操作错误:要删除的相册不存在！" },
			};
			foreach (var page in pages)
				Assert.Equal(page.Value, Message(ForumServer.Get(jon, page.Key)));
			using var guest = forum.NewClient();
			// These pages need a login, while the album home below stays open to guests.
			foreach (string page in new[] { "album_self.aspx", "album_bbs.aspx", "album_edit.aspx?type=0", "album_photoedit.aspx?type=0&albumid=1" })
				Assert.StartsWith("你还没有登录", Message(ForumServer.Get(guest, page)));
			Assert.Contains("最新相片", ForumServer.Get(guest, "album_index.aspx"));
		}
	}
}
