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

		public Online(Connection conn)
		{
			DataTable table = Caching.Get("OnlineList") as DataTable;
			if (table == null)
			{
				table = conn.GetDataTable("select id, username, power, ip, boardid, [stats], startime, browser, isfade, userpic from " + Fetch.TablePrefix + "online order by power desc, startime desc");
				Caching.Set("OnlineList", table, null, DateTime.Now.AddSeconds(30));
			}
			mOnlineList = new OnlineListInfo(table, table.Rows.Count);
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
				get { return mDataSource.Rows.Count; }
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
