/*
 * Counts page traffic per request, flushes the counts to the database on a periodic pass, and on
 * every second pass writes a statistics snapshot to an XML file. Request threads call the static
 * EnterStatsHandler. It builds a block of UPDATE statements for each request and buffers it in a
 * static array. When the array is full, the blocks are appended to a local .sql cache file under
 * StatsLockObject. Timer_Start runs one pass: it opens a connection, refreshes several caches,
 * renames the cache file under the same lock, replays it in one transaction and rebuilds daily
 * post counts. On every second pass it fills a DataSet with profile, traffic and ranking tables
 * and writes it as XML. The lock, buffer, buffer length, capacity, pass counter and CfgInfo are
 * static, so every instance shares them.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Threading;
using System.Web;
using System.ComponentModel;

using Galraria.Data;
using Galraria.Utils;
using Galraria.Web;
using Galraria.Web.Configuration;
using Galraria.bbs.UI;
using Galraria.bbs.UI.Forum;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// An instance holds file paths and a connection that is open only during a pass; all
	/// request-side buffering state is static and shared with EnterStatsHandler.
	/// </summary>
	public class Stats
	{

        /// <summary>
        /// 数据连接对象
        /// </summary>
        private Connection conn = null;

        /// <summary>
        /// 论坛系统配置实例对象
        /// </summary>
        public static ForumSystemConfigInfo CfgInfo = new ForumSystemConfigInfo();
      
        /// <summary>
        /// Set to a new DataSet in _timer_Elapsed just before SaveDataSetToXml and set back to null
        /// after the write, so the Get* methods that add tables to it depend on running inside that
        /// sequence.
        /// </summary>
        private DataSet dstData;
        /// <summary>
        /// Physical path of the stats.xml snapshot; read through the path property when the DataSet
        /// is written.
        /// </summary>
        private string _XmlPath;
        /// <summary>
        /// Physical path of stats.log; _timer_Elapsed appends exception details to it when a pass
        /// fails.
        /// </summary>
        private string _LogPath;
        /// <summary>
        /// Counts passes across all instances because it is static. The snapshot is built when it
        /// reaches 2 and then reset, so a snapshot is written on every second pass.
        /// </summary>
        private static int time = 0;

        /// <summary>
        /// 页面流量记录缓存区实际大小
        /// </summary>
        private static int StatsLength;

        /// <summary>
        /// 数据库写入限额
        /// </summary>
        private static ushort StatsCapacity;

        /// <summary>
        /// 页面流量记录临时文件
        /// </summary>
        private string StatsCacheFile;

        /// <summary>
        /// 页面流量记录当前文件
        /// </summary>
        private string StatsCacheFile2;

        /// <summary>
        /// 页面流量记录缓存区
        /// </summary>
        private static string[] StatsSqlArray;
        /// <summary>
        /// Created by InitializeComponent and not read anywhere in the class.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 页面流量记录对象临界值
        /// </summary>
        private static readonly object StatsLockObject = new object(); // For thread safety.

        /// <summary>
        /// Sets the shared static CfgInfo, builds every file path from the forum's physical root,
        /// and resets the static buffer length and capacity. Because those members are static,
        /// constructing a second instance changes them for the first.
        /// </summary>
        public Stats(ForumSystemConfigInfo cfgInfo)
        {
            // CfgInfo is static, so the most recently passed config is the one every later
            // _timer_Elapsed pass reads for its root path, DbLink and TablePrefix.
            CfgInfo = cfgInfo;

			// The snapshot and the log sit in the same files/localfiles folder as the two SQL
			// cache files.
			_XmlPath  = cfgInfo.GetForumPhysicalRootPath()+ "files/localfiles/stats.xml";
			_LogPath  = cfgInfo.GetForumPhysicalRootPath()+ "files/localfiles/stats.log";

            // Starting value only. EnterStatsHandler reallocates the buffer on its first call
            // because StatsSqlArray is still null, and again whenever the caller passes a
            // different capacity.
            StatsCapacity = 30;  //达到30条记录写入数据库
            StatsLength = 0;

            //页面流量计数本地缓存文件
            StatsCacheFile = cfgInfo.GetForumPhysicalRootPath() + "files/localfiles/stats_cache.sql";
            // SaveStatsDataToDataBase renames the live cache file to this name while holding the
            // lock. Request threads can then start a new live file while the renamed one is
            // replayed.
            StatsCacheFile2 = cfgInfo.GetForumPhysicalRootPath() + "files/localfiles/stats_cache_ready.sql";

			InitializeComponent();
		}


		/// <summary>
		/// Runs one maintenance pass synchronously on the calling thread; the scheduling is the
		/// caller's job.
		/// </summary>
		public void Timer_Start()
		{
            _timer_Elapsed();
			
		}

		#region 组件设计器生成的代码
		/// <summary> 
		/// 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		/// <summary>
		/// Performs one pass. It opens a connection, updates the topic-top flags, rebuilds index
		/// and album cache files, replays buffered traffic SQL, rebuilds daily post counts and, on
		/// every second pass, writes the XML snapshot. An exception stops the rest of the pass and
		/// is appended to the log. The finally block closes and clears the connection in every
		/// case.
		/// </summary>
		private void _timer_Elapsed()
		{
            try
            {
                // If DbLink names a file that exists under the forum root, the connection is built
                // from that full path. Otherwise DbLink goes to Connection unchanged.
                if (System.IO.File.Exists(CfgInfo.GetForumPhysicalRootPath() + CfgInfo.DbLink))
                {
                    conn = new Connection(CfgInfo.GetForumPhysicalRootPath() + CfgInfo.DbLink);
                }
                else
                {
                    conn = new Connection(CfgInfo.DbLink);
                }

                #region 更新图片置顶标志位指示全局标志位

                // All later steps share this one connection and run in order. An exception here
                // skips the cache rebuilds, the traffic replay, the post records and the snapshot
                // for this pass.
                Galraria.bbs.Entity.TopicIndexManager.handleTopTopic(conn, CfgInfo.TablePrefix);

                #endregion

                Galraria.bbs.UI.Forum.IndexModuleHelper.RebuildAllCacheFile(conn, CfgInfo.TablePrefix);
                Galraria.bbs.UI.Forum.Album_DataLayer.RebuildAlbumTypeTagsCacheFile(conn, CfgInfo.TablePrefix);

                // Runs before the snapshot so that counters read by the Get* methods already
                // include the requests replayed on this pass.
                SaveStatsDataToDataBase(conn, CfgInfo.TablePrefix);

                SavePostRecordToDB(conn, CfgInfo.TablePrefix);

                // Example: on the first pass time becomes 1 and no snapshot is written. On the
                // second pass it becomes 2, the snapshot is written and time is reset to 0. If the
                // snapshot throws, time stays at 2, and because the test is >=, the next pass
                // tries the snapshot again.
                time++;
                if (time >= 2)
                {
                    // A fresh set is needed because each Get* method adds tables under fixed
                    // names. DataTableCollection.Add throws if a name is already present.
                    dstData = new DataSet("stats");
                    SaveDataSetToXml(CfgInfo.TablePrefix);

                    time = 0;
                }
            }
            catch (Exception e)
            {
                // Appends one timestamped record per failure. If writing the log itself throws,
                // that exception leaves the method after the finally block has closed the
                // connection.
                using (StreamWriter sw = new StreamWriter(LogPath, true))
                {
                    sw.Write("异常发生时间：" + DateTime.Now.ToString() + "\r\n");
                    sw.Write("异常信息：" + e.ToString() + "\r\n");
                }
            }
            finally
            {
                // The field is cleared after closing, so a later pass always starts by creating a
                // new connection.
                if (conn != null)
                {
                    conn.Close();
                    conn = null;
                }
            }
		}



        /// <summary>
        /// 页面访问流量计数服务
        /// </summary>
        /// <param name="conn">数据连接对象</param>
        /// <param name="context">HTTP 请求上下文</param>
        /// <param name="capacity">写入数据库限额</param>
        internal static void EnterStatsHandler(Connection conn, HttpContext context, User user, ushort capacity)
        {
            // Every read and write of the static buffer, length and capacity happens while this
            // monitor is held. SaveStatsDataToDataBase takes the same monitor to rename the cache
            // file, so an append to the file and the rename cannot overlap. The try/finally
            // pairing behaves like a lock statement.
            Monitor.Enter(StatsLockObject);

            try
            {
                // A capacity of zero turns recording off. The buffer becomes empty and the method
                // returns before any cookie or SQL work, so nothing from this request is counted.
                if (capacity == 0)
                {
                    StatsCapacity = capacity;
                    StatsSqlArray = new string[0];
                    return;
                }

                // The buffer never exceeds 200 slots; a caller passing 500 gets 200.
                if (capacity > 200)
                    capacity = 200;

                // A new array is allocated on the first call, when StatsSqlArray is still null, or
                // whenever the capped capacity differs from the current one. Blocks held in the
                // old array are not copied over.
                if (StatsSqlArray == null || StatsCapacity != capacity)
                {
                    StatsCapacity = capacity;
                    StatsSqlArray = new String[capacity];
                }

                //当前页面流量统计 Sql
                string CurrentStatsSql = "";

                #region 客户区域

                /*
                 * 每个访客仅算一次访问流量，保存在 Cookie 中
                 * 没有访问过 -> 写入 Cookie -> 记录流量
                 */

                // 客户区域流量 OS
                HttpCookie thisCookie2 = Galraria.Utils.Cookie.Get("os");
                // Browser and OS are counted only when both cookies exist and neither already says
                // "ok". Each value must be an integer code, because it is parsed into the subtype.
                // After counting, both values become "ok", so the visitor is not counted again
                // while the cookies last.
                HttpCookie thisCookie21 = Galraria.Utils.Cookie.Get("browser");

                // 检查是否插入记录
                if (thisCookie2 != null && thisCookie2.Value != "ok" && thisCookie21 != null && thisCookie21.Value != "ok")
                {
                    //客户浏览器类型
                    string ClientPather = "";
                    // int.Parse throws on a value that is not numeric. The exception leaves the
                    // method after the finally block releases the monitor, and nothing is buffered
                    // for this request.
                    ClientPather = thisCookie21.Value;

                    //写入本地临时文件位置
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 1 And subtype = " + int.Parse(ClientPather.Trim()) + " \r\n";

                    //写入 Cookie 临时记录
                    thisCookie21.Value = "ok";
                    // The browser cookie is saved before the OS statement is built. The two are
                    // marked one after the other so that both are counted together once.
                    Galraria.Utils.Cookie.Save(thisCookie21);

                    //客户 OS 访问次数，写入本地临时文件位置
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 2 And subtype = " + int.Parse(thisCookie2.Value) + "\r\n";

                    //写入 Cookie 临时记录
                    thisCookie2.Value = "ok";
                    Utils.Cookie.Save(thisCookie2);
                }

                #endregion


                #region 会话 Session 与 Cookie 操作
                //会话 Cookie 临时记录
                HttpCookie Cookie31 = Galraria.Utils.Cookie.Get("session");
                //会话 Cookie 上一次记录
                HttpCookie oldCookie31 = Galraria.Utils.Cookie.Get("oldsession");

                // 用户历史记录              
                HttpCookie UserCookie = Galraria.Utils.Cookie.Get("olduser");

                // These hold the current session id, the previous session id and the last user
                // name that was counted. Together they decide whether this request starts a new
                // visit.
                string SessionV1 = "";
                string SessionV2 = "";
                string SessionV3 = "";
                // Visits are counted only when the session, oldsession and olduser cookies all
                // exist. If any one is missing, no type 6 guest or member counter changes for this
                // request.
                if (Cookie31 != null && oldCookie31 != null && UserCookie != null)
                {
                    // Both session cookies must have a sessionid sub-key. The cast followed by
                    // ToString needs a non-null value.
                    SessionV1 = ((string)Cookie31.Values["sessionid"]).ToString();
                    SessionV2 = ((string)oldCookie31.Values["sessionid"]).ToString();

                    // The name in the cookie is stored URL-encoded, so it is decoded before being
                    // compared with user.Name.
                    SessionV3 = HttpContext.Current.Server.UrlDecode(UserCookie.Values["name"]);

                    // A visit is counted when the session id has changed or a different user is
                    // now active. type 6 subtype 1 counts guest visits and subtype 2 counts member
                    // visits; GetProfile adds the two to get the visitor total.
                    if (SessionV1 != SessionV2 || SessionV3 != user.Name)//判断来客和会话id不同，不同就记录
                    {
                        //写入本地临时文件位置
                        if (user.IsGuest)
                            CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 6 And subtype = 1 \r\n";
                        else
                            CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 6 And subtype = 2 \r\n";

                        // 确保新会话 SessionV1 在下一次执行这里时不会与之前的冲突
                        UserCookie.Values["name"] = HttpContext.Current.Server.UrlEncode(user.Name.Trim());
                        // Only the olduser cookie is rewritten here. It stores the trimmed,
                        // URL-encoded name that the comparison above decodes on later requests.
                        Galraria.Utils.Cookie.Save(UserCookie);
                    }
                }
                #endregion

                #region 每周访问次数写入数据库
                //每周访问次数写入数据库
                if (conn.Provider == DbProviderEnum.MSSQL)
                {
                    //不建议在代码中判断数据库类型
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 3  And subtype = ((@@Datefirst + DatePart(weekday, getdate())) % 7 " +
                                                    "+ case when (@@Datefirst + DatePart(weekday,getdate())) % 7 < 2 " +
                                                           "then 6 " +
                                                         "else " +
                                                              "-1 " +
                                                       "end) \r\n";
                }
                else if (conn.Provider == DbProviderEnum.MSAccess)
                {
                    // DatePart("w", now(), 2) numbers Monday as 1 and Sunday as 7. The SQL Server
                    // branch above gets the same numbering whatever @@DATEFIRST is. (@@DATEFIRST +
                    // weekday) % 7 gives 2 for Monday; it subtracts 1, or adds 6 when the result
                    // is below 2. Example with @@DATEFIRST 7 on a Sunday: the weekday is 1, (7 +
                    // 1) % 7 = 1, and 1 + 6 = 7. Providers other than these two add no weekday
                    // statement.
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 3  And subtype = DatePart(\"w\", now(), 2) \r\n";
                }



                //每天的访问量写入数据库
                if (conn.Provider == DbProviderEnum.MSSQL)
                {
                    // type 4 rows are keyed by hour of day, 0 to 23. GetViews reads all 24 into
                    // the HourViews table.
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 4 And subtype = DatePart(hh, GetDate())\r\n";
                }
                else
                {
                    // This else covers every provider that is not SQL Server, unlike the weekday
                    // block, which handles only the two named providers.
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 4 And subtype = DatePart('h', now())\r\n";
                }

                //按月统计访问量，type=5 时 subtype 为对应的年月
                if (conn.Provider == DbProviderEnum.MSSQL)
                {
                    // The type 5 subtype is the year and month text built in SQL. An UPDATE on a
                    // month row that does not exist changes nothing, so SaveStatsDataToDataBase
                    // inserts the current month's row before replaying.
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 5 And subtype = (DateName(yy, GetDate())+DateName(mm, GetDate())) \r\n";
                }
                else
                {
                    // Takes the first four and the last two characters of the yyyy-mm text, which
                    // drops the hyphen and leaves a six-character year-month key.
                    CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 5 And subtype = (Left(format(now(),'yyyy-mm'),4) + Right(format(now(),'yyyy-mm'),2)) \r\n";
                }

                //总的访问量[这里没做判断]
                CurrentStatsSql += " Update " + Galraria.Utils.Fetch.TablePrefix + "stats Set counts = counts + 1 Where 1 = 1 And type = 6 And subtype = 3 \r\n";
                #endregion

                //写入临时sql存放位置
                if (StatsLength == StatsCapacity)
                {
                    // The buffer is full, so all buffered blocks are appended to the live cache
                    // file and the length is reset. If the write throws, the exception is
                    // swallowed and the length stays at capacity. The bounds check below then
                    // refuses this request's block, and the buffered blocks wait for a later
                    // request to flush them.
                    try//不再处理异常，让下一轮再处理
                    {
                        // With no HTTP context the flush is skipped and the buffer stays full, so
                        // this request's block is not stored either.
                        if (context != null)
                        {
                            // This local shadows the static CfgInfo. It maps the virtual forum
                            // root to a file path, which must be the same file the timer's
                            // StatsCacheFile names, or the replay will never find these lines.
                            ForumSystemConfigInfo CfgInfo = Utils.Fetch.GetCurrentForumSystemConfigInfo();

                            // The file is appended in UTF-8, matching the reader in
                            // SaveStatsDataToDataBase. Each block already separates its statements
                            // with \r\n, so the file ends up with one statement per line and a
                            // blank line after each block.
                            using (StreamWriter statsCacheFile = new StreamWriter(context.Server.MapPath(CfgInfo.ForumRootVirtualPath + "files/localfiles/stats_cache.sql"), true, Encoding.UTF8))
                            {
                                for (int i = 0; i < StatsLength; i++)
                                    statsCacheFile.WriteLine(StatsSqlArray[i]);
                            }

                            StatsLength = 0;
                        }
                    }
                    catch { }
                }

                //这里要判断数组是否足够长，以免之前刚放入缓存队列，又被清空，导致最后一个令牌溢出错误
                if (StatsSqlArray.Length > StatsLength)
                {
                    // Example with capacity 30: requests 1 to 30 fill slots 0 to 29. Request 31
                    // finds StatsLength equal to 30, flushes those 30 blocks, resets the length to
                    // 0 and stores its own block in slot 0.
                    StatsSqlArray[StatsLength++] = CurrentStatsSql;
                }
            }
            finally
            {
                Monitor.Exit(StatsLockObject);
            }
        }

		/// <summary>
		/// 将页面流量计数入库
		/// </summary>
		/// <param name="conn">Data_access_layer 的一个对象</param>
        private void SaveStatsDataToDataBase(Connection conn, string TablePrefix)
        {
            // With no connection nothing is replayed, and the cache file stays on disk for a later
            // pass.
            if (conn == null)
                return;

            // No live cache file means nothing has been flushed since the last replay. The
            // month-row check below is skipped too.
            if (!File.Exists(StatsCacheFile))
                return;

            //如果存在本地缓存文件，读取数据写入数据库
            Monitor.Enter(StatsLockObject);

            try
            {
                // A ready file left behind by an earlier pass that failed before its final delete
                // is discarded here, not replayed. The live file is then renamed while the monitor
                // is held, so request threads that append afterwards create a new live file.
                if (File.Exists(StatsCacheFile2))
                    File.Delete(StatsCacheFile2);

                File.Move(StatsCacheFile, StatsCacheFile2);
            }
            finally
            {
                Monitor.Exit(StatsLockObject);
            }

            // Number of type 5 rows for the current month. Zero means the row is inserted with a
            // count of 0 so that this month's replayed UPDATEs have a row to increment.
            int 月统计需不需要插入记录 = 0;

            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                // The scalar goes through ToString and int.Parse instead of an unboxing cast, so
                // the count converts whichever numeric type the provider returns it as.
                月统计需不需要插入记录 = int.Parse(conn.GetScalar("Select Count(1) From " + TablePrefix + "stats Where 1 = 1 And type = 5 And subtype = (DateName(yy, GetDate())+DateName(mm, GetDate())) ").ToString());

                if (月统计需不需要插入记录 == 0)
                {
                    conn.Execute(" Insert Into " + TablePrefix + "stats(type, subtype, counts) Values(5, (DateName(yy, GetDate())+DateName(mm, GetDate())), 0) ");
                }
            }
            else
            {
                // Providers other than SQL Server use the same Access-style year-month expression
                // as the else branch in EnterStatsHandler, so the inserted key matches the key the
                // replayed UPDATEs look for.
                月统计需不需要插入记录 = int.Parse(conn.GetScalar("Select Count(1) From " + TablePrefix + "stats Where 1 = 1 And type = 5 And subtype = (Left(format(now(),'yyyy-mm'),4) + Right(format(now(),'yyyy-mm'),2)) ").ToString());

                if (月统计需不需要插入记录 == 0)
                {
                    conn.Execute(" Insert Into " + TablePrefix + "stats(type, subtype, counts) Values(5, (Left(format(now(),'yyyy-mm'),4) + Right(format(now(),'yyyy-mm'),2)), 0) ");
                }
            }

            // The raw IDbConnection is used so that every replayed statement runs on one command
            // inside one transaction.
            conn.Open();
            IDbConnection myConn = conn.IDbConnectionInstance;

            IDbTransaction tran = myConn.BeginTransaction();
            IDbCommand idbCmd = myConn.CreateCommand();
            idbCmd.Connection = myConn;
            idbCmd.Transaction = tran;

            using (StreamReader fileReader = new StreamReader(StatsCacheFile2, System.Text.Encoding.UTF8))
            {
                string sqlLine = null;

                // Each line of the file is one statement. Blank lines, such as the one after each
                // buffered block, fail the trim test and are skipped.
                while ((sqlLine = fileReader.ReadLine()) != null)
                {
                    sqlLine = sqlLine.Replace("\r", "\\r").Replace("\n", "\\n");

                    if (sqlLine.Trim() != "")
                    {
                        idbCmd.CommandText = sqlLine;
                        // If a statement throws, the exception leaves the method before Commit,
                        // and the ready file stays on disk until the next pass deletes it while
                        // renaming.
                        idbCmd.ExecuteNonQuery();
                    }
                }
            }

            try
            {
                // A failed commit is rolled back and swallowed. The ready file is still deleted
                // below, so the counts it held are not replayed again.
                tran.Commit();
            }
            catch
            {
                tran.Rollback();
            }

            // Only the SQL Server path closes the connection here. For the other providers it
            // stays open for SavePostRecordToDB, and the finally block in _timer_Elapsed closes it
            // in every case.
            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                conn.Close();
            }

            // Deleting the file after the commit attempt means each ready file is replayed at most
            // once.
            File.Delete(StatsCacheFile2);
        }

        /// <summary>
        /// 每天最新帖子量的记录
        /// </summary>
		public void SavePostRecordToDB(Connection conn, string TablePrefix)
		{
            // With no connection, neither the backfill nor the daily recount runs.
            if (conn == null)
                return;

                // One scalar from tablelist, read with no filter, is used as the name of the topic
                // table that the post counts are taken from.
                string TopicTableName = (string)conn.GetScalar("Select TableName From " + TablePrefix + "tablelist Where 1 = 1 ");

                string tmpSql = "Select Count(*) From " + TablePrefix + "AddPostRecord Where 1 = 1";
                // The unboxing cast requires Count(*) to come back as an Int32.
                int tmpAddPostRecordCount = (int)conn.GetScalar(tmpSql);

                // An empty AddPostRecord table triggers a full backfill: every post in the topic
                // table, grouped by day and board.
                if (tmpAddPostRecordCount == 0)
                {
                    // 记录每天发帖
                    string tmpSql1 = string.Empty;

                    tmpSql = "";

                    if (conn.Provider == DbProviderEnum.MSSQL)
                    {
                        // The inner query groups by exact timestamp and board, so posts that share
                        // both collapse into one row, and the outer Count counts distinct
                        // timestamps per day and board. PostYear, PostMonth and PostDay are cut
                        // from positions 1–4, 6–7 and 9–10 of the PostDate text built by DateName.
                        tmpSql = tmpSql1 + " Insert Into " + TablePrefix + "AddPostRecord(PostDate, PostYear, PostMonth, PostDay, boardid, PostsNum) " +
                                "Select Distinct PostDate " +
                                    ",SubString(PostDate, 1, 4) As PostYear " +
                                    ",SubString(PostDate, 6, 2) As PostMonth " +
                                    ",SubString(PostDate, 9, 2) As PostDay " +
                                    ",boardid " +
                                    ",Count(PostDate) As PostsNum " +
                                "From (Select DateName(yyyy, dateandtime)+'-'+DateName(mm, dateandtime)+'-'+DateName(dd, dateandtime) As PostDate " +
                                        ",boardid " +
                                    "From " + TopicTableName +
                                   " Where announceid > 0 Group by dateandtime,boardid) As t " +
                                   "Group By PostDate, boardid Order By PostDate ASC";
                    }
                    else if (conn.Provider == DbProviderEnum.MSAccess)
                    {
                        // Access computes the date parts with DatePart and left-pads month and day
                        // to two characters. For example, month 3 becomes "03", which matches the
                        // PadLeft text that StatsByDate deletes by.
                        tmpSql = tmpSql1 + " Insert Into " + TablePrefix + "AddPostRecord(PostDate, PostYear, PostMonth, PostDay, boardid, PostsNum) " +
                                "Select Distinct PostDate " +
                                    ",DatePart(\"yyyy\", PostDate) As PostYear " +
                                    ",IIF(len(DatePart(\"m\", PostDate))=1, left(\"0\" & DatePart(\"m\", PostDate), 2),DatePart(\"m\", PostDate)) As PostMonth " +
                                    ",IIF(Len(DatePart(\"d\", PostDate))=1,left(\"0\" & DatePart(\"d\", PostDate), 2), DatePart(\"d\", PostDate)) As PostDay " +
                                    ",boardid " +
                                    ",Count(PostDate) As PostsNum " +
                                "From (Select DateValue(dateandtime) As PostDate " +
                                        ",boardid " +
                                    "From " + TopicTableName +
                                   " Where announceid > 0 Group by dateandtime,boardid) As t " +
                                   "Group By PostDate, boardid Order By PostDate ASC";
                    }

                    // For a provider other than the two named ones, tmpSql is still the empty
                    // string when it is executed.
                    conn.Execute(tmpSql);
                }

                // 补全昨天的统计
                System.DateTime lastMonth = DateTime.Now.AddMonths(-1);
                if (lastMonth != DateTime.Now.AddDays(-1))
                {
                    lastMonth = DateTime.Now.AddDays(-1);
                    StatsByDate(conn, TopicTableName, lastMonth, TablePrefix);
                }
                // Today is recomputed on every pass, so its rows always reflect the posts made up
                // to the time of the pass.
                StatsByDate(conn, TopicTableName, DateTime.Now, TablePrefix);
		}

        /// <summary>
        /// 每天最新帖子量的记录 统计/更新 到数据库中，先清除当天的相关数据再重新统计
        /// </summary>
        /// <param name="conn">数据连接对象</param>
        /// <param name="bbs">用于论坛或主题表记录</param>
        /// <param name="date">时间</param>
        /// <param name="TablePrefix">表前缀</param>
        private void StatsByDate(Connection conn, string bbs, DateTime date, string TablePrefix)
        {
            // Rebuilds one calendar day. It deletes that day's rows for every board and then
            // inserts fresh per-board counts, so running it repeatedly never duplicates rows.
            if (conn == null)
                return;

            // Matches by text: the year as is, and month and day zero-padded to two characters.
            // For example, day 7 of month 3 is matched as PostMonth '03' and PostDay '07'.
            string tmpSql = " Delete From " + TablePrefix + "AddPostRecord " +
                              "Where 1 = 1 " +
                                "And PostYear = '" + date.Year.ToString() + "' " +
                                "And PostMonth = '" + date.Month.ToString().PadLeft(2,'0') + "' " +
                                "And PostDay = '" + date.Day.ToString().PadLeft(2, '0') + "' ";
            conn.Execute(tmpSql);

            string tmpSql1 = string.Empty;
            {
                if (conn.Provider == DbProviderEnum.MSSQL)
                {
                    // Same aggregation as the backfill, limited to dateandtime between midnight
                    // and 23:59:59 of the given day. The bounds are embedded as DateTime.ToString
                    // text in the current culture's format.
                    tmpSql1 = " Insert Into " + TablePrefix + "AddPostRecord(PostDate, PostYear, PostMonth, PostDay, boardid, PostsNum) " +
                                "Select Distinct PostDate " +
                                    ",SubString(PostDate, 1, 4) As PostYear " +
                                    ",SubString(PostDate, 6, 2) As PostMonth " +
                                    ",SubString(PostDate, 9, 2) As PostDay " +
                                    ",boardid " +
                                    ",Count(PostDate) As PostsNum " +
                                "From (Select DateName(yyyy, dateandtime)+'-'+DateName(mm, dateandtime)+'-'+DateName(dd, dateandtime) As PostDate " +
                                        ",boardid " +
                                    "From " + bbs +
                                   " Where announceid > 0 " +
                                     "And dateandtime between '" + date.Date.ToString() + "' And '" + date.Date.AddHours(23).AddMinutes(59).AddSeconds(59) + "' " +
                                   "Group by dateandtime,boardid) As t " +
                                   "Group By PostDate, boardid Order By PostDate ASC";

                }
                else if (conn.Provider == DbProviderEnum.MSAccess)
                {
                    // Access takes the same bounds as #...# date literals in place of quoted
                    // strings.
                    tmpSql1 = " Insert Into " + TablePrefix + "AddPostRecord(PostDate, PostYear, PostMonth, PostDay, boardid, PostsNum) " +
                                "Select Distinct PostDate " +
                                    ",DatePart(\"yyyy\", PostDate) As PostYear " +
                                    ",IIF(len(DatePart(\"m\", PostDate))=1, left(\"0\" & DatePart(\"m\", PostDate), 2),DatePart(\"m\", PostDate)) As PostMonth " +
                                    ",IIF(Len(DatePart(\"d\", PostDate))=1,left(\"0\" & DatePart(\"d\", PostDate), 2), DatePart(\"d\", PostDate)) As PostDay " +
                                    ",boardid " +
                                    ",Count(PostDate) As PostsNum " +
                                "From (Select DateValue(dateandtime) As PostDate " +
                                        ",boardid " +
                                    "From " + bbs +
                                   " Where announceid > 0 " +
                                     "And dateandtime between #" + date.Date.ToString() + "# And #" + date.Date.AddHours(23).AddMinutes(59).AddSeconds(59) + "# " +
                                   "Group by dateandtime,boardid) As t " +
                                   "Group By PostDate, boardid Order By PostDate ASC ";
                }

                // For a provider other than the two named ones, the delete has already run and
                // this executes an empty statement.
                conn.Execute(tmpSql1);
            }
        }

		/// <summary>
		/// 数据库配置文件信息
		/// </summary>
		public void GetProfile(string TablePrefix)
		{
            // Both counters are filled by the paged user scan below.
            int postusernum = 0;
            int managernum = 0;

            // The number of users is used as an upper bound on the number of pages. The loop
            // normally ends at the first page that returns no rows.
            uint MaxUserid = uint.Parse(conn.GetScalar(Utils.Text.JoinString(new string[] { "SELECT COUNT(1) FROM ", TablePrefix, "user" })).ToString());
            uint LastUserId = 0;

            for (int i = 0; i < (long)MaxUserid; i++)
            {
                bool hasRows = false;

                // Keyset paging: each page reads the next 100 users with userid above the last one
                // seen, in ascending id order.
                using (IDataReader Reader = conn.GetReader(Utils.Text.JoinString(new string[] { "SELECT TOP 100 userid, usergroupid, usertopic, userpost FROM ", TablePrefix, "user WHERE userid>", LastUserId.ToString(), " ORDER BY userid ASC" })))
                {
                    while (Reader.Read())
                    {
                        hasRows = true;

                        // The highest id on this page becomes the lower bound of the next page's
                        // WHERE filter.
                        LastUserId = (uint)Reader.GetInt32(0);

                        // Users with usergroupid 3 or below are counted as managers. GetTeam
                        // selects groups 1 to 3.
                        if (Reader.GetInt32(1) <= 3)
                            managernum++;

                        // A user counts as a poster if either the topic count or the post count is
                        // positive.
                        if (Reader.GetInt32(2) > 0 || Reader.GetInt32(3) > 0)
                            postusernum++;
                    }
                }

                // An empty page means every user has been scanned.
                if (!hasRows)
                    break;
            }


            int boardnum = (int)conn.GetScalar("Select Count(1) From " + TablePrefix + "board");
            int daystouse;
			if (conn.Provider == DbProviderEnum.MSSQL)
			{
                // Days between the oldest and the newest topic; the providers differ only in the
                // DATEDIFF unit syntax.
                daystouse = (int)conn.GetScalar("Select DATEDIFF(day, Min(dateandtime), Max(dateandtime)) From " + TablePrefix + "Topic Where 1 = 1");
			}
			else
			{
                daystouse = (int)conn.GetScalar("Select DATEDIFF('d', Min(dateandtime), Max(dateandtime)) From " + TablePrefix + "Topic Where 1 = 1");
			}

            int userdays;
			if (conn.Provider == DbProviderEnum.MSSQL)
			{
                // Days between the earliest and the latest join date.
                userdays = (int)conn.GetScalar("Select DATEDIFF(day, Min(JoinDate), Max(JoinDate)) From " + TablePrefix + "User Where 1 = 1");
			}
			else
			{
                userdays = (int)conn.GetScalar("Select DATEDIFF('d', Min(JoinDate), Max(JoinDate)) From " + TablePrefix + "User Where 1 = 1");
			}

            // The largest board PostNum. It is then used to look up that board's name and id.
            int HotForumPostNum = int.Parse(conn.GetScalar("Select Max(PostNum) From " + TablePrefix + "board").ToString());

            string hotforum = conn.GetScalar("Select BoardType From " + TablePrefix + "board WHERE PostNum=" + HotForumPostNum.ToString()).ToString();
            int hotforumid = (int)conn.GetScalar("Select boardid From " + TablePrefix + "board Where PostNum = " + HotForumPostNum.ToString());

            int userin24hr;
			if (conn.Provider == DbProviderEnum.MSSQL)
			{
                // 24小时内总注册人数
                userin24hr = (int)conn.GetScalar("Select Count(1) From " + TablePrefix + "user Where joindate >= dateadd(hour, -24, getdate()) ");
			}
			else
			{
                // Registrations in the last 24 hours, using the provider's own date functions.
                userin24hr = (int)conn.GetScalar("Select Count(1) From " + TablePrefix + "user Where joindate >= dateadd('h', -24, Now()) ");
			}

			int CountTimes24hr = 0;
            // The array is sized from a count query and filled from a second query. Every topic
            // table listed is then counted for posts in the last 24 hours, and the counts are
            // summed.
            int TableCount = (int)conn.GetScalar("Select Count(*) From " + TablePrefix + "tablelist Where 1 = 1");
			string[] tablename = new string[TableCount];
            DataTable dt = conn.GetDataTable("Select TableName From " + TablePrefix + "tablelist Where 1 = 1");

			if (dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					tablename[i] = dt.Rows[i]["TableName"].ToString();
				}
			}
			for (int j = 0; j < tablename.Length; j++)
			{
				if (conn.Provider == DbProviderEnum.MSSQL)
				{
					CountTimes24hr = CountTimes24hr + (int)conn.GetScalar("Select Count(1) From " + tablename[j].ToString() + " Where dateandtime >= dateadd(hour, -24, getdate()) ");
				}
				else
				{
					CountTimes24hr = CountTimes24hr + (int)conn.GetScalar("Select Count(1) From " + tablename[j].ToString() + " Where dateandtime >= dateadd('h', -24, Now()) ");
				}
			}

            int ActiveIndex = 8888;
            // type 6 rows: subtype 3 is total page views, 2 is member visits and 1 is guest
            // visits, all as written by EnterStatsHandler. Each row must exist for the unboxing
            // cast to succeed.
            int TotalViews = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 6 And subtype = 3 ");
            int MemberView = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 6 And subtype = 2 ");
            int GuestView = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 6 And subtype = 1 ");
            int TotalVistor = MemberView + GuestView;
            double PerView = 0.00;
            if (TotalVistor != 0)
            {
                // Both operands are int, so the quotient is truncated before it is stored as a
                // double. For example, 25 views over 10 visitors stores 2.
                PerView = TotalViews / TotalVistor;
            }

            // 流量最大的月份
            DataTable dt11 = new DataTable();
            // The top type 5 row by count gives the busiest month key and its view count.
            string sql11 = "Select Top 1 *" +
                             "  From (Select subtype As ViewTime " +
                                            ",counts As viewcount " +
                                        "From " + TablePrefix + "stats Where 1 = 1 And type = 5 ) As maxviews " +
                             " Where 1 = 1 Order By viewcount DESC ";
            dt11 = conn.GetDataTable(sql11);

            // If there are no month rows, the name is an empty string and the count is 0.
            string MonthMostFlow = (dt11.Rows.Count == 0) ? "" : dt11.Rows[0]["ViewTime"].ToString();
            int MonthMostViews = (dt11.Rows.Count == 0) ? 0 : (int)dt11.Rows[0]["viewcount"];

            // 流量最大的时段
            DataTable dt12 = new DataTable();
            // The top type 4 row by count gives the busiest hour.
            string sql12 = "Select Top 1 *" +
                            "  From (Select subtype As ViewHour " +
                                           ",counts As viewcount " +
                                       "From " + TablePrefix + "stats Where 1 = 1 And type = 4 ) As maxviews " +
                            " Where 1 = 1 Order By viewcount DESC ";
            dt12 = conn.GetDataTable(sql12);

            string TimeScale = (dt12.Rows.Count == 0) ? "" : dt12.Rows[0]["ViewHour"].ToString();
            int TimeScaleFlow = (dt12.Rows.Count == 0) ? 0 : (int)dt12.Rows[0]["viewcount"];

            // Column names and values are paired by position, so the two arrays must keep the same
            // length and order.
            string[] v_Profile = new string[] {"postuserNum", "managerNum", "forums", "postDays", "userDays", "hotforumid", "hotforum", "userIn24hr", "postsIn24hr", 
                                              "forumActiveIndex", "pageflow1", "member", "guests", "totalVistor", "perView", 
                                              "monthMostFlow", "pageflow2", "timeScale", "pageflow3"};
            string[] thevalue = new string[] { postusernum.ToString(), managernum.ToString(), boardnum.ToString(), daystouse.ToString(), userdays.ToString(), hotforumid.ToString(), hotforum, userin24hr.ToString(), CountTimes24hr.ToString(), 
                                               ActiveIndex.ToString(), TotalViews.ToString(), MemberView.ToString(), GuestView.ToString(), TotalVistor.ToString(), PerView.ToString(),
                                               MonthMostFlow, MonthMostViews.ToString(), TimeScale, TimeScaleFlow.ToString() };

            DataTable rt = new DataTable(); //定义数据行对象
            rt.TableName = "Profile";
            for (int i = 0; i < v_Profile.Length; i++)
            {
                rt.Columns.Add(v_Profile[i]);
            }
            DataRow dr = rt.NewRow();
            for (int i = 0; i < v_Profile.Length; i++)
            {
                dr[i] = thevalue[i]; //将字段值添加到数据行          
            }
            // Profile holds exactly one row, whose columns are all strings.
            rt.Rows.Add(dr);
            dstData.Tables.Add(rt);

            // 月度流量统计
            DataTable monthviews = new DataTable();
            // Every monthly counter row is added as MonthViews alongside the Profile row.
            monthviews = conn.GetDataTable(" Select subtype As Monthly " +
                                                 ",counts As views " +
                                             "From " + TablePrefix + "stats Where 1 = 1 And type = 5 ");
            monthviews.TableName = "MonthViews";

			dstData.Tables.Add(monthviews);
		}

        /// <summary>
        /// 得到访问量信息
        /// </summary>
		public void GetViews(string TablePrefix)
		{
            DataTable weekviews = new DataTable();
            weekviews.TableName = "WeekViews";
            // Subtype 7 is read first because it holds Sunday in the Monday-equals-1 numbering
            // used by the weekday update. Subtypes 1 to 6 are Monday to Saturday.
            int weekstat1 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 7 ");
            int weekstat2 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 1 ");
            int weekstat3 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 2 ");
            int weekstat4 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 3 ");
            int weekstat5 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 4 ");
            int weekstat6 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 5 ");
            int weekstat7 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 3 And subtype = 6 ");

            // The total page views, read from the same type 6 subtype 3 row that GetProfile uses.
            int totalstat6 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 6 And subtype = 3 ");

            // Column names are paired by position with the values in the next array.
            string[] v_week = new string[] { "SundayViews", "MondayViews", "TuesdayViews", "WednesdayViews", "ThursdayViews", "FridayViews", "SaturdayViews", "ViewsCount" };
            string[] thevalue = new string[] { weekstat1.ToString(), weekstat2.ToString(), weekstat3.ToString(), weekstat4.ToString(), weekstat5.ToString(), weekstat6.ToString(), weekstat7.ToString(), totalstat6.ToString() };

            for (int i = 0; i < v_week.Length; i++)
            {
                weekviews.Columns.Add(v_week[i]);
            }
            DataRow dr = weekviews.NewRow();
            for (int i = 0; i < v_week.Length; i++)
            {
                dr[i] = thevalue[i];//将字段值添加到数据行
            }

            weekviews.Rows.Add(dr); 
            dstData.Tables.Add(weekviews);

            // 每天的流量情况，转化为 AM 与 PM格式
            DataTable hourviews = new DataTable(); //定义数据行对象
            hourviews.TableName = "HourViews";

            // One query per hour, 0 to 23, and each hour row must exist for the unboxing cast.
            string[] thevalue2 = new string[24];
            for (int i = 0; i < 24; i++)
            {
                int thehourstat = 0;
                thehourstat = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 4 And subtype = " + i);
                thevalue2[i] = thehourstat.ToString();
            }


            // Column i receives hour i's count, so AM12 holds hour 12 and PM1 holds hour 13, up to
            // PM11 for hour 23.
            string[] v_hour = new string[] { "AM0", "AM1", "AM2", "AM3", "AM4", "AM5", "AM6", "AM7", "AM8", "AM9", "AM10", "AM11", "AM12",
                                             "PM1", "PM2", "PM3", "PM4", "PM5", "PM6", "PM7", "PM8", "PM9", "PM10", "PM11"};

            for (int i = 0; i < v_hour.Length; i++)
            {
                hourviews.Columns.Add(v_hour[i]);
            }

            DataRow r1 = hourviews.NewRow();
            for (int i = 0; i < v_hour.Length; i++)
            {
                r1[i] = thevalue2[i];//将字段值添加到数据行
            }

            hourviews.Rows.Add(r1);
            dstData.Tables.Add(hourviews);
		}

		/// <summary>
        /// 得到系统信息
		/// </summary>
        public void GetSoft(string TablePrefix)
        {
            DataTable systems = new DataTable();
            systems.TableName = "System";
            // type 2 subtypes 1 to 7 fill the named OS columns and subtype 0 fills "other". The
            // total adds all eight.
            int Soft1 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 1 ");
            int Soft2 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 2 ");
            int Soft3 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 3 ");
            int Soft4 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 4 ");
            int Soft5 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 5 ");
            int Soft6 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 6 ");
            int Soft7 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 7 ");
            int Soft0 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 2 And subtype = 0 ");

            int TotalSoftQty = Soft1 + Soft2 + Soft3 + Soft4 + Soft5 + Soft6 + Soft7 + Soft0;

            string[] v_system = new string[] { "Windows", "Linux", "Mac", "FreeBSD", "SunOS", "AIX", "OS2", "other", "total" };
            string[] v_value = new string[] { Soft1.ToString(), 
                                    Soft2.ToString(), 
                                    Soft3.ToString(), 
                                    Soft4.ToString(), 
                                    Soft5.ToString(), 
                                    Soft6.ToString(), 
                                    Soft7.ToString(), 
                                    Soft0.ToString(), 
                                    TotalSoftQty.ToString() };
            for (int i = 0; i < v_system.Length; i++)
            {
                systems.Columns.Add(v_system[i]);
            }
            DataRow dr = systems.NewRow();
            for (int i = 0; i < v_system.Length; i++)
            {
                dr[i] = v_value[i];//将字段值添加到数据行
            }

            systems.Rows.Add(dr);
            dstData.Tables.Add(systems);

            // Explorer 信息
            DataTable explorer = new DataTable();
            explorer.TableName = "Explorer";
            // type 1 subtypes 1 to 6 fill the named browser columns and subtype 0 fills "other".
            int Explorer1 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 1 ");
            int Explorer2 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 2 ");
            int Explorer3 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 3 ");
            int Explorer4 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 4 ");
            int Explorer5 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 5 ");
            int Explorer6 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 6 ");
            int Explorer0 = (int)conn.GetScalar("Select counts From " + TablePrefix + "stats Where 1 = 1 And type = 1 And subtype = 0 ");

            string[] v_explorer = new string[] { "MSIE", "Netscape", "Konqueror", "Opera", "Lynx", "FireFox", "other", "total" };
            string[] v_explorer_value = new string[] { Explorer1.ToString(), 
                                    Explorer2.ToString(), 
                                    Explorer3.ToString(), 
                                    Explorer4.ToString(), 
                                    Explorer5.ToString(), 
                                    Explorer6.ToString(), 
                                    Explorer0.ToString(), 
                                    TotalSoftQty.ToString() };
            for (int i = 0; i < v_explorer.Length; i++)
            {
                explorer.Columns.Add(v_explorer[i]);
            }
            DataRow r1 = explorer.NewRow();
            for (int i = 0; i < v_explorer.Length; i++)
            {
                r1[i] = v_explorer_value[i];//将字段值添加到数据行
            }
            explorer.Rows.Add(r1);
            dstData.Tables.Add(explorer);
        }

		/// <summary>
		/// 最新帖子量信息
		/// </summary>
        public void GetNewPosts(string TablePrefix)
        {
		        DataTable monthnewposts = new DataTable();
                // Monthly sums keyed by PostYear and PostMonth text joined together, newest first.
                monthnewposts = conn.GetDataTable(" Select PostYear + PostMonth As Monthly, SUM(PostsNum) As MonthPosts From " + TablePrefix + "AddPostRecord Where 1 = 1 Group by PostYear, PostMonth Order By PostYear DESC, PostMonth DESC ");
                monthnewposts.TableName = "MonthNewPosts";
                dstData.Tables.Add(monthnewposts);

                DataTable dailynewposts = new DataTable();
                // Daily sums keyed as year-month-day text, ordered by PostDate descending.
                dailynewposts = conn.GetDataTable(" Select PostYear + '-' + PostMonth + '-' + PostDay As Daily, SUM(PostsNum) As DailyPosts From " + TablePrefix + "AddPostRecord Where 1 = 1 Group By PostYear,PostMonth,PostDay,PostDate  Order By PostDate DESC ");
                dailynewposts.TableName = "DailyNewPosts";

                dstData.Tables.Add(dailynewposts);
        }

        /// <summary>
        /// 论坛排名信息
        /// </summary>
        public void GetForumsRank(string TablePrefix)
        {
            DataTable ForumsRankByPosts = new DataTable();
            // Boards ranked by topic count; the Posts column is filled from TopicNum.
            ForumsRankByPosts = conn.GetDataTable("Select BoardType As Forum, boardid, TopicNum As Posts From " + TablePrefix + "board Where 1 = 1 Order by TopicNum DESC");
            ForumsRankByPosts.TableName = "ForumsRankByPosts";
            dstData.Tables.Add(ForumsRankByPosts);

            DataTable ForumsRankByReplys = new DataTable();
            // Boards ranked by PostNum, which appears as Replys.
            ForumsRankByReplys = conn.GetDataTable("Select BoardType As Forum, boardid, PostNum As Replys From " + TablePrefix + "board Where 1 = 1 Order by PostNum DESC");
            ForumsRankByReplys.TableName = "ForumsRankByReplys";
            dstData.Tables.Add(ForumsRankByReplys);

            DataTable ForumsRankIn30Days = new DataTable();
            // The window runs from 31 days before today's midnight to today's midnight. Both ends
            // are current-culture date strings passed through SqlEncode before being embedded.
            string TodayDate = DateTime.Now.Date.ToString();
            string EarlyDate = DateTime.Now.Date.AddDays(-31).ToString();
            string Sql12 = string.Empty;
            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                // The left join keeps boards with no recent posts, and ISNULL turns their missing
                // sum into 0.
                Sql12 = " Select BoardType As Forum " +
                                        " ,b.boardid " +
                                        " ,ISNULL(PostsIn30days, 0) As PostsIn30days " +
                                    " From " + TablePrefix + "board As b " +
                                      " Left Outer Join (Select boardid, Sum(PostsNum) As PostsIn30days" +
                                                          "  From " + TablePrefix + "AddPostRecord " +
                                                         " Where PostDate Between '" + Utils.Text.SqlEncode(EarlyDate) + "' And '" + Utils.Text.SqlEncode(TodayDate) + "'" +
                                                         " Group By boardid) As t" +
                                        " On t.boardid = b.boardid Where 1 = 1 Order by PostsIn30days DESC ";
            }
            else if (conn.Provider == DbProviderEnum.MSAccess)
            {
                // Access has no two-argument ISNULL, so IIF with ISNULL gives the same 0 default.
                Sql12 = " Select BoardType As Forum " +
                                        " ,b.boardid " +
                                        " ,IIF(ISNULL(PostsIn30days), 0, PostsIn30days) As PostsIn30days " +
                                    " From " + TablePrefix + "board As b " +
                                      " Left Outer Join (Select boardid, Sum(PostsNum) As PostsIn30days" +
                                                          "  From " + TablePrefix + "AddPostRecord " +
                                                         " Where PostDate Between #" + Utils.Text.SqlEncode(EarlyDate) + "# And #" + Utils.Text.SqlEncode(TodayDate) + "#" +
                                                         " Group By boardid) As t" +
                                        " On t.boardid = b.boardid Where 1 = 1 Order by PostsIn30days DESC ";
            }

            ForumsRankIn30Days = conn.GetDataTable(Sql12);
            ForumsRankIn30Days.TableName = "ForumsRankIn30Days";
            dstData.Tables.Add(ForumsRankIn30Days);


            DataTable ForumsRankIn24hr = new DataTable();
            // A rolling 24-hour window ending at the current time, not at midnight.
            string TodayTime = DateTime.Now.ToString();
            string EarlyDateTime = DateTime.Now.AddHours(-24).ToString();
            // One scalar from tablelist is used as the topic table, as in SavePostRecordToDB.
            string TopicTableName = (string)conn.GetScalar("Select TableName From " + TablePrefix + "tablelist Where 1 = 1 ");
            Sql12 = "";

            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                // Counts posts per board in the window straight from the topic table, with
                // announceid above 0. The left join and ISNULL keep boards that had no posts, with
                // a count of 0.
                Sql12 = "Select b.BoardType As Forum " +
                                 ", b.boardid " +
                                 // 为了统一数据类型, 个数使用整形
                                 ", ISNULL(t.PostsIn24hr,0) As PostsIn24hr " +
                           " From " + TablePrefix + "board As b " +
                           " Left Outer Join (Select boardid, Count(dateandtime) As PostsIn24hr " +
                                    "From (Select boardid,dateandtime " +
                                            "From " + TopicTableName + " " +
                                           "Where 1 = 1 And announceid > 0 " +
                                             "And dateandtime Between '" + Utils.Text.SqlEncode(EarlyDateTime) + "' And '" + Utils.Text.SqlEncode(TodayTime) + "' ) As f " +
                                  "Group By boardid ) As t " +
                            "On t.boardid = b.boardid  Where 1 = 1 Order by PostsIn24hr DESC";
            }
            else if (conn.Provider == DbProviderEnum.MSAccess)
            {
                Sql12 = "Select b.BoardType As Forum " +
                                 ", b.boardid " +
                                 ", IIF(ISNULL(t.PostsIn24hr),0,t.PostsIn24hr) As PostsIn24hr " +
                           " From " + TablePrefix + "board As b " +
                           " Left Outer Join (Select boardid, Count(dateandtime) As PostsIn24hr " +
                                    "From (Select boardid,dateandtime " +
                                            "From " + TopicTableName + " " +
                                           "Where 1 = 1 And announceid > 0 " +
                                             "And dateandtime Between #" + Utils.Text.SqlEncode(EarlyDateTime) + "# And #" + Utils.Text.SqlEncode(TodayTime) + "# ) As f " +
                                  "Group By boardid ) As t " +
                            "On t.boardid = b.boardid  Where 1 = 1 Order by PostsIn24hr DESC";
            }

            ForumsRankIn24hr = conn.GetDataTable(Sql12);

            ForumsRankIn24hr.TableName = "ForumsRankIn24hr";
            dstData.Tables.Add(ForumsRankIn24hr);
        }



        /// <summary>
        /// 主题排名信息
        /// </summary>
        public void GetTopicRank(string TablePrefix)
        {
            DataTable topicrank12 = new DataTable();
            // The 20 most-viewed topics that are not deleted, keeping topicid and boardid for
            // building links.
            topicrank12 = conn.GetDataTable("Select Top 20 title, hits, topicid, boardid From " + TablePrefix + "Topic Where 1 = 1 And isdelete = 0 Order by hits DESC");
            topicrank12.TableName = "TopicRankByViews";

            dstData.Tables.Add(topicrank12);

            DataTable topicrank13 = new DataTable();
            // The 20 topics that are not deleted with the highest child count.
            topicrank13 = conn.GetDataTable("Select Top 20 title, child, topicid, boardid From " + TablePrefix + "Topic Where 1 = 1 And isdelete = 0 Order by child DESC");
            topicrank13.TableName = "TopicRankByReplys";

            dstData.Tables.Add(topicrank13);
        }



        /// <summary>
        /// 发帖排名信息
        /// </summary>
        public void GetPostsRank(string TablePrefix)
        {
            DataTable PostsRank = new DataTable();
            // The 20 users with the highest UserPost.
            PostsRank = conn.GetDataTable("Select Top 20 UserName, UserPost From " + TablePrefix + "user Where 1 = 1 Order by UserPost DESC");
            PostsRank.TableName = "PostsRank";
            dstData.Tables.Add(PostsRank);

            DataTable ClassicalRank = new DataTable();
            // The 20 users ranked by userisclassical.
            ClassicalRank = conn.GetDataTable("Select Top 20 UserName, userisclassical From " + TablePrefix + "user Where 1 = 1 Order by userisclassical DESC");
            ClassicalRank.TableName = "ClassicalRank";
            dstData.Tables.Add(ClassicalRank);

            // 得到当前主题表名称
            string TopicTableName = (string)conn.GetScalar("Select TableName From " + TablePrefix + "tablelist Where 1 = 1 ");

            // 30 天内发布排行
            DataTable PostIn30DayRank = new DataTable();
            string TodayTime1 = DateTime.Now.Date.ToString();
            string EarlyDateTime1 = DateTime.Now.Date.AddDays(-31).ToString();
            string Sql13 = string.Empty;

            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                // The inner Group By collapses a user's posts that share the same timestamp, so
                // the count is of distinct timestamps per user. The inner join drops posts whose
                // author has no user row.
                Sql13 = "Select Top 20 postuserid, u.UserName, count(dateandtime) As PostIn30Day " +
                           "From (Select postuserid, dateandtime " +
                                   "From " + TopicTableName +
                                  " Where dateandtime Between '" + Utils.Text.SqlEncode(EarlyDateTime1) + "' And '" + Utils.Text.SqlEncode(TodayTime1) + "' " +
                                   "Group By postuserid, dateandtime) As t " +
                  "Inner Join " + TablePrefix + "User u " +
                   "On u.userid = t.postuserid " +
                   "Group By postuserid, u.UserName Order by PostIn30Day DESC ";
            }
            else if (conn.Provider == DbProviderEnum.MSAccess)
            {
                // Access repeats the Count expression in Order By where SQL Server orders by the
                // PostIn30Day alias.
                Sql13 = "Select Top 20 postuserid, u.UserName, count(dateandtime) As PostIn30Day " +
                           "From (Select postuserid, dateandtime " +
                                   "From " + TopicTableName +
                                  " Where dateandtime Between #" + Utils.Text.SqlEncode(EarlyDateTime1) + "# And #" + Utils.Text.SqlEncode(TodayTime1) + "# " +
                                   "Group By postuserid, dateandtime) As t " +
                  "Inner Join " + TablePrefix + "User u " +
                   "On u.userid = t.postuserid " +
                   "Group By postuserid, u.UserName Order by count(dateandtime) DESC ";
            }

            PostIn30DayRank = conn.GetDataTable(Sql13);
            PostIn30DayRank.TableName = "PostIn30DayRank";

            dstData.Tables.Add(PostIn30DayRank);


            // 24 小时内发布排行
            DataTable PostIn24hrRank = new DataTable();
            string TodayTime2 = DateTime.Now.ToString();
            // Rolling window from 24 hours ago until now.
            string EarlyDateTime2 = DateTime.Now.AddHours(-24).ToString();
            Sql13 = "";

            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                Sql13 = "Select Top 20 postuserid, u.UserName, count(dateandtime) As PostIn24hr " +
                           "From (Select postuserid, dateandtime " +
                                   "From " + TopicTableName +
                                  " Where dateandtime Between '" + Utils.Text.SqlEncode(EarlyDateTime2) + "' And '" + Utils.Text.SqlEncode(TodayTime2) + "' " +
                                   "Group By postuserid, dateandtime) As t " +
                  "Inner Join " + TablePrefix + "User u " +
                   "On u.userid = t.postuserid " +
                   "Group By postuserid, u.UserName Order by PostIn24hr DESC ";
            }
            else if (conn.Provider == DbProviderEnum.MSAccess)
            {
                Sql13 = "Select Top 20 postuserid, u.UserName, count(dateandtime) As PostIn24hr " +
                           "From (Select postuserid, dateandtime " +
                                   "From " + TopicTableName +
                                  " Where dateandtime Between #" + Utils.Text.SqlEncode(EarlyDateTime2) + "# And #" + Utils.Text.SqlEncode(TodayTime2) + "# " +
                                   "Group By postuserid, dateandtime) As t " +
                  "Inner Join " + TablePrefix + "User u " +
                   "On u.userid = t.postuserid " +
                   "Group By postuserid, u.UserName Order by count(dateandtime) DESC ";
            }
            PostIn24hrRank = conn.GetDataTable(Sql13);
            PostIn24hrRank.TableName = "PostIn24hrRank";

            dstData.Tables.Add(PostIn24hrRank);
        }



        /// <summary>
        /// 战略排名信息
        /// </summary>
        public void GetStrategyRank(string TablePrefix)
        {
            DataTable StrategyRank = new DataTable();
            // UserEP is exposed as userScore in the UserScoreRank table.
            StrategyRank = conn.GetDataTable("Select Top 20 UserName, UserEP As userScore From " + TablePrefix + "user Where 1 = 1 Order by UserEP DESC");
            StrategyRank.TableName = "UserScoreRank";
            dstData.Tables.Add(StrategyRank);

            DataTable PowerRank = new DataTable();
            PowerRank = conn.GetDataTable("Select Top 20 UserName, UserPower From " + TablePrefix + "user Where 1 = 1 Order by UserPower DESC");
            PowerRank.TableName = "UserPowerRank";
            dstData.Tables.Add(PowerRank);

            DataTable MoneyRank = new DataTable();
            MoneyRank = conn.GetDataTable("Select Top 20 UserName, UserMoney From " + TablePrefix + "user Where 1 = 1 Order by UserMoney DESC");
            MoneyRank.TableName = "UserMoneyRank";
            dstData.Tables.Add(MoneyRank);
        }


        /// <summary>
        /// 交易排名信息
        /// </summary>
		public void GetTradeRank(string TablePrefix)
		{
            DataTable TradeAmtRank = new DataTable();
			string sql = string.Empty;

			if (conn.Provider == DbProviderEnum.MSSQL)
			{
                // Only trades with trastat 3 are ranked. Each trade joins its product and then the
                // product's counter, to carry the counter's topicid.
                sql = " Select Top 20 t.proname As product " +
                                " ,t.trafusername As seller " +
                                " ,t.tramoney As Amt " +
                                " ,c.topicid " +
                                " ,p.id As pid " +
                            " From " + TablePrefix + "protrade As t " +
                            "  Inner Join " + TablePrefix + "product p " +
                            "   On p.id = t.productid" +
                            "  Inner Join " + TablePrefix + "procounter c " +
                            "   On p.counterid = c.id" +
                              " Where 1 = 1 And trastat = 3 Order By Amt DESC ";
			}
			else if (conn.Provider == DbProviderEnum.MSAccess)
			{
                // Access needs the second inner join nested in parentheses, so the product–counter
                // join is built first and then joined to the trades.
                sql = " Select Top 20 t.proname As product " +
                                " ,t.trafusername As seller " +
                                " ,t.tramoney As Amt " +
                                " ,c.topicid " +
                                " ,p.id As pid " +
                            " From " + TablePrefix + "protrade As t " +
                            "  Inner Join ("+ TablePrefix + "product p " +
                            "       Inner Join " + TablePrefix + "procounter c " +
                            "                    On p.counterid = c.id )" +
                            "   On p.id = t.productid" +
                              " Where 1 = 1 And trastat = 3 Order By t.tramoney DESC ";
			}

            TradeAmtRank = conn.GetDataTable(sql);
            TradeAmtRank.TableName = "TradeAmtRank";

            dstData.Tables.Add(TradeAmtRank);


            DataTable TradeQtyRank = new DataTable();
			string sql12 = string.Empty;

			if (conn.Provider == DbProviderEnum.MSSQL)
			{
                // Same joins as the amount ranking, ordered by quantity traded.
                sql12 = " Select Top 20 t.proname As product " +
                                " ,t.trafusername As seller " +
                                " ,t.tracount As tradeQty " +
                                " ,c.topicid " +
                                " ,p.id As pid " +
                            " From " + TablePrefix + "protrade As t " +
                            "  Inner Join " + TablePrefix + "product p " +
                            "   On p.id = t.productid" +
                            "  Inner Join " + TablePrefix + "procounter c " +
                            "   On p.counterid = c.id" +
                              " Where 1 = 1 And trastat = 3  Order By tradeQty DESC ";
			}
			else if (conn.Provider == DbProviderEnum.MSAccess)
			{
                sql12 = " Select Top 20 t.proname As product " +
                                " ,t.trafusername As seller " +
                                " ,t.tracount As tradeQty " +
                                " ,c.topicid " +
                                " ,p.id As pid " +
                            " From " + TablePrefix + "protrade As t " +
                            "  Inner Join ("+ TablePrefix + "product p " +
                            "       Inner Join " + TablePrefix + "procounter c " +
                            "                    On p.counterid = c.id)" +
                            "   On p.id = t.productid" +
                              " Where 1 = 1 And trastat = 3  Order By t.tracount DESC ";
			}

            TradeQtyRank = conn.GetDataTable(sql12);
            TradeQtyRank.TableName = "TradeQtyRank";

            dstData.Tables.Add(TradeQtyRank);
		}

        /// <summary>
        /// 团队力量信息
        /// </summary>
        public void GetTeam(string TablePrefix)
        {
            DataTable Team = new DataTable();
            // 得到当前主题表名称
            string TopicTableName = (string)conn.GetScalar("Select TableName From " + TablePrefix + "tablelist Where 1 = 1 ");
            string TodayTime1 = DateTime.Now.Date.ToString();
            string EarlyDateTime1 = DateTime.Now.Date.AddDays(-31).ToString();
            string Sql13 = string.Empty;

            if (conn.Provider == DbProviderEnum.MSSQL)
            {
                // Lists users in groups 1 to 3 with their group title, days since last login,
                // UserEP and topic count, plus their posts in the last 31 days. The left join
                // keeps members with no recent posts, and Count over the null dateandtime of an
                // unmatched row yields 0.
                Sql13 = " Select Distinct u.UserName " +
                                 ",g.title " +
                                 ",u.LastLogin " +
                                 ",DateDiff(day, u.LastLogin, getdate()) As leaveDays " +
                                 ",u.UserEP As strategy " +
                                 ",u.UserTopic " +
                                 ",IsNull(count(dateandtime),0) As postsIn30days " +
                            "  From " + TablePrefix + "user As u" +
                            "    Left Outer Join (Select postuserid, dateandtime " +
                                                      "From " + TopicTableName +
                                                     " Where dateandtime Between '" + Utils.Text.SqlEncode(EarlyDateTime1) + "' And '" + Utils.Text.SqlEncode(TodayTime1) + "' " +
                                                     "Group By postuserid, dateandtime) As t " +
                                    "On t.postuserid = u.userid" +
                            "    Inner Join " + TablePrefix + "usergroups As g" +
                            "       On g.id = u.UserGroupID" +
                              "  Where 1 = 1 " +
                                "    And (u.usergroupid = 1 OR u.usergroupid = 2 OR u.usergroupid = 3)" +
                                "   Group by u.UserName,g.title,u.LastLogin,u.UserEP,u.UserTopic";
            }
            else if (conn.Provider == DbProviderEnum.MSAccess)
            {
                // Access wraps the left join in parentheses before the inner join and uses
                // DateDiff("d", ...) with Now().
                Sql13 = " Select Distinct u.UserName " +
                                 ",g.title " +
                                 ",u.LastLogin " +
                                 ",DateDiff(\"d\", u.LastLogin, Now()) As leaveDays " +
                                 ",u.UserEP As strategy " +
                                 ",u.UserTopic " +
                                 ",IIF(IsNull(count(dateandtime)),0,count(dateandtime)) As postsIn30days " +
                            " From (" + TablePrefix + "user As u" +
                            "    Left Outer Join (Select postuserid, dateandtime " +
                                                      "From " + TopicTableName +
                                                     " Where dateandtime Between #" + Utils.Text.SqlEncode(EarlyDateTime1) + "# And #" + Utils.Text.SqlEncode(TodayTime1) + "# " +
                                                     "Group By postuserid, dateandtime) As t " +
                                    "On t.postuserid = u.userid )" +
                            "    Inner Join " + TablePrefix + "usergroups As g" +
                            "       On g.id = u.UserGroupID" +
                              "  Where 1 = 1 " +
                                "    And (u.usergroupid = 1 OR u.usergroupid = 2 OR u.usergroupid = 3)" +
                                "   Group by u.UserName,g.title,u.LastLogin,u.UserEP,u.UserTopic ";
            }

            Team = conn.GetDataTable(Sql13);
            Team.TableName = "Team";

            dstData.Tables.Add(Team);
        }

		/// <summary>
		/// 传递XmlPath属性的值
		/// </summary>
		private string path
		{
			get
			{
				// Returns the stats.xml path built in the constructor.
				return _XmlPath;
			}
		}

        /// <summary>
        /// 传递LogPath属性的值
        /// </summary>
        private string LogPath
        {
            get
            {
                // Returns the stats.log path built in the constructor.
                return _LogPath;
            }
        }

		/// <summary>
		/// 把DataSet里的数据写入XML文件
		/// </summary>
		private void SaveDataSetToXml(string TablePrefix)
		{
			// Each Get* call adds its own named tables to dstData, which must already exist;
			// _timer_Elapsed creates it. All of them use the instance conn, so they must run while
			// _timer_Elapsed still has it open.
			GetProfile(TablePrefix);

			GetViews(TablePrefix);

			GetSoft(TablePrefix);

            GetNewPosts(TablePrefix);

            GetForumsRank(TablePrefix);

            GetTopicRank(TablePrefix);

			GetPostsRank(TablePrefix);

			GetStrategyRank(TablePrefix);

			GetTradeRank(TablePrefix);

			GetTeam(TablePrefix);
			
			// IgnoreSchema writes only the data. Each DataTable appears as repeated elements named
			// after the table, with one child element per column, and no inline schema.
			dstData.WriteXml(path, XmlWriteMode.IgnoreSchema);
			// Clearing the set means the next snapshot pass must create a new DataSet, which
			// _timer_Elapsed does.
			dstData = null;
		}

	}
}
