/*
 * Turns UBB-coded post text into HTML. The content is either HTML-encoded or passed through
 * FilterXSS, depending on EnableFormat. Then, when UsingTag is not 0, each pattern in Tags is
 * applied in table order, and finally line breaks become <br />. FilterXSS uses DecodeEntities to
 * read numeric and named entities inside tags before looking for script links.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Galraria.Utils
{
	/// <summary>
	/// UBB 代码转换为显示的 HTML
	/// </summary>
	public class UbbCode
	{
		/// <summary>
		/// Patterns are lazy and run with Singleline and IgnoreCase, so a tag pair may span lines.
		/// The address patterns exclude [, ] and double quotes from the address. uploadimage and
		/// uploadfile turn attachment ids into attach.aspx links.
		/// </summary>
		private static readonly string[,] Tags = {
			{ @"\[b\](.*?)\[/b\]", "<b>$1</b>" },
			{ @"\[i\](.*?)\[/i\]", "<i>$1</i>" },
			{ @"\[u\](.*?)\[/u\]", "<u>$1</u>" },
			{ @"\[color=([#\w]+)\](.*?)\[/color\]", "<span style=\"color:$1\">$2</span>" },
			{ @"\[size=(\d)\](.*?)\[/size\]", "<font size=\"$1\">$2</font>" },
			{ @"\[url\](https?://[^\[\]""]+)\[/url\]", "<a href=\"$1\" target=\"_blank\">$1</a>" },
			{ @"\[url=(https?://[^\[\]""]+)\](.*?)\[/url\]", "<a href=\"$1\" target=\"_blank\">$2</a>" },
			{ @"\[email\]([\w\.\-]+@[\w\.\-]+)\[/email\]", "<a href=\"mailto:$1\">$1</a>" },
			{ @"\[img\](https?://[^\[\]""]+|[\w/\.\-]+)\[/img\]", "<img src=\"$1\" alt=\"\" />" },
			{ @"\[quote\](.*?)\[/quote\]", "<blockquote>$1</blockquote>" },
			{ @"\[code\](.*?)\[/code\]", "<pre>$1</pre>" },
			{ @"\[uploadimage(?:=left|=right)?\](\d+),[^\[\]]*\[/uploadimage\]", "<img src=\"attach.aspx?attachid=$1\" alt=\"\" />" },
			{ @"\[uploadfile\](\d+),([^\[\]]*),([^,\[\]]*)\[/uploadfile\]", "<a href=\"attach.aspx?attachid=$1\">$2</a> ($3)" }
		};

		private string mContent = string.Empty;
		/// <summary>
		/// Any value other than 0 turns tag conversion on.
		/// </summary>
		private int mUsingTag = 1;
		private bool mEnableFormat = true;

		public string Content
		{
			get { return mContent; }
			set { mContent = value == null ? string.Empty : value; }
		}

		/// <summary>
		/// 是否转换 UBB 标签 (1 转换, 0 不转换)
		/// </summary>
		public int UsingTag
		{
			get { return mUsingTag; }
			set { mUsingTag = value; }
		}

		/// <summary>
		/// 是否保留内容中的 HTML (否则编码后显示)
		/// </summary>
		public bool EnableFormat
		{
			get { return mEnableFormat; }
			set { mEnableFormat = value; }
		}

		public string GetClientSideContent()
		{
			return GetClientSideContent(mContent, mUsingTag, mEnableFormat);
		}

		public string GetClientSideContent(string content, int usingTag, bool enableFormat)
		{
			// Encoding or filtering happens before tag conversion, so HTML typed by the user is
			// encoded while the tags produced by the table stay as markup.
			string html = enableFormat ? FilterXSS(content) : Text.HtmlEncode(content);
			if (usingTag != 0)
			{
				for (int i = 0; i < Tags.GetLength(0); i++)
					html = Regex.Replace(html, Tags[i, 0], Tags[i, 1], RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			// "\r\n" is replaced first, so a Windows line break gives one <br />.
			return html.Replace("\r\n", "<br />").Replace("\n", "<br />");
		}

		/// <summary>
		/// 服务器端转换的 UBB 内容 (不保留 HTML)
		/// </summary>
		public string GetServerSideSimpleUbbContent(string content)
		{
			return GetClientSideContent(content, 1, false);
		}

		/// <summary>
		/// 签名给搜索引擎看的纯文本
		/// </summary>
		public string GetSignatureContent(string content)
		{
			// Opening and closing tags, with or without =value, are removed and the rest is
			// encoded. For example, "[b]hi[/b]" gives "hi".
			return Text.HtmlEncode(Regex.Replace(content == null ? string.Empty : content, @"\[/?[a-z]+(=[^\]]*)?\]", string.Empty, RegexOptions.IgnoreCase));
		}

		/// <summary>
		/// 去掉脚本、事件属性和 javascript: 链接
		/// </summary>
		public string FilterXSS(string content)
		{
			if (content == null)
				return string.Empty;
			// Whole script, iframe, object, embed and style blocks are removed first, with their
			// contents.
			content = Regex.Replace(content, @"<\s*(script|iframe|object|embed|style)[^>]*>.*?<\s*/\s*\1\s*>", string.Empty, RegexOptions.IgnoreCase | RegexOptions.Singleline);
			// Leftover single or unpaired opening and closing tags of those kinds, and of meta and
			// link, are removed.
			content = Regex.Replace(content, @"<\s*/?\s*(script|iframe|object|embed|style|meta|link)[^>]*>", string.Empty, RegexOptions.IgnoreCase);
			// Event attributes such as onclick= are removed when they follow whitespace, '/' or a
			// quote, whether the value is quoted or bare.
			content = Regex.Replace(content, @"(?<=[\s/""'])on\w+\s*=\s*(""[^""]*""|'[^']*'|[^\s>]+)", string.Empty, RegexOptions.IgnoreCase);
			content = Regex.Replace(content, @"<[^>]*>", delegate(Match m)
			{
				// Each remaining tag is entity-decoded and stripped of whitespace and control
				// characters, so "jav&#x61;script:" or "java script:" is read as javascript:.
				string plain = Regex.Replace(DecodeEntities(m.Value), @"[\s\x00-\x1f]+", string.Empty);
				return Regex.IsMatch(plain, @"(java|vb)script:", RegexOptions.IgnoreCase) ? string.Empty : m.Value;
			});
			// Any javascript: or vbscript: text still left, inside or outside tags, is removed.
			return Regex.Replace(content, @"(java|vb)script\s*:", string.Empty, RegexOptions.IgnoreCase);
		}

		private static string DecodeEntities(string s)
		{
			s = Regex.Replace(s, @"&#(x0*([0-9a-f]+)|0*(\d+));?", delegate(Match m)
			{
				int code;
				bool ok = m.Groups[2].Success
					? int.TryParse(m.Groups[2].Value, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code)
					: int.TryParse(m.Groups[3].Value, NumberStyles.None, CultureInfo.InvariantCulture, out code);
				// Only codes below 128 are decoded. For example, &#106; and &#x6A; both give "j",
				// while larger codes are left as written.
				return ok && code < 128 ? ((char)code).ToString() : m.Value;
			}, RegexOptions.IgnoreCase);
			return Regex.Replace(s, @"&(colon|tab|newline);", delegate(Match m)
			{
				// &colon; becomes ":", and &tab; and &newline; become a space.
				return m.Groups[1].Value.ToLowerInvariant() == "colon" ? ":" : " ";
			}, RegexOptions.IgnoreCase);
		}
	}
}
