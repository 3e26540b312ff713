using System;
using Galraria.Utils;

namespace Galraria.bbs.Entity
{
	public partial class Article
	{
		/// <summary>
		/// 把论坛设置的不良词语换成 ***
		/// </summary>
		public static void FilterWords(ref string content)
		{
			content = Text.ShitEncode(content);
		}
	}
}
