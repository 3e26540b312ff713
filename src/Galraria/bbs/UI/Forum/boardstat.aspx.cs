/*
 * Builds the data for a forum statistics page, choosing what to show from the "action" query
 * string and defaulting to "today". Page_Load fills a DataSet with one table of per-board (or
 * per-group) counts, sets the total in mCount and composes the status-bar text in _barmsg. The
 * page reads these protected fields, along with GetUGroup and GetRandPic, when it renders.
 */
using System;
using System.Data;
using Galraria.bbs.UI;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for boardstat.
	/// </summary>
	public class boardstat : Galraria.bbs.Kernel.Main
	{
		protected string action;
		/// <summary>
		/// Total for the chosen statistic. Page_Load ends by forcing it to at least 1.
		/// </summary>
		protected int mCount;
		/// <summary>
		/// Set only for "online": the number of online rows whose boardid is zero or negative.
		/// </summary>
		protected int mOther;
		/// <summary>
		/// Set only for "online" and "onlineUserinfo": the total number of online rows.
		/// </summary>
		protected int mAllcount;
		protected DataSet list;
		protected string _barmsg;
		private void GetData()
		{
			
		}
		protected string GetUGroup(int _power)
		{
			// Resolves a power value to a group name through UserHandler, using the page's own
			// connection.
			return Galraria.bbs.Handlers.UserHandler.GroupName(_power, this.conn);
		}
		private Random mRd;
		protected string GetRandPic()
		{
			// Creates the generator once per page instance, so repeated calls in one request
			// continue a single sequence instead of reseeding each time.
			if(mRd==null)
			{
				// The seed is the bitwise complement of the tick count truncated to 32 bits.
				mRd=new Random(~(int)System.DateTime.Now.Ticks);
			}
			// The upper bound is exclusive, so the result is a string from "1" to "10".
			return mRd.Next(1,11).ToString();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs first so that Page_Load is attached to Load.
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
			list=new DataSet();

			_TplNav_.Add("查看论坛状态图例","");
			action=Request.QueryString["action"]==null?"today":Request.QueryString["action"];

			if (action=="today")
			{
				list.Tables.Add( conn.GetDataTable("select BoardType, TodayNum, boardid from " + Galraria.Utils.Fetch.TablePrefix + "board order by Orders"));
				// The code reads these sums by row index: the post total at row 0, the topic total
				// at row 1 and today's total at row 2.
				DataTable sTable= conn.GetDataTable("(SELECT sum(PostNum) as a FROM " + Galraria.Utils.Fetch.TablePrefix + "board) UNION ALL (SELECT sum(TopicNum) as a FROM "+Galraria.Utils.Fetch.TablePrefix+"board) UNION ALL (SELECT sum(TodayNum) as a FROM "+Galraria.Utils.Fetch.TablePrefix+"board)");
				// For "today", the total is today's post count, which is row 2.
				mCount=Convert.ToInt32(sTable.Rows[2]["a"].ToString());
				_barmsg="目前动"+Galraria.bbs.Kernel.Property.bbsName+" 今日帖数："+sTable.Rows[2]["a"].ToString()+" 帖子总数："+sTable.Rows[0]["a"].ToString()+" 主题总数："+sTable.Rows[1]["a"].ToString()+" ";
			}
			else if(action=="lasttopicnum")
			{
				list.Tables.Add( conn.GetDataTable("select BoardType, TopicNum, boardid from " + Galraria.Utils.Fetch.TablePrefix + "board order by Orders"));
				DataTable sTable= conn.GetDataTable("(SELECT sum(PostNum) as a FROM " + Galraria.Utils.Fetch.TablePrefix + "board) UNION ALL (SELECT sum(TopicNum) as a FROM "+Galraria.Utils.Fetch.TablePrefix+"board) UNION ALL (SELECT sum(TodayNum) as a FROM "+Galraria.Utils.Fetch.TablePrefix+"board)");
				// For "lasttopicnum", the total is the topic sum, which is row 1.
				mCount=Convert.ToInt32(sTable.Rows[1]["a"].ToString());
				_barmsg="目前动"+Galraria.bbs.Kernel.Property.bbsName+" 今日帖数："+sTable.Rows[2]["a"].ToString()+" 帖子总数："+sTable.Rows[0]["a"].ToString()+" 主题总数："+sTable.Rows[1]["a"].ToString()+" ";
			}
			else if(action=="lastbbsnum")
			{
				list.Tables.Add( conn.GetDataTable("select BoardType, PostNum, boardid from " + Galraria.Utils.Fetch.TablePrefix + "board order by Orders"));
				DataTable sTable= conn.GetDataTable("(SELECT sum(PostNum) as a FROM " + Galraria.Utils.Fetch.TablePrefix + "board) UNION ALL (SELECT sum(TopicNum) as a FROM "+Galraria.Utils.Fetch.TablePrefix+"board) UNION ALL (SELECT sum(TodayNum) as a FROM "+Galraria.Utils.Fetch.TablePrefix+"board)");
				// For "lastbbsnum", the total is the post sum, which is row 0.
				mCount=Convert.ToInt32(sTable.Rows[0]["a"].ToString());
				_barmsg="目前"+Galraria.bbs.Kernel.Property.bbsName+" 今日帖数："+sTable.Rows[2]["a"].ToString()+" 帖子总数："+sTable.Rows[0]["a"].ToString()+" 主题总数："+sTable.Rows[1]["a"].ToString()+" ";
			}
			else if(action=="online")
			{
				// Counts only the online rows whose boardid matches an existing board.
				mCount=(int)this.conn.GetScalar("select count(a.boardid) from "+Galraria.Utils.Fetch.TablePrefix+"board as a,"+Galraria.Utils.Fetch.TablePrefix+"online as b  where a.boardid=b.boardid");
				mAllcount=(int)this.conn.GetScalar("select count(id) from "+Galraria.Utils.Fetch.TablePrefix+"online");
				mOther=(int)this.conn.GetScalar("select count(id) from "+Galraria.Utils.Fetch.TablePrefix+"online where boardid<=0");
				// The subquery counts online users per board. DISTINCT collapses the join, which
				// yields one row per online user, down to one row per board.
				list.Tables.Add(conn.GetDataTable("select distinct BoardType,(select count(id) from "+Galraria.Utils.Fetch.TablePrefix+"online where boardid=a.boardid) as onlineNum, a.boardid from "+Galraria.Utils.Fetch.TablePrefix+"board as a,"+Galraria.Utils.Fetch.TablePrefix+"online as b  where a.boardid=b.boardid"));
				this._barmsg="当前论坛共有"+this.mAllcount.ToString()+"位用户在线";
			}
			else if(action=="onlineUserinfo")
			{
				mCount=(int)this.conn.GetScalar("select count(id) from "+Galraria.Utils.Fetch.TablePrefix+"online");
				mAllcount=mCount;
				// Groups online users by power and group title, with c holding each group's head
				// count.
				list.Tables.Add(conn.GetDataTable("SELECT  b.power,d.title,count(b.id) as c FROM "+Galraria.Utils.Fetch.TablePrefix+"online AS b, "+Galraria.Utils.Fetch.TablePrefix+"user AS c, "+Galraria.Utils.Fetch.TablePrefix+"UserGroups AS d WHERE b.username = c.UserName AND c.UserGroupID = d.id group by b.power,d.title"));
				this._barmsg="当前论坛共有"+this.mAllcount.ToString()+"位用户在线";
			}
			// Any value of zero or less becomes 1; for example, a day with no posts gives mCount
			// 1.
			mCount=(mCount<=0?1:mCount);
		}
	}
}
