/*
 * Drives the forum's XML service endpoint over HTTP and checks its replies, then builds and runs
 * the library example against the same forum. Api builds each XML request, signs it with the MD5
 * of the user name followed by the key, posts it as UTF-8 and decodes the reply as GB2312 through
 * Gb. The first service test takes one member through a name check, registration, lookup and
 * login, then uses the GET form of the endpoint to sign in a browser. The second test sends a
 * wrong key and a wrong program id. LibraryExampleTests compiles example.cs with mcs inside the
 * web root, runs it under mono and asserts on the lines it prints.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Galraria.Tests
{
	/// <summary>
	/// 整合接口的另一版本 api/1.0/ServicePage.aspx: XML 请求, GB2312 的 XML 应答
	/// </summary>
	[Collection("forum")]
	public class ServiceTests
	{
		const string SysKey = "galraria-pdo-key"; // web/api/1.0/pdo.config
		readonly ForumServer forum;

		public ServiceTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static string Md5(string text)
		{
			// Lower-case hex of the MD5 of the UTF-8 bytes, 32 characters; both the XML syskey and
			// the sign-in link's syskey are built with it.
			return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
		}

		static string Gb(HttpResponseMessage r)
		{
			// The body is read whole as bytes and decoded as GB2312, so the Chinese messages
			// compare as text; .Result blocks until the body arrives.
			return Encoding.GetEncoding("gb2312").GetString(r.Content.ReadAsByteArrayAsync().Result);
		}

		static string Api(HttpClient client, string action, string name, string extra = "", string key = SysKey, string appid = "oblog")
		{
			// The syskey is Md5(name + key), not the key itself, so it changes with each user name
			// and with each key. extra is spliced in verbatim after username, and nothing here
			// escapes name or extra, so callers pass well-formed XML.
			string xml = "<?xml version=\"1.0\"?><root><appid>" + appid + "</appid><action>" + action + "</action><syskey>" + Md5(name + key)
				+ "</syskey><username>" + name + "</username>" + extra + "</root>";
			return Gb(client.PostAsync("api/1.0/ServicePage.aspx", new StringContent(xml, Encoding.UTF8, "text/xml")).Result);
		}

		[Fact]
		public void ServiceRegistersChecksAndSignsInMembers()
		{
			using var client = forum.NewClient();
			// Status 0 means the name is still free; the same check after registration returns the
			// taken-name message.
			Assert.Contains("<status>0</status>", Api(client, "checkname", "svc_sam"));
			Assert.Contains("成功注册", Api(client, "reguser", "svc_sam", "<password>secret12</password><email>sam@example.com</email><gender>1</gender><question>q</question><answer>a</answer>"));
			Assert.Contains("<td class=\"name\">svc_sam</td>", ForumServer.Get(client, "user_info.aspx?name=svc_sam"));
			Assert.Contains("用户名“svc_sam”已被注册", Api(client, "checkname", "svc_sam"));
			// The name is new but the email belongs to the first member, so registration is
			// refused on the email.
			Assert.Contains("电子邮件“sam@example.com”已被使用", Api(client, "reguser", "svc_sid", "<password>secret12</password><email>sam@example.com</email><question>q</question><answer>a</answer>"));
			// A three-character password is outside 6 to 20 and is refused.
			Assert.Contains("密码应为6-20位", Api(client, "reguser", "svc_sid", "<password>123</password><question>q</question><answer>a</answer>"));
			string info = Api(client, "getinfo", "svc_sam");
			Assert.Contains("<email>sam@example.com</email>", info);
			Assert.Contains("<username>svc_sam</username>", info);
			Assert.Contains("登录失败，密码不正确", Api(client, "login", "svc_sam", "<password>wrong</password>"));
			// The login succeeds on the same client that the next request uses, and the index page
			// then shows the member's name.
			Assert.Contains("登录成功", Api(client, "login", "svc_sam", "<password>secret12</password>"));
			Assert.Contains("<b class=\"username\">svc_sam</b>", ForumServer.Get(client, "index.aspx"));

			// the sign-in link: the same login for a browser
			using var browser = forum.NewClient();
			// A second client with its own session signs in only through this GET link, which
			// carries the syskey and the plain password in the query.
			ForumServer.Get(browser, "api/1.0/ServicePage.aspx?syskey=" + Md5("svc_sam" + SysKey) + "&username=svc_sam&password=secret12");
			Assert.Contains("<b class=\"username\">svc_sam</b>", ForumServer.Get(browser, "index.aspx"));
		}

		[Fact]
		public void ServiceRefusesAWrongKeyOrProgram()
		{
			using var client = forum.NewClient();
			// A key other than SysKey gives a different hash, so the check fails with status 1.
			string wrongKey = Api(client, "checkname", "svc_tom", "", "wrong-key");
			Assert.Contains("<status>1</status>", wrongKey);
			Assert.Contains("安全码不正确", wrongKey);
			// The right key with appid "shop" is refused on the program id instead.
			Assert.Contains("程序标识 “shop”不合法", Api(client, "checkname", "svc_tom", "", SysKey, "shop"));
			// A bad syskey on the GET link is refused, and the guest greeting afterwards shows
			// that no sign-in happened.
			Assert.Contains("安全码不正确", ForumServer.Get(client, "api/1.0/ServicePage.aspx?syskey=bad&username=admin&password=admin888"));
			Assert.Contains("您好，游客", ForumServer.Get(client, "index.aspx"));
		}
	}

	/// <summary>
	/// README 的类库示例 (example.cs): 用 Mono 编译后对测试论坛的数据库运行
	/// </summary>
	[Collection("forum")]
	public class LibraryExampleTests
	{
		readonly ForumServer forum;

		public LibraryExampleTests(ForumServer forum)
		{
			this.forum = forum;
		}

		static string Run(string file, string args, string dir, string monoPath = null)
		{
			var psi = new ProcessStartInfo(file, args) { WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
			if (monoPath != null)
				psi.Environment["MONO_PATH"] = monoPath;
			// Runs the command in dir. If the exit code is not 0, the test fails with the command
			// line and the combined stdout and stderr. MONO_PATH is set only when monoPath is
			// given.
			using var p = Process.Start(psi);
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, file + " " + args + ":\n" + output);
			return output;
		}

		[Fact]
		public void ExamplePrintsTheForumsBoardsTopicsAndUsers()
		{
			using var amy = forum.NewMember("lib_amy");
			int first = ForumServer.NewTopicId(ForumServer.PostTopic(amy, "lib topic one", "the first topic"));
			using var bob = forum.NewMember("lib_bob");
			int second = ForumServer.NewTopicId(ForumServer.PostTopic(bob, "lib topic two", "the second topic"));

			string repo = AppContext.BaseDirectory;
			// Climbs from the test binaries to each parent directory until one holds example.cs.
			// TrimEnd drops a trailing slash so that GetDirectoryName moves up a level.
			while (!File.Exists(Path.Combine(repo, "example.cs")))
				repo = Path.GetDirectoryName(repo.TrimEnd('/'));
			// as the README runs it on web/: the exe in the web root, its config the site's Web.config
			string web = forum.WebRoot;
			Run("mcs", "-out:example.exe -r:bin/Galraria.dll -r:System.Data -r:System.Drawing " + Path.Combine(repo, "example.cs"), web);
			// The site's Web.config becomes example.exe.config, so the program reads the site's
			// settings. Any earlier copy is overwritten.
			File.Copy(Path.Combine(web, "Web.config"), Path.Combine(web, "example.exe.config"), true);
			string output = Run("mono", "example.exe", web, Path.Combine(web, "bin"));

			Assert.Contains("board: 2 综合讨论区", output);
			// The topic ids come from the posts made above, so the expected lines match whatever
			// ids the shared forum gave them; user and row ids are matched with patterns.
			Assert.Contains("topic: " + first + " lib topic one by lib_amy in 综合讨论区", output);
			Assert.Contains("topic: " + second + " lib topic two by lib_bob in 综合讨论区", output);
			Assert.Matches("user: \\d+ lib_amy topics 1", output);
			Assert.Matches("row 0: 1 欢迎使用 Galraria BBS\nrow 1: \\d+ \\S", output);
			Assert.Contains("weeks from 2008-01-01 to 2008-03-01: 8", output);
			Assert.Contains("thumbnail: 100x75", output);
		}
	}
}
