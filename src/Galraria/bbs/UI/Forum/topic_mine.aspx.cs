/*
 * Shows one user's posts as a paged list when the request carries isPostBack=1. Page_Load reads
 * the search fields, taking the query string first and the form second, and sets up the shared
 * pager. It then calls SearchData. SearchData builds SQL only when keywordin is "author". It
 * counts matches so the pager can work out its pages, then fetches one page of rows into drs.
 * Posttype "0" or empty searches the post table named by tablename, and "1" searches the topic
 * table.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;


namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// 我的发表  
	/// </summary>
	public partial class topic_mine : Kernel.Main
	{
		#region 公用变量
		/// <summary>
		/// _boardid版面id
		/// </summary>
		private string _boardid;
		/// <summary>
		/// _tablename表名
		/// </summary>
		private string _tablename;
		/// <summary>
		/// _keywordin关键字
		/// </summary>
		private string _keywordin;
		/// <summary>
		/// _page分页参数
		/// </summary>
		private string _page;
		/// <summary>
		/// 版面id
		/// </summary>
		protected string boardid;
		/// <summary>
		/// _TplPager分页对象
		/// </summary>
		protected Galraria.bbs.Kernel.TempPager _TplPager;
		/// <summary>
		/// _posttype帖子类型
		/// </summary>
		private string _posttype;
		/// <summary>
		/// _keyword关键字
		/// </summary>
		protected string _keyword;
		/// <summary>
		/// isPostBack是否提交
		/// </summary>
		protected string isPostBack;
		/// <summary>
		/// _drs数据集
		/// </summary>
		protected DataRow[] drs;
		#endregion
		/// <summary>
		/// topic_mine 构造函数
		/// </summary>
		public topic_mine()
		{
			_boardid = "0";
		}

		/// <summary>
		/// 分页接口
		/// </summary>
		/// <param name="rscount">参数</param>
		private void SetPageIndex(int rscount)
		{
			// Total is only filled when the pager does not already have one, so a total it already
			// knows is kept and the database count is ignored.
			if (!_TplPager.GetTotal())
			{
				_TplPager.Total = rscount;
			}
			_TplPager.Calculate();
		}

		/// <summary>
		/// 查找数据
		/// </summary>
		private void SearchData()
		{

			string sql = "";
			string sqlcount = "";
			DataTable dt = new DataTable();


			if ("author" == _keywordin)
			{
				if ("0" == _posttype || "" == _posttype)
				{
					// A reply-level search: each row is keyed by rootid and takes its title and
					// boardtype from the topic and board tables by subquery, and hits and child
					// are fixed at 0.
					sql = "select distinct top " + _TplPager.Per + " rootid as id,announceid,(select title from " + TablePrefix + "topic where " + TablePrefix + "topic.topicid=" + _tablename + ".rootid) as title,username,postuserid as postuserid,0 as hits,0 as child,dateandtime as addtime,boardid,(select boardtype from " + TablePrefix + "board where " + TablePrefix + "board.boardid=" + _tablename + ".boardid) as boardtype from " + _tablename;
					sqlcount = " where LockTopic=0 and username='" + SqlEncode(_keyword) + "' ";
				}
				
				// Posttype values other than "0", "", or "1" leave sql and sqlcount empty.
				if ("1" == _posttype)
				{
					sql = "select top " + _TplPager.Per + " topicid as id,title,postusername as username,postuserid as userid, hits,child,DateAndTime as addtime,boardid,(select boardtype from " + TablePrefix + "board where " + TablePrefix + "board.boardid=" + TablePrefix + "topic.boardid) as boardtype from " + TablePrefix + "topic ";
					sqlcount = " where isdelete=0 and postusername='" + SqlEncode(_keyword) + "' ";
				}
				
				// The board filter is only added for a numeric board id other than "0", so "0"
				// searches every board.
				if ("0" != _boardid && IsNumeric(_boardid))
				{
					sqlcount = sqlcount + " and boardid=" + int.Parse(_boardid);
				}
				#region 读取总数
				object totalcount = "0";
				if ("0" ==  _posttype || "" == _posttype)
				{
					totalcount = conn.GetScalar("select count(*) from " + _tablename + sqlcount);
				}
				else if ("1" == _posttype)
				{
					totalcount = conn.GetScalar("select count(*) from " + TablePrefix + "topic " + sqlcount);
				}
				// A null count becomes 1, not 0.
				int totalrec = totalcount != null ? ((int)totalcount) : 1;
				#endregion
				SetPageIndex(totalrec);

				if (_TplPager.CurrentPage > 1)
				{
					// Keyset paging. On page 3 with 10 per page, if the rows before this page end
					// at announceid 81, only ids below 81 are taken, and then the first 10 in
					// descending order.
					if (_posttype == "0" || _posttype == "") sqlcount = sqlcount + " and announceid<(select min(announceid) from (select distinct top " + _TplPager.PreviousRecords + " announceid from " + _tablename + sqlcount + " order by announceid desc) as Previous)";
					if (_posttype == "1") sqlcount = sqlcount + " and topicid<(select min(topicid) from (select distinct top " + _TplPager.PreviousRecords + " topicid from " + TablePrefix + "topic" + sqlcount + " order by topicid desc) as Previous)";
				}
				if ("0" == _posttype || "" == _posttype)
				{
					sql = sql + sqlcount + " order by announceid desc";
				}
				else if ("1" == _posttype)
				{
					sql = sql + sqlcount +" order by topicid desc";
				}
				try
				{
					// A failed query is treated as no results, and leads to the message below.
					dt = conn.GetDataTable(sql);
				}
				catch
				{
					dt = new DataTable();
				}

			}
			// When keywordin is not "author", dt stays empty, so this message is also shown.
			drs = new DataRow[dt.Rows.Count];
			for (int i = 0; i < drs.Length; i++)
			{
				drs[i] = dt.Rows[i];
			}

			if (drs.Length == 0)
			{
				this.Throw("您查找的数据暂不存在！");
			}
		}

		/// <summary>
		/// 加载页面：包括 查询对象 分页对象和搜索数据
		/// </summary>
		/// <param name="sender">sender参数</param> 
		/// <param name="e">e参数</param>
		private void Page_Load(object sender, System.EventArgs e)
		{
			isPostBack = Get("isPostBack");
			_TplPager = new Kernel.TempPager();
			_TplPager.Per = 10;
			_TplPager.MaxPage = 5;
			_TplPager._module = 0;
			_TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg4');return false;\"";

			// This overwrites the value read at the first line of the method; the query string
			// takes priority over the form.
			isPostBack = (("" == Get("isPostBack"))? Post("isPostBack"):Get("isPostBack"));
			if ("1" == isPostBack)
			{
				_keyword = (("" == Get("keyword").Trim())? Post("keyword"):Get("keyword"));
				_keywordin = (("" == Get("keywordin").Trim())? Post("keywordin"):Get("keywordin"));
				_posttype = (("" == Get("posttype").Trim())? Post("posttype"):Get("posttype"));
				_boardid = (("" == Get("boardid").Trim())?Post("boardid"):Get("boardid"));
				_tablename = (("" == Get("tablename").Trim())? Post("tablename"):Get("tablename"));
				_page = (("" == Get("page").Trim())? Post("page"):Get("page"));
				// Tablename is spliced into the SQL as a table name, so anything except letters,
				// digits and underscore falls back to the current post table.
				if ("" == _tablename.Trim() || !System.Text.RegularExpressions.Regex.IsMatch(_tablename, "^[A-Za-z0-9_]+$")) 
				{
					 _tablename = Kernel.Property.CurrentPostTable;
				}
				// A missing or non-numeric page becomes 0 before it is parsed.
				if ("" == _page || !IsNumeric(_page))
				{ 
					_page = "0";
				}
				_TplPager.CurrentPage = int.Parse(_page);
				_TplPager.SetItem("isPostBack", isPostBack);
				_TplPager.SetItem("keyword", _keyword);
				_TplPager.SetItem("keywordin", _keywordin);
				_TplPager.SetItem("boardid", _boardid);
				_TplPager.SetItem("tablename", _tablename);
				// The link template carries posttype but not tablename.
				_TplPager.Url = "topic_mine.aspx?isPostBack=" + isPostBack + "&posttype=" + _posttype + "&keyword=" + Server.UrlEncode(_keyword) + "&keywordin=" + _keywordin + "&boardid=" + _boardid + "&page={p}";
				SearchData();
			}
			Finish();
		}

		/// <summary>
		/// 初始化组件
		/// </summary>
		/// <param name="e">e参数</param>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 此调用是 ASP.NET Web 窗体设计器所必需的。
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

	}
}
