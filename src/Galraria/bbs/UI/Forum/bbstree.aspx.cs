/*
 * Builds the forum's board tree as JavaScript array assignments and keeps them in boardlist for
 * the page to output. Page_Load fills boardlist before calling Finish.
 */
namespace Galraria.bbs.UI.Forum
{
	public class bbstree : Galraria.bbs.Kernel.Main
	{
		protected string boardlist;
		public bbstree()
		{

		}

		#region 生成节点组
		void GetArrayData()
		{
			System.Text.StringBuilder myReturn=new System.Text.StringBuilder();
			int j=0;
			System.Data.IDataReader dr;
			// Only boards with RootID above zero are read, ordered by root and then by orders, so
			// entries come out grouped by root.
			string mssql="select boardtype as name, boardid as id, parentid ,Depth as level from "+Galraria.Utils.Fetch.TablePrefix+"board where RootID>0 order by rootid, orders asc";
			dr=conn.GetReader(mssql);
			while(dr.Read())
			{
				int myparentid=(int)dr["parentid"];
				int mylevel=(int)dr["level"];
				// Backslash is escaped first so the quote and line-break escapes added after it
				// are not doubled, keeping the name valid inside a single-quoted JavaScript
				// string.
				string myname=System.Convert.ToString(dr["name"]).Replace("\\","\\\\").Replace("'","\\'").Replace("\r","\\r").Replace("\n","\\n");
				// j counts from zero, so the third row read becomes "arr[2] = {...};".
				myReturn.Append("arr["+(j++)+"] = {level:"+mylevel+", id:"+dr["id"]+", pid:"+myparentid+", name:'"+myname+"'\t};\r\n");
			}
			dr.Close();
			boardlist=myReturn.ToString();
		}
		#endregion

		#region 页面启动事件，主要用于初始化数据
		private void Page_Load(object sender, System.EventArgs e)
		{
			GetArrayData();
			Finish();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(System.EventArgs e)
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
		#endregion
	}
}
