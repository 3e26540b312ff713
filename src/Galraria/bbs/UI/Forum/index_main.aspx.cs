using System;
using System.Web;
using System.Web.UI.WebControls;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for index_main.
	/// </summary>
	public class index_main : Kernel.Main
	{
		protected string Url;
		protected string actleft;

		public index_main() : base(false)
		{
			Url = Get("actleft");
            Url = Url == string.Empty ? "index.aspx?actleft=null" : HttpContext.Current.Request.QueryString.ToString().IndexOf("actleft") != -1 ? Url.IndexOf("actleft") == -1 ? (Url.IndexOf("?") == -1) ? Url + "?actleft=null" : Url + "&actleft=null" : Url : HttpContext.Current.Request.QueryString.ToString().IndexOf("?") == -1 ? Url + "?actleft=null" : Url + "&actleft=null";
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			actleft = Fetch.Get("actleft") != string.Empty ? Fetch.Get("actleft") : HttpContext.Current.Request.RawUrl.ToString();
			
            HttpCookie tmpCookie = Cookie.Set("Frame");
            tmpCookie.Expires = DateTime.Now.AddDays(365);
            tmpCookie.Values["actleft"] = actleft;
            Cookie.Save(tmpCookie);

			Finish();
		}
	}
}
