/*
 * Renders paging as one XML pager element instead of links.
 */
using System;
using System.Web.UI;
using Galraria.Controls;

namespace Galraria.bbs.Controls
{
	/// <summary>
	/// 无图版 (XML) 的翻页控件: 以 pager 节点输出总数、每页数、当前页与页数
	/// </summary>
	public class ArchiverPager : Pager
	{
		protected override void Render(HtmlTextWriter writer)
		{
			// The page count is total over per, rounded up, and at least 1. For example, Total 45
			// and Per 20 give (45+19)/20 = 3, and Total 0 gives 1.
			int pages = Math.Max((Total + Per - 1) / Per, 1);
			writer.Write("<pager total=\"" + Total + "\" per=\"" + Per + "\" current=\"" + CurrentPage + "\" pages=\"" + pages + "\" />");
		}
	}
}
