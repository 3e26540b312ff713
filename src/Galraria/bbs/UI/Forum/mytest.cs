namespace Galraria.bbs.UI.Forum
{
    using System;
    using System.ComponentModel;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Galraria.Data;
    using Galraria.Utils;
    using Galraria.Web;
    using Galraria.bbs.Entity;
    using Galraria.bbs.Kernel;

	/// <summary>
	/// Summary description for mytest.
	/// </summary>
	public class mytest : Main
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			Finish();
			_TplHeader_.HtmlTitle = "mytest";
		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
