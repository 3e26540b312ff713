/*
 * Nested helper classes of Article that back three special kinds of topic: activity (convene),
 * reward and PK posts. convene checks edited activity form values, then writes them to the topic
 * row, the topic's post table and activity_convene; its static Det compares times and is also used
 * by the PK and topic-saving code. reward keeps a reward topic's state in Topic.ext_info with
 * class_label 4, charges the author when the topic is created and pays out of a post's remaining
 * repostmoney. pkpost stores PK settings in appraise and marks the topic with class_label 6. It
 * records bets in pkbet, charging fees taken from board settings, and totals the bets back into
 * appraise. Every method reports bad input through UtilityHandler.UserAlert or Prompt before it
 * builds its SQL.
 */
using System;
using System.Data;
using System.Web;
using Galraria.Data;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 文章实体类  存储文章的扩展信息
	/// </summary>
	public partial class Article
	{
        /// <summary>
        /// 活动类贴子子类
        /// </summary>
        public partial class convene
        {
            /// <summary>
            /// Saves an edited activity topic, validating all the form values first. activitytime
            /// picks the time layout: "0" means a single start time in start_time_from, and "1"
            /// means a range, with the start in start_time_to and the end in start_time_from_1. It
            /// then updates the topic title, the opening reply body (taken from this.article) and
            /// the activity_convene row for topicid. The activity_convene row is written last,
            /// after the topic and its reply.
            /// </summary>
            public void EditAction(Data.Connection conn, object className, object start_time_from, object start_time_to, object expiration, object sex, object place, object address, object dimensions, object payment, object activitytime, object start_time_from_1, object topicid, object replyid, object title)
            {
                // A fresh UbbCode is created on each call; its FilterXSS is applied to the reply
                // body and to every activity field written below.
                ubb = new Utils.UbbCode();
                if ((activitytime == null))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：时间项不正确。");
                }
                // Single-time layout: only start_time_from must parse as a date. The two range
                // fields are cleared so the range branch's values are never stored.
                if (("0" == activitytime.ToString().ToString()))
                {
                    if (((start_time_from == null) 
                                || (! this.IsDate(start_time_from.ToString()))))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动开始时间不正确。");
                    }

                    // Nulling start_time_to makes the activity_convene update below write an empty
                    // string for it.
                    start_time_to = null;
                    start_time_from_1 = null;
                }
                else if (("1" == activitytime.ToString()))
                {
                    // Range layout: both the start (start_time_to) and the end (start_time_from_1)
                    // must parse as dates.
                    if (((start_time_to == null) 
                                || (! this.IsDate(start_time_to.ToString()))))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动开始时间不正确。");
                    }

                    if (((start_time_from_1 == null) 
                                || (! this.IsDate(start_time_from_1.ToString()))))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动结束时间不正确。");
                    }

                    // The range end is copied into start_time_from, so for layout "1" the
                    // start_time_from column holds the end time and start_time_to holds the start.
                    start_time_from = start_time_from_1;
                    // Det(start, end) is true when the end lies before the start. For example, a
                    // start of 14:00 and an end of 13:00 give a positive difference, so the alert
                    // is raised; an end equal to the start passes.
                    if ((Det(DateTime.Parse(start_time_to.ToString()), start_time_from.ToString())))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("活动结整时间经晚于活动开始时间。");
                    }

                }

                // The collection deadline must lie after the current minute. Det ignores seconds
                // on the current time, so a deadline in the current minute is accepted.
                if ((Det(DateTime.Now, expiration.ToString())))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("征集结束时间要晚于当前时间。");
                }

                if ((className == null))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动类别");
                }

                if ((title == null))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动标题。");
                }

                if (((expiration == null) 
                            || (! this.IsDate(expiration.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动结束时间。");
                }

                // sex goes into the SQL unquoted, so it must pass IsNumeric; dimensions and
                // payment below are unquoted too and must be unsigned integers.
                if (((sex == null) 
                            || (! Utils.RegExp.IsNumeric(sex.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：参与人性别。");
                }

                if ((place == null))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动地点。");
                }

                if ((address == null))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动所在城市。");
                }

                if (((dimensions == null) 
                            || (! Utils.RegExp.IsUnsNumeric(dimensions.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：活动规模，需要整数值。");
                }

                // topicid and replyid are later run through int.Parse to build WHERE clauses, so
                // they must be unsigned digit strings.
                if (((topicid == null) 
                            || (! Utils.RegExp.IsUnsNumeric(topicid.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：主题ID号。");
                }

                if (((replyid == null) 
                            || (! Utils.RegExp.IsUnsNumeric(replyid.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：回帖ID号。");
                }

                if (((payment == null) 
                            || (! Utils.RegExp.IsUnsNumeric(payment.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：支付金额。");
                }

                string query;
                object query2;
                string query3;
				// The title is the only topic-row field this method changes.
				query = "update " + Utils.Fetch.TablePrefix + "topic" + " set title='" + Utils.Text.SqlEncode(title.ToString()) + "' where topicid=" + int.Parse(topicid.ToString()) + "";
                conn.Execute(query);
                // Reads which post table holds this topic's replies; the following update targets
                // that table by name.
                query2 = conn.GetScalar("select top 1 posttable from  " + Utils.Fetch.TablePrefix + "topic" + "  where topicid = " + int.Parse(topicid.ToString()) + "").ToString();
                // Rewrites the body and the anonymous flag of the reply with id replyid, using the
                // content and AllowHiddenNamePost of this.article.
                conn.Execute("update " + query2 + "" + "  set Body = '" + Utils.Text.SqlEncode(this.ubb.FilterXSS(this.article.Content)) + "',isanonymous = " + this.article.AllowHiddenNamePost + "  where announceid = " + int.Parse(replyid.ToString()) + "");
                // Every text value is passed through FilterXSS and then SqlEncode. The optional
                // start_time_to and expiration fall back to an empty string when null.
                query3 = "update " + Utils.Fetch.TablePrefix + "activity_convene" + " set class = '" + Utils.Text.SqlEncode(this.ubb.FilterXSS(className.ToString().ToString())) + "',start_time_from = '" + Utils.Text.SqlEncode(this.ubb.FilterXSS(start_time_from.ToString())) + "',start_time_to = '" + ((start_time_to == null) ? "" : Utils.Text.SqlEncode(this.ubb.FilterXSS(start_time_to.ToString()))) + "',expiration= '" + ((expiration == null) ? "" : Utils.Text.SqlEncode(this.ubb.FilterXSS(expiration.ToString()))) + "', sex = " + Utils.Text.SqlEncode(this.ubb.FilterXSS(sex.ToString())) + ",place = '" + Utils.Text.SqlEncode(this.ubb.FilterXSS(place.ToString())) + "', address = '" + Utils.Text.SqlEncode(this.ubb.FilterXSS(address.ToString())) + "', dimensions = " + Utils.Text.SqlEncode(this.ubb.FilterXSS(dimensions.ToString())) + ", payment = " + Utils.Text.SqlEncode(this.ubb.FilterXSS(payment.ToString())) + " ";
                query3 = query3 + "where topicid=" + int.Parse(topicid.ToString()) + "";
                conn.Execute(query3);
            }

            /// <summary>
            /// Returns true when mFromDate is strictly earlier than mDateTime. mDateTime is first
            /// round-tripped through the "g" pattern, which drops its seconds. If mFromDate cannot
            /// be parsed, the method writes an HTML-encoded error and ends the response.
            /// </summary>
            public static bool Det(DateTime mDateTime, string mFromDate)
            {
                try
                {
                    // Example: a current time of 14:30:45 becomes 14:30; an mFromDate of 14:30
                    // then gives a difference of 0 seconds and returns false, while 14:29 gives 60
                    // seconds and returns true.
                    if ((DateTime.Parse(mDateTime.ToString("g")) - DateTime.Parse(mFromDate)).TotalSeconds > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                catch
                {
                    // Any parse failure lands here, including a null mFromDate; the raw input is
                    // HTML-encoded before it is echoed.
                    System.Web.HttpContext.Current.Response.Write(("错误的时间格式，无法正常转换：-" + (HttpUtility.HtmlEncode(mFromDate) + "-")));
                    System.Web.HttpContext.Current.Response.End();
                    return false;
                }
            }
        }

        /// <summary>
        /// 悬赏类贴子类
        /// </summary>
        public class reward
        {
            public reward()
            {
            }

            /// <summary>
            /// 悬赏主题: 只有作者可以操作 (ext_info: 最佳答案的回复ID; 0 悬赏已取消; -1 已结帖)
            /// </summary>
            private DataRow GetMyRewardTopic(Data.Connection conn, int topicid)
            {
                // Loads the topic only if it is not flagged deleted. A reward topic is accepted
                // only when it has class_label 4, was posted by the current user and its ext_info
                // is not "-1" (closed).
                DataTable dt = conn.GetDataTable("select top 1 PostUserID, class_label, posttable, ext_info from " + Utils.Fetch.TablePrefix + "Topic where isdelete=0 and topicid=" + topicid);
                if (dt.Rows.Count <= 0)
                {
                    Handlers.UtilityHandler.Prompt("没有找到该主题，可能已被管理员删除或转移");
                }
                // class_label 4 marks a reward topic; AddReward sets it when the topic is created.
                if ((int)dt.Rows[0]["class_label"] != 4)
                {
                    Handlers.UtilityHandler.Prompt("该主题不是悬赏主题。");
                }
                if ((int)dt.Rows[0]["PostUserID"] != Entity.User.Current.UserID)
                {
                    Handlers.UtilityHandler.Prompt("只有主题作者才能进行该操作。");
                }
                // ext_info is compared as text, so "-1" is the only value treated as closed.
                if ("-1" == dt.Rows[0]["ext_info"].ToString())
                {
                    Handlers.UtilityHandler.Prompt("该主题已结帖。");
                }
                return dt.Rows[0];
            }

            /// <summary>
            /// Marks reply announceid as the best answer by storing its id in the topic's ext_info.
            /// It is refused while the reward is cancelled ("0"), and the reply must belong to this
            /// topic.
            /// </summary>
            public void SetReward(Data.Connection conn, int announceid, int topicid)
            {
                DataRow topic = GetMyRewardTopic(conn, topicid);
                if ("0" == topic["ext_info"].ToString())
                {
                    Handlers.UtilityHandler.Prompt("该悬赏已取消，请先启动悬赏。");
                }
                // ParentID<>0 leaves out the topic's opening post, and rootid ties the reply to
                // this topic, so only a real reply of this topic can be chosen.
                if (conn.GetScalar("select top 1 announceid from " + topic["posttable"] + " where ParentID<>0 and rootid=" + topicid + " and announceid=" + announceid) == null)
                {
                    Handlers.UtilityHandler.Prompt("没有找到该回复，可能已被管理员删除或转移");
                }
                // Overwrites any best answer chosen earlier; the last call wins.
                conn.Execute("update " + Utils.Fetch.TablePrefix + "Topic set ext_info='" + announceid + "' where topicid=" + topicid);
            }

            /// <summary>
            /// Cancels the reward by setting ext_info to "0", whatever its state was, unless the
            /// topic is closed.
            /// </summary>
            public void ReSetReward(Data.Connection conn, int topicid)
            {
                GetMyRewardTopic(conn, topicid);
                conn.Execute("update " + Utils.Fetch.TablePrefix + "Topic set ext_info='0' where topicid=" + topicid);
            }

            /// <summary>
            /// Restarts a cancelled reward by clearing ext_info to an empty string. That is the
            /// state in which SetReward accepts a best answer again.
            /// </summary>
            public void ActiveReward(Data.Connection conn, int topicid)
            {
                GetMyRewardTopic(conn, topicid);
                conn.Execute("update " + Utils.Fetch.TablePrefix + "Topic set ext_info='' where topicid=" + topicid);
            }

            /// <summary>
            /// Handles the reward amount posted in the form field "reword_money" and does nothing
            /// when that field is absent. It is called twice per new topic: with ischeck true
            /// before the topic exists, to validate the amount and the balance, and with ischeck
            /// false after it is inserted, to store and charge the amount.
            /// </summary>
            public void AddReward(Data.Connection conn, int topicid, Entity.User user, bool ischeck)
            {
                if (HttpContext.Current.Request.Form["reword_money"] != null)
                {
                    string money = HttpContext.Current.Request.Form["reword_money"].ToString();
                    // Validation pass. The amount must be numeric and at least 1, and it must not
                    // exceed the user's current money; for example, an amount of 50 against a
                    // balance of 30 is refused.
                    if (ischeck)
                    {
                        if (!Utils.RegExp.IsNumeric(money))
                        {
                            Handlers.UtilityHandler.UserAlert("错误的参数，悬赏金钱为0-9的任意组合数值。");
                        }
                        if (int.Parse(money) < 1)
                        {
                            Handlers.UtilityHandler.UserAlert("错误的参数，悬赏不能小于1金钱。");
                        }
                        if (user.Money < int.Parse(money))
                        {
                            Handlers.UtilityHandler.UserAlert("您当前只有 " + user.Money + "金钱，不够支付 " + money + " 金钱的悬赏 。");
                        }
                    }
                    else
                    {
                        // Charging pass. It assumes the topic row with topicid already exists,
                        // which is why SaveAsNewTopic calls it only after the insert.
                        string posttable = (conn.GetScalar("select top 1 posttable from " + Utils.Fetch.TablePrefix + "Topic where topicid=" + topicid)).ToString();
                        // The smallest announceid with this rootid is the topic's opening post;
                        // the reward pool is stored on that post.
                        string sql = "select top 1 min(announceid) from " + posttable + " where rootid=" + topicid + "";
                        object _announceid = conn.GetScalar(sql);
                        conn.Execute("update " + posttable + " set repostmoney=" + Utils.Text.SqlEncode(money) + " where announceid=" + int.Parse(_announceid.ToString()) + "");
                        // Setting class_label 4 is what makes GetMyRewardTopic accept this topic
                        // later.
                        conn.Execute("update " + Utils.Fetch.TablePrefix + "Topic set class_label=4,repostmoney=" + Utils.Text.SqlEncode(money) + " where topicid=" + topicid + "");
                        // Subtracts the amount straight from the stored balance, so the database
                        // value stays right even if the in-memory user object is stale.
                        conn.Execute(("update "
                              + (Utils.Fetch.TablePrefix + ("user set UserMoney=UserMoney - "
                              + (Utils.Text.SqlEncode(money) + (" where userid=" + user.UserID))))));
                    }
                }
            }

            /// <summary>
            /// Pays tomoney to userid out of the remaining repostmoney of post announceid in the
            /// topic's post table. The post's pool is lowered and the user's UserMoney is raised by
            /// the same amount.
            /// </summary>
            public void DealPost(Data.Connection conn, int topicid, object userid, object tomoney, object announceid)
            {
                string posttable = (conn.GetScalar("select top 1 posttable from " + Utils.Fetch.TablePrefix + "Topic where topicid=" + topicid)).ToString();
                string sql = "select top 1 repostmoney from " + posttable + " where announceid=" + int.Parse(announceid.ToString()) + "";
                object _repostmoney = conn.GetScalar(sql);
                if (_repostmoney == null)
                {
                    Handlers.UtilityHandler.Prompt("没有找到该帖子，可能已被管理员删除或转移");
                }
                // The payout may not exceed what is left. For example, with 50 remaining, a payout
                // of 20 leaves 30 on the post and adds 20 to the user, while a payout of 60 is
                // refused.
                if (int.Parse(_repostmoney.ToString()) < int.Parse(tomoney.ToString()))
                {
                    Handlers.UtilityHandler.Prompt("当前悬赏的所剩金钱“" + _repostmoney + "”，不足赏予“" + tomoney + "”的金钱。");
                }

                // Both balances are changed with relative updates (repostmoney-n, UserMoney+n)
                // rather than by writing back values computed here.
                conn.Execute(("update " + (posttable + (" set repostmoney=repostmoney-" + (int.Parse(tomoney.ToString()) + (" where announceid=" + int.Parse(announceid.ToString())))))));
                conn.Execute(("update "
                  + (Utils.Fetch.TablePrefix + ("user set UserMoney=UserMoney+" + (int.Parse(tomoney.ToString()) + (" where userid=" + int.Parse(userid.ToString())))))));
            }

            /// <summary>
            /// Always returns five empty strings, whatever arguments it is given.
            /// </summary>
            public string[] GetGoodPost(Data.Connection conn, int topicid, Entity.User user)
            {
                string[] result = new string[5] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
                return result;
            }
        }

        /// <summary>
        /// PK类贴子子类
        /// </summary>
        public partial class pkpost
        {
            public pkpost()
            {
            }

            /// <summary>
            /// A value counts as a date when DateTime.Parse accepts it under the current culture.
            /// </summary>
            protected bool IsDate(string value)
            {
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

            private bool isFloat(object value)
            {
                try
                {
                    float t = float.Parse(value.ToString());
                    if (t < 0)
                    {
                        return false;
                    }
                }
                catch
                {
                    return false;
                }
                return true;
            }

            /// <summary>
            /// Creates the appraise row holding the PK's betting bounds, deadline, author and the
            /// three side titles, then marks the topic with class_label 6. SaveAsNewTopic passes
            /// bounds of 0 when user betting is off.
            /// </summary>
            public void AddPK(Data.Connection conn, int topicid, Entity.User user, int minmoney, int maxmoney, string endtime, object zhltitle, object fantitle, object zhetitle)
            {
                string query;
                query = "insert into " + Utils.Fetch.TablePrefix + "appraise(topicid, minmoney, maxmoney, endtime, userid, username, zhltitle, fantitle, zhetitle)values(" + topicid.ToString() + ", " + int.Parse(minmoney.ToString()) + ", " + int.Parse(maxmoney.ToString()) + ",'" + Utils.Text.SqlEncode(endtime.ToString()) + "', " + user.UserID.ToString() + ", '" + Utils.Text.SqlEncode(user.Name) + "', '" + Utils.Text.SqlEncode(zhltitle.ToString()) + "', '" + Utils.Text.SqlEncode(fantitle.ToString()) + "', '" + Utils.Text.SqlEncode(zhetitle.ToString()) + "')";
                conn.Execute(query);
                conn.Execute("update " + Utils.Fetch.TablePrefix + "Topic set class_label=6 where topicid=" + topicid + "");
            }

            /// <summary>
            /// Edits the PK settings of a topic. It runs only when the query string has pt=6 and
            /// returns silently otherwise. It reads minmoney, maxmoney and endtime from the form
            /// and applies the same rules as SaveAsNewTopic before it updates the appraise row.
            /// </summary>
            public void EditPkPost(Data.Connection conn, int topicid, Entity.User user, object zhltitle, object fantitle, object zhetitle)
            {
                if ((((HttpContext.Current.Request.QueryString["pt"] == null) 
                            || ("6" != HttpContext.Current.Request.QueryString["pt"]))))
                {
                    return;
                }

                object minmoney = HttpContext.Current.Request.Form["minmoney"];
                object maxmoney = HttpContext.Current.Request.Form["maxmoney"];
                object endtime = HttpContext.Current.Request.Form["endtime"];
                // An endtime of "0" means the PK has no deadline; any other value must parse as a
                // date.
                if (((endtime == null) 
                            || (("0" != endtime.ToString()) 
                            && (! this.IsDate(endtime.ToString())))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：截止时间格式不正确。");
                }

                // The isUserPk checkbox turns betting on; without it both bounds are forced to "0"
                // below.
                if ((HttpContext.Current.Request.Form["isUserPk"] != null))
                {
                    if (((minmoney == null) 
                                || (! Utils.RegExp.IsUnsNumeric(minmoney.ToString()))))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：最小下注额度（金币）。");
                    }

                    if (((maxmoney == null) 
                                || (! Utils.RegExp.IsUnsNumeric(maxmoney.ToString()))))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：最大下注额度（金币）。");
                    }

                    if ((float.Parse(minmoney.ToString()) < 1))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：最小下注额度（金币）不能小于 1 金钱1。");
                    }

                    // A maxmoney of "0" means there is no upper limit, so the min<max rule applies
                    // only otherwise. For example, min 5 and max 5 is refused, and min 5 and max 0
                    // is accepted.
                    if ((("0" != maxmoney.ToString()) 
                                && (float.Parse(minmoney.ToString()) >= float.Parse(maxmoney.ToString()))))
                    {
                        Galraria.bbs.Handlers.UtilityHandler.UserAlert("错误的参数：最大下注额度（金币） 要大于 最小下注额度（金币）。");
                    }

                }
                else
                {
                    // A minmoney of 0 is what InputMoney reads as "this post has no betting".
                    minmoney = "0";
                    maxmoney = "0";
                }

                // A real deadline must lie after the current minute, checked with Det.
                if ((("0" != endtime.ToString()) 
                            && Entity.Article.convene.Det(DateTime.Now, endtime.ToString())))
                {
                    Galraria.bbs.Handlers.UtilityHandler.UserAlert("截止时间要晚于发帖时间。");
                }

                string query;
                query = "update " + Utils.Fetch.TablePrefix + "appraise" + " set zhltitle='" + Utils.Text.SqlEncode(zhltitle.ToString()) + "', fantitle='" + Utils.Text.SqlEncode(fantitle.ToString()) + "',  zhetitle='" + Utils.Text.SqlEncode(zhetitle.ToString()) + "', minmoney=" + int.Parse(minmoney.ToString()) + ", maxmoney=" + int.Parse(maxmoney.ToString()) + ", endtime='" + Utils.Text.SqlEncode(endtime.ToString()) + "' where topicid=" + topicid + "";
                conn.Execute(query);
            }

            /// <summary>
            /// Returns the three side titles in the order zhltitle, fantitle, zhetitle, read from
            /// the first appraise row for the topic.
            /// </summary>
            public string[] initItem(Data.Connection conn, string topicid)
            {
                string[] str = new string[3];
                string query = "select zhltitle, fantitle, zhetitle from " + Utils.Fetch.TablePrefix + "appraise where topicid=" + int.Parse(topicid) + "";
                DataTable dt = conn.GetDataTable(query);
                str[0] = dt.Rows[0]["zhltitle"].ToString();
                str[1] = dt.Rows[0]["fantitle"].ToString();
                str[2] = dt.Rows[0]["zhetitle"].ToString();
                return str;
            }

            /// <summary>
            /// Places a bet of inmoney on side type ("1" or "2") of a PK topic. It checks the
            /// input, then the PK's state through GetPkData, then the user's balance including
            /// board-defined fees. It charges the user, updates the money cookie, and then inserts
            /// or adds to the user's pkbet row for that side.
            /// </summary>
            public void InputMoney(Data.Connection conn, Entity.User user, object type, object inmoney, object topicid)
            {
                if (((type == null) 
                            || (("1" != type.ToString()) && ("2" != type.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的观点类型。");
                }

                if (((inmoney == null) 
                            || (! Utils.RegExp.IsUnsNumeric(inmoney.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：请您输入正确的金钱值（非零的正整数）。");
                }

                if (((topicid == null) 
                            || (! Utils.RegExp.IsUnsNumeric(topicid.ToString()))))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
                }

                // IsUnsNumeric lets "0" through, so zero is refused here separately.
                if ((inmoney.ToString() == "0"))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：请不要输入零金钱。");
                }

                if (user.Money < float.Parse(inmoney.ToString()))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：您没有这么多金钱下注。您当前只有" + user.Money + "金钱。");
                }

                string tp;
                tp = "";
                // tp is the side label stored in pkbet.des and shown in the success message; the
                // checks above leave only "1" or "2" possible.
                switch (type.ToString())
                {
                    case "1":
                        tp = "正方";
                        break;
                    case "2":
                        tp = "反方";
                        break;
                }
                // Only these indexes of the GetPkData result are used here: [12] equal to "1"
                // means ended, [6] is the deadline or "0", [11] is the author's user id, and [1]
                // and [2] are the minimum and maximum bets.
                string[] pkdata = GetPkData(conn, int.Parse(topicid.ToString()), user);
                if ((pkdata[12] == "1"))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("ＰＫ已结束，无法下注。");
                }

                // A deadline of "0" never expires; otherwise betting stops once the current minute
                // is past it.
                if ((("0" != pkdata[6]) && Entity.Article.convene.Det(DateTime.Now, pkdata[6])))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("ＰＫ截止时间已到，无法下注。");
                }

                if ((user.UserID.ToString() == pkdata[11]))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("自已发起的PK帖自己不能下注。");
                }

                if ((pkdata[1] == "0"))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("当前帖没有下注功能。");
                }

                // The bet must lie within the bounds. A maximum of "0" means no upper limit, so
                // with min 10 and max 0 any bet of 10 or more is accepted.
                if ((float.Parse(pkdata[1]) > float.Parse(inmoney.ToString())))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt(("最小下注金额是："
                                    + (pkdata[1] + ("，你当前下注金钱："
                                    + (inmoney.ToString() + "不符合规则。")))));
                }

                if (((pkdata[2] != "0") 
                            && (float.Parse(pkdata[2]) < float.Parse(inmoney.ToString()))))
                {
					Galraria.bbs.Handlers.UtilityHandler.Prompt("当前最大下注金额为：" + pkdata[2] + "，你下注金钱：" + inmoney.ToString() + "不符合规则。");
                }

				object boardID = conn.GetScalar("select boardid from " + Utils.Fetch.TablePrefix + "Topic where topicid=" + int.Parse(topicid.ToString()) + "");
                int tarid = int.Parse(boardID.ToString());
                // Two percentage rates are read from the board's settings at indexes 53 and 54;
                // the message built below labels the first as the system fee and the second as the
                // thread starter's fee.
                float tarmony = float.Parse(ForumCaching.GetBoardSettingByBoardId((uint)tarid)[53].ToString());
                float supporthsmoney = float.Parse(ForumCaching.GetBoardSettingByBoardId((uint)tarid)[54].ToString());
                // Each fee is its rate percent of the bet. For example, rates 5 and 2 on a bet of
                // 100 give fees of 5 and 2, so allmoneys is 107, and the balance check below
                // compares the user's money with 107 rather than 100.
                float tarhsmoneys = tarmony / 100 * float.Parse(inmoney.ToString());
                float fanhsmoneys = supporthsmoney / 100 * float.Parse(inmoney.ToString());
                float allmoneys = float.Parse(inmoney.ToString()) + tarhsmoneys + fanhsmoneys;
                string moneysview = "系统扣除的手续费" + tarhsmoneys + "；楼主的手续费" + fanhsmoneys + "；一共扣除" + allmoneys + "金钱。";
                if (user.Money < allmoneys)
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：您没有这么多金钱下注。" + moneysview);
                }

				// Looks up an existing bet by this user on the same side of this topic before
				// charging. The previous inmoney read here is used later for the running total.
				string sql = "select inmoney from " + Utils.Fetch.TablePrefix + "pkbet where userid=" + user.UserID + " and type=" + int.Parse(type.ToString()) + " and topicid=" + int.Parse(topicid.ToString()) + "";
				DataTable dt = conn.GetDataTable(sql);
                int dtrowCount = dt.Rows.Count;
                // The full amount including both fees is subtracted in the database.
                conn.Execute("update " + Utils.Fetch.TablePrefix + "user set UserMoney=UserMoney-" + allmoneys + " where userid=" + user.UserID + "");
                //设置新金钱cookies
                System.Web.HttpCookie Cookie_user = Utils.Cookie.Get("user");
                // The cookie copy of the balance is cut to an int. For example, a balance of 200
                // minus 107.5 is stored as 92.
                Cookie_user.Values["money"] = Convert.ToString((int)(user.Money - allmoneys));
                Utils.Cookie.Save(Cookie_user);

                // No earlier bet on this side: a new pkbet row starts with money and inmoney equal
                // to this bet, and topmoney equal to the thread starter's fee.
                if (dtrowCount <= 0)
                {
                    sql = "insert into " + Utils.Fetch.TablePrefix + "pkbet(username, userid, type, [money], topicid, des, inmoney, topmoney)values('" + Utils.Text.SqlEncode(user.Name) + "', " + user.UserID.ToString() + ", " + int.Parse(type.ToString()) + ", " + int.Parse(inmoney.ToString()) + ",  " + int.Parse(topicid.ToString()) + ", '" + Utils.Text.SqlEncode(tp.ToString()) + "', " + int.Parse(inmoney.ToString()) + "," + fanhsmoneys + ")";
                    conn.Execute(sql);
					Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，您下注成功。你支持<b>" + tp + "</b>，下注金钱<b>" + inmoney.ToString() + "</b>金钱。<br>" + moneysview + "");
                }
                else
                {
                    // An earlier bet exists: this bet and its fee are added to that row, so each
                    // user has at most one row per side per topic.
                    sql = "update " + Utils.Fetch.TablePrefix + "pkbet set topmoney=topmoney+" + fanhsmoneys + ",inmoney=inmoney+" + int.Parse(inmoney.ToString()) + ", [money]=[money]+" + int.Parse(inmoney.ToString()) + ", des='" + Utils.Text.SqlEncode(tp.ToString()) + "' where userid=" + user.UserID.ToString() + " and type=" + int.Parse(type.ToString()) + " and topicid=" + int.Parse(topicid.ToString()) + "";
                    conn.Execute(sql);
					// The running total is the inmoney read before the update plus this bet. For
					// example, 30 before and 20 now reports 50.
					Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，您下注成功。你支持<b>" + tp + "</b><b>" + inmoney.ToString() + "</b>金钱，您支持<b>" + tp + "</b>累计下注共<b>" + (int.Parse(dt.Rows[0]["inmoney"].ToString()) + int.Parse(inmoney.ToString())) + "</b>金钱。<br>" + moneysview + "");
                }
            }

            /// <summary>
            /// Returns the user's pkbet rows for the topic (inmoney and type), one per side bet on.
            /// </summary>
            public DataTable GetUserBets(Data.Connection conn, Entity.User user, object topicid)
            {
                if ((topicid == null) 
                            || (! Utils.RegExp.IsUnsNumeric(topicid.ToString())))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
                }

                return conn.GetDataTable("select inmoney,type from " + Utils.Fetch.TablePrefix + "pkbet where userid=" + user.UserID.ToString() + " and topicid=" + int.Parse(topicid.ToString()) + "");
            }

            /// <summary>
            /// Totals the bets of a PK topic and stores the sums and each side's share of the total
            /// in its appraise row.
            /// </summary>
            public void DealPkPost(Data.Connection conn, object topicid)
            {
                if (topicid == null || !Utils.RegExp.IsUnsNumeric(topicid.ToString()))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("错误的参数：主题ID不正确，请不要手动更改URL地址。");
                }

                // Four single-value rows combined with union all: the count of side-1 bets, the
                // count of side-2 bets, the side-1 inmoney sum and the side-2 inmoney sum. The
                // code reads them by position 0 to 3.
                string sql = "(select count(*) as c from " + Utils.Fetch.TablePrefix + "pkbet where topicid=" + int.Parse(topicid.ToString()) + " and type=1) union all(select count(*) as c from " + Utils.Fetch.TablePrefix + "pkbet where topicid=" + int.Parse(topicid.ToString()) + " and type=2) union all(select sum(inmoney) as c from " + Utils.Fetch.TablePrefix + "pkbet where topicid=" + int.Parse(topicid.ToString()) + " and type=1)union all(select sum(inmoney) as c from " + Utils.Fetch.TablePrefix + "pkbet where topicid=" + int.Parse(topicid.ToString()) + " and type=2)";
                DataTable dt = conn.GetDataTable(sql);
                if ((dt.Rows.Count <= 0))
                {
                    Galraria.bbs.Handlers.UtilityHandler.Prompt("没法找到你要找的信息。请确认您的输入是正确的。");
                }

                // A SUM over no rows comes back as NULL, which ToString turns into an empty
                // string, so empty text is mapped to 0 before parsing.
                int rzcount = int.Parse((("" == dt.Rows[0]["c"].ToString())
                                ? "0"
                                : dt.Rows[0]["c"].ToString()));
                int rfcount = int.Parse((("" == dt.Rows[1]["c"].ToString())
                                ? "0"
                                : dt.Rows[1]["c"].ToString()));
                float rzmoney = int.Parse((("" == dt.Rows[2]["c"].ToString())
                                ? "0"
                                : dt.Rows[2]["c"].ToString()));
                float rfmoney = int.Parse((("" == dt.Rows[3]["c"].ToString())
                                ? "0"
                                : dt.Rows[3]["c"].ToString()));
                // The shares are each side's fraction of the total. For example, 300 and 100 give
                // a total of 400 and shares of 0.75 and 0.25; when both sums are 0 the float
                // divisions give NaN.
                float widemoney = (rzmoney + rfmoney);
                float widerate = (rzmoney / widemoney);
                float loserrate = (rfmoney / widemoney);
                string query;
                // The rates are written as quoted text, while the money sums are written unquoted.
                query = "update " + Utils.Fetch.TablePrefix + "appraise set squaremoneys=" + rzmoney.ToString() + ", againstmoneys=" + rfmoney.ToString() + ", allmoney=" + widemoney.ToString() + ", winrash='" + widerate.ToString() + "', loserash='" + loserrate.ToString() + "' where topicid=" + int.Parse(topicid.ToString());
                conn.Execute(query);
            }
        }
	}
}
