/*
 * Reads a NewsID from the request and, when it is non-empty, loads that record's title, source,
 * date, body and writer from the prefixed NodeDTL table into dtNews. Otherwise dtNews stays null.
 */
using System;
using System.Web.UI.WebControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Controls;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
	///	<summary>
	///	admin_gather_view 的摘要说明。
	///	</summary>
	public class admin_gather_view : AdminMain
	{
		protected string NewsID;
		protected System.Data.DataTable dtNews;

		public admin_gather_view()
		{

		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			NewsID = Request["NewsID"];
			if (NewsID!=null && NewsID!="" )
			{
			// int.Parse throws on a non-numeric id, so only integers reach the query. For example,
			// " 42 " is trimmed and becomes 42.
			dtNews = conn.GetDataTable("Select NewsTitle, NewsFrom, NewsDate, NewsBody, NewsWriter From "+Fetch.TablePrefix+"NodeDTL Where 1 = 1 And NewsID = "+int.Parse(NewsID.Trim()));
			}
		}

		#region Web Form 设计器生成的代码
		/// <summary>
		/// Page_Load is attached to Load before base.OnInit runs.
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
