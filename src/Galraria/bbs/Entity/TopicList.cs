/*
 * Builds one board's topic listing. The factory methods choose an index table (general, elite or
 * special-topic) and an optional class or recent-days condition. Each stores an index subquery and
 * an extra topic-table condition on a new instance. GetTopics pages through the non-deleted,
 * non-pinned topics in that index, latest reply first. GetToppedTopics returns the pinned topics
 * of the board plus those pinned everywhere. Both run one query through the stored connection and
 * turn each row into a Topic through ReadTopics, and neither keeps result state, so they can be
 * called any number of times in any order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 版面的主题列表: 一页普通主题 (按最后回复时间倒序, 不含置顶和已删除的主题) 和版面的置顶主题。
	/// 哪些主题属于列表由主题索引表 (TopicIndexManager 维护) 决定, 主题内容取自 topic 表。
	/// </summary>
	public class TopicList
	{
		/// <summary>
		/// Topic 构造函数读取的列
		/// </summary>
		private const string TopicColumns = "topicid, boardid, title, lefttitle, postusername, postuserid, DateAndTime, lastposttime, lastreplyuser, child, hits, istop, istopall, isclassical, LockTopic, class_label, titlecolor, limitexp, money, repostmoney, Expression, PollID, attachtype, posttable, ext_info";

		private Connection mConn;
		private uint mBoardId;
		/// <summary>
		/// Subquery yielding the topic IDs that belong to this list. Only GetTopics uses it; pinned
		/// topics come from their own index table.
		/// </summary>
		private string mIndexSql;
		/// <summary>
		/// Empty or starting with " AND ", appended after the fixed WHERE clauses of both queries.
		/// </summary>
		private string mFilter;
		private uint mPageIndex;
		/// <summary>
		/// Passed straight to TOP in GetTopics, so a size of 0 yields an empty page.
		/// </summary>
		private ushort mPageSize;

		/// <param name="indexSql">取本列表主题ID的索引查询</param>
		/// <param name="filter">主题表上的附加条件 (以 " and " 开头), 置顶主题也按它过滤</param>
		private TopicList(BoardStatus board, Connection conn, string indexSql, string filter, uint pageIndex, ushort pageSize)
		{
			if (null == board)
			{
				throw new ArgumentNullException("board");
			}
			if (null == conn)
			{
				throw new ArgumentNullException("conn");
			}
			mConn = conn;
			mBoardId = board.BoardId;
			mIndexSql = indexSql;
			mFilter = filter;
			// A page index of 0 is treated as page 1, so pageIndex 0 and 1 both read the same
			// first page and the skip logic in GetTopics never sees a zero index.
			mPageIndex = pageIndex == 0 ? 1u : pageIndex;
			mPageSize = pageSize;
		}

		#region 创建实例
		/// <summary>
		/// 版面的全部主题
		/// </summary>
		public static TopicList CreateInstance(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			// Class label -1 makes CreateFromIndex leave out the class_label condition, so every
			// topic type of the board is listed.
			return CreateFromIndex(board, conn, -1, string.Empty, pageIndex, pageSize);
		}

		/// <summary>
		/// 版面最近若干天内的主题
		/// </summary>
		public static TopicList CreateInstance(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			// The recent-days fragment goes only into the topic-table filter; the index subquery
			// stays limited by board and class alone.
			return CreateFromIndex(board, conn, -1, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 普通主题
		/// </summary>
		public static TopicList CreateInstanceFromCommon(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 0, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromCommon(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 0, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 投票主题
		/// </summary>
		public static TopicList CreateInstanceFromVote(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 1, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromVote(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 1, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 活动召集主题
		/// </summary>
		public static TopicList CreateInstanceFromActivityConvene(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 2, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromActivityConvene(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 2, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 商品交易主题
		/// </summary>
		public static TopicList CreateInstanceFromMerchandise(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 3, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromMerchandise(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 3, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 悬赏主题
		/// </summary>
		public static TopicList CreateInstanceFromReward(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 4, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromReward(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 4, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// PK 主题
		/// </summary>
		public static TopicList CreateInstanceFromPK(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 6, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromPK(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromIndex(board, conn, 6, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 精华主题
		/// </summary>
		public static TopicList CreateInstanceFromTheBest(BoardStatus board, Connection conn, uint pageIndex, ushort pageSize)
		{
			return CreateFromTheBest(board, conn, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromTheBest(BoardStatus board, Connection conn, uint recentdays, uint pageIndex, ushort pageSize)
		{
			return CreateFromTheBest(board, conn, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 某一专题 (classid) 的主题
		/// </summary>
		public static TopicList CreateInstanceFromSpecialTopic(BoardStatus board, Connection conn, uint classid, uint pageIndex, ushort pageSize)
		{
			return CreateFromSpecialTopic(board, conn, classid, string.Empty, pageIndex, pageSize);
		}

		public static TopicList CreateInstanceFromSpecialTopic(BoardStatus board, Connection conn, uint recentdays, uint classid, uint pageIndex, ushort pageSize)
		{
			return CreateFromSpecialTopic(board, conn, classid, Recent(conn, recentdays), pageIndex, pageSize);
		}

		/// <summary>
		/// 从普通主题索引 topic_index 取列表, classLabel 小于 0 时不分类型
		/// </summary>
		private static TopicList CreateFromIndex(BoardStatus board, Connection conn, int classLabel, string recent, uint pageIndex, ushort pageSize)
		{
			// The index subquery limits only by board at first, and any class condition is then
			// added to both this subquery and the topic-table filter.
			string indexSql = "SELECT topicid FROM " + Fetch.TablePrefix + "topic_index WHERE boardid=" + board.BoardId.ToString();
			string filter = recent;
			if (classLabel >= 0)
			{
				indexSql += " AND class_label=" + classLabel.ToString();
				// The class condition is put in front so that a recent-days fragment stays at the
				// end. For example, label 3 with 7 recent days gives " AND class_label=3 AND <day
				// difference><=7".
				filter = " AND class_label=" + classLabel.ToString() + filter;
			}
			return new TopicList(board, conn, indexSql, filter, pageIndex, pageSize);
		}

		/// <summary>
		/// 从精华索引 topic_index_elite 取列表
		/// </summary>
		private static TopicList CreateFromTheBest(BoardStatus board, Connection conn, string recent, uint pageIndex, ushort pageSize)
		{
			string indexSql = "SELECT topicid FROM " + Fetch.TablePrefix + "topic_index_elite WHERE boardid=" + board.BoardId.ToString();
			// The topic-table filter also requires isclassical to be nonzero, so an elite-index
			// row whose topic is no longer marked elite is not listed.
			return new TopicList(board, conn, indexSql, " AND isclassical<>0" + recent, pageIndex, pageSize);
		}

		/// <summary>
		/// 从专题索引 topic_index_special 取列表
		/// </summary>
		private static TopicList CreateFromSpecialTopic(BoardStatus board, Connection conn, uint classid, string recent, uint pageIndex, ushort pageSize)
		{
			string indexSql = "SELECT topicid FROM " + Fetch.TablePrefix + "topic_index_special WHERE boardid=" + board.BoardId.ToString() + " AND classid=" + classid.ToString();
			// The classid condition is applied both in the special index subquery and on the topic
			// table itself.
			return new TopicList(board, conn, indexSql, " AND classid=" + classid.ToString() + recent, pageIndex, pageSize);
		}

		/// <summary>
		/// 最近若干天内发表的主题 (与 board.aspx 统计总数的条件相同)
		/// </summary>
		private static string Recent(Connection conn, uint recentdays)
		{
			// The connection builds the day-difference expression between DateAndTime and its
			// current-date function, so the SQL fits the active database. With recentdays 7,
			// topics posted up to 7 days ago are kept.
			return " AND " + conn.DbDateDiff("day", "DateAndTime", conn.DbDateFunc) + "<=" + recentdays.ToString();
		}
		#endregion

		/// <summary>
		/// 取得当前页的主题 (不含置顶主题)
		/// </summary>
		public Topic[] GetTopics()
		{
			// Deleted topics and topics pinned on the board or forum-wide are left out here
			// because GetToppedTopics lists the pinned ones separately.
			string where = "topicid IN (" + mIndexSql + ") AND isdelete=0 AND istop=0 AND istopall=0" + mFilter;
			// topicid breaks ties between equal lastposttime values, so the order is total and the
			// skip subquery removes exactly the rows of earlier pages.
			string order = " ORDER BY lastposttime DESC, topicid DESC";
			// Later pages use NOT IN to exclude the first skip rows of the same WHERE and ORDER.
			// Page 3 with size 20 gives skip = 2 * 20 = 40. The product is computed in ulong so a
			// large page index cannot overflow.
			if (mPageIndex > 1)
			{
				//跳过前面各页的主题
				ulong skip = (ulong)(mPageIndex - 1) * mPageSize;
				where += " AND topicid NOT IN (SELECT TOP " + skip.ToString() + " topicid FROM " + Fetch.TablePrefix + "topic WHERE " + where + order + ")";
			}
			// TOP mPageSize is applied after the exclusion; a page past the end returns an empty
			// array.
			return ReadTopics("SELECT TOP " + mPageSize.ToString() + " " + TopicColumns + " FROM " + Fetch.TablePrefix + "topic WHERE " + where + order);
		}

		/// <summary>
		/// 取得置顶主题: 本版的置顶主题和所有版面的总置顶主题, 总置顶在前
		/// </summary>
		public Topic[] GetToppedTopics()
		{
			// The board test is OR'd with istopall, so forum-wide pinned topics from other boards
			// are included. No paging is applied, so every matching pinned topic is returned.
			return ReadTopics("SELECT " + TopicColumns + " FROM " + Fetch.TablePrefix + "topic WHERE topicid IN (SELECT topicid FROM " + Fetch.TablePrefix + "topic_index_topped) AND (boardid=" + mBoardId.ToString() + " OR istopall<>0) AND isdelete=0" + mFilter + " ORDER BY istopall DESC, lastposttime DESC, topicid DESC");
		}

		/// <summary>
		/// Reads each row into a Topic. The using block disposes the reader even when a Topic
		/// constructor throws, and an empty result gives an empty array, never null.
		/// </summary>
		private Topic[] ReadTopics(string sql)
		{
			List<Topic> topics = new List<Topic>();
			using (IDataReader reader = mConn.GetReader(sql))
			{
				while (reader.Read())
				{
					topics.Add(new Topic(reader));
				}
			}
			return topics.ToArray();
		}
	}
}
