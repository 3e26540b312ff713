/*
 * Shows trade data for the product named by the productid query value, and when the form posts a
 * send field it first records a credit for the current user on that product.
 */
using System;
using System.Data;
using static Galraria.bbs.Entity.Article;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// newcredit 的摘要说明。
	/// </summary>
	public class newcredit : Galraria.bbs.Kernel.Main
	{
		protected DataTable GetTrade;
		private string mproductid;
		protected string productid
		{
			get
			{
				if (mproductid == null)
				{
					// A missing productid becomes "0", which Page_Load treats as no product and
					// ends the response.
					if (Request.QueryString["productid"] != null)
						mproductid = Request.QueryString["productid"].ToString();
					else
						mproductid = "0";
				}
				return mproductid;
			}
		}

		protected product mproduct = new product();

		public newcredit()
		{
		}

		#region Web 窗体设计器生成的代码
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			if ("0"== productid)
			{
				Response.End();
			}
			if (Request.Form["send"]!=null) 
			{
				// Runs before GetTrade so the trade table is read after the credit is written.
				mproduct.newcredit(conn,user,productid);
			
			}

			GetTrade=mproduct.GetTrade(conn,productid);
			
		}
	}
}
