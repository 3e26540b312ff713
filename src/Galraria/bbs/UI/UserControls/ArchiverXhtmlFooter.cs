/*
 * A footer user control for the archive pages. On load it fills the version anchor with the board
 * version text, a link, a title and a CSS class. The page sets the processing-time and query-count
 * spans through two write-only properties.
 */
using System;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.UserControls
{
	public class ArchiverXhtmlFooter : System.Web.UI.UserControl
	{
		protected Galraria.Controls.Anchor version;
		protected Galraria.Controls.Span processtime;
		protected Galraria.Controls.Span queries;

		public double ProcessedTime
		{
			set{ processtime.Text = value.ToString(); }
		}

		public int Queries
		{
			set{ queries.Text = value.ToString(); }
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			version.Text = Property.bbsVersion;
			version.Href = "http://www.forum-vendor.example/";
			version.Attributes.Add("title", "Dvbbs官方论坛");
			version.Attributes.Add("class", "t1");
		}

		/// <summary>
		/// InitializeComponent must run before base.OnInit so that Page_Load is attached to Load.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
