/*
 * Static string helpers: SQL quote doubling, HTML and text encoding, bad-word masking, number
 * checks, byte length, truncation, MD5 and HMAC hex digests, and password comparison. The HMAC key
 * comes from App_Data/token.key, which is created with random bytes on first use and shared by all
 * later tokens.
 */
using System;
using System.IO;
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
			// Single quotes are doubled, so O'Neil becomes O''Neil; null becomes an empty string.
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
			// "\r\n" is replaced before "\n", so a Windows line break gives one <br />, not two.
			return HtmlEncode(text).Replace("\r\n", "<br />").Replace("\n", "<br />");
		}

		public static string EmailEncode(string email)
		{
			return HtmlEncode(email).Replace("@", "(at)");
		}

		/// <summary>
		/// 把论坛设置的不良词语 (BadWords, 以 | 分隔) 换成 ***
		/// </summary>
		public static string ShitEncode(string text)
		{
			string badWords = Config.Settings["BadWords"];
			if (text == null || badWords == null)
				return text;
			foreach (string word in badWords.Split('|'))
			{
				if (word.Trim().Length > 0)
					text = Regex.Replace(text, Regex.Escape(word.Trim()), "***", RegexOptions.IgnoreCase);
			}
			return text;
		}

		public static bool IsNumeric(string text)
		{
			// Only an optional minus and digits pass, with no length limit, so "99999999999"
			// passes but is too large for Int32.Parse.
			return text != null && Regex.IsMatch(text, @"^-?\d+$");
		}

		public static bool IsNumeric(object value)
		{
			return value != null && IsNumeric(value.ToString());
		}

		public static bool IsNumberList(string text)
		{
			// Matches comma lists with optional spaces, such as "1, 2,-3", but not a trailing
			// comma.
			return text != null && Regex.IsMatch(text, @"^-?\d+(\s*,\s*-?\d+)*$");
		}

		public static int Len(string text)
		{
			// This counts bytes in the system default encoding, not characters, so under a GBK
			// code page "ab中" counts 4.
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
			// length counts characters. ("abcdef", 3) gives "abc..." with ellipsis, and text no
			// longer than length comes back unchanged.
			return text.Substring(0, length) + (ellipsis ? "..." : string.Empty);
		}

		public static string JoinString(params object[] parts)
		{
			return string.Concat(parts);
		}

		public static string MD5(string text)
		{
			return MD5(text, System.Text.Encoding.UTF8);
		}

		public static string MD5(string text, System.Text.Encoding encoding)
		{
			using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
			{
				byte[] hash = md5.ComputeHash(encoding.GetBytes(text == null ? string.Empty : text));
				// Gives 32 lowercase hex characters.
				return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
			}
		}

		/// <summary>
		/// MD5 的一段 (如 8, 16: 中间 16 位)
		/// </summary>
		public static string MD5(string text, System.Text.Encoding encoding, int startIndex, int length)
		{
			// With startIndex 8 and length 16, this returns the middle 16 characters of the 32.
			return MD5(text, encoding).Substring(startIndex, length);
		}

		/// <summary>
		/// 校验串的密钥: App_Data/token.key 中的随机字节, 第一次使用时生成
		/// </summary>
		private static readonly Lazy<byte[]> tokenKey = new Lazy<byte[]>(delegate
		{
			string path = HttpRuntime.AppDomainAppPath + "App_Data/token.key";
			// The key file is written once with 32 random bytes and read back on later starts, so
			// tokens stay valid across restarts. Replacing the file changes every token.
			if (!File.Exists(path))
			{
				byte[] key = new byte[32];
				using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
					rng.GetBytes(key);
				File.WriteAllBytes(path, key);
			}
			return File.ReadAllBytes(path);
		});

		/// <summary>
		/// 防止 Cookie 被篡改的校验串 (以密钥做 HMAC)
		/// </summary>
		public static string GenerateToken(string text)
		{
			// Lazy builds the key once per application domain, on the first token request.
			using (HMACSHA256 hmac = new HMACSHA256(tokenKey.Value))
			{
				byte[] hash = hmac.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text == null ? string.Empty : text));
				// Gives 64 lowercase hex characters of HMAC-SHA256.
				return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
			}
		}

		/// <summary>
		/// 比较存储的密码与输入的密码。存储的是 MD5 (32 位, 或整合接口写入的中间 16 位),
		/// 输入的可以是明文或这两种 MD5。
		/// </summary>
		public static bool ComparePassword(string stored, string password)
		{
			// An empty stored value never matches.
			if (stored == null || password == null || stored.Length == 0)
				return false;
			stored = stored.Trim().ToLower();
			string given = password.Trim().ToLower();
			// Both values are trimmed and lowercased, so upper- and lowercase hex digests compare
			// equal, and a given digest equal to the stored one matches directly.
			if (stored == given)
				return true;
			// A 32-character stored hash is cut to characters 8 to 23. Matches are then tried
			// against the MD5 of the password (untrimmed) cut the same way, against a given
			// 32-character digest cut the same way, or against a given 16-character digest as is.
			string short16 = stored.Length == 32 ? stored.Substring(8, 16) : stored;
			return short16 == MD5(password).Substring(8, 16)
				|| (given.Length == 32 && short16 == given.Substring(8, 16))
				|| (given.Length == 16 && short16 == given);
		}
	}
}
