/*
 * Handles the forum topic action page: it loads the topic named by the "topicid" query value,
 * joined with its board's master list, and sends the lowercased "action" value to one of three
 * paths. "setfixed" marks the title as solved. "savevote" records a poll ballot and awards
 * experience to both the voter and the topic author. Every other action goes to AdminOperate,
 * which moves, masks, locks, pins, features or recommends the topic. All paths share the inherited
 * conn and the lazily cached current user, and close conn before showing a Prompt result page.
 */
using System;
using System.Data;
using Galraria.bbs.Entity;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
	public class topic_action : Galraria.Utils.Origin
	{

		/// <summary>
		/// Backing field for user; it stays null until the property is first read.
		/// </summary>
		private Galraria.bbs.Entity.User _user;
		/// <summary>
		/// Reads User.Current once per page instance and reuses it, so every permission check and
		/// experience award in one request sees the same user object.
		/// </summary>
		private Galraria.bbs.Entity.User user
		{
			get
			{
				if (_user == null)
				{
					_user = Galraria.bbs.Entity.User.Current;
				}
				return _user;
			}
		}
		
		/// <summary>
		/// Only a board master listed in admins or the topic's own author passes the first check. A
		/// title that already starts with the solved marker is refused rather than marked twice.
		/// </summary>
		private void SetFixed(int topicid,int boardid,string name,string admins,string title)
		{
			if(!user.TheUserIsBoardMaster(admins) && user.Name != name)
			{
				conn.Close();
                UtilityHandler.Prompt("你没有权限进行该项操作。");
			}
			if(title.StartsWith("[已解决]"))
			{
				conn.Close();
                UtilityHandler.Prompt("该主题的标题开头已有“[已解决]”关键字。");
			}
			// The title goes through Left(title,42) before the marker is prepended, and the result
			// is SqlEncoded because it is spliced into the statement text.
			conn.Execute("update "+Fetch.TablePrefix+"topic set title='[已解决]"+Text.SqlEncode(Left(title,42))+"' where topicid="+topicid);
			conn.Close();
            // The result page offers two links, back to the board and back to the topic, built
            // with UtilityHandler.Rewrite from a query-string form and an Extension-suffixed form;
            // the board link is also passed as the default target.
            UtilityHandler.Prompt("已成功将这个帖子标记“已解决”。", "操作成功", "返回版面主题列表,"+UtilityHandler.Rewrite("board.aspx?boardid="+boardid,"board-"+boardid+Property.Extension)+"|返回这个主题,"+UtilityHandler.Rewrite("topic.aspx?topicid="+topicid,"topic-"+topicid+Property.Extension),UtilityHandler.Rewrite("board.aspx?boardid="+boardid,"board-"+boardid+Property.Extension), false);
		}
		
		/// <summary>
		/// Reads the vote column of the first row for voteid and splits it on '|', giving one
		/// string per poll item in stored order. A voteid with no row has no Rows[0] to read.
		/// </summary>
		protected string[] GetVoteItem( int voteid )

		{
		    string commsql = "select vote from " + Fetch.TablePrefix + "vote where voteid=" +voteid.ToString();
		    DataTable dt = conn.GetDataTable(commsql);
            string[] voteitem = dt.Rows[0]["vote"].ToString().Split('|');
			return voteitem;
		}
		
		/// <summary>
		/// Adds up the score of a mixed-poll ballot. voteoption holds one '|' segment per poll item
		/// in the same order as GetVoteItem, so the counter i pairs each stored item with its
		/// answer.
		/// </summary>
		protected int GetTotalScore(string voteoption,int voteid)
		{
            int i = 0; //声明第几项投票缺省值为0
            int votetotalscore = 0; //声明总投票积分缺省值为0
			foreach( string votestr in GetVoteItem(voteid))
			{
                                                        
				// After "@@" becomes "@", each item splits into title, type, item count and score
				// list. The same split is redone for each field.
				string title = votestr.Replace("@@","@").Split('@')[0].ToString();						//标题
				string votetype = votestr.Replace("@@","@").Split('@')[1].ToString();					//投票类型	
				string votenum = votestr.Replace("@@","@").Split('@')[2].ToString();					//第几项投票
				string scorenum = votestr.Replace("@@","@").Split('@')[3].ToString();					//积分比例

				// The answer segment for the i-th item: a choice index for a single-choice item,
				// or a "$$"-joined index list for a multi-choice item.
				string votevalue = voteoption.Split('|')[i].ToString();

                // Single choice: the answer indexes the score list. For example, scorenum
                // "5$$10$$0$$" splits to [5,10,0,""], and answer "1" adds 10.
                if (votetype == "0")
                {
                    votetotalscore += int.Parse(scorenum.Replace("$$", "$").Split('$')[int.Parse(votevalue)]);
                }
                // Items stored with any type other than "0" or "1" add nothing to the score.
                if (votetype == "1")
                {
                    string[] item = votevalue.Replace("$$", "$").Split('$');
                    // Stops at Length-1 because the answer ends with "$$", which leaves an empty
                    // last element. For example, answer "0$$2$$" with the scores above adds 5+0=5.
                    for (int j = 0; j < item.Length - 1; j++)
                    {
                        votetotalscore += int.Parse(scorenum.Replace("$$", "$").Split('$')[int.Parse(item[j])]);
                    }
                }
                i++;
			}
			return votetotalscore;
		}
		
		/// <summary>
		/// Reads the ballot fields from the form and builds the new count string for each item. It
		/// then passes the result to the matching Update_VoteNum overload, and only mixed polls get
		/// a per-user option record and a score.
		/// </summary>
		private void SaveVote(Galraria.bbs.Handlers.groupstrategy UserBaseStrategy, int topicid)//插入数据
		{
			// canjoin is read from the form, or from the query string when the form value is
			// empty. Anything other than "true" or "false" makes bool.Parse throw.
			bool canjoin = bool.Parse(Post("canjoin") == string.Empty?Get("canjoin"):Post("canjoin"));	
			if(!canjoin)
			{
				UtilityHandler.Prompt("您当前的用户组不能参与投票，请登录或注册后参与。");	
			}
		
			int voteid = int.Parse(Post("voteid").ToString());							//获取投票ID
			int votetype = int.Parse(Post("votetype").ToString());						//投票类型
			// votenum arrives as the stored "a$$b$$|c$$d$$" form. Folding "$$" to "$" lets the
			// helpers split counts with a single '$', and the '|' split gives one count string per
			// item.
			string[] votenumstr = Post("votenum").ToString().Replace("$$","$").Split('|');		//当前投票所有项
			int votenumlen = votenumstr.Length;											//项的总数
			string votenum = "";															//返回值缺省值为空
			string voteoption = "";
			int votetotalscore = 0;					
			
			if(votetype == 0)															//如果投票类型为单项投票
			{
				for(int i=0;i<votenumlen;i++)
				{
					votenum += GetRadioString(Post("radio_"+i),votenumstr[i]) + "|"; 		//获取返回值
				}
				// Removes the trailing '|' left by the loop. With no items votenum is empty and
				// Substring(0,-1) throws.
				votenum = votenum.Substring(0,votenum.Length-1);
                Update_VoteNum(UserBaseStrategy, votenum, int.Parse(Post("voteid").ToString()), topicid);
			}
			if(votetype == 1)															//如果投票类型为多项投票
			{
				for(int i=0;i<votenumlen;i++)
				{
					votenum += GetCkboxString(Post("ckbox_"+i).ToString(),votenumstr[i]) + "|"; 		//获取返回值
				}
				votenum = votenum.Substring(0,votenum.Length-1);
				Update_VoteNum(UserBaseStrategy, votenum,int.Parse(Post("voteid").ToString()),topicid);
			}
			if(votetype == 2)															//如果支持以上两种混合投票
			{
				string mintypestr = "";															//返回值缺省值为空
				for(int i=0;i<votenumlen;i++)
				{
					// Only the first character of mintype_i picks the kind: "2" is text, "0" is
					// single choice, "1" is multi choice. Any other value adds nothing for that
					// item, so counts and options fall out of step with the item order.
					mintypestr = Post("mintype_" + i).ToString().Substring(0,1); 			//获当前的所选类型
					
					if(mintypestr == "2")													//如果为TEXT文本类型
					{
						// No '|' is appended here because GetTxtboxString already ends its result
						// with "$$|".
						votenum += GetTxtboxString(Post("text_"+i).ToString(),votenumstr[i]);
						
						// The free text becomes the option segment, with '|' replaced by a space
						// so it cannot split into extra segments, then passed through
						// Text.ShitEncode and Text.HtmlEncode.
						voteoption += Text.HtmlEncode(Text.ShitEncode(Post("text_"+i).ToString().Replace("|"," ")))+"|";
					}
					else if(mintypestr == "0")												//如果为单选类型
					{
						votenum += GetRadioString(Post("radio_" + i),votenumstr[i]) + "|";
						voteoption += GetRadioOption(Post("radio_" + i),votenumstr[i]).ToString() + "|";
						
					}
					if(mintypestr == "1")													//如果为多选类型
					{
						votenum += GetCkboxString(Post("ckbox_" + i).ToString(),votenumstr[i]) + "|";
						voteoption += GetCkboxOption(Post("ckbox_" + i).ToString(),votenumstr[i]) + "|";
					}
				}
				votenum = votenum.Substring(0,votenum.ToString().Length-1);
				voteoption = voteoption.Substring(0,voteoption.ToString().Length-1);
				
				// The score is worked out from the option string just built, which is why
				// voteoption must keep one segment per item in item order.
				votetotalscore = GetTotalScore(voteoption,voteid);
                 Update_VoteNum(UserBaseStrategy, votenum, voteoption, int.Parse(Post("voteid").ToString()), topicid, votetotalscore);
			}

		}

		/// <summary>
		/// Adds one to the count of the chosen option. For example, VoteMinString "3$5$2$" splits
		/// to [3,5,2,""] and PostData "radio_1" gives index 1, so the result is "3$$6$$2$$".
		/// </summary>
		private string GetRadioString(string PostData,string VoteMinString)						//当为单选项时
		{
			string[] voteminitem = VoteMinString.Split('$');			//投票项初始值
			int voteminlen = voteminitem.Length;						//获取数组长度
			string votenum = "";											//返回值缺省值为空
			string myvoteminitem;										//缺省初值为空
			string[] radiovalue;										//声缺省值为空
			
			// An empty selection closes conn and shows a prompt. radiovalue is then null, so the
			// index read below would fail if execution went on.
			if(string.Empty == PostData || PostData == "")				//如果没有选择任何项目
			{
				conn.Close();
				UtilityHandler.Prompt("没有选择完投票项，请重新投票。");
				radiovalue = null;
			}
			else
			{
				myvoteminitem = PostData.ToString();					//myvoteminitem为选择项PostData
				radiovalue = myvoteminitem.Split('_');					//根据单选类型切分字符
			}
			// The option index is the part after the first '_' in the posted value.
			int radiovaluelen = int.Parse(radiovalue[1].ToString());	//获取选择的值
			
			// Stops at voteminlen-1 to skip the empty element after the trailing '$'.
			for (int i = 0; i< voteminlen-1;i++)
			{
				if(i != radiovaluelen)									//如果不是选择的项则保存不变
				{
					votenum = votenum + voteminitem[i].ToString() + "$$";
				}
				else													//如果是选择的项目则增加1
				{
					votenum = votenum + (int.Parse(voteminitem[i].ToString())+1).ToString() + "$$";
				}
			}
			return votenum; 											//返回新数值
		}
		
		
		
		/// <summary>
		/// Adds one to each ticked option. For example, "3$5$2$" with PostData "ckbox_0,ckbox_2"
		/// gives "4$$5$$3$$". The browser sends several ticked boxes as one comma-joined value, and
		/// the same index posted twice is counted twice.
		/// </summary>
		private string GetCkboxString(string PostData, string VoteMinString)					//为多选类型时
		{
			string[] voteminitem = VoteMinString.Split('$');
			int voteminlen = voteminitem.Length;
			string votenum = "";																
			
			if(string.Empty == PostData || PostData == "")				//如果没有选择任何项目
			{
				conn.Close();
				UtilityHandler.Prompt("没有选择完投票项，请重新投票。");
			}
			
			string[] ckboxvalue = PostData.Split(',');
			int[] ckboxvalueint = new int[ckboxvalue.Length];
			for (int i = 0;i < ckboxvalue.Length;i++) 
			{
				ckboxvalueint[i] = int.Parse(ckboxvalue[i].Split('_')[1].ToString());
			}
			
			for (int i = 0;i < ckboxvalueint.Length;i++) 
			{
				for (int j = 0;j < voteminlen;j++)
				{
					if(j == ckboxvalueint[i])
					{
						// The count is changed in place in voteminitem, so the rebuild loop below
						// picks up the new value.
						voteminitem[j] = (int.Parse(voteminitem[j].ToString()) + 1).ToString();
					}
				}
			}
			for (int i = 0; i< voteminitem.Length-1;i++)
			{
				votenum = votenum + voteminitem[i] + "$$";
			}
			return votenum;
		}
		
		
		/// <summary>
		/// A text item keeps one counter, which goes up by one on every answer, whatever the text.
		/// For example, "7$" becomes "8$$|". The trailing '|' is part of the result.
		/// </summary>
		private string GetTxtboxString(string PostData,string VoteMinString)				//当投票类型为文本输入时
		{
		
			string votenum = "";
			votenum = votenum + (int.Parse(VoteMinString.Split('$')[0])+1) + "$$|";//是对文本框内输入的内容转换成个数，当其中不含$时则为1
			return votenum; 													//返回数据
			
		}
		
		
		/// <summary>
		/// Returns the option index from a posted "radio_N" value, used as the option segment for a
		/// single-choice item in a mixed poll. VoteMinString is split but not used for the result.
		/// </summary>
		private int GetRadioOption(string PostData,string VoteMinString)
		{
			string[] voteminitem = VoteMinString.Split('$');
			int voteminlen = voteminitem.Length;
			string[] radiovalue;
			
			string myvoteminitem;										//缺省初值为空
	
			
			myvoteminitem = PostData.ToString();					//myvoteminitem为选择项PostData
			radiovalue = myvoteminitem.Split('_');
			int radiovaluelen = int.Parse(radiovalue[1].ToString());	//获取选择的值
			
			return radiovaluelen;
		}
		
		/// <summary>
		/// Turns a comma-joined checkbox value into its option indexes joined by "$$". For example,
		/// "ckbox_0,ckbox_2" gives "0$$2$$", the form GetTotalScore expects for multi-choice items.
		/// </summary>
		private string GetCkboxOption(string PostData,string VoteMinString)
		{
			string[] voteminitem = VoteMinString.Split('$');
			int voteminlen = voteminitem.Length;
			string votenum = "";	
			
			string[] ckboxvalue = PostData.Split(',');
			int[] ckboxvalueint = new int[ckboxvalue.Length];
			for (int i = 0;i < ckboxvalue.Length;i++) 
			{
				ckboxvalueint[i] = int.Parse(ckboxvalue[i].Split('_')[1].ToString());
			}
            for (int i = 0; i < ckboxvalueint.Length; i++)
            {
                votenum = votenum + ckboxvalueint[i].ToString() + "$$";
            }
			return votenum;
		}
		

		/// <summary>
		/// Saves the counts for a single- or multi-choice poll. It also appends the voter's name
		/// and a trailing comma to the users list, which is read first with GetScalar.
		/// </summary>
		public void Update_VoteNum(Galraria.bbs.Handlers.groupstrategy UserBaseStrategy,string updatesql,int voteid,int topicid)				//当投票类型为单选或多选时
		{
			conn.Execute("update " + Fetch.TablePrefix + "vote set votenum='" + Text.SqlEncode(updatesql)+ "', users='" + Text.SqlEncode(Convert.ToString(conn.GetScalar("select users from "+Fetch.TablePrefix+"vote where voteid="+voteid)))+ Text.SqlEncode(user.Name) + ",' where voteid=" + voteid);
			//保存至topic

			Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.Vote, user, conn, UserBaseStrategy);

			// ext_info is a comma list. Only its first field is incremented, and only the first
			// three fields are written back. For example, "4,x,y" becomes "5,x,y".
			string topic_number = conn.GetScalar("select ext_info from " + Fetch.TablePrefix + "topic where topicid="+topicid).ToString();
			string[] topic_number_items = topic_number.Split(',');
			topic_number = (int.Parse(topic_number_items[0]) + 1).ToString() + "," + topic_number_items[1] + "," + topic_number_items[2];
			conn.Execute("update " + Fetch.TablePrefix + "topic set ext_info='" + Text.SqlEncode(topic_number) + "' where topicid=" + topicid);
			conn.Close();
            UtilityHandler.Prompt("恭喜，您已投票成功。", "投票成功", "返回查看结果,"+UtilityHandler.Rewrite("topic.aspx?topicid="+topicid,"topic-"+topicid+Property.Extension),UtilityHandler.Rewrite("topic.aspx?topicid="+topicid,"topic-"+topicid+Property.Extension), false);
		}
		
		/// <summary>
		/// Does the same as the other overload for mixed polls, and also inserts a voteuser row
		/// with the voter's options and the computed score. The result page links to
		/// vote_content.aspx in viewinfo mode for this user.
		/// </summary>
		public void Update_VoteNum(Galraria.bbs.Handlers.groupstrategy UserBaseStrategy,string updatesql,string vote_option,int voteid,int topicid,int votescore)				//当投票类型为混合投票时
		{
			conn.Execute("update " + Fetch.TablePrefix + "vote set votenum='" + Text.SqlEncode(updatesql)+ "', users='" + Text.SqlEncode(Convert.ToString(conn.GetScalar("select users from "+Fetch.TablePrefix+"vote where voteid="+voteid)))+ Text.SqlEncode(user.Name) + ",' where voteid=" + voteid);
			conn.Execute("insert into " + Fetch.TablePrefix + "voteuser(voteid,userid,voteoption,votescore) values(" + voteid + "," + user.UserID + ",'" + Text.SqlEncode(vote_option) + "'," + votescore + ")");
			//保存至topic
			Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.Vote, user, conn, UserBaseStrategy);
			string topic_number = conn.GetScalar("select ext_info from " + Fetch.TablePrefix + "topic where topicid=" + topicid).ToString();
			string[] topic_number_items = topic_number.Split(',');
			topic_number = (int.Parse(topic_number_items[0]) + 1).ToString() + "," + topic_number_items[1] + "," + topic_number_items[2];
			conn.Execute("update " + Fetch.TablePrefix + "topic set ext_info='" + Text.SqlEncode(topic_number) + "' where topicid=" + topicid);
			conn.Close();
            UtilityHandler.Prompt("恭喜，您已完成此次问卷调查。", "完成调查", "查看您的问卷结果,"+UtilityHandler.Rewrite("vote_content.aspx?topicid="+topicid+"&voteid="+voteid+"&uid="+user.UserID+"&action=viewinfo","topic-"+topicid+"voteid-"+voteid+"uid-"+user.UserID+"action-viewinfo"+Property.Extension),UtilityHandler.Rewrite("vote_content.aspx?topicid="+topicid+"&voteid="+voteid+"&uid="+user.UserID+"&action=viewinfo","topic-"+topicid+"voteid-"+voteid+"uid-"+user.UserID+"-action-viewinfo"+Property.Extension), false);
		}

		
		/// <summary>
		/// Runs one moderator action on the topic, then updates the topic index and shows a result
		/// page. An empty action, or a move or mask action from someone outside admins, closes conn
		/// and shows a prompt. Lock, pin and feature actions are not checked against admins here.
		/// </summary>
		private void AdminOperate(int topicid,int boardid,string action,string admins,Galraria.bbs.Handlers.groupstrategy UserBaseStrategy)
		{
			if(action == null || action.Length == 0 )
			{
				conn.Close();
                UtilityHandler.Prompt("未指定操作，本页不能直接访问，请返回。");
			}
            else if (!user.TheUserIsBoardMaster(admins) && ("go_down" == action || "go_up" == action || "mask" == action || "dismask" == action || "lonemask" == action || "dislonemask" == action))
            {
                conn.Close();
                UtilityHandler.Prompt("你没有权限进行该项操作。");
            }
            else if ("go_down" == action )
            {
                // Sinking pushes lastposttime back one year. A null lastposttime is first treated
                // as five years before now, so it ends up six years back. Access and SQL Server
                // each get their own date syntax.
                if (conn.Provider == DbProviderEnum.Access)
                {
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic set lastposttime=dateadd('yyyy', -1, IIF(lastposttime is null,dateadd('yyyy',-5, now()),lastposttime)) where topicid=@TopicId", new IDbDataParameter[] { 
                        conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
                }
                else
                {
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic set lastposttime=DateAdd(Year, -1,CASE WHEN lastposttime  is null then dateadd(Year,-5, getdate()) ELSE lastposttime END) where topicid=@TopicId", new IDbDataParameter[] { 
                        conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
                }
            }
            else if ("go_up" == action)
            {
                // Raising only writes on the Access or Sqlserver providers; any other provider
                // leaves lastposttime unchanged.
                if (conn.Provider == DbProviderEnum.Access)
                {
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic set lastposttime=now() where topicid=@TopicId", new IDbDataParameter[] { 
                        conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
                }
                if (conn.Provider == DbProviderEnum.Sqlserver)
                {
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic set lastposttime=getdate() where topicid=@TopicId", new IDbDataParameter[] { 
                        conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
                }
            }
            else if ("mask" == action)
            {
                conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic set mask=1 where topicid =@TopicId", new IDbDataParameter[] { 
                    conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
            }
            else if ("dismask" == action)
            {
                conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "topic set mask=0 where topicid=@TopicId", new IDbDataParameter[] { 
                    conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
            }
			else if("lonemask" == action  || "dislonemask" == action )
			{
			    // Masking a single post uses the replyid query value as the announceid. It looks
			    // up the topic's posttable and falls back to Property.CurrentPostTable when that
			    // is null or empty.
			    int announceId = int.Parse(Get("replyid")); ;
                string posttable = (string)conn.GetScalar("SELECT posttable FROM " + Fetch.TablePrefix + "topic WHERE topicid=@TopicId", new IDbDataParameter[] { 
                    conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
                if ((posttable == null) || (posttable.Length == 0))
                {
                    posttable = Property.CurrentPostTable;
                }
                if (action == "lonemask")
                {

                    conn.ExecuteNonQuery("update " + posttable + " set mask=1 where announceid =@announceid", new IDbDataParameter[] { 
                        conn.CreateParameter("@announceid", DbType.Int32, announceId) });
                }
                else if ("dislonemask" == action)
                {

                    conn.ExecuteNonQuery("update " + posttable + " set mask=0 where announceid =@announceid", new IDbDataParameter[] { 
                        conn.CreateParameter("@announceid", DbType.Int32, announceId) });
                }
			}
			else if ("recommend" == action )
			{
				TopicCommend tc=new TopicCommend();

				tc.Recommend(topicid, user.UserID, boardid, conn);
                UtilityHandler.Prompt("推荐帖子操作成功");
				// Returns at once, so a recommendation skips the index update, the conn.Close and
				// the result page that the other actions reach.
				return;
			}
			
			
			else
			{

                // actions and actionnum are parallel arrays: the matched name's number at the same
                // index is passed to ShowPopMsg. Names not in the list show nothing and match no
                // case below.
                string[] actions = new string[] { "islock", "istop", "istopall", "isclassical", "nolock", "notop", "notopall", "noclassical" };
                int[] actionnum = new int[] { 39, 40, 46, 41, 42, 43, 47, 44 };
				for(int i=0;i<actions.Length;i++)
				{
					if(actions[i]==action)
					{
						UserBaseStrategy.ShowPopMsg(actionnum[i]);
					}
				}
				switch(action)
				{
					case "islock":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET LockTopic=1 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "nolock":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET LockTopic=0 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "istop":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET istop=1 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "notop":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET istop=0 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "istopall":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET istopall=1 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "notopall":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET istopall=0 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "isclassical":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET isclassical=1 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
					case "noclassical":
                        conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "topic SET isclassical=0 WHERE topicid=@TopicId", new IDbDataParameter[] { 
                            conn.CreateParameter("@TopicId", DbType.Int32, topicid) });
						break;
				}
				
				// Clears the cached "ToppedTopics" entry after any of these flag changes, so
				// pinned lists are rebuilt.
				Caching.Remove("ToppedTopics");
				// NewTopic means no award here. Only pinning (istop) and featuring (isclassical)
				// change it, and only those two go on to award the topic author.
				Galraria.bbs.Kernel.Action ScoreAction=Galraria.bbs.Kernel.Action.NewTopic;//决定积分
				if(action=="istop")
					ScoreAction=Galraria.bbs.Kernel.Action.Top;
				if(action=="isclassical")
					ScoreAction=Galraria.bbs.Kernel.Action.Elite;
				if(ScoreAction!=Galraria.bbs.Kernel.Action.NewTopic)
				{
					// The action name is also used as the column name, so a row comes back only
					// when that flag is now 1 on this topic.
					DataTable dt=conn.GetDataTable(("select PostUserName, boardid from "+Fetch.TablePrefix+"topic where "+action+" = 1 and topicid =" + topicid.ToString()).Replace("islock","LockTopic"));
					groupstrategy ExtCtrl=new groupstrategy();
					User u;
					foreach(DataRow dr in dt.Rows) 
					{
						u=new User((string)dr["PostUserName"], conn);
						//初始化用户角色--------------------------------
						ExtCtrl.UserRole_exp_strategy=null;			//需要重置角色，否则后在添加主题的经验值仍为0
						ExtCtrl.UserRole_pop_strategy=null;
						ExtCtrl.InitUserRole(conn, (uint)(uint.Parse(dr["boardid"].ToString())), (uint)u.RoleId, (uint)u.UserID, u.Experience);
						if(ExtCtrl.UserRole_exp_strategy == null ||ExtCtrl.UserRole_exp_strategy == null)
						{
							UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
						}
						//----------------------------------------------
						UserHandler.CalculateExtExperience(ScoreAction, u, conn, ExtCtrl);
					}
				}
			}

            // Refreshes the topic index for this one topic after every path except recommend.
            TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, new uint[] { (uint)topicid });
			conn.Close();
            UtilityHandler.Prompt("操作成功，谢谢您的管理与维护。", "操作成功", "返回刚才的主题,"+UtilityHandler.Rewrite("topic.aspx?topicid="+topicid,"topic-"+topicid+Property.Extension)+"|返回主题列表,"+UtilityHandler.Rewrite("board.aspx?boardid="+boardid,"board-"+boardid+Property.Extension),UtilityHandler.Rewrite("topic.aspx?topicid="+topicid,"topic-"+topicid+Property.Extension), false);
		}

		/// <summary>
		/// Reads the topic and its board's master list, then runs the action path for the
		/// lowercased action value and ends with Finish().
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{

			string title=string.Empty;
		    string topicadmins=string.Empty;
			string name=string.Empty;
			// topicid must be an integer query value, or int.Parse throws before anything is read.
			int topicid=int.Parse(Get("topicid"));
			int boardid=0;
			// Uses a right outer join from topic to board, filtered on topic.topicid, to fetch the
			// title, board id, board masters as admins and author name as name.
			string sql = ("select "+Fetch.TablePrefix+"topic.title, "+Fetch.TablePrefix+"topic.boardid, "+Fetch.TablePrefix+"board.BoardMaster as admins, "+Fetch.TablePrefix+"topic.PostUserName as name from "+Fetch.TablePrefix+"topic right outer join "+Fetch.TablePrefix+"board on "+Fetch.TablePrefix+"topic.boardid="+Fetch.TablePrefix+"board.boardid where "+Fetch.TablePrefix+"topic.topicid="+topicid);
			IDataReader dr=conn.GetReader(sql);
			// No row closes the reader and conn, then shows a "topic does not exist" prompt. The
			// casts below need a row that was read.
			if(!dr.Read())
			{
				dr.Close();
				conn.Close();
                UtilityHandler.Prompt("主题不存在，或者已经被删除。");
			}
			title=(string)dr["title"];
			boardid=(int)dr["boardid"];
			topicadmins=dr["admins"].ToString();
			name=(string)dr["name"];
			dr.Close();
			string getAction=Get("action").ToLower();
			switch(getAction)
			{
				case "setfixed":
					SetFixed(topicid,boardid,name,topicadmins,title);
					break;
				case "savevote":
		
					groupstrategy UserBaseStrategy = new groupstrategy();
					
					UserBaseStrategy.InitUserRole(conn, (uint)boardid, (uint)user.RoleId, (uint)user.UserID, user.Experience);
					// Both checks look at UserRole_exp_strategy. A null value means the role
					// settings for this user and board could not be loaded.
					if(UserBaseStrategy.UserRole_exp_strategy == null ||UserBaseStrategy.UserRole_exp_strategy == null)
					{
						UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
					}
					// UseStrag 2 shows pop-up messages 0 and 22. UseStrag 1 does the same only
					// when board setting 58 is "1". Any other case shows the "voting is not open"
					// prompt.
					if (2 == UserBaseStrategy.UseStrag)
					{
						UserBaseStrategy.ShowPopMsg(new int[] { 0, 22 });
					}
					else if( "1" == ForumCaching.GetBoardSettingByBoardId((uint)boardid)[58] && 1 == UserBaseStrategy.UseStrag)
					{
						UserBaseStrategy.ShowPopMsg(new int[] { 0, 22 });
					}
					else
						UtilityHandler.Prompt("论坛没有开放回复投票帖子功能。");
					
					// Loads the topic author with their own strategy, so the author is also
					// awarded Vote experience after the ballot is saved.
					User Finduser2 = new User(name,conn);
                    groupstrategy AuthorStrategy = new groupstrategy();
                    AuthorStrategy.UserRole_exp_strategy = null;
                    AuthorStrategy.UserRole_exp_strategy = null;
                    AuthorStrategy.InitUserRole(conn, (uint)boardid, (uint)Finduser2.RoleId, (uint)Finduser2.UserID, Finduser2.Experience);
					if(AuthorStrategy.UserRole_exp_strategy == null ||AuthorStrategy.UserRole_exp_strategy == null)
					{
						UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
					}
					SaveVote(UserBaseStrategy, topicid);

                    Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.Vote, Finduser2, conn, AuthorStrategy);
					break;
				default:
                    // Non-vote actions work out the acting user's strategy for this board before
                    // AdminOperate uses it for pop-up messages.
                    Galraria.bbs.Handlers.groupstrategy UserRoleStrategy = new groupstrategy();
                    UserRoleStrategy.InitUserRole(conn, (uint)boardid, (uint)user.RoleId, (uint)user.UserID, user.Experience);
                    if (UserRoleStrategy.UserRole_exp_strategy == null || UserRoleStrategy.UserRole_exp_strategy == null)
                    {
                        UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
                    }
					AdminOperate(topicid,boardid,getAction,topicadmins,UserRoleStrategy);
					break;
			}
			Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent runs before base.OnInit, so Page_Load is attached to Load before the
		/// base class raises any page events.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
