/*
 * A div control with class tableheader that renders the markup written between its tags as its
 * content.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Galraria.bbs.Controls
{
	/// <summary>
	/// 表格标题栏, 内容写在标记中
	/// </summary>
	[ParseChildren(false), PersistChildren(true)]
	public class TableHeader : WebControl
	{
		public TableHeader() : base(HtmlTextWriterTag.Div)
		{
			CssClass = "tableheader";
		}
	}
}
