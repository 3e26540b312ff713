using System;
using System.Web.UI.HtmlControls;

namespace Galraria.Controls
{
	/// <summary>
	/// &lt;a&gt; 服务器控件, Text 为链接文字
	/// </summary>
	public class Anchor : HtmlAnchor
	{
		public string Text
		{
			get { return InnerHtml; }
			set { InnerHtml = value; }
		}
	}

	/// <summary>
	/// &lt;img&gt; 服务器控件
	/// </summary>
	public class Img : HtmlImage
	{
	}
}
