/*
 * Manages invitation codes in the inviteCode table: it makes random code strings, stores a code
 * for a user with an expiry taken from that user's group settings, and reads or changes codes by
 * state. In the shown queries, state 1 means unused, and such a code counts as valid only while
 * EndDate is later than the database's current date. updateState sets state 0 and records who
 * registered with the code, and SetSend sets state 2. GenCode only builds strings, and AddCode is
 * what stores a code.
 */
using System;
using System.Security.Cryptography;
using Galraria;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Kernel;
using System.Data;
namespace Galraria.bbs.Entity
{
	public class InviteCode
	{
		private uint _id;
		private uint _userid;
		private string _code;
		private uint _state;
		private uint _inviteDate;
		private uint _endDate;
		public uint ID
		{
			get
			{
				return _id;
			}
			set
			{
				_id=value;
			}
		}
		public uint Userid
		{
			get
			{
				return _userid;
			}
			set
			{
				_userid=value;
			}
		}
		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				_code=value;
			}
		}
		public uint State
		{
			get
			{
				return _state;
			}
			set
			{
				_state=value;
			}
		}
		public uint InviteDate
		{
			get
			{
				return _inviteDate;
			}
			set
			{
				_inviteDate=value;
			}
		}
		public uint EndDate
		{
			get
			{
				return _endDate;
			}
			set
			{
				_endDate=value;
			}
		}
		/// <summary>
		/// Joins the user to the settings row for the user's group. If the group has no such row,
		/// nothing is inserted. Only InDate is used, as a number of days: InDate 7 gives EndDate =
		/// now + 7 days through DbDateAdd. The other selected columns are read but not used.
		/// </summary>
		public void AddCode(Data.Connection conn,User user,string code)
		{
			int num=0;
			DataTable data=conn.GetDataTable("select I.InDate,I.codenum,I.submoney,I.subEP,U.UserMoney,U.UserEP from "+Fetch.TablePrefix+"user as U Inner Join "+Fetch.TablePrefix+"inviteregsetting as I on U.usergroupid=I.usergroupid where userid="+user.UserID);
			if(data.Rows.Count!=0)
			{
				num=int.Parse(data.Rows[0]["InDate"].ToString());
				// New codes start in state 1, which is the unused state.
				string strSql="insert into "+Fetch.TablePrefix+"inviteCode (userid,code,state,EndDate) values("+user.UserID+",'"+Text.SqlEncode(code)+"',1,"+conn.DbDateAdd("d",num,conn.DbDateFunc)+")";
				conn.Execute(strSql);
			}
		}
		public bool IsExistCode(Data.Connection conn,string strCode)
		{
			bool flag=false;
			string query="select count(*) from "+Fetch.TablePrefix+"inviteCode where code='"+Text.SqlEncode(strCode)+"'";
			if((int)conn.GetScalar(query)!=0)
			{
				flag=true;
			}
			return flag;
		}
		/// <summary>
		/// Each code comes from 8 random bytes from the crypto RNG, formatted by BitConverter,
		/// hashed by Text.MD5, then cut to the first 15 characters and lowercased. An intnum of 0
		/// returns an empty array. The codes are not checked against the table.
		/// </summary>
		public string[] GenCode(int intnum)
		{
			string[] randomNumber=new String[intnum];
			RNGCryptoServiceProvider ran=new RNGCryptoServiceProvider();
			byte[] buffer=new byte[8];
			string md5;
			for(int i=0;i<intnum;i++)
			{
				ran.GetBytes(buffer);
				md5=Text.MD5(BitConverter.ToString(buffer));
				randomNumber[i]=md5.Substring(0,15).ToLower();
			}
			return randomNumber;
		}
		/// <summary>
		/// Marks the code as used and stores the registering user's name and id on every row that
		/// has that code.
		/// </summary>
		public static void updateState(Data.Connection conn,int userid,string username,string strCode)
		{
			conn.ExecuteNonQuery("Update "+Fetch.TablePrefix+"inviteCode set state=0,Regusername='"+Text.SqlEncode(username)+"',reguserid="+userid+" where code='"+Text.SqlEncode(strCode)+"'");
		}

		public static DataTable GetCode(Data.Connection conn,int userid)
		{
			// Returns a user's valid codes: state 1 with EndDate after the database's current
			// date.
			return conn.GetDataTable("select * from "+Fetch.TablePrefix+"inviteCode where userid="+userid+" and state=1 and EndDate>"+conn.DbDateFunc);
		}
		public static DataTable GetUsedCode(Data.Connection conn,int userid)
		{
			return conn.GetDataTable("select * from "+Fetch.TablePrefix+"inviteCode where userid="+userid+" and state=0");
		}
		public static DataTable GetInvalidCode(Data.Connection conn,int userid)
		{
			// Returns a user's expired codes: state 1 with EndDate before now. A code whose
			// EndDate equals now is in neither this list nor GetCode's.
			return conn.GetDataTable("select * from "+Fetch.TablePrefix+"inviteCode where userid="+userid+" and state=1 and EndDate<"+conn.DbDateFunc);
		}
		public static DataTable GetSendCode(Data.Connection conn,int userid)
		{
			return conn.GetDataTable("select * from "+Fetch.TablePrefix+"inviteCode where userid="+userid+" and state=2");
		}
		/// <summary>
		/// Sets state 2 no matter what the code's current state is.
		/// </summary>
		public static void SetSend(Data.Connection conn,string strCode)
		{
			conn.Execute(" update "+Fetch.TablePrefix+"inviteCode set state=2 where code='"+Text.SqlEncode(strCode)+"'");
		}
	}
}
