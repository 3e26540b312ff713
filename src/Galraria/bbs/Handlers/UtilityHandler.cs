/*
 * Helpers shared by forum pages. They send the user to prompt.aspx or a script alert and end the
 * request, and write operation logs and robot visits through a Connection. They also build board
 * and moderator links, change one settings.config value and drop the cached settings, create dated
 * or per-user upload folders, mask IPs, and throttle repeated actions by session time. The shorter
 * Prompt overloads fill defaults and forward to the eight-argument form.
 */
using System;
using System.Web;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.Handlers
{
	/// <summary>
	/// Each member's name forms both the settings key ("Visit" gives "VisitSpan") and the session
	/// key used by CheckActionSpan.
	/// </summary>
	public enum ActionSpanEnum
	{
		Visit
	}

	/// <summary>
	/// 页面共用的提示、日志与地址改写
	/// </summary>
	public class UtilityHandler
	{
		#region Prompt
		/// <summary>
		/// Shows back enabled with no title, links, autojump, markpic or pdoUrl, sent as a
		/// redirect.
		/// </summary>
		public static void Prompt(string message)
		{
			Prompt(message, null, null, null, true, string.Empty);
		}

		public static void Prompt(string message, string title, string links)
		{
			Prompt(message, title, links, null, true, string.Empty);
		}

		public static void Prompt(string message, string title, string links, string autojump)
		{
			Prompt(message, title, links, autojump, true, string.Empty);
		}

		public static void Prompt(string message, string title, string links, string autojump, bool showback)
		{
			Prompt(message, title, links, autojump, showback, string.Empty);
		}

		public static void Prompt(string message, string title, string links, string autojump, bool showback, string markpic)
		{
			Prompt(message, title, links, autojump, showback, markpic, false, string.Empty);
		}

		public static void Prompt(string message, string title, string links, string autojump, bool showback, string markpic, bool isPost)
		{
			Prompt(message, title, links, autojump, showback, markpic, isPost, string.Empty);
		}

		/// <summary>
		/// 转到提示页 prompt.aspx 显示信息, 结束当前请求。isPost 为真时以表单提交
		/// (可带提示图片 markpic), 否则转向; pdoUrl 是整合接口要在提示页执行的地址。
		/// </summary>
		public static void Prompt(string message, string title, string links, string autojump, bool showback, string markpic, bool isPost, string pdoUrl)
		{
			// When PathUpSeek is empty the address is just "prompt.aspx", relative to the current
			// page.
			string url = Fetch.PathUpSeek;
			url += (url.Length > 0 ? "/" : string.Empty) + "prompt.aspx";
			HttpResponse response = HttpContext.Current.Response;
			if (isPost)
			{
				response.Clear();
				// pdoUrl always travels in the query string, encoded twice like the other values.
				response.Write("<form id=\"prompt\" method=\"post\" action=\"" + url + "?GetPdoUrl=" + Encode(pdoUrl) + "\">");
				// Name and value pairs. Each value is HTML-attribute-encoded, so quotes and angle
				// brackets cannot break the hidden inputs.
				string[,] fields = { { "__Prompt_Message__", message }, { "__Prompt_Title__", title }, { "__Prompt_Links__", links }, { "__Prompt_AutoJump__", autojump },
					{ "__Prompt_IsShowBack__", showback ? "1" : "0" }, { "__markpic__", markpic }, { "__HTTP_REFERER__", Fetch.Referrer } };
				for (int i = 0; i < fields.GetLength(0); i++)
					response.Write("<input type=\"hidden\" name=\"" + fields[i, 0] + "\" value=\"" + HttpUtility.HtmlAttributeEncode(fields[i, 1]) + "\" />");
				// The script submits the form at once; the noscript button lets users without
				// scripts continue.
				response.Write("<noscript><input type=\"submit\" value=\"继续\" /></noscript></form><script type=\"text/javascript\">document.getElementById('prompt').submit();</script>");
				// Ending the response here keeps the redirect below from running on the post
				// branch.
				response.End();
			}
			// Redirect branch: every text value is double-encoded, and showback becomes "1" or
			// "0".
			url += "?Prompt_Message=" + Encode(message)
				+ "&Prompt_Title=" + Encode(title) + "&Prompt_Links=" + Encode(links)
				+ "&Prompt_AutoJump=" + Encode(autojump) + "&Prompt_IsShowBack=" + (showback ? "1" : "0")
				+ "&__HTTP_REFERER__=" + Encode(Fetch.Referrer) + "&GetPdoUrl=" + Encode(pdoUrl);
			// Global.asax 据此在请求出错时仍转到提示页 (Mono 在页面构造时不会中止请求)
			HttpContext.Current.Items["PromptUrl"] = url;
			// Passing true ends the current request after the redirect header.
			response.Redirect(url, true);
		}

		/// <summary>
		/// 参数在提示页里还要再经 UrlDecode 一次, 所以编码两次
		/// </summary>
		private static string Encode(string text)
		{
			// Example: "a b" becomes "a+b", then "a%2bb". A null text is treated as empty.
			return HttpUtility.UrlEncode(HttpUtility.UrlEncode(text == null ? string.Empty : text));
		}

		/// <summary>
		/// 用脚本弹出提示并返回上一页
		/// </summary>
		public static void UserAlert(string message)
		{
			UserAlert(message, "history.back();");
		}

		public static void UserAlert(string message, string script)
		{
			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			// Backslashes are doubled before quotes are escaped, so "it's" becomes "it\'s" and the
			// new escape is not doubled again.
			response.Write("<script type=\"text/javascript\">alert('" + message.Replace("\\", "\\\\").Replace("'", "\\'") + "');" + script + "</script>");
			response.End();
		}

		/// <summary>
		/// 游客转到登录提示
		/// </summary>
		public static void RequireLogin()
		{
			// The links argument is the link text and address, joined by a comma.
			if (User.Current.IsGuest)
				Prompt("你还没有登录，不能进行该操作，请先登录；若还未注册，建议先注册成为论坛会员。", null, "注册新会员," + Rewrite("user_reg.aspx", "user_reg" + Property.Extension), null);
		}
		#endregion

		#region Log
		public static void InsertLog(string content, string username, bool isAdmin, Connection conn, string hiddenFields)
		{
			// The bool becomes log type 1 or 0, and userid and boardid are logged as 0.
			InsertLog(content, username, isAdmin ? 1 : 0, conn, hiddenFields, 0, 0);
		}

		/// <summary>
		/// 写入操作日志; hiddenFields 是不记录值的表单项 (以逗号分隔)
		/// </summary>
		public static void InsertLog(string content, string username, int type, Connection conn, string hiddenFields, int userid, int boardid)
		{
			HttpRequest request = HttpContext.Current.Request;
			// Wrapping in commas makes the match whole names only. With "Password", the key
			// "password" is masked, but "pass" is not.
			string hidden = "," + (hiddenFields == null ? string.Empty : hiddenFields.ToLower()) + ",";
			string form = string.Empty;
			foreach (string key in request.Form.AllKeys)
			{
				// Null keys and keys beginning with "__" are left out of the log.
				if (key == null || key.StartsWith("__"))
					continue;
				// Fields named in hiddenFields are logged as "***" instead of their values.
				form += "&" + key + "=" + (hidden.IndexOf("," + key.ToLower() + ",") < 0 ? request.Form[key] : "***");
			}
			// The query string plus the form text is cut by Text.Left to 250 characters. The time
			// comes from conn.DbDateFunc inside the SQL.
			conn.Execute("insert into " + Fetch.TablePrefix + "log (l_username, l_content, l_type, l_boardid, l_ip, l_page, l_url, l_addtime) values ('"
				+ Text.SqlEncode(username) + "', '" + Text.SqlEncode(content) + "', " + type + ", " + boardid + ", '" + Text.SqlEncode(Fetch.UserIp) + "', '"
				+ Text.SqlEncode(request.FilePath) + "', '" + Text.SqlEncode(Text.Left(request.Url.Query + form, 250, false)) + "', " + conn.DbDateFunc + ")");
		}
		#endregion

		#region Rewrite
		/// <summary>
		/// 地址改写: 论坛没有开启 URL 改写, 用原地址
		/// </summary>
		public static string Rewrite(string origin, string rewrited)
		{
			// Returns origin unchanged, whatever rewritten form is given; callers still build both
			// forms.
			return origin;
		}

		public static string Rewrite(string origin, string rewrited, string rewritedir)
		{
			return origin;
		}
		#endregion

		/// <summary>
		/// 版主名单 (以 | 分隔) 转为会员链接
		/// </summary>
		public static string DisplayBoardMaster(string boardMaster)
		{
			string html = string.Empty;
			if (boardMaster != null)
			{
				// Names are trimmed and blanks skipped. For example, "a||b " gives two links
				// separated by one space.
				foreach (string name in boardMaster.Split('|'))
				{
					if (name.Trim().Length > 0)
						html += (html.Length > 0 ? " " : string.Empty) + "<a href=\"" + Rewrite("user_info.aspx?name=" + Fetch.UrlEncode(name.Trim()), "info-" + Fetch.UrlEncode(name.Trim()) + Property.Extension) + "\">" + Text.HtmlEncode(name.Trim()) + "</a>";
				}
			}
			// A null or all-blank list gives the fixed no-moderator text.
			return html.Length > 0 ? html : "暂无版主";
		}

		/// <summary>
		/// 版面的链接
		/// </summary>
		public static string BoardLink(string boardType, int boardid)
		{
			return "<a href=\"" + Rewrite("board.aspx?boardid=" + boardid, "board-" + boardid + Property.Extension) + "\">" + boardType + "</a>";
		}

		/// <summary>
		/// 用脚本转到另一个页面
		/// </summary>
		public static void WindowLocation(string url)
		{
			HttpResponse response = HttpContext.Current.Response;
			response.Clear();
			// Single quotes are escaped so the address stays inside the script string.
			response.Write("<script type=\"text/javascript\">window.location.href='" + url.Replace("'", "\\'") + "';</script>");
			response.End();
		}

		/// <summary>
		/// 改写论坛基本设置 (files/config/settings.config) 中一项的值, 设置都存在 add 节点的 value 里
		/// </summary>
		public static void ResetConfig(string key, string value, System.Xml.XmlNodeType nodeType)
		{
			string path = Fetch.MapPath("files/config/settings.config");
			System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
			// Keeping whitespace preserves the file's layout when it is saved back.
			doc.PreserveWhitespace = true;
			doc.Load(path);
			((System.Xml.XmlElement)doc.SelectSingleNode("//add[@key='" + key + "']")).SetAttribute("value", value);
			doc.Save(path);
			// Removing the "ForumSettings" cache entry makes the next read load the saved file.
			HttpRuntime.Cache.Remove("ForumSettings");
		}

		/// <summary>
		/// 记录搜索引擎的来访 (robotsadvent 表, 后台 admin_robotsadvent 列出)
		/// </summary>
		public static void CatchRobotsAdvent(string page, Connection conn)
		{
			// Nothing is written unless Fetch.IsRobots is true.
			if (Fetch.IsRobots)
				conn.Execute("insert into " + Fetch.TablePrefix + "robotsadvent(agentinfo, pagetitle, realurl, rawurl, happentime) values('" + Text.SqlEncode(Fetch.UserBrowser) + "', '" + Text.SqlEncode(page) + "', '" + Text.SqlEncode(Fetch.CurrentUrl) + "', '" + Text.SqlEncode(Fetch.webCurrentUrl) + "', " + conn.DbDateFunc + ")");
		}

		/// <summary>
		/// 所有版面的置顶主题 (无图版的主题列表用)
		/// </summary>
		public static System.Data.DataTable GetToppedTopics(Connection conn)
		{
			// Topics pinned in a board or pinned everywhere that are not deleted, newest last post
			// first.
			return conn.GetDataTable("select topicid, boardid, istop, istopall, title, PostUserName, hits, Child, LastPostTime from " + Fetch.TablePrefix + "topic where (istop<>0 or istopall<>0) and isdelete=0 order by LastPostTime desc");
		}

		/// <summary>
		/// 论坛结构 (分类与版面) 改动后重写版面缓存文件
		/// </summary>
		public static void RewriteBoardStructureCacheFile(Connection conn)
		{
			ForumCaching.RebuildBoardCacheFile(conn);
		}

		/// <summary>
		/// 建立上传附件的目录, 返回按月分的子目录名 (如 200812/)
		/// </summary>
		public static string CreateAttachFolder()
		{
			// The folder name is year and month, e.g. December 2008 gives "200812/". It is
			// returned relative to uploadfiles.
			return CreateFolder(Config.uploadfiles, DateTime.Now.ToString("yyyyMM") + "/");
		}

		/// <summary>
		/// 建立会员相片的目录 (picuploadfiles 下按会员 ID 分), 返回子目录名 (如 12/)
		/// </summary>
		public static string CreatePicAttachFolder(string userid)
		{
			return CreateFolder(Config.Settings["picuploadfiles"], userid + "/");
		}

		/// <summary>
		/// 在上传目录 root 下建立子目录 folder, 不成功时返回空
		/// </summary>
		private static string CreateFolder(string root, string folder)
		{
			try
			{
				// Creating a folder that already exists succeeds, so repeated calls are harmless.
				System.IO.Directory.CreateDirectory(Fetch.MapPath(root + folder));
			}
			catch (System.IO.IOException)
			{
				return string.Empty;
			}
			return folder;
		}

		/// <summary>
		/// 没有权限时把 IP 的后两段换成 *
		/// </summary>
		public static string HiddenIp(string ip, bool show)
		{
			if (show || ip == null)
				return ip;
			string[] parts = ip.Split('.');
			return parts.Length == 4 ? parts[0] + "." + parts[1] + ".*.*" : "*";
		}

		/// <summary>
		/// 两次访问的最小间隔 (设置 VisitSpan 秒, 管理员不受限制)
		/// </summary>
		public static void CheckActionSpan(Connection conn, int power, ActionSpanEnum action, User user)
		{
			int span;
			// Power 1 is exempt. A missing, non-numeric or non-positive setting turns the check
			// off.
			if (power == 1 || !int.TryParse(Config.Settings[action.ToString() + "Span"], out span) || span <= 0)
				return;
			string key = "ActionSpan_" + action;
			object last = SessionState.Get(key);
			// The time is stored before comparing, so every attempt, even a rejected one, restarts
			// the wait.
			SessionState.Set(key, DateTime.Now);
			// With span 10 and the last attempt 4 seconds ago, the user is prompted.
			if (last != null && DateTime.Now.Subtract((DateTime)last).TotalSeconds < span)
			{
				// The connection is closed first because Prompt ends the request and the caller
				// gets no chance to close it.
				conn.Close();
				Prompt("您的操作过于频繁, 请在" + span + "秒后再试。");
			}
		}
	}
}
