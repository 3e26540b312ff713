/*
 * Recalculates forum statistics on demand from an admin form, through one of two paths. `FixTotal`
 * refreshes each board's today count, recounts the site-wide figures and stores them through
 * `StatisticHandler`. `FixBoards` recounts topics, posts and per-category topic counts for every
 * board and writes them to the board rows, then sums the per-board figures into the site-wide
 * totals it stores. Both paths build their HTML report in the shared `_sb` buffer and end by
 * calling `UpdateGroupData`. `Page_Load` chooses the path from the posted `options` value and
 * renders the buffer into the result table.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Text;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
    /// <summary>
    /// Summary description for admin_data_fix.
    /// </summary>
    public class admin_data_fix : AdminMain
    {
        /// <summary>
        /// Report buffer shared by `FixTotal` and `FixBoards`. It is filled by `Append` and by
        /// `Insert` at position 0, and read once by `Page_Load`.
        /// </summary>
        private StringBuilder _sb;
        protected HtmlInputRadioButton fixtotal, fixboards;
        protected HtmlTable result;

        public admin_data_fix()
        {
            _sb = new StringBuilder();
        }

        /// <summary>
        /// Wraps the number in a span using the default `nf1` class. The overload below takes the
        /// class name explicitly.
        /// </summary>
        private string SetColor(int i)
        {
            return "<span class='nf1'>" + i + "</span>";
        }

        private string SetColor(int i, string className)
        {
            return "<span class='" + className + "'>" + i + "</span>";
        }

        //保存至缓存
        private void SaveXml(int users, int topics, int replies, int todaytopics, int maxpost)
        {
            // The five keys and values pair up by index when passed to
            // `StatisticHandler.SetValues`.
            string[] objS = new string[] { "Users", "Topics", "Replies", "TodayTopics", "MaxPost" };
            string[] strS = new string[] { users.ToString(), topics.ToString(), replies.ToString(), todaytopics.ToString(), maxpost.ToString() };
            StatisticHandler.SetValues(objS, strS);
        }

        /// <summary>
        /// Loops over every board to refresh `TodayNum`, then recounts users, topics, replies and
        /// today's posts for the whole site.
        /// </summary>
        private void FixTotal()
        {
            System.Data.DataTable dt = conn.GetDataTable("select boardid from " + Fetch.TablePrefix + "board");
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Today's posts are matched by comparing calendar dates as text. On MSSQL
                // `CONVERT` style 10 is used on both sides. Providers other than MSSQL and OleDb
                // skip this per-board update.
                if (conn.Provider == DbProviderEnum.MSSQL)
                {
                    conn.Execute("UPDATE " + Fetch.TablePrefix + "board SET TodayNum =(SELECT COUNT(*) FROM " + Property.CurrentPostTable + " WHERE (CONVERT(char(10), DateAndTime, 10) = CONVERT(char(10), GETDATE(), 10)) AND (LockTopic = 0) AND (Boardid = " + dt.Rows[i]["boardid"] + ")) WHERE (boardid = " + dt.Rows[i]["boardid"] + ")");
                }
                else if (conn.Provider == DbProviderEnum.OleDb)
                {
                    // OleDb compares `Format(..., 'yyyy-mm-dd')` of the post time and of `Now()`.
                    conn.Execute("UPDATE " + Fetch.TablePrefix + "board SET TodayNum =(SELECT COUNT(*) FROM " + Property.CurrentPostTable + " WHERE (Format(DateAndTime, 'yyyy-mm-dd') = Format(Now(), 'yyyy-mm-dd')) AND (LockTopic = 0) AND (Boardid = " + dt.Rows[i]["boardid"] + ")) WHERE (boardid = " + dt.Rows[i]["boardid"] + ")");
                }
            }
            // A day difference of 0 from the provider's current-date function selects today's
            // unlocked posts. The result is cast directly to int.
            int todaytopics = (int)conn.GetScalar("SELECT count(*) FROM " + Property.CurrentPostTable + " WHERE (" + conn.DbDateDiff("d", conn.DbDateFunc, "DateAndTime") + " = 0) and locktopic=0");
            int users = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "user where isdelete=0");
            int topics = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where isdelete=0");
            // The sum of `Child` over live topics is the reply count. With no topics the sum is
            // null, which turns into an empty string and is treated as 0 below.
            object postscount = conn.GetScalar("select sum(Child) from " + Fetch.TablePrefix + "topic where isdelete=0");
            int maxpost = int.Parse(StatisticHandler.GetValue("YestodayTopics"));
            int won = int.Parse(StatisticHandler.GetValue("MaxPost"));//原来的帖数
            // The stored peak is kept at the larger of yesterday's topic count and the previous
            // peak. For example, yesterday 120 and a stored peak of 95 gives 120.
            maxpost = (maxpost > won) ? maxpost : won;
            int posts = (postscount.ToString() == string.Empty) ? 0 : int.Parse(postscount.ToString());
            SaveXml(users, topics, posts, todaytopics, maxpost);
            _sb.Append("计算结束，结果如下：<br />\r\n");
            _sb.AppendFormat("会员数: {0} 人<br />\r\n", SetColor(users));
            _sb.AppendFormat("主题数: {0} 个<br />\r\n", SetColor(topics));
            _sb.AppendFormat("回帖数: {0} 篇<br />\r\n", SetColor(posts));
            _sb.AppendFormat("帖总数: {0} 个 &nbsp;(主题数+回帖数)<br />\r\n", SetColor(topics + posts));
            _sb.Append("今日帖: " + SetColor(todaytopics) + " 篇(包括已删除回帖)<br />\r\n");
            // This line is inserted at the start, so the peak-day line comes before the
            // "calculation finished" line in the report.
            _sb.Insert(0, "最高日: " + SetColor(maxpost) + " 帖<br />\r\n");
            _sb.Append("已将此结果更新至缓存文件 statistic.xml 中");
            // Group data is refreshed after the statistics are saved.
            new group().UpdateGroupData(conn);
        }

        /// <summary>
        /// Boards are read by `RootID`, then `orders`, which sets the order of the per-board lines
        /// in the report.
        /// </summary>
        private void FixBoards()
        {
            int topics = 0;
            int posts = 0;
            System.Data.DataTable dt = conn.GetDataTable("select boardid from " + Fetch.TablePrefix + "board order by RootID asc, orders asc");
            _sb.Append("各版面统计如下 (主题 | 帖子)：<br />\r\n");
            foreach (System.Data.DataRow dr in dt.Rows)
            {
                int _topics = 0;
                int _posts = 0;
                // One query returns the live topic count, the summed replies and the board's
                // `boardtype`. Only topics with `isdelete` 0 and `isaudit` 0 are counted. The
                // board type is shortened to 16 through `Left` for display.
                string sql = "select count(*), sum(" + Fetch.TablePrefix + "topic.Child), (select boardtype from " + Fetch.TablePrefix + "board where boardid=" + dr["boardid"] + ") as boardtype" +
                    " from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete = 0 And isaudit = 0 ";
                System.Data.IDataReader rs = conn.GetReader(sql);
                if (rs.Read())
                {
                    _topics = rs.GetInt32(0);
                    // A null reply sum becomes 0. If no row is read, both per-board counts stay 0.
                    _posts = rs[1].ToString() == "" ? 0 : int.Parse(rs[1].ToString());
                    _sb.AppendFormat("<span>{0}</span> : &nbsp; {1} | {2}<br />\r\n",
                        Left(rs["boardtype"], 16), SetColor(_topics, "nf3"), SetColor(_topics + _posts, "nf3"));
                }
                // The reader is closed before the per-category scalar queries run on the same
                // connection.
                rs.Close();

                // Seven separate counts, for `class_label` 0 through 6, each exclude topics
                // flagged `istop` or `istopall`. They are stored per board next to the overall
                // `TopicNum` and `PostNum`.
                int topicnum_common = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=0").ToString());
                int topicnum_vote = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=1").ToString());
                int topicnum_activity_convene = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=2").ToString());
                int topicnum_merchandise = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=3").ToString());
                int topicnum_reward = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=4").ToString());
                int topicnum_video = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=5").ToString());
                int topicnum_pk = Int32.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(dr["boardid"].ToString()) + " and isdelete=0 and istop=0 and istopall=0 and isaudit=0 and class_label=6").ToString());

                // `PostNum` receives replies only. The report line above shows topics plus
                // replies.
                conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_common=" + topicnum_common + ",topicnum_vote=" + topicnum_vote + ",topicnum_activity_convene=" + topicnum_activity_convene + ",topicnum_merchandise=" + topicnum_merchandise + ",topicnum_reward=" + topicnum_reward + ",topicnum_video=" + topicnum_video + ",topicnum_pk=" + topicnum_pk +
                ",TopicNum=" + _topics.ToString() + ", PostNum=" + _posts.ToString() + " where boardid=" + int.Parse(dr["boardid"].ToString()));

                topics += _topics;
                posts += _posts;
            }
            _sb.Append("并已将此结果更新到各个版面的记录");

            //统计全站数据
            int users = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "user where isdelete=0");
            // Today's posts here are those with `DateAndTime` after the date function minus one,
            // not the day-difference test used in `FixTotal`.
            int todaytopics = (int)conn.GetScalar("SELECT count(*) FROM " + Property.CurrentPostTable + " WHERE (DateAndTime > " + conn.DbDateFunc + " - 1)");
            int maxpost = int.Parse(StatisticHandler.GetValue("YestodayTopics"));
            int won = int.Parse(StatisticHandler.GetValue("MaxPost"));//原来的帖数
            maxpost = (maxpost > won) ? maxpost : won;
            SaveXml(users, topics, posts, todaytopics, maxpost);
            // These inserts at position 0 run in reverse. The final report reads: heading, peak
            // day, today, users, topics, replies, total, saved note, then the per-board list.
            _sb.Insert(0, "并已将此结果保存至缓存文件 statistic.xml 中<br />\r\n<br />\r\n");
            _sb.Insert(0, "帖总数: " + SetColor(topics + posts) + " 个 &nbsp;(主题数+回帖数)<br />\r\n");
            _sb.Insert(0, "回帖数: " + SetColor(posts) + " 篇<br />\r\n");
            _sb.Insert(0, "主题数: " + SetColor(topics) + " 个<br />\r\n");
            _sb.Insert(0, "会员数: " + SetColor(users) + " 人<br />\r\n");
            _sb.Insert(0, "今日帖: " + SetColor(todaytopics) + " 篇(包括已删除回帖)<br />\r\n");
            _sb.Insert(0, "最高日: " + SetColor(maxpost) + " 帖<br />\r\n");
            _sb.Insert(0, "计算结束，总统计数如下：<br />\r\n");
            new group().UpdateGroupData(conn);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                result.Visible = false;
            }
            else
            {
                // Only "fixboards" runs `FixBoards`. "fixtotal", any other value or a missing
                // value falls to `FixTotal`. The chosen radio button is checked again so the form
                // keeps the selection.
                switch (Post("options"))
                {
                    case "fixtotal":
                    default:
                        FixTotal();
                        fixtotal.Checked = true;
                        break;
                    case "fixboards":
                        FixBoards();
                        fixboards.Checked = true;
                        break;
                }
                result.Visible = true;
                // Row 1, cell 0 of the result table receives the report built during the chosen
                // recalculation. On the first request the table stays hidden.
                result.Rows[1].Cells[0].InnerHtml = _sb.ToString();
            }
            Finish();
        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            // `InitializeComponent` attaches `Page_Load` before the base `OnInit` runs.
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
