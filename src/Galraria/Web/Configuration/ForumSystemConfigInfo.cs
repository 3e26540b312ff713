/*
 * Reads forum settings from Web.config on every property access. AppSettings values fall back to a
 * default when the key is absent, and the database link comes from the connection string named
 * Galraria. Current is one shared instance.
 */
using System;
using System.Configuration;
using System.Web;

namespace Galraria.Web.Configuration
{
	/// <summary>
	/// 论坛系统配置, 来自 Web.config 的 appSettings 与 connectionStrings
	/// </summary>
	public class ForumSystemConfigInfo
	{
		public static ForumSystemConfigInfo Current = new ForumSystemConfigInfo();

		private static string Setting(string key, string defaultValue)
		{
			string value = ConfigurationManager.AppSettings[key];
			// A key present with an empty value returns the empty string, not the default.
			return value == null ? defaultValue : value;
		}

		public string TablePrefix
		{
			get { return Setting("TablePrefix", "Dv_"); }
		}

		public string AppPrefix
		{
			get { return Setting("AppPrefix", string.Empty); }
		}

		public string ForumRootVirtualPath
		{
			get { return HttpRuntime.AppDomainAppVirtualPath; }
		}

		/// <summary>
		/// 数据库连接串
		/// </summary>
		public string DbLink
		{
			// A connection string entry named Galraria must exist; the indexer returns null when
			// it does not.
			get { return ConfigurationManager.ConnectionStrings["Galraria"].ConnectionString; }
		}

		/// <summary>
		/// 是否使用 SQL Server 全文索引搜索
		/// </summary>
		public string SqlFulltextSearch
		{
			get { return Setting("SqlFulltextSearch", "false"); }
		}

		/// <summary>
		/// 改写后地址的文件名后缀, 空为 .aspx
		/// </summary>
		public string URLRewriterExtension
		{
			get { return Setting("URLRewriterExtension", string.Empty); }
		}

		/// <summary>
		/// 财付通支付网关地址 (交易参数接在其后)
		/// </summary>
		public string TenPay_PayGateUrl
		{
			get { return Setting("TenPay_PayGateUrl", string.Empty); }
		}

		/// <summary>
		/// 财付通支付后返回论坛的页面
		/// </summary>
		public string TenPay_ReturnUrl
		{
			get { return Setting("TenPay_ReturnUrl", "tradesuccess.aspx"); }
		}

		public string GetForumPhysicalRootPath()
		{
			return HttpRuntime.AppDomainAppPath;
		}
	}
}
