/*
 * Server controls for an a tag and an img tag. Anchor keeps Href, Target and Title as attributes
 * of the tag it renders, keeps Text in view state, and writes Text between the opening and closing
 * tags. Img adds nothing to HtmlImage.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Galraria.Controls
{
	/// <summary>
	/// &lt;a&gt; 服务器控件: Href 为地址, Text 为链接文字
	/// </summary>
	public class Anchor : WebControl
	{
		/// <summary>
		/// Passing HtmlTextWriterTag.A makes WebControl render an a element that carries every
		/// entry in Attributes.
		/// </summary>
		public Anchor() : base(HtmlTextWriterTag.A)
		{
		}

		public string Href
		{
			// Returns null while the attribute is unset, and then no href is written.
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
			// Text is kept in view state so it survives postbacks. It is null until first set.
			get { return ViewState["Text"] as string; }
			set { ViewState["Text"] = value; }
		}

		protected override void RenderContents(HtmlTextWriter writer)
		{
			// Text is written with no HTML encoding, so any markup in it reaches the page as is. A
			// null Text writes nothing.
			writer.Write(Text);
		}
	}

	/// <summary>
	/// &lt;img&gt; 服务器控件
	/// </summary>
	public class Img : HtmlImage
	{
	}
}
