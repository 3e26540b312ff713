using System;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;

namespace Galraria.Utils
{
	/// <summary>
	/// 字符串处理
	/// </summary>
	public class Text
	{
		public static string SqlEncode(string text)
		{
			return text == null ? string.Empty : text.Replace("'", "''");
		}

		public static string HtmlEncode(string text)
		{
			return HttpUtility.HtmlEncode(text == null ? string.Empty : text);
		}

		/// <summary>
		/// 把文本转成可以直接显示的 HTML (保留换行)
		/// </summary>
		public static string TextEncode(string text)
		{
			return HtmlEncode(text).Replace("\r\n", "<br />").Replace("\n", "<br />");
		}

		public static string EmailEncode(string email)
		{
			return HtmlEncode(email).Replace("@", "(at)");
		}

		public static bool IsNumeric(string text)
		{
			return text != null && Regex.IsMatch(text, @"^-?\d+$");
		}

		public static bool IsNumberList(string text)
		{
			return text != null && Regex.IsMatch(text, @"^\d+(\s*,\s*\d+)*$");
		}

		public static int Len(string text)
		{
			return text == null ? 0 : System.Text.Encoding.Default.GetByteCount(text);
		}

		public static string Left(string text, int length)
		{
			return Left(text, length, true);
		}

		/// <summary>
		/// 截取左边 length 个字符, ellipsis 为真时截断处加 ...
		/// </summary>
		public static string Left(string text, int length, bool ellipsis)
		{
			if (text == null || text.Length <= length)
				return text;
			return text.Substring(0, length) + (ellipsis ? "..." : string.Empty);
		}

		public static string JoinString(params object[] parts)
		{
			return string.Concat(parts);
		}

		public static string MD5(string text)
		{
			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text == null ? string.Empty : text));
				return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
			}
		}

		/// <summary>
		/// 防止 Cookie 被篡改的校验串
		/// </summary>
		public static string GenerateToken(string text)
		{
			return MD5(text + HttpRuntime.AppDomainAppId);
		}

		/// <summary>
		/// 比较存储的密码 (MD5) 与输入的密码 (明文或 MD5)
		/// </summary>
		public static bool ComparePassword(string stored, string password)
		{
			if (stored == null || password == null)
				return false;
			return string.Compare(stored, password, true) == 0 || string.Compare(stored, MD5(password), true) == 0;
		}
	}
}
