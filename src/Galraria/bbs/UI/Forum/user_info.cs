/*
 * Renders a member's profile page and also accepts guestbook messages posted to it. Page_Load
 * turns the requested user into a WHERE fragment (SearchStr) via GetNameOrId. GetDetail then loads
 * and formats that user's row into the protected string fields the template reads. After that, the
 * page either saves a posted message when option is "Add" or loads albums, groups and six
 * guestbook messages. GetDetail must run first, because it sets userid, which the album, group and
 * message queries use, and it replaces _name with the stored spelling.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.bbs;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// User_Info 的摘要说明。
	/// </summary>
	public class user_info : Main
	{
        /// <summary>
        /// These protected strings are filled by GetDetail and read by the page template; several
        /// hold ready-made HTML fragments rather than plain values.
        /// </summary>
        protected string _name;
        protected string start;
        protected string stars;
        protected string extentstr;
        protected string addfriendurl;
        protected string sendurl;
        protected string search;
        protected string message;
        protected string homepage;
        protected string _header;

        protected string face;
        protected string _page;
        protected string logins;
        protected string jointime;
        protected string lasttime;
        protected string firstip;
        protected string lastip;
        protected string status;
        protected string experience;
        protected string money;
        protected string level;
        protected string rank;
        protected string topics;
        protected string replies;
        protected string deletes;
        protected string role;
        protected string badge;
        protected string star;
        protected string medal;
        protected string userSign;
        protected string groupId;
        protected string UserLastIP;

        protected string articles;

        protected string power;

        protected string truename;
        protected string sex;

        protected string address;

        protected string email;

        protected string msn;
        protected string qq;
        protected string telephone;
        protected string mobile;
        protected string SearchStr;
        protected DataTable dt;
        protected Friend[] friend;
        protected userGroup[] groups;
        protected ALBUM[] arr;
        protected Int32 userid;
        protected Int32 usergroupid;
        /// <summary>
        /// Pager settings passed to UserMsg.GetMsgs; Page_Load sets six messages per page.
        /// </summary>
        protected TempPager _TplPager;

        /// <summary>
        /// 存放留言本信息
        /// </summary>
        private Galraria.bbs.Kernel.UserMsg[] _msgs;

        /// <summary>
        /// 用于保存post表
        /// </summary>
        private DataTable mGetPostTables = null;
        /// <summary>
        /// Created only when at least one guestbook message was loaded, so it stays null otherwise.
        /// </summary>
        protected Galraria.Utils.UbbCode ubb = null;

        /// <summary>
        ///得到用户NAME or Id
        /// </summary>
        public void GetNameOrId()
        {
            // The userid parameter takes precedence over name. With no userid parameter, or with
            // an empty one and no name, the current user's own id is used. For example,
            // userid=abc&name=Tom selects UserName = 'Tom', because the id is not numeric and the
            // name is HtmlDecoded and then SqlEncoded.
            _name = Get("name",  Galraria.Utils.CheckGetEnum.decode);
            string _id = Get("userid");
            if (_id == null || (_id == "" && _name == string.Empty))
            {
                SearchStr = " userid = " + user.UserID;
                return;
            }
            if (IsNumeric(_id))
            {
                SearchStr = " userid = " + Int32.Parse(_id);
            }
            else
            {
                if (_name != string.Empty)
                {
                    SearchStr = " UserName = '" + SqlEncode(Server.HtmlDecode(_name)) + "'";
                }
            }
        }

        /// <summary>
        /// Exposes the loaded guestbook messages to the template.
        /// </summary>
        protected Galraria.bbs.Kernel.UserMsg[] Msgs
        {
            get { return _msgs; }
            set { _msgs = value; }
        }

        /// <summary>
        /// 取得用户信息
        /// </summary>
        private void GetDetail()
        {
            // This local table shadows the dt field; only the local copy is filled and cleared
            // here.
            DataTable dt = null;
            try
            {
                // The articles column is computed as topics plus posts minus deletions; for
                // example, 10 + 25 - 3 gives 32.
                dt = conn.GetDataTable("select usergroupid,UserLastIP, userid,UserName,UserLogins as logins,UserDel as deletes, JoinDate as jointime, LastLogin as lasttime, UserEP as experience, UserPower as power, (UserTopic+UserPost-UserDel) as articles,UserTopic as topics, UserPost as replies, UserDel as UserDel, UserSex as sex, UserSign as signature, UserEmail as email, UserFace as face,UserWidth,UserHeight, UserInfo as info, LockUser as islock, isonline, firstip, UserLastIP as lastip, rank, truename, isdelete, UserMoney as [money], UserGroupID as roleid from " + Fetch.TablePrefix + "user where " + SearchStr);
                DataRow dr = null;
                // When no row matches, the page prompts using the name as requested, since no
                // stored name is available yet.
                if (dt.Rows.Count < 1)
                {
                    Prompt("还没有人注册“" + _name + "”这个名字。");
                    return;
                }
                dr = dt.Rows[0];
                if (dr == null)
                {
                    return;
                }
                // Soft-deleted members are reported as deleted instead of being shown.
                if ((bool)dr["isdelete"] == true)
                {
                    Prompt("“" + _name + "”这个会员已被删除。");
                    return;
                }
                userid = Int32.Parse(dr["userid"].ToString());
                // From here on _name holds the stored spelling, which the links below, AllowViewIp
                // and GetGroups use.
                _name = dr["UserName"].ToString();
                this.addfriendurl = "additem.aspx?item=friend&style=new_style&uid=" + userid + "&name=" + Server.UrlEncode(_name);
                this.search = "search.aspx?isPostBack=1&keyword=" + Server.UrlEncode(_name) + "&keywordin=author";
                this.message = "message_send.aspx?recipient=" + Server.UrlEncode(_name);
                // "F" formats the date with the current culture's full date and long time pattern.
                this.jointime = ((DateTime)dr["jointime"]).ToString("F");
                this.lasttime = ((DateTime)dr["lasttime"]).ToString("F");
                this.experience = dr["experience"].ToString();
                level = Galraria.bbs.Handlers.UserHandler.GroupName((int)dr["usergroupid"], conn);
                articles = dr["articles"].ToString();
                topics = dr["topics"].ToString();
                email = EmailEncode(dr["email"].ToString());
                replies = dr["replies"].ToString();
                deletes = dr["deletes"].ToString();
                money = dr["money"].ToString();
                power = dr["power"].ToString();
                logins = dr["logins"].ToString();
                UserLastIP = dr["UserLastIP"].ToString();
                groupId = dr["roleid"].ToString();
                Utils.UbbCode ubb = new Galraria.Utils.UbbCode();
                userSign = Handlers.UserHandler.ReplaceSignature(dr["signature"].ToString());
                // Robot clients get GetSignatureContent and other clients get client-side UBB
                // content; both results then go through FilterXSS.
                if (IsRobots == true)
                {
                    userSign = ubb.GetSignatureContent(userSign);
                }
                else
                {
                    userSign = ubb.GetClientSideContent(userSign, 1, false);
                }
                userSign = ubb.FilterXSS(userSign);
                // The sex flag chooses the displayed label and the wording of the search link; the
                // short-message link is built the same way in both branches.
                if ((bool)dr["sex"] == false)
                {
                    sex = "男";
                    this.search = "<a href=\"" + this.search + "\">搜索她最近参与的话题</a>";
                    this.message = "<a id=\"msgsend1\" class=\"thickbox\" title=\"发送短消息\" href=\"" + this.message + "&TB_iframe=true&height=335&width=530\">发短消息</a>";
                }
                else
                {
                    sex = "女";
                    this.search = "<a href=\"" + this.search + "\">搜索他最近参与的话题</a>";
                    this.message = "<a id=\"msgsend1\" class=\"thickbox\" title=\"发送短消息\" href=\"" + this.message + "&TB_iframe=true&height=335&width=530\">发短消息</a>";
                }
                face = dr["face"].ToString();
                if (face.ToString().IndexOf("http://") == -1) face = Galraria.Utils.Config.uploadfaces + face;
                // Width and height fall back to 32 when they are null, DBNull, blank or zero.
                if (dr["userwidth"] == null || dr["userwidth"] == DBNull.Value || dr["userwidth"].ToString().Trim() == "" || Int32.Parse(dr["userwidth"].ToString()) == 0) { dr["userwidth"] = "32"; }
                if (dr["userheight"] == null || dr["userheight"] == DBNull.Value || dr["userheight"].ToString().Trim() == "" || Int32.Parse(dr["userheight"].ToString()) == 0) { dr["userheight"] = "32"; }
                // The result is the encoded URL followed by width and height attributes, with an
                // open quote at each end, so it only forms valid markup when inserted inside a
                // quoted src attribute.
                this.face = TextEncode(face) + "\" width=\"" + dr["userwidth"] + "\" height=\"" + dr["userheight"];
                // The info column is tab-separated and holds, in order, homepage, QQ, MSN,
                // telephone, mobile and address; rows with fewer than six parts leave all of these
                // fields unset.
                string[] strInfo = TextEncode(dr["info"]).ToString().Split(new char[] { '\t' });
                if (strInfo != null && strInfo.Length >= 6)
                {
                    string homepageUrl = strInfo[0].Trim();
                    if (homepageUrl != "" && !homepageUrl.StartsWith("http://", StringComparison.OrdinalIgnoreCase) && !homepageUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) { homepageUrl = "http://" + homepageUrl; }
                    this.homepage = this.homepage = "<a href=\"" + HtmlEncode(homepageUrl) + "\" target=\"_blank\">" + HtmlEncode(strInfo[0]) + "</a>";
                    qq = strInfo[1];
                    this.msn = EmailEncode(strInfo[2]);
                    telephone = strInfo[3];
                    mobile = strInfo[4];
                    address = HtmlEncode(strInfo[5]);
                }
                // A lock value of "1" or "2" shows a locked or blocked status and clears the
                // message link; any other value shows online or offline from the isonline flag.
                if (dr["islock"].ToString() == "1")
                {
                    status = "锁定";
                    message = "";
                }
                else if (dr["islock"].ToString() == "2")
                {
                    status = "屏蔽";
                    message = "";
                }
                else
                {
                    if (bool.Parse(dr["isonline"].ToString()))
                    {
                        status = "在线";
                    }
                    else
                    {
                        status = "离线";
                    }

                }
                // Viewers with Power 1 or 2 always see full IP addresses; everyone else depends on
                // AllowViewIp.
                int isadmin = 0;
                if (user.Power == 1 || user.Power == 2)
                {
                    isadmin = 1;
                }
                bool isadmin1 = (isadmin == 1);
                bool isallowviewip = this.AllowViewIp(isadmin1);
                firstip = UtilityHandler.HiddenIp(dr["firstip"].ToString(), isadmin1 ? true : isallowviewip);
                lastip = UtilityHandler.HiddenIp(dr["lastip"].ToString(), isadmin1 ? true : isallowviewip);
                rank = TextEncode(dr["rank"]);
                truename = TextEncode(dr["truename"]);
                _header = "查看" + _name + "的个人信息";
                star = UserHandler.GroupPic(int.Parse(dr["usergroupid"].ToString()), conn);
                // The role is resolved from the group id and experience; when none is found, the
                // role text becomes "未指定" and badge is not set.
                Role role = UserHandler.GetRole((int)dr["roleid"], (int)dr["experience"], conn);
                if (role != null)
                {
                    this.role = "<font color='" + role.Color + "'>" + role.Name + "</font> ";
                    badge = role.Badge != "" ? "<img src='" + role.Badge + "'></img>" : "";
                }
                else
                {
                    this.role = "未指定";
                }
                // The "$skin" placeholder in the medal HTML is replaced with the current skin, and
                // an empty result becomes &nbsp;.
                this.medal = UserHandler.GetMedals(_name, conn).Replace("$skin", skin);
                this.medal = (this.medal == "" ? "&nbsp;" : this.medal);
            }
            finally
            {
                // Only the local table is cleared; the formatted strings already copied out
                // remain.
                if (dt != null)
                {
                    dt.Clear();
                    dt = null;
                }
            }
        }

        private void GetGroups()
        {
            groups = Galraria.bbs.Kernel.userGroup.GetGroups(conn, Text.SqlEncode(_name), userid);

        }

        /// <summary>
        /// Starts with an empty array so arr is never null; masters pass the filter "0,1,2", while
        /// other viewers pass only "1".
        /// </summary>
        private void GetAlbum()
        {
            arr = new ALBUM[0];
            if (user.IsMaster)
            {
                ALBUM.QueryAlbumListByUserId(this.conn, ref arr, userid, 1, 10, "0,1,2");
            }
            else
            {
                ALBUM.QueryAlbumListByUserId(this.conn, ref arr, userid, 1, 10, "1");
            }
        }

        /// <summary>
        /// 某些权限的人才能查看某些用户所在的真实IP
        /// </summary>
        /// <param name="isAdmin"></param>
        /// <returns></returns>
        private bool AllowViewIp(bool isAdmin)
        {
            // Viewing your own profile always allows seeing the IPs.
            if (_name == user.Name)
                return true;

            // A strategy with fewer than eight entries denies access. If entry 7 is numeric and
            // not 1, only admins pass; for example, "0" with a non-admin returns false. A
            // non-numeric entry 7 allows access.
            string[] strategy = user.GetStrategy((Galraria.bbs.Kernel.StrategyEnum.pop_strategy), conn);
            if (strategy == null || 8 > strategy.Length)
                return false;

            if (IsNumeric(strategy[7]))
            {
                int viewIpFlag = Int32.Parse(strategy[7]);
                if (viewIpFlag != 1 && !isAdmin)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Ends the response with an error when content is missing or only whitespace, or when its
        /// Len exceeds the viewer's MessageSize strategy.
        /// </summary>
        private void CheckContent()
        {
            if (Request["content"] == null || Request["content"].Trim() == "")
            {
                Response.Write("没有填写留言内容");
                Response.End();
            }
            int userMessageSize = UserHandler.GetPopStrategyInt(user, PopStrategyEnum.MessageSize, conn);
            // The value -10000 returns before the length comparison is made.
            if (userMessageSize == -10000)
            {
                return;
            }
            if (Len(Request["Content"]) > userMessageSize)
            {
                Response.Write("留言内容长度限制" + userMessageSize + "个字节以内，请去掉一部分再试");
                Response.End();
            }
        }
        /// <summary>
        /// 检查发表的贴子输入错误
        /// </summary>
        private void CheckPost()
        {
            if (isCheckVerifyCode)
            {
                // The code is read from POST first and from the query string when the POST value
                // is empty.
                string verification = Post("verification") == string.Empty ? Get("verification") : Post("verification");
                if (SessionState.Get("verification") == null)
                {
                    Response.Write("附加码不正确，请返回重试。");
                    Response.End();
                }
                // The comparison ignores case and surrounding spaces, and a match removes the
                // session code so it works only once.
                if (SessionState.Get("verification").ToString().Trim().ToLower() == verification.Trim().ToLower())
                {
                    SessionState.Remove("verification");
                }
                else
                {
                    Response.Write("附加码不正确，请返回重试。");
                    Response.End();
                }
            }
            // The oweruserid parameter must be present and numeric for Int32.Parse; messages to
            // yourself are refused.
            if (user.UserID == Int32.Parse(Get("oweruserid")))
            {
                Response.Write("不能给自己留言,不能自言自语");
                Response.End();
            }
            CheckContent();
        }
        /// <summary>
        /// The response body "0" signals a successful save; the content goes through ShitEncode and
        /// then HtmlEncode before it is stored.
        /// </summary>
        private void SaveData()
        {
            Galraria.bbs.Kernel.UserMsg userMsg = null;
            try
            {
                this.CheckPost();
                userMsg = new Galraria.bbs.Kernel.UserMsg();
                userMsg.UserId = user.UserID;
                userMsg.UserName = user.Name;
                userMsg.OwerUserId = Int32.Parse(Get("oweruserid"));
                userMsg.Content = HtmlEncode(ShitEncode(Request["Content"]));
                userMsg.Save(conn);
                Response.Write("0");
                Response.End();
            }
            finally
            {
                if (userMsg != null)
                {
                    userMsg = null;
                }
            }
        }

        /// <summary>
        /// Queries the table list on the first call and then returns the same cached table for the
        /// rest of the page's life.
        /// </summary>
        protected DataTable GetPostTables()
        {
            if (mGetPostTables == null)
            {
                {
                    string sql = "select TableName, TableType from " + Fetch.TablePrefix + "tablelist";
                    mGetPostTables = this.conn.GetDataTable(sql);
                }
            }

            return mGetPostTables;
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // 在此处放置用户代码以初始化页面
            _TplHeader_.HtmlTitle = "个人展示";
            user.GetUserLimit(0, new int[] { 0, 1 });
            // Records the viewer's activity using the raw name parameter, before GetNameOrId has
            // resolved it.
            OnlineHandler.TraceUserStatus(this.user, "查看" + Get("name") + "的个人主页", -1, this.conn);
            GetNameOrId();
            GetDetail();
            // SaveData ends the response itself, so the album, group and message loading below
            // runs only for a normal view.
            if (Get("option") == "Add")
            {
                SaveData();
            }
            else
            {
                GetAlbum();
                GetGroups();
                _TplPager = new Galraria.bbs.Kernel.TempPager();

                _TplPager._module = 0;
                // Loads six guestbook messages for the viewed user through the pager.
                _TplPager.Per = 6;
                _msgs = Galraria.bbs.Kernel.UserMsg.GetMsgs(this.conn, _TplPager, userid);
                if (_msgs.Length > 0)
                {
                    ubb = new Galraria.Utils.UbbCode();
                }
            }
            // The breadcrumb uses the header set by GetDetail, which stays null when the user was
            // not found or was deleted.
            _TplNav_.Add(_header, "");
            Finish();
        }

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
	}
}
