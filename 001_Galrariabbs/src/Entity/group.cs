/*
 * Recounts posts and members for every circle with one UPDATE on group_name. It has no WHERE
 * clause and uses correlated counts from group_topic and group_user.
 */
using System;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 圈子
	/// </summary>
	public class group
	{
		/// <summary>
		/// 重新统计各圈子的帖子数与成员数
		/// </summary>
		public void UpdateGroupData(Connection conn)
		{
			conn.Execute("update " + Fetch.TablePrefix + "group_name set PostNum=(select count(1) from " + Fetch.TablePrefix + "group_topic where GroupID=" + Fetch.TablePrefix + "group_name.id), UserNum=(select count(1) from " + Fetch.TablePrefix + "group_user where GroupID=" + Fetch.TablePrefix + "group_name.id)");
		}
	}
}
