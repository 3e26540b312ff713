/*
 * Holds one user group row read from a data reader, and sorts arrays of groups by group ID or
 * required value into a new sorted copy.
 */
using System;
using System.Data;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 用户组 (usergroups 表的一行)
	/// </summary>
	public class UserGroupInfo
	{
		private int mUserGroupId;
		private string mTitle;
		private string mTitlePic;
		private bool mIsEnable;
		private int mRequired;
		private string mGroupPic;

		public static UserGroupInfo CreateInstance(IDataReader reader)
		{
			UserGroupInfo info = new UserGroupInfo();
			info.mUserGroupId = Convert.ToInt32(reader["id"]);
			info.mTitle = reader["title"].ToString();
			info.mTitlePic = reader["titlepic"].ToString();
			info.mIsEnable = Convert.ToBoolean(reader["enabled"]);
			// A NULL required value is read as 0.
			info.mRequired = reader["required"] is DBNull ? 0 : Convert.ToInt32(reader["required"]);
			info.mGroupPic = reader["grouppic"].ToString();
			return info;
		}

		/// <summary>
		/// 按属性排序 (UserGroupID 或 Required)
		/// </summary>
		public static UserGroupInfo[] Sort(UserGroupInfo[] groups, string property, bool descending)
		{
			// The input is cloned so the caller's order is kept. Any property other than
			// "required" (compared case-insensitively) sorts by group ID, and descending negates
			// each comparison.
			UserGroupInfo[] sorted = (UserGroupInfo[])groups.Clone();
			Array.Sort(sorted, delegate(UserGroupInfo a, UserGroupInfo b)
			{
				int c = "required" == property.ToLower() ? a.mRequired.CompareTo(b.mRequired) : a.mUserGroupId.CompareTo(b.mUserGroupId);
				return descending ? -c : c;
			});
			return sorted;
		}

		public int UserGroupId
		{
			get { return mUserGroupId; }
		}

		public string Title
		{
			get { return mTitle; }
		}

		public string TitlePic
		{
			get { return mTitlePic; }
		}

		public bool IsEnable
		{
			get { return mIsEnable; }
		}

		public int Required
		{
			get { return mRequired; }
		}

		public string GroupPic
		{
			get { return mGroupPic; }
		}
	}
}
