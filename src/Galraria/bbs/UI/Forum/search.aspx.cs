/*
 * Runs the forum search page. It reads the search options from the query string, or from the form
 * when the query string value is blank, runs one of several SQL queries against the topic table or
 * a post table, and hands the matching rows and a pager to the page template. Page_Load gathers
 * the parameters and fills the pager's items and URL before it calls SearchData, because
 * SearchData reads those fields and the pager. SearchData checks the user's search permission,
 * counts the matches to size the pager and fetches one page of rows. GetBbsList then builds links
 * that rerun a content search in other post tables.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// 搜索主题
	/// </summary>
	public class search : Main
	{
		/// <summary>
		/// 帖子主题
		/// </summary>
		protected string intitle,incontent,time1,time2,formtable,resulttable;
		/// <summary>
		/// 帖子列表
		/// </summary>
		protected DataSet list;
		/// <summary>
		/// 没有符合条件的记录
		/// </summary>
		protected string  norecord;
        protected string boardid;
		/// <summary>
		/// 分页对象
		/// </summary>
		protected TempPager _TplPager; //分页对象
		/// <summary>
		/// 是否有提交数据
		/// </summary>
		protected string isPostBack;
		/// <summary>
		/// 提交数据开关
		/// </summary>
		protected string _frmTime,_toTime,_boardid;
		protected string _inTime,_tablename,_keywordin;
		protected string _page,_posttype,_keyword;
		/// <summary>
		/// 版块列表
		/// </summary>
		protected string bbslist;
		/// <summary>
		/// 搜索结果
		/// </summary>
		protected DataRow[] drs;
		
		/// <summary>
		/// Before a post back, the board filter is "0", which SearchData treats as all boards, and
		/// the time filter is "0", which adds no date range.
		/// </summary>
		public search()
		{
			_boardid = "0";
			_inTime = "0";
		}
		/// <summary>
		/// 判断主题图标
		/// </summary>
		/// <param name="istop">是否置顶</param>
		/// <param name="istopall">是否全局置顶</param>
		/// <param name="isclassical">是否为精华帖</param>
		/// <param name="islock">主题是否关闭</param>
		/// <param name="voteid">调查ID</param>
		/// <returns>string</returns>
		protected string GetNameOfIcon1(bool istop,bool istopall,bool isclassical,bool islock,int voteid)
		{
			// The checks run in priority order, so the first flag that is set decides the icon.
			// For example, istop=true with voteid=5 gives "top", and a locked poll gives "vote".
			if(istopall)  return "topall";
			if(istop) return "top";
			if(voteid!=0) return "vote";
			if(isclassical) return "classical";
			if(islock) return "locked";
            return "normal";
		}
		private bool SetSqlFilter()
		{
			return true;
		}
		
		private void SetPageIndex(int rscount)
		{
			// A total the pager already holds is kept, and only otherwise is the fresh count used;
			// Calculate is then called with whichever total stands.
			if(!_TplPager.GetTotal())
				_TplPager.Total = rscount;
			_TplPager.Calculate();
			return;
		}
		
		private void GetData()
		{
		}
		private string GetBbsList()
		{
			// Only content searches get these links, because only that mode and the author post
			// mode read from a selectable post table.
			if("content" == _keywordin)
			{
				string _pre_url = _TplPager.QueryString;
				// Removes only the key text "tablename=" from the current query string, and each
				// link then appends its own "tablename=" pair.
				_pre_url = _pre_url.Replace("tablename=","");
				// The keyword is HTML-encoded because it is echoed into markup.
				string str = "&nbsp;&nbsp;在其它帖子表中搜索 <font color=\"red\"><b>"+System.Web.HttpUtility.HtmlEncode(_keyword)+"</b></font> 关键字:";
				// Each name in the prefixed tablelist table becomes one link back to search.aspx
				// with that table name.
				DataTable table = conn.GetDataTable("select tablename from "+Fetch.TablePrefix+"tablelist");
				str += ""; 
				for(int i=0;i<table.Rows.Count;i++)
					str += "&nbsp;<font class=\"fon3\"><b><a href=\"search.aspx" + _pre_url + "tablename=" + table.Rows[i][0].ToString() + "\">" + table.Rows[i][0].ToString() + "</a>&nbsp;</b></font>";
				return str;
			}
			return "";
		}
		public string SearchKeyWord
		{
			get{return _keyword;}
		}
		public string KeyWordIn
		{
			get{return _keywordin;}
		}
		public string BoardID
		{
			get{return _boardid;}
		}
		/// <summary>
		/// Chooses the query by the keyword and by _keywordin ("title", "author" or "content").
		/// Every branch counts its matches first, passes the count to SetPageIndex, adds a page
		/// condition and then fetches. An empty keyword lists recent topics; if _keywordin also
		/// names a mode, that later block runs too and its table replaces the first one.
		/// </summary>
		private void SearchData()
		{
			// The role strategy must be initialised before UserRole_pop_strategy is read. Going by
			// the checks below, slot 3 set to "0" turns search off, "1" allows titles, "2" allows
			// content and "3" allows both.
			user.UserBaseStrategy.InitUserRole(conn,0,(uint)user.RoleId,(uint)user.UserID,user.Experience);
            if(user.UserBaseStrategy.UserRole_pop_strategy[3] == "0") { UtilityHandler.Prompt("当前设置没有开放搜索功能。"); }

			string sql = "";
			string sqlFilter = "";
			int rscount;
            DataTable table = null;
			object obj;
			if(_keyword.Length==0)
			{ //当 无关键字时
				sql = "select top "+_TplPager.Per+" topicid as id,title,postusername as username,postuserid as userid, hits,child,DateAndTime as addtime,boardid,(select boardtype from " + Fetch.TablePrefix + "board where " + Fetch.TablePrefix + "board.boardid=" + Fetch.TablePrefix + "topic.boardid) as boardtype from " + Fetch.TablePrefix + "topic ";
				sqlFilter = "where isdelete=0 ";
				
				// "today" sets the range from midnight to 23:59:59 of the current date.
				if("today" == _inTime)
				{
					_frmTime = DateTime.Today.ToString();
					_toTime = DateTime.Today.ToString("d") + " 23:59:59";
					sqlFilter += " and dateandtime between " + conn.DbDateVar(Text.SqlEncode(_frmTime)) + " and " + conn.DbDateVar(Text.SqlEncode(_toTime));
				}
				obj = conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic " + sqlFilter);
				// A null count becomes 1.
				rscount = obj!=null?(int)obj:1;
				SetPageIndex(rscount);
				// Pages past the first are found by key rather than by offset: only topicids below
				// the smallest of the first PreviousRecords ids in descending order are kept. For
				// example, if PreviousRecords is 30, the rows start below the 30th-highest
				// topicid.
				if(_TplPager.CurrentPage > 1)
					sqlFilter += " and " + Fetch.TablePrefix + "topic.topicid < ( select min(topicid) from (select distinct top " + _TplPager.PreviousRecords + " " + Fetch.TablePrefix + "topic.topicid from " + Fetch.TablePrefix + "topic " + sqlFilter + " order by " + Fetch.TablePrefix + "topic.topicid desc) as Previous ) ";
				sql += sqlFilter + " order by topicid desc";
				// A failed query leaves an empty table, and the no-data prompt below then fires.
				try{table = conn.GetDataTable(sql);}catch{table = new DataTable();}
			}
			if("title" == _keywordin)
			{//按主题搜索
				if((user.UserBaseStrategy.UserRole_pop_strategy[3] != "1") && (user.UserBaseStrategy.UserRole_pop_strategy[3] != "3")) { UtilityHandler.Prompt("当前设置没有开放标题搜索功能。"); }

                // Full-text search is used only when the provider is MSSQL and the configured flag
                // reads "true" in any case. CONTAINSTABLE is capped at Per rows and joined to the
                // topic table on its key.
                string SearchType = CurrentForumSystemConfigInfo.SqlFulltextSearch.ToString();
                if ((conn.Provider == DbProviderEnum.MSSQL) && (SearchType != null) && (SearchType.ToLower() == "true"))
				{
					sql = "Select Top " + _TplPager.Per + " topicid as id, title, postusername as username" + 
						"       ,postuserid as userid, hits,child,DateAndTime as addtime,boardid" + 
						"       ,(select boardtype from "+Fetch.TablePrefix+"board where "+Fetch.TablePrefix+"board.boardid = T1.boardid) as boardtype" +
						"  From " + Fetch.TablePrefix + "topic As T1 " + 
						" INNER JOIN CONTAINSTABLE(" + Fetch.TablePrefix + "topic, title, '" + Text.SqlEncode(_keyword) + "', " + _TplPager.Per + ") As T2" + 
						"         ON T1.topicid = T2.[KEY] " + 
						" Where 1 = 1 ";
				}
				else
				{
					// The keyword is SQL-encoded and placed inside LIKE wildcards, matching
					// anywhere in the title.
					sql = "Select Top " + _TplPager.Per + " topicid as id,title,postusername as username" + 
						",postuserid as userid, hits,child,DateAndTime as addtime,boardid" + 
						",(select boardtype from "+Fetch.TablePrefix+"board where "+Fetch.TablePrefix+"board.boardid=" + Fetch.TablePrefix + "topic.boardid) as boardtype" +
						" from "+Fetch.TablePrefix+"topic Where title like '%" + Text.SqlEncode(_keyword) + "%' ";
				}
				// The filter starts with "And" because both base queries already end in a WHERE
				// condition, either "1 = 1" or the LIKE.
				sqlFilter = " And isdelete = 0 ";
				if("1" == _inTime)
					sqlFilter += " and dateandtime between " + conn.DbDateVar(Text.SqlEncode(_frmTime)) + " and " + conn.DbDateVar(Text.SqlEncode(_toTime));
				// The board condition is added only when the id is not "0" and is numeric, since
				// it is appended without quotes.
				if("0" != _boardid && IsNumeric(_boardid))
					sqlFilter += " and boardid=" + _boardid;
				// The count uses the LIKE condition in both the full-text and the LIKE paths.
				obj = conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic Where title like '%" + Text.SqlEncode(_keyword) + "%' " + sqlFilter);
				rscount = obj!=null?(int)obj:1;
				SetPageIndex(rscount);
				// This branch skips earlier pages with NOT IN over the first PreviousRecords ids,
				// while the other branches use the smallest-id form.
				if(_TplPager.CurrentPage>1)//大于当前页
					sqlFilter += " and " + Fetch.TablePrefix + "topic.topicid not in (select top " + _TplPager.PreviousRecords + " " + Fetch.TablePrefix + "topic.topicid" + 
						" from " + Fetch.TablePrefix + "topic Where title like '%" + Text.SqlEncode(_keyword) + "%' " + sqlFilter + " order by " + Fetch.TablePrefix + "topic.topicid desc) ";
				sql += sqlFilter + "order by topicid desc";
				try{table = conn.GetDataTable(sql);}catch{table = new DataTable();}
			}
			else if("author"==_keywordin)
			{//按作者搜索
				// posttype "0" or empty searches posts in _tablename by username, with one row per
				// rootid and the title looked up from the topic table. posttype "1" searches
				// topics by poster name.
				if("0"==_posttype || ""==_posttype)
				{
					sql = "select distinct top " + _TplPager.Per + " rootid as id,announceid,(select title from " + Fetch.TablePrefix + "topic where " + Fetch.TablePrefix + "topic.topicid="+_tablename+".rootid) as title,username,postuserid as postuserid,0 as hits,0 as child,dateandtime as addtime,boardid,(select boardtype from " + Fetch.TablePrefix + "board where " + Fetch.TablePrefix + "board.boardid="+_tablename+".boardid) as boardtype from " + _tablename;
					sqlFilter = " where LockTopic=0 and username='" + Text.SqlEncode(_keyword) + "' ";
				}
				else if("1"==_posttype)
				{
					sql = "select top " + _TplPager.Per + " topicid as id,title,postusername as username,postuserid as userid, hits,child,DateAndTime as addtime,boardid,(select boardtype from " + Fetch.TablePrefix + "board where " + Fetch.TablePrefix + "board.boardid=" + Fetch.TablePrefix + "topic.boardid) as boardtype from "+ Fetch.TablePrefix +"topic ";
					sqlFilter = " where isdelete=0 and postusername='" + Text.SqlEncode(_keyword) + "' ";
				}
				if("1" == _inTime)
					sqlFilter += " and dateandtime between " + conn.DbDateVar(Text.SqlEncode(_frmTime)) + " and " + conn.DbDateVar(Text.SqlEncode(_toTime));
				if("0" != _boardid && IsNumeric(_boardid))
					sqlFilter += " and boardid=" + _boardid;
				obj = "0";
				if("0" == _posttype || ""==_posttype)
					obj = conn.GetScalar("select count(*) from " + _tablename + sqlFilter);
				else if("1" == _posttype)
					obj = conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic " + sqlFilter);
				rscount = obj!=null?(int)obj:1;
				SetPageIndex(rscount);
				// Topic results are paged by topicid and post results by announceid, matching the
				// ORDER BY used in each case.
				if(_TplPager.CurrentPage > 1 && "1"==_posttype)//大于当前页
					sqlFilter += " and " + Fetch.TablePrefix + "topic.topicid < ( select min(topicid) from (select distinct top " + _TplPager.PreviousRecords + " " + Fetch.TablePrefix + "topic.topicid from " + Fetch.TablePrefix + "topic " + sqlFilter + " order by " + Fetch.TablePrefix + "topic.topicid desc) as Previous ) ";
				else if(_TplPager.CurrentPage > 1)//大于当前页
					sqlFilter += " and announceid<(select min(announceid) from (select distinct top " + _TplPager.PreviousRecords + " announceid from " + _tablename + sqlFilter + " order by announceid desc) as Previous)";
				if("0"==_posttype || ""==_posttype)
					sql += sqlFilter + " order by announceid desc";
				else if("1"==_posttype)
					sql += sqlFilter + " order by topicid desc";
				try{table = conn.GetDataTable(sql);}catch{table = new DataTable();}
			}
			else if("content"==_keywordin)
			{//按内容搜索
				if((user.UserBaseStrategy.UserRole_pop_strategy[3] != "2") && (user.UserBaseStrategy.UserRole_pop_strategy[3] != "3")) { UtilityHandler.Prompt("当前设置没有开放内容搜索功能。"); }

				string SearchType=CurrentForumSystemConfigInfo.SqlFulltextSearch.ToString();
				if((conn.Provider == DbProviderEnum.MSSQL) && (SearchType != null) && (SearchType.ToLower() == "true"))
				{
					// Full-text search runs over the body column of the chosen post table, joined
					// on AnnounceID.
					sql = "Select Distinct Top " + _TplPager.Per + " rootid as id, announceid" + 
						"       ,(select title from "+Fetch.TablePrefix+"topic where "+Fetch.TablePrefix+"topic.topicid = T1.rootid) as title" + 
						"       ,username, postuserid as postuserid, 0 as hits,0 as child, dateandtime as addtime, boardid" + 
						"       ,(Select boardtype From "+Fetch.TablePrefix+"board where "+Fetch.TablePrefix+"board.boardid = T1.boardid) as boardtype" + 
						"   From " + _tablename + " As T1 " + 
						" INNER JOIN CONTAINSTABLE(" + _tablename + ", body, '" + Text.SqlEncode(_keyword) + "', " + _TplPager.Per + ") As T2" + 
						"         ON T1.AnnounceID = T2.[KEY] " + 
						" Where 1 = 1 ";
				}
				else
				{
					sql = "Select Distinct Top " + _TplPager.Per + " rootid as id,announceid,(select title from "+Fetch.TablePrefix+"topic where "+Fetch.TablePrefix+"topic.topicid = "+_tablename+".rootid) as title,username,postuserid as postuserid,0 as hits, 0 as child,dateandtime as addtime,boardid,(select boardtype from "+Fetch.TablePrefix+"board where "+Fetch.TablePrefix+"board.boardid="+_tablename+".boardid) as boardtype from "+_tablename+" Where body like '%" + Text.SqlEncode(_keyword) + "%'";
				}
				sqlFilter = " And LockTopic = 0 ";
				if("1" == _inTime)
					sqlFilter += " and dateandtime between " + conn.DbDateVar(Text.SqlEncode(_frmTime)) + " and " + conn.DbDateVar(Text.SqlEncode(_toTime));
				if("0" != _boardid && IsNumeric(_boardid))
					sqlFilter += " and boardid = " + _boardid;
				// "Where 1 = 1" lets the filter's leading "And" fit after it.
				obj = conn.GetScalar("select count(*) from " + _tablename + " Where 1 = 1 " + sqlFilter + " and body like '%" + Text.SqlEncode(_keyword) + "%'");
				rscount = obj!=null?(int)obj:1;
				SetPageIndex(rscount);
				if(_TplPager.CurrentPage>1)//大于当前页
					sqlFilter += " and announceid<(select min(announceid) from (select distinct top " + _TplPager.PreviousRecords + " announceid from " + _tablename + " Where 1 = 1 " + sqlFilter + " order by announceid desc) as Previous)";
				sql += sqlFilter + " order by announceid desc";
				try{table = conn.GetDataTable(sql);}catch{table = new DataTable();}
			}
             
            // Copies the rows into the drs array that the template reads.
            drs = new DataRow [table.Rows.Count];
            for (int i = 0; i < drs.Length; i++)
            {
                drs[i] = table.Rows[i];
            }
			if(drs.Length==0)
				UtilityHandler.Prompt("您查找的数据暂不存在！");
			// Runs last because GetBbsList reads _TplPager.QueryString, which the SetItem calls in
			// Page_Load have filled.
			bbslist = GetBbsList();//更改论坛版面链接
		}
		/// <summary>
		/// Records the user's online status and sets up a pager of 15 rows per page. It then takes
		/// one of two branches: a normal search, or a group topic list marked by GroupTopicList.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			Handlers.OnlineHandler.TraceUserStatus(user,"搜索论坛主题",-1,conn);
			isPostBack = Get("isPostBack");
			_TplPager = new TempPager();
			_TplPager.Per = 15;
			_TplPager._module = 0;
			
			_TplNav_.Visible = true;
			// A non-empty query string value wins over the posted form value.
			isPostBack = Get("isPostBack")==""?Post("isPostBack"):Get("isPostBack");
			if("1" == isPostBack)
				_TplNav_.Add("论坛搜索结果","search.aspx"); 
			else
				_TplNav_.Add("论坛搜索","search.aspx"); 
			if("1" == isPostBack && Get("GroupTopicList") == string.Empty)
			{
				// Every parameter follows the same rule: the query string value is used unless it
				// is blank after trimming, and then the form value is used. The chosen value
				// itself is not trimmed.
				_keyword = Get("keyword").Trim()==""?Post("keyword"):Get("keyword");
				_keywordin = Get("keywordin").Trim()==""?Post("keywordin"):Get("keywordin");
				_posttype = Get("posttype").Trim()==""?Post("posttype"):Get("posttype");
				_boardid = Get("boardid").Trim()==""?Post("boardid"):Get("boardid");
				_inTime = Get("InTime").Trim()==""?Post("InTime"):Get("InTime");
				_frmTime = Get("frmTime").Trim()==""?Post("frmTime"):Get("frmTime");
				_toTime = Get("toTime").Trim()==""?Post("toTime"):Get("toTime");
				_tablename = Get("tablename").Trim()==""?Post("tablename"):Get("tablename");
				// Duplicate table names are dropped first. The list may then hold only letters,
				// digits, underscores and commas, otherwise it is cleared, and a blank list falls
				// back to CurrentPostTable.
				_tablename = Distinct(_tablename);
				if(!System.Text.RegularExpressions.Regex.IsMatch(_tablename, "^[A-Za-z0-9_,]*$"))
					_tablename = "";
				_page = Get("page").Trim()==""?Post("page"):Get("page");
				if(""==_tablename.Trim())
					_tablename = Property.CurrentPostTable;
				// An empty or non-numeric page becomes "0" so that int.Parse succeeds.
				if(""==_page || (!IsNumeric(_page)))
					_page = "0";
				_TplPager.CurrentPage = int.Parse(_page);
				_TplPager.SetItem("isPostBack",isPostBack);
				_TplPager.SetItem("keyword",_keyword);
				_TplPager.SetItem("keywordin",_keywordin);
				_TplPager.SetItem("boardid",_boardid);
				_TplPager.SetItem("intime",_inTime);
				_TplPager.SetItem("frmTime",_frmTime);
				_TplPager.SetItem("toTime",_toTime);
				_TplPager.SetItem("tablename",_tablename);
				// {p} is the page number placeholder; the keyword is the only value that is
				// URL-encoded.
				_TplPager.Url = "search.aspx?toTime=" + _toTime + "&tablename=" + _tablename + "&intime=" + _inTime + "&frmTime=" + _frmTime + "&isPostBack=" + isPostBack + "&keyword=" + Server.UrlEncode(_keyword) + "&keywordin=" + _keywordin + "&posttype=" + _posttype + "&boardid=" + _boardid + "&page={p}";
				SearchData();

                // The board id is parsed as uint for the user's board limits after the search has
                // run.
                if (_boardid != string.Empty)
                    user.InitUserLimit(uint.Parse(_boardid));

                // Experience for the search action is credited after the results are built.
                UserHandler.CalculateExtExperience(Kernel.Action.Search, user, conn, user.UserBaseStrategy);
				Finish();
				return;
			}
			// In the group branch, the mode comes from "filter" and the board from "GroupId". The
			// pager is filled but SearchData is not called.
			if ("1" == isPostBack && Get("GroupTopicList") == "GroupTopicList")
			{
				_TplNav_.Add("搜索圈子主题","");
				if (Get("title") != string.Empty)
				{
					_keyword = Get("keyword");
				}
				if (Get("author") != string.Empty)
				{
					_keyword = Get("keyword");
				}
				if (Get("date") != string.Empty)
				{
					
				}
				_keyword = Get("keyword");
				_keywordin = Get("filter");
				_boardid = Get("GroupId");
				_inTime = Get("InTime").Trim()==""?Post("InTime"):Get("InTime");
				_frmTime = Get("frmTime").Trim()==""?Post("frmTime"):Get("frmTime");
				_toTime = Get("toTime").Trim()==""?Post("toTime"):Get("toTime");
				_tablename = Get("tablename").Trim()==""?Post("tablename"):Get("tablename");
				_tablename = Distinct(_tablename);
				_page = Get("page").Trim()==""?Post("page"):Get("page");
				if(""==_tablename.Trim())
					_tablename = Property.CurrentPostTable;
				if(""==_page || (!IsNumeric(_page)))
					_page = "0";
				_TplPager.CurrentPage = int.Parse(_page);
				_TplPager.SetItem("isPostBack",isPostBack);
				_TplPager.SetItem("keyword",_keyword);
				_TplPager.SetItem("keywordin",_keywordin);
				_TplPager.SetItem("boardid",_boardid);
				_TplPager.SetItem("tablename",_tablename);
				// The URL carries the GroupTopicList marker so that later pages return to this
				// branch.
				_TplPager.Url = "search.aspx?tablename=" + _tablename + "&isPostBack=" + isPostBack + "&keyword=" + Server.UrlEncode(_keyword) + "&filter=" + _keywordin + "&GroupId=" + _boardid + "&page={p}&GroupTopicList=GroupTopicList";
				Finish();
			}
		}
		/// <summary>
		/// Keeps the first occurrence of each comma-separated item in its original order and
		/// rejoins them with commas. For example, "a,b,a" gives "a,b". An empty input splits into
		/// one empty item, and the result is the empty string once the trailing comma is cut.
		/// </summary>
		public string Distinct(string strSource)
		{
			string[] content =strSource.Split(',');
			System.Collections.ArrayList al = new System.Collections.ArrayList();
			string strNew="";
			// 判断是否重复
			for (int i=0;i<content.Length;i++)
			{
				bool flag = true;
				for (int j=0;j<al.Count;j++)
				{
					if(al[j].ToString()==content[i])
					{
						flag=false;
						break;
					}
				
				}
				if (flag==true)
				{al.Add(content[i]);}
			}
			// 生成string
			for(int k = 0;k<al.Count;k++)
			{
				strNew = strNew + al[k].ToString() + ",";
			}
			strNew = strNew.Substring(0,strNew.Length-1);
			return strNew.Trim();
		}
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent hooks Page_Load to the Load event before the base initialisation
		/// runs.
		/// </summary>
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
