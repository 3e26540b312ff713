using System;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.Controls
{
	/// <summary>
	/// 表格标题栏, 内容写在标记中
	/// </summary>
	public class TableHeader : HtmlGenericControl
	{
		public TableHeader() : base("div")
		{
			Attributes["class"] = "tableheader";
		}
	}
}
