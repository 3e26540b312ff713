/*
 * Shows a circle page in one of two modes chosen by the GBoardId query value. With a board id it
 * lists that board's topics and builds a breadcrumb of group and board names. Without one it lists
 * the boards of the group given by GroupId. Next it loads the group's manager names.
 * ShowGroupStatMsg runs with code 0x0 for non-masters, and with code 0x1 for users who are neither
 * managers nor masters. The circle switch check of my_group_base has already run in PreLoad.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.Data;
using Galraria.Utils;
using Galraria;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using System.Web.Security;
/// <summary>
/// my_group_board 的摘要说明。
/// </summary>
namespace Galraria.bbs.UI.Forum
{
    public class my_group_board : my_group_base
    {
        #region
        protected Galraria.bbs.Kernel.TempPager _TplPager = null;
        protected Galraria.bbs.Entity.group.GroupInfos mGroupInfos;
        protected string[] __mGroupInfos__;
        protected string[] mGroupManagers;
        protected bool IsUseManagerBar;


        public DataTable mBoardList;

        public DataTable mTopicList;

        protected DataTable __ds__;

        private Galraria.bbs.Entity.Online _Online;
        protected Galraria.bbs.Entity.Online Online
        {
            get
            {
                return _Online;
            }
        }

        private IndexModuleHelper _ModuleHelper;
        protected IndexModuleHelper ModuleHelper
        {
            get
            {
                return _ModuleHelper;
            }
        }

        private string mGroupId;
        private string mGBoardId;
        private string mgroupName;
        public string GroupId
        {
            get { return mGroupId; }
            set { mGroupId = value; }
        }

        public string GBoardId
        {
            get { return mGBoardId; }
            set { mGBoardId = value; }
        }

        public string GroupName
        {
            get { return mgroupName; }
            set { mgroupName = value; }
        }

        private UserGroupInfo[] mUserGroupList;
        /// <summary>
        /// Returns an empty array instead of null until Page_Load fills the list.
        /// </summary>
        protected UserGroupInfo[] UserGroupList
        {
            get
            {
                if (mUserGroupList == null)
                {
                    mUserGroupList = new UserGroupInfo[0];
                }
                return mUserGroupList;
            }
        }

        /// <summary>
        /// top 5 applies to the joined rows, so a group with several members takes several of the
        /// five rows.
        /// </summary>
        private void GetGroups()
        {
            __ds__ = conn.GetDataTable("select top 5 a.id,a.AppUserName,a.GroupName,a.LimitUser,a.GroupInfo, b.UserName,b.IsLock from " + Fetch.TablePrefix + "group_Name a left outer join " + Fetch.TablePrefix + "group_user b on a.id=b.groupid order by UserNum desc");
        }
        public my_group_board()
        {
        }


        private void Page_Load(object sender, System.EventArgs e)
        {
            GroupId = Request.QueryString["GroupId"];
            GBoardId = Request.QueryString["GBoardId"];
            mgroupName = Request.QueryString["GroupName"];
            _TplPager = new Galraria.bbs.Kernel.TempPager();
            _TplPager._module = 0;
            _ModuleHelper = IndexModuleHelper.CreateInstance(conn, 0u);
            _Online = new Galraria.bbs.Entity.Online(conn);
            // User groups come back sorted by UserGroupID.
            mUserGroupList = Galraria.bbs.Entity.UserGroupInfo.Sort(Galraria.bbs.Handlers.UserHandler.GetUserGroups(conn), "UserGroupID", false);
            _TplNav_.Add("个性圈子", "my_group_list.aspx");

            mGroupInfos = new Galraria.bbs.Entity.group.GroupInfos();
            // An absent GBoardId parameter is null and an empty one is string.Empty, so both fall
            // through to the group mode.
            if (string.Empty != GBoardId && GBoardId != null)
            {
                mTopicList = new Galraria.bbs.Entity.group.GroupTopic().GetTopicListIndex(conn, _TplPager, GBoardId, GroupId, 0x2u);
                __mGroupInfos__ = mGroupInfos.GetGroupIndexChildInfoFromBoardId(conn, GBoardId);
                // Index 0 labels the group link and index 1 the current board. The link uses
                // mGroupInfos.GroupId, which is filled by the lookup from the board id.
                _TplNav_.Add(__mGroupInfos__[0], "my_group_index.aspx?GroupId=" + mGroupInfos.GroupId);
                _TplNav_.Add(__mGroupInfos__[1], "");
                mGroupManagers = new Galraria.bbs.Entity.group().GetGroupManagers(conn, mGroupInfos.GroupId);
            }
            else
            {
                __mGroupInfos__ = mGroupInfos.GetGroupIndexChildInfoFromGroupId(conn, GroupId);
                mBoardList = new Galraria.bbs.Entity.group.GroupBoard().GetIndexBoardList(conn, GroupId);
                _TplNav_.Add(__mGroupInfos__[0], "");
                mGroupManagers = new Galraria.bbs.Entity.group().GetGroupManagers(conn, GroupId);
            }

            if (!base.user.IsMaster)
            {
                // Code 0x0 is checked for everyone except masters.
                mGroupInfos.ShowGroupStatMsg(mGroupInfos.GroupNameStat, 0x0, null, null, null);
            }
            // Managers are matched by exact name through Array.IndexOf, and masters always get the
            // manager bar.
            IsUseManagerBar = (-1 != System.Array.IndexOf(mGroupManagers, base.user.Name)) || base.user.IsMaster;
            if (!IsUseManagerBar)
            {
                mGroupInfos.ShowGroupStatMsg(mGroupInfos.GroupNameStat, 0x1, null, null, null);
            }
            Finish();
        }

        #endregion

        #region
        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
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
