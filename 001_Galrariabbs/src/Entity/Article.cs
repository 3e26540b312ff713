using System;
using System.Text.RegularExpressions;
using Galraria.Utils;

namespace Galraria.bbs.Entity
{
	public partial class Article
	{
		/// <summary>
		/// 把论坛设置的不良词语 (BadWords, 以 | 分隔) 换成 ***
		/// </summary>
		public static void FilterWords(ref string content)
		{
			string badWords = Config.Settings["BadWords"];
			if (content == null || badWords == null)
				return;
			foreach (string word in badWords.Split('|'))
			{
				if (word.Trim().Length > 0)
					content = Regex.Replace(content, Regex.Escape(word.Trim()), "***", RegexOptions.IgnoreCase);
			}
		}
	}
}
