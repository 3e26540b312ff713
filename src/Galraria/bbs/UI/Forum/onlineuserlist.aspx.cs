/*
 * Builds a 40-per-page list of online sessions for a list iframe, with header and footer hidden,
 * after checking the user's right to search online users. Page_Load runs its steps in a set order:
 * the pager gets its size, then its total and current page, then RepeatUsers reads that page into
 * list, and GetIdentity fills each row's identity column. The OnlineListMode setting picks whether
 * rows with power not above 0 are counted and listed, and the count and row queries use the same
 * filter.
 */
using System;
using System.Data;
using System.Data.SqlClient;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Web;

namespace Galraria.bbs.UI.Forum
{
	public class onlineuserlist : Galraria.bbs.Kernel.Main
    {
		#region protected Field
		protected Galraria.bbs.Kernel.TempPager _TplPager;
		protected DataSet list;
		private UserGroupInfo[] mGroupList;
		protected UserGroupInfo[] GroupList
		{
			get {return mGroupList;}
		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			#region Limit
			user.GetUserLimit(OnlineListLimit.CanSearchOnlineUser);
			#endregion Limit
			_TplHeader_.Visible = false;
			_TplFooter_.Visible = false;
			// Group list sorted on UserGroupID, exposed through GroupList for the markup.
			mGroupList = UserGroupInfo.Sort(UserHandler.GetUserGroups(conn),"UserGroupID",false);
			list = new DataSet();
			_TplPager = new Galraria.bbs.Kernel.TempPager();
			SetPagerParameter();
			SetPageIndex();
			RepeatUsers();
			GetIdentity();
			
			Finish();
		}
		#region User Defined Method

		/// <summary>
		/// 创建在线人员表
		/// </summary>
		private void RepeatUsers()
		{
			string _sql = "";
			if ( Config.Settings["OnlineListMode"] == "UserAndGuest" )
			{
				// The empty identity and stay columns reserve slots in the result table;
				// GetIdentity writes identity afterwards.
				_sql = "select distinct top  "+_TplPager.Per+" id, userpic, '' as [identity],'' as stay ,username, power, startime, isfade, boardid, stats, browser, ip from "+Fetch.TablePrefix+"online";
				if (_TplPager.CurrentPage > 1)
				{
					// Later pages leave out the first PreviousRecords ids from the same filtered
					// set.
					_sql = _sql + " where id not in (select top "+_TplPager.PreviousRecords+" id from "+Fetch.TablePrefix+"online) ";
				}
			}
			else if ( Config.Settings["OnlineListMode"] == "UserOnly" )
			{
				_sql = "select distinct top  "+_TplPager.Per+" id, userpic, '' as [identity],'' as stay ,username, power, startime, isfade, boardid, stats, browser, ip from "+Fetch.TablePrefix+"online where power>0";
				if (_TplPager.CurrentPage > 1)
				{
					_sql = _sql + " and id not in (select top "+_TplPager.PreviousRecords+" id from "+Fetch.TablePrefix+"online where power>0) ";
				}
			}
			list.Tables.Add(conn.GetDataTable(_sql));
		}

		/// <summary>
		/// 设置分页数据
		/// </summary>
		private void SetPageIndex()
		{
			// Counts are taken only when the pager has no total yet.
			if (!_TplPager.GetTotal())
			{
				if (Config.Settings["OnlineListMode"] == "UserAndGuest")
				{
					_TplPager.Total = (int)(conn.GetScalar("select count(*) from "+Fetch.TablePrefix+"online"));
				}
				else if ( Config.Settings["OnlineListMode"] == "UserOnly" )
				{
					_TplPager.Total = (int)(conn.GetScalar("select count(*) from "+Fetch.TablePrefix+"online where power>0"));
				}
			}
			_TplPager.Calculate();
		}

		/// <summary>
		/// 获取用户标识（头衔）
		/// </summary>
		private void GetIdentity()
		{
			for(int i=0;i<list.Tables[0].Rows.Count;i++)
			{
				// Sessions flagged isfade show a fixed hidden-member label instead of the group
				// name looked up from power.
				list.Tables[0].Rows[i]["identity"] = (bool)list.Tables[0].Rows[i]["isfade"] ? "隐身会员" : UserHandler.GroupName((int)list.Tables[0].Rows[i]["power"], conn);
			}
		}

		/// <summary>
		/// 设置分页属性
		/// </summary>
		private void SetPagerParameter()
		{
			_TplPager._target = "ListIframe";
			_TplPager.Per				= 40;
			_TplPager._module			= 0;
			// Calculate runs here with only Per set, and runs again in SetPageIndex once Total is
			// known.
			_TplPager.Calculate();
			_TplPager._url				= "onlineuserlist.aspx?page={p}";
		}
		#endregion User Defined Method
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

		public onlineuserlist()
		{
		}
	}

}
