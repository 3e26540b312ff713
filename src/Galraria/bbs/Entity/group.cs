/*
 * Reads and changes groups, their sections (group_board), topics, posts and members directly
 * through SQL on a Connection. The outer class handles group records, membership requests and
 * top-N listings. Nested classes cover member moderation, resolving page context from an ID, topic
 * and post actions, and section management. Most actions check IDs through Id and report bad input
 * with UtilityHandler.Prompt. Changes are followed by UpdateGroupData to recount posts, topics and
 * members, and success paths end with a Prompt carrying links back to the relevant pages.
 */
using System;
using System.Data;
using System.Web;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;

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
			// Recounts every group and every section from scratch with correlated COUNT
			// subqueries. The counters are exact after any change, but the cost grows with the
			// whole tables rather than just the affected group.
			conn.Execute("update " + Fetch.TablePrefix + "group_name set PostNum=(select count(1) from " + Fetch.TablePrefix + "group_bbs where GroupID=" + Fetch.TablePrefix + "group_name.id), TopicNum=(select count(1) from " + Fetch.TablePrefix + "group_topic where GroupID=" + Fetch.TablePrefix + "group_name.id), UserNum=(select count(1) from " + Fetch.TablePrefix + "group_user where GroupID=" + Fetch.TablePrefix + "group_name.id)");
			conn.Execute("update " + Fetch.TablePrefix + "group_board set PostNum=(select count(1) from " + Fetch.TablePrefix + "group_bbs where BoardID=" + Fetch.TablePrefix + "group_board.id), TopicNum=(select count(1) from " + Fetch.TablePrefix + "group_topic where BoardID=" + Fetch.TablePrefix + "group_board.id)");
		}

		/// <summary>
		/// 圈子、栏目、主题、帖子与成员的编号, 不是整数时提示参数错误
		/// </summary>
		internal static int Id(string id)
		{
			int value;
			// TryParse sets value to 0 on failure, and that 0 is what is returned if Prompt
			// returns.
			if (!int.TryParse(id, out value))
				UtilityHandler.Prompt("错误的参数。");
			return value;
		}

		#region 圈子资料 (my_group_manage 编辑圈子、添加栏目)
		/// <summary>
		/// Filled by GetInitGroupInfo or by the edit page, then read by SetInitGroupInfo. Stats,
		/// Locked and viewflag must hold numeric strings.
		/// </summary>
		public string GroupName, GroupInfo, CircleLogo, AppUserName, Stats, Locked, viewflag;
		/// <summary>
		/// Filled by the page before AddNewChild; RootID is the id of the group that receives the
		/// new section.
		/// </summary>
		public string BoardName, RootID, BoardInfo, IndexIMG, BoardStats;

		/// <summary>
		/// 圈子资料: 名称, 简介, 创建人, 封面, 成员数, 主题数, 帖子数, 状态 (isText 时为文字)
		/// </summary>
		public string[] GetGroupInfo(Connection conn, string groupId, bool isText)
		{
			// The loop copies column i into entry i, so the select order fixes the array
			// positions, and entry 7 is Stats, which isText rewrites.
			DataTable dt = conn.GetDataTable("select top 1 GroupName, GroupInfo, AppUserName, CircleLogo, UserNum, TopicNum, PostNum, Stats from " + Fetch.TablePrefix + "group_Name where id=" + Id(groupId));
			if (dt.Rows.Count == 0)
				UtilityHandler.Prompt("圈子不存在。");
			string[] info = new string[8];
			for (int i = 0; i < info.Length; i++)
				info[i] = dt.Rows[0][i].ToString();
			if (isText)
				info[7] = StatsText(info[7]);
			return info;
		}

		public static string StatsText(string stats)
		{
			// Any value other than "1", "2" or "3", including "0", an empty string or null, maps
			// to the pending-review text.
			return "1" == stats ? "正常" : "2" == stats ? "锁定" : "3" == stats ? "关闭" : "审核";
		}

		public void GetInitGroupInfo(Connection conn, string groupId)
		{
			DataTable dt = conn.GetDataTable("select top 1 GroupName, CircleLogo, GroupInfo, AppUserName, Stats, Locked, ViewFlag from " + Fetch.TablePrefix + "group_Name where id=" + Id(groupId));
			if (dt.Rows.Count == 0)
				UtilityHandler.Prompt("圈子不存在。");
			DataRow row = dt.Rows[0];
			GroupName = row["GroupName"].ToString();
			CircleLogo = row["CircleLogo"].ToString();
			GroupInfo = row["GroupInfo"].ToString();
			AppUserName = row["AppUserName"].ToString();
			Stats = row["Stats"].ToString();
			Locked = row["Locked"].ToString();
			viewflag = row["ViewFlag"].ToString();
		}

		public void SetInitGroupInfo(Connection conn, string groupId)
		{
			int id = Id(groupId);
			// The numeric checks guard the int.Parse calls in the update below.
			if (string.IsNullOrEmpty(GroupName) || string.IsNullOrEmpty(AppUserName) || !RegExp.IsNumeric(Stats) || !RegExp.IsNumeric(Locked) || !RegExp.IsNumeric(viewflag))
				UtilityHandler.Prompt("信息没有填写完整。");
			// The creator is looked up by name so that both AppUserID and AppUserName can be
			// stored; an unknown name is reported.
			object appUserId = conn.GetScalar("select top 1 userid from " + Fetch.TablePrefix + "user where userName='" + Text.SqlEncode(AppUserName) + "'");
			if (appUserId == null)
				UtilityHandler.Prompt("用户(" + AppUserName + ")不存在。");
			conn.Execute("update " + Fetch.TablePrefix + "group_Name set GroupName='" + Text.SqlEncode(GroupName) + "', CircleLogo='" + Text.SqlEncode(CircleLogo) + "', GroupInfo='" + Text.SqlEncode(GroupInfo)
				+ "', AppUserID=" + appUserId + ", AppUserName='" + Text.SqlEncode(AppUserName) + "', Stats=" + int.Parse(Stats) + ", Locked=" + int.Parse(Locked) + ", ViewFlag=" + int.Parse(viewflag) + " where id=" + id);
			// The third argument lists the links as label,url pairs separated by |.
			UtilityHandler.Prompt("恭喜，圈子资料修改成功。", "圈子管理", "返回圈子管理,my_group_manage.aspx?GroupID=" + id + "&Action=ManageGroup|进入圈子,my_group_list.aspx?GroupId=" + id, null, false);
		}

		public void AddNewChild(Connection conn)
		{
			int id = Id(RootID);
			if (string.IsNullOrEmpty(BoardName))
				UtilityHandler.Prompt("栏目名称不能为空。");
			// BoardStats falls back to 1 when it is not numeric.
			conn.Execute("insert into " + Fetch.TablePrefix + "group_board (RootID, BoardName, BoardInfo, IndexIMG, BoardStats) values (" + id + ", '" + Text.SqlEncode(BoardName) + "', '"
				+ Text.SqlEncode(BoardInfo) + "', '" + Text.SqlEncode(IndexIMG) + "', " + (RegExp.IsNumeric(BoardStats) ? BoardStats : "1") + ")");
			UtilityHandler.Prompt("恭喜，栏目添加成功。", "添加栏目", "圈子栏目管理,my_group_manage.aspx?GroupID=" + id + "&Action=ManageChild|进入圈子,my_group_index.aspx?GroupId=" + id, null, false);
		}
		#endregion

		#region 成员
		/// <summary>
		/// 圈子的管理者: 创建人与成员中的管理员
		/// </summary>
		public string[] GetGroupManagers(Connection conn, string groupId)
		{
			int id = Id(groupId);
			// UNION ALL keeps duplicates, so the creator can appear twice if also a member with
			// IsLock 2. The callers here only test membership with Array.IndexOf, where duplicates
			// do not matter.
			DataTable dt = conn.GetDataTable("select AppUserName from " + Fetch.TablePrefix + "group_Name where id=" + id + " union all select UserName from " + Fetch.TablePrefix + "group_user where GroupID=" + id + " and IsLock=2");
			string[] names = new string[dt.Rows.Count];
			for (int i = 0; i < names.Length; i++)
				names[i] = dt.Rows[i][0].ToString();
			return names;
		}

		/// <summary>
		/// 圈子的全部成员, IsLock: 0 审核中, 1 正常, 2 管理员
		/// </summary>
		public DataTable GetGroupUser(Connection conn, string groupId)
		{
			return conn.GetDataTable("select id, UserID, UserName, Intro, IsLock, dateandtime from " + Fetch.TablePrefix + "group_user where GroupID=" + Id(groupId) + " order by id");
		}

		public DataTable GetGroupNewUsers(Connection conn, uint groupId, int top)
		{
			// Only approved members (IsLock above 0) are listed, newest first, with id breaking
			// ties.
			return conn.GetDataTable("select top " + top + " UserID, UserName, dateandtime from " + Fetch.TablePrefix + "group_user where GroupID=" + groupId + " and IsLock>0 order by dateandtime desc, id desc");
		}

		public string[] GetGroupUserInfo(Connection conn, string groupUserId)
		{
			DataTable dt = conn.GetDataTable("select top 1 UserName, Intro, IsLock, GroupID from " + Fetch.TablePrefix + "group_user where id=" + Id(groupUserId));
			if (dt.Rows.Count == 0)
				UtilityHandler.Prompt("成员不存在。");
			// The order is user name, intro, IsLock, group ID.
			return new string[] { dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString(), dt.Rows[0][2].ToString(), dt.Rows[0][3].ToString() };
		}

		/// <summary>
		/// 申请加入地址中 GroupId 的圈子, 待圈子管理员审核
		/// </summary>
		public void AddToGroup(Connection conn, string userName)
		{
			// Login is required first, and the group comes from the GroupId query-string value
			// rather than a parameter.
			UtilityHandler.RequireLogin();
			int id = Id(Fetch.Get("GroupId"));
			User user = User.Current;
			DataTable dt = conn.GetDataTable("select top 1 Stats, LimitUser, AppUserID from " + Fetch.TablePrefix + "group_Name where id=" + id);
			if (dt.Rows.Count == 0)
				UtilityHandler.Prompt("圈子不存在。");
			// Only status 1 accepts requests, and StatsText names any other state in the message.
			if ("1" != dt.Rows[0]["Stats"].ToString())
				UtilityHandler.Prompt("该圈子目前" + StatsText(dt.Rows[0]["Stats"].ToString()) + "，不能加入。");
			// The creator and anyone already in group_user, pending or approved, are refused.
			if (user.UserID == (int)dt.Rows[0]["AppUserID"] || (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_user where GroupID=" + id + " and UserID=" + user.UserID) > 0)
				UtilityHandler.Prompt("您已经是该圈子的成员或已经申请加入了。");
			// A LimitUser of 0 or less means no limit. The count includes pending members, so a
			// limit of 50 with 49 approved and 1 pending is full.
			int limit = (int)dt.Rows[0]["LimitUser"];
			if (limit > 0 && (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_user where GroupID=" + id) >= limit)
				UtilityHandler.Prompt("该圈子的成员已满。");
			// New members start at IsLock 0 (pending), and the recount that follows includes them
			// in UserNum.
			conn.Execute("insert into " + Fetch.TablePrefix + "group_user (GroupID, UserID, UserName, IsLock) values (" + id + ", " + user.UserID + ", '" + userName + "', 0)");
			UpdateGroupData(conn);
			UtilityHandler.Prompt("申请已提交，请等待圈子管理员审核。", "加入圈子", "返回圈子,my_group_list.aspx?GroupId=" + id, null, false);
		}

		/// <summary>
		/// 管理员对成员的处理, 只限地址中 GroupID 的圈子
		/// </summary>
		public class DealGroupUser
		{
			public string IsLock, Intro;

			private void Save(Connection conn, string groupUserId, string sql)
			{
				// The group from the GroupID query value is added to the WHERE, so a member row of
				// another group is not touched.
				int group = Id(Fetch.Get("GroupID"));
				conn.Execute(sql + " where id=" + Id(groupUserId) + " and GroupID=" + group);
				new group().UpdateGroupData(conn);
				UtilityHandler.Prompt("恭喜，成员资料已更新。", "成员管理", "返回成员管理,my_group_manage.aspx?GroupID=" + group + "&Action=ManageUser", null, false);
			}

			public void PasManager(Connection conn, string groupUserId)
			{
				// IsLock 1 makes the member a normal approved member, whether they were pending or
				// an administrator.
				Save(conn, groupUserId, "update " + Fetch.TablePrefix + "group_user set IsLock=1");
			}

			public void SetManager(Connection conn, string groupUserId)
			{
				Save(conn, groupUserId, "update " + Fetch.TablePrefix + "group_user set IsLock=2");
			}

			public void DelManager(Connection conn, string groupUserId)
			{
				Save(conn, groupUserId, "delete from " + Fetch.TablePrefix + "group_user");
			}

			public void SaveEdit(Connection conn, string groupUserId)
			{
				// The numeric check guards int.Parse below.
				if (!RegExp.IsNumeric(IsLock))
					UtilityHandler.Prompt("不正确的参数(" + IsLock + ")。");
				Save(conn, groupUserId, "update " + Fetch.TablePrefix + "group_user set IsLock=" + int.Parse(IsLock) + ", Intro='" + Text.SqlEncode(Intro) + "'");
			}
		}
		#endregion

		#region 圈子列表 (聚合页与圈子首页)
		private DataTable TopGroups(Connection conn, int top, string orderBy)
		{
			// id desc breaks ties after the chosen order. orderBy is inserted as raw SQL, and
			// every caller here passes a fixed expression.
			return conn.GetDataTable("select top " + top + " id, GroupName, GroupInfo, CircleLogo, AppUserName, UserNum, TopicNum, PostNum, hits, AppDate from " + Fetch.TablePrefix + "group_Name order by " + orderBy + ", id desc");
		}

		public DataTable GetHostGroup(Connection conn, int top)
		{
			return TopGroups(conn, top, "PostNum desc");
		}

		/// <summary>
		/// GetUserOrderGroup and GetMaxUserNumGroup run the same query.
		/// </summary>
		public DataTable GetUserOrderGroup(Connection conn, int top)
		{
			return TopGroups(conn, top, "UserNum desc");
		}

		public DataTable GetMaxUserNumGroup(Connection conn, int top)
		{
			return TopGroups(conn, top, "UserNum desc");
		}

		/// <summary>
		/// GetCreateDateGroup and GetNewGroupTop also run the same query.
		/// </summary>
		public DataTable GetCreateDateGroup(Connection conn, int top)
		{
			return TopGroups(conn, top, "AppDate desc");
		}

		public DataTable GetNewGroupTop(Connection conn, int top)
		{
			return TopGroups(conn, top, "AppDate desc");
		}

		public DataTable GetHitsGroup(Connection conn, int top)
		{
			return TopGroups(conn, top, "hits desc");
		}

		private DataTable TopPosts(Connection conn, int top, string where)
		{
			// Topics are joined to their group for its name and listed newest topic first.
			return conn.GetDataTable("select top " + top + " b.topicid, b.Title, b.PostUserName, b.DateAndTime, b.GroupID, a.GroupName from " + Fetch.TablePrefix + "group_topic b inner join " + Fetch.TablePrefix + "group_Name a on a.id=b.GroupID where " + where + " order by b.topicid desc");
		}

		/// <summary>
		/// 圈子的最新主题; groupId 为 0 时是推荐到圈子聚合主页的主题
		/// </summary>
		public DataTable GetIndexTopPost(Connection conn, int top, uint groupId)
		{
			// A groupId above 0 lists that group's newest topics; 0 lists topics with isgoodpost 2
			// or more across all groups.
			return TopPosts(conn, top, groupId > 0 ? "b.GroupID=" + groupId : "b.isgoodpost>=2");
		}

		/// <summary>
		/// 推荐到圈子主页的主题
		/// </summary>
		public DataTable GetIndexTopPostIsGood(Connection conn, int top, uint groupId)
		{
			// Values 1 and 3 qualify here, while the aggregate list takes 2 and above, so a topic
			// with 3 appears in both.
			return TopPosts(conn, top, "b.GroupID=" + groupId + " and b.isgoodpost in (1,3)");
		}

		public DataTable GetGroupType(Connection conn)
		{
			return conn.GetDataTable("select id, title from " + Fetch.TablePrefix + "group_type order by id");
		}

		public static uint GetGroupCounts(Connection conn)
		{
			return Convert.ToUInt32(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name"));
		}

		/// <summary>
		/// 当前会员申请圈子 (ad2group), 一个会员只能创建一个圈子
		/// </summary>
		public void NewGroup(Connection conn)
		{
			User user = User.Current;
			string name = Fetch.Post("GroupName");
			string info = Fetch.Post("GroupInfo");
			string type = Fetch.Post("group_typeid");
			if (name.Length == 0 || info.Length == 0)
				UtilityHandler.Prompt("信息没有填写完整。");
			// Each creator can own one group, counted by AppUserID.
			if ((int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name where AppUserID=" + user.UserID) > 0)
				UtilityHandler.Prompt("一个用户只能添加一个圈子。");
			// New groups start with Stats 1 and ViewFlag 1, and a non-numeric type becomes 0.
			conn.Execute("insert into " + Fetch.TablePrefix + "group_Name (GroupName, GroupInfo, AppUserID, AppUserName, group_typeid, Stats, ViewFlag) values ('" + Text.SqlEncode(name) + "', '"
				+ Text.SqlEncode(info) + "', " + user.UserID + ", '" + Text.SqlEncode(user.Name) + "', " + (RegExp.IsNumeric(type) ? type : "0") + ", 1, 1)");
			// The new id is read back as the highest group id of this creator; under the one-group
			// rule that is the row just inserted.
			object id = conn.GetScalar("select max(id) from " + Fetch.TablePrefix + "group_Name where AppUserID=" + user.UserID);
			UtilityHandler.Prompt("恭喜，圈子申请成功。", "圈子申请成功", "进入圈子,my_group_list.aspx?GroupId=" + id + "|管理圈子,my_group_manage.aspx?GroupID=" + id + "&Action=ManageGroup", null, false);
		}
		#endregion

		/// <summary>
		/// 当前页面的圈子、栏目与主题
		/// </summary>
		public class GroupInfos
		{
			/// <summary>
			/// Filled by Load from whichever ID the page starts from. GBoardId, BoardName, TopicID
			/// and Title stay null unless the query selected them.
			/// </summary>
			public string GroupId, GBoardId, TopicID, GroupName, BoardName, Title;
			/// <summary>圈子的 Stats (1 正常, 2 锁定, 3 关闭, 0 审核), Locked, ViewFlag</summary>
			public string[] GroupNameStat = new string[] { "", "", "" };
			/// <summary>
			/// Shared select prefix; every query that uses it must alias group_Name as a.
			/// </summary>
			private const string Columns = "select top 1 a.id as GroupID, a.GroupName, a.GroupInfo, a.CircleLogo, a.AppUserName, a.Stats, a.Locked, a.ViewFlag";

			private DataRow Load(Connection conn, string sql)
			{
				DataTable dt = conn.GetDataTable(sql);
				if (dt.Rows.Count == 0)
					UtilityHandler.Prompt("圈子、栏目或主题不存在。");
				DataRow row = dt.Rows[0];
				GroupId = row["GroupID"].ToString();
				GroupName = row["GroupName"].ToString();
				GroupNameStat = new string[] { row["Stats"].ToString(), row["Locked"].ToString(), row["ViewFlag"].ToString() };
				// Section and topic fields are copied only when the query selected those columns,
				// so one loader serves group-, section- and topic-based lookups.
				if (dt.Columns.Contains("BoardName"))
				{
					GBoardId = row["BoardID"].ToString();
					BoardName = row["BoardName"].ToString();
				}
				if (dt.Columns.Contains("topicid"))
				{
					TopicID = row["topicid"].ToString();
					Title = row["Title"].ToString();
				}
				return row;
			}

			/// <summary>
			/// 名称, 简介, 封面, 创建人
			/// </summary>
			public string[] GetGroupIndexChildInfoFromGroupId(Connection conn, string groupId)
			{
				DataRow row = Load(conn, Columns + " from " + Fetch.TablePrefix + "group_Name a where a.id=" + Id(groupId));
				return new string[] { GroupName, row["GroupInfo"].ToString(), row["CircleLogo"].ToString(), row["AppUserName"].ToString() };
			}

			/// <summary>
			/// 圈子名称, 栏目名称
			/// </summary>
			public string[] GetGroupIndexChildInfoFromBoardId(Connection conn, string boardId)
			{
				InitGroupIdGBouardIdFromBoardId(conn, boardId);
				return new string[] { GroupName, BoardName };
			}

			public void InitGroupIdGBouardIdFromBoardId(Connection conn, string boardId)
			{
				// A section's group is found through its RootID.
				Load(conn, Columns + ", c.id as BoardID, c.BoardName from " + Fetch.TablePrefix + "group_board c inner join " + Fetch.TablePrefix + "group_Name a on a.id=c.RootID where c.id=" + Id(boardId));
			}

			public void InitGroupIdGBouardIdFromTopicId(Connection conn, string topicId)
			{
				// The group is taken from the topic's own GroupID, not from the section's RootID.
				Load(conn, Columns + ", c.id as BoardID, c.BoardName, t.topicid, t.Title from " + Fetch.TablePrefix + "group_topic t inner join " + Fetch.TablePrefix + "group_board c on c.id=t.BoardID inner join "
					+ Fetch.TablePrefix + "group_Name a on a.id=t.GroupID where t.topicid=" + Id(topicId));
			}

			public void InitGroupIdGBouardIdFromAnnounceID(Connection conn, string announceId)
			{
				object topicId = conn.GetScalar("select top 1 TopicID from " + Fetch.TablePrefix + "group_bbs where AnnounceID=" + Id(announceId));
				// An unknown post gives a null topic id, which Id then reports as a bad parameter.
				InitGroupIdGBouardIdFromTopicId(conn, topicId == null ? null : topicId.ToString());
			}

			/// <summary>
			/// 圈子状态的提示: 0 审核中的圈子 (论坛管理员以外), 1 关闭的圈子 (圈子管理者以外), 9 发帖 (锁定的圈子, 非成员)
			/// </summary>
			public void ShowGroupStatMsg(string[] stat, int mode, string userId, Connection conn, string groupId)
			{
				// Modes 0 and 1 test only the state, and any other mode value besides 9 does
				// nothing. Mode 9 first requires state "1", then membership: the creator or a
				// member with IsLock above 0 passes, while a pending member does not.
				if (0 == mode && "0" == stat[0])
					UtilityHandler.Prompt("该圈子正在审核中。");
				else if (1 == mode && "3" == stat[0])
					UtilityHandler.Prompt("该圈子已经关闭。");
				else if (9 == mode)
				{
					if ("1" != stat[0])
						UtilityHandler.Prompt("该圈子目前" + StatsText(stat[0]) + "，不能发帖。");
					int user = Id(userId), id = Id(groupId);
					if ((int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name where id=" + id + " and AppUserID=" + user) == 0
						&& (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_user where GroupID=" + id + " and UserID=" + user + " and IsLock>0") == 0)
						UtilityHandler.Prompt("您还不是该圈子的成员，不能发帖。", "圈子", "申请加入圈子,my_group_list.aspx?GroupId=" + id + "&Action=AddGroupMe", null, true);
				}
			}

			/// <summary>
			/// 会员创建或加入 (已通过审核) 的圈子
			/// </summary>
			public static object GetUserGroupGroup(Connection conn, uint userId)
			{
				object id = conn.GetScalar("select top 1 id from " + Fetch.TablePrefix + "group_Name where AppUserID=" + userId);
				// A group the user created wins. Otherwise the approved membership with the
				// highest IsLock (administrator before normal member) and then the lowest row id
				// is returned, or null when neither exists.
				return id != null ? id : conn.GetScalar("select top 1 GroupID from " + Fetch.TablePrefix + "group_user where UserID=" + userId + " and IsLock>0 order by IsLock desc, id");
			}

			public void ShowIsLockStat(Connection conn, uint topicId)
			{
				// Convert.ToInt32 turns a null result into 0, which is not treated as locked.
				if (Convert.ToInt32(conn.GetScalar("select top 1 IsLock from " + Fetch.TablePrefix + "group_topic where topicid=" + topicId)) == 1)
					UtilityHandler.Prompt("该主题已被锁定。");
			}

			/// <summary>
			/// 帖子的标题, 内容, 作者, 时间
			/// </summary>
			public string[] GetmAnnInfo(Connection conn, string announceId)
			{
				DataTable dt = conn.GetDataTable("select top 1 Title, Body, UserName, DateAndTime from " + Fetch.TablePrefix + "group_bbs where AnnounceID=" + Id(announceId));
				if (dt.Rows.Count == 0)
					UtilityHandler.Prompt("帖子不存在。");
				return new string[] { dt.Rows[0][0].ToString(), dt.Rows[0][1].ToString(), dt.Rows[0][2].ToString(), dt.Rows[0][3].ToString() };
			}
		}

		/// <summary>
		/// 圈子的主题与帖子 (group_topic, group_bbs)
		/// </summary>
		public class GroupTopic
		{
			/// <summary>
			/// 栏目的主题, order: 0 最新发表, 1 回复最多, 其它 最后回复
			/// </summary>
			public DataTable GetTopicListIndex(Connection conn, TempPager pager, string gboardId, string groupId, uint order)
			{
				int board = Id(gboardId);
				string where = " from " + Fetch.TablePrefix + "group_topic where BoardID=" + board;
				// Order 0 sorts by newest topic, 1 by reply count, and any other value by latest
				// reply; topicid breaks ties in each case.
				string orderBy = 0 == order ? "topicid desc" : 1 == order ? "ReplyNum desc, topicid desc" : "LastPostTime desc, topicid desc";
				// The paging link keeps the current page's file name from the request path, plus
				// the section, group and order, with {p} for the page number.
				pager.Url = HttpContext.Current.Request.Path.Substring(HttpContext.Current.Request.Path.LastIndexOf('/') + 1) + "?GBoardId=" + board + "&GroupId=" + groupId + "&OrderBy=" + order + "&page={p}";
				// When GetTotal returns false, the count is queried and assigned. Calculate runs
				// after Total is set and before CurrentPage and PreviousRecords are read.
				if (!pager.GetTotal())
					pager.Total = (int)conn.GetScalar("select count(*)" + where);
				pager.Calculate();
				string sql = "select top " + pager.Per + " topicid, Title, PostUserName, DateAndTime, ReplyNum, Hits, LastPostUserName, LastPostTime, IsBest, IsLock, isgoodpost" + where;
				// Later pages exclude the earlier rows with NOT IN over the same WHERE and ORDER;
				// page 2 with 20 per page skips the first 20 topics.
				if (pager.CurrentPage > 1)
					sql += " and topicid not in (select top " + pager.PreviousRecords + " topicid" + where + " order by " + orderBy + ")";
				return conn.GetDataTable(sql + " order by " + orderBy);
			}

			/// <summary>
			/// 主题的帖子, 带作者资料; 显示用的列由页面填写
			/// </summary>
			public DataTable GetTopicList(Connection conn, TempPager pager, string topicId, string gboardId, string groupId)
			{
				int topic = Id(topicId);
				// The inner joins drop any post whose author or topic row is missing, both from
				// the count and from the list.
				string from = " from " + Fetch.TablePrefix + "group_bbs p inner join " + Fetch.TablePrefix + "user u on u.UserID=p.PostUserID inner join " + Fetch.TablePrefix + "group_topic t on t.topicid=p.TopicID where p.TopicID=" + topic;
				pager.Url = "my_group_topic.aspx?TopicID=" + topic + "&page={p}";
				if (!pager.GetTotal())
					pager.Total = (int)conn.GetScalar("select count(*)" + from);
				pager.Calculate();
				string sql = "select top " + pager.Per + " p.AnnounceID, p.Title, p.Body as body, p.DateAndTime, p.ishide, u.UserName, u.UserFace, u.UserWidth as userwidth, u.UserHeight as userheight, u.UserSign, u.UserGroupID, u.UserEP, u.UserPower, u.UserPost, u.isonline, t.IsLock,"
					+ " 0 as isalter, 0 as depth, '' as facepath, '' as onlinepath, '' as onlinestr, '' as rolename, '' as level, '' as medal, '' as star, '' as ads" + from;
				// Later pages read only AnnounceIDs above the last one of the earlier pages, found
				// with an ordered TOP subquery. Page 3 with 10 per page starts after the 20th
				// post.
				if (pager.CurrentPage > 1)
					sql += " and p.AnnounceID > (select max(AnnounceID) from (select top " + pager.PreviousRecords + " AnnounceID from " + Fetch.TablePrefix + "group_bbs where TopicID=" + topic + " order by AnnounceID) as Previous)";
				return conn.GetDataTable(sql + " order by p.AnnounceID");
			}

			public void SetVisitCount(Connection conn, string topicId)
			{
				conn.Execute("update " + Fetch.TablePrefix + "group_topic set Hits=Hits+1 where topicid=" + Id(topicId));
			}

			/// <summary>
			/// 标题与内容已经过 SqlEncode
			/// </summary>
			public void NewTopic(Connection conn, string title, string body, string groupId, string gboardId, string userName, string userId)
			{
				if (title.Length == 0 || body.Length == 0)
					UtilityHandler.Prompt("标题和内容都不能为空。");
				int group = Id(groupId), board = Id(gboardId), user = Id(userId);
				// The topic row is inserted first and its id read back as this user's highest
				// topicid. The opening post is then stored under that id with the same title and
				// author, and the author is also recorded as the last poster.
				conn.Execute("insert into " + Fetch.TablePrefix + "group_topic (GroupID, BoardID, Title, PostUserName, PostUserID, LastPostUserName) values (" + group + ", " + board + ", '" + title + "', '" + userName + "', " + user + ", '" + userName + "')");
				object topic = conn.GetScalar("select max(topicid) from " + Fetch.TablePrefix + "group_topic where PostUserID=" + user);
				conn.Execute("insert into " + Fetch.TablePrefix + "group_bbs (TopicID, GroupID, BoardID, Title, Body, UserName, PostUserID) values (" + topic + ", " + group + ", " + board + ", '" + title + "', '" + body + "', '" + userName + "', " + user + ")");
				new group().UpdateGroupData(conn);
				UtilityHandler.Prompt("您已成功发表新的主题。", "发表成功", "查看主题,my_group_topic.aspx?TopicID=" + topic + "|返回栏目,my_group_index.aspx?GBoardId=" + board + "&GroupId=" + group, null, false);
			}

			public void NewReply(Connection conn, string title, string body, string groupId, string gboardId, string topicId, string userName, string userId)
			{
				if (body.Length == 0)
					UtilityHandler.Prompt("内容不能为空。");
				int topic = Id(topicId);
				// Only the user name is escaped here; title and body are used as passed.
				userName = Text.SqlEncode(userName);
				conn.Execute("insert into " + Fetch.TablePrefix + "group_bbs (TopicID, GroupID, BoardID, Title, Body, UserName, PostUserID) values (" + topic + ", " + Id(groupId) + ", " + Id(gboardId) + ", '" + title + "', '" + body + "', '" + userName + "', " + Id(userId) + ")");
				// Each reply increments ReplyNum and sets the last-post time with SQL Server's
				// getdate() and the poster's name.
				conn.Execute("update " + Fetch.TablePrefix + "group_topic set ReplyNum=ReplyNum+1, LastPostTime=getdate(), LastPostUserName='" + userName + "' where topicid=" + topic);
				new group().UpdateGroupData(conn);
				UtilityHandler.Prompt("您已成功发表回复。", "发表成功", "查看主题,my_group_topic.aspx?TopicID=" + topic + "&page=65535", null, false);
			}

			/// <summary>
			/// 帖子只能由作者、圈子管理者与论坛管理员修改或删除
			/// </summary>
			private static void CheckOwner(Connection conn, string groupId, string announceId)
			{
				User user = User.Current;
				object author = conn.GetScalar("select top 1 UserName from " + Fetch.TablePrefix + "group_bbs where AnnounceID=" + Id(announceId));
				// Forum administrators, super moderators, the post's author (matched by name) and
				// the group's managers may proceed. A missing post makes the author null, which
				// matches no name.
				if (!user.IsMaster && !user.IsSuperMaster && user.Name != (author == null ? null : author.ToString()) && -1 == Array.IndexOf(new group().GetGroupManagers(conn, groupId), user.Name))
					UtilityHandler.Prompt("您没有修改或删除这个帖子的权限。");
			}

			public void ModefyTopic(Connection conn, string title, string body, string groupId, string gboardId, string topicId, string announceId)
			{
				CheckOwner(conn, groupId, announceId);
				if (title.Length == 0)
					UtilityHandler.Prompt("标题不能为空。");
				// The topic title is written before ModefyReply runs its own owner check and body
				// check.
				conn.Execute("update " + Fetch.TablePrefix + "group_topic set Title='" + title + "' where topicid=" + Id(topicId));
				ModefyReply(conn, title, body, groupId, gboardId, topicId, announceId);
			}

			public void ModefyReply(Connection conn, string title, string body, string groupId, string gboardId, string topicId, string announceId)
			{
				CheckOwner(conn, groupId, announceId);
				if (body.Length == 0)
					UtilityHandler.Prompt("内容不能为空。");
				conn.Execute("update " + Fetch.TablePrefix + "group_bbs set Title='" + title + "', Body='" + body + "' where AnnounceID=" + Id(announceId) + " and TopicID=" + Id(topicId));
				UtilityHandler.Prompt("恭喜，帖子修改成功。", "修改帖子", "查看主题,my_group_topic.aspx?TopicID=" + topicId, null, false);
			}

			/// <summary>
			/// topicId 不是 0 时删除整个主题, 否则只删除这个帖子
			/// </summary>
			public void DeleteAnnounce(Connection conn, string groupId, string gboardId, string topicId, string announceId)
			{
				CheckOwner(conn, groupId, announceId);
				// Any topicId other than the literal "0" deletes all posts of that topic and then
				// the topic row. "0" deletes only the given post and decrements the topic's
				// ReplyNum.
				if ("0" != topicId)
				{
					conn.Execute("delete from " + Fetch.TablePrefix + "group_bbs where TopicID=" + Id(topicId));
					conn.Execute("delete from " + Fetch.TablePrefix + "group_topic where topicid=" + Id(topicId));
				}
				else
				{
					object topic = conn.GetScalar("select top 1 TopicID from " + Fetch.TablePrefix + "group_bbs where AnnounceID=" + Id(announceId));
					conn.Execute("delete from " + Fetch.TablePrefix + "group_bbs where AnnounceID=" + Id(announceId));
					// The ReplyNum>0 condition keeps the counter from going below 0.
					conn.Execute("update " + Fetch.TablePrefix + "group_topic set ReplyNum=ReplyNum-1 where topicid=" + topic + " and ReplyNum>0");
				}
				new group().UpdateGroupData(conn);
				UtilityHandler.Prompt("帖子已删除。", "删除帖子", "返回栏目,my_group_index.aspx?GBoardId=" + gboardId + "&GroupId=" + groupId, null, false);
			}

			/// <summary>
			/// 圈子管理者或论坛管理员把主题设为精华
			/// </summary>
			public void SetGoodPost(Connection conn, int topicId, User user)
			{
				object groupId = conn.GetScalar("select top 1 GroupID from " + Fetch.TablePrefix + "group_topic where topicid=" + topicId);
				// Only forum administrators (Power 1) and the topic's group managers pass; unlike
				// CheckOwner, super moderators are not included.
				if (groupId == null || (!user.IsMaster && -1 == Array.IndexOf(new group().GetGroupManagers(conn, groupId.ToString()), user.Name)))
					UtilityHandler.Prompt("非圈子管理员,创建人,论坛管理员没有圈子管理权限。");
				conn.Execute("update " + Fetch.TablePrefix + "group_topic set IsBest=1 where topicid=" + topicId);
				UtilityHandler.Prompt("主题已设为精华。", "设为精华", "查看主题,my_group_topic.aspx?TopicID=" + topicId, null, false);
			}

			private void Toggle(Connection conn, string gboardId, string topicIds, string column)
			{
				if (!Text.IsNumberList(topicIds))
					UtilityHandler.Prompt("错误的参数。");
				// column=1-column flips 0 and 1 for every listed topic in the section, so calling
				// twice restores the earlier state. IsNumberList gates the raw list put into IN.
				conn.Execute("update " + Fetch.TablePrefix + "group_topic set " + column + "=1-" + column + " where BoardID=" + Id(gboardId) + " and topicid in (" + topicIds + ")");
			}

			public void SetBest(Connection conn, string gboardId, string topicIds)
			{
				Toggle(conn, gboardId, topicIds, "IsBest");
			}

			public void SetAnnouceLocked(Connection conn, string gboardId, string topicIds)
			{
				Toggle(conn, gboardId, topicIds, "IsLock");
			}

			public void DeleteTopics(Connection conn, string gboardId, string topicIds)
			{
				if (!Text.IsNumberList(topicIds))
					UtilityHandler.Prompt("错误的参数。");
				// Posts are deleted before their topics, and both deletes are limited to the given
				// section.
				conn.Execute("delete from " + Fetch.TablePrefix + "group_bbs where BoardID=" + Id(gboardId) + " and TopicID in (" + topicIds + ")");
				conn.Execute("delete from " + Fetch.TablePrefix + "group_topic where BoardID=" + Id(gboardId) + " and topicid in (" + topicIds + ")");
				new group().UpdateGroupData(conn);
			}
		}

		/// <summary>
		/// 圈子的栏目 (group_board)
		/// </summary>
		public class GroupBoard
		{
			public DataTable GetIndexBoardList(Connection conn, string groupId)
			{
				return conn.GetDataTable("select id, BoardName, BoardInfo, IndexIMG, BoardStats, TopicNum, PostNum from " + Fetch.TablePrefix + "group_board where RootID=" + Id(groupId) + " order by id");
			}

			public DataTable GetBoardList(Connection conn, string groupId)
			{
				return GetIndexBoardList(conn, groupId);
			}

			public DataTable GetBoardInfo(Connection conn, string boardId)
			{
				return conn.GetDataTable("select top 1 id, RootID, BoardName, BoardInfo, IndexIMG, BoardStats from " + Fetch.TablePrefix + "group_board where id=" + Id(boardId));
			}

			/// <summary>
			/// 修改栏目, 只限地址中 GroupID 的圈子
			/// </summary>
			public void SaveChild(Connection conn, string boardId, User user)
			{
				string name = Fetch.Post("BoardName");
				if (name.Length == 0)
					UtilityHandler.Prompt("栏目名称不能为空。");
				// The RootID condition ties the update to the GroupID query value, so a section of
				// another group is not changed; BoardStats falls back to 1.
				conn.Execute("update " + Fetch.TablePrefix + "group_board set BoardName='" + Text.SqlEncode(name) + "', BoardInfo='" + Text.SqlEncode(Fetch.Post("BoardInfo")) + "', IndexIMG='" + Text.SqlEncode(Fetch.Post("IndexIMG"))
					+ "', BoardStats=" + (RegExp.IsNumeric(Fetch.Post("BoardStats")) ? Fetch.Post("BoardStats") : "1") + " where id=" + Id(boardId) + " and RootID=" + Id(Fetch.Get("GroupID")));
			}

			public void DelBoardList(Connection conn, string boardId)
			{
				int group = Id(Fetch.Get("GroupID"));
				// A section that still holds topics is refused, and the delete also requires
				// RootID to be the group from the query.
				if ((int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_topic where BoardID=" + Id(boardId)) > 0)
					UtilityHandler.Prompt("该栏目下还有主题，不能删除。");
				conn.Execute("delete from " + Fetch.TablePrefix + "group_board where id=" + Id(boardId) + " and RootID=" + group);
				UtilityHandler.Prompt("栏目已删除。", "删除栏目", "圈子栏目管理,my_group_manage.aspx?GroupID=" + group + "&Action=ManageChild", null, false);
			}

			/// <summary>
			/// 地址中 typeid 分类的圈子 (quan_1)
			/// </summary>
			public DataTable GetListBoardList(Connection conn, TempPager pager, string userName, User user)
			{
				// Both list methods share ListGroups; the keyword variant adds a LIKE condition on
				// GroupName.
				return ListGroups(conn, pager, "");
			}

			public DataTable GetListBoardListByName(Connection conn, TempPager pager, string userName, User user, string keyword)
			{
				return ListGroups(conn, pager, " and GroupName like '%" + Text.SqlEncode(keyword) + "%'");
			}

			private DataTable ListGroups(Connection conn, TempPager pager, string where)
			{
				// A numeric typeid limits the list to that group type. Otherwise 1=1 keeps the
				// WHERE valid, so extra conditions can start with and.
				string type = Fetch.Get("typeid");
				where = " from " + Fetch.TablePrefix + "group_Name where " + (RegExp.IsNumeric(type) ? "group_typeid=" + type : "1=1") + where;
				pager.Url = "quan_1.aspx?typeid=" + type + "&keyword=" + HttpUtility.UrlEncode(Fetch.Get("keyword")) + "&page={p}";
				// The page size is fixed at 20, whatever the pager held before.
				pager.Per = 20;
				if (!pager.GetTotal())
					pager.Total = (int)conn.GetScalar("select count(*)" + where);
				pager.Calculate();
				string sql = "select top " + pager.Per + " id, GroupName, GroupInfo, CircleLogo, AppUserName, UserNum, TopicNum, PostNum, AppDate" + where;
				// Later pages exclude the newest PreviousRecords ids with NOT IN over the same
				// order; page 2 skips the newest 20 groups.
				if (pager.CurrentPage > 1)
					sql += " and id not in (select top " + pager.PreviousRecords + " id" + where + " order by id desc)";
				return conn.GetDataTable(sql + " order by id desc");
			}
		}
	}
}
