/*
 * Serves the admin page for forum circles (group_Name rows) and their members (group_user rows).
 * Page_Load reads HtmlMark from the query string. When it is "view", the page deletes or updates
 * members and lists them through list2. Other values save, add, batch-edit, load or delete a
 * circle, then list circles through list. Both repeaters call Roll as each item is created, and
 * Roll reads the same HtmlMark to choose which cells to fill. The form field names Roll writes,
 * such as limituser_{id}, GroupStats_{id} and userstats_{id}, are the ones Page_Load reads back on
 * the next post.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Controls;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
	///	<summary>
	///	admin_group 的摘要说明。
	///	</summary>
	public class admin_group : AdminMain
	{
		/// <summary>
		/// Circle list, filled in every mode except "view".
		/// </summary>
		protected Repeater list;
		/// <summary>
		/// Member list, filled only in "view" mode, where it joins each member row to its circle's
		/// name.
		/// </summary>
		protected Repeater list2;
		protected Galraria.Controls.Pager pager;

		/// <summary>
		/// These public strings are filled either from a group_Name row in the "edit" branch or
		/// from the posted form in save and AddNew.
		/// </summary>
		public string mGroupName;	//圈子名称
		public string mGroupInfo;	//圈子简介
		public string mAppUserName;	//申请者
        public string mAppUserID;   //申请者ID
		public string mUserNum;		//圈子人数
		public string mStat;		//状态
		public string mLimitUser;	//每天发贴限制
		public string mLocked;		//圈友审核
		public string mViewFlag;	//帖子是否审核
		public string keyword;      //搜索字段
        /// <summary>
        /// Parsed from the request in Page_Load. Values 0 to 4 choose the filter and sort used to
        /// build the circle query.
        /// </summary>
        private int orders;        //排序
        /// <summary>
        /// Set at the start of every Page_Load, before any DataBind, because Roll reads it through
        /// HtmlMark while items are being created.
        /// </summary>
        private string mHtmlMark = null;
        public string HtmlMark
        {
            get { return mHtmlMark; }
        }

		public admin_group()
		{
			pager = new Pager();
		}
		#region NewWebApp

		/// <summary>
		/// Each branch is picked by HtmlMark and posted fields. "view" returns early, so the circle
		/// listing below it never runs in that mode.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			string sqlstring;
            mHtmlMark = Request.QueryString["HtmlMark"];            
			if(HtmlMark=="view")
			{
                // "act" deletes the checked members. "act1" writes each checked member's chosen
                // status.
                if(Request.Form["act"]!=null)
                {
                    if(Request.Form["lid"]!=null)
                    {
                        // The posted lid value holds the checked checkbox values from Roll.
                        // ASP.NET joins repeated names with commas, for example "4,9,12", and that
                        // list is placed straight into the IN clause.
                        string lid = Text.SqlEncode(Request.Form["lid"].ToString());
                        if(!(Text.IsNumberList(lid)))
                        {
                            UtilityHandler.Prompt("对不起，地址栏参数错误，请不要私自篡改!");
                        }
                        conn.Execute("delete from "+ Fetch.TablePrefix+"group_user where id in ("+lid+")");
                    }                    
                }
                else if(Request.Form["act1"]!=null)
                { 
                    if(Request.Form["lid"]!=null)
                    {
                        string tmp_administrate_id = Request.Form["lid"].ToString();
                        // Each id selects its own posted select box, named userstats_{id} by Roll,
                        // so an id whose select was not posted makes the indexer return null and
                        // the ToString call throw.
                        string[] administrate_id = tmp_administrate_id.Split(',');
                        for(int i=0;i<administrate_id.Length;i++)
                        {
                            string userstats = Request.Form["userstats_"+administrate_id[i]].ToString();
                            if(!RegExp.IsNumeric(userstats))
                            {
                                Throw("错误的参数：　"+userstats);
                            }
                            // The id is parsed with int.Parse, so a non-numeric id throws a
                            // FormatException before the update runs.
                            conn.Execute("update "+ Fetch.TablePrefix+"group_user set IsLock="+userstats+" where id="+int.Parse(administrate_id[i])+"");
                        }                        
                        // Returns to the member view of the same circle by carrying groupid from
                        // the query string into both target URLs.
                        Throw("更新成功．",
        
                        "更新成功．",
            
                        "admin_group.aspx?HtmlMark=view&groupid="+Request.QueryString["groupid"],
            
                        "admin_group.aspx?HtmlMark=view&groupid="+Request.QueryString["groupid"],
                        true);                        
                    }                    
                }
                // The join condition between group_user (b) and group_Name (a) comes first, so
                // each optional filter below can begin with " and ".
                string stype = " where a.id=b.GroupID";
                if(Request.Form["S_keyword"]!=null)
                {
                    stype +=" and b.UserName like '%"+Text.SqlEncode(Request.Form["S_keyword"].ToString())+"%'";
                }
                if(Request.Form["S_GroupName"]!=null)
                {
                    stype +=" and a.GroupName like '%"+Text.SqlEncode(Request.Form["S_GroupName"].ToString())+"%'";
                }
                if(Request.QueryString["groupid"]!=null && Request.QueryString["groupid"].ToString()!=string.Empty)
                {
                    // An empty groupid is skipped, so that request lists members of every circle.
                    stype+=" and a.id="+int.Parse(Request.QueryString["groupid"].ToString());
                }
                if (!pager.GetTotal()) 
            	{
                    // The total count uses the same FROM and WHERE as the page query, so the
                    // pager's page count matches the rows that can be listed.
                    pager.Total = (int)conn.GetScalar("select count(*) from "+ Fetch.TablePrefix +"group_user as b, "+ Fetch.TablePrefix+"group_Name as a "+stype);                    
            	}
                pager.Calculate();
                sqlstring="select top "+pager.Per+" b.id,b.UserName,b.Intro,a.GroupName,b.IsLock from "+Fetch.TablePrefix+"group_user as b, "+ Fetch.TablePrefix+"group_Name as a"+stype;
                // Paging skips earlier pages with NOT IN. For example, with Per 5 on page 3, the
                // 10 lowest member ids that match the filter are excluded, and TOP 5 takes the
                // next ones in b.id order.
                if (pager.CurrentPage> 1) 
                {
                    sqlstring += " and b.id not in (select top " + pager.Per*(pager.CurrentPage-1)  + " b.id from "+Fetch.TablePrefix+ "group_user as b, "+Fetch.TablePrefix+"group_Name as a " + stype + " order by b.id asc) ";
                }
                sqlstring +=" order by b.id asc";
                list2.DataSource = conn.GetDataTable(sqlstring);
                list2.DataBind();
                return;
            }
            // The HttpRequest indexer also looks in the form, so keyword and orders work whether
            // they come from a link or a post.
            keyword = Request["keyword"] == null ?"":Request["keyword"].ToString();
            // int.Parse throws on a non-numeric orders value.
            orders = Request["orders"] == null ? 0:int.Parse(Request["orders"].ToString()); //0-最新 1-申请中 2-已通过 3-按发贴数量排序 4-按成员数量排序
			if(HtmlMark!=null&&"save"==HtmlMark && Request.Form["Save"]!=null)
			{
				save();
            }
            if (Request.Form["AddNew"]!=null)
            {
				AddNew();
			}
			//批量修改圈子
			if(HtmlMark!= null && "edit2"==HtmlMark && Request.Form["groupid"]!=null)
			{
			  string tmp_administrate_id = Request.Form["groupid"].ToString();
                string[] administrate_id = tmp_administrate_id.Split(',');
                for(int i=0;i<administrate_id.Length;i++)
                {
                    string limituser = Request.Form["limituser_"+administrate_id[i]].ToString();
                    string stats = Request.Form["GroupStats_"+administrate_id[i]].ToString();
                    if(!RegExp.IsNumeric(limituser))
                    {
                        Throw("错误的参数：　"+limituser);
                    }
                    if(!RegExp.IsNumeric(stats))
                    {
                        Throw("错误的参数：　"+stats);
                    }
                    conn.Execute("update "+ Fetch.TablePrefix+"group_Name set LimitUser="+limituser+", Stats="+stats+" where id="+int.Parse(administrate_id[i]));
                }                
			}
			// Loads one circle into the public fields for the edit form. An id with no row leaves
			// Rows empty, and the Rows[0] access throws.
			if(HtmlMark!=null && "edit"==HtmlMark)
			{
				if(Request.QueryString["groupid"]==null)
				{
					Throw("错误的参数．");
				}
				string groupid = Text.SqlEncode(Request.QueryString["groupid"].ToString());
				
				DataTable dt = conn.GetDataTable("select top 1 * from "+Fetch.TablePrefix+"group_Name where id="+int.Parse(groupid));

				mGroupName = dt.Rows[0]["GroupName"].ToString();
				mGroupInfo = dt.Rows[0]["GroupInfo"].ToString();
				mAppUserName = dt.Rows[0]["AppUserName"].ToString();
				mUserNum = dt.Rows[0]["UserNum"].ToString();
				mStat = dt.Rows[0]["Stats"].ToString();
				mLimitUser = dt.Rows[0]["LimitUser"].ToString();
				mLocked = dt.Rows[0]["Locked"].ToString();
				mViewFlag = dt.Rows[0]["ViewFlag"].ToString();
			}
			else if(HtmlMark!=null&&"delete"==HtmlMark)
			{
				if(Request.QueryString["groupid"]==null)
				{
					Throw("错误的参数．");
				}
                
                string groupid = Text.SqlEncode(Request.QueryString["groupid"].ToString());
                   
                // Counts group_board rows whose RootID is this circle. Any count above zero blocks
                // the delete, so only circles with no boards are removed.
                int tmp_group_rootid = (int)conn.GetScalar("select count(RootID) from "+Fetch.TablePrefix+"group_board where RootID="+int.Parse(groupid));
                if(tmp_group_rootid > 0)
                {
                    Alert("该圈子有栏目存在，不能删除，请到前台将所有栏目删除后在进行此操作。","admin_group.aspx");
                }
                else
                {
                    conn.Execute("delete from "+Fetch.TablePrefix+"group_Name where id="+int.Parse(groupid));
                    
                    Alert("删除成功．","admin_group.aspx");
                }
			}
			// orderstring gathers the WHERE and ORDER BY text for the circle query. Its shape
			// depends on orders and on whether a keyword is given.
			string orderstring ="";
			sqlstring = "";
			if ( keyword.CompareTo("") != 0) 
			{
				orderstring = orderstring+" GroupName='"+Text.SqlEncode(keyword.Trim())+"'";
				// Only orders 0 adds "where" here. Orders 1 and 2 prepend their own "where
				// Stats..." and join the keyword with " and ". Orders 3 and 4 add "where" below.
				orderstring = orders == 0 ?" where "+ orderstring:orderstring;                            
				pager.SetItem("GroupName", keyword.Trim());
			}
			if(1 == orders)
            {
                // For example, keyword "abc" with orders 1 gives " where Stats=0 and
                // GroupName='abc'".
                orderstring =" where Stats=0"+(keyword.CompareTo("") != 0 ? " and "+orderstring:"");                
            }
            else if(2 == orders)
            {
                orderstring =" where Stats>0"+(keyword.CompareTo("") != 0 ? " and "+orderstring:"");                
            }
            else if(3 == orders)
            {
                orderstring = orderstring.CompareTo("")!=0?" where "+orderstring:"";
                // For orders 3 and 4, orderstring ends in ORDER BY, so these modes are never
                // paged. They just take the top 20 rows below.
                orderstring +=" Order By PostNum Desc ";
            }
			else if(4 == orders)
            {
                orderstring = orderstring.CompareTo("")!=0?" where "+orderstring:"";
                orderstring +=" Order By UserNum Desc ";
            }            
			// Per is fixed at 5 before Calculate. The count above uses the same orderstring, so it
			// agrees with the paged rows.
			if(orders == 0 || 1 == orders || 2 == orders)
            {
                if (!pager.GetTotal()) 
                {
                    pager.Total = (int)conn.GetScalar("select count(*) from "+Fetch.TablePrefix+"group_Name "+orderstring);
                }
                pager.Per = 5;
                pager.Calculate();                
                sqlstring="select top "+pager.Per+" id,GroupName,AppUserName,UserNum,PostNum,LimitUser,AppDate,stats,TopicNum from "+Fetch.TablePrefix+"group_Name"+orderstring;
                if (pager.CurrentPage> 1) 
                {
                    // orderstring already starts with "where" when it is non-empty, so the NOT IN
                    // exclusion is joined with "and". Otherwise it begins the WHERE clause itself.
                    sqlstring += orderstring.Length>0?" and ":" where ";
                    // The subquery sorts by AppDate desc, then AppUserName asc, the same as the
                    // outer query. This keeps the skipped rows the same as those shown on earlier
                    // pages.
                    sqlstring +=" id not in (select top " + pager.Per*(pager.CurrentPage-1)  + " id from "+Fetch.TablePrefix+ "group_Name "+orderstring+" order by AppDate desc, AppUserName asc) ";
                }
				sqlstring +=" order by AppDate desc, AppUserName asc";
            }
            else if(3 == orders || 4 == orders)
            {               
                sqlstring="select top 20 id,GroupName,AppUserName,UserNum,PostNum,LimitUser,AppDate,stats,TopicNum from "+Fetch.TablePrefix+"group_Name"+orderstring;
            }            
			list.DataSource = conn.GetDataTable(sqlstring);
			list.DataBind();
		}
		
		/// <summary>
		/// Runs on ItemCreated for both repeaters. Rows without a data row view are skipped, and
		/// HtmlMark picks between the member cells and the circle cells.
		/// </summary>
		private void Roll(object sender, RepeaterItemEventArgs e)
		{
			System.Data.DataRowView drv = GetDataRowViewFromRepeaterItemEventArgs(e);
            if(null == drv) return;
			
			if(HtmlMark=="view")
			{
				Span lid = e.Item.FindControl("lid") as Span;
				Anchor UserName = e.Item.FindControl("UserName") as Galraria.Controls.Anchor;
				Span Intro = e.Item.FindControl("Intro") as Span;
				Span GroupName = e.Item.FindControl("GroupName") as Span;
				Span IsLock = e.Item.FindControl("IsLock") as Span;
				
				// Every checkbox is named lid, so the checked ones post as one comma list, which
				// the "act" and "act1" branches split.
				lid.Text="<input type=\"checkbox\" class=\"checkbox\" name=\"lid\" value=\""+drv["id"].ToString()+"\">";
				UserName.Text=Server.HtmlEncode(drv["UserName"].ToString());
                UserName.Href= "../user_info.aspx?name="+Server.UrlEncode(drv["UserName"].ToString());
                UserName.Attributes.Add("target","_blank");
				Intro.Text=Server.HtmlEncode(drv["Intro"].ToString());
				GroupName.Text=Server.HtmlEncode(drv["GroupName"].ToString());
				// The select is named after the member id for the "act1" loop. The stored IsLock
				// value is passed to the page's ChkSelected script together with the select.
				IsLock.Text="<select name=\"userstats_"+drv["id"].ToString()+"\"><option value=\"0\">审核</option><option value=\"1\">正常</option><option value=\"2\">管理员</option></select><SCRIPT LANGUAGE=\"JavaScript\">ChkSelected(document.theform.userstats_"+drv["id"].ToString()+",'"+drv["IsLock"].ToString()+"');</SCRIPT>";
				return;
			}
			
			Span groupid = e.Item.FindControl("groupid") as Span;
			Span GroupName1 = e.Item.FindControl("GroupName") as Span;
			Anchor AppUserName = e.Item.FindControl("AppUserName") as Galraria.Controls.Anchor;
			Span UserNum = e.Item.FindControl("UserNum") as Span;
			Span PostNum = e.Item.FindControl("PostNum") as Span;
			Span TopicNum = e.Item.FindControl("TopicNum") as Span;
			Span LimitUser = e.Item.FindControl("LimitUser") as Span;
			Span AppDate = e.Item.FindControl("AppDate") as Span;
			Span stats = e.Item.FindControl("stats") as Span;
			Span edit = e.Item.FindControl("edit") as Span;
			
			// All circle checkboxes share the name groupid, so the batch edit receives the checked
			// ids as one comma list.
			groupid.Text="<input type=\"checkbox\" name=\"groupid\" class=\"checkbox\" id=\"groupid\" value=\""+drv["id"].ToString()+"\" />";
			AppUserName.Text=drv["AppUserName"].ToString();
            AppUserName.Href= "../user_info.aspx?name="+Server.UrlEncode(drv["AppUserName"].ToString());
            AppUserName.Attributes.Add("target","_blank");
            PostNum.Text=drv["PostNum"].ToString();
            GroupName1.Text=Server.HtmlEncode(drv["GroupName"].ToString());
			UserNum.Text=drv["UserNum"].ToString();
			PostNum.Text=drv["PostNum"].ToString();
			TopicNum.Text=drv["TopicNum"].ToString();
			// The text box name carries the circle id, matching the limituser_{id} lookup in the
			// batch edit loop.
			LimitUser.Text="<input type=\"text\" name=\"limituser_"+drv["id"].ToString()+"\" value=\""+drv["LimitUser"].ToString()+"\" size=\"8\" onFocus=\"IEvent('focus',this)\" onBlur=\"IEvent('blur',this)\" onMouseOver=\"IEvent('mouseover',this)\" onMouseOut=\"IEvent('mouseout',this)\" />";
			AppDate.Text=drv["AppDate"].ToString();
			// Option values are the Stats numbers that the batch edit writes back. ChkSelected is
			// given the stored stats value for this row.
			stats.Text="<select size=\"1\" name=\"GroupStats_"+drv["id"].ToString()+"\"><option value=\"1\">正常</option><option value=\"2\">锁定</option><option value=\"3\">关闭</option><option value=\"0\">审核</option></select><script language=\"javascript\">"
				+ "ChkSelected(document.batchform.GroupStats_"+drv["id"].ToString()+",'" + drv["stats"].ToString()+"');"
				+ "</script>";
			// The edit, delete and view links all go back to this page, with HtmlMark and groupid
			// in the query string.
			edit.Text= "<a href=\"admin_group.aspx?HtmlMark=edit&groupid="+ drv["id"].ToString()+ "\">修改</a>"
				+ " | <a href=\"javascript:isDelete('admin_group.aspx?HtmlMark=delete&groupid="+ drv["id"].ToString()+ "');\">删除</a>"
				+ " | <a href=\"admin_group.aspx?HtmlMark=view&groupid=" + drv["id"].ToString()+ "\">查看用户</a>";
		}
		                
		/// <summary>
		/// Updates the circle named by the groupid query value from the posted edit form. The owner
		/// must be an existing user, and the numeric fields must pass RegExp.IsNumeric before
		/// int.Parse.
		/// </summary>
		private void save()
		{
			if(Request.QueryString["groupid"]==null)
			{
				Throw("错误的参数．");
			}
			string groupid = Text.SqlEncode(Request.QueryString["groupid"].ToString());
			
			mGroupName=Request.Form["GroupName"];
			mGroupInfo=Request.Form["GroupInfo"];
			mAppUserName=Request.Form["AppUserName"];
			mStat = Request.Form["GroupStats"];
			mLimitUser = Request.Form["LimitUser"];
			mLocked=Request.Form["Locked"];
			mViewFlag = Request.Form["ViewFlag"];

			// 数据验证 and 格式化
			if (string.Empty == mGroupName
				|| string.Empty == mGroupInfo
				|| string.Empty == mAppUserName
				|| string.Empty == mStat 
				|| string.Empty == mLimitUser
				|| string.Empty == mLocked 
				|| string.Empty == mViewFlag) 
			{
				Throw("信息没有填写完整。");
			}
			// Looks up the owner's userid by name. A null result means no such user exists.
			object AppUserID = conn.GetScalar("select top 1 userid from "+Fetch.TablePrefix+"user where userName='"+Text.SqlEncode(mAppUserName)+"'");
			if(AppUserID==null)
			{
				Throw("用户(" + mAppUserName + ")不存在。");
			}
			
			mAppUserID = AppUserID.ToString();
			if (!RegExp.IsNumeric(mStat)) 
			{
				Throw("不正确的参数(" + mStat + ")。");
			}
			if (!RegExp.IsNumeric(mLimitUser)) 
			{
				Throw("不正确的参数(" + mLimitUser + ")。");
			}
			if (!RegExp.IsNumeric(mLocked)) 
			{
				Throw("不正确的参数(" + mLocked + ")。");
			}
			if (!RegExp.IsNumeric(mViewFlag)) 
			{
				Throw("不正确的参数(" + mViewFlag + ")。");
			}
			// 准备参数 and 插入数据
			int intResult = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name where AppUserName='" + Text.SqlEncode(mAppUserName) + "' and id<>" +int.Parse(groupid)+"");
			if (intResult > 0) 
			{
				Throw("一个用户只能添加一个圈子，请选择其它用户。");
			}			
			string sql;
			sql = "update " + Fetch.TablePrefix + "group_Name set [GroupName]='" + Text.SqlEncode(mGroupName) + "'"
						+", GroupInfo='" + Text.SqlEncode(mGroupInfo) + "'"
						+ ", AppUserID=" + int.Parse(mAppUserID) + ""
						+ ", AppUserName= '" + Text.SqlEncode(mAppUserName) + "'"
						+ ", Stats=" + int.Parse(mStat) + ""
						+ ", LimitUser=" + int.Parse(mLimitUser) + ""
						+ ", Locked=" + int.Parse(mLocked) + ""
						+", ViewFlag="+int.Parse(mViewFlag)+""
						+" where id=" + int.Parse(groupid)+"";
            conn.Execute(sql);
            // Success is reported through Throw, with a link back to the circle list.
            Throw("恭喜，圈子修改成功。",null,"返回查看,admin_group.aspx","admin_group.aspx",false);
            
		}

		/// <summary>
		/// Inserts a new circle from the same form fields that save uses, with the same checks.
		/// </summary>
		private void AddNew()
		{
            mGroupName=Request.Form["GroupName"];
            mGroupInfo=Request.Form["GroupInfo"];
            mAppUserName=Request.Form["AppUserName"];
            mStat = Request.Form["GroupStats"];
            mLimitUser = Request.Form["LimitUser"];
            mLocked=Request.Form["Locked"];
            mViewFlag = Request.Form["ViewFlag"];
            
			// 数据验证 and 格式化
			if (string.Empty == mGroupName
				|| string.Empty == mGroupInfo
				|| string.Empty == mAppUserName
				|| string.Empty == mStat 
				|| string.Empty == mLimitUser
				|| string.Empty == mLocked 
				|| string.Empty == mViewFlag) 
			{
				Throw("信息没有填写完整。");
			}
			object AppUserID = conn.GetScalar("select top 1 userid from "+Fetch.TablePrefix+"user where userName='"+Text.SqlEncode(mAppUserName)+"'");
			if(AppUserID==null)
			{
				Throw("用户(" + mAppUserName + ")不存在。");
			}
			
			mAppUserID = AppUserID.ToString();
			if (!RegExp.IsNumeric(mStat)) 
			{
				Throw("不正确的参数(" + mStat + ")。");
			}
			if (!RegExp.IsNumeric(mLimitUser)) 
			{
				Throw("不正确的参数(" + mLimitUser + ")。");
			}
			if (!RegExp.IsNumeric(mLocked)) 
			{
				Throw("不正确的参数(" + mLocked + ")。");
			}
			if (!RegExp.IsNumeric(mViewFlag)) 
			{
				Throw("不正确的参数(" + mViewFlag + ")。");
			}
			// 准备参数 and 插入数据
			int intResult = 0;
			// Any existing circle with this owner name gives a count above zero, which refuses the
			// insert.
			if (intResult < (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name where AppUserName='" + Text.SqlEncode(mAppUserName) + "'")) 
			{
				Throw("一个用户只能添加一个圈子，请选择其它用户。");
			}			
							// UserNum starts at 1. Other columns not listed are left to the
							// table's defaults.
							string theSQL = "insert into " + Fetch.TablePrefix + "group_Name([GroupName], GroupInfo, AppUserID, AppUserName, UserNum, Stats, LimitUser, Locked, ViewFlag)"
							+ "values('" + Text.SqlEncode(mGroupName) + "'"
							+", '" + Text.SqlEncode(mGroupInfo) + "'"
							+ ", " + int.Parse(mAppUserID) + ""
							+ ", '" + Text.SqlEncode(mAppUserName) + "'"
							+ ", 1"
							+ ", " + int.Parse(mStat) + ""
							+ ", " + int.Parse(mLimitUser) + ""
							+ ", " + int.Parse(mLocked) + ""
							+ ", " + int.Parse(mViewFlag) + ""
							+ ")";

			conn.Execute(theSQL);
            Throw("恭喜，圈子添加成功。",null,"返回查看,admin_group.aspx","admin_group.aspx",false);
            
		}
		#endregion
				
		#region Web Form 设计器生成的代码
		/// <summary>
		/// InitializeComponent wires Page_Load and Roll before the base OnInit runs.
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
            this.list.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Roll);
            this.list2.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Roll);
		}
		#endregion
	}
}
