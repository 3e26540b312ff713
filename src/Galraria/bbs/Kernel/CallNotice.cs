/*
 * Loads notice rows from an SQL query supplied by the caller into CallNotice objects. GetNotices
 * grows its buffer by doubling, as the other Call types do, and returns an array of exact size,
 * which is empty when no rows match.
 */
namespace Galraria.bbs.Kernel
{
	using System;
	using System.Data;

	public class CallNotice
	{
		private uint _id;
		private string _topic;
		private string _userName;
		private string _boardName="";
		private uint _boardid;
		private string _postTime;

		public uint ID
		{
			get{return this._id;}
		}

		public string Topic
		{
			get{return this._topic;}
		}
		public string UserName
		{
			get{return this._userName;}
		}
		public string BoardName
		{
			get{return this._boardName;}
		}
		public uint Boardid
		{
			get{return this._boardid;}
		}
		public string PostTime
		{
			get{return this._postTime;}
		}

		/// <summary>
		/// Column names differ from property names: Title feeds Topic, AddTime feeds PostTime as
		/// text, and BoardType feeds BoardName. ID and Boardid must parse as unsigned integers.
		/// </summary>
		internal CallNotice(IDataReader reader)
		{
			_id = uint.Parse(reader["ID"].ToString());
            _boardid = uint.Parse(reader["Boardid"].ToString());
			_topic = reader["Title"].ToString();
			_userName = reader["UserName"].ToString();
			_postTime = reader["AddTime"].ToString();
			_boardName = reader["BoardType"].ToString();
		}

		public static CallNotice[] GetNotices(Galraria.Data.Connection conn, string sql)
		{
			CallNotice[] array = new CallNotice[10];
			int count = 0;
			using (IDataReader reader = conn.GetReader(sql))
			{
				while (reader.Read())
				{
					if (count == array.Length)
					{
						CallNotice[] tmpArray = new CallNotice[count * 2];
						Array.Copy(array, 0, tmpArray, 0, array.Length);
						array = tmpArray;
						tmpArray = null;
					}
					CallNotice topic = new CallNotice(reader);
					array[count++] = topic;
				}
			}
			if (count == 0)
			{
				return new CallNotice[0];
			}
			else
			{
				CallNotice[] tmpArray = new CallNotice[count];
				Array.Copy(array, 0, tmpArray, 0, count);
				return tmpArray;
			}
		}
	}
}
