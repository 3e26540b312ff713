/*
 * Represents one row of the inviteRegsetting table, which holds invitation-code settings keyed by
 * user group, and saves it through a Connection the caller passes in. The private fields are
 * filled through the properties and then written by the insert or update methods. Each method
 * builds its SQL text by joining the table prefix and the values. The delete and exists methods
 * work by id or group id and ignore the object's own fields.
 */
using Galraria;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using System.Web.Security;
namespace Galraria.bbs.Entity
{
	public class Invite
	{
		private uint _id;
		private uint _usergroupid;
		private uint _codenum;
		private uint _inDate;
		private uint _submoney;
		private uint _subEP;
		private uint _invitorAddMoney;
		private uint _invitorAddEP;
		private uint _invitedAddMoney;
		private uint _invitedAddEP;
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
		public uint UserGroupId
		{
			get
			{
				return _usergroupid;
			}
			set
			{
				_usergroupid=value;
			}
		}
		public uint CodeNum
		{
			get
			{
				return _codenum;
			}
			set
			{
				_codenum=value;
			}
		}
		public uint InDate
		{
			get
			{
				return _inDate;
			}
			set
			{
				_inDate=value;
			}
		}
		public uint Submoney
		{
			get
			{
				return _submoney;
			}
			set
			{
				_submoney=value;
			}
		}
		public uint SubEP
		{
			get
			{
				return _subEP;
			}
			set
			{
				_subEP=value;
			}
		}
		public uint InvitorAddMoney
		{
			get
			{
				return _invitorAddMoney;
			}
			set
			{
				_invitorAddMoney=value;
			}
		}
		public uint InvitorAddEP
		{
			get
			{
				return _invitorAddEP;
			}
			set
			{
				_invitorAddEP=value;
			}
		}
		public uint InvitedAddMoney
		{
			get
			{
				return _invitedAddMoney;
			}
			set
			{
				_invitedAddMoney=value;
			}
		}
		public uint InvitedAddEP
		{
			get
			{
				return _invitedAddEP;
			}
			set
			{
				_invitedAddEP=value;
			}
		}
		/// <summary>
		/// Inserts the nine setting fields as a new row. _id is never written, so setting ID has no
		/// effect here.
		/// </summary>
		public void AddInvote(Data.Connection conn)
		{
			conn.Execute("insert into "+Fetch.TablePrefix+"inviteRegsetting (usergroupid,codenum,InDate,submoney,subEP,InvitorAddMoney,InvitorAddEP,InvitedAddMoney,InvitedAddEP) values("+_usergroupid+","+_codenum+","+_inDate+","+_submoney+","+_subEP+","+_invitorAddMoney+","+_invitorAddEP+","+_invitedAddMoney+","+_invitedAddEP+")");
		}
		/// <summary>
		/// Overwrites every setting column of the row whose id is the argument, not the row named
		/// by the ID property.
		/// </summary>
		public void EditInvote(Data.Connection conn,uint id)
		{
			conn.Execute("update "+Fetch.TablePrefix+"inviteRegsetting set usergroupid="+_usergroupid+",codenum="+_codenum+",InDate="+_inDate+",submoney="+_submoney+",subEP="+_subEP+",InvitorAddMoney="+_invitorAddMoney+",InvitorAddEP="+_invitorAddEP+",InvitedAddMoney="+_invitedAddMoney+",InvitedAddEP="+_invitedAddEP+" where id="+id);
		}
		/// <summary>
		/// id is a comma-separated list placed inside an IN clause, so "3,7" deletes rows 3 and 7.
		/// </summary>
		public void DelInvote(Data.Connection conn,string id)
		{
			// The number-list check runs before the string is joined into the SQL. When it fails,
			// the user sees a prompt and nothing is deleted.
			if (!Text.IsNumberList(id))
			{
				UtilityHandler.Prompt("参数错误");
				return;
			}
			conn.Execute("delete from "+Fetch.TablePrefix+"inviteRegsetting where id in("+id+")");
		}
		/// <summary>
		/// The argument is compared against usergroupid, not the row id. The method returns true
		/// when at least one settings row exists for that group, and the cast expects the count to
		/// come back as an int.
		/// </summary>
		public bool IsExistData(Data.Connection conn,uint id)
		{
			if((int)conn.GetScalar("select count(*) from "+Fetch.TablePrefix+"inviteregsetting where usergroupid="+id)!=0)
			{
				return true;
			}
			return false;
		}
	}
}
