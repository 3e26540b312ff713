/*
 * Read-only holder for the title, color, badge and experience strategy of one role row, copied as
 * strings in the constructor; the parameterless constructor leaves all four empty.
 */
using System;
using System.Data;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 用户角色 (usergroups 表的一行)
	/// </summary>
	public class Role
	{
		private string mName = string.Empty;
		private string mColor = string.Empty;
		private string mBadge = string.Empty;
		private string mExpStrategy = string.Empty;

		public Role()
		{
		}

		public Role(DataRow row)
		{
			// Each column must exist in the row; a DBNull value becomes an empty string through
			// ToString.
			mName = row["title"].ToString();
			mColor = row["color"].ToString();
			mBadge = row["badge"].ToString();
			mExpStrategy = row["exp_strategy"].ToString();
		}

		public string Name
		{
			get { return mName; }
		}

		public string Color
		{
			get { return mColor; }
		}

		public string Badge
		{
			get { return mBadge; }
		}

		/// <summary>
		/// 经验策略 (usergroups.exp_strategy, 分号分隔)
		/// </summary>
		public string ExpStrategy
		{
			get { return mExpStrategy; }
		}
	}
}
