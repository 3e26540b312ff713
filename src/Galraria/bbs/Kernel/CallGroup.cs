/*
 * Turns the rows of an SQL query supplied by the caller into CallGroup objects. GetGroups opens a
 * reader on the given connection, builds one object per row through the constructor, and returns
 * the objects in row order in an array sized to the row count. The using block disposes the reader
 * when reading ends, also when a row fails to parse.
 */
namespace Galraria.bbs.Kernel
{
	using System;
	using System.Data;

	public class CallGroup
	{
		private uint _id;
		private string _groupName;
		private string _groupInfo;
		private uint _appUserID;
		private string _appUserName;
		private string _userNum;
		private uint _stats;
		private uint _postNum;
		private uint _topicNum;
		private uint _todayNum;
		private uint _yesterdayNum;
		private uint _limitUser;
		private string _passDate;

		public uint ID
		{
			get{return this._id;}
		}
		public string GroupName
		{
			get{return this._groupName;}
		}
		public string GroupInfo
		{
			get{return this._groupInfo;}
		}
		public uint AppUserID
		{
			get{return this._appUserID;}
		}
		public string AppUserName
		{
			get{return this._appUserName;}
		}
		public string UserNum
		{
			get{return this._userNum;}
		}
		public uint Stats
		{
			get{return this._stats;}
		}
		public uint PostNum
		{
			get{return this._postNum;}
		}
		public uint TopicNum
		{
			get{return this._topicNum;}
		}
		public uint TodayNum
		{
			get{return this._todayNum;}
		}
		public uint YesterdayNum
		{
			get{return this._yesterdayNum;}
		}
		public uint LimitUser
		{
			get{return this._limitUser;}
		}
		public string PassDate
		{
			get{return this._passDate;}
		}

		/// <summary>
		/// Reads the reader's current row. Numeric columns are parsed from their text with
		/// uint.Parse, so a null, negative or non-numeric value throws, while UserNum and PassDate
		/// are kept as text.
		/// </summary>
		internal CallGroup(IDataReader reader)
		{
			_id = uint.Parse(reader["ID"].ToString());
			_groupName = reader["GroupName"].ToString();
			_groupInfo = reader["GroupInfo"].ToString();
			_appUserID = uint.Parse(reader["AppUserID"].ToString());
			_appUserName = reader["AppUserName"].ToString();
			_userNum = reader["UserNum"].ToString();
			_stats = uint.Parse(reader["Stats"].ToString());
			_postNum = uint.Parse(reader["PostNum"].ToString());
			_topicNum = uint.Parse(reader["TopicNum"].ToString());
			_todayNum = uint.Parse(reader["TodayNum"].ToString());
			_yesterdayNum = uint.Parse(reader["YesterdayNum"].ToString());
			_limitUser = uint.Parse(reader["LimitUser"].ToString());
			_passDate = reader["PassDate"].ToString();
		}

		public static CallGroup[] GetGroups(Galraria.Data.Connection conn, string sql)
		{
			// The buffer starts at 10 and doubles when full. With 25 rows it grows 10→20→40, and
			// the first 25 are then copied into the result.
			CallGroup[] array = new CallGroup[10];
			int count = 0;
			using (IDataReader reader = conn.GetReader(sql))
			{
				while (reader.Read())
				{
					if (count == array.Length)
					{
						CallGroup[] tmpArray = new CallGroup[count * 2];
						Array.Copy(array, 0, tmpArray, 0, array.Length);
						array = tmpArray;
						tmpArray = null;
					}
					CallGroup group = new CallGroup(reader);
					array[count++] = group;
				}
			}
			// No rows gives an empty array, not null.
			if (count == 0)
			{
				return new CallGroup[0];
			}
			else
			{
				CallGroup[] tmpArray = new CallGroup[count];
				Array.Copy(array, 0, tmpArray, 0, count);
				return tmpArray;
			}
		}

	}
}
