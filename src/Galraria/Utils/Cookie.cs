/*
 * Helpers over the current web context. Cookie reads and writes cookies whose names carry the
 * forum's AppPrefix. SessionState reads, writes and removes session values and does nothing when
 * the request has no session. Caching stores application cache items under keys that carry the
 * same prefix. Cookie and SessionState go through HttpContext.Current, and Caching goes through
 * HttpRuntime.Cache.
 */
using System;
using System.Web;

namespace Galraria.Utils
{
	/// <summary>
	/// Cookie 读写, 名字前加上论坛的 AppPrefix
	/// </summary>
	public class Cookie
	{
		/// <summary>
		/// Both Cookie and Caching add this prefix, so callers always pass bare names.
		/// </summary>
		private static string FullName(string name)
		{
			return Fetch.GetCurrentForumSystemConfigInfo().AppPrefix + name;
		}

		public static HttpCookie Get(string name)
		{
			return HttpContext.Current.Request.Cookies[FullName(name)];
		}

		/// <summary>
		/// 新建一个 Cookie, 用 Save 保存
		/// </summary>
		public static HttpCookie Set(string name)
		{
			// The cookie is only built here. Nothing is sent until Save is called.
			HttpCookie cookie = new HttpCookie(FullName(name));
			cookie.Path = "/";
			return cookie;
		}

		public static void Save(HttpCookie cookie)
		{
			cookie.Path = "/";
			// Setting the cookie on both the response and the request makes a later Get in the
			// same request see the new value.
			HttpContext.Current.Response.Cookies.Set(cookie);
			HttpContext.Current.Request.Cookies.Set(cookie);
		}

		public static void Remove(HttpCookie cookie)
		{
			// The prefix is cut off by length. A cookie named AppPrefix + "tplname" becomes
			// "tplname", which is then prefixed again. A name shorter than the prefix makes
			// Substring throw.
			Remove(cookie.Name.Substring(FullName(string.Empty).Length));
		}

		public static void Remove(string name)
		{
			HttpCookie cookie = new HttpCookie(FullName(name));
			cookie.Path = "/";
			// An expiry one year in the past tells the browser to drop the cookie. Removing it
			// from the request hides it from later reads in this request.
			cookie.Expires = DateTime.Now.AddYears(-1);
			HttpContext.Current.Response.Cookies.Set(cookie);
			HttpContext.Current.Request.Cookies.Remove(FullName(name));
		}
	}

	/// <summary>
	/// 会话变量
	/// </summary>
	public class SessionState
	{
		public static object Get(string name)
		{
			// A request without session state returns null instead of throwing.
			return HttpContext.Current.Session == null ? null : HttpContext.Current.Session[name];
		}

		public static void Set(string name, object value)
		{
			// Without session state the value is silently dropped.
			if (HttpContext.Current.Session != null)
				HttpContext.Current.Session[name] = value;
		}

		public static void Remove(string name)
		{
			if (HttpContext.Current.Session != null)
				HttpContext.Current.Session.Remove(name);
		}
	}

	/// <summary>
	/// 应用程序缓存
	/// </summary>
	public class Caching
	{
		/// <summary>
		/// 缓存项的名字前加上论坛的 AppPrefix (后台 admin_cache_remove 按它列出论坛的缓存项)
		/// </summary>
		private static string Key(string key)
		{
			return Fetch.GetCurrentForumSystemConfigInfo().AppPrefix + key;
		}

		public static object Get(string key)
		{
			return HttpRuntime.Cache[Key(key)];
		}

		public static void Set(string key, object value)
		{
			// Insert replaces any existing item under the same key.
			HttpRuntime.Cache.Insert(Key(key), value);
		}

		public static void Set(string key, object value, System.Web.Caching.CacheDependency dependency)
		{
			HttpRuntime.Cache.Insert(Key(key), value, dependency);
		}

		public static void Set(string key, object value, System.Web.Caching.CacheDependency dependency, DateTime absoluteExpiration)
		{
			// An absolute expiry is combined with no sliding expiry, because the cache does not
			// accept both at once.
			Set(key, value, dependency, absoluteExpiration, System.Web.Caching.Cache.NoSlidingExpiration);
		}

		public static void Set(string key, object value, System.Web.Caching.CacheDependency dependency, DateTime absoluteExpiration, TimeSpan slidingExpiration)
		{
			HttpRuntime.Cache.Insert(Key(key), value, dependency, absoluteExpiration, slidingExpiration);
		}

		public static void Remove(string key)
		{
			HttpRuntime.Cache.Remove(Key(key));
		}
	}
}
