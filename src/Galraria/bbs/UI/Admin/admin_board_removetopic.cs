/*
 * Admin page that removes topics from a single board, scoped by _boardid, which the constructor
 * sets and every query uses. A first load binds a paged list of the board's topics. A postback
 * either deletes the checked topic ids or wipes the whole board. For a selective delete,
 * DelSomeTopic lowers the board counters and calls RebuildDatas to charge each poster, both while
 * the topic rows still exist. Only then does it delete the topics and their replies and update the
 * site statistics, the cache and the topic index. A request with HtmlAction=rebuildusers instead
 * recounts user totals in batches and ends the response.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Galraria.Utils;
using Galraria.Data;
using Galraria.Controls;

using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_board_removetopic 的摘要说明。
	/// </summary>
	public class admin_board_removetopic : AdminMain
	{
		/// <summary>
		/// Board that every query filters on; it is 0 in rebuildusers mode, where no board is
		/// involved.
		/// </summary>
		private int _boardid;
		protected Span boardname;
		protected Pager pager;
		protected Repeater topiclist;
		protected Label MsgAll;
		protected Label MsgOnly;

		/// <summary>
		/// Runs before Page_Load, so in normal mode a boardid value that int.Parse cannot read
		/// throws before anything is rendered; rebuildusers mode skips the read entirely.
		/// </summary>
		public admin_board_removetopic()
		{
            if (HttpContext.Current.Request["HtmlAction"] != null && HttpContext.Current.Request["HtmlAction"].ToLower() == "rebuildusers")
            {
                _boardid = 0;
            }
            else
            {
                _boardid = int.Parse(Get("boardid", CheckGetEnum.Regex));
            }
		}


        /// <summary>
        /// 在批量删除主题的时候同时在user里面减去用户发帖的数量
        /// </summary>
        private void RebuildDatas(string mTid)
        {
            // Only topics from mTid that are not yet flagged deleted are read, sorted by poster so
            // that each user's topics come out consecutively; the counting loop below relies on
            // that order. PostUserName is selected a second time as "name", and that column drives
            // the per-user run.
            DataTable dt = conn.GetDataTable("select PostUserName, PostUserName as name, title, class_label from " + Fetch.TablePrefix + "topic where topicid in (" + Text.SqlEncode(mTid) + ") and isdelete=0 order by PostUserName asc");
            string name = string.Empty;
            string title = string.Empty;
            int m = 0;
            foreach (DataRow dr in dt.Rows)
            {
                title = dr["title"].ToString();
                // For each topic the poster is loaded and a group strategy is initialised for this
                // board and the poster's role, so CalculateExtExperience applies the delete-topic
                // experience rule in the context of this board; both strategy fields are cleared
                // before InitUserRole.
                User user = new User((string)dr["PostUserName"], conn);
                groupstrategy cookiestrategy = new groupstrategy();
                cookiestrategy.UserRole_exp_strategy = null;
                cookiestrategy.UserRole_pop_strategy = null;
                // uint.Parse of the board id throws if _boardid is negative.
                cookiestrategy.InitUserRole(conn, uint.Parse(_boardid.ToString()), (uint)user.RoleId, (uint)user.UserID, user.Experience);
                UserHandler.CalculateExtExperience(Kernel.Action.DeleteTopic, user, conn, cookiestrategy);
                // class_label picks the per-type board counter to lower by one; any label outside
                // 0 to 6 changes no type counter. Every branch is the same decrement clamped at
                // zero, written with IIF for Access and with CASE for other providers.
                switch (dr["class_label"].ToString())
                {
                    case "0":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_common=IIF(topicnum_common<=0, 0, topicnum_common-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_common=(CASE WHEN topicnum_common<=0 THEN 0 ELSE topicnum_common-1 END) where boardid=" + _boardid.ToString());
                        }
                        break;
                    case "1":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_vote=IIF(topicnum_vote<=0, 0, topicnum_vote-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_vote=(CASE WHEN topicnum_vote<=0 THEN 0 ELSE topicnum_vote-1 END) where boardid=" + _boardid.ToString());
                        }
                        break;
                    case "2":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_activity_convene=IIF(topicnum_activity_convene<=0, 0, topicnum_activity_convene-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_activity_convene=(CASE WHEN topicnum_activity_convene<=0 THEN 0 ELSE topicnum_activity_convene-1 END)  where boardid=" + _boardid.ToString());
                        }
                        break;
                    case "3":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_merchandise=IIF(topicnum_merchandise<=0, 0, topicnum_merchandise-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_merchandise=(CASE WHEN topicnum_merchandise<=0 THEN 0 ELSE topicnum_merchandise-1 END)  where boardid=" + _boardid.ToString());
                        }
                        break;
                    case "4":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_reward=IIF(topicnum_reward<=0, 0, topicnum_reward-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_reward=(CASE WHEN topicnum_reward<=0 THEN 0 ELSE topicnum_reward-1 END)  where boardid=" + _boardid.ToString());
                        }
                        break;
                    case "5":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_video=IIF(topicnum_video<=0, 0, topicnum_video-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_video=(CASE WHEN topicnum_video<=0 THEN 0 ELSE topicnum_video-1 END) where boardid=" + _boardid.ToString());
                        }
                        break;
                    case "6":
                        if (conn.Provider == DbProviderEnum.Access)
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_pk=IIF(topicnum_pk<=0, 0, topicnum_pk-1) where boardid=" + _boardid.ToString());
                        }
                        else
                        {
                            conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_pk=(CASE WHEN topicnum_pk<=0 THEN 0 ELSE topicnum_pk-1 END) where boardid=" + _boardid.ToString());
                        }
                        break;
                }

                // Run-length count per poster: name is the current poster and m is how many of
                // their topics have been seen so far. For rows A, A, B the switch to B adds 2 to
                // A's UserDel and restarts m at 1 for B; the flush after the loop then adds 1 for
                // B.
                if (name == (string)dr["name"])
                    m++;
                else
                {
                    if (name != "")
                        conn.Execute("update " + Fetch.TablePrefix + "user set UserDel=UserDel+" + m.ToString() + " where UserName = '" + Text.SqlEncode(name) + "'");
                    name = (string)dr["name"];
                    m = 1;
                }
            }
            // Flushes the last poster's run; when no rows matched, name is still empty and nothing
            // is written.
            if (name != "")
                conn.Execute("update " + Fetch.TablePrefix + "user set UserDel=UserDel+" + m.ToString() + " where UserName = '" + Text.SqlEncode(name) + "'");
        }
        /// <summary>
        /// Deletes the comma-separated topic ids in mTid from this board and keeps the dependent
        /// counts consistent; SavePost checks with Text.IsNumberList before calling. Counts are
        /// read and applied first because they depend on rows that the delete removes.
        /// </summary>
        private void DelSomeTopic(string mTid)
        {
            //首先计算删除此主题除发贴数和主题数,进行数据统计的变更
            string todaynum = string.Empty;//今日贴数,要减去的数量
            int TopicNum = 0;
            int PostNum = 0;
            // Both provider branches run the same count of still-undeleted topics in the list; for
            // any other provider TopicNum stays 0.
            if (conn.Provider == DbProviderEnum.MsSql)
            {
                TopicNum = int.Parse(conn.GetScalar("SELECT count(1) from " + Fetch.TablePrefix + "topic where isdelete=0 and  topicid in (" + mTid + ")").ToString());
            }
            else if (conn.Provider == DbProviderEnum.Access)
            {
                TopicNum = int.Parse(conn.GetScalar("SELECT count(1) from " + Fetch.TablePrefix + "topic where isdelete=0 and  topicid in (" + mTid + ")").ToString());
            }
            // todaynum counts the listed topics posted today: on MsSql both dates are formatted
            // with CONVERT style 10 and compared, while Access compares DateValue results.
            if (conn.Provider == DbProviderEnum.MsSql)
            {
                todaynum = conn.GetScalar("SELECT count(1) from " + Fetch.TablePrefix + "topic where isdelete=0 and  CONVERT(char(10), dateandtime, 10)=CONVERT(char(10), GETDATE(), 10) and  topicid in (" + mTid + ")").ToString();
            }
            else if (conn.Provider == DbProviderEnum.Access)
            {
                todaynum = conn.GetScalar("SELECT count(1) from " + Fetch.TablePrefix + "topic where isdelete=0 and  DateValue(dateandtime) = DateValue(now()) and  topicid in (" + mTid + ")").ToString();
            }

            // PostNum totals the Child column, the reply count of each selected topic; the (int)
            // cast needs a non-null integer value in that column.
            PostNum = 0;
            string sqlreplies = "select Child as replies from " + Fetch.TablePrefix + "topic  where isdelete=0 and  topicid in (" + mTid + ") ";
            DataTable dr1 = conn.GetDataTable(sqlreplies);
            for (int i = 0; i < dr1.Rows.Count; i++)
            {
                DataRow rs = dr1.Rows[i];
                PostNum += (int)rs["replies"];
            }
            dr1.Dispose();

            // Each of the three board counters drops by its computed amount, or is set to 0 if
            // that would go below zero. For example, TopicNum 10 minus 5 gives 5, while TopicNum 3
            // minus 5 gives 0.
            if (conn.Provider == DbProviderEnum.Access)
            {
                conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=IIF(todaynum<=0 OR todaynum<" + int.Parse(todaynum) + ", 0, todaynum-" + int.Parse(todaynum) + "), TopicNum=IIF(TopicNum<=0 OR TopicNum<" + int.Parse(TopicNum.ToString()) + ", 0, TopicNum-" + int.Parse(TopicNum.ToString()) + "), PostNum=IIF(PostNum<=0 OR PostNum<" + PostNum + ", 0, PostNum-" + PostNum + ") where boardid=" + _boardid);
            }
            else
            {
                conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=(CASE WHEN todaynum<=0 OR todaynum<" + int.Parse(todaynum) + " THEN 0 ELSE todaynum-" + int.Parse(todaynum) + " END), TopicNum=(CASE WHEN TopicNum<=0 OR TopicNum<" + int.Parse(TopicNum.ToString()) + " THEN 0 ELSE TopicNum-" + int.Parse(TopicNum.ToString()) + " END), PostNum=(CASE WHEN PostNum<=0 OR PostNum<" + PostNum + " THEN 0 ELSE PostNum-" + PostNum + " END) where boardid=" + _boardid);
            }
            // Has to run before the delete below, because it reads the topic rows being removed.
            RebuildDatas(mTid); //在批量删除主题的时候同时在user里面减去用户发帖的数量
            // x is the number of topic rows actually deleted, and only rows in this board are
            // removed.
            int x = conn.ExecuteNonQuery("delete from " + Fetch.TablePrefix + "topic where boardid=" + _boardid.ToString() + " and topicid in(" + mTid + ")");
            // tablelist names the reply tables. Each one loses the rows whose rootid is one of the
            // listed topics in this board, and y totals the rows removed.
            DataTable tablelist = conn.GetDataTable("select * from " + Fetch.TablePrefix + "tablelist order by id asc");
            int y = 0;
            for (int i = 0; i < tablelist.Rows.Count; i++)
            {
                y += conn.ExecuteNonQuery("delete from " + tablelist.Rows[i]["tablename"] + " where rootid in(" + mTid + ") and  boardid=" + _boardid.ToString());
            }
            tablelist.Dispose();
            // Site statistics drop by the counts actually deleted. The cached board list and
            // topped topics are removed so they are rebuilt on the next read.
            StatisticHandler.Calculate("Replies", -y);
            StatisticHandler.Calculate("Topics", -x);
            Caching.Remove("Index_BoardList");
            Caching.Remove("ToppedTopics");

            // The id list is converted to uint values for TopicIndexManager; uint.Parse would
            // throw on an empty entry such as the one a trailing comma leaves.
            if (Text.IsNumberList(mTid))
            {
                string[] str = mTid.Split(new char[] { ',' });
                if (str != null && str.Length > 0)
                {
                    uint[] ids = new uint[str.Length];
                    for (int i = 0; i < ids.Length && i < str.Length; i++)
                    {
                        ids[i] = uint.Parse(str[i]);
                    }
                    TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, ids);
                }
            }

            MsgOnly.Text = "删除完成,共删除" + x.ToString() + "条主题和" + y.ToString() + "条回复！";
        }

        /// <summary>
        /// Handles a postback with two independent branches, delonly and delall, so both run if
        /// both fields are posted. Each branch catches any failure, shows a message and then calls
        /// Initialize so the list reflects the new state.
        /// </summary>
        private void SavePost()
        {
            if (Request["delonly"] != null && Request["delonly"] != string.Empty)
            {
                string prompt = Request["allchkbox"] == null ? string.Empty : Request["allchkbox"];
                // An empty selection or a value that is not a number list stops here with a
                // message and a refreshed list, and DelSomeTopic is never called.
                if (string.Empty == prompt)
                {
                    MsgOnly.Text = "没有选中需要删除的项!";
                    Initialize();
                    return;
                }
                if (!Text.IsNumberList(prompt))
                {
                    MsgOnly.Text = "对不起，地址栏参数错误，请不要私自篡改！";
                    Initialize();
                    return;
                }
                try
                {
                    DelSomeTopic(prompt);
                }
                catch
                {
                    MsgOnly.Text = "对不起，删除过程中发生错误！";
                }
                Initialize();
            }
            // Deletes every topic and reply in the board at once, with none of the per-user,
            // per-type, statistics or cache adjustments that DelSomeTopic makes; the board's
            // topicnum, todaynum and postnum are then set to 0.
            if (Request["delall"] != null && Request["delall"] != string.Empty)
            {
                try
                {
                    int TopicNum = conn.ExecuteNonQuery("delete from " + Fetch.TablePrefix + "topic where boardid=" + _boardid.ToString());
                    DataTable tablelist = conn.GetDataTable("select * from " + Fetch.TablePrefix + "tablelist order by id asc");
                    int PostNum = 0;
                    for (int i = 0; i < tablelist.Rows.Count; i++)
                    {
                        PostNum += conn.ExecuteNonQuery("delete from " + tablelist.Rows[i]["tablename"] + " where boardid=" + _boardid.ToString());
                    }
                    conn.Execute("update " + Fetch.TablePrefix + "board set topicnum=0,todaynum=0,postnum=0 where boardid=" + _boardid.ToString());
                    MsgAll.Text = "成功删除该版面下" + TopicNum.ToString() + "条主题和" + PostNum.ToString() + "条回复。";
                }
                catch
                {
                    MsgOnly.Text = "对不起，删除过程中发生错误！";
                }
                Initialize();
            }
        }
        /// <summary>
        /// Pages by skipping ids, not by row number: it takes the top Per topics by descending id
        /// that are not among the first Per*(CurrentPage-1) ids. With Per 20 on page 3, the 40
        /// newest ids are skipped and the next 20 are returned. The page size comes from the
        /// argument, while the page number and skip size come from the pager field.
        /// </summary>
        protected DataTable GetTopicList(Pager pag)
        {
            string sql = "select top " + pag.Per + " topicid,title,postusername,dateandtime from " + Fetch.TablePrefix + "topic where boardid=" + _boardid.ToString();
            if (pager.CurrentPage > 1)
                sql += " and topicid not in (select top " + (pager.Per * (pager.CurrentPage - 1)) + " topicid from " + Fetch.TablePrefix + "topic where boardid=" + _boardid.ToString() + " order by topicid desc)";

            sql += " order by topicid desc";
            return conn.GetDataTable(sql);
        }
        /// <summary>
        /// Loads the board's BoardType into the boardname span and binds one page of topics. A
        /// DBNull result is reported through Throw as a missing board.
        /// </summary>
        private void Initialize()
        {
            object obj = conn.GetScalar("select BoardType from " + Fetch.TablePrefix + "board where boardid=" + _boardid.ToString());
            if (obj is DBNull)
                Throw("版面不存在");

            boardname.Text = obj.ToString();

            // The topic count is queried only when the pager cannot supply a total itself; SetItem
            // keeps boardid in the pager's links so that paging stays on this board.
            if (!pager.GetTotal())
            {
                pager.Total = int.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + _boardid.ToString()).ToString());
            }
            pager.Calculate();
            pager.SetItem("boardid", _boardid.ToString());

            topiclist.DataSource = GetTopicList(pager);
            topiclist.DataBind();
        }

        /// <summary>
        /// Recounts usertopic and userpost for one batch of 150 users per request. Total and Next
        /// come back from the caller, and Total is counted only on the first call. With 320 users,
        /// Next=0 returns "150/320...,150,320", Next=150 returns 300 and Next=300 handles the last
        /// 20 users and writes "OK". An empty batch or any failure inside the loop writes "ERR".
        /// Every path ends the response.
        /// </summary>
        private void RebuildUsers()
        {
            int total = HttpContext.Current.Request["Total"] == null ? -1 : int.Parse(HttpContext.Current.Request["Total"].ToString());
            int nextstep = HttpContext.Current.Request["Next"] == null ? 0 : int.Parse(HttpContext.Current.Request["Next"].ToString());

            if (-1 == total)
            {
                total = (int)conn.GetScalar("SELECT count(*) FROM " + Fetch.TablePrefix + "user where isdelete=0");
            }

            int pageno = 150;
            string sql = string.Empty;

            if (nextstep == 0)
            {
                // Batches walk userid in descending order; a later batch skips the first nextstep
                // ids through a NOT IN subquery that uses the same order.
                sql = "select top " + pageno.ToString() + " userid from " + Fetch.TablePrefix + "user where isdelete=0 order by userid desc";
            }
            else
            {
                sql = "select top " + pageno.ToString() + " userid from " + Fetch.TablePrefix + "user where isdelete=0 and userid not in (select top " + nextstep.ToString() + " userid from " + Fetch.TablePrefix + "user where isdelete=0 order by userid desc) order by userid desc";
            }

            DataTable dt = conn.GetDataTable(sql);
            int usercount = dt.Rows.Count;
            if(usercount>0)
            {
                DataTable tablelist = conn.GetDataTable("select * from " + Fetch.TablePrefix + "tablelist order by id asc");
                for(int ii=0;ii<usercount;ii++)
                {
                    try
                    {
                        uint topicnum = 0;
                        uint postnum = 0;
                        // topicnum counts only topics not flagged deleted, while postnum adds up
                        // rows in every reply table for this user without an isdelete filter; both
                        // values overwrite the stored totals.
                        topicnum = uint.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where isdelete=0 and postuserid=" + dt.Rows[ii]["userid"].ToString()).ToString());
                        for (int i = 0; i < tablelist.Rows.Count; i++)
                        {
                            postnum += uint.Parse(conn.GetScalar("select count(*) from " + tablelist.Rows[i]["tablename"].ToString() + " where postuserid=" + dt.Rows[ii]["userid"].ToString()).ToString());
                        }
                        conn.Execute("update " + Fetch.TablePrefix + "user set usertopic=" + topicnum + ",userpost=" + postnum + " where userid=" + dt.Rows[ii]["userid"].ToString());

                    }
                    catch
                    {
                        HttpContext.Current.Response.Write("ERR");
                        HttpContext.Current.Response.End();
                    }
                }
            }
            else
            {
                HttpContext.Current.Response.Write("ERR");
                HttpContext.Current.Response.End();
            }
            // The result is "done/total(label),done,total"; the last two fields carry the values
            // the caller sends back as Next and Total.
            nextstep += pageno;

            string result = nextstep.ToString() + "/" + total.ToString() + "(已完成/总记录数)," + nextstep.ToString() + "," + total.ToString();
            if (nextstep >= total)
            {
                HttpContext.Current.Response.Write("OK");
                HttpContext.Current.Response.End();
            }
            else
            {
                HttpContext.Current.Response.Write(result);
                HttpContext.Current.Response.End();
            }
        }

        /// <summary>
        /// In rebuildusers mode RebuildUsers ends the response, so the code after it runs only for
        /// normal page requests. A first load renders the list, and a postback performs the delete.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (HttpContext.Current.Request["HtmlAction"] != null && HttpContext.Current.Request["HtmlAction"].ToLower() == "rebuildusers")
            {
                RebuildUsers();
            }
            if (!IsPostBack)
            {
                Initialize();
            }
            else
            {
                SavePost();
            }
            Finish();
        }

        /// <summary>
        /// The Load and ItemCreated handlers are attached before base.OnInit.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            this.InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            topiclist.ItemCreated += new RepeaterItemEventHandler(topiclist_ItemCreated);
        }

        /// <summary>
        /// Fills each repeater row's title link, author and date from the bound row. Items without
        /// a data row return early, and the link points to topic.aspx one directory up.
        /// </summary>
        private void topiclist_ItemCreated(object sender, RepeaterItemEventArgs e)
        {
            DataRowView drv = GetDataRowViewFromRepeaterItemEventArgs(e);
            if (null == drv)
                return;

            Anchor title = e.Item.FindControl("topictitle") as Anchor;
            Span author = e.Item.FindControl("topicauthor") as Span;
            Span date = e.Item.FindControl("topicdate") as Span;

            title.Href = "../topic.aspx?topicid=" + drv["topicid"].ToString();
            title.Text = drv["title"].ToString();
            author.Text = drv["postusername"].ToString();
            date.Text = drv["dateandtime"].ToString();
        }
    }
}
