using System;
using System.Web.UI.HtmlControls;

namespace Galraria.Controls
{
	/// <summary>
	/// &lt;a&gt; 服务器控件: Href 为地址, Text 为链接文字
	/// </summary>
	public class Anchor : HtmlGenericControl
	{
		public Anchor() : base("a")
		{
		}

		public string Href
		{
			get { return Attributes["href"]; }
			set { Attributes["href"] = value; }
		}

		public string Target
		{
			get { return Attributes["target"]; }
			set { Attributes["target"] = value; }
		}

		public string Title
		{
			get { return Attributes["title"]; }
			set { Attributes["title"] = value; }
		}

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
