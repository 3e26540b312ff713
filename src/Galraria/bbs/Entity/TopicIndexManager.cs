/*
 * Keeps four index tables in step with the topic table. The general index holds topics with both
 * istop and istopall zero, the topped index holds topics with either set, the elite index holds
 * topics with isclassical set, and the special index holds topics with a classid. Each index only
 * takes rows whose isdelete and isaudit are both 0. CreateIndex copies qualifying topic rows into
 * each index, RemoveIndex deletes a topic's rows from all four, and UpdateIndex chains them.
 * RebuildIndex applies the same delete-then-insert to one page of ids, and handleTopTopic unpins
 * topics whose end time has passed before refreshing their rows.
 */
using System;
using System.Data;
using System.Text;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.Entity
{
    /// <summary>
    /// 帖索引管理类。
    /// </summary>
    public sealed class TopicIndexManager
    {
        /// <summary>
        /// Private so the class cannot be instantiated; every member is static and works only
        /// through the Connection passed in.
        /// </summary>
        private TopicIndexManager()
        {
        }

        /// <summary>
        /// 创建帖子索引。
        /// </summary>
        /// <param name="conn">数据库连接类。</param>
        /// <param name="TablePrefix">论坛表名前缀。</param>
        /// <param name="topicIds">帖子ID数组。</param>
        public static void CreateIndex(Connection conn, string TablePrefix, params uint[] topicIds)
        {
            if(null == conn)
            {
                throw new ArgumentNullException("conn");
            }
            if(null == topicIds)
            {
                throw new ArgumentNullException("topicIds");
            }
            if(topicIds.Length == 0)
            {
                throw new ArgumentException("topicIds");
            }
            string[] ids = new string[topicIds.Length];
            for(int i = 0; i < topicIds.Length && i < ids.Length; i++)
            {
                ids[i] = topicIds[i].ToString();
            }
            // The ids are joined into a comma list for the IN clauses, e.g. topicIds {12, 7} gives
            // "12,7" and each statement filters on IN(12,7).
            string __ids = string.Join(",", ids);
            // The general and topped inserts use opposite conditions on istop/istopall, so a topic
            // lands in exactly one of those two tables, while the elite and special tables can
            // hold it in addition. Ids absent from the topic table simply insert nothing.
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", TablePrefix, "topic_index(topicid, boardid, lastposttime, class_label) SELECT topicid, boardid, lastposttime, class_label FROM ", TablePrefix, "topic WHERE topicid IN(", __ids, ") AND isdelete=0 AND isaudit=0 AND istop=0 AND istopall=0"));
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", TablePrefix, "topic_index_topped(topicid, boardid, lastposttime, istopall) SELECT topicid, boardid, lastposttime, istopall FROM ", TablePrefix, "topic WHERE topicid IN(", __ids, ") AND isdelete=0 AND isaudit=0 AND (istop<>0 OR istopall<>0)"));
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", TablePrefix, "topic_index_elite(topicid, boardid, lastposttime) SELECT topicid, boardid, lastposttime FROM ", TablePrefix, "topic WHERE topicid IN(", __ids, ") AND isdelete=0 AND isaudit=0 AND isclassical<>0"));
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", TablePrefix, "topic_index_special(topicid, boardid, classid, lastposttime) SELECT topicid, boardid, classid, lastposttime FROM ", TablePrefix, "topic WHERE topicid IN(", __ids, ") AND isdelete=0 AND isaudit=0 AND classid>0"));
        }

        /// <summary>
        /// 更新帖子索引。
        /// </summary>
        /// <param name="conn">数据库连接类。</param>
        /// <param name="TablePrefix">论坛表名前缀。</param>
        /// <param name="topicIds">帖子ID数组。</param>
        public static void UpdateIndex(Connection conn, string TablePrefix, params uint[] topicIds)
        {
            // CreateIndex only inserts, so existing index rows are deleted first; without this
            // step an already indexed topic would be inserted a second time. Both calls repeat the
            // same argument checks.
            RemoveIndex(conn, TablePrefix, topicIds);
            CreateIndex(conn, TablePrefix, topicIds);
        }

        /// <summary>
        /// 删除帖子索引。
        /// </summary>
        /// <param name="conn">数据库连接类。</param>
        /// <param name="TablePrefix">论坛表名前缀。</param>
        /// <param name="topicIds">帖子ID数组。</param>
        public static void RemoveIndex(Connection conn, string TablePrefix, params uint[] topicIds)
        {
            if(null == conn)
            {
                throw new ArgumentNullException("conn");
            }
            if(null == topicIds)
            {
                throw new ArgumentNullException("topicIds");
            }
            if(topicIds.Length == 0)
            {
                throw new ArgumentException("topicIds");
            }
            string[] ids = new string[topicIds.Length];
            for(int i = 0; i < topicIds.Length && i < ids.Length; i++)
            {
                ids[i] = topicIds[i].ToString();
            }
            string __ids = string.Join(",", ids);
            if(!Text.IsNumberList(__ids))
            {
                throw new ArgumentException("ids");
            }
            // Deletes run against all four index tables whatever category the topic was in,
            // because its flags may have changed since it was indexed.
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", TablePrefix, "topic_index_topped WHERE topicid IN(", __ids, ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", TablePrefix, "topic_index_elite WHERE topicid IN(", __ids, ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", TablePrefix, "topic_index_special WHERE topicid IN(", __ids, ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", TablePrefix, "topic_index WHERE topicid IN(", __ids, ")"));
        }

        /// <summary>
        /// 根据用户ID和时间删除指定用户在指定时间之后的话题索引记录。
        /// </summary>
        /// <param name="conn">数据库连接类。</param>
        /// <param name="userId">用户ID。</param>
        /// <param name="lessThan">最后回复时间下限。</param>
        public static void RemoveIndexByUserIdLessthan(Connection conn, uint userId, DateTime lessThan)
        {
            if(null == conn)
            {
                throw new ArgumentNullException("conn");
            }
            // A zero user id is rejected with ArgumentNullException rather than ArgumentException.
            if(0 == userId)
            {
                throw new ArgumentNullException("userId");
            }
            // Deletes index rows for this user's topics whose lastposttime is later than the given
            // time. The time is written with the current culture's "G" format inside quotes, so
            // the database must parse that text. The subquery reads the topic table, which these
            // deletes do not change, so all four statements match the same topics.
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index_topped WHERE topicid IN (SELECT topicid FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE lastposttime>'", lessThan.ToString("G"), "' AND PostUserid=", userId.ToString(), ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index_elite WHERE topicid IN (SELECT topicid FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE lastposttime>'", lessThan.ToString("G"), "' AND PostUserid=", userId.ToString(), ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index_special WHERE topicid IN (SELECT topicid FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE lastposttime>'", lessThan.ToString("G"), "' AND PostUserid=", userId.ToString(), ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index WHERE topicid IN (SELECT topicid FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE lastposttime>'", lessThan.ToString("G"), "' AND PostUserid=", userId.ToString(), ")"));
        }

        /// <summary>
        /// 重建指定范围内的帖子索引。
        /// </summary>
        /// <param name="conn">数据库连接类。</param>
        /// <param name="startTopicId">起始帖子ID。</param>
        /// <param name="pageSize">每次处理的帖子数。</param>
        public static uint RebuildIndex(Connection conn, uint startTopicId, ushort pageSize)
        {
            if(null == conn)
            {
                throw new ArgumentNullException("conn");
            }
            if(0 == startTopicId)
            {
                throw new ArgumentException("startTopicId的值必须大于0！");
            }
            if(0 == pageSize)
            {
                throw new ArgumentException("pageSize的值必须大于0！");
            }
            // count ends up holding the last topicid read, which the method returns.
            int count = 0;
            // The builder starts with "0" so the list is never empty; with no rows it stays one
            // character long and the method returns 0 early.
            StringBuilder idBuilder = new StringBuilder("0");
            // startTopicId passes through int.Parse, so a value above int.MaxValue throws
            // OverflowException. Ordering ascending with TOP pageSize selects the next pageSize
            // ids starting at startTopicId.
            using(IDataReader reader = conn.GetReader("SELECT TOP " + pageSize.ToString() + " topicid FROM " + Galraria.Utils.Fetch.TablePrefix + "topic WHERE topicid>=" + int.Parse(startTopicId.ToString()) + " order by topicid asc"))
            {
                while(reader.Read())
                {
                    // Because rows arrive in ascending order, the final value is the largest id in
                    // this page. For example, rows 5, 6 and 9 give ids "0,5,6,9" and a return
                    // value of 9.
                    count = reader.GetInt32(0);
                    idBuilder.Append("," + count.ToString());
                }
            }
            if(1 == idBuilder.Length)
            {
                return 0;
            }
            string ids = idBuilder.ToString();
            idBuilder = null; //释放内存
            if(!Text.IsNumberList(ids))
            {
                throw new ArgumentException("ids");
            }
            // The page's existing index rows are cleared before the inserts below, as in
            // UpdateIndex, so rebuilding the same range twice does not duplicate rows.
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index WHERE topicid IN (", ids, ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index_topped WHERE topicid IN (", ids, ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index_elite WHERE topicid IN (", ids, ")"));
            conn.ExecuteNonQuery(Text.JoinString("DELETE FROM ", Galraria.Utils.Fetch.TablePrefix, "topic_index_special WHERE topicid IN (", ids, ")"));
            // The id list already contains at most pageSize real topic ids, so TOP pageSize here
            // does not drop any qualifying row.
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", Galraria.Utils.Fetch.TablePrefix, "topic_index(topicid, boardid, lastposttime, class_label) SELECT TOP ", pageSize.ToString(), " topicid, boardid, lastposttime, class_label FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE topicid IN(", ids, ") AND isdelete=0 AND isaudit=0 AND istop=0 AND istopall=0"));
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", Galraria.Utils.Fetch.TablePrefix, "topic_index_topped(topicid, boardid, lastposttime, istopall) SELECT TOP ", pageSize.ToString(), " topicid, boardid, lastposttime, istopall FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE topicid IN(", ids, ") AND isdelete=0 AND isaudit=0 AND (istop<>0 OR istopall<>0)"));
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", Galraria.Utils.Fetch.TablePrefix, "topic_index_elite(topicid, boardid, lastposttime) SELECT TOP ", pageSize.ToString(), " topicid, boardid, lastposttime FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE topicid IN(", ids, ") AND isdelete=0 AND isaudit=0 AND isclassical<>0"));
            conn.ExecuteNonQuery(Text.JoinString("INSERT INTO ", Galraria.Utils.Fetch.TablePrefix, "topic_index_special(topicid, boardid, classid, lastposttime) SELECT TOP ", pageSize.ToString(), " topicid, boardid, classid, lastposttime FROM ", Galraria.Utils.Fetch.TablePrefix, "topic WHERE topicid IN(", ids, ") AND isdelete=0 AND isaudit=0 AND classid>0"));
            // A caller can page through the whole table by starting the next call after this id; 0
            // means no topic at or beyond startTopicId was found.
            return (uint)(count);
        }
		
		/// <summary>
		/// 处理过期置顶话题
		/// </summary>
		public static void handleTopTopic(Connection conn, string TablePrefix)
		{
			System.Data.DataTable dataTable = null;
			try{
                string topicids = string.Empty;
				// Selecting the database's current time alongside each row, via DbDateFunc, makes
				// the expiry test use the database clock rather than the web server's. Rows with
				// enddatetime '0' have no expiry and are skipped.
				string sql="select enddatetime, topicid,"+conn.DbDateFunc+" as CurrTime from "+TablePrefix+"topic_index_topped where enddatetime<>'0'";
                if (null == conn)
                {
                    throw new ArgumentNullException("conn");
                }
                dataTable = conn.GetDataTable(sql);
				for(int i=0;i<dataTable.Rows.Count;i++)
				{
					// Both values are parsed with DateTime.Parse, so they must be in a format the
					// current culture accepts.
					TimeSpan timeSpan = System.DateTime.Parse(dataTable.Rows[i]["CurrTime"].ToString())-
										System.DateTime.Parse(dataTable.Rows[i]["enddatetime"].ToString());
					// A topic counts as expired once the current time has reached its end time.
					// For example, an end time one minute in the past gives +60000 ms and is
					// collected, while a future end time gives a negative span and is skipped.
					if(timeSpan.TotalMilliseconds>=0)
					{
						topicids = topicids +dataTable.Rows[i]["topicid"].ToString()+",";
					}
				}
				if(topicids!=string.Empty)
				{
					// Removes the trailing comma that each appended id leaves, e.g. "4,8," becomes
					// "4,8".
					topicids = topicids.Substring(0,topicids.Length-1);
					// Clearing both pin flags on the topic rows lets the index refresh below move
					// these topics from the topped index into the general one.
					conn.ExecuteNonQuery("Update "+TablePrefix+"topic set istop=0,istopall=0 where topicid in("+topicids+")");
					string[] topicidsArray=topicids.Split(',');
                    uint[] __topicidsArray = new uint[topicidsArray.Length];
                    for (int j = 0; j < topicidsArray.Length; j++) {
                        __topicidsArray[j] = uint.Parse(topicidsArray[j].ToString());
                    }
                    // The refresh takes its table prefix from Fetch.TablePrefix rather than the
                    // TablePrefix parameter.
                    UpdateIndex(conn, Galraria.Utils.Fetch.TablePrefix, __topicidsArray);
				}
			}
			finally{
				if (dataTable!=null)
					dataTable =null;
			}
		}
    }
}
