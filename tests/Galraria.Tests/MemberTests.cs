/*
 * Covers signing up and a member's account: registration and its checks, the user API at
 * API/PDO/pdo.aspx (as an XML POST and as a sign-in link), sign-out, hidden login, profile and
 * avatar edits, lost-password recovery and the invite mail. Each test makes its own clients
 * against the shared ForumServer, and most checks look for a phrase in the returned page. Api and
 * the sign-in link both sign a request with Md5 of the user name followed by the key, which must
 * match the server's key. The invite test runs a one-message SMTP listener on loopback port 25 and
 * writes an invite code into the served SQLite database through libsqlite3 before sending.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Xunit;
using static Galraria.Tests.ForumServer;

namespace Galraria.Tests
{
	/// <summary>
	/// 会员: 注册、整合接口、退出、隐身、资料、头像、找回密码、在线名单、邀请邮件
	/// </summary>
	[Collection("forum")]
	public class MemberTests
	{
		/// <summary>
		/// Api and the sign-in link hash this key after the user name; a different value makes
		/// every API call fail the key check.
		/// </summary>
		const string SysKey = "galraria-pdo-key"; // web/api/1.0/pdo.config
		readonly ForumServer forum;

		public MemberTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static string Register(HttpClient client, string name, string password = "secret12", string email = null)
		{
			return ForumServer.Post(client, "user_reg.aspx", Form("IsAllow", "1", "name", name, "password", password,
				"email", email ?? name + "@example.com", "sex", "1", "question", "pet", "answer", "cat"));
		}

		static string Md5(string text)
		{
			// Gives lowercase hex of the MD5 of the UTF-8 bytes, which is 32 characters, built the
			// same way as in ForumServer.NewAdmin.
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		string Api(HttpClient client, string action, string name, string extra = "", string key = SysKey)
		{
			// The syskey is Md5(name + key); for api_dan with the default key, the hashed text is
			// "api_dangalraria-pdo-key". extra is inserted as it stands, so callers pass ready XML
			// elements such as <password>.
			string xml = "<?xml version=\"1.0\"?><root><appid>blog</appid><action>" + action + "</action><syskey>" + Md5(name + key)
				+ "</syskey><username>" + name + "</username>" + extra + "</root>";
			// Returns the response body whatever the status.
			return client.PostAsync("API/PDO/pdo.aspx", new StringContent(xml, Encoding.UTF8, "text/xml")).Result.Content.ReadAsStringAsync().Result;
		}

		[Fact]
		public void RegisterSignsTheNewMemberIn()
		{
			using var client = forum.NewClient();
			Assert.Contains("恭喜您已经顺利通过注册", Register(client, "reg_amy"));
			// The registration's cookies stay on this client, so the front page already greets the
			// new name.
			Assert.Contains("<b class=\"username\">reg_amy</b>", ForumServer.Get(client, "index.aspx"));
		}

		[Fact]
		public void RegistrationChecksAnswerWithPrompts()
		{
			using var client = forum.NewClient();
			// None of these bad forms registers anything, so the name reg_bad can be reused across
			// them. The name "admin" is refused by the word list.
			Assert.Contains("密码应为6-20位", Register(client, "reg_bad", "123"));
			Assert.Contains("请正确输入电子信箱", Register(client, "reg_bad", "secret12", "nomail"));
			Assert.Contains("注册名只能是字母、数字或中文", Register(client, "reg<bad>"));
			Assert.Contains("以下词汇不允许当注册名", Register(client, "admin"));
			// Leaving out IsAllow triggers the terms prompt before the other fields are judged.
			Assert.Contains("只有同意并接受论坛注册协议", ForumServer.Post(client, "user_reg.aspx", Form("name", "reg_x", "password", "secret12", "email", "x@example.com")));
			using var other = forum.NewClient();
			Register(other, "reg_taken");
			// reg_taken is registered on a separate client. The same name with a new email gets
			// the name prompt, and a new name with reg_taken's default email gets the email
			// prompt.
			Assert.Contains("会员名已经被占用", Register(client, "reg_taken", "secret12", "other@example.com"));
			Assert.Contains("电子邮件已经被占用", Register(client, "reg_free", "secret12", "reg_taken@example.com"));
		}

		[Fact]
		public void EmailCheckTellsFreeTakenAndInvalid()
		{
			using var client = forum.NewClient();
			Assert.Contains("通过验证", ForumServer.Get(client, "user_chkemail.aspx?option=email&email=free@example.com"));
			// The copied site's data is expected to already hold an account with this address.
			Assert.Contains("已被使用", ForumServer.Get(client, "user_chkemail.aspx?option=email&email=admin@forum.example"));
			Assert.Contains("电子邮件不正确", ForumServer.Get(client, "user_chkemail.aspx?option=email&email=nonsense"));
		}

		[Fact]
		public void UserApiRegistersChecksLogsInAndManagesMembers()
		{
			using var client = forum.NewClient();
			// The steps depend on one another in order: later calls read what earlier ones wrote,
			// and delete comes last.
			Assert.Contains("注册成功", Api(client, "reguser", "api_dan", "<password>secret12</password><email>dan@example.com</email><gender>0</gender><question>q</question><answer>a</answer>"));
			Assert.Contains("<status>1</status>", Api(client, "checkname", "api_dan"));
			Assert.Contains("<status>0</status>", Api(client, "checkname", "api_nobody"));
			Assert.Contains("dan@example.com", Api(client, "getinfo", "api_dan"));
			// Empty elements are sent for the fields left alone. The update answers with status 0,
			// and the next getinfo shows the new email.
			Assert.Contains("<status>0</status>", Api(client, "update", "api_dan", "<password></password><email>dan2@example.com</email><gender></gender><question></question><answer></answer>"));
			Assert.Contains("dan2@example.com", Api(client, "getinfo", "api_dan"));
			Assert.Contains("Login Successed", Api(client, "login", "api_dan", "<password>secret12</password>"));
			// An API login sets the forum's cookie on this same client, and the API logout clears
			// it again.
			Assert.Contains("<b class=\"username\">api_dan</b>", ForumServer.Get(client, "index.aspx"));
			Assert.Contains("Logout Successed", Api(client, "logout", "api_dan"));
			Assert.Contains("您好，游客", ForumServer.Get(client, "index.aspx"));
			Assert.Contains("会员名或密码错误", Api(client, "login", "api_dan", "<password>wrong</password>"));
			// With the wrong key the syskey hash does not match, so the request is refused.
			Assert.Contains("非法请求", Api(client, "checkname", "api_dan", "", "wrong-key"));
			Assert.Contains("锁定操作成功", Api(client, "lock", "api_dan", "<userstatus>1</userstatus>"));
			Assert.Contains("<userstatus>1</userstatus>", Api(client, "getinfo", "api_dan"));
			Assert.Contains("已成功地删除了指定用户", Api(client, "delete", "api_dan"));
		}

		[Fact]
		public void SignInLinkSetsTheLoginCookie()
		{
			using var client = forum.NewClient();
			Register(forum.NewClient(), "link_eve");
			// In the GET form of the API, the same hash goes in the query string and leaves the
			// login cookie on the client. A bad syskey leaves the stranger a guest.
			ForumServer.Get(client, "API/PDO/pdo.aspx?syskey=" + Md5("link_eve" + SysKey) + "&username=link_eve&password=secret12");
			Assert.Contains("<b class=\"username\">link_eve</b>", ForumServer.Get(client, "index.aspx"));
			using var stranger = forum.NewClient();
			ForumServer.Get(stranger, "API/PDO/pdo.aspx?syskey=bad&username=link_eve&password=secret12");
			Assert.Contains("您好，游客", ForumServer.Get(stranger, "index.aspx"));
		}

		[Fact]
		public void SignOutEndsTheLogin()
		{
			using var client = forum.NewClient();
			Register(client, "out_fay");
			Assert.Contains("你已经成功退出登录", ForumServer.Get(client, "user_abandon.aspx?action=logout"));
			Assert.Contains("您好，游客", ForumServer.Get(client, "index.aspx"));
			// A second logout, made as a guest, gets a different prompt.
			Assert.Contains("不需要退出登录", ForumServer.Get(client, "user_abandon.aspx?action=logout"));
		}

		[Fact]
		public void HiddenMemberShowsAsHiddenInTheOnlineLists()
		{
			using var client = forum.NewClient();
			Register(client, "fade_gus");
			Assert.Contains("<a href=\"user_info.aspx?name=fade_gus\">fade_gus</a>", ForumServer.Get(client, "online.aspx"));
			// user_switchfade toggles: the first call switches to hidden and the second back to
			// normal. A guest is asked to sign in instead.
			Assert.Contains("隐身登录", ForumServer.Get(client, "user_switchfade.aspx"));
			using var viewer = forum.NewClient();
			string online = ForumServer.Get(viewer, "online.aspx?filterName=fade_gus");
			Assert.Contains("隐身会员", online);
			// For a hidden member, the online page shows no profile link, and onlineuserlist
			// leaves the name out entirely.
			Assert.DoesNotContain("name=fade_gus", online);
			Assert.DoesNotContain("fade_gus", ForumServer.Get(viewer, "onlineuserlist.aspx"));
			Assert.Contains("正常登录", ForumServer.Get(client, "user_switchfade.aspx"));
			Assert.Contains("请先登录", ForumServer.Get(viewer, "user_switchfade.aspx"));
		}

		[Fact]
		public void ProfileShowsAndEditsTheMember()
		{
			using var client = forum.NewClient();
			Register(client, "info_hal");
			Assert.Contains("<td class=\"name\">info_hal</td>", ForumServer.Get(client, "user_info.aspx?name=info_hal"));
			// postform=1 marks the form as submitted. The signature's BBCode is expected to render
			// as HTML, and the email to show with (at) in place of @.
			Assert.Contains("资料修改成功", ForumServer.Post(client, "user_alter.aspx", Form("postform", "1", "email", "hal2@example.com",
				"sex", "1", "truename", "哈尔", "qq", "12345", "face", "userface/image2.gif", "facewidth", "40", "faceheight", "40", "signature", "hi [b]there[/b]")));
			string info = ForumServer.Get(client, "user_info.aspx?name=info_hal");
			Assert.Contains("hal2(at)example.com", info);
			Assert.Contains("<td class=\"truename\">哈尔</td>", info);
			Assert.Contains("hi <b>there</b>", info);
			Assert.Contains("请正确输入电子信箱", ForumServer.Post(client, "user_alter.aspx", Form("postform", "1", "email", "broken")));
			// oldpass must match the current password before password is changed.
			Assert.Contains("原密码不正确", ForumServer.Post(client, "user_alter.aspx", Form("postform", "1", "email", "hal2@example.com", "oldpass", "wrong12", "password", "newpass1")));
			Assert.Contains("还没有人注册", ForumServer.Get(client, "user_info.aspx?name=nobody_here"));
		}

		[Fact]
		public void SexChosenAtRegistrationShowsOnTheProfileTheFriendListAndTheConsole()
		{
			using var friend = forum.NewMember("sx_pal");
			using var admin = forum.NewConsoleAdmin();
			foreach (var (name, sex) in new[] { ("sx_man", "男"), ("sx_woman", "女") })
			{
				using var member = forum.NewClient();
				// The sex value is read from the registration form's radio button whose label is
				// the wanted text, so the test does not depend on which number stands for which
				// sex.
				string value = System.Text.RegularExpressions.Regex.Match(ForumServer.Get(member, "user_reg.aspx?apply=true"), "name=\"sex\" value=\"(\\d)\"[^>]*/>" + sex).Groups[1].Value;
				ForumServer.Post(member, "user_reg.aspx", Form("IsAllow", "1", "name", name, "password", "secret12", "email", name + "@example.com", "sex", value));
				Assert.Contains("性别</th><td>" + sex + "<", ForumServer.Get(member, "user_info.aspx?name=" + name));
				ForumServer.Get(friend, "additem.aspx?item=friend&name=" + name);
				// The friend list puts the sex cell on the line after the name link.
				Assert.Matches(">" + name + "</a>.*\\n\\s*<td>" + sex + "</td>", ForumServer.Get(friend, "user_friend.aspx"));
				// On the console search, the first result row's sex span carries the id
				// list_ctl01_sex_0.
				Assert.Contains(">" + name + "</a></td><td><span id=\"list_ctl01_sex_0\">" + sex + "<", ForumServer.Get(admin, "admin/admin_user_search.aspx?action=search&name=" + name));
			}
		}

		[Fact]
		public void AvatarIsChosenFromTheSetOrUploaded()
		{
			using var client = forum.NewClient();
			Register(client, "face_ivy");
			Assert.Contains("userface/image3.gif", ForumServer.Get(client, "choose_face.aspx"));
			// The chosen face comes from the built-in set and is shown under the uploadfaces/
			// path.
			Assert.Contains("修改头像成功", ForumServer.Get(client, "user_chgface.aspx?chgface=1&face=userface/image3.gif&facewidth=32&faceheight=32"));
			Assert.Contains("src=\"uploadfaces/userface/image3.gif\"", ForumServer.Get(client, "user_info.aspx?name=face_ivy"));
			// A real GIF from the copied web root is uploaded. The profile then shows it under a
			// numeric .jpg name.
			byte[] gif = File.ReadAllBytes(Path.Combine(forum.WebRoot, "uploadfaces", "userface", "image1.gif"));
			Assert.Contains("头像已上传成功", ForumServer.PostFile(client, "user_upface.aspx", Form(), "file", "me.gif", gif, "image/gif"));
			Assert.Matches("src=\"uploadfaces/\\d+\\.jpg\"", ForumServer.Get(client, "user_info.aspx?name=face_ivy"));
			// The same bytes sent as me.txt with text/plain are refused by the type check.
			Assert.Contains("图片类型只能是.jpg或.gif", ForumServer.PostFile(client, "user_upface.aspx", Form(), "file", "me.txt", gif, "text/plain"));
		}

		[Fact]
		public void LostPasswordComesBackInThreeSteps()
		{
			// The member is registered on a throwaway client, so the recovery below runs as a
			// guest.
			Register(forum.NewClient(), "lost_jo");
			using var client = forum.NewClient();
			Assert.Contains("第一步", ForumServer.Get(client, "user_getback.aspx"));
			// nextstepmark picks the step: 1 shows the stored question for a name, 2 checks the
			// answer, and 3 sets the new password. identitymark carries the name between steps.
			Assert.Contains("<span class=\"question\">pet</span>", ForumServer.Post(client, "user_getback.aspx", Form("nextstepmark", "1", "name", "lost_jo")));
			Assert.Contains("答案不正确", ForumServer.Post(client, "user_getback.aspx", Form("nextstepmark", "2", "identitymark", "lost_jo", "answer", "dog")));
			Assert.Contains("第三步", ForumServer.Post(client, "user_getback.aspx", Form("nextstepmark", "2", "identitymark", "lost_jo", "answer", "cat")));
			Assert.Contains("密码修改成功", ForumServer.Post(client, "user_getback.aspx", Form("nextstepmark", "3", "identitymark", "lost_jo", "newpwd", "newpass1")));
			// An API login with the new password shows the change was stored.
			Assert.Contains("Login Successed", Api(client, "login", "lost_jo", "<password>newpass1</password>"));
			Assert.Contains("该用户名不存在", ForumServer.Post(forum.NewClient(), "user_getback.aspx", Form("nextstepmark", "1", "name", "nobody_here")));
		}

		[Fact]
		public void InviteMailArrivesAtTheMailServer()
		{
			var listener = new TcpListener(IPAddress.Loopback, 25); // settings.config: SmtpServerAddress 127.0.0.1
			listener.Start();
			try
			{
				// One connection is accepted in the background. Its result is awaited only after
				// the forum reports the send.
				Task<string> mail = Task.Run(() => ReceiveMail(listener));
				var invite = Form("From", "kim@example.com", "To", "friend@example.com", "subject", "invite", "Content", "your code INV123");
				// Before the code exists, even a guest's send is refused.
				Assert.Contains("该邀请码不存在或已被使用!", ForumServer.Post(forum.NewClient(), "send_email.aspx?act=send&Code=INV123", invite));
				using var client = forum.NewMember("inv_kim");
				// the page that hands out codes (InviteCode.AddCode) is not part of this program: the code goes into the database as it would
				Assert.Equal(0, sqlite3_open(Path.Combine(forum.WebRoot, "App_Data", "galraria.db"), out IntPtr db));
				// The insert goes into the live database file that the server also uses. The busy
				// timeout lets it wait up to 10 s for a lock.
				sqlite3_busy_timeout(db, 10000);
				// UserID is taken by name, so the code belongs to inv_kim, the member who sends it
				// below.
				int rc = sqlite3_exec(db, "insert into Dv_inviteCode (userid, code, state, EndDate) select UserID, 'INV123', 1, '2099-01-01' from Dv_user where UserName='inv_kim'", IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
				sqlite3_close(db);
				// rc is checked only after close, so the handle is released even if the insert
				// failed.
				Assert.Equal(0, rc);
				Assert.Contains("请输入接收者地址", ForumServer.Post(client, "send_email.aspx?act=send&Code=INV123", Form("From", "kim@example.com", "To", "")));
				Assert.Contains("发送邀请码成功", ForumServer.Post(client, "send_email.aspx?act=send&Code=INV123", invite));
				// Waits at most 30 s for the SMTP exchange. On a timeout, data stays empty and the
				// checks below fail.
				string data = mail.Wait(TimeSpan.FromSeconds(30)) ? mail.Result : "";
				Assert.Contains("To: <friend@example.com>", data);
				Assert.Contains("your code INV123", data);
				// The successful send uses up the code, so sending it again is refused.
				Assert.Contains("该邀请码不存在或已被使用!", ForumServer.Post(client, "send_email.aspx?act=send&Code=INV123", invite));
			}
			finally
			{
				listener.Stop();
			}
		}

		// the SQLite library that the server's database stand-in runs on
		[DllImport("libsqlite3.so.0")] static extern int sqlite3_open(string file, out IntPtr db);
		[DllImport("libsqlite3.so.0")] static extern int sqlite3_busy_timeout(IntPtr db, int ms);
		[DllImport("libsqlite3.so.0")] static extern int sqlite3_exec(IntPtr db, string sql, IntPtr callback, IntPtr arg, IntPtr error);
		[DllImport("libsqlite3.so.0")] static extern int sqlite3_close(IntPtr db);

		// a plain SMTP server for one message: answers every command, returns what DATA carried
		static string ReceiveMail(TcpListener listener)
		{
			// Greets with 220, answers DATA with 354, QUIT with 221 and any other command with
			// 250. Reading as Latin-1 keeps every byte as one character.
			using var socket = listener.AcceptTcpClient();
			using var stream = socket.GetStream();
			var reader = new StreamReader(stream, Encoding.Latin1);
			var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true };
			writer.WriteLine("220 test");
			var data = new StringBuilder();
			for (string line; (line = reader.ReadLine()) != null;)
			{
				string cmd = line.ToUpperInvariant();
				if (cmd.StartsWith("DATA"))
				{
					writer.WriteLine("354 go on");
					// Lines are kept as sent until the lone "." that ends DATA, which is not
					// included.
					for (string l; (l = reader.ReadLine()) != null && l != ".";)
						data.AppendLine(l);
					writer.WriteLine("250 queued");
				}
				else if (cmd.StartsWith("QUIT"))
				{
					writer.WriteLine("221 bye");
					break;
				}
				else
					writer.WriteLine("250 ok");
			}
			// If the peer closes without sending DATA, the result is an empty string.
			return data.ToString();
		}
	}
}
