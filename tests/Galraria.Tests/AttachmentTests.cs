/*
 * Tests attachment upload, listing and download over HTTP, as members whose requests carry the
 * editor page as referrer. Upload reads the upload frame's hidden fields first and then posts the
 * file. The id from the success script is used to find the file in the list, download it, or link
 * it to a new topic. Refusals cover file type, size, login, a missing referrer and guest
 * downloads.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 附件: 上传 (大小、类型、权限)、附件列表、下载
	/// </summary>
	[Collection("forum")]
	public class AttachmentTests
	{
		/// <summary>
		/// Shared ForumServer from the "forum" collection; member names begin with "att_" so they
		/// stay apart from other tests.
		/// </summary>
		readonly ForumServer forum;

		public AttachmentTests(ForumServer forum)
		{
			this.forum = forum;
		}

		HttpClient Member(string name)
		{
			var client = forum.NewMember(name);
			// the upload frame opens from the editor's page, never directly
			client.DefaultRequestHeaders.Referrer = new Uri(forum.BaseUrl + "board_addtopic.aspx?boardid=2");
			return client;
		}

		static string Upload(HttpClient client, string fileName, byte[] data)
		{
			// The frame's hidden fields are fetched fresh and sent back with the file in the
			// "upfile" field.
			var form = ForumServer.Hidden(ForumServer.Get(client, "attach_upload.aspx?boardid=2"));
			return ForumServer.PostFile(client, "attach_upload.aspx?boardid=2", form, "upfile", fileName, data);
		}

		[Fact]
		public void UploadedAttachmentIsListedAndDownloaded()
		{
			using var client = Member("att_amy");
			Assert.Contains("今日还可上传", ForumServer.Get(client, "attach_upload.aspx?boardid=2"));
			string done = Upload(client, "notes.txt", Encoding.ASCII.GetBytes("attachment body"));
			Assert.Contains("上传附件成功", done);
			// The success page's script appends the new id and a comma to the editor's attachids
			// field; the id is read from there.
			string id = Regex.Match(done, "attachids.value \\+= '(\\d+),'").Groups[1].Value;
			string list = ForumServer.Get(client, "attach_list.aspx?uploader=att_amy");
			Assert.Contains("<a href=\"attach.aspx?attachid=" + id + "\">notes.txt</a>", list);
			var download = client.GetAsync("attach.aspx?attachid=" + id).Result;
			Assert.Equal("attachment body", download.Content.ReadAsStringAsync().Result);
			Assert.Contains("notes.txt", download.Content.Headers.ContentDisposition.ToString());
			// One download must raise the download count from 0 to 1.
			Assert.Contains("<td class=\"downs\">1</td>", ForumServer.Get(client, "attach_list.aspx?uploader=att_amy"));
			// the editor's script gets the file's name as a string: a quote in it is escaped
			Assert.Contains(",it\\'s.txt,", Upload(client, "it's.txt", Encoding.ASCII.GetBytes("quoted")));
		}

		[Fact]
		public void AttachmentGoesWithTheTopicItIsPostedIn()
		{
			using var client = Member("att_bea");
			string id = Regex.Match(Upload(client, "plan.txt", Encoding.ASCII.GetBytes("plan")), "attachids.value \\+= '(\\d+),'").Groups[1].Value;
			// The id goes in the topic's attachids field with the trailing comma the upload script
			// uses.
			Assert.Contains("您已成功发表新的主题", ForumServer.PostTopic(client, "带附件的主题", "见附件", "0", "attachids", id + ","));
			Assert.Contains(">带附件的主题</a>", ForumServer.Get(client, "attach_list.aspx?uploader=att_bea"));
		}

		[Fact]
		public void UploadChecksTypeSizeAndLogin()
		{
			using var client = Member("att_cal");
			Assert.Contains("不允许上传该类型的文件", Upload(client, "tool.exe", new byte[] { 1, 2, 3 }));
			// 600 × 1024 bytes is over the stated 512KB limit.
			Assert.Contains("附件大小不能超过512KB", Upload(client, "big.zip", new byte[600 * 1024]));
			Assert.Contains("请先登录", ForumServer.Get(forum.NewClient(), "attach_upload.aspx?boardid=2"));
			client.DefaultRequestHeaders.Referrer = null;
			// With the referrer removed the same logged-in member is turned away.
			Assert.Contains("本页无法直接访问", ForumServer.Get(client, "attach_upload.aspx?boardid=2"));
		}

		[Fact]
		public void GuestsMayNotDownloadFiles()
		{
			using var client = Member("att_dan");
			string id = Regex.Match(Upload(client, "secret.txt", Encoding.ASCII.GetBytes("secret")), "attachids.value \\+= '(\\d+),'").Groups[1].Value;
			Assert.Contains("没有下载附件的权限", ForumServer.Get(forum.NewClient(), "attach.aspx?attachid=" + id));
		}
	}
}
