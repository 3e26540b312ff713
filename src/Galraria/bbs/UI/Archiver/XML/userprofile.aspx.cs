/*
 * Redirects a profile request to the forum's user_info page. When the raw URL ends in .aspx, the
 * name comes from the query string. Otherwise everything after ?name= in the full URL is taken and
 * URL-decoded, and the name is then appended to the redirect target.
 */
using System;
using System.Web.UI;
using System.Text.RegularExpressions;

namespace Galraria.bbs.UI.Archiver.XML
{
	/// <summary>
	/// userprofile 的摘要说明。
	/// </summary>
	public class user_profile : Page
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			string username = String.Empty;
			if(Request.RawUrl.ToString().ToLower().EndsWith(".aspx")) 
			{
				username = Request.QueryString["name"];
			}
			else 
			{
				string url = Request.Url.ToString();
				username = Regex.Replace(url , "^[^\\?]+\\?name=(.+)$" , "$1" , RegexOptions.IgnoreCase);
				username = System.Web.HttpUtility.UrlDecode(username);
			}

			Response.Redirect("../../user_info.aspx?name=" + username);
		}

		
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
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
