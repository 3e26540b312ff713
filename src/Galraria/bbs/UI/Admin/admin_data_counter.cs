/*
 * Builds an admin statistics page. It shows counts of users, topics, posts and attachments over
 * four consecutive periods, the site-wide totals, and the number of people online. The constructor
 * reads `counttype`, which picks days, weeks or months. `Page_Load` then fills the column labels
 * and runs each counter in turn. `GetSqlArray` turns one date-diff query template into four period
 * queries, one per table column. The online section can also rebuild the online cache or reset
 * every member's online flag when the matching query-string value is "1".
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.Data;
using Galraria.bbs.Handlers;

using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
    /// <summary>
    /// Summary description for admin_data_counter.
    /// </summary>
    public class admin_data_counter : AdminMain
    {
        /// <summary>
        /// Period mode taken from `counttype`: 1 for days, 2 for weeks, 3 for months. It defaults
        /// to 1 when the value is not numeric. Only 1 to 3 match a switch case in
        /// `InitUserInterface` and `GetSqlArray`.
        /// </summary>
        private int _countType;
        protected HtmlTable table1, table2, table3;
        protected HtmlSelect selection;

        public admin_data_counter()
        {
            if (IsNumeric(Get("counttype")))
            {
                _countType = int.Parse(Get("counttype"));
            }
            else
            {
                _countType = 1;
            }
        }

        /// <summary>
        /// Writes the four column headings into row 2 of `table1`, oldest period first and the
        /// current period last in cell 4. This matches the order of the queries from `GetSqlArray`.
        /// </summary>
        private void InitUserInterface()
        {
            DateTime d = DateTime.Now;
            // The selection item index is the period mode minus one, so the drop-down shows the
            // mode in use.
            selection.Items[_countType - 1].Selected = true;
            string[] ss = new string[4];
            switch (_countType)
            {
                case 1:
                    ss[0] = d.AddDays(-3).ToString("M月d日");
                    ss[1] = d.AddDays(-2).ToString("M月d日");
                    ss[2] = d.AddDays(-1).ToString("M月d日");
                    ss[3] = "<font color='blue'>今日</font>" + d.ToString(" M月d日  现在是H:mm:ss");
                    break;
                case 2:
                    // `DayOfWeek` counts from Sunday as 0, so on a Wednesday the label reads 4/7
                    // days elapsed.
                    string current = "<font color='blue'>本周</font>  [已过" + ((int)d.DayOfWeek + 1) + "/7天]";
                    ss = new string[] { "再前一周", "前一周", "上周", current };
                    break;
                case 3:
                    ss[0] = d.AddMonths(-3).ToString("yyyy年M月");
                    ss[1] = d.AddMonths(-2).ToString("yyyy年M月");
                    ss[2] = d.AddMonths(-1).ToString("yyyy年M月");
                    // The `d` inside the custom format prints the day of the month. On the 10th of
                    // a 31-day month the label ends with 10/31.
                    ss[3] = "<font color='blue'>本月</font>" + d.ToString(" yyyy-M  [已过d") + "/" + DateTime.DaysInMonth(d.Year, d.Month) + "天]";
                    break;
            }
            for (int i = 0; i < ss.Length; i++)
            {
                ((HtmlContainerControl)(table1.Rows[2].Cells[i + 1])).InnerHtml = ss[i];
            }
        }

        /// <summary>
        /// Fills the `{0}` slot of the template with the date-diff unit and the `{1}` slot with the
        /// provider's current-date function. It then appends a condition on the difference. Index 0
        /// is the oldest period and index 3 is the current one.
        /// </summary>
        private string[] GetSqlArray(string sql)
        {
            string[] _sql = new string[4];
            DateTime d = DateTime.Now;
            switch (_countType)
            {
                case 1:
                    // Each day column matches an exact day difference: 3, 2, 1 and 0 days ago.
                    _sql[0] = string.Format(sql, "d", conn.DbDateFunc) + "=3";
                    _sql[1] = string.Format(sql, "d", conn.DbDateFunc) + "=2";
                    _sql[2] = string.Format(sql, "d", conn.DbDateFunc) + "=1";
                    _sql[3] = string.Format(sql, "d", conn.DbDateFunc) + "=0";
                    break;
                case 2:
                    // Week ranges are counted back from the current week, which started on Sunday.
                    // On a Wednesday (n = 3) the current week is 0–3 days ago, the previous week
                    // 4–10, then 11–17, then 18–24.
                    int n = (int)d.DayOfWeek;
                    _sql[0] = string.Format(sql, "d", conn.DbDateFunc) + "between " + (n + 15) + " and " + (n + 21);
                    _sql[1] = string.Format(sql, "d", conn.DbDateFunc) + "between " + (n + 8) + " and " + (n + 14);
                    _sql[2] = string.Format(sql, "d", conn.DbDateFunc) + "between " + (n + 1) + " and " + (n + 7);
                    _sql[3] = string.Format(sql, "d", conn.DbDateFunc) + "between 0 and " + n;
                    break;
                case 3:
                    // Month mode uses the `m` unit with exact differences of 3 to 0 months.
                    _sql[0] = string.Format(sql, "m", conn.DbDateFunc) + "=3";
                    _sql[1] = string.Format(sql, "m", conn.DbDateFunc) + "=2";
                    _sql[2] = string.Format(sql, "m", conn.DbDateFunc) + "=1";
                    _sql[3] = string.Format(sql, "m", conn.DbDateFunc) + "=0";
                    break;
            }
            return _sql;
        }

        /// <summary>
        /// The `{0}` and `{1}` placeholders are handed through `DbDateDiff` so that `GetSqlArray`
        /// can fill them per period. Deleted users are excluded.
        /// </summary>
        private void GetUserCount()
        {
            string sql = "select count(*) from " + Fetch.TablePrefix + "user where isdelete=0 and " +
                conn.DbDateDiff("{0}", "JoinDate", "{1}");
            string[] sqls = GetSqlArray(sql);
            // Each scalar count goes into row 3 of `table1`, in the column matching its period.
            // Topics, posts and attachments use rows 4, 5 and 6 in the same way.
            for (int i = 0; i < sqls.Length; i++)
            {
                ((HtmlContainerControl)(table1.Rows[3].Cells[i + 1])).InnerHtml = conn.GetScalar(sqls[i]) + " 人";
            }
        }

        private void GetTopicCount()
        {
            string sql = "select count(*) from " + Fetch.TablePrefix + "topic where isdelete=0 and " +
                conn.DbDateDiff("{0}", "DateAndTime", "{1}");
            string[] sqls = GetSqlArray(sql);
            for (int i = 0; i < sqls.Length; i++)
            {
                ((HtmlContainerControl)(table1.Rows[4].Cells[i + 1])).InnerHtml = conn.GetScalar(sqls[i]) + " 个";
            }
        }

        private void GetPostCount()
        {
            // Posts are read from the current post table, and only rows with `LockTopic` 0 are
            // counted.
            string sql = "select count(*) from " + Property.CurrentPostTable + " where LockTopic=0 and " +
                conn.DbDateDiff("{0}", "DateAndTime", "{1}");
            string[] sqls = GetSqlArray(sql);
            for (int i = 0; i < sqls.Length; i++)
            {
                ((HtmlContainerControl)(table1.Rows[5].Cells[i + 1])).InnerHtml = conn.GetScalar(sqls[i]) + " 帖";
            }
        }

        private void GetAttachCount()
        {
            string sql = "select count(*) from " + Fetch.TablePrefix + "upfile where " +
                conn.DbDateDiff("{0}", "F_Addtime", "{1}");
            string[] sqls = GetSqlArray(sql);
            for (int i = 0; i < sqls.Length; i++)
            {
                ((HtmlContainerControl)(table1.Rows[6].Cells[i + 1])).InnerHtml = conn.GetScalar(sqls[i]) + " 个";
            }
        }

        private void GetTotalCount()
        {
            string[] sql = new string[] { "Users", "Topics", "Replies" };
            string[] s = new string[] { "人", "个", "帖" };
            string[] objS = StatisticHandler.GetValues(sql);
            // The stored Replies value is replaced by replies plus topics, so row 3 of `table2`
            // shows all posts. Both values must parse as long.
            objS[2] = (long.Parse(objS[2]) + long.Parse(objS[1])).ToString(); //回帖加上主题的计数
            for (int i = 0; i < 3; i++)
            {
                ((HtmlContainerControl)(table2.Rows[i + 1].Cells[1])).InnerHtml = "<font color='blue'>" + objS[i] + "</font> " + s[i];
            }
            //处理附件统计
            string _u_sql = "";
            // On MSSQL each file size is converted to `numeric(20,0)` before summing. For other
            // providers the column is summed as is.
            if (conn.Provider == DbProviderEnum.MSSQL)
                _u_sql = " select count(*), sum(convert(numeric(20,0), F_FileSize)) from " + Fetch.TablePrefix + "upfile ";
            else
                _u_sql = " select count(*), sum(F_FileSize) from " + Fetch.TablePrefix + "upfile ";
            System.Data.IDataReader dr = conn.GetReader(_u_sql);
            if (dr.Read())
            {
                int _c = (int)dr[0];
                // The sum is null when there are no attachments, and that case shows 0. Otherwise
                // the byte total is divided by 1024 to give KB.
                double _f = dr[1] is System.DBNull ? 0 : System.Convert.ToDouble(dr[1]) / 1024;
                string _s = "KB";
                // The reader is closed before any further work in both branches, so the connection
                // is freed for later queries in `GetOnlineCount`.
                dr.Close();//关掉DataReader!!!
                // Sizes above 1000 KB switch to MB. For example, 2,048,000 bytes gives 2000 KB,
                // which becomes 1.953 MB and prints as 2.0.
                if (_f > 1000)
                {
                    _f = _f / 1024;
                    _s = "MB";
                }
                table2.Rows[4].Cells[1].InnerHtml = "<font color='blue'>" + _c + "</font> 个附件共 <font color='blue'>" + _f.ToString("f1") + "</font> " + _s;
            }
            else
            {
                dr.Close();
            }
        }

        /// <summary>
        /// Fills three rows of `table3`: current online counts, the historical peak, and a link to
        /// repair members' online flags.
        /// </summary>
        private void GetOnlineCount()
        {
            string fx = Get("fixonline");
            string ud = Get("updateonline");
            // `counttype` is URL-encoded into both action links so the page comes back in the same
            // period mode.
            string x = HttpUtility.UrlEncode(Get("counttype"));
            // The second argument is true only when the request carries `updateonline=1`.
            Online eol = new Online(conn, (ud == "1"));
            string tmp = "当前共 <font color='blue'>" + eol.OnlineList.Total + "</font> 人在线，";
            tmp += "其中注册会员 <font color='blue'>" + eol.OnlineList.UserCount + "</font> 人，";
            tmp += "游客 <font color='blue'>" + eol.OnlineList.GuestCount + "</font> 人。";
            tmp += "该统计来源于缓存，点击这里<a href='?updateonline=1&counttype=" + x + "'>更新在线缓存</a>";
            if (ud == "1") { tmp += " &nbsp;<font color='blue'>[已更新]</font>"; }
            ((HtmlContainerControl)(table3.Rows[1].Cells[1])).InnerHtml = tmp;

            string[] sql = new string[] { "MaxOnlines", "MaxOnlineTime" };
            string[] objS = StatisticHandler.GetValues(sql);
            tmp = "历史最高 <font color='blue'>" + objS[0] + "</font> 人同时在线，";
            tmp += "发生在 <font color='blue'>" + objS[1] + "</font>";
            ((HtmlContainerControl)(table3.Rows[2].Cells[1])).InnerHtml = tmp;

            tmp = "论坛长时间运行后，会导致注册会员“是否在线”这个属性出现偏差，";
            tmp += "点击这里<a href='?fixonline=1&counttype=" + x + "'>修正所有注册会员在线情况</a>";
            if (fx == "1")
            {
                // The reset to 0 has to run before the second update. Together they leave
                // `isonline` as 1 only for user names present in the online table with a nonzero
                // `power`.
                conn.Execute("update " + Fetch.TablePrefix + "user set isonline=0");
                conn.Execute("update " + Fetch.TablePrefix + "user set isonline=1 where UserName in (select UserName from " + Fetch.TablePrefix + "online where power<>0)");
                tmp += " &nbsp;<font color='blue'>[已修正]</font>";
            }
            ((HtmlContainerControl)(table3.Rows[3].Cells[1])).InnerHtml = tmp;
        }

        /// <summary>
        /// Each step writes its own table cells. `Finish` runs once after all of them.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            InitUserInterface();
            GetUserCount();
            GetTopicCount();
            GetPostCount();
            GetAttachCount();
            GetTotalCount();
            GetOnlineCount();
            Finish();
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// `Page_Load` is hooked to `Load` here, before the base `OnInit` runs.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
