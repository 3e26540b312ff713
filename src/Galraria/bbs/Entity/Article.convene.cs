/*
 * Part of Article: saving an edited reply, loading board posting limits, checking warning words
 * and post timing, plus the nested convene class for community activities. convene.AddNew
 * validates the form values, then writes the topic, its first post, board and user counters and
 * the activity row, and updates statistics, the topic index and the topped end time. The remaining
 * convene methods read activities, record user sign-ups, and delete or approve sign-ups; approval
 * sends each user a message. Input that fails a check goes to UtilityHandler.UserAlert or Prompt.
 */
using System;
using System.Data;
using System.Resources;
using System.Drawing;


using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.UI.Forum;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.Entity
{
    public partial class Article
    {
        /// <summary>
        /// 保存回复的修改
        /// </summary>
        public void SaveAsReplyModification(long afterMinutes, Connection conn, groupstrategy UserBaseStrategy, CheckBoard cheBoar, User user, ref string mBackMsg, uint audit_settings_id)
        {
            // Board limits are loaded into the article's fields before the content steps that
            // follow.
            InitBoardSet(conn, UserBaseStrategy, (uint)_boardid);
            RequireContent();
            AppendDroppedAttachMark(conn, UserBaseStrategy);
            AppendReeditedMark(afterMinutes);
            // Convert.ToString turns a missing scalar into "", so a topic without a post table
            // falls back to _currentposttable. The reply is then updated in that table. When
            // _attachids holds a list, its uploads are tied to the board, topic and reply; "-1" is
            // appended to both the check and the IN list, so the list must end with a comma. For
            // example, "12,13," becomes "12,13,-1".
            string postTable = Convert.ToString(conn.GetScalar("SELECT posttable FROM " + Fetch.TablePrefix + "topic WHERE topicid=@TopicId", new IDbDataParameter[] { conn.CreateParameter("@TopicId", DbType.Int32, _topicid) }));
            if (postTable == null || postTable.Length == 0)
            {
                postTable = _currentposttable;
            }

            //更新回复
            conn.Execute("update " + postTable + " set Body='" + Text.SqlEncode(_content) + "', usingtag=" + UsingTag + ", isformat=" + ((_formatContent) ? "1" : "0") + " where AnnounceID=" + _replyid);

            //更新附件信息
            if (_attachids != null && _attachids != string.Empty && _attachids != "-1" && Text.IsNumberList(_attachids + "-1"))
                conn.Execute("update " + Fetch.TablePrefix + "upfile set F_BoardID=" + _boardid + ", topicid=" + _topicid + ", F_AnnounceID=" + _replyid + " where F_ID in (" + _attachids + "-1)");

            // Unlike AddNew, which passes the topic id, post id and 1, this passes topic id 0, the
            // reply id and 2. Any message comes back through mBackMsg.
            cheBoar.CheckUserGroup(conn, UserBaseStrategy, user.RoleId, user, 0, (uint)_replyid, 2, _content, ref mBackMsg, audit_settings_id);
            PostedKeyEvent();
        }

        /// <summary>
        /// When a strategy is given, entries 27 and 28 supply the post and reply maximum lengths;
        /// Int32.Parse throws if they are not integers.
        /// </summary>
        private void InitBoardSet(Connection conn, groupstrategy UserBaseStrategy, uint boardid)
        {
            BoardSetting bs = ForumCaching.GetBoardSettingByBoardId(boardid);
            if (UserBaseStrategy != null)
            {
                postMaxLen = Int32.Parse(UserBaseStrategy.UserRole_pop_strategy[27]);
                rePleyMaxLen = Int32.Parse(UserBaseStrategy.UserRole_pop_strategy[28]);
            }
            // With no board setting, the defaults are content between 4 and 1048576, title 50, no
            // warning words and no post interval.
            if (bs == null)
            {
                //使用默认板块值
                _contentminilength = 4;
                _contentmaxlength = 1048576;
                _titlelength = 50;
                _warnwords = null;
                _PostInterval = 0;
                return;
            }
            // Board setting entries 37, 39, 40 and 41 hold title length, content max, content min
            // and post interval, and entry 36 holds the '|'-separated warning words.
            _titlelength = Int32.Parse(bs[37]);
            _contentmaxlength = Int32.Parse(bs[39]);
            _contentminilength = Int32.Parse(bs[40]);
            _warnwords = bs[36].ToString().Split('|');
            _PostInterval = Int32.Parse(bs[41]);
        }
        #region Check Warn Words and Image And Length Method
        /// <summary>
        /// Returns the first listed warning word found in the text, or "" when none match or there
        /// is no list.
        /// </summary>
        private string IsWarnwords(string Text)
        {
            if (_warnwords != null)
            {
                for (int i = 0; i < _warnwords.Length; i++)
                {
                    if (-1 != Text.IndexOf(_warnwords[i].ToString(), 0))
                    {
                        return _warnwords[i].ToString();
                    }
                }
            }
            return "";
        }

        #endregion

        public static void PostCheckTime(Connection conn, User user, int showmodule, int mPostInterval)
        {
            // Current time and last post time come from the database in one query, so both use the
            // database clock.
            DataTable dtTime = conn.GetDataTable("select top 1 " + conn.DbDateFunc + " as curtime , lastposttime from " + Fetch.TablePrefix + "user where userid=" + user.UserID);
            // A null or DBNull last post time cannot be measured. When showmodule is 1 the message
            // goes to UserAlert; otherwise it goes to Prompt.
            if (dtTime.Rows[0]["lastposttime"] == null || Convert.IsDBNull(dtTime.Rows[0]["lastposttime"]))
            {
                if (1 == showmodule)
                {
                    UtilityHandler.UserAlert("错误的参数，发帖时间无法判断。");
                }
                else
                {
                    UtilityHandler.Prompt("错误的参数，发帖时间无法判断。");
                }
                return;
            }
            TimeSpan span = DateTime.Parse(dtTime.Rows[0]["curtime"].ToString()) - DateTime.Parse(dtTime.Rows[0]["lastposttime"].ToString());
            // For example, with a 30-second interval and a last post 12 seconds ago, 12 < 30 and
            // the user is told they are posting too fast.
            if (span.TotalSeconds < mPostInterval)
            {
                if (1 == showmodule)
                {
                    UtilityHandler.UserAlert("对不起，您发帖太快了，当前的发帖时间间隔为：" + mPostInterval + "秒");
                }
                else
                {
                    UtilityHandler.UserAlert("对不起，您发帖太快了，当前的发帖时间间隔为：" + mPostInterval + "秒");
                }
                return;
            }
        }

        private void PostedKeyEvent()
        {
        }

        /// <summary>
        /// 社区活动
        /// </summary>
        public partial class convene
        {
            /// <summary>
            /// AddNew reads the article given to the second constructor. The query and management
            /// methods do not use it.
            /// </summary>
            private Article article;
            protected UbbCode ubb = null;
            public convene()
            { }

            /// <summary>
            /// 判断字符串是否转换为日期
            /// </summary>
            protected bool IsDate(string value)
            {
                // Parsing follows the current culture; any parse failure gives false.
                try
                {
                    DateTime.Parse(value);
                }
                catch
                {
                    return false;
                }
                return true;
            }

            public convene(Article article)
            {
                this.article = article;
            }

            /// <summary>
            /// 发布(添加)社区活动
            /// </summary>
            /// <param name="className">活动类别</param>
            /// <param name="start_time_from">活动开始时间</param>
            /// <param name="start_time_to">活动结束时间</param>
            public void AddNew(CheckBoard cheBoar, User user, Connection conn, object className, object start_time_from, object start_time_to, object expiration, object sex, object place, object address, object dimensions, object payment, object activitytime, object start_time_from_1, ref string mBackMsg, int titlecolor, int istop, int istopall, int isclassical, int LockTopic, groupstrategy UserBaseStrategy, string endtime, uint audit_settings_id)
            {
                // activitytime "0" means a single start date, and "1" means a range.
                if (activitytime == null)
                {
                    UtilityHandler.UserAlert("错误的参数：活动开始时间。");
                }
                UbbCode uu = new UbbCode();
                ///检测活动时间
                if ("0" == activitytime.ToString())
                {
                    if (start_time_from == null || !IsDate(start_time_from.ToString()))
                    {
                        UtilityHandler.UserAlert("错误的参数：活动开始时间。");
                    }
                    // In single mode, start_time_to and start_time_from_1 are cleared, so the
                    // stored start_time_to is empty.
                    start_time_to = null;
                    start_time_from_1 = null;
                }
                else if ("1" == activitytime.ToString())
                {
                    if (start_time_to == null || !IsDate(start_time_to.ToString()))
                    {
                        UtilityHandler.UserAlert("错误的参数：活动开始时间。");
                    }
                    if (start_time_from_1 == null || !IsDate(start_time_from_1.ToString()))
                    {
                        UtilityHandler.UserAlert("错误的参数：活动结束时间。");
                    }
                    // In range mode, start_time_to must be a date and start_time_from_1 must be a
                    // date, and start_time_from is then replaced by start_time_from_1. Det is then
                    // given start_time_to as a date and start_time_from as text.
                    start_time_from = start_time_from_1;
                    if (Det(DateTime.Parse(start_time_to.ToString()), start_time_from.ToString()))
                    {
                        UtilityHandler.UserAlert("活动结整时间经晚于活动开始时间。");
                    }
                }


                ///置顶
                if (istop == 1 || istopall == 1)
                {
                    // For topped topics, an empty or "0" endtime becomes "0". Any other value must
                    // parse as a date and is checked with Det against now.
                    if (endtime == "" || endtime == "0")
                    {
                        endtime = "0";
                    }
                    else if (endtime == null || (endtime != "" && !IsDate(endtime)))
                    {
                        UtilityHandler.UserAlert("错误的参数：置顶到期时间。");
                    }
                    else if (Det(DateTime.Now, endtime))
                    {
                        UtilityHandler.UserAlert("置顶到期时间时间要晚于当前时间。");
                    }
                }
                if (Det(DateTime.Now, expiration.ToString()))
                {
                    UtilityHandler.UserAlert("征集结束时间要晚于当前时间。");
                }
                if (className == null)
                {
                    UtilityHandler.UserAlert("错误的参数：活动类别");
                }
                if (expiration == null || !IsDate(expiration.ToString()))
                {
                    UtilityHandler.UserAlert("错误的参数：活动召集截止时间。");
                }
                // sex, dimensions and payment must pass RegExp.IsNumeric, because they go into the
                // activity insert without quotes.
                if (sex == null || !RegExp.IsNumeric(sex.ToString()))
                {
                    UtilityHandler.UserAlert("错误的参数。");
                }
                if (place == null)
                {
                    UtilityHandler.UserAlert("错误的参数：活动地点。");
                }
                if (address == null)
                {
                    UtilityHandler.UserAlert("错误的参数：活动所在城市。");
                }
                if (dimensions == null || !RegExp.IsNumeric(dimensions.ToString()))
                {
                    UtilityHandler.UserAlert("错误的参数：活动的规模，需要活动参与人数数值，例：30　人。");
                }
                if (payment == null || !RegExp.IsNumeric(payment.ToString()))
                {
                    UtilityHandler.UserAlert("错误的参数：用户原意支付的费用。");
                }

                topresetg tp = new topresetg();
                // A random title key is taken for the board and stored with the topic.
                string Titlekey = tp.GetRandomBoardTitleKey(conn, article.BoardId.ToString());

                //发布活动帖子
                string StrSql = "insert into " + Fetch.TablePrefix + "topic (titlecolor, istop, istopall, isclassical, LockTopic,class_label, boardid, Expression, PollID, PostUserName, PostUserID,title,  limitexp, [money], classid,posttable,attachtype,TitleKey) values (" + titlecolor + ", " + istop + ", " + istopall + ", " + isclassical + ", " + LockTopic + ", 2, " + article.BoardId + ", 0, 0, '" + Text.SqlEncode(article.Author) + "'," + article.AuthorID + ", '" + Text.SqlEncode(uu.FilterXSS(article.Title)) + "',  0, 0, 0,'" + Text.SqlEncode(article._currentposttable) + "','','" + Text.SqlEncode(uu.FilterXSS(Titlekey)) + "')";
                // The insert and SELECT CAST(SCOPE_IDENTITY() AS int) run in one batch, so the
                // scalar is the new topic's id, and TopicId is set from it.
                string sTopicID = Convert.ToString(conn.GetScalar(StrSql + ";SELECT CAST(SCOPE_IDENTITY() AS int)"));
                article.TopicId = Int32.Parse(sTopicID);

                //发布活动帖子一楼
                string PostID = Convert.ToString(conn.GetScalar("insert into " + article._currentposttable + " (isanonymous, Boardid, RootID, Body, UserName, PostUserID, ip, usingtag, isformat) values (" + article.AllowHiddenNamePost + "," + article._boardid + ", " + Int32.Parse(sTopicID.ToString()) + ", '" + Text.SqlEncode(uu.FilterXSS(article.Content)) + "', '" + Text.SqlEncode(article.Author) + "'," + article.AuthorID + ", '" + Text.SqlEncode(Fetch.UserIp) + "', -1, 0);SELECT CAST(SCOPE_IDENTITY() AS int)"));

                // The board's last-topic title gets the first 26 characters, with no ellipsis.
                string strshort = Text.Left(article.Title, 26, false);
                ///更新版面时间、用户发贴数量
                string StrSqlb = "", StrSqlu = "";
                // Access and SQL Server need different date syntax. In both forms, todaynum
                // compares the old lasttopictime with today: it restarts at 1 on a new day and
                // otherwise adds 1.
                if (conn.Provider == DbProviderEnum.MsAccess)
                {
                    StrSqlb = "update " + Fetch.TablePrefix + "board set lasttopicid=" + Int32.Parse(sTopicID.ToString()) + ", lasttopictitle='" + Text.SqlEncode(uu.FilterXSS(strshort)) + "', lasttopicuser='" + Text.SqlEncode(article.Author) + "', lasttopictime=Now(),topicnum=topicnum+1, topicnum_activity_convene=topicnum_activity_convene+1, todaynum = IIF(FORMAT(lasttopictime, 'yyyy-mm-dd') <> FORMAT(Now(), 'yyyy-mm-dd'), 1, todaynum + 1) where boardid=" + article.BoardId + "";
                }
                else
                {
                    StrSqlb = "update " + Fetch.TablePrefix + "board set lasttopicid=" + Int32.Parse(sTopicID.ToString()) + ", lasttopictitle='" + Text.SqlEncode(uu.FilterXSS(strshort)) + "', lasttopicuser='" + Text.SqlEncode(article.Author) + "', lasttopictime=getdate(),topicnum=topicnum+1, topicnum_activity_convene=topicnum_activity_convene+1, todaynum = (CASE WHEN CONVERT(char(10), lasttopictime, 10) <> CONVERT(char(10), GETDATE(), 10) THEN 1 ELSE todaynum + 1 END) where boardid=" + article.BoardId + "";
                }
                // The author's topic count goes up by one.
                StrSqlu = "update " + Fetch.TablePrefix + "user set UserTopic=UserTopic+1 where UserID=" + article.AuthorID + "";
                conn.Execute(StrSqlb);
                conn.Execute(StrSqlu);

                //插入活动数据
                string StrSql24 = "insert into " + Fetch.TablePrefix + "activity_convene(class,topicid,start_time_from,start_time_to,expiration,sex,place,address,dimensions,payment)values('" + Text.SqlEncode(uu.FilterXSS(className.ToString())) + "','" + Int32.Parse(sTopicID) + "','" + Text.SqlEncode(uu.FilterXSS(start_time_from.ToString())) + "', '" + (start_time_to == null ? "" : Text.SqlEncode(uu.FilterXSS(start_time_to.ToString()))) + "','" + (expiration == null ? "" : Text.SqlEncode(uu.FilterXSS(expiration.ToString()))) + "', " + Text.SqlEncode(uu.FilterXSS(sex.ToString())) + ", '" + Text.SqlEncode(uu.FilterXSS(place.ToString())) + "','" + Text.SqlEncode(uu.FilterXSS(address.ToString())) + "'," + Text.SqlEncode(uu.FilterXSS(dimensions.ToString())) + "," + Text.SqlEncode(uu.FilterXSS(payment.ToString())) + ");";
                // class, dates, place and address are stored as quoted filtered text, and
                // start_time_to is stored as '' in single-date mode.
                conn.Execute(StrSql24);
                UserHandler.CalculateExtExperience(Kernel.Action.NewTopic, user, conn, UserBaseStrategy);
                StatisticHandler.Calculate("Topics", 1);
                StatisticHandler.AddToday("TodayTopics", 1);
                // The Index_BoardList cache entry is dropped after the board row changes.
                Caching.Remove("Index_BoardList");

                ///关键词
                cheBoar.CheckUserGroup(conn, UserBaseStrategy, user.RoleId, user, (uint)article.TopicId, UInt32.Parse(PostID), 1, article.Content, ref mBackMsg, audit_settings_id);

                // The new topic is indexed before its topped end time is written.
                TopicIndexManager.CreateIndex(conn, Fetch.TablePrefix, new uint[] { (uint)article.TopicId });

                //更改时间
                if (istop == 1 || istopall == 1)
                {
                    // This updates the topic_index_topped row for the new topic; endtime is "0"
                    // when no expiry was given.
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic_index_topped set enddatetime='" + Text.SqlEncode(endtime) + "' where topicid =" + (uint)article.TopicId);
                }
            }

            /// <summary>
            /// 返回社区活动基础信息
            /// </summary>
            /// <param name="topicid">主题ID号</param>
            public DataTable GetActivityConvene(Connection conn, string topicid)
            {
                // Int32.Parse throws on non-integer topicid.
                string sql = "select top 1 * from " + Fetch.TablePrefix + "activity_convene where topicid=" + Int32.Parse(topicid);
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 通过主题ID号　获取活动信息
            /// </summary>
            /// <param name="topicid">主题ID号</param>
            public string[] initItem(Connection conn, string topicid)
            {
                // Slot order is class, start, end, sign-up deadline, sex, place, address, size and
                // payment. A null start or end becomes "", and a topic with no activity row throws
                // at Rows[0].
                string[] str = new string[9];

                string sql = "select * from " + Fetch.TablePrefix + "activity_convene where topicid=" + Int32.Parse(topicid);

                DataTable dt = conn.GetDataTable(sql);


                ///活动分类
                str[0] = dt.Rows[0]["class"].ToString();
                ///活动开始日期
                if (Convert.IsDBNull(dt.Rows[0]["start_time_from"]))
                {
                    str[1] = "";
                }
                else
                {
                    str[1] = dt.Rows[0]["start_time_from"].ToString();
                }
                ///活动结束日期
                if (Convert.IsDBNull(dt.Rows[0]["start_time_to"]))
                {
                    str[2] = "";
                }
                else
                {
                    str[2] = dt.Rows[0]["start_time_to"].ToString();
                }
                ///发起活动申请的截至时间
                str[3] = dt.Rows[0]["expiration"].ToString();
                ///参加活动的性别
                str[4] = dt.Rows[0]["sex"].ToString();
                ///活动所在地点
                str[5] = dt.Rows[0]["place"].ToString();
                ///活动地点概要文字
                str[6] = dt.Rows[0]["address"].ToString();
                ///活动规模（参加人数）
                str[7] = dt.Rows[0]["dimensions"].ToString();
                ///意向费用
                str[8] = dt.Rows[0]["payment"].ToString();

                return str;
            }

            /// <summary>
            /// 用户报名
            /// </summary>
            /// <param name="topicid">主题ID号</param>
            /// <param name="userid">用户ID号</param>
            /// <param name="username">用户名</param>
            /// <param name="message">留言信息</param>
            /// <param name="concat">联系方式</param>
            /// <param name="payment">意向费用支付</param>
            public void UserJion(Connection conn, object topicid, object userid, object username, object message, object concat, object payment, object payvalue)
            {
                if (topicid == null || !RegExp.IsNumeric(topicid.ToString()))
                {
                    UtilityHandler.Prompt("错误的参数：主题ID号。");
                }
                if (userid == null || !RegExp.IsNumeric(userid.ToString()))
                {
                    UtilityHandler.Prompt("错误的参数：用户ID号。");
                }
                if (username == null)
                {
                    UtilityHandler.Prompt("错误的参数：用户名称。");
                }
                if (message == null)
                {
                    message = "";
                }
                if (concat == null)
                {
                    UtilityHandler.Prompt("错误的参数：报名者的联系方式。");
                }
                if (payment == null || !RegExp.IsUnsNumeric(payment.ToString()))
                {
                    UtilityHandler.Prompt("错误的参数：报名者愿意支付的费用。");
                }
                // A payment of "1" means the user names an amount in payvalue; otherwise the
                // activity's own payment is copied.
                if ("1" == payment.ToString())
                {
                    if (payvalue == null || !RegExp.IsUnsNumeric(payvalue.ToString()))
                    {
                        UtilityHandler.Prompt("错误的参数：报名者愿意支付的费用。");
                    }
                    payment = payvalue;
                }
                else
                {
                    payment = Convert.ToString(conn.GetScalar("select top 1 payment from " + Fetch.TablePrefix + "activity_convene where topicid=" + Int32.Parse(topicid.ToString())));
                }
                // Any value other than -1 means the user already has a sign-up for this topic.
                if (-1 != GetIsverifyData(conn, userid.ToString(), Int32.Parse(topicid.ToString())))
                {
                    UtilityHandler.Prompt("非法操作");
                }

                ubb = new UbbCode();
                // A null payment becomes 0.
                payment = payment == null ? 0 : payment;
                concat = concat != null ? ubb.FilterXSS(concat.ToString()) : "";
                message = message != null ? ubb.FilterXSS(message.ToString()) : "";

                string strSql = "insert into " + Fetch.TablePrefix + "activity_signup(topicid, userid, username, message, concat, payment)values("
                   + Int32.Parse(topicid.ToString()) + ", " + Int32.Parse(userid.ToString()) + ", '" + Text.SqlEncode(username.ToString()) + "', '" + Text.SqlEncode(message.ToString()) + "','" + Text.SqlEncode(concat.ToString()) + "', " + Int32.Parse(payment.ToString()) + ");";
                conn.Execute(strSql);
            }

            /// <summary>
            /// 获取当前用户在当前活动的报名信息.没找到则返回-1
            /// </summary>
            /// <param name="userid">用户ID号</param>
            /// <param name="topicid">主题ID号</param>
            public int GetIsverifyData(Connection conn, string userid, int topicid)
            {
                int isverify = 0;
                object is_Verify = conn.GetScalar("select top 1 isverify from " + Fetch.TablePrefix + "activity_signup where userid=" + Int32.Parse(userid.ToString()) + " and topicid=" + topicid.ToString());
                // A null scalar is taken as no sign-up and gives -1; otherwise the stored isverify
                // value is returned.
                if (is_Verify == null)
                {
                    isverify = -1;
                }
                else
                {
                    isverify = Int32.Parse(is_Verify.ToString());
                }
                return isverify;
            }

            /// <summary>
            /// 获取社区活动的用户列表
            /// </summary>
            /// <param name="isManager">是否是管理员</param>
            public DataTable GetActivityUsers(Connection conn, string topicid, bool isManager)
            {
                string sql = "";
                // Managers see every sign-up, pending ones (isverify 0) first; others see only
                // approved ones (isverify 1).
                if (isManager)
                {
                    sql = "select * from " + Fetch.TablePrefix + "activity_signup where topicid=" + Int32.Parse(topicid) + " order by isverify";
                }
                else
                {
                    sql = "select * from " + Fetch.TablePrefix + "activity_signup where isverify=1 and topicid=" + Int32.Parse(topicid);
                }
                return conn.GetDataTable(sql);

            }

            /// <summary>
            /// 审核或是删除活动参与者
            /// </summary>
            public void ManagerJoinUsers(Connection conn, User user, object topicid, object actionids, object action)
            {
                if (topicid == null || !RegExp.IsNumeric(topicid.ToString()))
                {
                    UtilityHandler.Prompt("错误的参数：主题ID需要是一个数值。");
                }
                if (actionids == null)
                {
                    UtilityHandler.Prompt("错误的参数：没有找到将要处理的ID集合。");
                }
                // actionids must be a comma list of integers, because it is placed in the IN
                // clause as written.
                if (!Text.IsNumberList(actionids.ToString()))
                {
                    UtilityHandler.Prompt("参数 actionids 不合法。");
                    return;
                }
                if (action == null)
                {
                    UtilityHandler.Prompt("错误的参数：没有找到事件标识。");
                }
                // Action "0" deletes the listed sign-ups of this topic; any other action approves
                // them.
                if ("0" == action.ToString())
                {
                    conn.Execute("delete from " + Fetch.TablePrefix + "activity_signup where topicid=" + Int32.Parse(topicid.ToString()) + " and id in(" + actionids.ToString() + ")");
                }
                else
                {
                    ///审核通过
                    message_send ms = new message_send();
                    // Pending names are read before the update, so only sign-ups still at isverify
                    // 0 get a message, and approving again sends none.
                    DataTable dt = conn.GetDataTable("select username from " + Fetch.TablePrefix + "activity_signup where isverify=0 and topicid=" + Int32.Parse(topicid.ToString()) + " and id in(" + actionids.ToString() + ")");
                    string topicurl = "http://" + Fetch.ServerDomain + Fetch.webCurrentUrl.ToString();
                    topicurl = topicurl.Substring(0, topicurl.LastIndexOf("/") + 1);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        ms.SendMsg(conn, user, dt.Rows[i]["username"].ToString(), Text.SqlEncode(user.Name), "您申请参与的活动已通过审核", "恭喜，您申请参与的活动已通过审核。访问地址：" + topicurl + "topic.aspx?topicid=" + topicid.ToString() + "");
                    }
                    // Only pending rows are set to approved, matching the set that was messaged.
                    conn.Execute("update " + Fetch.TablePrefix + "activity_signup set isverify = 1 where isverify = 0 and topicid=" + Int32.Parse(topicid.ToString()) + " and id in(" + actionids.ToString() + ")");
                }
            }
        }
    }
}
