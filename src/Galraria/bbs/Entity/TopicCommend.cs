/*
 * Manages topic recommendations in the Commend table. Moderators insert rows with isaudit 0,
 * administrators approve rows (optionally setting an alias title) or delete them, and
 * ReadRecommendation lists the approved ones joined to their topics. The string Recommend checks
 * the id list, inserts, logs and shows a prompt page, while the int overload only inserts. Every
 * read joins to topic and skips deleted topics.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 主题推荐 (Commend 表): 版主在版面推荐主题, 管理员审核后显示在推荐列表中
	/// </summary>
	public class TopicCommend
	{
		/// <summary>
		/// 推荐主题并转到提示页。topicIds 是逗号分隔的主题ID, 已推荐过的和已删除的主题不再推荐;
		/// 新的推荐等待管理员审核。
		/// </summary>
		public void Recommend(string topicIds, User user, uint boardId, Connection conn)
		{
			// Spaces are removed before the check, so "12, 15" is checked as "12,15".
			topicIds = topicIds == null ? string.Empty : topicIds.Replace(" ", string.Empty);
			if (!Text.IsNumberList(topicIds))
			{
				UtilityHandler.Prompt("参数错误，请选择要推荐的主题！");
			}
			string backUrl = "board.aspx?boardid=" + boardId.ToString();
			// count is the number of rows inserted; ids that are already recommended, deleted or
			// nonexistent add nothing.
			int count = Insert(topicIds, user.UserID, (int)boardId, conn);
			if (count <= 0)
			{
				UtilityHandler.Prompt("所选主题已经推荐过了，不必重复推荐。", null, "返回帖子列表," + backUrl, backUrl, false, "", true);
			}
			string message = "操作成功！有" + count.ToString() + "个主题被推荐，等待管理员审核，谢谢维护。";
			// The same message is logged and then shown, with a link back to the board.
			UtilityHandler.InsertLog(message, user.Name, 1, conn, "password", user.UserID, (int)boardId);
			UtilityHandler.Prompt(message, null, "返回帖子列表," + backUrl, backUrl, false, "", true);
		}

		/// <summary>
		/// 读取已审核的推荐主题, 新推荐的在前; boardid 为 0 时读取所有版面的推荐。
		/// 列: commendid, topicid, boardid, title, postusername, postuserid, child, hits, lastposttime, DateAndTime (推荐时间)
		/// </summary>
		/// <summary>
		/// 推荐一个主题, 返回推荐的主题数 (已推荐过的不再推荐)
		/// </summary>
		public int Recommend(int topicId, int userId, int boardId, Connection conn)
		{
			return Insert(topicId.ToString(), userId, boardId, conn);
		}

		private int Insert(string topicIds, int userId, int boardId, Connection conn)
		{
			// INSERT ... SELECT adds one row per matching live topic. The NOT IN covers every
			// Commend row, approved or pending, so "5,6,7" with 6 already recommended and 7
			// deleted inserts 1 row.
			return conn.ExecuteNonQuery("INSERT INTO " + Fetch.TablePrefix + "Commend(topicid, boardid, userid, isaudit, DateAndTime) SELECT topicid, " + boardId.ToString() + ", " + userId.ToString() + ", 0, " + conn.DbDateFunc + " FROM " + Fetch.TablePrefix + "topic WHERE topicid IN(" + topicIds + ") AND isdelete=0 AND topicid NOT IN (SELECT topicid FROM " + Fetch.TablePrefix + "Commend)");
		}

		public DataTable ReadRecommendation(int boardid, Connection conn)
		{
			// A non-empty AliasTitle replaces the topic title in the list.
			string sql = "SELECT c.id AS commendid, c.topicid, c.boardid, CASE WHEN c.AliasTitle<>'' THEN c.AliasTitle ELSE t.title END AS title, t.postusername, t.postuserid, t.child, t.hits, t.lastposttime, c.DateAndTime FROM " + Fetch.TablePrefix + "Commend AS c INNER JOIN " + Fetch.TablePrefix + "topic AS t ON t.topicid=c.topicid WHERE c.isaudit=1 AND t.isdelete=0";
			if (boardid > 0)
			{
				sql += " AND c.boardid=" + boardid.ToString();
			}
			// Newest first; id breaks ties between rows with the same recommendation time.
			return conn.GetDataTable(sql + " ORDER BY c.DateAndTime DESC, c.id DESC");
		}

		/// <summary>
		/// 等待审核的推荐 (后台 admin_commend), boardid 为 0 时为所有版面。
		/// 列: CommendID, topicid, boardid, Title, AliasTitle, PostUserName, DateAndTime, isAudit
		/// </summary>
		public DataTable AuditRecommendation(int boardid, Connection conn)
		{
			// filter is appended right after the isdelete condition, so it must begin with " AND".
			return ReadAdminRecommendation(boardid, conn, " AND c.isaudit=0");
		}

		/// <summary>
		/// 所有推荐, 已审核和未审核的
		/// </summary>
		public DataTable ReadAllRecommendation(int boardid, Connection conn)
		{
			return ReadAdminRecommendation(boardid, conn, string.Empty);
		}

		public DataTable ReadRecommendationByCommendID(int boardid, Connection conn, string commendid)
		{
			// commendid is parsed with int.Parse, which throws FormatException on non-numeric
			// text.
			return ReadAdminRecommendation(boardid, conn, " AND c.id=" + int.Parse(commendid).ToString());
		}

		private DataTable ReadAdminRecommendation(int boardid, Connection conn, string filter)
		{
			string sql = "SELECT c.id AS CommendID, c.topicid, c.boardid, t.title AS Title, c.AliasTitle, t.postusername AS PostUserName, c.DateAndTime, c.isaudit AS isAudit FROM " + Fetch.TablePrefix + "Commend AS c INNER JOIN " + Fetch.TablePrefix + "topic AS t ON t.topicid=c.topicid WHERE t.isdelete=0" + filter;
			if (boardid > 0)
			{
				sql += " AND c.boardid=" + boardid.ToString();
			}
			// Admin lists are ordered by recommendation id, newest first.
			return conn.GetDataTable(sql + " ORDER BY c.id DESC");
		}

		/// <summary>
		/// 审核一个推荐, 同时设定它在推荐列表中显示的标题 (为空时用主题标题)
		/// </summary>
		public void Audit(int commendid, Connection conn, string aliasTitle)
		{
			// An empty alias makes ReadRecommendation show the topic's own title through its CASE.
			conn.Execute("UPDATE " + Fetch.TablePrefix + "Commend SET isaudit=1, AliasTitle='" + Text.SqlEncode(aliasTitle) + "' WHERE id=" + commendid.ToString());
		}

		/// <summary>
		/// 审核推荐, commendids 为逗号分隔的推荐ID
		/// </summary>
		public void Audit(string commendids, Connection conn)
		{
			// Approves every listed id in one statement and leaves AliasTitle unchanged.
			conn.Execute("UPDATE " + Fetch.TablePrefix + "Commend SET isaudit=1 WHERE id IN (" + commendids + ")");
		}

		public void DeleteCommend(string commendids, Connection conn)
		{
			// Removing a row also lets Insert recommend that topic again.
			conn.Execute("DELETE FROM " + Fetch.TablePrefix + "Commend WHERE id IN (" + commendids + ")");
		}
	}
}
