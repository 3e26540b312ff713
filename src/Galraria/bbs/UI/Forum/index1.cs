/*
 * Builds the forum front page. On a normal request Page_Load gathers site statistics, friend
 * links, user groups, online users and the board list into fields, and the page template reads
 * them through the protected read-only properties. A posted login form is handled instead by
 * SavePostBack, which signs the user in and shows a prompt rather than the page data.
 * GetCustomStatus runs first on every request because it sets the board mode and the
 * closed-category string that RepeatBoards and the template rely on. BindLabelControls also rolls
 * the daily topic counters over when the stored statistics date is not today, and Finish runs even
 * when a step throws.
 */
namespace Galraria.bbs.UI.Forum
{
    using Galraria.bbs.Entity;
    using Galraria.bbs.Handlers;
    using Galraria.bbs.IAPI;
    using Galraria.bbs.Kernel;
    using Galraria.Controls;
    using Galraria.Utils;
    using System;
    using System.Collections;
    using System.Collections.Specialized;
    using System.Data;
    using System.IO;
    using System.Reflection;
    using System.Web;
    using System.Web.Caching;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Xml;

    /// <summary>
    /// Relies on Main for the current user, the connection conn, the config and request helpers
    /// such as Get, Post and IsNumeric; every m-prefixed field is filled during Page_Load and is
    /// null until then.
    /// </summary>
    public class index1 : Main
    {
        /// <summary>
        /// Starts as 0xffff and is always overwritten by RepeatBoards, where 0 means no single
        /// board was requested.
        /// </summary>
        private uint _boardid;
        /// <summary>
        /// URL-decoded value of the closedcateids cookie, or empty when the cookie is absent; read
        /// through CString.
        /// </summary>
        private string cstring;
        /// <summary>
        /// True shows the standard board tree; false shows the user's bookmarked boards, decided in
        /// GetCustomStatus.
        /// </summary>
        private bool defaultBoardMode;
        private string mKeyWord;
        private string mTodayNumber;
        private string mMaxPost;
        private string mYestodayNumber;
        private string mUserNumber;
        private string mNewUser;
        private string mTopicNumber;
        private string mPostNumber;
        private string mMaxOnline;
        private string mMaxTime;
        private string mUserExperience;
        private string mUserMoney;
        private string mUserRole;
        private string mLastVisit;
        private ArrayList mLinkList;
        private UserGroupInfo[] mGroupList;
        private string mOnlineUserNumber;
        private string mOnlineGuestNumber;
        private string mOnlineUserTotalNumber;
        private DataRow[] mOnlineList;
        private BoardList[] mBoardListArray;
        /// <summary>
        /// Default grade text, kept only for guests because BindLabelControls replaces it for
        /// signed-in users.
        /// </summary>
        private string mUserGrade = "游客";

        public index1()
        {
            this._boardid = 0xffff;
        }

        /// <summary>
        /// Copies the first statistics row into display strings and applies the day rollover; when
        /// the statistics set has no tables it returns early and leaves every counter null.
        /// </summary>
        private void BindLabelControls()
        {
            DataSet statistic = StatisticHandler.Statistic;
            if (statistic.Tables.Count == 0)
            {
                return;
            }
            // Assumes the first table has at least one row.
            DataRow row = statistic.Tables[0].Rows[0];
            this.mUserNumber = row["Users"].ToString();
            this.mNewUser = base.TextEncode(row["NewUserName"]);
            this.mMaxOnline = row["MaxOnlines"].ToString();
            this.mMaxTime = row["MaxOnlineTime"].ToString();
            this.mUserExperience = base.user.Experience.ToString();
            this.mUserMoney = base.user.Money.ToString();
            this.mMaxPost = row["MaxPost"].ToString();
            int topics = base.IsNumeric(row["Topics"]) ? Convert.ToInt32(row["Topics"]) : 0;
            // The post total is replies plus topics, e.g. Topics 120 and Replies 480 give 600; a
            // non-numeric Replies value gives 0 even when topics exist.
            int posts = base.IsNumeric(row["Replies"]) ? (Convert.ToInt32(row["Replies"]) + topics) : 0;
            this.mTopicNumber = topics.ToString();
            this.mPostNumber = posts.ToString();
            int todayTopics = base.IsNumeric(row["TodayTopics"]) ? Convert.ToInt32(row["TodayTopics"]) : 0;
            int yesterdayTopics = base.IsNumeric(row["YestodayTopics"]) ? Convert.ToInt32(row["YestodayTopics"]) : 0;
            // Compares only the calendar day, so any stored date from an earlier day triggers the
            // rollover once, after which AddToday makes the check pass again.
            if (DateTime.Parse(row["Today"].ToString()).ToString("yyyy-MM-dd") != DateTime.Now.ToString("yyyy-MM-dd"))
            {
                // Same reset in both dialects: each board whose last topic was not posted today
                // gets todaynum set to 0.
                if (this.conn.Provider == DbProviderEnum.Access)
                {
                    this.conn.Execute("update " + Fetch.TablePrefix + "board set todaynum = IIF(FORMAT(lasttopictime, 'yyyy-mm-dd')<>FORMAT(Now(), 'yyyy-mm-dd'), 0, todaynum)");
                }
                else
                {
                    this.conn.Execute("update " + Fetch.TablePrefix + "board set todaynum = (CASE WHEN CONVERT(char(10), lasttopictime, 10) <> CONVERT(char(10),  GETDATE(), 10) THEN 0 ELSE todaynum END)");
                }
                // The stored count is reset, and the local values shift so the page stays
                // consistent without a reload: with TodayTopics 35, yesterday shows 35 and today
                // shows 0.
                StatisticHandler.AddToday("TodayTopics", 0);
                yesterdayTopics = todayTopics;
                todayTopics = 0;
                // Group data is refreshed once per rollover, inside the same branch.
                new group().UpdateGroupData(this.conn);
            }
            this.mTodayNumber = todayTopics.ToString();
            this.mYestodayNumber = yesterdayTopics.ToString();
            if (!base.user.IsGuest)
            {
                this.mUserGrade = UserHandler.GroupName(base.user.Power, this.conn);
            }
            this.mUserRole = UserHandler.GetRole(base.user.RoleId, base.user.Experience, this.conn).Name;
            // The last visit comes from the lasttime value of the visit cookie; with no cookie or
            // an empty value it falls back to two hours ago in the short "g" date-time format.
            HttpCookie cookie = Cookie.Get("visit");
            if (cookie == null)
            {
                this.mLastVisit = DateTime.Now.AddMinutes(-120.0).ToString("g");
            }
            else if ((cookie.Values["lasttime"] == string.Empty) || (cookie.Values["lasttime"] == null))
            {
                this.mLastVisit = DateTime.Now.AddMinutes(-120.0).ToString("g");
            }
            else
            {
                this.mLastVisit = cookie.Values["lasttime"];
            }
        }

        /// <summary>
        /// Never returns null, so the template can search it without a null check.
        /// </summary>
        protected string CString
        {
            get
            {
                if (this.cstring == null)
                {
                    this.cstring = string.Empty;
                }
                return this.cstring;
            }
        }

        protected bool DefaultBoardMode
        {
            get
            {
                return this.defaultBoardMode;
            }
        }

        protected override bool IsEnableAdsText
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Built lazily from the TitleKeyword setting, and the " - " separator is added only when
        /// the keyword is longer than two characters, e.g. "Galraria" becomes " - Galraria". The
        /// setter stores the value as given, with no separator.
        /// </summary>
        protected override string KeyWord
        {
            get
            {
                if (this.mKeyWord == null)
                {
                    this.mKeyWord = Config.Settings["TitleKeyword"];
                    if (this.mKeyWord.Length > 2)
                    {
                        this.mKeyWord = " - " + this.mKeyWord;
                    }
                }
                return this.mKeyWord;
            }
            set
            {
                this.mKeyWord = value;
            }
        }

        protected string LastVisit
        {
            get
            {
                return this.mLastVisit;
            }
        }

        protected ArrayList LinkList
        {
            get
            {
                return this.mLinkList;
            }
        }

        protected string MaxOnline
        {
            get
            {
                return this.mMaxOnline;
            }
        }

        protected string MaxPost
        {
            get
            {
                return this.mMaxPost;
            }
        }

        protected string MaxTime
        {
            get
            {
                return this.mMaxTime;
            }
        }

        protected string NewUser
        {
            get
            {
                return this.mNewUser;
            }
        }

        protected string OnlineGuestNumber
        {
            get
            {
                return this.mOnlineGuestNumber;
            }
        }

        protected string OnlineUserNumber
        {
            get
            {
                return this.mOnlineUserNumber;
            }
        }

        protected string OnlineUserTotalNumber
        {
            get
            {
                return this.mOnlineUserTotalNumber;
            }
        }

        protected string PostNumber
        {
            get
            {
                return this.mPostNumber;
            }
        }

        protected string TodayNumber
        {
            get
            {
                return this.mTodayNumber;
            }
        }

        protected string TopicNumber
        {
            get
            {
                return this.mTopicNumber;
            }
        }

        protected string UserExperience
        {
            get
            {
                return this.mUserExperience;
            }
        }

        protected UserGroupInfo[] GroupList
        {
            get
            {
                return this.mGroupList;
            }
        }

        protected string UserGrade
        {
            get
            {
                return this.mUserGrade;
            }
        }

        protected string UserMoney
        {
            get
            {
                return this.mUserMoney;
            }
        }

        protected string UserNumber
        {
            get
            {
                return this.mUserNumber;
            }
        }

        protected string UserRole
        {
            get
            {
                return this.mUserRole;
            }
        }

        /// <summary>
        /// Uses the part of Face before the first underscore as the image source, e.g. "a_b" gives
        /// "a". A null Face gives an empty source, so the onerror handler falls back to the current
        /// skin's noface.gif.
        /// </summary>
        protected string UserFace
        {
            get
            {
                string[] strArray;
                if (base.user.Face != null)
                {
                    strArray = base.user.Face.Split(new char[] { '_' });
                }
                else
                {
                    strArray = ("").Split(new char[] { ' ' });
                }
                return ("<img src=\"" + strArray[0] + "\" onerror=\"this.src='templates/" + base.CurrentTemplateName + "/skins/" + base.CurrentSkinName + "/userface/noface.gif';\" width=42 height=48>");
            }
        }

        protected string YestodayNumber
        {
            get
            {
                return this.mYestodayNumber;
            }
        }

        protected DataRow[] OnlineList
        {
            get
            {
                return this.mOnlineList;
            }
        }

        /// <summary>
        /// Never returns null; the template gets an empty array when RepeatBoards has not run, for
        /// example on a login post.
        /// </summary>
        protected BoardList[] BoardListArray
        {
            get
            {
                if (this.mBoardListArray == null)
                {
                    this.mBoardListArray = new BoardList[0];
                }
                return this.mBoardListArray;
            }
        }

        /// <summary>
        /// The three counts are always set. OnlineListMode "None" leaves mOnlineList null,
        /// "UserOnly" keeps only rows with power above 0, and a missing or other value keeps every
        /// row.
        /// </summary>
        private void GetAndRepeatOnlineUsers()
        {
            Online online = new Online(this.conn);
            this.mOnlineUserNumber = online.OnlineList.UserCount.ToString();
            this.mOnlineGuestNumber = online.OnlineList.GuestCount.ToString();
            this.mOnlineUserTotalNumber = online.OnlineList.Total.ToString();
            string str = this.config["OnlineListMode"];
            if (str != null)
            {
                if (str == "None")
                {
                    return;
                }
                if (str == "UserOnly")
                {
                    this.mOnlineList = online.OnlineList.DataSource.Select("power > 0");
                    return;
                }
            }
            this.mOnlineList = online.OnlineList.DataSource.Select();
        }

        /// <summary>
        /// Returns the ids of boards the current user bookmarked, or an empty array when there are
        /// none.
        /// </summary>
        private uint[] GetCollectBoardIds()
        {
            uint[] numArray2;
            IDataReader reader = this.conn.GetReader("SELECT itemid FROM " + Fetch.TablePrefix + "BookMark WHERE username='" + this.SqlEncode(base.user.Name) + "' AND item='board'");
            try
            {
                // The buffer starts at 10 and doubles when full, e.g. 23 rows grow it 10, 20, 40
                // and the result is trimmed to 23; exactly 10 rows return the buffer as is.
                uint[] destinationArray = new uint[10];
                int index = 0;
                while (reader.Read())
                {
                    if (index == destinationArray.Length)
                    {
                        uint[] numArray3 = new uint[destinationArray.Length * 2];
                        Array.Copy(destinationArray, 0, numArray3, 0, destinationArray.Length);
                        destinationArray = numArray3;
                    }
                    destinationArray[index++] = (uint)reader.GetInt32(0);
                }
                reader.Close();
                if (index == 0)
                {
                    return new uint[0];
                }
                if (index == destinationArray.Length)
                {
                    return destinationArray;
                }
                uint[] sourceArray = new uint[index];
                Array.Copy(destinationArray, 0, sourceArray, 0, index);
                numArray2 = sourceArray;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Dispose();
                }
            }
            return numArray2;
        }

        /// <summary>
        /// The mode query value overrides the cookie. "default" chooses the standard tree and
        /// deletes the boardmode cookie; "custom" chooses bookmarks and saves the cookie with value
        /// "0" for a year. Otherwise a cookie value of "1" means default, any other value means
        /// custom, and no cookie means default.
        /// </summary>
        private void GetCustomStatus()
        {
            this.cstring = base.Request.Cookies["closedcateids"] != null ? Server.UrlDecode(base.Request.Cookies["closedcateids"].Value) : "";
            HttpCookie cookie = Cookie.Get("boardmode");
            if (Get("mode") == "default")
            {
                this.defaultBoardMode = true;
                if (cookie != null)
                {
                    Cookie.Remove(cookie);
                }
            }
            else if (Get("mode") == "custom")
            {
                this.defaultBoardMode = false;
                if (cookie == null)
                {
                    cookie = Cookie.Set("boardmode");
                }
                cookie.Value = "0";
                cookie.Expires = DateTime.Now.AddYears(1);
                Cookie.Save(cookie);
            }
            else
            {
                this.defaultBoardMode = (cookie != null) ? (cookie.Value == "1") : true;
            }
        }

        /// <summary>
        /// Runs from OnInit before base.OnInit, so Page_Load is attached before the Load event
        /// fires.
        /// </summary>
        private void InitializeComponent()
        {
            base.Load += new EventHandler(this.Page_Load);
        }

        /// <summary>
        /// GetCustomStatus must come before RepeatBoards, which reads defaultBoardMode. The
        /// remaining steps each fill their own fields and only need to finish before rendering.
        /// </summary>
        private void Page_Load(object sender, EventArgs e)
        {
            try
            {
                this.GetCustomStatus();
                // A login post skips all page data, leaving those fields at their defaults.
                if ((base.Request.Form["do_action"] != null) && ("DoLogin" == base.Request.Form["do_action"]))
                {
                    this.SavePostBack();
                }
                else
                {
                    this.BindLabelControls();
                    this.RepeatFriendLinks();
                    this.RepeatGroupIcons();
                    this.GetAndRepeatOnlineUsers();
                    this.RepeatBoards();
                    this.SetTableStatus();
                    // Records the user as being on the forum home page, linked through the
                    // rewritten index address.
                    OnlineHandler.TraceUserStatus(base.user, "<a href=\"" + Rewrite("index.aspx", "index" + Extension) + "\">论坛首页</a>", -1, this.conn);
                }
            }
            finally
            {
                this.Finish();
            }
        }

        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }

        protected override void RenderContentForRobots()
        {
            UtilityHandler.CatchRobotsAdvent("[Full] 首页", this.conn);
        }

        /// <summary>
        /// A numeric boardid shows just that board and makes the navigation visible. Otherwise
        /// signed-in users in custom mode see their bookmarked boards, and everyone else, or a user
        /// with no bookmarks, sees the depth-0 boards.
        /// </summary>
        private void RepeatBoards()
        {
            this._boardid = (uint) (base.IsNumeric(base.Get("boardid")) ? uint.Parse(base.Get("boardid")) : ((ulong) 0L));
            if (this._boardid != 0)
            {
                this.mBoardListArray = ForumCaching.GetBoardListArrayById(this.conn, new uint[] { this._boardid });
                this._TplNav_.Visible = true;
            }
            else
            {
                uint[] ids = null;
                if (!this.defaultBoardMode && !base.user.IsGuest)
                {
                    ids = this.GetCollectBoardIds();
                }
                if ((ids != null) && (ids.Length > 0))
                {
                    this.mBoardListArray = ForumCaching.GetBoardListArrayById(this.conn, ids);
                }
                else
                {
                    this.mBoardListArray = ForumCaching.GetBoardListArrayByDepth(this.conn, 0);
                }
            }
        }

        /// <summary>
        /// Friend links are cached under "friendlink" with a dependency on the XML file, so the
        /// file is parsed again only after the cache entry is dropped or the file changes.
        /// </summary>
        private void RepeatFriendLinks()
        {
            object cachedLinks = Caching.Get("friendlink");
            if ((cachedLinks != null) && (cachedLinks is ArrayList))
            {
                this.mLinkList = cachedLinks as ArrayList;
            }
            else
            {
                ArrayList list = null;
                XmlTextReader reader = null;
                try
                {
                    string filename = Fetch.MapPath("files/localfiles/friendlink.xml");
                    reader = new XmlTextReader(filename);
                    // With the resolver cleared, the reader does not fetch external resources
                    // referenced by the file.
                    reader.XmlResolver = null;
                    reader.WhitespaceHandling = WhitespaceHandling.Significant;
                    reader.MoveToContent();
                    list = new ArrayList();
                    NameValueCollection item = null;
                    while (reader.Read())
                    {
                        // Each element at depth 1 starts a new link, and each child element at
                        // depth 2 adds its name and text to it, e.g. a link with text and url
                        // children becomes a collection with those two keys; the closing depth-1
                        // tag appends the link to the list.
                        if ((1 == reader.Depth) && reader.IsStartElement())
                        {
                            item = new NameValueCollection();
                        }
                        else if ((1 == reader.Depth) && (XmlNodeType.EndElement == reader.NodeType))
                        {
                            list.Add(item);
                            item = null;
                        }
                        else if ((2 == reader.Depth) && reader.IsStartElement())
                        {
                            item.Add(reader.Name, reader.ReadString());
                        }
                    }
                    item = null;
                    if (list != null)
                    {
                        this.mLinkList = list;
                        Caching.Set("friendlink", list, new CacheDependency(filename));
                    }
                }
                finally
                {
                    cachedLinks = null;
                    list = null;
                    if (reader != null)
                    {
                        reader.Close();
                        reader = null;
                    }
                }
            }
        }

        private void RepeatGroupIcons()
        {
            // Group icons come from all user groups, sorted on UserGroupID with false passed as
            // the sort flag.
            this.mGroupList = UserGroupInfo.Sort(UserHandler.GetUserGroups(this.conn), "UserGroupID", false);
        }

        private void Roll_Board(object sender, RepeaterItemEventArgs e)
        {
        }

        private void Roll_Group(object sender, RepeaterItemEventArgs e)
        {
        }

        /// <summary>
        /// Without a logo the link shows its text with a margin; with a logo it becomes an 88x31
        /// image whose alt text is the link text.
        /// </summary>
        private void Roll_Link(object sender, RepeaterItemEventArgs e)
        {
            DataRowView dataRowViewFromRepeaterItemEventArgs = this.GetDataRowViewFromRepeaterItemEventArgs(e);
            if (dataRowViewFromRepeaterItemEventArgs != null)
            {
                Anchor anchor = e.Item.FindControl("item") as Anchor;
                anchor.Href = dataRowViewFromRepeaterItemEventArgs["url"].ToString();
                if (dataRowViewFromRepeaterItemEventArgs["logo"].ToString().Length == 0)
                {
                    anchor.Text = dataRowViewFromRepeaterItemEventArgs["text"].ToString();
                    anchor.Attributes.Add("style", "margin:6px");
                }
                else
                {
                    anchor.Text = "<img src='" + dataRowViewFromRepeaterItemEventArgs["logo"] + "' width='88' height='31' style='margin:6px' align='absmiddle' alt='" + dataRowViewFromRepeaterItemEventArgs["text"] + "' />";
                }
            }
        }

        private void Roll_Online(object sender, RepeaterItemEventArgs e)
        {
        }

        /// <summary>
        /// Handles the posted login: an optional verify-code check, an optional PDO login, then the
        /// forum's own login, the visit cookie update and a success prompt.
        /// </summary>
        private void SavePostBack()
        {
            if (base.isCheckVerifyCode)
            {
                base.CheckVerifyCode();
            }
            // The savedays value becomes the login expiry, or -1 when it is missing or not
            // numeric.
            int expires = base.IsNumeric(Post("savedays")) ? int.Parse(Post("savedays")) : -1;
            bool enabled = false;
            // PDO is on only when the config file exists and its ENABLED value parses as a boolean
            // true; any error while reading it leaves PDO off.
            try
            {
                if (File.Exists(Fetch.MapPath("api/1.0/pdo.config")))
                {
                    enabled = bool.Parse(new Config("api/1.0/pdo.config")["ENABLED"]);
                }
            }
            catch
            {
                enabled = false;
            }
            if (enabled)
            {
                try
                {
                    // The PDO implementation is loaded by assembly and type name at run time, and
                    // any failure there is shown to the user through Prompt with the exception
                    // message.
                    IPDOAction action = (IPDOAction) Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
                    action.Login(this.Post("name"), this.Post("password"), expires);
                }
                catch (Exception exception)
                {
                    this.Prompt(exception.Message);
                }
            }
            // The forum login runs whether PDO is on or off; the name is SQL-encoded and the
            // password MD5-hashed before CheckLogin.
            UserHandler.CheckLogin(this.SqlEncode(this.Post("name")), Text.MD5(this.Post("password")), expires, this.conn);
            HttpCookie cookie = Cookie.Get("visit");
            if (cookie == null)
            {
                cookie = Cookie.Set("visit");
            }
            // The token value in the visit cookie is cleared, the cookie is created if absent and
            // kept for a year, and then the success prompt links back to the home page.
            cookie.Values["token"] = "";
            cookie.Expires = DateTime.Now.AddYears(1);
            Cookie.Save(cookie);
            this.Prompt("恭喜，您已经顺利通过登录。", "登录成功", "返回论坛首页," + Rewrite("index.aspx", "index" + Extension), Rewrite("index.aspx", "index" + Extension), false, "dook.gif");
        }

        private void SetLoginWindow()
        {
        }

        private void SetTableStatus()
        {
        }
    }
}
