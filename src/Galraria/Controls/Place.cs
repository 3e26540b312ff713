/*
 * Place writes its InnerText to the page exactly as stored, with no surrounding tag and no
 * encoding. The text is kept in view state, so it survives postbacks.
 */
using System;
using System.Web.UI;

namespace Galraria.Controls
{
	/// <summary>
	/// 占位服务器控件: InnerText 为其原样输出的 HTML
	/// </summary>
	public class Place : Control
	{
		public string InnerText
		{
			get { return ViewState["InnerText"] as string; }
			set { ViewState["InnerText"] = value; }
		}

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write(InnerText);
		}
	}
}
