/*
 * Builds the online-user list from the online table, sharing one cached DataTable for 30 seconds,
 * and can narrow it to usernames containing a given text. OnlineListInfo wraps the narrowed rows
 * and also keeps the unfiltered total, so counts can be shown for both.
 */
using System;
using System.Data;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 在线用户 (online 表), 列表缓存在 "OnlineList" 中
	/// </summary>
	public class Online
	{
		private OnlineListInfo mOnlineList;

		public Online(Connection conn) : this(conn, false, string.Empty)
		{
		}

		public Online(Connection conn, bool refresh) : this(conn, refresh, string.Empty)
		{
		}

		/// <summary>
		/// 在线名单; refresh 为真时重新读取, filterName 不为空时只列出名字含有它的用户
		/// </summary>
		public Online(Connection conn, bool refresh, string filterName)
		{
			// refresh skips reading the cache, but the fresh table still replaces the cached one
			// below.
			DataTable table = refresh ? null : Caching.Get("OnlineList") as DataTable;
			if (table == null)
			{
				// identity and stay are empty placeholder columns. Rows are sorted by power
				// descending, then by start time descending.
				table = conn.GetDataTable("select id, userpic, '' as [identity], '' as stay, username, power, ip, boardid, [stats], startime, browser, isfade from " + Fetch.TablePrefix + "online order by power desc, startime desc");
				Caching.Set("OnlineList", table, null, DateTime.Now.AddSeconds(30));
			}
			// Clone copies only the schema, and matching rows are imported into it, so the caller
			// gets its own table rather than the cached one.
			DataTable list = table.Clone();
			// Quote, '[', '%' and '*' are escaped for DataTable LIKE syntax, so "a%b" matches
			// literally; an empty filter selects every row.
			foreach (DataRow row in table.Select(filterName == null || filterName.Length == 0 ? string.Empty : "username like '%" + filterName.Replace("'", "''").Replace("[", "[[]").Replace("%", "[%]").Replace("*", "[*]") + "%'"))
				list.ImportRow(row);
			// The total is the row count before filtering.
			mOnlineList = new OnlineListInfo(list, table.Rows.Count);
		}

		public OnlineListInfo OnlineList
		{
			get { return mOnlineList; }
		}

		public class OnlineListInfo
		{
			private DataTable mDataSource;
			private int mOnlineTotal;

			internal OnlineListInfo(DataTable dataSource, int onlineTotal)
			{
				mDataSource = dataSource;
				mOnlineTotal = onlineTotal;
			}

			/// <summary>
			/// 列出的在线记录
			/// </summary>
			public DataTable DataSource
			{
				get { return mDataSource; }
			}

			public int Total
			{
				// Counts listed rows only; OnlineTotal counts the rows before filtering.
				get { return mDataSource.Rows.Count; }
			}

			/// <summary>
			/// 列出的会员人数 (power 大于 0)
			/// </summary>
			public int UserCount
			{
				// Recomputed with a Select on every read.
				get { return mDataSource.Select("power > 0").Length; }
			}

			/// <summary>
			/// 列出的游客人数
			/// </summary>
			public int GuestCount
			{
				get { return Total - UserCount; }
			}

			/// <summary>
			/// 全部在线人数
			/// </summary>
			public int OnlineTotal
			{
				get { return mOnlineTotal; }
			}
		}
	}
}
