/*
 * Creates topics, vote topics and topic edits as partial methods of Article. Each path follows the
 * same order: validate the form, load the board settings, check the title and content, write the
 * topic and its first post, then update counters, experience, statistics, cache, audit and search
 * index. On MSSQL the rows are created by stored procedures; other providers use inline SQL, and
 * the new topic id is taken as max(TopicID). Special kinds chosen by the query-string value pt
 * hook in around the insert: the reward amount is checked before the insert and charged after it,
 * a product is saved for pt 3, and PK settings are saved for pt 6.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.Entity
{
    public partial class Article
    {
        /// <summary>
        /// Saves the article as a new topic. When _voteid is non-zero (set by SaveAsNewVote), the
        /// title and content checks are skipped here and the topic is stored as a vote. _topicid
        /// holds the new topic's id after the insert, and every later step keys on that value.
        /// </summary>
        public void SaveAsNewTopic(groupstrategy UserBaseStrategy, Connection conn, User user, CheckBoard cheBoar, ref string mBackMsg, string endtime, uint audit_settings_id)
        {
            if ((istop == 1 || istopall == 1))
            {
                // Top-expiry rule for topped topics. An empty string or "0" means no expiry and is
                // stored as "0". A null or non-date value is refused, and so is a time that is
                // already past. A null endtime fails both comparisons on this line and is caught
                // by the next test.
                if (endtime == "" | endtime == "0")
                {
                    endtime = "0";
                }
                else if ((endtime == null || (endtime != "" && !IsDate(endtime))))
                {
                    UtilityHandler.UserAlert("错误的参数：置顶到期时间。");
                }
                else if (Det(System.DateTime.Now, endtime))
                {
                    UtilityHandler.UserAlert("置顶到期时间时间要晚于当前时间。");
                }
            }

            // Loads the board's settings (such as _PostInterval and _currentposttable) that the
            // later checks and inserts use.
            InitBoardSet(conn, UserBaseStrategy, (uint)_boardid);

            // A random title key for this board is stored with the topic as TitleKey.
            string randkey = new topresetg().GetRandomBoardTitleKey(conn, _boardid.ToString());
            ChectPopStrage(UserBaseStrategy, 2);
            // A vote topic's title and content have already been checked by SaveAsNewVote.
            if (_voteid == 0)
            {
                RequireTitle();
                RequireContent();
                // make sure that the content is acceptable with current board settings
            }
            // 帖子类型
            string postType = null;
            // A missing pt counts as "0", an ordinary topic.
            var tmppt = HttpContext.Current.Request.QueryString["pt"] == null ? "0" : HttpContext.Current.Request.QueryString["pt"];
            // pt picks which board counter column is raised after the insert. A value with no case
            // here, such as "5", leaves postType null, and then no counter is changed.
            switch (tmppt)
            {
                case "0":
                    postType = "topicnum_common";
                    break;
                case "1":
                    postType = "topicnum_vote";
                    break;
                case "2":
                    postType = "topicnum_activity_convene";
                    break;
                case "3":
                    postType = "topicnum_merchandise";
                    break;
                case "4":
                    postType = "topicnum_reward";
                    break;
                case "6":
                    postType = "topicnum_pk";
                    break;
            }

            // 功能类型
            object minmoney = null;
            object maxmoney = null;
            object endtmp = null;
            object zhltitle = null;
            object fantitle = null;
            object zhetitle = null;
            // 参数检测
            if (("6" == HttpContext.Current.Request.QueryString["pt"]))
            {
                // PK fields are read only for pt=6; for any other pt they stay null and are never
                // used.
                minmoney = HttpContext.Current.Request.Form["minmoney"];
                maxmoney = HttpContext.Current.Request.Form["maxmoney"];
                endtmp = HttpContext.Current.Request.Form["endtime"];
                zhltitle = HttpContext.Current.Request.Form["zhltitle"];
                fantitle = HttpContext.Current.Request.Form["fantitle"];
                zhetitle = HttpContext.Current.Request.Form["zhetitle"];
                // 属性检测
                if (zhltitle == null || fantitle == null || zhetitle == null)
                {
                    UtilityHandler.UserAlert("错误的参数：正，反，中立三方观点不能为空。");
                }

                // An endtime of "0" means the PK has no deadline; any other value must parse as a
                // date.
                if (endtmp == null || ("0" != endtmp.ToString() && !IsDate(endtmp.ToString())))
                {
                    UtilityHandler.UserAlert("错误的参数：截止时间格式不正确。");
                }

                if (HttpContext.Current.Request.Form["isUserPk"] != null)
                {
                    // With isUserPk set, the minimum must be an unsigned integer of at least 1.
                    // The maximum is either "0" (no limit) or greater than the minimum; for
                    // example, min 10 and max 10 is refused.
                    if (minmoney == null || !RegExp.IsUnsNumeric(minmoney.ToString()))
                        UtilityHandler.UserAlert("错误的参数：最小下注额度（金币）。");
                    if (maxmoney == null || !RegExp.IsNumeric(maxmoney.ToString()))
                        UtilityHandler.UserAlert("错误的参数：最大下注额度（金币）。");
                    if (float.Parse(minmoney.ToString()) < 1f)
                        UtilityHandler.UserAlert("错误的参数：最小下注额度（金币）不能小于 1 金钱。");
                    if ("0" != maxmoney.ToString() && float.Parse(minmoney.ToString()) >= float.Parse(maxmoney.ToString()))
                        UtilityHandler.UserAlert("错误的参数：最大下注额度（金币） 要大于 最小下注额度（金币）。");
                }
                else
                {
                    // Betting is off: both bounds are 0, which InputMoney treats as no betting on
                    // this post.
                    minmoney = "0";
                    maxmoney = "0";
                }
                // 检测结束时间是否大于发帖时间
                if ("0" != endtmp.ToString())
                {
                    // A real deadline must lie after the current minute.
                    if (convene.Det(System.DateTime.Now, endtmp.ToString()) )
                    {
                        UtilityHandler.UserAlert("截止时间要晚于发帖时间。");
                    }
                }
            }

            // Checks the posting interval for this user before anything is written.
            PostCheckTime(conn, user, 1, _PostInterval);
            reward reward = new reward();
            // Validation pass of the reward amount only; nothing is charged until the topic
            // exists.
            reward.AddReward(conn, _topicid, user, true);

            // 检测标题是否含有html：有html时对"<>\"等符号进行转换
            if ((isuserhtml == 0))
            {
                // Unless HTML is allowed, the title is passed through TitleDeal before it is
                // stored.
                Title = TitleDeal(Title);
            }
            GetAtypeType();
            // The first 26 characters of the title are kept as the board's last-topic title.
            string ltTitle = Text.Left(Title, 26, false);
            // MSSQL does the topic row, the first post, the board counters and the attachment
            // links in the stored procedure transaction_newtopic. Every other provider runs the
            // separate statements in the else branch.
            if ((conn.Provider == DbProviderEnum.Mssql))
            {
                if (_attachtype == null)
                {
                    _attachtype = "";
                }
                SqlParameter[] sqlparams = new SqlParameter[] {new SqlParameter("@titlecolor", titlecolor), 
				new SqlParameter("@istop", istop), new SqlParameter("@istopall", istopall), new SqlParameter("@isclassical", isclassical), 
				new SqlParameter("@LockTopic", LockTopic), new SqlParameter("@boardid", _boardid), new SqlParameter("@voteid", _voteid), 
				new SqlParameter("@title", Text.SqlEncode(Title)), new SqlParameter("@content", Text.SqlEncode(_content)), new SqlParameter("@author", Text.SqlEncode(_author)), 
				new SqlParameter("@authorid", _authorid), new SqlParameter("@userip", Fetch.UserIp), new SqlParameter("@usingtag", UsingTag), 
				new SqlParameter("@isformat", _formatContent), new SqlParameter("@iconid", _iconid), new SqlParameter("@readrequireexp", _browseRequire), 
				new SqlParameter("@money", _browseMoney), new SqlParameter("@attachidlist", _attachids + "-1"), 
				new SqlParameter("@classid", _classid), new SqlParameter("@posttable", _currentposttable), new SqlParameter("@attachtype", _attachtype), 
				new SqlParameter("@TitleKey", Text.SqlEncode(randkey)), new SqlParameter("@LasttopicTitle", Text.SqlEncode(ltTitle)), new SqlParameter("@isanonymous", AllowHiddenNamePost)
			};

                // The procedure's scalar result is the new topic id. A "-1" is added to the end of
                // the attachment list, so a list such as "12,15," becomes "12,15,-1".
                _topicid = (int)conn.GetScalar(Fetch.TablePrefix + "transaction_newtopic", sqlparams);
            }
            else
            {
                string _userName = (AllowHiddenNamePost.ToString() == "0") ? Text.SqlEncode(_author) : "匿名";
                conn.Execute("insert into " + Fetch.TablePrefix + "topic ([titlecolor], [istop], [istopall], [isclassical], [LockTopic], attachtype,boardid, [title], content, [PostUserName],[PostUserID], PollID, limitexp, [money], Expression, classid, posttable, TitleKey) values (" + titlecolor + ", " + istop + ", " + istopall + ", " + isclassical + ", " + LockTopic + ", '" + Text.SqlEncode(_attachtype) + "', " + _boardid.ToString() + ", " + "'" + Text.SqlEncode(Title) + "', " + "'" + Text.SqlEncode(_content) + "', " + "'" + _userName + "', " + _authorid.ToString() + ", " + _voteid.ToString() + ", " + _browseRequire.ToString() + ", " + _browseMoney.ToString() + ", " + _iconid.ToString() + ", " + _classid.ToString() + ", " + "'" + Text.SqlEncode(_currentposttable) + "','" + Text.SqlEncode(randkey) + "')");
                // The new id is taken as the largest TopicID in the table after the insert.
                _topicid = (int)conn.GetScalar("select max(TopicID) from " + Fetch.TablePrefix + "topic");
                string exinfo = "";
                if (_voteid != 0)
                {
                    // Vote state is stored as "0,<creation time>,<vote days>" in ext_info, with
                    // class_label 1 marking a vote topic.
                    exinfo = "0," + System.DateTime.Now + "," + _voteDays;
                    conn.Execute("update " + Fetch.TablePrefix + "topic set class_label = 1,ext_info = '" + Text.SqlEncode(exinfo) + "' where topicid = " + _topicid.ToString());
                }
                // Today's topic count resets to 1 when the board's last topic time falls on a
                // different day than today; otherwise it grows by 1. The board's last-topic fields
                // then point at this topic.
                conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=IIF(Format(lasttopictime,'yyyy-mm-dd')<>Format(date(),'yyyy-mm-dd'), 1, todaynum+1),lasttopicid=" + _topicid.ToString() + ", lasttopictitle='" + Text.SqlEncode(ltTitle) + "', lasttopicuser='" + Text.SqlEncode(_author) + "', lasttopictime=" + conn.DbDateFunc + ", TopicNum=TopicNum+1 where boardid=" + _boardid.ToString());
                conn.Execute("update " + Fetch.TablePrefix + "user set lastposttime='" + System.DateTime.Now.ToString("g") + "',UserTopic=UserTopic+1 where UserID=" + _authorid.ToString());
                // Inserts the opening post into the current post table with RootID equal to the
                // new topic id.
                conn.Execute("insert into " + _currentposttable + " (isanonymous, boardid, RootID, Body, UserName,PostUserID, ip, usingtag, isformat) values (" + AllowHiddenNamePost + ", " + _boardid + ", " + _topicid.ToString() + ", " + "'" + Text.SqlEncode(_content) + "', " + "'" + Text.SqlEncode(_author) + "', " + _authorid.ToString() + ", " + "'" + Text.SqlEncode(Fetch.UserIp) + "', " + UsingTag.ToString() + ", " + (_formatContent ? "1" : "0") + ")");
                // Attachments are linked only when the list is non-empty, is not just "-1", and is
                // a valid number list once "-1" is appended. The largest AnnounceID is taken as
                // the post just inserted.
                if (!string.IsNullOrEmpty(_attachids) && _attachids != "-1" && Text.IsNumberList(_attachids + "-1"))
                {
                    _replyid = (int)conn.GetScalar("select max(AnnounceID) from " + _currentposttable);
                    conn.Execute("update " + Fetch.TablePrefix + "upfile set F_BoardID=" + _boardid.ToString() + ", topicid=" + _topicid.ToString() + ", F_AnnounceID=" + _replyid.ToString() + " where F_ID in (" + _attachids + "-1)");
                }
            }
            // Raises the per-kind topic counter chosen from pt above.
            if (postType != null)
            {
                conn.Execute("update " + Fetch.TablePrefix + "board set " + postType + "=" + postType + "+1 where boardid=" + _boardid.ToString());
            }
            if (HttpContext.Current.Request.QueryString["pt"] != null)
            {
                // pt=3 stores product details from the posted form and the uploaded file "proimg"
                // against the new topic.
                if ("3" == HttpContext.Current.Request.QueryString["pt"].ToString())
                {
                    Article.product product = new Article.product();
                    product.NewData(conn, _topicid, user, HttpContext.Current.Request.Files["proimg"], HttpContext.Current.Request.Form["counterdesc"], HttpContext.Current.Request.Form["counterdesc"], HttpContext.Current.Request.Form["productdesc"], Text.SqlEncode(HttpContext.Current.Request.Form["proname"]), HttpContext.Current.Request.Form["protype"], HttpContext.Current.Request.Form["prooldprice"], HttpContext.Current.Request.Form["pronowprice"], Text.SqlEncode(HttpContext.Current.Request.Form["proaddress"]), HttpContext.Current.Request.Form["procount"], HttpContext.Current.Request.Form["protrasport"], HttpContext.Current.Request.Form["proenddate"], HttpContext.Current.Request.Form["propostage_mail"], Text.SqlEncode(HttpContext.Current.Request.Form["propostage_express"]), HttpContext.Current.Request.Form["propostage_ems"]);
                }
            }
            // Charging pass of the reward amount, now that _topicid refers to the inserted topic;
            // it acts only when the form carries a reward amount.
            new reward().AddReward(conn, _topicid, user, false);
            if (("6" == HttpContext.Current.Request.QueryString["pt"]))
            {
                pkpost pkpost = new pkpost();
                // The bounds were checked above, or forced to "0", so int.Parse receives digit
                // strings here.
                pkpost.AddPK(conn, _topicid, user, int.Parse(minmoney.ToString()), int.Parse(maxmoney.ToString()), endtmp.ToString(), zhltitle, fantitle, zhetitle);

            }
            
            // Awards new-topic experience, bumps the total and daily topic statistics, and drops
            // the cached board list so the index shows the new topic.
            UserHandler.CalculateExtExperience(Kernel.Action.NewTopic, user, conn, UserBaseStrategy);
            StatisticHandler.Calculate("Topics", 1);
            StatisticHandler.AddToday("TodayTopics", 1);
            Caching.Remove("Index_BoardList");
            if (cheBoar != null)
            {
                // The audit check needs the opening post's id, which is the smallest AnnounceID
                // with this RootID. The 1 passed next marks a new post, while topic edits pass 2.
                string annID = conn.GetScalar("SELECT min(AnnounceID) AS ID from " + Property.CurrentPostTable + " where RootID=" + _topicid).ToString();

                cheBoar.CheckUserGroup(conn, UserBaseStrategy, user.RoleId, user, (uint)_topicid, uint.Parse(annID), 1, _content, ref mBackMsg, audit_settings_id);
            }
            TopicIndexManager.CreateIndex(conn, Fetch.TablePrefix, new uint[] { (uint)_topicid });

            if ((istop == 1 || istopall == 1))
            {
                // The topped expiry is written after CreateIndex has run for the new topic.
                conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic_index_topped set enddatetime='" + Text.SqlEncode(endtime) + "' where topicid =" + _topicid);
            }
            PostedKeyEvent();
        }
        /// <summary>
        /// Saves a new vote topic. On MSSQL the stored procedure transaction_newvote creates the
        /// vote and the topic, and this method does the follow-up steps itself. Other providers
        /// insert the vote row, set _voteid, and hand over to SaveAsNewTopic, which then skips the
        /// title and content checks and stores the vote's ext_info.
        /// </summary>
        public void SaveAsNewVote(groupstrategy UserBaseStrategy, Connection conn, User user, CheckBoard cheBoar, ref string mBackMsg, string endtime, uint audit_settings_id)
        {
            InitBoardSet(conn, UserBaseStrategy, (uint)_boardid);
            RequireVoteItems();
            RequireTitle();
            // make sure user has entered some text
            RequireContent();
            // make sure that the content is acceptable with current board settings

            PostCheckTime(conn, user, 1, _PostInterval);
            GetAtypeType();


            if ((istop == 1 || istopall == 1))
            {
                // Same top-expiry rule as SaveAsNewTopic: empty or "0" means no expiry, a bad or
                // past time is refused.
                if (endtime == "" | endtime == "0")
                {
                    endtime = "0";
                }
                else if ((endtime == null || (endtime != "" && !IsDate(endtime))))
                {
                    UtilityHandler.UserAlert("错误的参数：置顶到期时间。");
                }
                else if (Det(System.DateTime.Now, endtime))
                {
                    UtilityHandler.UserAlert("置顶到期时间时间要晚于当前时间。");
                }
            }
            string randkey = new topresetg().GetRandomBoardTitleKey(conn, _boardid.ToString());
            // MSSQL path: the stored procedure returns the new topic id, and the remaining steps
            // mirror the end of SaveAsNewTopic.
            if ((conn.Provider == DbProviderEnum.Mssql))
            {
                if (_attachtype == null)
                {
                    _attachtype = "";
                }
                SqlParameter[] sqlparams = new SqlParameter[] {new SqlParameter("@titlecolor", titlecolor),
				new SqlParameter("@istop", istop), new SqlParameter("@istopall", istopall), new SqlParameter("@isclassical", isclassical), 
				new SqlParameter("@LockTopic", LockTopic), new SqlParameter("@boardid", _boardid), new SqlParameter("@title", Text.SqlEncode(Title)), 
				new SqlParameter("@content", Text.SqlEncode(_content)), new SqlParameter("@author", Text.SqlEncode(_author)), new SqlParameter("@authorid", _authorid), 
				new SqlParameter("@userip", Fetch.UserIp), new SqlParameter("@usingtag", UsingTag), new SqlParameter("@isformat", _formatContent), 
				new SqlParameter("@iconid", _iconid), new SqlParameter("@readrequireexp", _browseRequire), new SqlParameter("@voteitems", Text.SqlEncode(_voteItems)), 
				new SqlParameter("@votedays", _voteDays), new SqlParameter("@voterequireexp", _voteRequire), new SqlParameter("@money", BrowseMoney), 
				new SqlParameter("@attachidlist", _attachids + "-1"), new SqlParameter("@classid", _classid), new SqlParameter("@posttable", _currentposttable), 
				new SqlParameter("@attachtype", _attachtype), new SqlParameter("@ucp", _ucp), new SqlParameter("@uarticle", _uarticle), new SqlParameter("@uwealth", _uwealth), 
				new SqlParameter("@upower", _power), new SqlParameter("@votetype", _votetype), new SqlParameter("@lockvote", _lockvote), new SqlParameter("@votenum", _votenum), 
                new SqlParameter("@TitleKey", Text.SqlEncode(randkey)), new SqlParameter("@isanonymous", AllowHiddenNamePost)
			};

                _topicid = (int)conn.GetScalar(Fetch.TablePrefix + "transaction_newvote", sqlparams);
                // Vote state "0,<creation time>,<vote days>" with class_label 1, the same format
                // the other branch of SaveAsNewTopic writes.
                string exinfo = "0," + System.DateTime.Now + "," + _voteDays;
                conn.Execute("update " + Fetch.TablePrefix + "topic set class_label=1,ext_info='" + Text.SqlEncode(exinfo) + "' where topicid=" + _topicid);
                UserHandler.CalculateExtExperience(Kernel.Action.NewTopic, user, conn, UserBaseStrategy);
                StatisticHandler.Calculate("Topics", 1);
                StatisticHandler.AddToday("TodayTopics", 1);
                Caching.Remove("Index_BoardList");
                string annID = conn.GetScalar("SELECT min(AnnounceID) AS ID from " + Property.CurrentPostTable + " where RootID=" + _topicid).ToString();

                // Runs the audit check for the opening post, marked as a new post (1).
                cheBoar.CheckUserGroup(conn, UserBaseStrategy, user.RoleId, user, (uint)_topicid, uint.Parse(annID), 1, _content, ref mBackMsg, audit_settings_id);
                TopicIndexManager.CreateIndex(conn, Fetch.TablePrefix, new uint[] { (uint)_topicid });
            }
            else
            {
                // Non-MSSQL path: the vote options and the participation limits go into a new vote
                // row first.
                conn.Execute("insert into " + Fetch.TablePrefix + "vote (vote, votenum,days,limitexp,ucp,upower,uarticle,uwealth,lockvote,votetype) values ('" + Text.SqlEncode(_voteItems) + "', '" + Text.SqlEncode(_votenum) + "'," + _voteDays.ToString() + ", " + _voteRequire.ToString() + ",'" + _ucp + "','" + _power + "','" + _uarticle + "','" + _uwealth + "','" + _lockvote + "','" + _votetype + "')");
                // The new vote id is taken as the largest voteid. Being non-zero, it makes
                // SaveAsNewTopic treat the topic as a vote.
                _voteid = (int)conn.GetScalar("select max(voteid) from " + Fetch.TablePrefix + "vote");

                // SaveAsNewTopic itself writes the topped expiry and calls PostedKeyEvent, so on
                // this path the two steps below run a second time.
                SaveAsNewTopic(UserBaseStrategy, conn, user, cheBoar, ref mBackMsg, endtime, audit_settings_id);
            }

            if ((istop == 1) || (istopall == 1))
            {
                // Writes the topped expiry for this topic's topped-index row.
                conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic_index_topped set enddatetime='" + Text.SqlEncode(endtime) + "' where topicid =" + _topicid);
            }
            PostedKeyEvent();
        }

        /// <summary>
        /// Saves edits to an existing topic and its opening post (_replyid). It optionally removes
        /// the topic's vote and refreshes the board's last-topic title and the attachment links.
        /// The topic is stored again with its display flags, and for pt=6 the PK settings are
        /// updated through EditPkPost. Last, the audit check runs in edit mode (2).
        /// </summary>
        public void SaveAsTopicModification(bool removeVote, long afterMinutes, Connection conn, groupstrategy UserBaseStrategy, CheckBoard cheBoar, User user, ref string mBackMsg, uint audit_settings_id)
        {
            // 功能类型
            object zhltitle = null;
            object fantitle = null;
            object zhetitle = null;
            // 参数检测
            if (("6" == HttpContext.Current.Request.QueryString["pt"]))
            {
                // For PK topics all three side titles must be present before anything is written.
                zhltitle = HttpContext.Current.Request.Form["zhltitle"];
                fantitle = HttpContext.Current.Request.Form["fantitle"];
                zhetitle = HttpContext.Current.Request.Form["zhetitle"];
                // 属性检测
                if (zhltitle == null || fantitle == null || zhetitle == null)
                {
                    UtilityHandler.UserAlert("错误的参数：正，反，中立三方观点不能为空。");
                }
            }

            // Loads the board settings and re-checks the title and content, as for a new topic.
            InitBoardSet(conn, UserBaseStrategy, (uint)_boardid);
            RequireTitle();
            RequireContent();
            GetAtypeType();

            if (removeVote)
            {

                // Deletes the vote row that the topic's PollID points at, and removes the vote
                // marker text from the title. PollID is reset to 0 in the topic update below.
                conn.Execute("delete from " + Fetch.TablePrefix + "vote where voteid=(select PollID from " + Fetch.TablePrefix + "topic where TopicID=" + _topicid.ToString() + ")");
                Title = Title.Replace("[投票]", "");
            }
            if ((isuserhtml == 0))
            {
                Title = TitleDeal(Title);
            }
            string ltTitle = Text.Left(Title, 26, false);

            // Only a board whose last topic is this one gets its cached last-topic title
            // refreshed.
            conn.Execute("update " + Fetch.TablePrefix + "board set lasttopictitle='" + Text.SqlEncode(ltTitle) + "' where lasttopicid=" + _topicid.ToString());

            // Links the attachments to the opening post _replyid, under the same list rule as for
            // new topics.
            if (!string.IsNullOrEmpty(_attachids) && _attachids != "-1" && Text.IsNumberList(_attachids + "-1"))
            {
                conn.Execute("update " + Fetch.TablePrefix + "upfile set F_BoardID=" + _boardid.ToString() + ", topicid=" + _topicid.ToString() + ", F_AnnounceID=" + _replyid.ToString() + " where F_ID in (" + _attachids + "-1)");
            }


            // Adds the marks for dropped attachments and for re-editing before the body is saved,
            // so both marks are stored with it.
            AppendDroppedAttachMark(conn, UserBaseStrategy);
            AppendReeditedMark(afterMinutes);

            _attachtype = _attachtype == null ? "" : _attachtype;
            // Rewrites the opening post's body, anonymous flag, tag flag and format flag.
            conn.Execute("update " + _currentposttable + " set isanonymous=" + AllowHiddenNamePost + ",Body='" + Text.SqlEncode(_content) + "', usingtag=" + UsingTag.ToString() + ", isformat=" + (_formatContent ? "1" : "0") + " where AnnounceID=" + _replyid.ToString());
            // An _iconid of -1 leaves the stored Expression unchanged, and PollID is cleared only
            // when the vote was removed.
            conn.Execute("update " + Fetch.TablePrefix + "topic set titlecolor=" + titlecolor + ",istop=" + istop + ", istopall=" + istopall + ", isclassical=" + isclassical + ", LockTopic=" + LockTopic + ",attachtype='" + Text.SqlEncode(_attachtype) + "', title='" + Text.SqlEncode(Title) + "', content='" + Text.SqlEncode(_content) + "', limitexp=" + _browseRequire.ToString() + ", [money]=" + _browseMoney.ToString() + (removeVote ? ", PollID=0 " : " ") + (_iconid != -1 ? ", Expression=" + _iconid.ToString() : "") + ", classid=" + _classid.ToString() + " where TopicID=" + _topicid.ToString());
            Caching.Remove("Index_BoardList");

            if (("6" == HttpContext.Current.Request.QueryString["pt"]))
            {
                pkpost pkpost = new pkpost();
                // EditPkPost reads the bounds and deadline from the form itself and returns at
                // once unless pt is 6.
                pkpost.EditPkPost(conn, _topicid, user,zhltitle,fantitle,zhetitle);

            }

            // The audit check uses the existing opening post id and edit mode 2.
            cheBoar.CheckUserGroup(conn, UserBaseStrategy, user.RoleId, user, (uint)_topicid, (uint)_replyid, 2, _content, ref mBackMsg, audit_settings_id);

            PostedKeyEvent();
           


        }
    }
}
