/*
 * An admin page that finds topics and replies matching a date range, comma-separated keywords and
 * user names, shows how many were found, then soft-deletes them on confirmation. It also serves a
 * batched topic-index rebuild on GET requests. BuildCondition fills _filter, and SearchTopic and
 * SearchReply run it against the topic and post tables, storing the found IDs in hidden fields so
 * they survive the postback. onok then has DeleteTopic and DeleteReply read those fields, adjust
 * board, topic and user counters, and mark rows deleted, before updating site statistics, cache
 * and the admin log.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 批量删除。
	/// </summary>
	public class admin_batch_delete : AdminMain
	{
		protected HtmlInputText time1;
		protected HtmlInputText time2;
		protected HtmlInputHidden topicids;
		protected HtmlInputHidden replyids;
		protected TextBox users;
		protected TextBox keywords;
		protected CheckBox subExperience;
		protected CheckBox subMoney;
		protected Panel searchPanel;
		protected Panel confirmPanel;
		protected Span confirmMessage;

		/// <summary>
		/// A SQL WHERE fragment written with the placeholder columns [name] and [content], which
		/// each search rewrites to its own table's column names.
		/// </summary>
		private string _filter;
		private bool deduct;

		public admin_batch_delete()
		{
			// Read from the posted "deduct" field when the page is constructed; only the value "1"
			// turns on experience and wealth deduction.
			deduct = Post("deduct") == "1"; //是否扣除经验财富。
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack)
			{
				init();
				// The rebuild runs only on a first (non-postback) request whose HtmlAction equals
				// "rebuildindex", compared without regard to case.
				if(HttpContext.Current.Request["HtmlAction"]!=null&&HttpContext.Current.Request["HtmlAction"].ToLower()=="rebuildindex")
				{
					RebuildTopicIndex();
				}
			}
		}
		
		/// <summary>
		/// Handles one batch of 300 topics per request, so the caller must send Total and Next back
		/// each time. It answers "ERR" when a batch finds no rows, "OK" when finished, and
		/// otherwise "next/total(...),next,total,seconds".
		/// </summary>
		protected void RebuildTopicIndex()
		{
			DateTime mStart = DateTime.Now;
			// A missing Total becomes -1, which triggers the count query below; a non-numeric
			// value makes int.Parse throw.
			int mTotal=HttpContext.Current.Request["Total"]==null?-1:int.Parse(HttpContext.Current.Request["Total"].ToString());
			int mNext=HttpContext.Current.Request["Next"]==null?0:int.Parse(HttpContext.Current.Request["Next"].ToString());
			if(-1==mTotal)
			{
				mTotal=(int)conn.GetScalar("SELECT count(*) FROM "+Utils.Fetch.TablePrefix+"Topic where isdelete=0");
			}
			int mPerNum=300;	//每批次300条
			string sql="";
			if(0==mNext)
			{
				sql="select top "+mPerNum.ToString()+" topicid from "+Utils.Fetch.TablePrefix+"topic where isdelete=0 order by topicid desc";
			}
			else
			{
				// Pages by excluding the first mNext IDs in descending order. For example,
				// Next=300 skips the newest 300 topics and takes the following 300.
				sql="select top "+mPerNum.ToString()+" topicid from "+Utils.Fetch.TablePrefix+"topic where isdelete=0 and topicid not in (select top "+mNext.ToString()+" topicid from "+Utils.Fetch.TablePrefix+"topic where isdelete=0 order by topicid desc) order by topicid desc";
			}
			uint[] arr=null;
			DataTable dt=conn.GetDataTable(sql);
			int j=dt.Rows.Count;
			if(j>0)
			{
				arr=new uint[j];
				for(int i=0;i<j;i++)
				{
					arr[i]=uint.Parse(dt.Rows[i]["topicid"].ToString());
				}
			}
			else
			{
				HttpContext.Current.Response.Write("ERR");
				HttpContext.Current.Response.End();		//发送结果
			}
			Entity.TopicIndexManager.UpdateIndex(conn,Utils.Fetch.TablePrefix,arr);
			//----->更新完毕
			mNext+=mPerNum;
			string info=mNext.ToString()+"/"+mTotal.ToString()+"(已完成/总记录数),"+mNext.ToString()+","+mTotal.ToString();
			if(mNext>=mTotal)
			{
				HttpContext.Current.Response.Write("OK");
				HttpContext.Current.Response.End();		//发送结果
			}
			else
			{
				DateTime mEnd=DateTime.Now;
				TimeSpan  ts=mEnd.Subtract(mStart);
				HttpContext.Current.Response.Write(info+","+ts.TotalSeconds.ToString());
				HttpContext.Current.Response.End();		//发送结果
			}
		}

		/// <summary>
		/// Runs the search only to count and remember IDs; nothing is deleted until onok. The
		/// confirm panel is set up after the Alert call in any case.
		/// </summary>
		protected void ondelete(object sender, System.EventArgs e)
		{
			BuildCondition();
			int n = SearchTopic();
			int m = SearchReply();

			if (n + m == 0)
			{
				Alert("没有找到任何符合条件的主题和回帖！");
			}

			confirmMessage.Text = "找到符合条件的 " + n + " 个主题和 " + m + " 个回帖.";
			this.searchPanel.Visible = false;
			confirmPanel.Visible = true;
		}

		protected void onok(object sender, System.EventArgs e)
		{
			// Both methods depend on the ID lists that ondelete left in the hidden fields.
			int n = DeleteTopic();
			int m = DeleteReply();
			// Passed as negative deltas, so site totals shrink by the number of rows actually
			// marked deleted.
			StatisticHandler.Calculate("Replies", 0-m);
			StatisticHandler.Calculate("Topics", 0-n);
			// Drops the cached board list and topped topics so they are rebuilt without the
			// deleted posts.
			Caching.Remove("Index_BoardList");
			Caching.Remove("ToppedTopics");
			UtilityHandler.InsertLog("已经删除" + n + "个主题," + m + "个回帖", user.Name, 1, conn, "password", user.UserID, 0);
			Alert("已经删除" + n + "个主题," + m + "个回帖", "admin_batch_delete.aspx");
		}

		protected void oncancel(object sender, System.EventArgs e)
		{
			// Cleared because SearchTopic and SearchReply append to whatever these fields already
			// hold.
			this.topicids.Value="";
			this.replyids.Value="";
			searchPanel.Visible = true;
			confirmPanel.Visible = false;
		}

		private void init()
		{
			// The default range covers the last seven days up to today.
			this.time1.Value = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd");
			this.time2.Value = DateTime.Now.ToString("yyyy-MM-dd");
		}

		private void BuildCondition()
		{
			#region Time
			DateTime time1=DateTime.Now,time2=DateTime.Now;
			try
			{
				time1 =DateTime.Parse(this.time1.Value);
				// Adding one day makes the whole end day count. If parsing fails, each variable
				// keeps the value it had at that point, starting from the current time.
				time2 =DateTime.Parse(this.time2.Value).AddDays(1);
			}
			catch
			{
				Alert("请正确填写时间格式！");
			}
			#endregion

			#region Build keyword condition
			// Empty entries are skipped, and the remaining entries are ORed together. For example,
			// "a,,b" gives "[content] like '%a%'or [content] like '%b%'".
			string[] keywordArr = keywords.Text.Split(',');
			string keywordCondition = "";
			for(int i=0;i<keywordArr.Length;i++)
			{
				if(keywordArr[i]!=null && keywordArr[i]!= string.Empty)
				{
					if(keywordCondition=="")
					{
						keywordCondition = "[content] like '%" + SqlEncode(keywordArr[i]) + "%'";
					}
					else
					{
						keywordCondition = keywordCondition + "or [content] like '%" + SqlEncode(keywordArr[i]) + "%'";
					}
				}
			}
			#endregion

			#region Build user name condition
			// Built like the keyword condition, but each name must match exactly.
			string[] userArr = users.Text.Split(',');
			string userCondition = "";
			for(int i=0;i<userArr.Length;i++)
			{
				if(userArr[i]!=null && userArr[i]!= string.Empty)
				{
					if(userCondition=="")
					{
						userCondition = "[name]='" + SqlEncode(userArr[i]) + "'";
					}
					else
					{
						userCondition = userCondition + "or [name]='" + SqlEncode(userArr[i]) + "'";
					}
				}
			}
			#endregion

			// BETWEEN includes both ends. Empty keyword or user input adds no condition, leaving
			// only the date range.
			_filter = string.Format("(DateAndTime BETWEEN {0} AND {1})",conn.DbDateVar(time1.ToString("yyyy-MM-dd")),conn.DbDateVar(time2.ToString("yyyy-MM-dd")));
			_filter += keywordCondition == "" ? "" : " AND (" + keywordCondition + ")";
			_filter += userCondition == "" ? "" : " AND (" + userCondition + ")";
		}

		private int SearchTopic()
		{
			// The topic table's author column is PostUserName, and only topics with isdelete=0 are
			// searched.
			DataTable dtSearch = conn.GetDataTable("select TopicID from "+Utils.Fetch.TablePrefix+"topic where isdelete=0 and " + _filter.Replace("[name]","PostUserName"));

			for (int i = 0; i < dtSearch.Rows.Count; i++)
			{
				if (topicids.Value == "")
				{
					topicids.Value = dtSearch.Rows[i]["TopicID"].ToString();
				}
				else
				{
					topicids.Value = topicids.Value + "," + dtSearch.Rows[i]["TopicID"].ToString();
				}
			}

			return dtSearch.Rows.Count;
		}

		private int SearchReply()
		{
			// Replies come from the current post table, where LockTopic=0 means not yet deleted
			// and the body column is Body.
			DataTable dtSearch = conn.GetDataTable("select AnnounceID from " + Galraria.bbs.Kernel.Property.CurrentPostTable + " where LockTopic=0 and " + _filter.Replace("[name]","UserName").Replace("[content]","Body"));

			for (int i = 0; i < dtSearch.Rows.Count; i++)
			{
				if (replyids.Value == "")
				{
					replyids.Value = dtSearch.Rows[i]["AnnounceID"].ToString();
				}
				else
				{
					replyids.Value = replyids.Value + "," + dtSearch.Rows[i]["AnnounceID"].ToString();
				}
			}

			return dtSearch.Rows.Count;
		}

		/// <summary>
		/// Strips quotes and any single leading or trailing comma, then groups rows by RootID so
		/// each topic's Child count is decremented once. For example, RootIDs 5,5,8 give Child-2 on
		/// topic 5 inside the loop and Child-1 on topic 8 after it.
		/// </summary>
		private int DeleteReply()
		{
			// Check valid
			if (replyids.Value == "" || !Galraria.Utils.Text.IsNumberList(replyids.Value))
			{
				return 0;
			}

			string ids=replyids.Value;
			ids=ids.Replace("'","");
			// The check above guarantees a non-empty string here.
			if(ids[0]==',')
			{
				ids=ids.Remove(0,1);
			}
			if(ids[ids.Length-1]==',')
			{
				ids = ids.Remove(ids.Length-1,1);
			}
			// Ordering by RootID keeps replies to the same topic adjacent, which the grouping loop
			// depends on.
			DataTable dt = conn.GetDataTable("select boardid, AnnounceID,RootID,UserName from " 
				+ Galraria.bbs.Kernel.Property.CurrentPostTable 
				+ " where LockTopic=0 and AnnounceID in(" 
				+ ids + ") order by RootID, UserName");
			// -1 means no group has started yet. n counts the replies in the current group.
			int ro = -1;
			int n = 0;

			foreach (DataRow dr in dt.Rows)
			{
				if (ro == (int)dr["RootID"])
				{
					n++;
				}
				else
				{
					// Update last root topic child
					if (ro != -1)
					{
						conn.Execute("update " + Utils.Fetch.TablePrefix + "topic set Child = Child-" + n
							+ " where TopicID = " + ro);
					}
					ro = (int)dr["RootID"];
					n = 1;
				}

				// Update user delete
				conn.Execute("update " + Utils.Fetch.TablePrefix + "user set UserDel=UserDel+1 where UserName = '" + Galraria.Utils.Text.SqlEncode((string)dr["UserName"]) + "'");
				// 相应的扣除经验数和财富。
				if (deduct)
				{
					// Each row builds its own strategy for the author's role in that board and
					// reloads the user before applying the DeleteReply action.
					groupstrategy _gs=new groupstrategy();
					User _user=new User((string)dr["UserName"],conn);
					_gs.InitUserRole(conn,uint.Parse(dr["boardid"].ToString()),(uint)_user.RoleId,(uint)_user.UserID,_user.Experience);
					if(_gs.UserRole_exp_strategy==null|| _gs.UserRole_exp_strategy==null)
					{
						UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
					}
					Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.DeleteReply, _user,conn,_gs);
				}
			}

			// Update last root topic child
			conn.Execute("update " + Utils.Fetch.TablePrefix + "topic set Child=Child-" + n + " where TopicID = " + ro);

			// Mark topic delete
			return conn.Execute("update " + Galraria.bbs.Kernel.Property.CurrentPostTable 
				+ " set LockTopic=1 where LockTopic=0 and AnnounceID in(" 
				+ ids + ")");
		}
		/// <summary>
		/// Groups rows by boardid and subtracts each board's topic count and summed Child replies
		/// in one update. For example, two topics in one board with Child 2 and 4 give TopicNum-2
		/// and PostNum-6.
		/// </summary>
		private int DeleteTopic()
		{

			// Check valid
			if (topicids.Value == "")
			{
				return 0;
			}
			// A non-numeric ID list shows a prompt, and nothing is deleted.
			if (!Galraria.Utils.Text.IsNumberList(topicids.Value))
			{
				UtilityHandler.Prompt("对不起，地址栏参数错误，请不要私自篡改！");
				return 0;
			}

			// Ordering by boardid keeps each board's topics adjacent for the grouping below.
			DataTable dt = conn.GetDataTable("select boardid, TopicID, PostUserName, Child from " 
				+ Galraria.Utils.Fetch.TablePrefix + "topic where LockTopic=0 and TopicID in(" 
				+ Galraria.Utils.Text.SqlEncode(topicids.Value) + ") order by boardid asc, PostUserName asc");
			int bid = -1;
			int tn = 0;	//主题数
			int pn = 0;	//回复数

			foreach (DataRow dr in dt.Rows)
			{
				if (bid == (int)dr["boardid"])
				{
					tn++;
					pn += (int)dr["Child"];
				}
				else
				{
					if (bid != -1)
					{
						// Update board statistic
						conn.Execute("update "+Utils.Fetch.TablePrefix+"board set TopicNum=TopicNum-" 
							+ tn.ToString() 
							+ ", PostNum=PostNum-" 
							+ pn 
							+ " where boardid = " 
							+ bid);
						// Recomputes the finished board's last-topic fields from its topics that
						// have isdelete=0.
						UpdateBoard(bid);
					}

					bid =(int)dr["boardid"];
					tn = 1;
					pn = (int)dr["Child"];
				}

				// Update user delete
				conn.Execute("update "+Utils.Fetch.TablePrefix+"user set UserDel=UserDel+1 where UserName = '" 
					+ SqlEncode((string)dr["PostUserName"]) + "'");
				// 相应的扣除经验数和财富。
				if (deduct)
				{
					groupstrategy _gs=new groupstrategy();
					User _user=new User((string)dr["PostUserName"],conn);
					_gs.InitUserRole(conn,uint.Parse(dr["boardid"].ToString()),(uint)_user.RoleId,(uint)_user.UserID,_user.Experience);
					if(_gs.UserRole_exp_strategy==null|| _gs.UserRole_exp_strategy==null)
					{
						UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
					}
					Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.DeleteTopic, _user,conn,_gs);
				}
			}

			// Update last board statistic
			conn.Execute("update "+Utils.Fetch.TablePrefix+"board set TopicNum=TopicNum-" 
				+ tn 
				+ ", PostNum=PostNum-" 
				+ pn 
				+ " where boardid = " 
				+ bid);
			UpdateBoard(bid);

			// Mark topic delete
			return conn.Execute("update "+Utils.Fetch.TablePrefix+"topic set isdelete = 1 where isdelete = 0 and topicid in ("+Utils.Text.SqlEncode(topicids.Value)+")");
		}

		/// <summary>
		/// Picks the board's topic with the newest LastPostTime. With no such topic it writes id 0,
		/// an empty title and user, and the current time.
		/// </summary>
		private void UpdateBoard(int bid)
		{
			string[] lastInfo = new string[]{"0", "", "", DateTime.Now.ToString()};

			IDataReader reader = conn.GetReader("select top 1 topicid, title, lastreplyuser, LastPostTime, PostUserName from "+Utils.Fetch.TablePrefix+"topic where boardid = " + bid + " and isdelete = 0 order by LastPostTime desc");
			if (reader.Read())
			{
				lastInfo[0] = reader[0].ToString();
				lastInfo[1] = reader[1].ToString();
				lastInfo[2] = reader[2].ToString();
				lastInfo[3] = reader[3].ToString();
				// A topic without replies has no last reply user, so the original poster is shown
				// instead.
				if (lastInfo[2] == null || lastInfo[2] == string.Empty)
				{
					lastInfo[2] = reader[4].ToString();
				}
			}
			// The reader is closed before the update runs on the same connection.
			reader.Close();

			conn.Execute("update "+Utils.Fetch.TablePrefix+"board set lasttopicid=" 
				+ int.Parse(lastInfo[0].ToString()) 
				+ ", lasttopictitle='" 
				+ Galraria.Utils.Text.SqlEncode(lastInfo[1].ToString()) 
				+ "', lasttopicuser = '" 
				+ Galraria.Utils.Text.SqlEncode(lastInfo[2].ToString()) 
				+ "', lasttopictime='" 
				+ Galraria.Utils.Text.SqlEncode(lastInfo[3].ToString()) 
				+ "' where boardid=" + bid);
		}

		#region Web Form Designer generated code
		/// <summary>
		/// Hooks Page_Load to the Load event before the base class initializes.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{
			this.Load += new EventHandler(Page_Load);
		}
		#endregion
	}
}
