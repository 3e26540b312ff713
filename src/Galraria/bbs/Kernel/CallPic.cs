/*
 * Maps each row of a query supplied by the caller to a topic id and a file name. GetPics returns
 * an array of exact size, built through a buffer that starts at 10 and doubles.
 */
namespace Galraria.bbs.Kernel
{
	using System;
	using System.Data;

	public class CallPic
	{
		private uint _id;
		private string _picpath;
		public uint ID
		{
			get{return this._id;}
		}
		public string Picpath
		{
            get { return this._picpath;}
		}
		/// <summary>
		/// The row must contain a topicid column, parsed with uint.Parse, and an F_FileName column.
		/// </summary>
		internal CallPic(System.Data.IDataReader reader)
		{
			_id = uint.Parse(reader["topicid"].ToString());
			_picpath = reader["F_FileName"].ToString();
		}
		public static CallPic[] GetPics(Galraria.Data.Connection conn,string sql)
		{
			CallPic[] picList = new CallPic[10];
			int count = 0;
			using (System.Data.IDataReader reader = conn.GetReader(sql))
			{
				while (reader.Read())
				{
					if (count == picList.Length)
					{
						CallPic[] tmpArray = new CallPic[count*2];
						System.Array.Copy(picList,0,tmpArray,0,picList.Length);
						picList = tmpArray;
						tmpArray = null;
					}
					CallPic pic = new CallPic(reader);
					picList[count++] = pic;
				}
			}
			if (count == 0)
			{
				return new CallPic[0];
			}
			else
			{
				CallPic[] tmpArray = new CallPic[count];
				System.Array.Copy(picList,0,tmpArray,0,count);
				return tmpArray;
			}
		}
	}
}
