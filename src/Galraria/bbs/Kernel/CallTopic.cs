/*
 * Reads topic rows from an SQL query supplied by the caller into CallTopic objects. Gettopics runs
 * the query, builds one object per row, and returns them in row order in an array of exact size,
 * which is empty when nothing matches. Dates and most text are kept as the strings the reader
 * gives.
 */
namespace Galraria.bbs.Kernel
{
	using System;
	using System.Data;

	public class CallTopic
	{
		private string _postUserName;
		private string _title;
		private uint _boardID;
		private int _announceid = 0;
		private string _dateandtime;
		private uint _topicid;
		private string _expression;
		private string _body;
		private string _lastposttime;
		private string _boardName;
		private string _lastreplyuser;
		private string _readme;
		private uint _replyID;

		public string PostUserName
		{
			get{return this._postUserName;}
		}
		public string Title
		{
			get{return this._title;}
		}
		public string Lastreplyuser{
			get{return this._lastreplyuser;}}
		public uint BoardID
		{
			get{return this._boardID;}
		}
		public string Dateandtime
		{
			get{return this._dateandtime;}
		}
		public uint Topicid
		{
			get{return this._topicid;}
		}
		public string Expression
		{
			get{return this._expression;}
		}
		public int AnnounceID
		{
			get{return this._announceid;}
		}
		public string Body
		{
			get{
				return this._body;
			}
		}
		public string Lastposttime
		{
			get{return this._lastposttime;}
		}
		public string BoardName
		{
			get{return this._boardName;}
		}
		public string ReadMe
		{
			get{return this._readme;}
		}
		public uint ReplyID
		{
			get{return this._replyID;}
		}
		
		/// <summary>
		/// Topicid, Boardid and ReplyID are parsed with uint.Parse, so they must be non-negative
		/// whole numbers. The board name comes from the BoardType column.
		/// </summary>
		internal CallTopic(IDataReader reader)
		{
			_title = reader["Title"].ToString();
			_body = reader["Body"].ToString();
			_postUserName = reader["PostUserName"].ToString();
			_dateandtime = reader["Dateandtime"].ToString();
			_lastreplyuser = reader["Lastreplyuser"].ToString();
			_lastposttime = reader["lastposttime"].ToString();
			_boardName = reader["BoardType"].ToString();
			_readme = reader["readme"].ToString();
			_topicid = uint.Parse(reader["Topicid"].ToString());
			_boardID = uint.Parse(reader["Boardid"].ToString());
			_expression = reader["Expression"].ToString();
			_replyID = uint.Parse(reader["ReplyID"].ToString());
		}

		public static CallTopic[] Gettopics(Galraria.Data.Connection conn, string sql)
		{
			// Starts at 10 slots and doubles when full, e.g. 11 rows grow it to 20, and the 11
			// filled slots are then copied out.
			CallTopic[] array = new CallTopic[10];
			int count = 0;
			using (IDataReader reader = conn.GetReader(sql))
			{
				while (reader.Read())
				{
					if (count == array.Length)
					{
						CallTopic[] tmpArray = new CallTopic[count * 2];
						Array.Copy(array, 0, tmpArray, 0, array.Length);
						array = tmpArray;
						tmpArray = null;
					}
					CallTopic topic = new CallTopic(reader);
					array[count++] = topic;
				}
			}
			if (count == 0)
			{
				return new CallTopic[0];
			}
			else
			{
				CallTopic[] tmpArray = new CallTopic[count];
				Array.Copy(array, 0, tmpArray, 0, count);
				return tmpArray;
			}
		}
	}
}
