/*
 * Config loads key/value pairs from the add elements of an XML file and exposes them read-only by
 * key. Settings keeps the forum settings file in the ASP.NET cache and drops it whenever the file
 * changes, so the next access reloads it.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.Caching;
using System.Xml;

namespace Galraria.Utils
{
	/// <summary>
	/// 配置文件: &lt;configuration&gt;&lt;add key="..." value="..." /&gt;&lt;/configuration&gt;
	/// </summary>
	public class Config
	{
		public const string uploadfaces = "uploadfaces/";
		public const string uploadfiles = "uploadfiles/";

		private NameValueCollection mValues = new NameValueCollection();

		public Config(string path)
		{
			// A relative path is resolved against the application root through Fetch.MapPath.
			string file = System.IO.Path.IsPathRooted(path) ? path : Fetch.MapPath(path);
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			// The "//add" query matches add elements at any depth. When a key repeats, the later
			// element overwrites the earlier one. A missing value attribute is stored as an empty
			// string.
			foreach (XmlElement node in doc.SelectNodes("//add"))
			{
				mValues[node.GetAttribute("key")] = node.GetAttribute("value");
			}
		}

		public string this[string key]
		{
			// An unknown key returns null.
			get { return mValues[key]; }
		}

		/// <summary>
		/// 论坛基本设置 (files/config/settings.config)
		/// </summary>
		public static Config Settings
		{
			get
			{
				// Returns the cached instance when present, so the file is parsed only once
				// between changes.
				Config cfg = HttpRuntime.Cache["ForumSettings"] as Config;
				if (cfg == null)
				{
					string path = Fetch.MapPath("files/config/settings.config");
					cfg = new Config(path);
					// The CacheDependency on the file evicts the entry when the file is edited.
					HttpRuntime.Cache.Insert("ForumSettings", cfg, new CacheDependency(path));
				}
				return cfg;
			}
		}
	}
}
