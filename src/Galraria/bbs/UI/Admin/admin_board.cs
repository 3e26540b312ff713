/*
 * Board-management admin page: OnInit attaches Page_Load to the Load event through
 * InitializeComponent, and Page_Load only calls the inherited Finish.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;


namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 本类主要功能 版面管理
	/// </summary>
	public class admin_board : AdminMain
	{
    /// <summary>
    /// ASP.NET assigns this field and the ones after it from the markup elements that share their
    /// IDs when it builds the page.
    /// </summary>
    protected System.Web.UI.WebControls.Repeater list;
        /// <summary>pager 控件。</summary>
        protected Galraria.Controls.Pager pager;
        /// <summary>restore 控件。</summary>
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton restore;
        /// <summary>remove 控件。</summary>
        protected System.Web.UI.HtmlControls.HtmlInputRadioButton @remove;
        /// <summary>result 控件。</summary>
        protected Galraria.Controls.Span result;


		private void Page_Load(object sender, System.EventArgs e)
		{
			Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so the Load handler is already attached by
		/// the time the page raises Load.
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
		#endregion
	}
}
