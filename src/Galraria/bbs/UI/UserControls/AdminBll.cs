/*
 * A header user control for admin pages that wraps the page's title text with the board name and
 * version on load. A Title set before Load is wrapped too.
 */
using System;
using System.Web;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.UserControls
{
	public class AdminHeader : System.Web.UI.UserControl
	{
		protected Galraria.Controls.Span title;

		public string Title
		{
			get{ return title.Text; }
			set{ title.Text = value; }
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// A title of "Users" becomes board name, the admin label, "Users", then version,
			// joined by dashes.
			title.Text=Property.bbsName + "后台管理系统 - " + title.Text + " - " + Property.bbsVersion;
		}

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
