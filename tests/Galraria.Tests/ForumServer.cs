using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

namespace Galraria.Tests
{
	[CollectionDefinition("forum")]
	public class ForumCollection : ICollectionFixture<ForumServer> { }

	// One forum for the whole run: a copy of the built web/ (without its database)
	// served by ./serve.sh on a free port; stopped with its process group at the end.
	public class ForumServer : IDisposable
	{
		public string BaseUrl { get; private set; }
		public string WebRoot { get; private set; }
		readonly string temp, log;
		readonly Process proc;

		[DllImport("libc", SetLastError = true)]
		static extern int kill(int pid, int sig);

		public ForumServer()
		{
			Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); // GB2312 pages
			string repo = AppContext.BaseDirectory;
			while (!File.Exists(Path.Combine(repo, "serve.sh")))
				repo = Path.GetDirectoryName(repo.TrimEnd('/')) ?? throw new Exception("serve.sh not found above " + AppContext.BaseDirectory);
			// GALRARIA_WEBROOT: serve another built web root (e.g. a trial one) instead of web/
			string source = Environment.GetEnvironmentVariable("GALRARIA_WEBROOT") ?? Path.Combine(repo, "web");
			temp = Directory.CreateTempSubdirectory("galraria-test.").FullName;
			WebRoot = Path.Combine(temp, "web");
			Copy(source, WebRoot);
			log = Path.Combine(temp, "serve.log");

			var l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			BaseUrl = "http://127.0.0.1:" + port + "/";

			// setsid: serve.sh leads its own process group, so Dispose can stop it with its children
			var psi = new ProcessStartInfo("bash") { WorkingDirectory = repo, UseShellExecute = false };
			foreach (var a in new[] { "-c", "exec setsid ./serve.sh \"$0\" >\"$1\" 2>&1 </dev/null", WebRoot, log })
				psi.ArgumentList.Add(a);
			psi.Environment["PORT"] = port.ToString();
			proc = Process.Start(psi);

			var deadline = DateTime.UtcNow.AddSeconds(120);
			using (var c = new HttpClient())
			{
				while (true)
				{
					if (proc.HasExited)
						Fail("serve.sh exited with " + proc.ExitCode);
					var left = deadline - DateTime.UtcNow;
					if (left <= TimeSpan.Zero)
						Fail("no answer from " + BaseUrl + " in 120 s");
					try
					{
						using var cts = new CancellationTokenSource(left);
						var r = c.GetAsync(BaseUrl, cts.Token).Result;
						if (r.StatusCode != HttpStatusCode.BadGateway) // 502: Mono not listening yet
							break;
					}
					catch (Exception) { }
					Thread.Sleep(500);
				}
			}
		}

		void Fail(string why)
		{
			Dispose(false);
			string tail = File.Exists(log) ? string.Join("\n", File.ReadLines(log).TakeLast(40)) : "(no log)";
			throw new Exception(why + "; serve.sh log " + log + ":\n" + tail);
		}

		static void Copy(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (var d in Directory.GetDirectories(from))
				Copy(d, Path.Combine(to, Path.GetFileName(d)));
			foreach (var f in Directory.GetFiles(from))
			{
				bool db = Path.GetFileName(from).Equals("App_Data", StringComparison.OrdinalIgnoreCase) && (f.EndsWith(".db") || f.Contains(".db-"));
				if (!db)
					File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			}
		}

		// a browser session: its own cookies, follows redirects
		public HttpClient NewClient()
		{
			var h = new HttpClientHandler { CookieContainer = new CookieContainer(), UseCookies = true, AllowAutoRedirect = true };
			return new HttpClient(h) { BaseAddress = new Uri(BaseUrl), Timeout = TimeSpan.FromSeconds(120) };
		}

		// a member who has just registered, and so is signed in
		public HttpClient NewMember(string name)
		{
			var client = NewClient();
			Post(client, "user_reg.aspx", new Dictionary<string, string> { { "IsAllow", "1" }, { "name", name },
				{ "password", "secret12" }, { "email", name + "@example.com" }, { "sex", "1" } });
			return client;
		}

		// the administrator, signed in through the user API's link (web/api/1.0/pdo.config holds the key)
		public HttpClient NewAdmin()
		{
			var client = NewClient();
			string key = Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes("admin" + "galraria-pdo-key"))).ToLowerInvariant();
			Get(client, "API/PDO/pdo.aspx?syskey=" + key + "&username=admin&password=admin888");
			Get(client, "online.aspx"); // turns the API's short login into the full one
			return client;
		}

		// the administrator, also signed in to the admin console (admin_login.aspx with the admin table's name and password)
		public HttpClient NewConsoleAdmin()
		{
			var client = NewAdmin();
			Post(client, "admin_login.aspx", new Dictionary<string, string> { { "do_action", "do_admin_login" }, { "admin", "admin" }, { "password", "admin888" } });
			return client;
		}

		// a server form posted back as a browser does: the page's hidden fields and the given name/value pairs
		public static string PostBack(HttpClient client, string path, params string[] fields)
		{
			var form = Hidden(Get(client, path));
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			return Post(client, path, form);
		}

		// a form's fields from name, value, name, value, ...
		public static Dictionary<string, string> Form(params string[] pairs)
		{
			var form = new Dictionary<string, string>();
			for (int i = 0; i < pairs.Length; i += 2)
				form[pairs[i]] = pairs[i + 1];
			return form;
		}

		// a topic of type pt (0 topic, 1 poll, 4 reward, 6 PK) posted through the editor's form with the fields the member filled in
		public static string PostTopic(HttpClient client, string title, string body, string pt = "0", params string[] fields)
		{
			var form = Hidden(Get(client, "board_addtopic.aspx?boardid=2&pt=" + pt));
			form["title"] = title;
			form["body"] = body;
			for (int i = 0; i < fields.Length; i += 2)
				form[fields[i]] = fields[i + 1];
			return Post(client, "board_addtopic.aspx?boardid=2&pt=" + pt, form);
		}

		// the new topic's id, from the prompt's link to it
		public static int NewTopicId(string html)
		{
			return int.Parse(Regex.Match(html, "topic\\.aspx\\?topicid=(\\d+)").Groups[1].Value);
		}

		public static string Reply(HttpClient client, int topic, string body)
		{
			var form = Hidden(Get(client, "topic_addreply.aspx?topicid=" + topic));
			form["body"] = body;
			return Post(client, "topic_addreply.aspx?topicid=" + topic, form);
		}

		// the HTML that comes back, whatever the status (an error page shows why)
		public static string Get(HttpClient client, string path)
		{
			return Read(client.GetAsync(path.TrimStart('/')).Result);
		}

		public static string Post(HttpClient client, string path, IEnumerable<KeyValuePair<string, string>> form)
		{
			return Read(client.PostAsync(path.TrimStart('/'), new FormUrlEncodedContent(form)).Result);
		}

		public static string PostFile(HttpClient client, string path, IDictionary<string, string> form, string field, string fileName, byte[] data, string contentType = "application/octet-stream")
		{
			// part headers in plain UTF-8 as browsers send them (Mono does not decode =?utf-8?B?...?= names)
			var m = new MultipartFormDataContent { HeaderEncodingSelector = (_, _) => Encoding.UTF8 };
			foreach (var kv in form)
				m.Add(new StringContent(kv.Value), kv.Key);
			var file = new ByteArrayContent(data);
			file.Headers.TryAddWithoutValidation("Content-Disposition", "form-data; name=\"" + field + "\"; filename=\"" + fileName + "\"");
			file.Headers.TryAddWithoutValidation("Content-Type", contentType);
			m.Add(file);
			return Read(client.PostAsync(path.TrimStart('/'), m).Result);
		}

		// the page's hidden inputs (__VIEWSTATE, __EVENTVALIDATION, ...) that a postback sends back
		public static Dictionary<string, string> Hidden(string html)
		{
			var fields = new Dictionary<string, string>();
			foreach (Match m in Regex.Matches(html, "<input[^>]*type=\"hidden\"[^>]*>", RegexOptions.IgnoreCase))
			{
				var name = Regex.Match(m.Value, "name=\"([^\"]*)\"");
				var value = Regex.Match(m.Value, "value=\"([^\"]*)\"");
				if (name.Success)
					fields[WebUtility.HtmlDecode(name.Groups[1].Value)] = WebUtility.HtmlDecode(value.Groups[1].Value);
			}
			return fields;
		}

		static string Read(HttpResponseMessage r)
		{
			return r.Content.ReadAsStringAsync().Result;
		}

		public void Dispose()
		{
			Dispose(true);
		}

		void Dispose(bool removeFiles)
		{
			if (proc != null && !proc.HasExited)
			{
				kill(-proc.Id, 15); // SIGTERM to the group: serve.sh stops nginx and mono
				if (!proc.WaitForExit(15000))
					kill(-proc.Id, 9);
				proc.WaitForExit(5000);
			}
			if (removeFiles)
				try { Directory.Delete(temp, true); } catch (Exception) { }
		}
	}
}
