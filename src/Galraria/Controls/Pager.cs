/*
 * Pager is a server control that keeps all its paging state in one TempPager. Every property and
 * method forwards to that TempPager. Render writes the total count and then one entry for each
 * page from 1 to MaxPage.
 */
using System;
using System.Web.UI;
using Galraria.bbs.Kernel;

namespace Galraria.Controls
{
	/// <summary>
	/// 翻页服务器控件: 由 TempPager 计算当前页与总页数, 输出页码链接
	/// </summary>
	public class Pager : Control
	{
		/// <summary>
		/// This is the only holder of paging state. The field is readonly, so the instance lives as
		/// long as the control.
		/// </summary>
		readonly TempPager pager = new TempPager();

		public int CurrentPage
		{
			get { return pager.CurrentPage; }
			set { pager.CurrentPage = value; }
		}

		public int Per
		{
			get { return pager.Per; }
			set { pager.Per = value; }
		}

		public int Total
		{
			get { return pager.Total; }
			set { pager.Total = value; }
		}

		public int PreviousRecords
		{
			get { return pager.PreviousRecords; }
		}

		public string Url
		{
			get { return pager.Url; }
			set { pager.Url = value; }
		}

		public bool GetTotal()
		{
			return pager.GetTotal();
		}

		public void Calculate()
		{
			pager.Calculate();
		}

		public void SetItem(string name, object value)
		{
			pager.SetItem(name, value);
		}

		protected override void Render(HtmlTextWriter writer)
		{
			// When no Url is set, the link pattern is built from the request path,
			// TempPager.QueryString and "page={p}". TempPager.setPage turns the pattern and a page
			// number into each link.
			string url = pager.Url ?? Context.Request.Path + pager.QueryString + "page={p}";
			writer.Write("<p class=\"pages\">共 " + pager.Total + " 条");
			// The current page is written in bold with no link. When MaxPage is 0 or less, only
			// the total is written.
			for (int i = 1; i <= pager.MaxPage; i++)
				writer.Write(i == pager.CurrentPage ? " <b>" + i + "</b>" : " <a href=\"" + pager.setPage(url, i) + "\">" + i + "</a>");
			writer.Write("</p>");
		}
	}
}
