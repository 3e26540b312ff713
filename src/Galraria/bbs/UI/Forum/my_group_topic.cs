/*
 * Shows one group topic with its replies. Page_Load finds the group and board from TopicID, builds
 * the navigation trail and loads a page of three posts through GroupTopic.GetTopicList.
 * RepeatReplies then rewrites each row of that table in place with display values: avatar and
 * size, online state, rendered body and signature, role, level, medals, star, lock flag and an
 * optional ad. The visit count is then updated and Finish is called.
 */
namespace Galraria.bbs.UI.Forum
{
	using System;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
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
	/// Summary description for my_group_topic.
	/// </summary>
	public class my_group_topic :  my_group_base
	{
        //用于页面输出数据
        public DataTable mBoardList;
        public DataTable mTopicList;
        protected group.GroupTopic mGroupTopic;
        protected TempPager _TplPager;
        /// <summary>
        /// Filled from TopicID at the start of Page_Load; supplies the group, board and title used
        /// by the navigation and the topic query.
        /// </summary>
        protected group.GroupInfos mGroupInfos;
        private string mGroupId;
        private string mGBoardId;
        private string mTopicID;

        protected string[] __mGroupInfos__;
        protected string[] addtopic;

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

        public string TopicID
        {
            get { return mTopicID; }
            set { mTopicID = value; }
        }
        /// <summary>
        /// Set inside RepeatReplies; stays false when the topic has no rows, because the method
        /// returns before setting it.
        /// </summary>
        private bool _isAdmin;
        protected bool IsAdmin
        {
            get { return _isAdmin; }
        }

        protected string star;
        /// <summary>
        /// Created on each RepeatReplies call and used only to pick a random ad code.
        /// </summary>
        private Random _rand;
        private string _currentposttable;
        private string _posttable;


		private void Page_Load(object sender, System.EventArgs e)
        {
            _currentposttable = Fetch.TablePrefix + "group_bbs";
            _posttable = Fetch.TablePrefix + "group_topic";
            mGroupInfos = new group.GroupInfos();
            TopicID = Get("TopicID");
            // The group and board ids are taken from the topic, not from the query string.
            mGroupInfos.InitGroupIdGBouardIdFromTopicId(conn, TopicID);
            mGBoardId = mGroupInfos.GBoardId;
            mGroupId = mGroupInfos.GroupId;
            _TplNav_.Visible = true;
            _TplNav_.Add("个性圈子", "quan.aspx");
            if (!user.IsGuest)
            {
                Object userGroup = Galraria.bbs.Entity.group.GroupInfos.GetUserGroupGroup(conn,
                    (uint)user.UserID);
                if (userGroup != null)
                {
                    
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
            _TplNav_.Add(mGroupInfos.GroupName, "my_group_index.aspx?GroupId=" + mGroupInfos.GroupId);
            // Board crumb carries both the board and group id; the topic title is the last crumb,
            // with no link.
            _TplNav_.Add(mGroupInfos.BoardName, "my_group_index.aspx?GBoardId=" + mGroupInfos.GBoardId + "&GroupId=" + GroupId);
            _TplNav_.Add(mGroupInfos.Title, "");

            mGroupTopic = new group.GroupTopic();
            //输出主贴 回复
            _TplPager = new TempPager();
            _TplPager._module = 0;
            // Three posts per page.
            _TplPager.Per = 3;
            mTopicList = mGroupTopic.GetTopicList(conn, _TplPager, TopicID, mGroupInfos.GBoardId, this.GroupId);
            // Must run after mTopicList is loaded; it overwrites columns such as body and
            // UserSign, so the raw values are gone afterwards.
            this.RepeatReplies();
            mGroupTopic.SetVisitCount(conn, mGroupInfos.TopicID);
            Finish();


		}
        /// <summary>
        /// Rewrites every row of mTopicList into what the template shows.
        /// </summary>
        private void RepeatReplies()
        {
            _rand = new Random();
            // Ad codes to pick from, or an empty array when no ad settings exist.
            string[] array = (AdsSetting == null) ? new string[0] : AdsSetting.GetCodeRandArray();
            DataTable mTopic = this.mTopicList;
            if (mTopic.Rows.Count == 0)
            {
                return;
            }
            this._isAdmin = (user.IsMaster || user.IsBoardMaster || user.IsSuperMaster) ? true : false;
            UbbCode ubbCode = (mTopic.Rows.Count > 0) ? new UbbCode() : null;
            for (int num = 0; num < mTopic.Rows.Count; num++)
            {
                // isalter alternates 0,1,0… for row styling, and depth numbers posts from 1 on
                // this page.
                mTopic.Rows[num]["isalter"] = num % 2;
                mTopic.Rows[num]["depth"] = num + 1;
                #region 用户信息
                string[] value;
                mTopic.Rows[num]["facepath"] = mTopic.Rows[num]["UserFace"].ToString().Replace("0|", "");
                if (mTopic.Rows[num]["facepath"].ToString().IndexOf("http://") != -1)
                {
                    mTopic.Rows[num]["facepath"] = mTopic.Rows[num]["facepath"];
                }
                else if (mTopic.Rows[num]["facepath"].ToString().Trim() == "" || mTopic.Rows[num]["facepath"] == null)
                {
                    mTopic.Rows[num]["facepath"] = Config.uploadfaces + "userface/noface.gif";
                }
                else
                {
                    mTopic.Rows[num]["facepath"] = Config.uploadfaces + mTopic.Rows[num]["facepath"];
                }
                string faceConfig = mTopic.Rows[num]["facepath"].ToString();
                // The avatar value may carry width and height after tabs. For example,
                // "a.gif\t100\t80" gives path a.gif, width 100 and height 80.
                value = faceConfig.Split('\t');
                try
                {
                    mTopic.Rows[num]["facepath"] = value[0].ToString();
                    mTopic.Rows[num]["userwidth"] = value[1].ToString();
                    mTopic.Rows[num]["userheight"] = value[2].ToString();
                }
                catch
                {
                    mTopic.Rows[num]["facepath"] = value[0].ToString();
                    mTopic.Rows[num]["userwidth"] = mTopic.Rows[num]["userwidth"];
                    mTopic.Rows[num]["userheight"] = mTopic.Rows[num]["userheight"];
                }
                finally
                {
                    // Normalises after either case. An empty path or the bare upload folder
                    // becomes noface.gif. Width and height that are empty or 0 become "120" and
                    // values over 120 are capped, so "200" gives "120" and "90" stays "90". A
                    // non-numeric size throws from here.
                    mTopic.Rows[num]["facepath"] = ((mTopic.Rows[num]["facepath"].ToString().Trim().Length == 0 || mTopic.Rows[num]["facepath"].ToString() == Config.uploadfaces) ? (Config.uploadfaces + "userface/noface.gif") : mTopic.Rows[num]["facepath"].ToString().Trim());
                    mTopic.Rows[num]["userwidth"] = ((mTopic.Rows[num]["userwidth"] == null || string.Empty == mTopic.Rows[num]["userwidth"].ToString() || int.Parse(mTopic.Rows[num]["userwidth"].ToString()) == 0) ? "120" : ((int.Parse(mTopic.Rows[num]["userwidth"].ToString()) <= 120) ? mTopic.Rows[num]["userwidth"].ToString() : "120"));
                    mTopic.Rows[num]["userheight"] = ((mTopic.Rows[num]["userheight"] == null || string.Empty == mTopic.Rows[num]["userheight"].ToString() || int.Parse(mTopic.Rows[num]["userheight"].ToString()) == 0) ? "120" : ((int.Parse(mTopic.Rows[num]["userheight"].ToString()) <= 120) ? mTopic.Rows[num]["userheight"].ToString() : "120"));
                }
                mTopic.Rows[num]["onlinepath"] = (bool)mTopic.Rows[num]["isonline"] ? "online.gif" : "offline.gif";
                mTopic.Rows[num]["onlinestr"] = ((bool)mTopic.Rows[num]["isonline"]) ? "在线" : "离线";
                #endregion
                string strBody;
                // Hidden posts show a fixed notice to anyone who is not an admin.
                if ((bool)mTopic.Rows[num]["ishide"] && !_isAdmin)
                {
                    strBody = "[quote]-------  内容已被屏蔽  -------[/quote]";
                }
                else
                {
                    strBody = mTopic.Rows[num]["body"].ToString();
                }
                string strUserSign = Handlers.UserHandler.ReplaceSignature(mTopic.Rows[num]["UserSign"].ToString());
                // Robots get simple server-side UBB rendering and browsers get client-side
                // content. A non-empty signature gets a dotted separator line in front.
                if (this.IsRobots)
                {
                    mTopic.Rows[num]["body"] = ubbCode.GetServerSideSimpleUbbContent(strBody);
                    if (mTopic.Rows[num]["UserSign"].ToString() == "")
                    {
                        mTopic.Rows[num]["UserSign"] = "";
                    }
                    else
                    {
                        mTopic.Rows[num]["UserSign"] = "…………………<br />" + ubbCode.GetServerSideSimpleUbbContent(strUserSign);
                    }
                }
                else
                {
                    string strClientBody = strBody;
                    mTopic.Rows[num]["body"] = ubbCode.GetClientSideContent(strClientBody, -1, false);
                    if (mTopic.Rows[num]["UserSign"].ToString() == "")
                    {
                        mTopic.Rows[num]["UserSign"] = "";
                    }
                    else
                    {
                        mTopic.Rows[num]["UserSign"] = "…………………<br />" + ubbCode.GetClientSideContent(strUserSign, 1, false);
                    }
                }
                // Role comes from the user group and UserEP and is wrapped in a font tag using the
                // role's colour.
                Galraria.bbs.Entity.Role role = Handlers.UserHandler.GetRole((int)mTopic.Rows[num]["UserGroupID"], (int)mTopic.Rows[num]["UserEP"], conn);
                mTopic.Rows[num]["rolename"] = "<font color='" + role.Color + "'>" + role.Name + "</font> ";
                mTopic.Rows[num]["level"] = Handlers.UserHandler.GroupName((int)mTopic.Rows[num]["UserPower"], conn);

                mTopic.Rows[num]["medal"] = string.Empty;

                // Medals are stored as "|"-separated "file,alt" pairs; each pair becomes an img
                // under the current template and skin medal folder, and entries without exactly
                // two parts are skipped.
                string[] array3 = Handlers.UserHandler.GetMedals(mTopic.Rows[num]["UserName"].ToString(), conn).ToString().Split('|');
                if (array3 != null && array3.Length > 0)
                {
                    System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
                    for (int k = 0; k < array3.Length; k++)
                    {
                        string[] array4 = array3[k].Split(',');
                        if (array4 != null && 2 == array4.Length)
                        {
                            stringBuilder.Append(Text.JoinString("<img border=\"0\" alt=\"", array4[1], "\" src=\"templates/", this.CurrentTemplateName, "/skins/", this.CurrentSkinName, "/medal/", array4[0], "\">"));
                        }
                    }
                    mTopic.Rows[num]["medal"] = stringBuilder.ToString();
                }
                mTopic.Rows[num]["star"] = Handlers.UserHandler.GroupPic((int)mTopic.Rows[num]["UserGroupID"], conn);

                if (mTopic.Rows[num]["IsLock"] == null)
                {
                    mTopic.Rows[num]["IsLock"] = "0";
                }
                // "2" marks posts the viewer can manage: every post for admins, and their own
                // posts for everyone else.
                if (_isAdmin || mTopic.Rows[num]["UserName"].ToString() == user.Name)
                {
                    mTopic.Rows[num]["IsLock"] = "2";
                }
                // With random ads enabled, each post gets a random code from the list; otherwise
                // the ad is empty.
                if (AdsSetting != null)
                {
                    mTopic.Rows[num]["ads"] = AdsSetting.IsEnableRand ? array[this._rand.Next(array.Length)] : "";
                }
            }
        }


		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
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
