/*
 * Reads and writes the usermsg table, which holds messages left on a member's page, and lists the
 * groups a member belongs to. Each instance method builds one SQL command from the object's fields
 * and runs it on the Connection it is given. Update, Del and LogDel match the row on both the id
 * argument and the object's OwerUserId, so OwerUserId must first be set to the owner of the
 * message book; if the owner is wrong, no row changes. GetMsgs first stores the total in the
 * pager, then reads the page the pager works out.
 */
using System;
using System.Collections;
using System.Data;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.Kernel
{
	/// <summary>
	/// 会员个人主页的留言 (usermsg 表)
	/// </summary>
	public class UserMsg
	{
		public int Id;
		/// <summary>留言人</summary>
		public int UserId;
		public string UserName;
		/// <summary>留言本的主人</summary>
		public int OwerUserId;
		public string Content;
		public DateTime AddTime;
		/// <summary>屏蔽留言时的理由</summary>
		public string DelReson;

		public void Save(Connection conn)
		{
			// Id and AddTime are not written: id is left to the table, and addtime is stamped with
			// the database's current-time function. Only UserId, UserName, OwerUserId and Content
			// need to be set before calling.
			conn.Execute("insert into " + Fetch.TablePrefix + "usermsg (userid, username, oweruserid, content, addtime) values (" + UserId + ", '" + Text.SqlEncode(UserName) + "', " + OwerUserId + ", '" + Text.SqlEncode(Content) + "', " + conn.DbDateFunc + ")");
		}

		public void Update(Connection conn, int id)
		{
			conn.Execute("update " + Fetch.TablePrefix + "usermsg set content='" + Text.SqlEncode(Content) + "' where id=" + id + " and oweruserid=" + OwerUserId);
		}

		public void Del(Connection conn, int id)
		{
			conn.Execute("delete from " + Fetch.TablePrefix + "usermsg where id=" + id + " and oweruserid=" + OwerUserId);
		}

		/// <summary>
		/// 屏蔽留言: 内容换成屏蔽理由
		/// </summary>
		public void LogDel(Connection conn, int id)
		{
			// The message text is overwritten with the reason, so the original content is not kept
			// anywhere.
			conn.Execute("update " + Fetch.TablePrefix + "usermsg set content='" + Text.SqlEncode(DelReson) + "' where id=" + id + " and oweruserid=" + OwerUserId);
		}

		/// <summary>
		/// 某会员留言本的一页留言, 新的在前
		/// </summary>
		public static UserMsg[] GetMsgs(Connection conn, TempPager pager, int owerUserId)
		{
			// Total has to be stored before Calculate runs, because the query below reads the
			// pager's Per and PreviousRecords.
			pager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "usermsg where oweruserid=" + owerUserId);
			pager.Calculate();
			ArrayList list = new ArrayList();
			// This skips the newest PreviousRecords ids and takes the next Per, both ordered by id
			// descending. For example, Per 10 with PreviousRecords 20 gives the 21st to 30th
			// newest messages.
			using (IDataReader reader = conn.GetReader("select top " + pager.Per + " id, userid, username, oweruserid, content, addtime from " + Fetch.TablePrefix + "usermsg where oweruserid=" + owerUserId
				+ " and id not in (select top " + pager.PreviousRecords + " id from " + Fetch.TablePrefix + "usermsg where oweruserid=" + owerUserId + " order by id desc) order by id desc"))
			{
				while (reader.Read())
				{
					UserMsg msg = new UserMsg();
					msg.Id = (int)reader["id"];
					msg.UserId = (int)reader["userid"];
					msg.UserName = reader["username"].ToString();
					msg.OwerUserId = (int)reader["oweruserid"];
					msg.Content = reader["content"].ToString();
					msg.AddTime = (DateTime)reader["addtime"];
					list.Add(msg);
				}
			}
			// When the owner has no messages on this page, the result is an empty array, not null.
			return (UserMsg[])list.ToArray(typeof(UserMsg));
		}
	}

	/// <summary>
	/// 会员加入的圈子
	/// </summary>
	public class userGroup
	{
		public int GroupId;
		public string GroupName;

		public static userGroup[] GetGroups(Connection conn, string userName, int userId)
		{
			ArrayList list = new ArrayList();
			// This joins group_user to group_Name on the group id and filters by userId. A member
			// in no group gets an empty array.
			using (IDataReader reader = conn.GetReader("select g.id, g.GroupName from " + Fetch.TablePrefix + "group_user u, " + Fetch.TablePrefix + "group_Name g where u.GroupID=g.id and u.UserID=" + userId))
			{
				while (reader.Read())
				{
					userGroup group = new userGroup();
					group.GroupId = (int)reader["id"];
					group.GroupName = reader["GroupName"].ToString();
					list.Add(group);
				}
			}
			return (userGroup[])list.ToArray(typeof(userGroup));
		}
	}

	/// <summary>
	/// 好友 (friend 表)
	/// </summary>
	public class Friend
	{
	}
}
