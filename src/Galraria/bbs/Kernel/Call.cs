/*
 * Turns database query results into read-only board and attachment objects. A caller passes a
 * connection and a SQL string to GetBoards or Getfiles. Each method walks the reader row by row
 * and hands each row to an internal constructor, which copies the named columns into private
 * fields. The rows are gathered in a growing array, and the method returns an array sized to the
 * row count. Call only declares read-only properties for subclasses to supply.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;


namespace Galraria.bbs.Kernel
{
	#region Call类

	/// <summary>
	/// Declares only getters, so every value comes from whichever subclass implements it.
	/// </summary>
	public abstract class Call
	{

		#region Abstract Members
		
		public abstract string NewsName{get;}

		public abstract string Intro{get;}

		public abstract string Newscode{get;}

		public abstract string NewsType{get;}

		public abstract uint UpdateTime{get;}

		public abstract string FormatTime{get;}

		public abstract string Skin_Head{get;}

		public abstract string Skin_Main{get;}

		public abstract string Skin_Footer{get;}

        #endregion
	}

	#endregion
	
	#region CallBoard类
	public class CallBoard
	{
		private uint _boardid;
		private uint _depth;
		private string _boardType;
		private string _readme;
		private uint _child;
		private uint _postNum;
		private uint _topicNum;
		private uint _todayNum;
		private string _rules;

		public uint Boardid
		{
			get
			{
				return this._boardid;
			}
		}

		public uint Depth
		{
			get
			{
				return this._depth;
			}
		}

		public string BoardType
		{
			get
			{
				return this._boardType;
			}
		}

		public string Readme
		{
			get
			{
				return this._readme;
			}
		}

		public uint Child
		{
			get
			{
				return this._child;
			}
		}

		public uint PostNum
		{
			get
			{
				return this._postNum;
			}
		}

		public uint TopicNum
		{
			get
			{
				return this._topicNum;
			}
		}

		public uint TodayNum
		{
			get
			{
				return this._todayNum;
			}
		}

		public string Rules
		{
			get
			{
				return this._rules;
			}
		}

        /// <summary>
        /// Columns are read by name. Each numeric column goes through ToString and then uint.Parse,
        /// so an empty, negative or non-numeric value, or one above uint.MaxValue, throws and ends
        /// the whole GetBoards call.
        /// </summary>
        internal CallBoard(System.Data.IDataReader reader)
        {
            this._boardid = uint.Parse(reader["Boardid"].ToString());
            this._depth = uint.Parse(reader["Depth"].ToString());
            this._boardType = reader["BoardType"].ToString();
            this._readme = reader["Readme"].ToString();
            this._child = uint.Parse(reader["Child"].ToString());
            this._postNum = uint.Parse(reader["PostNum"].ToString());
            this._topicNum = uint.Parse(reader["TopicNum"].ToString());
            this._todayNum = uint.Parse(reader["TodayNum"].ToString());
            this._rules = reader["Rules"].ToString();
        }
		
		/// <summary>
		/// The query must return every column the constructor reads, or the name lookup fails for
		/// the first row.
		/// </summary>
		public static CallBoard[] GetBoards(Galraria.Data.Connection conn, string sql)
		{
			CallBoard[] _boards = new CallBoard[10];
			int counter = 0;
            using (System.Data.IDataReader reader = conn.GetReader(sql)) {
				while(reader.Read()) 
				{
					// Capacity starts at 10 and doubles whenever it is full. For example, 25 rows
					// grow it from 10 to 20 to 40 before the twenty-first and
					// twenty-first-after-twenty rows are stored.
					if(counter == _boards.Length) //count为当前的数组长度
					{
						CallBoard[] newArray = new CallBoard[counter*2];
						System.Array.Copy(_boards, 0, newArray, 0, _boards.Length);	//将原来的数组拷贝到targetArray里去
						_boards = newArray;
					}
					CallBoard news = new CallBoard(reader);
					_boards[counter++] = news;
				}
			}//保证reader在任何情况下最后都会关闭。 

			//处理Array
			if (counter == 0) return new CallBoard[0];
			// Trims the buffer to the exact number of rows read. In the 25-row example, this
			// copies 25 entries out of the 40 slots.
			CallBoard[] returnBoards = new CallBoard[counter];
			System.Array.Copy(_boards, 0, returnBoards, 0, counter);
			return returnBoards;
		}
	}
	#endregion

	#region CallFile类
	public class CallFile
	{
		private uint _f_ID;
		private uint _f_AnnounceID;
		private uint _f_BoardID;
		private string _f_Username;
		private string _f_Filename;
		private uint _f_FileType;
		private string _f_AddTime;
		private string _f_Viewname;
		private uint _f_FileSize;
		private uint _f_DownNum;
		
		public uint F_ID
		{
			get
			{
				return this._f_ID;
			}
		}

		public uint F_BoardID
		{
			get
			{
				return this._f_BoardID;
			}
		}

		public uint F_AnnounceID
		{
			get
			{
				return this._f_AnnounceID;
			}
		}
		
		public string F_Username
		{
			get
			{
				return this._f_Username;
			}
		}

		public string F_Filename
		{
			get
			{
				return this._f_Filename;
			}
		}

		public uint F_DownNum
		{
			get
			{
				return this._f_DownNum;
			}
		}

		public uint F_FileType
		{
			get
			{
				return this._f_FileType;
			}
		}

		public string F_AddTime
		{
			get
			{
				return this._f_AddTime;
			}
		}

		public string F_Viewname
		{
			get
			{
				return this._f_Viewname;
			}
		}

		public uint F_FileSize
		{
			get
			{
				return this._f_FileSize;
			}
		}

        /// <summary>
        /// Follows the same rule as the board constructor: the six numeric columns must parse as
        /// uint, while F_AddTime, the names and the view name are kept as plain text.
        /// </summary>
        internal CallFile(System.Data.IDataReader reader)
        {
            this._f_ID = uint.Parse(reader["F_ID"].ToString());
            this._f_AnnounceID = uint.Parse(reader["F_AnnounceID"].ToString());
            this._f_BoardID = uint.Parse(reader["F_BoardID"].ToString());
            this._f_DownNum = uint.Parse(reader["F_DownNum"].ToString());
            this._f_Username = reader["F_Username"].ToString();
            this._f_Filename = reader["F_Filename"].ToString();
            this._f_FileType = uint.Parse(reader["F_FileType"].ToString());
            this._f_AddTime = reader["F_AddTime"].ToString();
            this._f_Viewname = reader["F_Viewname"].ToString();
            this._f_FileSize = uint.Parse(reader["F_FileSize"].ToString());
       }
		
		/// <summary>
		/// Mirrors GetBoards step for step. It uses the same doubling buffer, disposes the reader
		/// when the block ends, and returns a zero-length array when there are no rows.
		/// </summary>
		public static CallFile[] Getfiles(Galraria.Data.Connection conn, string sql)
		{
			CallFile[] _files = new CallFile[10];
			int counter = 0;
            using (System.Data.IDataReader reader = conn.GetReader(sql)) {
				while(reader.Read()) 
				{
					// The buffer has no slot free, so its contents move to an array twice as large
					// before the new row is stored.
					if(counter == _files.Length) //count为当前的数组长度
					{
						CallFile[] newArray = new CallFile[counter*2];
						System.Array.Copy(_files, 0, newArray, 0, _files.Length);	//将原来的数组拷贝到targetArray里去
						_files = newArray;
					}
					CallFile news = new CallFile(reader);
					_files[counter++] = news;
				}
			}//保证reader在任何情况下最后都会关闭。 

			//处理Array
			if (counter == 0) return new CallFile[0]; 
			CallFile[] returnFiles = new CallFile[counter];
			System.Array.Copy(_files, 0, returnFiles, 0, counter);
			return returnFiles;
		}
	}
	#endregion
}
