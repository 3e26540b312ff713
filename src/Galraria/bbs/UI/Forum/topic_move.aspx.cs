/*
 * Moves one or more topics to another board in two steps. The first request loads the topics and
 * computes a token from the old board id, title and reply count. The page renders these values as
 * hidden fields. The confirming post (do_action=1) sends them back. The token is recomputed from
 * the posted values and must match. GetData then rereads the database. SaveData changes the
 * topics' board, adjusts both boards' counters and last-topic details, clears index caches, writes
 * a log entry and rebuilds the search index for the moved ids.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;


namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// 转移主题页面的代码隐藏类
    /// </summary>
    public partial class topic_move : Kernel.Main
    {
        /// <summary>
        /// Comes from the posted topicid field. It holds either one id or a comma-separated list.
        /// </summary>
        private string _idList;
        private string mOldBoardId;     // 要转移主题原来所在的版面 ID
        private string mTitle;          // 要转移主题的标题
        private string mReplies;        // 要转移主题的回复数
        private string mToken;          // 服务器端生成的隐藏输入控件里的特征字符串

        /// <summary>
        /// 构造函数
        /// </summary>
        public topic_move()
        {
            _idList = Get("topicid", CheckGetEnum.Post);
            if (_idList == "")
            {
                // 没有 Get 到任何 ID
                Prompt("没有传入参数");
            }
        }


        /// <summary>
        /// 要转移主题原来所在的版面 ID
        /// </summary>
        protected string OldBoardId
        {
            get { return mOldBoardId; }
        }

        /// <summary>
        /// 要转移主题的标题
        /// </summary>
        protected string Title
        {
            get { return mTitle; }
        }

        /// <summary>
        /// 要转移主题的帖子数
        /// </summary>
        protected string Replies
        {
            get { return mReplies; }
        }

        /// <summary>
        /// 服务器端生成的隐藏输入控件里的特征字符串
        /// </summary>
        protected string Token
        {
            get { return mToken; }
        }


        /// <summary>
        /// 从数据库获取要转移的主题及相应主题原来所在版面到 mOldBoardId, mTitle, mReplies 等
        /// </summary>
        private void GetData()
        {
            if (!Text.IsNumberList(_idList))
            {
                Prompt("错误的参数：" + _idList);
            }
            // The id list is spliced into the IN clause, so it must pass the number-list check
            // above first.
            string sql = "select " + TablePrefix + "topic.title, " + TablePrefix + "topic.boardid, " + TablePrefix + "board.boardtype, " + TablePrefix + "board.BoardMaster, " + TablePrefix + "topic.Child from " + TablePrefix + "topic inner join " + TablePrefix + "board on " + TablePrefix + "topic.boardid = " + TablePrefix + "board.boardid where " + TablePrefix + "topic.topicid in (" + _idList + ")";
            IDataReader dr = conn.GetReader(sql);

            // -1 means no row has been read yet. It stays -1 when none of the ids match.
            mOldBoardId = "-1";
            int iPostNum = 0;
            bool isOneId = IsNumeric(_idList);

            while (dr.Read())
            {
                // Every topic must come from the same board, because the permission check below
                // covers only one board.
                if (mOldBoardId != "-1")
                {
                    if (mOldBoardId != dr.GetInt32(1).ToString())
                    {
                        dr.Close();
                        Prompt("多个主题来源不属于同一版面，使权限分配紊乱，因此操作已被取消。");
                    }
                }

                mOldBoardId = dr.GetInt32(1).ToString();
                // 只有传入 ID 是一个 ID，返回的为单个数据时，才获得 mTitle, mReplies
                // 传入 IDs , 即 _idList 中是多个 ID 时，页面隐藏表单不接收具体标题与回复数
                if (isOneId)
                {
                    mTitle = dr.GetString(0);
                }
                else if (mTitle != null && mTitle.Length == 0)
                {
                    mTitle = dr.GetString(0);
                }

                // Child is added up as the reply count. For ids 5 and 9 with 3 and 4 replies,
                // mReplies becomes 7.
                iPostNum += dr.GetInt32(4);
            }

            dr.Close();

            if (mOldBoardId == "-1") {
                Prompt("没有找到任何主题，请返回。");
            }

            mReplies = iPostNum.ToString();

            // Checks the user's move permission on the source board.
            user.GetUserLimit(uint.Parse(mOldBoardId), (int)Limits.转移主题);
            InitBoardNavBy(Convert.ToInt32(mOldBoardId), true);

            // 只有传入 ID 是一个 ID，返回的为单个数据时，才用 mTitle 设置页面标题。
            if (IsNumeric(_idList))
            {
                _TplHeader_.HtmlTitle = "转移主题:    " + mTitle;
				_TplNav_.Add(_TplHeader_.HtmlTitle, Rewrite("topic.aspx?topicid=" + _idList, "topic-" + _idList + Extension));
            }
            else
            {
                _TplHeader_.HtmlTitle = "同时转移多个主题";
				_TplNav_.Add("同时转移多个主题", null);
            }
        }

        /// <summary>
        /// 为目标转移服务的页面处理部分
        /// </summary>
        /// <remarks>
        /// 先对传入参数、表单进行安全性判断，
        /// 再根据页面表单提交的数据操作数据库，
        /// 最后更新相应的数据缓存，提示转移成功。
        /// </remarks>
        private void SaveData()
        {
            if (!IsNumeric(Post("new_boardid")))
            {
                Prompt("请选择要移至的具体版面，不要选择版面分区");
            }
            int iNewBoardId = int.Parse(Post("new_boardid"));
            // Rejects 0, -1 and the source board itself.
            if (iNewBoardId == -1 || iNewBoardId == 0 || iNewBoardId.ToString() == mOldBoardId)
            {
                Prompt("转移失败，你选择了这个主题原来所在的版面。");
            }

            if (!Text.IsNumberList (_idList)) {
                Prompt("错误的参数：" + _idList);
            }

            string sql = "update " + TablePrefix + "topic set boardid=" + iNewBoardId.ToString() + " where topicid in (" + Text.SqlEncode(_idList) + ")";
            // The affected row count is used as the number of topics moved, and it drives every
            // counter below.
            int iMoved = conn.Execute(sql);     // 得到移动的主题数

            // 更改原版面的最后发表帖子资料, 计算原版面帖子数
            DateTime beforeTime = DateTime.Now;
            // These are the defaults used if the source board has no topics left: last time now
            // minus one day, last id 0 and empty names.
            beforeTime = beforeTime.AddDays(-1.0);
            string sBeforeTime = beforeTime.ToString("G");
            string lastTopicID = "0"; string lastTopicName = ""; string lastTopicUser = "";
            IDataReader dr = conn.GetReader("select top 1 topicid, PostUserName, title, lastreplyuser, LastPostTime from " + TablePrefix + "topic where boardid=" + int.Parse(mOldBoardId) + " and isdelete=0 order by LastPostTime desc");
            if (dr.Read())
            {
                lastTopicID = dr["topicid"].ToString();
                lastTopicName = dr["title"].ToString();
                lastTopicUser = dr["lastreplyuser"].ToString();
                // Falls back to the topic's author when the topic has no last replier.
                if (lastTopicUser == string.Empty)
                    lastTopicUser = dr["PostUserName"].ToString();
                sBeforeTime = dr["LastPostTime"].ToString();
            }
            dr.Close();

            // With 2 topics and 7 replies, TopicNum drops by 2, PostNum by 7 and TodayNum by 9.
            // This happens whether or not the posts are from today.
            int iTodayNum = iMoved + int.Parse(mReplies);
            conn.Execute("update " + TablePrefix + "board set TopicNum=TopicNum-" + iMoved.ToString() + ", PostNum=PostNum-" + Text.SqlEncode(mReplies) + ", TodayNum=TodayNum-" + iTodayNum + ", lasttopicid=" + Text.SqlEncode(lastTopicID) + ", lasttopictitle='" + SqlEncode(lastTopicName) + "', lasttopicuser='" + Text.SqlEncode(lastTopicUser) + "', lasttopictime='" + Text.SqlEncode(sBeforeTime) + "' where boardid=" + int.Parse(mOldBoardId));

            // 根据目标转入版面的现有数据，计算最后发表帖子资料和目标版面帖子数
            dr = conn.GetReader("Select top 1 topicid, PostUserName, title, lastreplyuser, LastPostTime from " + TablePrefix + "topic where boardid=" + iNewBoardId.ToString() + " and isdelete=0 order by LastPostTime desc");
            if (dr.Read())
            {
                lastTopicID = dr["topicid"].ToString();
                lastTopicName = dr["title"].ToString();
                lastTopicUser = dr["lastreplyuser"].ToString();
                if (lastTopicUser == string.Empty)
                    lastTopicUser = dr["PostUserName"].ToString();
                sBeforeTime = dr["LastPostTime"].ToString();
            }
            dr.Close();

            // Adds back the same amounts that were taken from the source board.
            conn.Execute("update " + TablePrefix + "board set TopicNum=TopicNum+" + iMoved.ToString() + ", PostNum=PostNum+" + int.Parse(mReplies) + ", TodayNum=TodayNum+" + iTodayNum + ", lasttopicid=" + int.Parse(lastTopicID) + ", lasttopictitle='" + SqlEncode(lastTopicName) + "', lasttopicuser='" + Text.SqlEncode(lastTopicUser) + "', lasttopictime='" + Text.SqlEncode(sBeforeTime) + "' where boardid=" + iNewBoardId.ToString());

            // 删除原来首页相关缓存，重算之.
            Caching.Remove("Index_BoardList");
            Caching.Remove("ToppedTopics");

            // 管理日志
            if (iMoved == 1)
            {
                Handlers.UtilityHandler.InsertLog("转移主题《" + Left(mTitle, 48, false) + "》", user.Name, 1, conn, "password", user.UserID, int.Parse(mOldBoardId));
            }
            else
            {
                Handlers.UtilityHandler.InsertLog("转移《" + Left(mTitle, 40, false) + "》等" + iMoved + "个主题", user.Name, 1, conn, "password", user.UserID, int.Parse(mOldBoardId));		// 请以 iMoved 为主 , mTitle, mReplies 只是其中之一的标题、回复数 :)
            }

            // Every id in the list is parsed as unsigned and reindexed together. A single id is
            // parsed on its own.
            if (_idList.IndexOf(",") != -1)
            {
                //有逗号就进行分割重新生成全文索引
                string[] topicids = _idList.Split(',');
                if (topicids != null && topicids.Length > 0)
                {
                    uint[] ids = new uint[topicids.Length];
                    for (int i = 0; i < ids.Length && i < topicids.Length; i++)
                    {
                        ids[i] = uint.Parse(topicids[i]);
                    }
                    Entity.TopicIndexManager.UpdateIndex(conn, TablePrefix, ids);
                }
            }
            else
            {
                Entity.TopicIndexManager.UpdateIndex(conn, TablePrefix, new uint[] { uint.Parse(_idList) });
            }

            // Offers links to both the new board and the old one.
            Prompt(
                "操作完成，帖子已经转移成功",
                "操作完成",
                "转到此帖所在的新版面," + Rewrite("board.aspx?boardid=" + iNewBoardId, "board-" + iNewBoardId + Extension) + "|转到此帖所在的原来版面," + Rewrite("board.aspx?boardid=" + mOldBoardId, "board-" + mOldBoardId + Extension),
                null,
                false
            );
        }

        /// <summary>
        /// 为生成特征字符串并存储到隐藏表单而服务
        /// </summary>
        /// <remarks>
        /// 生成特征字符串：
        /// 采用原来版面ID, 转移主题的标题和回复数三方面。
        /// </remarks>
        /// <returns>
        /// GenerateToken 特征字符串，以存储到服务器端生成的隐藏输入控件 Token 属性
        /// </returns>
        private string GenerateHiddenInputToken()
        {
            // Builds the token source from a fixed prefix, the old board id, the title and the
            // reply count. A change to any of them makes the token differ.
            string s = "TOKEN_SALT_PLACEHOLDER";

            s += mOldBoardId;
            s += mTitle;
            s += mReplies;

            return Text.GenerateToken(s);
        }

        /// <summary>
        /// 为判断特征字符串，以检验提交的表单而服务
        /// </summary>
        private void CheckHiddenInputToken()
        {
            // Recomputes the token from the posted values. Any hidden field edited since the first
            // request causes a mismatch.
            string s = GenerateHiddenInputToken();
            if (s != mToken)
            {
                Prompt("请勿非法篡改HTML隐藏表单控件 !");
            }
        }


        private void Page_Load(object sender, System.EventArgs e)
        {
            // Only a form with do_action=1 takes the saving path. Every other request only loads
            // data and renders the confirmation.
            if (Request.Form["do_action"] != "1")
            {
                /* 若不是传递确认提交转移主题的表单，则从数据库获取数据 */
                GetData();
                mToken = GenerateHiddenInputToken();    // 本次生成一个特征字符串存于 mToken 属性,其对应上面的 <input... /> 标签
            }
            else
            {
                /* 处理传递确认提交转移主题的表单数据 */
                // 目前转移主题的表单只使用了按行隐藏传递 'oldboardid', 'boardid', 'title', 'replies', 'token' ...
                mOldBoardId = Post("oldboardid");
                mTitle = Post("title");
                mReplies = Post("replies");
                mToken = Post("token");

                // The token is checked against the posted values before GetData replaces the board
                // id and reply count with database values.
                CheckHiddenInputToken();            // 判断特征字符串
                GetData();                          // 从数据库重新获取版面、回复数并检查转移权限

                GetBoardSettings(uint.Parse(mOldBoardId), "isRead");

                SaveData();
            }

            Finish();
        }
        

        #region Web 窗体设计器生成的代码

        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {    
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion

    }
}
