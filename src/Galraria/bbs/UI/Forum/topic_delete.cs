/*
 * Soft-deletes one or more topics, or a single reply, in two requests: a confirmation pass and a
 * posted delete pass. The constructor picks the action from dept or from the presence of topicid.
 * On the first pass GetData resolves the topics' board, totals their replies and fills the fields
 * that Bid, Tid, EffectReplies and Token expose, and a token is hashed from those values. On the
 * confirming post OnInit reads bid, tid, effectreplies and token back from the form,
 * CheckHiddenInputToken recomputes the token from them, and Delete checks the board permission.
 * DeleteTopic or DeleteReply then updates topic, board, user and statistic counts, messages
 * authors and shows a result prompt.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Security.Cryptography;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using static Galraria.bbs.Entity.Article;
using Galraria.bbs.Handlers;


namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for topic_delete.
	/// </summary>
	public class topic_delete : Main
	{
		/// <summary>
		/// Reply id from the query string, checked as a number; GetData uses it to find the reply's
		/// topic.
		/// </summary>
		private string _replyid;
		/// <summary>
		/// Topic id, or a comma list of ids; for a reply deletion GetData replaces it with the
		/// reply's RootID.
		/// </summary>
		private string _topicid;
		private string _action;
		protected Galraria.Controls.Span clue;
		/// <summary>
		/// True when the form posted deduct=1; both delete paths then also take points from the
		/// authors.
		/// </summary>
		private bool deduct;
		private string mClue;
		/// <summary>
		/// Board id; posted as bid in OnInit, overwritten by GetData on the first pass, and read
		/// through Bid.
		/// </summary>
		private string mBid;
		private string mTid;
		/// <summary>
		/// Sum of the Child counts of the selected topics, kept as a string because it round-trips
		/// through the form.
		/// </summary>
		private string mEffectReplies;
		private string mReason;
		private string mToken;

		/// <summary>
		/// dept=1 forces a topic deletion and dept=0 a reply deletion; with neither, a non-empty
		/// topicid means topic deletion and anything else prompts. The early return in the dept=1
		/// branch skips the identical deduct read at the end.
		/// </summary>
		public topic_delete()
		{
			_topicid = Get("topicid", Utils.CheckGetEnum.Number);	//主题ID
			_replyid = Get("replyid", Utils.CheckGetEnum.Number);	//帖子ID
			if ("1" == Fetch.Get("dept"))
			{
				_action = "deletetopic";
				deduct = Post("deduct") == "1";//判断删除时是否也扣相应积分和奖励
				return;
			}
			else if ("0" == Fetch.Get("dept"))
			{
				_action = "deletereply";
			}
			else
			{
				if (string.Empty != _topicid)
				{//主题
					_action = "deletetopic";
				}
				else
				{
					Prompt("没有传入参数");
				}
			}

			deduct = Post("deduct") == "1";//判断删除时是否也扣相应积分和奖励

		}

		#region Private Methods
		protected string Clue
		{
			get
			{
				return mClue;
			}
		}

		protected string Bid
		{
			get
			{
				// Falls back to "0" so that the uint.Parse in Delete always gets a number, even
				// when no board was resolved or posted.
				if (string.Empty == mBid || mBid == null) mBid = "0";
				return mBid;
			}
		}

		protected string Tid
		{
			get
			{
				return mTid;
			}
		}

		protected string EffectReplies
		{
			get
			{
				return mEffectReplies;
			}
		}

		protected string Token
		{
			get
			{
				return mToken;
			}
		}

		protected string ReplyId
		{
			get
			{
				return _replyid;
			}
		}

		private void ShowClue()
		{
			if (_action == "deletetopic")
			{
				// The topic count comes from the comma list, so "12,15,20" gives 3.
				mClue = "删除主题同时会删除所有跟帖，确定要删除这 " + _topicid.Split(',').Length + " 个主题吗?";
			}
			else
			{
				mClue = "确定要删除帖子吗?";
			}
		}

		private void GetData()
		{

			string PostTable;
			// A reply's topic id is taken from its post row, not from the query string, so the
			// board check below always runs on the topic the reply belongs to.
			if (_action == "deletereply")
			{
				//回复
				PostTable = null;
				if (Text.IsNumeric(_topicid))
				{
					PostTable = (string)(conn.GetScalar("SELECT posttable FROM " + Fetch.TablePrefix + "topic WHERE topicid=@TopicId"
						, conn.CreateParameter("@TopicId", System.Data.DbType.Int32, _topicid)));
				}
				// An empty posttable on the topic, or a topicid that is not numeric, falls back to
				// the current post table.
				if (PostTable == null || PostTable.Length == 0) PostTable = Property.CurrentPostTable;
				object ReturnValue = conn.GetScalar("select RootID from " + PostTable + " where AnnounceID=" + int.Parse(_replyid));
				if (ReturnValue == null || !IsNumeric(ReturnValue.ToString()))
					Prompt("数据不存在。");
				_topicid = ReturnValue.ToString();

			}
			string sql;
			int boardid_key = -1, replies = 0, boardid;
			// Only topics not yet flagged as deleted are selected, joined to their board so the
			// board id and reply counts come back in one query.
			sql = "select " + Fetch.TablePrefix + "topic.PostUserName as name, " + Fetch.TablePrefix + "topic.boardid, " + Fetch.TablePrefix + "board.BoardType as boardname, " + Fetch.TablePrefix + "board.BoardMaster as admins, " + Fetch.TablePrefix + "topic.Child as replies from " + Fetch.TablePrefix + "topic inner join " + Fetch.TablePrefix + "board on " + Fetch.TablePrefix + "topic.boardid = " + Fetch.TablePrefix + "board.boardid where " + Fetch.TablePrefix + "topic.topicid in (" + _topicid + ") and " + Fetch.TablePrefix + "topic.isdelete=0";
			boardid = 0;
			DataTable dt = new DataTable();
			dt = conn.GetDataTable(sql);
			// Every row must share one board; the first board id is kept, and any later row with a
			// different id prompts. For example, topics 3 and 7 both in board 5 with Child 2 and 4
			// give mBid "5" and EffectReplies "6".
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				DataRow dr = dt.Rows[i];
				if (boardid == 0)
				{
					boardid = (int)dr["boardid"];
				}
				if (boardid_key != (int)dr["boardid"])
				{
					if (boardid_key != -1)
					{
						Prompt("多个主题来源不属于同一版面，使权限分配紊乱，因此操作已被取消。");
					}
					boardid_key = (int)dr["boardid"];
					mBid = dr["boardid"].ToString();
					mTid = _topicid;

				}
				replies = replies + (int)dr["replies"];
			}

			dt.Dispose();
			mEffectReplies = replies.ToString();
			_TplHeader_.HtmlTitle = "删除主题或帖子";
			_TplNav_.Visible = true;
			// With no matching rows boardid stays 0, so no board navigation is built and mBid
			// keeps the posted value.
			if (boardid > 0)
			{
				InitBoardNavBy(boardid, true);
			}
			_TplNav_.Add("删除主题或帖子", null);
		}

		private void DeleteTopic()
		{
			if (mTid == "")
			{
				Prompt("没有指定要删除的主题！");
			}
			if (!Text.IsNumberList(mTid))
			{
				Prompt("对不起，地址栏参数错误，请不要私自篡改！");
			}

			// Flags the topics as deleted; rows counts only those that were still live, so a
			// repeated post changes nothing and returns here without a prompt.
			int rows = conn.Execute("update " + Fetch.TablePrefix + "topic set isdelete=1  where isdelete=0 and topicid in (" + mTid + ")");//直接删除
			if (rows == 0)
			{
				return;
			}
			string today_num = string.Empty;
			if (conn.Provider == DbProviderEnum.SQLSERVER)
			{
				today_num = conn.GetScalar("SELECT count(1) from " + Fetch.TablePrefix + "topic where CONVERT(char(10), dateandtime, 10)=CONVERT(char(10), GETDATE(), 10) and  topicid in (" + mTid + ")").ToString();
			}
			else if (conn.Provider == DbProviderEnum.ACCESS)
			{
				today_num = conn.GetScalar("SELECT count(1) from " + Fetch.TablePrefix + "topic where DateValue(dateandtime) = DateValue(now()) and  topicid in (" + mTid + ")").ToString();
			}

			// Re-reads the rows without the isdelete filter, because they were just flagged.
			// Ordering by author keeps each author's topics adjacent, which the grouping at the
			// end of the loop needs.
			DataTable dttopic = conn.GetDataTable("select PostTable, topicid, PostUserName, PostUserName as name, title, class_label, boardid, Child as replies from " + Fetch.TablePrefix + "topic where topicid in (" + SqlEncode(mTid) + ") order by PostUserName asc");//从已删除的主题里去UserName
			string username = string.Empty;
			string deltopic = string.Empty;
			int Post_Num = 0;
			int Reply_Num = 0;
			int reply_today = 0;
			foreach (DataRow dr in dttopic.Rows)
			{
				Int32 topicid = Int32.Parse(dr["topicid"].ToString());
				string postTable = dr["PostTable"].ToString();
				if (conn.Provider == DbProviderEnum.ACCESS)
				{
					// Counts the replies posted today in each topic's own post table by comparing
					// dates only, and sums them over all topics into reply_today.
					reply_today = reply_today + int.Parse(conn.GetScalar("select count(*) from " + postTable + " where FORMAT(DateAndTime, 'yyyy-mm-dd')=FORMAT(Now(), 'yyyy-mm-dd') and rootid=" + topicid).ToString());
				}
				else
				{
					reply_today = reply_today + int.Parse(conn.GetScalar("select count(*) from " + postTable + " where CONVERT(char(10), DateAndTime, 10) = CONVERT(char(10),  GETDATE(), 10) and rootid=" + topicid).ToString());
				}
				deltopic = dr["title"].ToString();
				// The points rule runs once per topic, with the author's limits loaded for that
				// topic's board.
				if (deduct)
				{
					//删除主题扣除分数
					User postUser = new User((string)dr["PostUserName"], conn);
					postUser.InitUserLimit(uint.Parse(dr["boardid"].ToString()));//应该是发表帖子的版面权限ID
					//扣除主题积分
					UserHandler.CalculateExtExperience(Kernel.Action.DeleteTopic, postUser, conn, postUser.UserBaseStrategy);
				}
				// Each class_label from 0 to 6 lowers its own per-category counter on the board by
				// one, never below zero; any other label leaves the category counters unchanged.
				switch (dr["class_label"].ToString())
				{
					case "0":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_common=IIF(topicnum_common<=0, 0, topicnum_common-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_common=(CASE WHEN topicnum_common<=0 THEN 0 ELSE topicnum_common-1 END) where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
					case "1":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_vote=IIF(topicnum_vote<=0, 0, topicnum_vote-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_vote=(CASE WHEN topicnum_vote<=0 THEN 0 ELSE topicnum_vote-1 END) where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
					case "2":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_activity_convene=IIF(topicnum_activity_convene<=0, 0, topicnum_activity_convene-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_activity_convene=(CASE WHEN topicnum_activity_convene<=0 THEN 0 ELSE topicnum_activity_convene-1 END)  where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
					case "3":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_merchandise=IIF(topicnum_merchandise<=0, 0, topicnum_merchandise-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_merchandise=(CASE WHEN topicnum_merchandise<=0 THEN 0 ELSE topicnum_merchandise-1 END)  where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
					case "4":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_reward=IIF(topicnum_reward<=0, 0, topicnum_reward-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_reward=(CASE WHEN topicnum_reward<=0 THEN 0 ELSE topicnum_reward-1 END)  where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
					case "5":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_video=IIF(topicnum_video<=0, 0, topicnum_video-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_video=(CASE WHEN topicnum_video<=0 THEN 0 ELSE topicnum_video-1 END) where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
					case "6":
						if (conn.Provider == DbProviderEnum.ACCESS)
							conn.Execute("update " + Fetch.TablePrefix + "board  set  topicnum_pk=IIF(topicnum_pk<=0, 0, topicnum_pk-1) where boardid=" + int.Parse(dr["boardid"].ToString()));
						else
							conn.Execute("update " + Fetch.TablePrefix + "board set topicnum_pk=(CASE WHEN topicnum_pk<=0 THEN 0 ELSE topicnum_pk-1 END) where boardid=" + int.Parse(dr["boardid"].ToString()));
						break;
				}
				// Run-length grouping over the sorted rows: when the author changes, the previous
				// author's totals are flushed. For authors A, A, B, A is flushed with 2 topics
				// when B is reached, and B is flushed after the loop.
				if (username == (string)dr["name"])
				{
					Post_Num = Post_Num + 1;
					Reply_Num = Reply_Num + (int)dr["replies"];
				}
				else
				{
					if (username != "")
						CountDeletedTopics(username, Post_Num, Reply_Num);
					username = (string)dr["name"];
					Post_Num = 1;
					Reply_Num = (int)dr["replies"];
				}
				// Each deleted topic sends its author the posted reason, with the title flattened
				// to one line and cut to 30 characters.
				SendMessage(username, user.Name, "删除主题“" + Left(deltopic.Replace("\r", "").Replace("\n", " "), 30, false) + "”的理由", Left(mReason, 1000, false));
			}
			if (username != "")
				CountDeletedTopics(username, Post_Num, Reply_Num);
			// deltopic holds the last row's title, so the log names one topic plus the total
			// count.
			if (Fetch.Post("deduct") == "1")
			{
				//记录扣分日志
				UtilityHandler.InsertLog("删除《" + Left(deltopic, 30, false) + "》等" + rows + "个主题，同时扣除金钱、积分及相关扩展积分", user.Name, (int)WriteLogType.拒绝, conn, "password", user.UserID, int.Parse(mBid));
			}

			// Defaults used when the board has no live topic left: id 0, empty title and user, and
			// the current time.
			string[] topic = new string[4] { "0", "", "", DateTime.Now.ToString() };
			IDataReader rs = conn.GetReader("select top 1 topicid as id, title, lastreplyuser, LastPostTime as lastreplytime, PostUserName as name from " + Fetch.TablePrefix + "topic where boardid=" + int.Parse(mBid) + " and isdelete=0 order by LastPostTime desc");
			if (rs.Read())//如果板里还有帖子则取：lasttopicid lasttopictitle lasttopicuser lasttopictime
			{
				topic[0] = (((IDataRecord)rs)[0]).ToString();
				topic[1] = (((IDataRecord)rs)[1]).ToString();
				topic[2] = (((IDataRecord)rs)[2]).ToString();
				topic[3] = (((IDataRecord)rs)[3]).ToString();
				// A topic without any reply user shows its own poster instead.
				if ((topic[2] == null) || (topic[2] == String.Empty))
				{
					topic[2] = (((IDataRecord)rs)[4]).ToString();
				}
			}
			rs.Close();
			// Each board counter drops by its total, or goes to zero if it is smaller than the
			// amount. For example, TopicNum 2 with rows 3 becomes 0 instead of -1.
			if (conn.Provider == DbProviderEnum.ACCESS)
				conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=IIF(todaynum<=0 OR todaynum<" + reply_today + ", 0, todaynum-" + reply_today + "), TopicNum=IIF(TopicNum<=0 OR TopicNum<" + rows + ", 0, TopicNum-" + rows + "), PostNum=IIF(PostNum<=0 OR PostNum<" + SqlEncode(mEffectReplies) + ", 0, PostNum-" + SqlEncode(mEffectReplies) + ") where boardid=" + int.Parse(mBid));
			else
				conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=(CASE WHEN todaynum<=0 OR todaynum<" + reply_today + " THEN 0 ELSE todaynum-" + reply_today + " END), TopicNum=(CASE WHEN TopicNum<=0 OR TopicNum<" + rows + " THEN 0 ELSE TopicNum-" + rows + " END), PostNum=(CASE WHEN PostNum<=0 OR PostNum<" + SqlEncode(mEffectReplies) + " THEN 0 ELSE PostNum-" + SqlEncode(mEffectReplies) + " END) where boardid=" + int.Parse(mBid));
			conn.Execute("update " + Fetch.TablePrefix + "board set lasttopicid=" + int.Parse(topic[0]) + ", lasttopictitle='" + SqlEncode(topic[1]) + "', lasttopicuser='" + SqlEncode(topic[2]) + "', lasttopictime='" + SqlEncode(topic[3]) + "' where boardid=" + int.Parse(mBid));//修改版面最新主题信息.

			// Site totals are lowered by the removed replies and topics, and the cached board list
			// and topped topics are removed after the counts change.
			StatisticHandler.Calculate("Replies", -int.Parse(mEffectReplies));//统计总回帖数
			StatisticHandler.Calculate("Topics", -rows);//统计总主题
			Caching.Remove("Index_BoardList");
			Caching.Remove("ToppedTopics");
			StatisticHandler.Calculate("Replies", -1);//统计回帖数
			StatisticHandler.AddToday("TodayTopics", -reply_today);//统计今日发帖数

			UtilityHandler.InsertLog("删除《" + Left(deltopic, 40, false) + "》等" + rows + "个主题及相关" + mEffectReplies + "个回帖被删除。", user.Name, (int)WriteLogType.删除, conn, "password", user.UserID, int.Parse(mBid));
			// Turns the comma list into ids for the topic index update, so "12,15" becomes {12,
			// 15}.
			if (Text.IsNumberList(mTid))
			{
				string[] ss = mTid.Split(',');//不为空
				if (ss != null && ss.Length > 0)
				{
					uint[] arr = new uint[ss.Length];
					for (int i = 0; i < arr.Length && i < ss.Length; i++)
					{
						arr[i] = uint.Parse(ss[i]);
					}
					TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, arr);
				}
			}
			Prompt("操作完毕，" + rows + "个主题及相关" + mEffectReplies + "个回帖被删除。"
				, "操作完毕", "返回所属版面帖子列表," + Rewrite("board.aspx?boardid=" + mBid, "board-" + mBid + Extension)
				, Rewrite("board.aspx?boardid=" + mBid, "board-" + mBid + Extension), false);

		}

		/// <summary>
		/// 一位作者被删的主题计入 UserDel; 勾选扣分时同时扣除积分与金钱
		/// </summary>
		private void CountDeletedTopics(string name, int topicNum, int replyNum)
		{
			// Every author's UserDel grows by their deleted topic count. The points change below
			// runs only when deduct was posted.
			conn.Execute("update " + Fetch.TablePrefix + "user set UserDel=UserDel+" + topicNum.ToString() + " where UserName = '" + SqlEncode(name) + "'");
			if (Fetch.Post("deduct") != "1")
				return;
			// Expects the user to exist with a group; with no row, Rows[0] throws.
			DataTable dtguser = conn.GetDataTable("select g.exp_strategy from " + Fetch.TablePrefix + "user as u Inner Join " + Fetch.TablePrefix + "usergroups as g on u.usergroupid=g.id where u.UserName='" + SqlEncode(name) + "'");
			string[] Strategy = dtguser.Rows[0]["exp_strategy"].ToString().Split(';');
			// Fields 25 and 37 (once per reply) of the semicolon list change UserEP, and field 26
			// (once per reply) changes UserMoney, all by addition. If these fields held -5, -1 and
			// -2 with replyNum 4, UserEP would change by -9 and UserMoney by -8.
			int chaExperience = int.Parse(Strategy[25]) + int.Parse(Strategy[37]) * replyNum;
			int chaMoney = int.Parse(Strategy[26]) * replyNum;
			conn.Execute("update " + Fetch.TablePrefix + "user set UserEP=UserEP+" + chaExperience + ", UserMoney=UserMoney+" + chaMoney + " where UserName = '" + SqlEncode(name) + "'");
		}

		private void DeleteReply()
		{
			string PostTable = null;
			if (Text.IsNumeric(_topicid))
			{
				PostTable = (string)(conn.GetScalar("SELECT posttable FROM " + Fetch.TablePrefix + "topic WHERE topicid=@TopicId"
					, conn.CreateParameter("@TopicId", System.Data.DbType.Int32, _topicid)));
			}

			if (PostTable == null || PostTable.Length == 0) PostTable = Property.CurrentPostTable;
			// Starts one year back, so unless a post row supplies its real date, the today check
			// below does not match.
			DateTime DateTime = DateTime.Now;
			DateTime = DateTime.AddDays(-365);
			// The reply must belong to mTid; otherwise no row comes back and the page prompts.
			DataTable dt = conn.GetDataTable("select UserName as name,Body as content, boardid, DateAndTime from " + PostTable + " where AnnounceID=" + int.Parse(_replyid) + " and RootID=" + int.Parse(mTid));
			if (dt.Rows.Count == 0) Prompt("数据不存在。");
			string content = "";
			string userName = "";
			if (dt.Rows.Count > 0)
			{ content = dt.Rows[0]["content"].ToString(); userName = (string)dt.Rows[0]["name"]; DateTime = DateTime.Parse(dt.Rows[0]["DateAndTime"].ToString()); }
			// The reply is soft-deleted by setting LockTopic, which also removes it from the
			// last-reply lookups below.
			conn.Execute("update " + PostTable + " set LockTopic=1 where AnnounceID=" + int.Parse(_replyid));
			new pkpost().DeletePostDeal(conn, user, int.Parse(_topicid), int.Parse(_replyid));//处理PK贴
			// todaynum and PostNum each drop by one, clamped at zero.
			if (conn.Provider == DbProviderEnum.ACCESS)
				conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=IIF(todaynum<=0, 0, todaynum-1), PostNum=IIF(PostNum<=0, 0, PostNum-1) where boardid=" + int.Parse(mBid));
			else
				conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=(CASE WHEN todaynum<=0 THEN 0 ELSE todaynum-1 END), PostNum=(CASE WHEN PostNum<=0 THEN 0 ELSE PostNum-1 END) where boardid=" + int.Parse(mBid));

			// The topic's Child count drops and its last reply user is taken from the newest
			// unlocked post. On SQL Server this is a subquery in the same update; other providers
			// read the name first and then write it.
			if (conn.Provider == DbProviderEnum.SQLSERVER)
			{
				conn.Execute("update " + Fetch.TablePrefix + "topic set child=(CASE WHEN child>0 THEN child-1 ELSE 0 END), lastreplyuser=(select top 1 username from " + SqlEncode(PostTable) + " where rootid=" + int.Parse(mTid) + " and locktopic=0 and boardid>0 order by announceid desc) where topicid=" + int.Parse(mTid));
			}
			else
			{
				string UserNameNode = (conn.GetScalar("select top 1 UserName from " + PostTable + " where RootID=" + int.Parse(mTid) + " and LockTopic=0 order by AnnounceID desc")).ToString();
				conn.Execute("update " + Fetch.TablePrefix + "topic set child=IIF(child<=0, 0, child-1), lastreplyuser='" + SqlEncode(UserNameNode) + "' where topicid=" + int.Parse(mTid));
			}
			// UserDel is raised here for every reply deletion; the deduct block below lowers it
			// again.
			conn.Execute("update " + Fetch.TablePrefix + "user  set UserDel=UserDel+1 where UserName='" + SqlEncode(userName) + "'");
			if (deduct)
			{
				//删除帖扣除用户相关分数
				User postUser = new User(userName, conn);
				postUser.InitUserLimit(uint.Parse(dt.Rows[0]["boardid"].ToString()));//应该是发表帖子的版面权限ID
				UserHandler.CalculateExtExperience(Kernel.Action.DeleteReply, postUser, conn, postUser.UserBaseStrategy);
				UtilityHandler.InsertLog("删除回帖“" + Left(content.Replace("\r", "").Replace("\n", " "), 30, false) + "”，同时扣除金钱、积分及相关扩展积分", user.Name, (int)WriteLogType.拒绝, conn, "password", user.UserID, int.Parse(mBid));
			}
			//处理论坛总计数据
			StatisticHandler.Calculate("Replies", -1);//统计总回帖数	
			// Both dates are formatted with the same pattern, so the strings match only when the
			// post was made on the current calendar date.
			string a = DateTime.ToString("yyy-M-dd");
			DateTime = DateTime.Now;
			if (a == DateTime.ToString("yyy-M-dd"))
			{
				StatisticHandler.Calculate("TodayTopics", -1);//统计当天回复帖子数，如果删除帖子时间是当天
			}
			UtilityHandler.InsertLog("删除回帖“" + Left(content.Replace("\r", "").Replace("\n", " "), 44, false) + "”", user.Name, (int)WriteLogType.删除, conn, "password", user.UserID, int.Parse(mBid));
			SendMessage(userName, user.Name, "删除回帖“" + Left(content.Replace("\r", "").Replace("\n", " "), 30, false) + "”的理由", Left(mReason, 1000, false));
			// With deduct posted, this undoes the UserDel increment and adds field 37 to UserEP
			// and field 26 to UserMoney once, with no per-reply multiplier.
			if (Fetch.Post("deduct") == "1")
			{
				DataTable dtguser = conn.GetDataTable("select g.exp_strategy from " + Fetch.TablePrefix + "user as u Inner Join " + Fetch.TablePrefix + "usergroups as g on u.usergroupid=g.id where u.UserName='" + SqlEncode(userName) + "'");
				//扣除积分（金钱）						
				string[] Strategy = dtguser.Rows[0]["exp_strategy"].ToString().Split(';');
				int chaDel = int.Parse(Strategy[37]);
				int chaMoney = int.Parse(Strategy[26]);
				conn.Execute("update " + Fetch.TablePrefix + "user set  UserDel=UserDel-1 , UserEP=UserEP+" + chaDel + ", UserMoney=UserMoney+" + chaMoney + " where UserName = '" + SqlEncode(userName) + "'");
			}
			// Here mTid is the single root topic id, so the index update gets one id.
			if (Text.IsNumberList(mTid))
			{
				string[] ss = mTid.Split(',');//不为空
				if (ss != null && ss.Length > 0)
				{
					uint[] arr = new uint[ss.Length];
					for (int i = 0; i < arr.Length && i < ss.Length; i++)
					{
						arr[i] = uint.Parse(ss[i]);
					}
					TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, arr);
				}
			}
			Prompt("操作完毕，已经成功删除了这个帖子。"
				, "操作完毕", "返回刚才的主题," + Rewrite("topic.aspx?topicid=" + mTid, "topic-" + mTid + Extension)
				+ "|返回所属版面帖子列表," + Rewrite("board.aspx?boardid=" + mBid, "board-" + mBid + Extension)
				, Rewrite("topic.aspx?topicid=" + mTid, "topic-" + mTid + Extension), false);

		}

		private void Delete()
		{
			// The permission check uses Bid from the posted form, which the token check has
			// already tied to the first pass's values.
			if (_action == "deletetopic")
			{
				user.GetUserLimit(uint.Parse(Bid), (int)Limits.删除主题);
				DeleteTopic();
				return;
			}

			if (_action == "deletereply")
			{
				user.GetUserLimit(uint.Parse(Bid), (int)Limits.删除回帖);
				DeleteReply();
				return;
			}

			Prompt("没有指定操作。");
		}

		/// <summary>
		/// A fixed prefix followed by board id, topic ids and reply total is hashed. Any change to
		/// one of the three posted values gives a different token, so the confirm post must return
		/// them exactly as the first pass produced them.
		/// </summary>
		private string GenerateHiddenInputToken()
		{
			string ss = "TOKEN_SALT_PLACEHOLDER";
			ss = ss + mBid;
			ss = ss + mTid;
			ss = ss + mEffectReplies;
			return Galraria.Utils.Text.GenerateToken(ss);
		}

		private void CheckHiddenInputToken()
		{
			string pureToken = GenerateHiddenInputToken();
			// On a mismatch the page prompts; Page_Load calls this before Delete.
			if (pureToken != mToken)
			{
				Prompt("请勿非法篡改HTML隐藏表单控件 !");
			}
		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// ShowClue runs on both passes so the confirmation text is always set.
			ShowClue();
			// Without do_action=1 the request only prepares the confirmation data and token, and
			// nothing is deleted.
			if ("1" != Post("do_action"))
			{
				GetData();
				mToken = GenerateHiddenInputToken();
			}
			else
			{
				mReason = Post("reason");
				CheckHiddenInputToken();
				Delete();
			}
			Finish();
		}

		private void SendMessage(string recipient, string sender, string title, string content)//发送短信息
		{
			// No message is sent when the reason is empty, when the author is the moderator, or
			// when the recipient is missing, deleted or locked.
			if (content.Length < 1) return;
			if (recipient == sender) return;//如果收件人和发件人是同一个人则不发送
			string sql = "select count(*) from " + Fetch.TablePrefix + "user where username='" + SqlEncode(recipient) + "' and isdelete=0 and LockUser=0";
			int i = (int)conn.GetScalar(sql);
			if (i == 0) return;//如果收件人不存在则不发送
			sql = "insert into " + Fetch.TablePrefix + "message (title, content, sender, incept) values ('"
			   + SqlEncode(title) + "', '" + SqlEncode(content) + "', '" + Utils.Text.SqlEncode(sender) + "', '" + SqlEncode(recipient) + "')";
			conn.Execute(sql);
			// The cached recipient list is removed after every inserted message.
			Caching.Remove("NewMessageRecipients");
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
			// The hidden form values are read here, after base.OnInit and before Page_Load, so the
			// token check compares posted values, not ones recomputed by GetData.
			mBid = Post("bid");
			mTid = Post("tid");
			mEffectReplies = Post("effectreplies");
			mToken = Post("token");
		}

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
	}
}
