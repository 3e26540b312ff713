/*
 * Runs the admin screens for one group. Page_Load reads Action and GroupID, loads the group's
 * manager names and sets IsUseManagerBar when the current user is one of them or is a master,
 * calling Prompt otherwise. A posted NewChild form adds a child board whatever the Action is.
 * Action then picks one branch that sets the title and loads or saves group, member, board or
 * recommended-topic data through group, group.DealGroupUser and group.GroupBoard. SetGoodArticle
 * builds a TempPager, lets save apply posted recommendation toggles and then loads one page of the
 * group's topics. The navigation trail is built last and ends with the action title.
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
    using Galraria.Utils;
    using Galraria.Web;
    using Galraria.bbs.Entity;	
    using Galraria.bbs.Kernel;

	/// <summary>
	/// Summary description for my_group_manage.
	/// </summary>
	public class my_group_manage :  my_group_base 
	{
        /// <summary>
        /// Created only in the SetGoodArticle branch and null for every other action; save reads
        /// its Url, so the Url must be set before save runs.
        /// </summary>
        protected global::Galraria.bbs.Kernel.TempPager _TplPager;
        /// <summary>
        /// One page of this group's topics, with their isgoodpost flags, for the recommendation
        /// list; filled only by SetGoodArticle.
        /// </summary>
        protected System.Data.DataTable _goodaticle;
        /// <summary>
        /// Filled only by ManageUser__HAE when the edit form has not been posted yet.
        /// </summary>
        protected string[] mUserInfo;
        protected string[] mGroupInfo;
        /// <summary>
        /// Names matched exactly against user.Name to decide manager rights.
        /// </summary>
        protected string[] mGroupManagers;
        /// <summary>
        /// Raw Action value; null is handled the same as "ManageGroup".
        /// </summary>
        protected string __HTMLAction__;
        protected string GroupId;
        protected System.Data.DataTable mGroupBoardList;
        protected System.Data.DataTable mGetBoardInfo;
        /// <summary>
        /// Becomes true only when the signed-in user's own group id, as text, equals GroupId.
        /// </summary>
        protected bool IsMyGroup = false;
        protected bool IsUseManagerBar;
        /// <summary>
        /// Set by each Action branch; the HAU, HAM and HADM branches leave it null, so the last
        /// navigation entry then gets a null title.
        /// </summary>
        private string mActionTitle;
        private group mGroup;
       

        protected string ActionTitle
        {
            get { return mActionTitle; }
        }
        
        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }

        /// <summary>
        /// Creates the group object on first use and reuses it, so fields copied from the form and
        /// the later save or load call act on the same instance.
        /// </summary>
        protected group Group
        {
            get {
                if (mGroup == null)
                {
                    mGroup = new group();
                }
                return mGroup;
            }
        }

		private void Page_Load(object sender, System.EventArgs e)
		{
            __HTMLAction__ = Get("Action", Galraria.Utils.CheckGetEnum.SuperNumberList);
            GroupId = Get("GroupID", Galraria.Utils.CheckGetEnum.SuperNumberList);
            // A missing GroupID sends the "wrong parameter" prompt.
            if (GroupId == null && GroupId == null)
            {
                Prompt("错误的参数。");
            }
      
            mGroupManagers = new group().GetGroupManagers(conn, GroupId);
            // Array.IndexOf returns -1 when the name is absent, so rights come only from an exact
            // name match or user.IsMaster.
            IsUseManagerBar = -1 != Array.IndexOf(mGroupManagers, user.Name) || user.IsMaster;
            if (!IsUseManagerBar)
            {
                Prompt("非圈子管理员,创建人,论坛管理员没有圈子管理权限。");
            }
            


            // Handled before and apart from the Action switch. RootID comes from
            // Request["GroupID"], which searches the query string, form, cookies and server
            // variables, while the other fields come only from the form.
            if (base.Request.Form["NewChild"] != null)
            {
                this.Group.BoardName = base.Request.Form["BoardName"];
                this.Group.RootID = base.Request["GroupID"];
                this.Group.BoardInfo = base.Request.Form["BoardInfo"];
                this.Group.IndexIMG =  base.Request.Form["IndexIMG"];
                this.Group.BoardStats = base.Request.Form["BoardStats"];
                this.Group.BoardName = base.Request.Form["BoardName"];
                this.Group.AddNewChild(conn);
            }

            if (__HTMLAction__ == null || "ManageGroup" == __HTMLAction__)
            {
                mActionTitle = "圈子管理";
                // Loads the group details shown on the default management screen.
                mGroupInfo = Group.GetGroupInfo(conn, base.Request.QueryString["GroupID"], true);
            }
            else if ("ManageUser" == __HTMLAction__)
            {
                mActionTitle = "成员管理";
            }
            else if ("AddChild" == __HTMLAction__)
            {
                mActionTitle = "添加栏目";
                
            }
            else if ("EditGroup" == __HTMLAction__)
            {
                mActionTitle = "编辑栏目";

                // With SaveGroup posted, form values go into Group and are written; otherwise the
                // stored values are loaded so the edit form can show them.
                if (base.Request.Form["SaveGroup"] != null)
                {
                    Group.GroupName = base.Request.Form["GroupName"];
                    Group.CircleLogo = base.Request.Form["CircleLogo"];
                    Group.GroupInfo = base.Request.Form["GroupInfo"];
                    Group.AppUserName = base.Request.Form["AppUserName"];
                    Group.Stats = base.Request.Form["Stats"];
                    Group.Locked = base.Request.Form["Locked"];
                    Group.viewflag = base.Request.Form["viewflag"];

                    Group.SetInitGroupInfo(conn, base.Request.QueryString["GroupID"]);
                }
                else
                {
                    Group.GetInitGroupInfo(conn, base.Request.QueryString["GroupID"]);
                }
            }
            else if ("ManageUser__HAU" == __HTMLAction__)
            {
                // Applies PasManager to the member in GroupUserId, using the posted IsLock value;
                // no title is set for this action.
                group.DealGroupUser DGU = new group.DealGroupUser();
                DGU.IsLock = base.Request.Form["IsLock"];
                DGU.PasManager(conn, base.Request.QueryString["GroupUserId"]);
            }
            else if ("ManageUser__HAE" == __HTMLAction__)
            {
                mActionTitle = "编辑成员信息";
                // First visit loads the member for the form; once SaveGroupUser is posted, the
                // lock state and intro are saved instead.
                if (base.Request.Form["SaveGroupUser"] == null)
                {
                    mUserInfo = Group.GetGroupUserInfo(conn, base.Request.QueryString["GroupUserId"]);
                }
                else
                {
                    group.DealGroupUser DGU = new group.DealGroupUser();
                    DGU.IsLock = base.Request.Form["IsLock"];
                    DGU.Intro = base.Request.Form["Intro"];
                    DGU.SaveEdit(conn, base.Request.QueryString["GroupUserId"]);
                }
            }
            else if ("ManageUser__HAM" == __HTMLAction__)
            {
                group.DealGroupUser DGU = new group.DealGroupUser();
                DGU.IsLock = base.Request.Form["IsLock"];
                // Makes the member in GroupUserId a manager.
                DGU.SetManager(conn, base.Request.QueryString["GroupUserId"]);
            }
            else if ("ManageUser__HADM" == __HTMLAction__)
            {
                group.DealGroupUser DGU = new group.DealGroupUser();
                DGU.IsLock = base.Request.Form["IsLock"];
                // Removes manager rights from the member in GroupUserId.
                DGU.DelManager(conn, base.Request.QueryString["GroupUserId"]);
            }
            else if ("ManageChild" == __HTMLAction__)
            {
                mActionTitle = "圈子栏目管理";
                mGroupBoardList = new group.GroupBoard().GetBoardList(conn, base.Request.QueryString["GroupID"]);
            }
            else if ("ManageChildACE" == __HTMLAction__)
            {
                mActionTitle = "编辑栏目";
                // Saves first when EditChild is posted, then reloads the board, so the form shows
                // what was just written.
                if (base.Request.Form["EditChild"] != null)
                {
                    new group.GroupBoard().SaveChild(conn, base.Request.QueryString["BoardId"],user);
                }
                mGetBoardInfo = new group.GroupBoard().GetBoardInfo(conn,base.Request.QueryString["BoardId"]);
            }
            else if ("ManageChildACD" == __HTMLAction__)
            {
                mActionTitle = "删除栏目";
                // Deletes the board named by BoardId as soon as this action is requested.
                new group.GroupBoard().DelBoardList(conn, base.Request.QueryString["BoardId"]);
            }
            else if ("SetGoodArticle" == __HTMLAction__)
            {
                mActionTitle = "文章文章推荐";
                _TplPager = new TempPager();
                // save uses this Url for its return links.
                _TplPager.Url = "my_group_manage.aspx?GroupId=" + GroupId + "&Action=SetGoodArticle&page={p}";
                _TplPager._module = 0;
                _TplPager.Per = 25;
                // Runs before the list query so the page shows flags already toggled; it returns
                // without doing anything when no Submit or opgroupid was posted.
                save();
                string where = "";
                where = " and a.id=" + GroupId+"";
                // The total is counted only when GetTotal returns false; Calculate then derives
                // CurrentPage and the paging values from Total and Per.
                if (!_TplPager.GetTotal())
                {
                    _TplPager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name  as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + where + "");
                }
                _TplPager.Calculate();
                string sql = "select top " + _TplPager.Per + " b.isgoodpost, b.Title,b.topicid, a.id,a.GroupName,a.AppUserName,AppDate,stats,TopicNum from " + Fetch.TablePrefix + "group_Name  as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + where + "";
                // Paging by exclusion: on page 3 with Per 25 the subquery takes the first 50 topic
                // ids in ascending order, and the outer top 25 returns the next 25.
                if (_TplPager.CurrentPage > 1)
                {
                    sql += " and b.topicid not in (select top " + _TplPager.Per * (_TplPager.CurrentPage - 1) + " b.topicid from " + Fetch.TablePrefix + "group_Name as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + where + " order by b.topicid asc) ";
                }
                // This order must match the subquery's ascending topicid order, or pages would
                // overlap or skip rows.
                sql += " order by b.topicid";
                _goodaticle = conn.GetDataTable(sql);

            }
            else
            {
                // Any other Action value gets the "wrong parameter" prompt.
                Prompt("错误的参数。");
            }
            
            _TplNav_.Visible = true;
            _TplNav_.Add("个性圈子", "quan.aspx");
            // Signed-in users with a group get a link to it and everyone else gets the apply link.
            // The comparison is plain text, so "5" and "05" do not match.
            if (!user.IsGuest)
            {
                Object userGroup = Galraria.bbs.Entity.group.GroupInfos.GetUserGroupGroup(conn,
                    (uint)user.UserID);
                if (userGroup != null)
                {
                    if (userGroup.ToString() == this.GroupId)
                    {
                        IsMyGroup = true;
                    }
                    userGroup = "my_group_list.aspx?GroupId=" + userGroup.ToString();
                    _TplNav_.Add("我的圈子", userGroup.ToString());
                }
                else
                {
                    _TplNav_.Add("申请圈子", "ad2group.aspx");
                }
            }
            else
            {
                _TplNav_.Add("申请圈子", "ad2group.aspx");
            }
            // Last crumb is the current action title, with no link.
            _TplNav_.Add(ActionTitle, "");
        }

        /// <summary>
        /// The posted Submit caption chooses the toggle and opgroupid lists the topic ids.
        /// isgoodpost works as two flags: 1 is the group home page, 2 the aggregate home page and 3
        /// both. The first caption swaps 0↔1 and 2↔3, and the second swaps 0↔2 and 1↔3. For
        /// example, 1 becomes 3 under the second caption, so the topic then shows on both pages.
        /// </summary>
        private void save()
        {
            string subvalue = Fetch.Post("Submit");
            string opgroupid = Fetch.Post("opgroupid");
            if (subvalue.Length <= 0)
            { return; }
            if (Text.Len(opgroupid) <= 0)
            { return; }
            // A value that is not a number list is rejected through Throw, with a link back to the
            // list.
            if (!Text.IsNumberList(opgroupid))
            {
                Throw("推荐有误，推荐主题id正确是整数：" + opgroupid + "。", null, "返回列表," + _TplPager.Url, "admin_group_post.aspx", false);
            }
            if ("推荐/取消推荐 => 圈子主页" == subvalue)
            {
                // Access gets nested IIF with a final 0 for values outside 0..3. The CASE form has
                // no ELSE, so there such values become NULL.
                if (conn.Provider == DbProviderEnum.Access)
                {
                    string sql = "update " + Fetch.TablePrefix + "group_topic set isgoodpost=IIF(isgoodpost = 1, 0, IIF(isgoodpost = 0, 1, IIF(isgoodpost = 2, 3, IIF(isgoodpost = 3, 2, 0)))) where topicid in(" + opgroupid + ")";
                    conn.Execute(sql);
                }
                else
                {
                    string sql = "update " + Fetch.TablePrefix + "group_topic set isgoodpost=(CASE WHEN isgoodpost = 0 THEN 1 WHEN isgoodpost = 1 THEN 0 WHEN isgoodpost = 2 THEN 3 WHEN isgoodpost = 3 THEN 2 END) where topicid in(" + opgroupid + ")";
                    conn.Execute(sql);
                }
            }
            else if ("推荐/取消推荐 => 圈子聚合主页" == subvalue)
            {
                if (conn.Provider == DbProviderEnum.Access)
                {
                    string sql = "update " + Fetch.TablePrefix + "group_topic set isgoodpost=IIF(isgoodpost = 0, 2, IIF(isgoodpost = 2, 0, IIF(isgoodpost = 3, 1, IIF(isgoodpost = 1, 3, 0)))) where topicid in(" + opgroupid + ")";
                    conn.Execute(sql);
                }
                else
                {
                    string sql = "update " + Fetch.TablePrefix + "group_topic set isgoodpost=(CASE WHEN isgoodpost = 0 THEN 2 WHEN isgoodpost = 2 THEN 0 WHEN isgoodpost = 3 THEN 1 WHEN isgoodpost = 1 THEN 3 END) where topicid in(" + opgroupid + ")";
                    conn.Execute(sql);
                }
            }
            // Reached after either toggle and also when Submit matches neither caption.
            Throw("恭喜，推荐设置成功。", null, "返回列表," + _TplPager.Url, _TplPager.Url, false);
        }

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			// InitializeComponent comes first so Page_Load is attached before the base class
			// raises Load.
			base.OnInit(e);
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
