/*
 * Single page for forum announcements stored in the bbsnews table, driven by the "action" request
 * value: add (the default), edit, list or showone. Page_Load copies request values into fields,
 * using an empty string when a value is missing. Only masters may use any action other than
 * showone, and Page_Load then dispatches to the matching steps. Adding, editing and deleting all
 * write the table and then rebuild the index announcement cache and the cache of each board in the
 * jump list. GetItemData fills the display fields from one row, for edit and for showone.
 */
namespace Galraria.bbs.UI.Forum
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Galraria.Data;
	using Galraria.bbs.Entity;
	using Galraria.bbs.Kernel;
	using Galraria.Utils;

    ///<summary>
    /// 论坛公告
    /// </summary>
	public class announcements : Main
	{
        /// <summary>
        /// Filled by GetList for the list view.
        /// </summary>
        protected DataSet list;
		/// <summary>
		/// newid stays a string here and is converted to a number only when the query runs.
		/// </summary>
		protected string action,newid;
		protected string name;
		/// <summary>
		/// The BoardJumpList field holds the board id as text. It shares its name with the
		/// BoardJumpList type used for the cache rebuilds.
		/// </summary>
		protected string BoardJumpList,bgs;
		protected string title,content,addtime;
		protected string chkbox;
		public announcements()
		{
		}

		//获取公告列表并返回保存数据的 DataRowCollection
		#region protected DataRowCollection GetAnnouncesList()
		/// <summary>
		/// 获取公告数据列表并返回保存数据的 DataRowCollection。
		/// </summary>
		protected DataRowCollection GetAnnouncesList()
		{
			// Returns null rather than an empty collection when the table has no rows, so callers
			// must check for null.
			string SqlString = "select * from " + Fetch.TablePrefix + "bbsnews order by addtime desc";
			DataTable objDataTable = conn.GetDataTable(SqlString);
			if(objDataTable.Rows.Count > 0 )
			{
				return objDataTable.Rows;
			}
			return null;
		}
		#endregion

		//获取公告数据列表
		#region protected void  GetList()
		/// <summary>
		/// 获取公告数据列表。
		/// </summary>
		protected void  GetList()
		{
			string SqlString = "select * from " + Fetch.TablePrefix + "bbsnews order by addtime desc";
			list.Tables.Add(conn.GetDataTable(SqlString));
		}
		#endregion

		//获取公告详细数据
		#region protected void GetItemData()
		/// <summary>
		/// 获取指定ID的公告详细数据。
		/// </summary>
		protected void GetItemData()
		{
			if(newid == "")
				Prompt("错误的参数。");
			// The parameter is typed Int32, so the provider converts the newid string when the
			// query runs.
			string SqlString = Text.JoinString("SELECT TOP 1 * FROM ", Fetch.TablePrefix, "bbsnews WHERE id=@NewId");
			System.Data.IDbDataParameter parNewId = conn.CreateParameter();
			parNewId.ParameterName = "@NewId";
			parNewId.Value = newid;
			parNewId.DbType = DbType.Int32;
			DataTable dt = conn.GetDataTable(SqlString, parNewId);
			if(dt.Rows.Count == 0)
				Prompt("公告已被删除。");
			title = dt.Rows[0]["title"].ToString();
			content = dt.Rows[0]["content"].ToString();
			bgs =dt.Rows[0]["bgs"].ToString();
			// boardid is copied back into BoardJumpList so the edit form shows the stored board.
			BoardJumpList = dt.Rows[0]["boardid"].ToString();
			name = dt.Rows[0]["username"].ToString();
			addtime = dt.Rows[0]["addtime"].ToString();
		}
		#endregion

		#region private void DeleListOp()
		private void DeleListOp()
		{
			if(chkbox == "")
				Prompt("请选择删除对象。");
			// Text.IsNumberList is checked before chkbox is put into the IN (...) list.
			if(!Text.IsNumberList(chkbox))
			{
				Prompt("参数不正确");
			}
			string SqlString = "DELETE from "+Fetch.TablePrefix+"bbsnews where id in("+chkbox+")";
			conn.Execute(SqlString);
            // The index cache and every board's announcement cache are rebuilt, because an
            // announcement can appear on any board.
            ForumCaching.RebuildIndexAnnouncementCacheFile(conn);
            BoardJumpList joinList = ForumCaching.GetBoardJumpList();
            if (joinList != null)
            {
                foreach (BoardJumpList.BoardInfo bf in joinList)
                {
                    ForumCaching.RebuildAnnouncementCacheFile(conn, bf.BoardId);
                }
            }
			Prompt("删除成功。");
		}
		#endregion

		#region private void AddNews()
		private void AddNews()
		{
			if(BoardJumpList == "")
				Prompt("请选择版面。");
			if(title.Trim() == "")
				Prompt("请填写标题。");
			if(content.Trim() == "")
				Prompt("请填写内容。");

			UbbCode ubbCode = new UbbCode();
			// int.Parse throws on a non-numeric board id. Each text value passes through SqlEncode
			// and then FilterXSS, and addtime uses the server's local time.
			string SqlString = "INSERT INTO "+Fetch.TablePrefix+"bbsnews(boardid, title, content, username, addtime, bgs)values("+ int.Parse(BoardJumpList) +",'"+ubbCode.FilterXSS(SqlEncode(title))+"', '"+ubbCode.FilterXSS(SqlEncode(content))+"', '"+ubbCode.FilterXSS(SqlEncode(user.Name))+"', '"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+"', '"+ubbCode.FilterXSS(SqlEncode(bgs))+"');";
			conn.Execute(SqlString);
            ForumCaching.RebuildIndexAnnouncementCacheFile(conn);
            BoardJumpList joinList = ForumCaching.GetBoardJumpList();
            if (joinList != null)
            {
                foreach (BoardJumpList.BoardInfo bf in joinList)
                {
                    ForumCaching.RebuildAnnouncementCacheFile(conn, bf.BoardId);
                }
            }
			Prompt("公告添加成功。");
		}
		#endregion

		#region private void EditNews()
		private void EditNews()
		{
			if(newid == "")
				Prompt("错误的参数。");
			if(BoardJumpList == "")
				Prompt("请选择版面。");
			if(title == "")
				Prompt("请填写标题.");
			if(content == "")
				Prompt("请填写内容。");

			UbbCode ubbCode = new UbbCode();
			// Rewrites board, title, content and bgs, and sets username to the editor. addtime
			// keeps its original value.
			string SqlString = "Update "+Fetch.TablePrefix+"bbsnews set boardid="+int.Parse(BoardJumpList)+",title='"+ubbCode.FilterXSS(Text.SqlEncode(title))+"', content='"+ubbCode.FilterXSS(Text.SqlEncode(content))+"', username='"+ubbCode.FilterXSS(SqlEncode(user.Name))+"', bgs='"+ubbCode.FilterXSS(Text.SqlEncode(bgs))+"' WHERE id="+int.Parse(newid);
			conn.Execute(SqlString);
            ForumCaching.RebuildIndexAnnouncementCacheFile(conn);
            BoardJumpList joinList = ForumCaching.GetBoardJumpList();
            if (joinList != null)
            {
                foreach (BoardJumpList.BoardInfo bf in joinList)
                {
                    ForumCaching.RebuildAnnouncementCacheFile(conn, bf.BoardId);
                }
            }
			Prompt("公告修改成功。");
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			list = new DataSet();
			// Missing request values become "", except action, which defaults to "add".
			string addnews = (Request["addnews"] == null ? "" : Request["addnews"]);
			newid = (Request["newid"] == null ? "" : Request["newid"]);
			action = (Request["action"] == null ? "add" : Request["action"]);
			name = (Request["name"] == null ? "" : Request["name"]);
			BoardJumpList = (Request["BoardJumpList"] == null ? "" : Request["BoardJumpList"]);
			bgs = (Request["bgs"] == null ? "" : Request["bgs"]);
			title = (Request["title"] == null ? "" : Request["title"]);
			content = (Request["content"] == null ? "" : Request["content"]);
			chkbox = (Request["chkbox"] == null ? "" : Request["chkbox"]);
			// Every action except showone requires IsMaster.
			if(action != "showone" && !user.IsMaster)
			{
				Prompt("你没有权限发布公告。");
			}
			if(action == "add")
			{
				if(addnews != "")
				{
					AddNews();
				}
			}
			else if(action == "edit")
			{
				if(Request["savenews"] != null)
				{
					EditNews();
				}
				// Runs after any save, so the form shows the row as now stored.
				GetItemData();
			}
			else if(action == "list")
			{
				if(Request["chkbox"] != null)
				{
					DeleListOp();
				}
				// Runs after any deletion, so the list reflects it.
				GetList();
			}
			else if(action == "showone")
			{
                // Showone hides the forum's common header.
                _TplHeader_.Visible = false;//不读取论坛公共Header
				GetItemData();
				if(bgs != "")
				{
					// The stored bgs value becomes the bgsound source, shown next to an icon from
					// the current template and skin.
					this.bgs = "|&nbsp;<b>背景音乐：</b><img src=\"templates/"+CurrentTemplateName+"/skins/"+CurrentSkinName+"/images/mid.gif\" border=\"0\" /><bgsound src=\""+bgs+"\" border=0";
				}
			}
			this.Finish();
		}

		
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		#region Web Form Designer generated code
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
