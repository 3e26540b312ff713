/*
 * Deletes a forum board row by id over two requests. A request with no Act value reads the board
 * id and its topic and reply counts into fields and sets Act to "Del". A later request with
 * Act=Del deletes that board's row and reports success through Throw, with two follow-up pages
 * offered. Finish runs after either branch.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.Data;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// Summary description for Admin_BbsBoardmove.
	/// </summary>
	public class admin_board_move:Kernel.AdminMain
	{
		protected int boardid,topics,replies;
		protected string Act;
		private void SavePost()
		{
		  conn.Execute("delete from "+TablePrefix+"board where boardid="+boardid);
		  Throw("删除源版面成功!",null,"返回版面总览,admin_board_list.aspx|继续合并版面数据,admin_data_move.aspx");
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
					if(Get("Act")==null||Get("Act")=="")
					{
						// int.Parse throws if boardid, topics or replies is missing or not a whole
						// number, so the page fails instead of rendering.
						boardid=int.Parse(Get("boardid"));
						topics=int.Parse(Get("topics"));
						replies=int.Parse(Get("replies"));
						Act="Del";
					}
					else if(Get("Act")=="Del")
					{
						boardid=int.Parse(Get("boardid"));
						SavePost();
					}
					
					Finish();
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(System.EventArgs e)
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
