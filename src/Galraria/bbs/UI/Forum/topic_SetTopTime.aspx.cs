/*
 * Lets a moderator mark one or more topics as topped ("top") or globally topped ("topall") with an
 * expiry time. OnInit reads the posted bid, tid, endtime and token and loads the user's limits for
 * that board. When the page is first shown, GetData finds the board shared by the topic list, and
 * a token is built from the board and topic ids. On submit, Page_Load checks the topic list, the
 * token and the expiry. SetDetail then hands off to setTopOrTopAll, which sets the flag on each
 * topic, logs the change, rebuilds the index and saves the expiry.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
    public partial class topic_SetTopTime : Kernel.Main
    {
        /// <summary>
        /// _topicid标题ID
        /// </summary>
        private string _topicid;
        /// <summary>
        /// 类别
        /// </summary>
        private string maction;
        /// <summary>
        /// 类别
        /// </summary>
        protected string action
        {
            get { return maction; }
            set { maction = value; }
        }

        /// <summary>
        /// 版面ID
        /// </summary>
        private string mBid;
        /// <summary>
        /// 版面ID
        /// </summary>
        protected string Bid
        {
            get
            {
                // A missing or empty board id becomes "0", so callers that use uint.Parse(Bid) get
                // board 0 instead of a parse error.
                if (String.Empty == mBid || mBid == null)
                {
                    mBid = "0";
                }
                return mBid;
            }
        }

        /// <summary>
        /// 主题ID
        /// </summary>
        private string mTid;
        /// <summary>
        /// 主题ID
        /// </summary>
        protected string Tid
        {
            get { return mTid; }
        }

        /// <summary>
        /// Token
        /// </summary>
        private string mToken;
        /// <summary>
        /// Token
        /// </summary>
        protected string Token
        {
            get { return mToken; }
        }
        /// <summary>
        /// 置顶到期时间
        /// </summary>
        private string mEndtime;

        /// <summary>
        /// 构造函数
        /// </summary>
        public topic_SetTopTime()
        {
            // Comma-separated topic ids posted by the list page; GetData puts them directly into
            // an IN clause once they pass IsNumberList.
            _topicid = Get("topicid", CheckGetEnum.Post);
        }

        /// <summary>
        /// 查询并取得数据
        /// </summary>
        private void GetData()
        {
            if (!Text.IsNumberList(_topicid))
            {
                Prompt("参数错误!");
            }
            int boardid_ = -1;
            // Joins each listed topic with its board and skips deleted topics, so only live topics
            // take part in the board check below.
            string sql = "select " + TablePrefix + "topic.PostUserName as name, " + TablePrefix + "topic.boardid, " + TablePrefix + "board.BoardType as boardname, " + TablePrefix + "board.BoardMaster as admins, " + TablePrefix + "topic.Child as replies from " + TablePrefix + "topic inner join " + TablePrefix + "board on " + TablePrefix + "topic.boardid = " + TablePrefix + "board.boardid where " + TablePrefix + "topic.topicid in (" + _topicid + ") and " + TablePrefix + "topic.isdelete=0";
            IDataReader dr = conn.GetReader(sql);
            int _boardid = 0;
            while (dr.Read())
            {
                if (_boardid == 0)
                {
                    _boardid = (int)dr["boardid"];
                }
                // boardid_ starts at -1, so the first row only records its board. A later row from
                // a different board stops the operation. For example, topics 5 and 9 in board 3
                // give Bid "3", but boards 3 and 4 are rejected on the second row.
                if (boardid_ != (int)dr["boardid"])
                {
                    if (boardid_ != -1)
                    {
                        // The reader is closed before prompting, so the connection is released on
                        // this early exit.
                        dr.Close();
                        Prompt("多个主题来源不属于同一版面，使权限分配紊乱，因此操作已被取消。");
                    }
                    boardid_ = (int)dr["boardid"];
                    mBid = dr["boardid"].ToString();
                    mTid = _topicid;

                }
            }
        }


        /// <summary>
        /// 设置相应的置顶操作
        /// </summary>
        private void SetDetail()
        {
            if (action == "top")
            {//判断是置顶
                // Each action checks its own limit on the current board before any update runs;
                // setTopOrTopAll checks the matching limit again.
                user.GetUserLimit(uint.Parse(Bid), (int)Limits.置顶帖子);
                setTopOrTopAll();
            }
            else if (action == "topall")
            {//判断是总置顶
                user.GetUserLimit(uint.Parse(Bid), (int)Limits.移动帖子);
                setTopOrTopAll();
            }
            else
            {
                Prompt("没有指定操作。");
            }

        }

        /// <summary>
        /// 操作
        /// </summary>
        private void setTopOrTopAll()
        {
            string[] dbarr = new string[2] { "top", "topall" }; //数组，置顶和总置顶
            string[] actarr = new string[2] { "置顶", "总置顶" }; //数组，置顶和总置顶

            int[] _intarr = new int[2] { (int)Limits.置顶帖子, (int)Limits.移动帖子 };
            int count = 0;
            string msg = string.Empty; //置顶或总置顶操作
            for (int i = 0; i < dbarr.Length; i++)
            {
                // The index i ties the action to its column suffix, its label and its limit. For
                // "topall", i is 1, so the column is istopall, the label is 总置顶 and the limit is
                // 移动帖子.
                if (dbarr[i].ToString() == action)
                {
                    user.GetUserLimit(uint.Parse(Bid), _intarr[i]);
                    msg = actarr[i]; //置顶或总置顶

                    DataTable dt = conn.GetDataTable("select topicid, postusername from " + TablePrefix + "topic where topicid in (" + Tid + ")");
                    int Lcount = dt.Rows.Count;

                    if (Lcount <= 0)
                    {
                        Prompt("没有要操作的数据。");
                    }
                    for (int j = 0; j < Lcount; j++)
                    { //循环置顶或总置顶执行SQL语句
                        // count adds up the rows each update reports, so the final message shows
                        // how many topics were actually changed.
                        count += conn.Execute("update " + TablePrefix + "topic set is" + dbarr[i] + "=1 where topicid=" + dt.Rows[j]["topicid"].ToString());

                        Kernel.Action experienceAction = Kernel.Action.NewTopic;
                        // Experience stays NewTopic for "topall", so the next check skips the
                        // award. Only a plain top credits extra experience to the topic's author.
                        if (this.action == "top")
                        {
                            experienceAction = Kernel.Action.Top;
                        }
                        if (experienceAction != Kernel.Action.NewTopic)
                        {
                            Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(experienceAction, new Galraria.bbs.Entity.User(dt.Rows[j]["postusername"].ToString(), this.conn), this.conn, user.UserBaseStrategy);
                        }
                    }
                    if (msg.Trim() != string.Empty && (msg.Trim() == "置顶" || msg.Trim() == "总置顶"))
                    {
                        // 写入日志
                        Handlers.UtilityHandler.InsertLog("操作成功！有" + count + "个主题被" + msg + "，谢谢维护。", user.Name, 2, conn, "password", user.UserID, int.Parse(Bid));
                    }
                }
            }
            #region 重新生成全文索引
            // Tid is checked again before it is split, because each part must parse as uint for
            // the index update.
            if (!Text.IsNumberList(Tid))
            {
                this.Prompt("参数错误");
            }
            string[] topicids = Tid.Split(',');
            if (topicids != null && topicids.Length > 0)
            {
                uint[] ids = new uint[topicids.Length];
                for (int i = 0; i < ids.Length && i < topicids.Length; i++)
                {
                    ids[i] = uint.Parse(topicids[i]);
                }
                Entity.TopicIndexManager.UpdateIndex(conn, TablePrefix, ids);
                // The expiry goes into the topped index only after UpdateIndex, so the rows for
                // these topics get the expiry that was posted, or "0" when none was given.
                conn.ExecuteNonQuery("update " + TablePrefix + "topic_index_topped set enddatetime='" + Text.SqlEncode(mEndtime) + "' where topicid in(" + Text.SqlEncode(Tid) + ")");
            }
            #endregion
            // Rewrite receives the query-string, extension and folder forms of the same board
            // link; it is used both as the link text and as the target.
            Handlers.UtilityHandler.Prompt("操作成功！有" + count + "个主题被" + msg + "，谢谢维护。", null, "返回帖子列表," + Rewrite("board.aspx?boardid=" + Bid, "board-" + Bid + Extension, "board/b" + Bid)
                , Rewrite("board.aspx?boardid=" + Bid, "board-" + Bid + Extension, "board/b" + Bid), false, "", true);
        }

        /// <summary>
        /// 设置发帖时的隐藏表单
        /// </summary>
        /// <returns></returns>
        private string GenerateHiddenInputToken()
        {
            // The token is a hash of a fixed prefix plus the board and topic ids. Changing bid or
            // tid in the form therefore makes CheckHiddenInputToken fail.
            string s = "TOKEN_SALT_PLACEHOLDER";

            s += mBid;
            s += mTid;

            return Text.GenerateToken(s);
        }

        /// <summary>
        /// 判断隐藏表单
        /// </summary>
        private void CheckHiddenInputToken()
        {
            string s = GenerateHiddenInputToken();
            // mToken holds the posted token from OnInit, so this compares it with a fresh hash of
            // the posted bid and tid.
            if (s != mToken)
            {
                Prompt("请勿非法篡改HTML隐藏表单控件 !");
            }
        }
        /// <summary>
        /// 判断时间是否定
        /// </summary>
        /// <param name="mDateTime">参数1</param>
        /// <param name="mFromDate">参数2</param>
        /// <returns></returns>
        public bool Det(DateTime mDateTime, string mFromDate)
        {
            try
            {
                // The "g" format drops seconds before the compare. At 10:30:45 with an expiry of
                // 10:00, the difference is 1800 seconds, so the method returns true and the expiry
                // is rejected as past.
                if ((DateTime.Parse(mDateTime.ToString("g")) - DateTime.Parse(mFromDate)).TotalSeconds > 0)
                {
                    return true;
                }
                return false;
            }
            catch
            {
                // A string that DateTime.Parse cannot read ends up here and gives false after the
                // prompt.
                this.Prompt("错误的时间格式，无法正常转换：-" + mFromDate + "-");
                return false;
            }
        }
        #region Web 窗体设计器生成的代码
        /// <summary>
        /// 加载页面
        /// </summary>
        /// <param name="sender">sender参数</param> 
        /// <param name="e">e参数</param>
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Any value other than "1" in do_action is treated as the first display of the form,
            // not a submit.
            if ("1" != Post("do_action"))
            {
                //从数据库获取数据
                GetData();
                //本次生成一个特征字符串存于 mToken 属性
                mToken = GenerateHiddenInputToken();
            }
            else
            {
                //处理提交的置顶表单数据
                action = Post("action");
                if (!Text.IsNumberList(Tid))
                {
                    Prompt("参数错误!");
                }
                //判断特征字符串
                CheckHiddenInputToken();
                // An empty expiry is turned into "0", so both forms store the same value in
                // enddatetime.
                if (mEndtime == "" || mEndtime == "0")
                {
                    mEndtime = "0";
                }
                else if (mEndtime == null || (mEndtime != "" && !IsDate(mEndtime)))
                {
                    Prompt("错误的参数：置顶到期时间。");
                }
                else if (Det(DateTime.Now, mEndtime))
                {
                    Prompt("置顶到期时间时间要晚于当前时间。");
                }
                SetDetail();
            }
            this._TplHeader_.HtmlTitle = "设置贴子置顶到期时间";
            Finish();
        }

        /// <summary>
        /// base.OnInit runs first, and the posted values are read before Page_Load uses them.
        /// InitUserLimit needs a numeric bid, or the board-0 fallback from Bid.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
            mBid = Post("bid");
            mTid = Post("tid");
            mEndtime = Post("endtime");
            mToken = Post("token");
            user.InitUserLimit(uint.Parse(Bid));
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
