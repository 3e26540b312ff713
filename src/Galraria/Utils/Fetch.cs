/*
 * Static helpers around the current HttpRequest. They read trimmed query and form values and clean
 * them by a CheckGetEnum mode, map forum-relative paths to physical ones, and report the client
 * address, browser, referrer and template choice. RegExp holds shape checks, and each of them
 * except IsNumeric returns false on null.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Galraria.Web.Configuration;

namespace Galraria.Utils
{
	/// <summary>
	/// 取得请求、路径和论坛配置
	/// </summary>
	public class Fetch
	{
		private static HttpRequest Request
		{
			get { return HttpContext.Current.Request; }
		}

		public static ForumSystemConfigInfo GetCurrentForumSystemConfigInfo()
		{
			return ForumSystemConfigInfo.Current;
		}

		public static string TablePrefix
		{
			get { return GetCurrentForumSystemConfigInfo().TablePrefix; }
		}

		public static string Get(string name)
		{
			// A missing parameter becomes an empty string, so callers never receive null.
			string value = Request.QueryString[name];
			return value == null ? string.Empty : value.Trim();
		}

		public static string Get(string name, CheckGetEnum check)
		{
			return Check(Get(name), check);
		}

		public static string Post(string name)
		{
			string value = Request.Form[name];
			return value == null ? string.Empty : value.Trim();
		}

		public static string Post(string name, CheckGetEnum check)
		{
			return Check(Post(name), check);
		}

		/// <summary>
		/// 按检查方式处理参数, 数字参数不合法时提示参数错误
		/// </summary>
		public static string Check(string value, CheckGetEnum check)
		{
			switch (check)
			{
				// An empty value passes. A non-numeric value triggers the prompt. The value itself
				// is returned unchanged.
				case CheckGetEnum.Int:
					if (value.Length > 0 && !Text.IsNumeric(value))
						Galraria.bbs.Handlers.UtilityHandler.Prompt("参数错误, 请返回。");
					return value;
				case CheckGetEnum.Safety:
					// The removals run in order. "a';--b" becomes "a;--b", then "a--b", then "ab".
					return value.Replace("'", string.Empty).Replace(";", string.Empty).Replace("--", string.Empty);
				case CheckGetEnum.NoHTML:
					return Text.HtmlEncode(value);
				case CheckGetEnum.RegExp:
					// Everything except word characters, spaces and commas is removed, so "1,2;3"
					// becomes "1,23". In .NET, \w also matches letters from other scripts.
					return Regex.Replace(value, @"[^\w ,]", string.Empty);
				case CheckGetEnum.UnInt:
					if (value.Length > 0 && !Text.IsNumberList(value))
						Galraria.bbs.Handlers.UtilityHandler.Prompt("参数错误, 请返回。");
					return value;
				case CheckGetEnum.SuperNumberList:
					// The * in the pattern lets an empty value pass.
					if (!Regex.IsMatch(value, @"^[\w,]*$"))
						Galraria.bbs.Handlers.UtilityHandler.Prompt("参数错误, 请返回。");
					return value;
				default:
					return value;
			}
		}

		/// <summary>
		/// 论坛根目录下的路径转为物理路径; 已是物理路径时原样返回
		/// </summary>
		public static string MapPath(string path)
		{
			// A path that already starts with the application's physical root is returned as is.
			string root = HttpRuntime.AppDomainAppPath;
			if (path.StartsWith(root))
				return path;
			// Backslashes become slashes before the leading "~" and "/" are trimmed. For example,
			// "~/files/config/settings.config" becomes root + "files/config/settings.config".
			return System.IO.Path.Combine(root, path.Replace('\\', '/').TrimStart('~', '/'));
		}

		/// <summary>
		/// 当前页面回到论坛根目录的相对路径, 根目录下为空
		/// </summary>
		public static string PathUpSeek
		{
			get
			{
				// Substring(2) drops the leading "~/". "~/admin/index.aspx" gives
				// "admin/index.aspx", which splits into 2 parts, so depth is 1 and the result is
				// "..". "~/a/b/c.aspx" gives "../..".
				string path = Request.AppRelativeCurrentExecutionFilePath.Substring(2);
				int depth = path.Split('/').Length - 1;
				string up = string.Empty;
				for (int i = 0; i < depth; i++)
					up += (i == 0 ? ".." : "/..");
				return up;
			}
		}

		public static string UrlEncode(string text)
		{
			return HttpUtility.UrlEncode(text);
		}

		public static string UserIp
		{
			get
			{
				string ip = Request.ServerVariables["HTTP_X_FORWARDED_FOR"];
				if (ip == null || ip.Length == 0 || !RegExp.IsIp(ip) || (Request.UserHostAddress != "127.0.0.1" && Request.UserHostAddress != "::1"))
					ip = Request.UserHostAddress;
				return ip;
			}
		}

		public static long Ip2Int(string ip)
		{
			string[] parts = ip.Split('.');
			// Anything that does not have four parts, or that has a non-integer part, returns 0.
			if (parts.Length != 4)
				return 0;
			long n = 0;
			foreach (string part in parts)
			{
				int b;
				if (!int.TryParse(part, out b))
					return 0;
				n = n * 256 + b;
			}
			return n;
		}

		public static string UserBrowser
		{
			get { return Request.UserAgent == null ? string.Empty : Request.UserAgent; }
		}

		public static string Referrer
		{
			get { return Request.UrlReferrer == null ? string.Empty : Request.UrlReferrer.ToString(); }
		}

		public static string CurrentUrl
		{
			get { return Request.Url.ToString(); }
		}

		/// <summary>
		/// 当前页面的路径 (不带主机名)
		/// </summary>
		public static string webCurrentUrl
		{
			get { return Request.RawUrl; }
		}

		public static string ServerDomain
		{
			get { return Request.Url.Host; }
		}

		public static bool IsPostFromAnotherDomain
		{
			// A POST with no Referer header counts as same-domain.
			get { return Request.HttpMethod == "POST" && Request.UrlReferrer != null && Request.UrlReferrer.Host != Request.Url.Host; }
		}

		public static bool IsGetFromAnotherDomain
		{
			get { return Request.HttpMethod == "GET" && Request.UrlReferrer != null && Request.UrlReferrer.Host != Request.Url.Host; }
		}

		public static bool IsRobots
		{
			// Any user agent containing "bot", "spider", "crawl" or "slurp", in any case, counts
			// as a robot.
			get { return Regex.IsMatch(UserBrowser, "bot|spider|crawl|slurp", RegexOptions.IgnoreCase); }
		}

		/// <summary>
		/// 当前模板名, 来自 tplskin Cookie 或论坛默认设置
		/// </summary>
		public static string CurrentTemplateName
		{
			get
			{
				// Reads the tplname cookie. When the cookie is missing or empty, the result is
				// "default".
				HttpCookie cookie = Cookie.Get("tplname");
				return cookie != null && cookie.Value != string.Empty ? cookie.Value : "default";
			}
		}

		public static string CurrentSkinName
		{
			get
			{
				HttpCookie cookie = Cookie.Get("tplskin");
				// Falls back to the DefaultSkin entry of Config.Settings, which is null when that
				// key is absent.
				return cookie != null && cookie.Value != string.Empty ? cookie.Value : Config.Settings["DefaultSkin"];
			}
		}
	}

	/// <summary>
	/// 正则检查
	/// </summary>
	public class RegExp
	{
		public static bool IsNumeric(string text)
		{
			return Text.IsNumeric(text);
		}

		public static bool IsUnsNumeric(string text)
		{
			return text != null && Regex.IsMatch(text, @"^\d+$");
		}

		public static bool IsIp(string text)
		{
			return text != null && Regex.IsMatch(text, @"^\d{1,3}(\.\d{1,3}){3}$");
		}

		/// <summary>
		/// 不带单引号、分号等 SQL 危险字符
		/// </summary>
		public static bool IsSafety(string text)
		{
			return text != null && !Regex.IsMatch(text, @"['"";]|--|/\*");
		}

		/// <summary>
		/// 非负的小数
		/// </summary>
		public static bool IsUnsFlaot(string text)
		{
			return text != null && Regex.IsMatch(text, @"^\d+(\.\d+)?$");
		}

		/// <summary>
		/// 相对于论坛根目录的地址 (不以 / 开头, 也没有 http: 之类的协议)
		/// </summary>
		public static bool IsRelativePath(string text)
		{
			return text != null && !Regex.IsMatch(text, @"^(/|\\|[a-zA-Z][\w+.\-]*:)");
		}

		public static bool isChinese(string text)
		{
			return text != null && Regex.IsMatch(text, @"^[\u4e00-\u9fa5]+$");
		}

		public static bool IsEmail(string text)
		{
			return text != null && Regex.IsMatch(text, @"^[\w\.\-]+@[\w\-]+(\.[\w\-]+)+$");
		}
	}
}
