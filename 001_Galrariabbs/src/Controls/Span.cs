using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Galraria.Controls
{
	/// <summary>
	/// &lt;span&gt; 服务器控件, Text 为其内容
	/// </summary>
	public class Span : HtmlGenericControl
	{
		public Span() : base("span")
		{
		}

		public string Text
		{
			get { return InnerHtml; }
			set { InnerHtml = value; }
		}
	}
}
