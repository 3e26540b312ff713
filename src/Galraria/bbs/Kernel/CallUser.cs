/*
 * Reads user rows from an SQL query supplied by the caller into CallUser objects. GetUsers builds
 * one object per row and returns them in row order in an array of exact size, which is empty when
 * no rows match.
 */
namespace Galraria.bbs.Kernel
{
	using System;
	using System.Data;

	public class CallUser
	{
		private uint _userId;
		private string _userName;
		private uint _userTopic;
		private uint _userPost;
		private uint _userEP;
		private uint _experience=0;
		private bool _userSex;
		private string _joinDate;
		private uint _userLogins;
		private int _userDel;
		private uint _money;
		private uint _userIsClassical;
		private uint _userpower;
		public int UserDel
		{
			get{return this._userDel;}
		}
		public uint UserPower
		{
			get{return this._userpower;}
		}
		public uint Money
		{
			get{return this._money;}
		}
		public uint UserIsClassical
		{
			get{return this._userIsClassical;}
		}
		public uint Experience
		{
			get{return this._experience;}
		}
		public uint UserID 
		{
			get{return this._userId;}
		}
		public string UserName 
		{
			get{return this._userName;}
		}
		public uint UserTopic 
		{
			get{return this._userTopic;}
		}
		public uint UserPost 
		{
			get{return this._userPost;}
		}
		public uint UserEP 
		{
			get{return this._userEP;}
		}
		public bool UserSex 
		{
			get{return this._userSex;}
		}
		public string JoinDate 
		{
			get{return this._joinDate;}
		}
		public uint UserLogins 
		{
			get{return this._userLogins;}
		}
		
		/// <summary>
		/// Every numeric column is parsed from text and throws on bad input. UserDel is the only
		/// signed one, so it alone accepts a negative value. UserSex goes through bool.Parse, so
		/// its text must read True or False in any case, and UserMoney feeds the Money property.
		/// </summary>
		internal CallUser(IDataReader reader)
		{
			_userId = uint.Parse(reader["UserID"].ToString());
			_userName = reader["UserName"].ToString();
			_userTopic = uint.Parse(reader["UserTopic"].ToString());
			_userPost = uint.Parse(reader["UserPost"].ToString());
			_userEP = uint.Parse(reader["UserEP"].ToString());
			_userSex = bool.Parse(reader["UserSex"].ToString());
			_joinDate = reader["JoinDate"].ToString();
			_userLogins = uint.Parse(reader["UserLogins"].ToString());
			_userDel = int.Parse(reader["UserDel"].ToString());
			_money = uint.Parse(reader["UserMoney"].ToString());
			_userIsClassical = uint.Parse(reader["userisclassical"].ToString());
			_userpower = uint.Parse(reader["userPower"].ToString());
		}

		public static CallUser[] GetUsers(Galraria.Data.Connection conn, string sql)
		{
			// Starts at 10 slots and doubles when full. The using block disposes the reader before
			// the result is trimmed to the row count.
			CallUser[] array = new CallUser[10];
			int count = 0;
			using (IDataReader reader = conn.GetReader(sql))
			{
				while (reader.Read())
				{
					if (count == array.Length)
					{
						CallUser[] tmpArray = new CallUser[count * 2];
						Array.Copy(array, 0, tmpArray, 0, array.Length);
						array = tmpArray;
						tmpArray = null;
					}
					CallUser user = new CallUser(reader);
					array[count++] = user;
				}
			}
			if (count == 0)
			{
				return new CallUser[0];
			}
			else
			{
				CallUser[] tmpArray = new CallUser[count];
				Array.Copy(array, 0, tmpArray, 0, count);
				return tmpArray;
			}
		}
	}
}
