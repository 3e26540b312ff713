/*
 * Admin page that deletes the forum board named by the boardid query value. A first request runs
 * Initialize, which stops with a message while the board still holds topics or is missing, and
 * otherwise shows its name. The postback runs SavePost, which deletes the row, lifts its
 * sub-boards to top level, demotes its masters and rebuilds the board cache.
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
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_board_del 的摘要说明。
	/// </summary>
	public class admin_board_remove:Kernel.AdminMain
	{
		int _boardid;
		protected Galraria.Controls.Span boardname;
		public admin_board_remove()
		{
			// The id is read once here and used by both request paths.
			_boardid=int.Parse(Get("boardid",Utils.CheckGetEnum.Int));
			}
		
		private void Initialize()
			{
				int n = (int)conn.GetScalar("select count(*) from "+TablePrefix+"topic where boardid="+_boardid);
				if(n != 0)
				{
					Throw("这个版面下有"+ n + "个主题，请先将它们转移到其他版面，再删除版面。",null,"去转移本版面数据,admin_data_move.aspx",null,true);
				}
			
				object obj=conn.GetScalar("select BoardType from "+TablePrefix+"board where boardid="+_boardid);
				if(obj is DBNull)
				{
					Throw("版面不存在");
				}
				boardname.Text=obj.ToString();
			}

		private void SavePost()
		{
			// The master list and the parent's child count are handled before the delete, since
			// both queries need the board's own row.
			string boardmaster=Convert.ToString(conn.GetScalar("select BoardMaster from "+TablePrefix+"board where boardid = "+_boardid));
			conn.Execute("update "+TablePrefix+"board set child=child-1 where boardid=(select parentid from "+TablePrefix+"board where boardid="+_boardid+")");
			conn.Execute("delete from "+TablePrefix+"board where boardid="+_boardid+"");
			// Direct sub-boards become top-level boards and are kept.
			conn.Execute("update "+TablePrefix+"board set parentid=0, parentsortid=0 where parentid="+_boardid+"");
			
			string[] users=boardmaster.Split(',');
			// The IN list is seeded with '' so it is never empty; masters "a,b" give '', 'a', 'b'.
			// Only users with UserPower 7 are reset to 1.
			string userRtn="''";
			foreach(string str in users)
			{
				userRtn+=", '"+SqlEncode(str)+"'";
			}
			conn.Execute("UPDATE "+TablePrefix+"user SET UserPower = 1 WHERE (UserName IN ("+userRtn+")) AND UserPower = 7");
			ForumCaching.RebuildBoardCacheFile(conn);
			ForumCaching.RebuildBoardCacheFile(conn);
			Throw("操作完毕，该版面已被删除。",null,"返回版面总览,admin_board_list.aspx");

			}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(IsPostBack==false)
			{
				Initialize();	
			}
			else
			{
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
			base.OnInit(e);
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
