/*
 * Serves the forum page for starting a new topic on one board, either showing the editor or saving
 * what was submitted. The constructor reads the board id, checks the board's hourly opening
 * settings and the user's right to post the requested kind of topic, and creates the shared
 * HtmlEditor. Page_Load runs common checks first. If the form field DvHtmlEditorSubmit is "1", it
 * fills an Article from the editor and saves it as a product, activity, vote or plain topic.
 * Otherwise it calls InitializeBoardStatus and then InitEditor to prepare the empty form; that
 * order matters because InitEditor reads the navigation title that InitializeBoardStatus adds.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using Galraria.bbs.Entity;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// Page class for posting a new topic; the constructor runs the permission checks before
    /// Page_Load, and the editor field carries state between the helpers within a request.
    /// </summary>
    public class board_addtopic : Main
    {
        /// <summary>
        /// Board id parsed from the boardid query value; it is cast to uint for the caching and
        /// permission calls and concatenated directly into the SQL text.
        /// </summary>
        int _boardid;
        protected Kernel.HtmlEditor editor;
        /// <summary>
        /// True when the query has addvote=1 or pt=1; it switches the editor to vote mode and makes
        /// the submit path save the post as a vote.
        /// </summary>
        bool _isContainVote;
        /// <summary>
        /// Board type and heading text; they are assigned only in InitializeBoardStatus, which runs
        /// only on the non-submit path.
        /// </summary>
        string mCurrentBoardType;
        string mLastTitle;
        public board_addtopic()
        {
            // Get with CheckGetEnum.Int is relied on to yield digits, since int.Parse throws on
            // anything else.
            _boardid = int.Parse(Get("boardid", CheckGetEnum.Int));
            user.InitUserLimit((uint)_boardid);
            Galraria.bbs.Entity.BoardSetting bs = ForumCaching.GetBoardSettingByBoardId((uint)_boardid);
            // Settings at index 6 to 29 hold one flag per hour of the day; a "0" marks an hour
            // when new topics are closed.
            if (bs[5].ToString() == "2")//选择按时间范围控制访问
            {
                for (int _tag_ = 0; _tag_ <= 23; _tag_++)
                {
                    // Maps hour to setting index; for example, at 14:05 the loop reaches _tag_ 14
                    // and reads bs[20].
                    ushort i = (ushort)(_tag_ + 6);
                    if (bs[i].ToString() == "0")
                    {
                        // Both sides are decimal strings of integers, so this is the same as
                        // comparing the numbers; only the current hour's flag can trigger the
                        // prompt.
                        if (_tag_.ToString() == System.DateTime.Now.Hour.ToString())
                        {
                            Prompt("本版块在本时间段为非正常开放状态，暂时不能发表新主题。");
                            break;
                        }
                    }
                }
            }
            else if (bs[5].ToString() == "1")
            {

                // Access mode "1" runs the same hourly scan as mode "2".
                for (int _tag_ = 0; _tag_ <= 23; _tag_++)
                {
                    ushort i = (ushort)(_tag_ + 6);
                    if (bs[i].ToString() == "0")
                    {
                        if (_tag_.ToString() == System.DateTime.Now.Hour.ToString())
                        {
                            Prompt("本版块在本时间段为非正常开放状态，暂时不能发表新主题。");
                            break;
                        }
                    }
                }
            }
            #region 发帖权限判断
            // _HtmlAction_ picks the topic kind: "1" vote, "2" activity, "6" PK, "3" deal, "4"
            // reward; anything else is a plain topic. Each special kind is allowed if the user's
            // strategy is AlloType, or if the board flag for that kind is "1" and the strategy is
            // AlloBoard; otherwise the user gets a prompt.
            if (_HtmlAction_ == "1") //vote
            {
                // With a type-wide strategy the board flag is not consulted; bs[58] is only
                // checked for the board-level strategy.
                if ((uint)User.BaseStrategy.AlloType == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewVote });
                }
                else if ("1" == bs[58] && (uint)User.BaseStrategy.AlloBoard == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewVote });
                }
                else
                {
                    Prompt("论坛没有开放发投票帖子功能。");
                }
            }
            else if (_HtmlAction_ == "2") //activity
            {
                if ((uint)User.BaseStrategy.AlloType == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewActivity });
                }
                else if ("1" == bs[59] && (uint)User.BaseStrategy.AlloBoard == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewActivity });
                }
                else
                {
                    Prompt("论坛没有开放发活动帖子功能。");
                }
            }
            else if (_HtmlAction_ == "6") //pk
            {
                // Guests are stopped before any strategy check for PK posts, and the same applies
                // to reward posts below.
                if (user.IsGuest) Prompt("游客不能发表PK帖。");
                if ((uint)User.BaseStrategy.AlloType == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewPk });
                }
                else if ("1" == bs[57] && (uint)User.BaseStrategy.AlloBoard == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewPk });
                }
                else
                {
                    Prompt("论坛没有开放发PK帖子功能。");
                }
            }
            else if (_HtmlAction_ == "3") //deal
            {
                if ((uint)User.BaseStrategy.AlloType == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewDeal });
                }
                else if ("1" == bs[60] && (uint)User.BaseStrategy.AlloBoard == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewDeal });
                }
                else
                {
                    Prompt("论坛没有开放发交易帖子功能。");
                }
            }
            else if (_HtmlAction_ == "4")
            {
                if (user.IsGuest) Prompt("游客不能发表悬赏帖。");
                if ((uint)User.BaseStrategy.AlloType == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewReward });
                }
                else if ("1" == bs[56] && (uint)User.BaseStrategy.AlloBoard == user.UserBaseStrategy.UseStrag)
                {
                    user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewReward });
                }
                else
                {
                    Prompt("论坛没有开放发悬赏帖子功能。");
                }
            }
            else
            {
                // Plain topics need only the AllowNewTopic limit; no board flag is read.
                user.GetUserLimit(new int[] { 0, (int)PopStrategyEnum.AllowNewTopic });
            } 
            #endregion
            // Either query switch turns on vote mode; the string.Empty test is redundant with the
            // equality test.
            if (Get("addvote") != string.Empty && Get("addvote") == "1")
            {
                _isContainVote = true;
            }
            if (Get("pt") != string.Empty && Get("pt") == "1")
            {
                _isContainVote = true;
            }
            // The editor is created last, so _TplEditor_ and the helpers that use it are only
            // valid once construction has finished.
            editor = new Kernel.HtmlEditor();
        }

        /// <summary>
        /// Exposes the editor under the name the page template uses.
        /// </summary>
        protected Kernel.HtmlEditor _TplEditor_
        {
            get
            {
                return editor;
            }
        }
        protected string CurrentBoardType
        {
            get
            {
                return mCurrentBoardType;
            }
        }

        protected string LastTitle
        {
            get
            {
                return mLastTitle;
            }
        }
        void InitializeBoardStatus()
        {
            // Reads the board's type, master list, posting requirement and audit settings id in
            // one row.
            string sql = "select boardtype, BoardMaster, topicrequire, audit_settings_id from " + Fetch.TablePrefix + "board where boardid=" + _boardid;
            IDataReader dataReader = conn.GetReader(sql);
            // When the board row is missing, the reader is closed before Prompt is called, so no
            // reader stays open on that path.
            if (!dataReader.Read())
            {
                dataReader.Close();
                Prompt("未找到版面");
            }
            int topicRequire = (int)dataReader["topicrequire"];
            bool isAdmin = user.TheUserIsBoardMaster(dataReader["BoardMaster"].ToString());
            // Board masters are marked on the page so later template logic can treat them as
            // admins.
            this.IsTheBoarMarster = isAdmin;
            mCurrentBoardType = (string)dataReader["boardtype"];
            // The heading is also pushed onto the navigation trail; InitEditor later copies the
            // last trail entry into the editor caption.
            mLastTitle = _isContainVote ? "发起新投票" : "发表新主题";
            _TplNav_.Add(mLastTitle, "");
            _TplHeader_.HtmlTitle = mCurrentBoardType + mLastTitle;
            // The audit settings id is parsed from its text form and must be a non-negative
            // integer, or uint.Parse throws.
            editor.audit_settings_id = uint.Parse(dataReader["audit_settings_id"].ToString());
            dataReader.Close();

            // The reader is closed before CheckPostAllowment runs further checks against the same
            // connection.
            CheckPostAllowment(topicRequire, isAdmin);
        }
        void CheckPostAllowment(int topicRequire, bool isAdmin)
        {
            // Newly registered users are alerted with the configured waiting minutes; the topic
            // mode is still set afterwards.
            if (!user.IsOveredNewRegWaiting)
            {
                UtilityHandler.UserAlert("抱歉，新会员必须在注册超过" + config["WaitMinutesToPostAfterReg"] + "分钟之后才能发言。");
            }
            CheckTopicMode();
        }

        void CheckTopicMode()
        {
            // Vote mode pre-fills the title and returns early, so the editor's UserName is set
            // only for plain topics.
            if (_isContainVote)
            {
                editor.Title = "[投票]";
                editor.Mode = EditorModeEnum.NewVote;
                return;
            }
            editor.Mode = EditorModeEnum.NewTopic;
            editor.UserName = user.Name;
        }
        /// <summary>
        /// Turns the raw vote text into a single "|"-separated string of lines, after the XSS
        /// filter runs. For example, two lines "a" and "b" give "a|b".
        /// </summary>
        string getVoteItem(string voteitems)
        {
            //获得用户发表投票的原始数据.
            Galraria.Utils.UbbCode ubb = new Galraria.Utils.UbbCode();
            voteitems = ubb.FilterXSS(voteitems);
            // Empty input raises a user alert saying a vote needs options.
            if (voteitems == "" || voteitems == string.Empty || voteitems == null)
            {
                Galraria.bbs.Handlers.UtilityHandler.UserAlert("这是投票主题,咋能不设置投票项呢？");
            }
            // Doubled "@@" collapses to "@", and every piece after the first "@" must be
            // non-empty; for example, "q@" raises the alert.
            string temp = voteitems.Replace("@@", "@");
            string[] t = temp.Split('@');
            for (int i = 1; i < t.Length; i++)
            {
                if (t[i] == "" || t[i] == null)
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("请设置投票子项！");
                }
            }
            string lkstr = null;
            // Literal backslash-r-backslash-n text sequences are collapsed to backslash-n text,
            // repeatedly until none are left.
            while (voteitems.IndexOf("\\r\\n") != -1)//如果有空行
            {
                voteitems = voteitems.Replace("\\r\\n", "\\n");//去空行
            }
            // As a regex, the pattern \n matches real line-feed characters, so each line of input
            // becomes one array entry.
            string[] regs = System.Text.RegularExpressions.Regex.Split(voteitems, "\\n");//按行，存入数组
            for (int si = 0; si < regs.Length; si++)
            {
                lkstr = lkstr + regs[si] + "|";
            }
            // Each line was appended with a trailing "|"; the last one is cut off. For example,
            // "a|b|" becomes "a|b".
            int lk = lkstr.Length;
            lkstr = lkstr.Substring(0, lk - 1);
            return lkstr;
        }
        /// <summary>
        /// Builds a zeroed vote counter string matching the vote items, with one "|"-separated
        /// entry per recognised line. It applies the same XSS filter, "@@" collapsing and line
        /// splitting as getVoteItem, and also collapses "$$" to "$".
        /// </summary>
        string getVoteNum(string voteitems)
        {
            //获得用户发表投票的原始数据.
            Galraria.Utils.UbbCode ubb = new Galraria.Utils.UbbCode();
            voteitems = ubb.FilterXSS(voteitems);
            string temp = voteitems.Replace("@@", "@");
            temp = temp.Replace("$$", "$");
            string new_temp = null;
            while (temp.IndexOf("\\r\\n") != -1)//如果有空行
            {
                temp = temp.Replace("\\r\\n", "\\n");//去空行
            }
            string[] regs = System.Text.RegularExpressions.Regex.Split(temp, "\\n");//按行，存入数组
            string r = null;
            string[] t = null;
            string[] b1 = null;
            string b3 = null;
            // Each line split on "@" must have four or three parts to count; lines with other part
            // counts add nothing.
            for (int i = 0; i < regs.Length; i++)
            {
                r = "";
                t = regs[i].Split('@');
                if (t != null && t.Length == 4)
                {
                    // t[1] must parse as an integer or int.Parse throws. Values 0 and 1 give one
                    // "0$$" per "$"-separated option after the first; for example, "q@1@a$b$c@z"
                    // gives "0$$0$$".
                    if (int.Parse(t[1]) == 0 || int.Parse(t[1]) == 1)
                    {
                        b1 = t[2].Split('$');
                        for (int j = 0; j < b1.Length - 1; j++)
                        {
                            r = r + "0$$";
                        }
                    }
                    else
                    {
                        // Any other type value in a four-part line gets a single "0" counter.
                        r = "0";
                    }
                    new_temp = new_temp + r + "|";
                }
                else if (t != null && t.Length == 3)
                {
                    // In three-part lines the options sit in t[1]; for example, "q@a$b" gives
                    // "0$$".
                    b3 = t[1];
                    b1 = b3.Split('$');
                    for (int j = 0; j < b1.Length - 1; j++)
                    {
                        r = r + "0$$";
                    }
                    new_temp = new_temp + r + "|";
                }
            }
            // Removes the trailing "|" from the joined counters.
            int new_length = new_temp.Length;
            new_temp = new_temp.Substring(0, new_length - 1);
            return new_temp;
        }
        /// <summary>
        /// Handles both the display and the submit of the new-topic form. It first checks the
        /// registration wait time, the deal payment account and the board and user rights.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            int MinuteTime = int.Parse(config["WaitMinutesToPostAfterReg"].ToString());  //设置注册后指定MinuteTime时间后才能发帖
            // When the user row has no JoinDate, the current time is used instead.
            object TempRegTime = conn.GetScalar("select JoinDate from " + Fetch.TablePrefix + "user where userid=" + user.UserID) ?? DateTime.Now;
            // CheckPostTime's result is floored to whole minutes; any value above zero means the
            // wait is not over, and the prompt shows how many minutes remain.
            double TempValTime = Math.Floor(UserHandler.CheckPostTime(conn, TempRegTime.ToString(), MinuteTime));//判断是否注册满足 自-定义时间
            if (TempValTime > 0)
            {
                Prompt("系统设置注册" + MinuteTime + "分钟后才能发贴,再过" + TempValTime + "分钟才可以发贴!");
            }
            if ("3" == _HtmlAction_)
            {
                // Deal posts need the trafutong field filled; otherwise the user is sent to
                // trade.aspx with the current URL as the return address.
                if ((user.trafutong == null) || ((string)String.Empty == user.trafutong))//二表
                {
                    string rawUrl = "http://" + Request.Url.Host + (("80" == Request.Url.Port.ToString()) ? "" : ":" + Request.Url.Port.ToString()) + Request.RawUrl.ToString();
                    Response.Redirect(Fetch.PathUpSeek + "/trade.aspx?s=3&reurl=" + Server.UrlEncode(rawUrl), true);
                }
            }

            // Vote mode checks the vote rights at both board and user level, and every other mode
            // checks the topic rights.
            if (_isContainVote)
            {
                CheckBoardPower(_boardid, BoardStrategyEnum.AllowNewVote);
                UserHandler.CheckAllowPower(user, PopStrategyEnum.AllowNewVote, conn);
            }
            else
            {
                CheckBoardPower(_boardid, BoardStrategyEnum.AllowNewTopic);
                UserHandler.CheckAllowPower(user, PopStrategyEnum.AllowNewTopic, conn);
            }

            // Submit path: the editor form posts DvHtmlEditorSubmit=1.
            if ("1" == Request.Form["DvHtmlEditorSubmit"])
            {//版块发言期间验证
                string hour = System.DateTime.Now.Hour.ToString();
                // getOpenStat receives the current hour as text, such as "9" or "21".
                getOpenStat(hour);

                GetBoardSettings((uint)_boardid, "isRead");
                CheckBoardLimitExp();
                CheckLimitExp();
                // Board and user limit checks and the editor token check all run before any
                // Article is built.
                editor.CheckHiddenInputToken();

                // The Article collects every posted field; InitializePostRequirements is called
                // first, before the fields are copied in.
                var article = new Article();
                //安全限制
                article.InitializePostRequirements(conn);

                article.user = this.user;
                article.BoardId = _boardid;
                article.Author = user.Name;
                article.AuthorID = user.UserID;
                article.Title = editor.Title;
                UbbCode ubb = new UbbCode();
                // Post content goes through the XSS filter, while the title is copied from the
                // editor as it is.
                article.Content = ubb.FilterXSS(editor.Content);
                article.UsingTag = editor.UsingTag;
                article.FormatContent = editor.FormatContent;
                article.BrowseRequire = editor.BrowseRequire;
                article.BrowseMoney = editor.BrowseMoney;
                article.AttachIds = editor.AttachIds;
                // Non-numeric icon or class values fall back to 0.
                article.IconId = IsNumeric(Post("icon")) ? int.Parse(Post("icon")) : 0;
                article.ClassId = IsNumeric(Post("class")) ? int.Parse(Post("class")) : 0;
                article.istop = editor.istop;
                article.istopall = editor.istopall;
                article.isclassical = editor.isclassical;
                article.LockTopic = editor.LockTopic;//主题锁定
                article.titlecolor = editor.titlecolor;//标题颜色
                article.AllowHiddenNamePost = editor.AllowHiddenNamePost;
                // This runs before every save branch, so a board that requires a class stops here
                // when none was posted.
                IsUseBoardClass(conn, (uint)this._boardid);
                // pt "3-2" selects the product branch; it does not set vote mode, because only pt
                // "1" does.
                if (System.Web.HttpContext.Current.Request.QueryString["pt"] != null && System.Web.HttpContext.Current.Request.QueryString["pt"].ToString() == "3-2")//淘宝添加商品
                {
                    Article.product tbpost = new Article.product();
                    tbpost.NewPostData(conn, article.TopicId, user, HttpContext.Current.Request.Files["proimg"],
                        article.Content,
                        SqlEncode(HttpContext.Current.Request.Form["proname"]),
                        HttpContext.Current.Request.Form["protype"],
                        HttpContext.Current.Request.Form["prooldprice"],
                        HttpContext.Current.Request.Form["pronowprice"],
                        SqlEncode(HttpContext.Current.Request.Form["proaddress"]),
                        HttpContext.Current.Request.Form["procount"],
                        HttpContext.Current.Request.Form["protrasport"],
                        HttpContext.Current.Request.Form["proenddate"],
                        HttpContext.Current.Request.Form["propostage_mail"],
                        SqlEncode(HttpContext.Current.Request.Form["propostage_express"]),
                        HttpContext.Current.Request.Form["propostage_ems"],
                        int.Parse(Fetch.Get("counterid")), user.UserBaseStrategy);
                    // Each save branch calls PostBack and then shows a success prompt with links
                    // back to the topic and to the board list.
                    PostBack((uint)_boardid, article.TopicId);
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，商品发布成功。", "发布成功", "返回刚才商品主题," + Rewrite("topic.aspx?topicid=" + Fetch.Get("topicid"), "topic-" + Fetch.Get("topicid") + Extension, "topic/t" + article.TopicId.ToString()) + "|返回主题列表," + Rewrite("board.aspx?boardid=" + _boardid, "board-" + _boardid + Extension, "board/b" + _boardid.ToString()), Rewrite("topic.aspx?topicid=" + Fetch.Get("topicid"), "topic-" + Fetch.Get("topicid") + Extension, "topic/t" + article.TopicId.ToString()), false, "", true);
                    return;
                }
                else
                {
                    //活动
                    if ("2" == _HtmlAction_)
                    {
                        // cheBoar is pointed at the board's audit settings and loaded before
                        // AddNew uses it.
                        cheBoar.Id = (int)editor.audit_settings_id;//取得版块的                         
                        cheBoar.InitXlmData(1);

                        // The activity wraps the filled Article, and the activity form fields are
                        // passed to AddNew, with place and address run through SqlEncode.
                        var convene = new Article.convene(article);
                        string strlink = "";
                        convene.AddNew(cheBoar, user, conn, Request.Form["className"],
                                       Request.Form["start_time_from"], Request.Form["start_time_to"],
                                       Request.Form["expiration"], Request.Form["sex"], SqlEncode(Request.Form["place"]),
                                       SqlEncode(Request.Form["address"]), Request.Form["dimensions"],
                                       Request.Form["payment"], Request.Form["activitytime"],
                                       Request.Form["start_time_from_1"], ref strlink, article.titlecolor,
                                       article.istop, article.istopall, article.isclassical, article.LockTopic,
                                       user.UserBaseStrategy, Request.Form["topendtime"], editor.audit_settings_id);
                        // Activity posts return after their own prompt, so they never reach the
                        // vote or topic save below.
                        PostBack((uint)_boardid, article.TopicId);
                        Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，您已成功发表新的主题。", "发表成功",
                                                                 "返回刚才发表的主题," +
                                                                 Rewrite("topic.aspx?topicid=" + article.TopicId,
                                                                         "topic-" + article.TopicId + Extension,
                                                                         "topic/t" + article.TopicId.ToString()) +
                                                                 "|返回主题列表," +
                                                                 Rewrite("board.aspx?boardid=" + _boardid,
                                                                         "board-" + _boardid + Extension,
                                                                         "board/b" + _boardid.ToString()),
                                                                 Rewrite("topic.aspx?topicid=" + article.TopicId,
                                                                         "topic-" + article.TopicId + Extension,
                                                                         "topic/t" + article.TopicId.ToString()), false, "", true);
                        return;
                    }
                    // Votes store the item text and a zeroed counter string, both built from the
                    // same editor input, so their "|" entries line up line by line.
                    if (_isContainVote)
                    {
                        article.VoteItems = SqlEncode(getVoteItem(editor.VoteItems));
                        article.VoteNum = SqlEncode(getVoteNum(editor.VoteItems));
                        article.VoteDays = editor.VoteDays;
                        article.VoteRequire = editor.VoteRequire;
                        article.UArticle = editor.UArticle;
                        article.Power = editor.Power;
                        article.UCP = editor.UCP;
                        article.Wealth = editor.Wealth;
                        article.LockVote = editor.LockVote;
                        // VoteType goes through ToString and int.Parse, so it must convert to an
                        // integer string.
                        article.VoteType = int.Parse(editor.VoteType.ToString());
                        string strpark = "";
                        cheBoar.Id = (int)editor.audit_settings_id;//取得版块的                         
                        cheBoar.InitXlmData(1);
                        article.SaveAsNewVote(user.UserBaseStrategy, conn, user, cheBoar, ref strpark,
                                              Request.Form["topendtime"], editor.audit_settings_id);
                    }
                    else
                    {
                        string strpark = "";
                        //核心引擎
                        cheBoar.Id = (int)editor.audit_settings_id;//取得版块的                         
                        cheBoar.InitXlmData(1);
                        article.SaveAsNewTopic(user.UserBaseStrategy, conn, user, cheBoar, ref strpark,
                                               Request.Form["topendtime"], editor.audit_settings_id);
                    }
                    // Shared finish for vote and plain topics; it uses the TopicId set on the
                    // Article after saving.
                    PostBack((uint)_boardid, article.TopicId);
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，您已成功发表新的主题。", "发表成功",
                                                             "返回刚才发表的主题," +
                                                             Rewrite("topic.aspx?topicid=" + article.TopicId,
                                                                     "topic-" + article.TopicId + Extension,
                                                                     "topic/t" + article.TopicId.ToString()) +
                                                             "|返回主题列表," +
                                                             Rewrite("board.aspx?boardid=" + _boardid,
                                                                     "board-" + _boardid + Extension,
                                                                     "board/b" + _boardid.ToString()),
                                                             Rewrite("topic.aspx?topicid=" + article.TopicId,
                                                                     "topic-" + article.TopicId + Extension,
                                                                     "topic/t" + article.TopicId.ToString()), false, "", true);
                }
            }
            else
            {
                // Display path: this must run before InitEditor, because it sets the editor's
                // audit id, the heading and the navigation entry that InitEditor reads.
                InitializeBoardStatus();

                // Loads the editor's permissions and size limits.
                InitEditor();
                editor.BoardClass = conn.GetDataTable("select * from " + Fetch.TablePrefix + "class where boardid=" + _boardid);
                // Activity posts start with a template body of section headings.
                if ("2" == _HtmlAction_)
                {
                    editor.Content = "<BR>报名方法：<BR><BR><BR>活动流程：<BR><BR>活动相关的其它说明：";
                }
                var currentPosition = UtilityHandler.BoardLink(mCurrentBoardType, _boardid) + " " + mLastTitle;
                Finish();
            }

        }

        /// <summary>
        /// Static check for boards that require a class on posts.
        /// </summary>
        public static void IsUseBoardClass(Connection conn, uint mBoardId)
        {
            Galraria.bbs.Entity.BoardSetting bs = ForumCaching.GetBoardSettingByBoardId(mBoardId);

            // Setting 55 equal to "1" turns the requirement on; it applies only when the form has
            // no class field at all.
            if ((string)bs[55] == "1")
            {
                if (HttpContext.Current.Request.Form["class"] == null)
                {
                    // The prompt appears only if the board has at least one class; the scalar is
                    // cast directly to int.
                    int m = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "class where boardid=" + mBoardId);
                    if (m > 0)
                    {
                        UtilityHandler.Prompt("当前版面设置发帖需要选择版面分类,请选择.");
                    }
                }
            }
        }
        /// <summary>
        /// Reads the return-target setting at index 38 of the board settings.
        /// </summary>
        void PostBack(uint _boardid, int topicid)
        {

            string strlink = "topic.aspx?topicid=" + topicid.ToString();
            //根据设定返回指定位置
            if (GetBoardSet(_boardid) != null)
            {
                // Values 0, 1 and 2 each store a link in strlink and return at once. Value 3 is
                // the only one that navigates, to the plain topic.aspx link under PathUpSeek.
                if (int.Parse(GetBoardSet(_boardid)[38]) == 0)
                {
                    //首页
                    strlink = "index.aspx";
                    return;
                }
                else if (1 == int.Parse(GetBoardSet(_boardid)[38]))
                {
                    //返回版面
                    strlink = Rewrite("board.aspx?boardid=" + editor.BoardId.ToString(), "board-b" + editor.BoardId.ToString() + Extension, "board/b" + editor.BoardId.ToString());
                    return;
                }
                else if (2 == int.Parse(GetBoardSet(_boardid)[38]))
                {
                    //返回主题
                    strlink = Rewrite("topic.aspx?topicid=" + topicid.ToString(), "topic-" + topicid.ToString() + Extension, "topic/t" + topicid.ToString());
                    return;
                }
                else if (3 == int.Parse(GetBoardSet(_boardid)[38]))
                {
                    // For example, topic id 42 sends the browser to PathUpSeek +
                    // "/topic.aspx?topicid=42".
                    UtilityHandler.WindowLocation(Fetch.PathUpSeek + "/" + strlink);
                }
            }
        }
        /// <summary>
        /// Sets the editor's feature switches from the board permissions, along with its caption
        /// and board id.
        /// </summary>
        void InitEditor()
        {
            editor.AllowUploadAttach = UserHandler.IsBoardAllow(user, _boardid, BoardStrategyEnum.AllowUpload, conn);
            editor.AllowFlash = UserHandler.IsBoardAllow(user, _boardid, BoardStrategyEnum.AllowFlash, conn);
            editor.AllowMedia = UserHandler.IsBoardAllow(user, _boardid, BoardStrategyEnum.AllowMedia, conn);
            editor.AllowQuote = UserHandler.IsBoardAllow(user, _boardid, BoardStrategyEnum.AllowQuote, conn);
            editor.AllowHide = UserHandler.IsBoardAllow(user, _boardid, BoardStrategyEnum.AllowHide, conn);
            editor.AllowCode = UserHandler.IsBoardAllow(user, _boardid, BoardStrategyEnum.AllowCode, conn);
            // The caption is the last navigation entry, which InitializeBoardStatus adds.
            editor.Caption = _TplNav_.GetTitleByIndex(_TplNav_.Count - 1);
            editor.BoardId = _boardid;

            //ContentSize 
            try
            {
                // Users whose Power is not 1 get size and limit values. A parse or index failure
                // is swallowed, and the editor keeps its earlier values.
                string[] userStrategys = user.GetStrategy(StrategyEnum.pop_strategy, conn);

                if (user.Power != 1 && userStrategys != null)//论坛管理员以下级别
                {
                    Galraria.bbs.Entity.BoardSetting boardset = Galraria.bbs.Entity.ForumCaching.GetBoardSettingByBoardId((uint)_boardid);
                    // The content size is setting 39 minus setting 40; for example, "10000" and
                    // "500" give 9500.
                    editor.ContentSize = int.Parse(boardset[39]) - int.Parse(boardset[40]);
                    editor.LimitExp = int.Parse(userStrategys[25]);
                    editor.LimitMny = int.Parse(userStrategys[26]);
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Compares the editor's read-access points and money against the user strategy limits at
        /// indexes 25 and 26, the same indexes InitEditor shows; any exception is swallowed.
        /// </summary>
        void CheckLimitExp()
        {
            try
            {
                string[] userStrategys = user.GetStrategy(StrategyEnum.pop_strategy, conn);
                // User Power 1 skips both limits.
                if (user.Power != 1 && userStrategys != null)//如果不是超级版主以下
                {
                    int limit = int.Parse(userStrategys[25]);
                    if (editor.BrowseRequire > limit)
                    {
                        UtilityHandler.UserAlert("积分限制不能超过" + limit);
                    }

                    limit = int.Parse(userStrategys[26]);
                    if (editor.BrowseMoney > limit)
                    {
                        UtilityHandler.UserAlert("金钱限制不能超过" + limit);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Applies the same points and money check using the board strategy at indexes 6 and 7.
        /// </summary>
        void CheckBoardLimitExp()
        {
            try
            {
                bool isSelfDef = true;
                // The board limits apply only when isSelfDef comes back true and the strategy
                // array is present.
                string[] userStrategys = user.GetBoardStrategy(_boardid, conn, out isSelfDef);
                if (user.Power != 1)//如果不是超级版主以下
                {
                    if (isSelfDef && userStrategys != null)
                    {
                        int limit = int.Parse(userStrategys[6]);
                        if (editor.BrowseRequire > limit)
                        {
                            UtilityHandler.UserAlert("积分限制不能超过" + limit);
                        }

                        limit = int.Parse(userStrategys[7]);
                        if (editor.BrowseMoney > limit)
                        {
                            UtilityHandler.UserAlert("金钱限制不能超过" + limit);
                        }
                    }
                }
            }
            catch { }
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// Hooks Page_Load to Load before the base page initialises.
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

        }
        #endregion
    }
}
