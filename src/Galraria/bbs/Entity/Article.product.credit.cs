/*
 * Runs the trading module's account, credit and trade-list queries and a per-user statistics
 * summary, and also pages the current user's own event, PK and reward topics. In product, most
 * queries select rows by a user name that goes through SqlEncode, and by a numeric status code
 * chosen with a switch. GeCtradData uses the same per-instance cache pattern as the other product
 * getters. The mymsg methods share a paging routine. Each one asks TempPager for a total if it has
 * none, calls Calculate, and then takes the next page of topics by ascending topicid.
 */
using System;
using System.Data;
using System.Text;
using Galraria.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.bbs.Entity;
using System.Web;

namespace Galraria.bbs.Entity
{
    public partial class Article {
        /// <summary>
        /// 交易模块实体类
        /// </summary>
        public partial class product
        {
            /// <summary>
            /// 显示交易帐目
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="user"></param>
            /// <returns></returns>
            public DataTable GetCredeAcount(Connection conn, Object user)
            {
                // The user's prostore row is created on first view, but only for names that exist
                // in the user table.
                DataTable dt = conn.GetDataTable("select * from " + Fetch.TablePrefix + "prostore where username='" + Text.SqlEncode(user.ToString()) + "'");
                if (dt.Rows.Count <= 0)
                {
                    // The (int) unboxing cast needs the provider to return count(*) as an Int32.
                    if ((int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "user where username='" + Text.SqlEncode(user.ToString()) + "'") > 0)
                    {
                        // After the insert the row is read back, so the caller receives the
                        // defaults the database filled in.
                        conn.Execute("insert into " + Fetch.TablePrefix + "prostore(username)values('" + Text.SqlEncode(user.ToString()) + "')");
                        dt = conn.GetDataTable("select * from " + Fetch.TablePrefix + "prostore where username='" + Text.SqlEncode(user.ToString()) + "'");
                    }
                    else
                    {
                        // An unknown user only gets a prompt, and the empty table is still
                        // returned.
                        UtilityHandler.Prompt("你要查看的用户不存在。");
                    }
                }
                return dt;
            }

            /// <summary>
            /// 显示个人信用
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="username"></param>
            /// <returns></returns>
            public DataTable GetMyCrede(Connection conn, Object username)
            {
                // Credit entries received by the user (credtusername) are listed with the trade's
                // product name and amount, whatever the credtype.
                string sql = "SELECT credstat, credfdesc, proname, tramoney, credfusername,credtusername FROM "
                    + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procredit as b where a.protradeid=b.protradeid "
                    + "and b.credtusername='" + Text.SqlEncode(username.ToString()) + "'";
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 显示买方信用
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="username"></param>
            /// <returns></returns>
            public DataTable GetMyCredeF(Connection conn, Object username)
            {
                // The same as GetMyCrede, limited to credtype 0.
                string sql = "SELECT credstat, credfdesc, proname, tramoney, credfusername,credtusername FROM "
                    + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procredit as b where a.protradeid=b.protradeid "
                    + "and b.credtusername='" + Text.SqlEncode(username.ToString()) + "' and b.credtype=0";
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 显示卖方信用
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="username"></param>
            /// <returns></returns>
            public DataTable GetMyCredeS(Connection conn, Object username)
            {
                // The same as GetMyCrede, limited to credtype 1.
                string sql = "SELECT credstat, credfdesc, proname, tramoney, credfusername,credtusername FROM "
                    + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procredit as b where a.protradeid=b.protradeid "
                    + "and b.credtusername='" + Text.SqlEncode(username.ToString()) + "' and b.credtype=1";
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 显示个人被交易信用
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="username"></param>
            /// <returns></returns>
            public DataTable GetMyCredeT(Connection conn, Object username)
            {
                // The reverse direction: credit entries the user gave (credfusername).
                string sql = "SELECT credstat, credfdesc, proname, tramoney, credfusername,credtusername FROM "
                    + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procredit as b where a.protradeid=b.protradeid "
                    + "and b.credfusername='" + Text.SqlEncode(username.ToString()) + "'";
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 购买管理
            /// </summary>
            /// <param name="conn">链接接口</param>
            /// <param name="stat"></param>
            /// <param name="user"></param>
            /// <returns></returns>
            public DataTable GetCrede(Connection conn, int stat, User user)
            {
                string sql = "";
                // Each stat value picks a trastat or traiscredit filter over the trades where the
                // user is tratusername. Every case joins the trade to its product, counter and
                // topic so that the title and topicid can be shown.
                switch (stat)
                {
                    case 0://以下为进行中的操作
                        // Case 0 covers trastat 1, 2, 3, 4 and 7 together.
                        sql = "select a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat in (1, 2, 3, 4, 7) and a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        break;
                    case 1:
                        // Case 1 filters on traiscredit 2 or 3 instead of trastat.
                        sql = "select a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "(a.traiscredit=2 or a.traiscredit=3) and a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 2:
                        // Case 2 also returns traiscredit, so the caller can tell the rows with
                        // trastat 5 apart.
                        sql = "select a.tracount,a.protradeid,a.traiscredit,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "a.trafusername,d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and a.trastat=5" + " and a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 3:
                        sql = "select a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat in (8, 9) and a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 4:
                        sql = "select a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat in (6, 10) and a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 5:
                        sql = "select a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat=0 and a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 6:
                        sql = "select a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.tratusername='" + Text.SqlEncode(user.Name) + "'";
                        // Case 6 has no status filter and returns all of the user's trades of this
                        // kind.
                        break;

                    case 8://搜索
                        string skey = (HttpContext.Current.Request.QueryString["v"] == null ? "" : HttpContext.Current.Request.QueryString["v"].ToString());
                        // The search key comes from the query string v, defaults to empty text,
                        // and is wrapped in % for a substring match. An empty key matches every
                        // product name.
                        sql = "select d.topicid,a.tracount,a.protradeid,b.topicid,a.tramoney,a.trastat,a.proname,a.trafusername,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and c.counterid=b.id and c.id=a.productid and "
                            + "a.tratusername='" + Text.SqlEncode(user.Name) + "' and a.proname like '%" + Text.SqlEncode(skey) + "%'";
                        break;


                }
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 售出管理
            /// </summary>
            /// <param name="conn">链接接口</param>
            /// <param name="stat"></param>
            /// <param name="user"></param>
            /// <returns></returns>
            public DataTable GetCredeS(Connection conn, int stat, User user)
            {
                // The same status cases as GetCrede, but keyed on trafusername, and each row
                // returns tratusername as the other party.
                string sql = "";
                switch (stat)
                {
                    case 0://以下为进行中的操作
                        sql = "select a.tracount,a.protradeid,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat in (1, 2, 3, 4, 7) and a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;
                    case 1:
                        sql = "select a.tracount,a.protradeid,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "(a.traiscredit=2 or a.traiscredit=3) and a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 2:
                        sql = "select a.tracount,a.protradeid,a.traiscredit,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and a.trastat=5" + " and a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 3:
                        sql = "select a.tracount,a.protradeid,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat in (8, 9) and a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 4:
                        sql = "select a.tracount,a.protradeid,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat in (6, 10) and a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 5:
                        sql = "select a.tracount,a.protradeid,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trastat=0 and a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 6:
                        sql = "select a.tracount,a.protradeid,a.tratusername,b.topicid,a.tramoney,a.trastat,a.proname,"
                            + "d.title,c.id as cid from " + Fetch.TablePrefix + "Topic as d," + Fetch.TablePrefix + "protrade as a, " + Fetch.TablePrefix + "procounter as b, "
                            + "" + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and c.id=a.productid and "
                            + "a.trafusername='" + Text.SqlEncode(user.Name) + "'";
                        break;
                    case 7:
                        // Case 7 lists the user's own products through procounter.username, with
                        // their sale counters, instead of trades.
                        sql = "select d.title,c.id as cid,d.topicid as topicid, c.trasucesscount,c.traingcount,"
                            + "c.pronowprice,c.proname,c.prodate,c.protype,c.proimg from " + Fetch.TablePrefix + "Topic as d, "
                            + Fetch.TablePrefix + "procounter as b, " + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id and b.username='" + Text.SqlEncode(user.Name) + "'";
                        break;

                    case 8://搜索
                        // This search matches the product table's name over the user's own
                        // counters. GetCrede's search matches the trade's stored name.
                        string skey = (HttpContext.Current.Request.QueryString["v"] == null ? "" : HttpContext.Current.Request.QueryString["v"].ToString());
                        sql = "select d.title,c.id as cid,d.topicid as topicid, c.trasucesscount,c.traingcount,"
                            + "c.pronowprice,c.proname,c.prodate,c.protype,c.proimg from " + Fetch.TablePrefix + "Topic as d, "
                            + Fetch.TablePrefix + "procounter as b, " + Fetch.TablePrefix + "product as c where d.topicid=b.topicid and  c.counterid=b.id "
                            + "and b.username='" + Text.SqlEncode(user.Name) + "' and c.proname like '%" + Text.SqlEncode(skey) + "%'";
                        break;


                }
                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 查询交易统计
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="user"></param>
            /// <returns></returns>
            public DataTable GetCountPro(Connection conn, User user)
            {
                string sql = string.Empty;
                // Five single-column queries are joined by union all into column c, and the caller
                // reads the rows by position. The parentheses let "union all" sit right next to
                // them with no spaces.
                if (conn.Provider == DbProviderEnum.SQLSERVER)
                {
                    // Row 1 counts the products that still have stock, that is, procount greater
                    // than trasucesscount.
                    sql = "(SELECT COUNT(*) AS c FROM " + Fetch.TablePrefix + "product a," + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id and b.username = '" + Text.SqlEncode(user.Name) + "' and a.procount - a.trasucesscount > 0)";
                    sql = sql + "union all";
                    // Row 2 adds that the end date is less than one second before now. An end date
                    // 10 s ahead gives -10 and counts, and one 5 s past gives 5 and does not
                    // count.
                    sql = sql + "(SELECT COUNT(*) AS c FROM " + Fetch.TablePrefix + "product a," + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id and DATEDIFF(second, proenddate, getdate())<1 and b.username = '" + Text.SqlEncode(user.Name) + "' and a.procount - a.trasucesscount > 0)";
                    sql = sql + "union all";
                    // Row 3 is sales revenue at the current price, row 4 is units sold, and row 5
                    // is the traingcount total. A SUM over no rows returns NULL.
                    sql = sql + "(SELECT sum(a.trasucesscount*a.pronowprice) as c FROM " + Fetch.TablePrefix + "product a, " + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id AND b.username = '" + Text.SqlEncode(user.Name) + "')";
                    sql = sql + "union all";
                    sql = sql + "(SELECT sum(a.trasucesscount) as c FROM " + Fetch.TablePrefix + "product a, " + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id AND b.username = '" + Text.SqlEncode(user.Name) + "')";
                    sql = sql + "union all";
                    sql = sql + "(SELECT sum(a.traingcount) as c FROM " + Fetch.TablePrefix + "product a, " + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id AND b.username = '" + Text.SqlEncode(user.Name) + "')";
                }
                else if (conn.Provider == DbProviderEnum.ACCESS)
                {
                    // This is the same five-row layout in Access syntax, with DATEDIFF('s', …) and
                    // now().
                    sql = "(SELECT COUNT(*) AS c FROM " + Fetch.TablePrefix + "product a," + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id and b.username = '" + Text.SqlEncode(user.Name) + "' and a.procount - a.trasucesscount > 0)";
                    sql = sql + "union all";
                    sql = sql + "(SELECT COUNT(*) AS c FROM " + Fetch.TablePrefix + "product a," + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id and DATEDIFF('s', proenddate, now())<1 and b.username = '" + Text.SqlEncode(user.Name) + "' and a.procount - a.trasucesscount > 0)";
                    sql = sql + "union all";
                    sql = sql + "(SELECT sum(a.trasucesscount*a.pronowprice) as c FROM " + Fetch.TablePrefix + "product a, " + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id AND b.username = '" + Text.SqlEncode(user.Name) + "')";
                    sql = sql + "union all";
                    sql = sql + "(SELECT sum(a.trasucesscount) as c FROM " + Fetch.TablePrefix + "product a, " + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id AND b.username = '" + Text.SqlEncode(user.Name) + "')";
                    sql = sql + "union all";
                    sql = sql + "(SELECT sum(a.traingcount) as c FROM " + Fetch.TablePrefix + "product a, " + Fetch.TablePrefix + "procounter b WHERE a.counterid = b.id AND b.username = '" + Text.SqlEncode(user.Name) + "')";
                }


                return conn.GetDataTable(sql);
            }

            /// <summary>
            /// 获得用户交易数据
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="user"></param>
            /// <returns></returns>
            public string[] GeCtradData(Connection conn, string user)
            {
                // The cache is per instance, not per name, so a second call with another user
                // returns the first user's values.
                if (this.mGeCtradData == null)
                {
                    // The slot order is 0 trafutong, 1 buycredit, 2 sellcredit, 3 JoinDate.
                    mGeCtradData = new string[4];

                    string sql = "select trafutong,buycredit,sellcredit,JoinDate from " + Fetch.TablePrefix + "user where username='" + Text.SqlEncode(user) + "'";
                    DataTable dt = conn.GetDataTable(sql);
                    if (dt.Rows.Count <= 0)
                    {
                        // Response.End stops the request when the user does not exist, before the
                        // empty table is indexed.
                        HttpContext.Current.Response.End();
                    }
                    mGeCtradData[0] = dt.Rows[0]["trafutong"].ToString();
                    mGeCtradData[1] = dt.Rows[0]["buycredit"].ToString();
                    mGeCtradData[2] = dt.Rows[0]["sellcredit"].ToString();
                    mGeCtradData[3] = dt.Rows[0]["JoinDate"].ToString();
                }
                return mGeCtradData;
            }
        }

        #region mymsg我的议事厅
        /// <summary>
        /// 我的信件实体 
        /// </summary>
        public partial class mymsg {
      
            /// <summary>
            /// 构造函数
            /// </summary>
            public mymsg()
            {
                 
            }

            /// <summary>
            /// 会议实体/我发起的会议
            /// </summary>
            /// <param name="conn"></param>
            /// <param name="user"></param>
            /// <param name="_TplPager"></param>
            /// <returns></returns>
            public DataTable GetMyConvene(Connection conn, User user,TempPager _TplPager)
            {
                DataTable dt ;
                // The total is counted only when the pager reports that it has none, and it covers
                // every class_label 2 topic posted by the user.
                if (!_TplPager.GetTotal()) {
                    _TplPager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where class_label=2 and postusername='" + Text.SqlEncode(user.Name) + "'");
                }
                // Calculate must run before Per, CurrentPage and PreviousRecords are read below.
                _TplPager.Calculate();
                // The first page is the Per lowest topicids joined to their activity_convene rows.
                StringBuilder sqlstr = new StringBuilder("select top " + _TplPager.Per+" a.topicid,a.title,c.start_time_from,c.start_time_to,c.address, c.payment,c.expiration from " + Fetch.TablePrefix + "topic as a, " + Fetch.TablePrefix + "activity_convene as c where a.class_label=2 and a.topicid=c.topicid and a.postusername='" + Text.SqlEncode(user.Name) + "'");
               
                if (_TplPager.CurrentPage > 1)
                {
                    // Later pages skip by key instead of by offset. If PreviousRecords is 20, the
                    // subquery finds the 20th smallest topicid, say 57, and this page starts above
                    // 57.
                    sqlstr.Append(" and a.topicid > (select max(topicid) from (select top " + _TplPager.PreviousRecords + " topicid from " + Fetch.TablePrefix + "topic where class_label=2 and postusername='" + Text.SqlEncode(user.Name) + "' order by topicid asc) as Previous ) ");
                }
                // Ascending order here must match the subquery's order, or the pages would
                // overlap.
                sqlstr.Append(" order by a.topicid asc");
                dt = conn.GetDataTable(sqlstr.ToString());
               
                return dt;
            }

            /// <summary>
            /// PK实体/我发起的PK
            /// </summary>
            public DataTable GetMyPk(Connection conn, User user, TempPager _TplPager)
            {
                // The same paging as GetMyConvene, for class_label 6 topics joined to appraise.
                if (!_TplPager.GetTotal()) {
                    _TplPager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where class_label=6 and postusername='" + Text.SqlEncode(user.Name) + "'");
                }
                _TplPager.Calculate();
                // The PK titles, end time, total money and closed flag come from appraise.
                StringBuilder sqlstr = new StringBuilder("select top " + _TplPager.Per + " a.topicid,a.title,c.zhltitle,c.fantitle,c.zhetitle,c.endtime,c.allmoney,c.closed from " + Fetch.TablePrefix + "topic as a, " + Fetch.TablePrefix + "appraise as c where a.class_label=6 and a.topicid=c.topicid and a.postusername='" + Text.SqlEncode(user.Name) + "'");
                if (_TplPager.CurrentPage > 1)
                {
                    sqlstr.Append(" and a.topicid > (select max(topicid) from (select top " + _TplPager.PreviousRecords + " topicid from " + Fetch.TablePrefix + "topic where class_label=6 and postusername='" + Text.SqlEncode(user.Name) + "' order by topicid asc) as Previous ) ");
                }
                sqlstr.Append(" order by a.topicid asc");
                return conn.GetDataTable(sqlstr.ToString());
            }

            /// <summary>
            /// 悬赏实体/我发起的悬赏（ext_info: 最佳答案的回复ID，-1 已结帖）
            /// </summary>
            public DataTable GetMyReward(Connection conn, User user, TempPager _TplPager)
            {
                // The same paging over class_label 4 topics, read from the topic table alone.
                if (!_TplPager.GetTotal()) {
                    _TplPager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "topic where class_label=4 and postusername='" + Text.SqlEncode(user.Name) + "'");
                }
                _TplPager.Calculate();
                // Without a join, the reward amount, reply count and ext_info are taken from the
                // topic row directly.
                StringBuilder sqlstr = new StringBuilder("select top " + _TplPager.Per + " topicid,title,repostmoney,child,ext_info from " + Fetch.TablePrefix + "topic where class_label=4 and postusername='" + Text.SqlEncode(user.Name) + "'");
                if (_TplPager.CurrentPage > 1)
                {
                    sqlstr.Append(" and topicid > (select max(topicid) from (select top " + _TplPager.PreviousRecords + " topicid from " + Fetch.TablePrefix + "topic where class_label=4 and postusername='" + Text.SqlEncode(user.Name) + "' order by topicid asc) as Previous ) ");
                }
                sqlstr.Append(" order by topicid asc");
                return conn.GetDataTable(sqlstr.ToString());
            }
        }
        #endregion
    }
}
