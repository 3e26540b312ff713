// Stand-in for ASP.NET's mobile controls (System.Web.Mobile), which Mono ships without
// them: only the page and controls the WAP pages (wap/default.aspx, wap/WebBbs.aspx) use,
// rendered as plain HTML, the content type those pages answer with. Texts are written as
// they are (the forum keeps titles HTML-encoded, bodies may hold markup such as <br/>).
// Web.config registers the "mobile" tag prefix for this assembly.
using System.Web;
using System.Web.UI;

namespace System.Web.UI.MobileControls
{
	/// <summary>A page of mobile forms: only the active one is shown.</summary>
	public class MobilePage : Page
	{
		public Form ActiveForm { get; set; }
	}

	public class Form : Control
	{
		protected override void Render(HtmlTextWriter writer)
		{
			if (((MobilePage)Page).ActiveForm == this)
				RenderChildren(writer);
		}
	}

	public class Label : Control
	{
		public string Text { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<p>" + Text + "</p>");
		}
	}

	public class Link : Control
	{
		public string Text { get; set; }
		public string NavigateUrl { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<p><a href=\"" + HttpUtility.HtmlAttributeEncode(NavigateUrl) + "\">" + Text + "</a></p>");
		}
	}

	public class TextView : Control
	{
		public string Text { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<div>" + Text + "</div>");
		}
	}

	public class MobileListItem
	{
		public string Text { get; set; }
		public string Value { get; set; }

		public MobileListItem(string text, string value)
		{
			Text = text;
			Value = value;
		}

		public MobileListItem(object dataItem, string text, string value) : this(text, value)
		{
		}
	}

	public class MobileListItemCollection : System.Collections.Generic.List<MobileListItem>
	{
	}

	/// <summary>A list of items; with ItemsAsLinks each item links to its value.</summary>
	public class List : Control
	{
		private readonly MobileListItemCollection items = new MobileListItemCollection();

		public MobileListItemCollection Items
		{
			get { return items; }
		}

		public bool ItemsAsLinks { get; set; }

		protected override void Render(HtmlTextWriter writer)
		{
			writer.Write("<ul>");
			foreach (MobileListItem item in items)
			{
				writer.Write("<li>" + (ItemsAsLinks ? "<a href=\"" + HttpUtility.HtmlAttributeEncode(item.Value) + "\">" + item.Text + "</a>" : item.Text) + "</li>");
			}
			writer.Write("</ul>");
		}
	}
}
