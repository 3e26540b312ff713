/*
 * Lists posts still waiting for audit (isaudit=1) and lets a board master or super master approve,
 * delete or requeue them in bulk. It can also show one flagged post with its sensitive words in
 * red. Page_Load drives everything in a fixed order: the rights check, the optional single-post
 * view (GetDataByTopicID plus GetSensitiveChars), the posted bulk action (DeleteTopic or
 * DeleteReply for deletions), and last the filtered, paged listing. Topic rows live in the
 * prefix+"topic" table, while replies live in the post table named by PostBBS. The PostTable and
 * boardid properties cache their values in _PostTable and _boardid, which the query-string
 * fallback in Page_Load can overwrite before the listing reads them.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using static Galraria.bbs.Entity.Article;
using cache = Galraria.bbs.Handlers.UtilityHandler;
using Galraria.Web;
using System.Text.RegularExpressions;
using System.IO;
using System.Xml;

namespace Galraria.bbs.UI.Forum
{
	public class accesstopic : Main
	{
		/// <summary>
		/// Sensitive words for the single-post view, split from the board's audit file; empty
		/// entries are skipped when highlighting.
		/// </summary>
		private String[] lists = null;
		/// <summary>
		/// Title and body of the single post being viewed, with highlight markup already inserted.
		/// </summary>
		protected string Title,Content;
		/// <summary>
		/// Words to mask with "**"; stays null unless GetWarnWords has run, and a null list leaves
		/// content unchanged.
		/// </summary>
		string[] _warnwords;
		public string Action;
		/// <summary>
		/// Rows of the current listing page: topics from the topic table, or replies joined to
		/// their topic and board.
		/// </summary>
		public DataTable List;

		protected string keyword;
		protected Entity.BoardSetting bs = null;
		/// <summary>
		/// Raw start and end time strings of the date filter, echoed back into the pager URL.
		/// </summary>
		protected string  sposttime,eposttime;
		protected string DataAndTime;
		uint _boardid;
		/// <summary>
		/// Pager whose Total, Per, CurrentPage and PreviousRecords drive the keyset paging queries
		/// below.
		/// </summary>
		protected TempPager _TplPager;
		
		#region GetPostTables 获取主题表表名
		/// <summary>
		/// Filled on first call and then reused for the rest of this page instance, so the table
		/// list is queried at most once per request.
		/// </summary>
		private DataTable mGetPostTables = null;
		protected DataTable GetPostTables()
		{
			if(mGetPostTables == null)
			{
				string cmdGetTables = "select TableName, TableType from " + Fetch.TablePrefix + "tablelist";
				mGetPostTables = conn.GetDataTable(cmdGetTables);
			}
			return mGetPostTables;
		}
		#endregion

		#region public PostTable 帖子表
		string _PostTable = null;
		/// <summary>
		/// Parses the posted boardid on first use; uint.Parse throws on non-numeric input. A result
		/// of 0 is not cached, so the form is read again on each access.
		/// </summary>
		public uint boardid
		{
			get { if (_boardid == 0) {_boardid = (String.Empty == Post("boardid"))?0:uint.Parse(Post("boardid")); }return _boardid; }
		}
		/// <summary>
		/// Falls back to the topic table when PostBBS is not posted. It also falls back when the
		/// cached value fails the name pattern, including a value assigned directly to _PostTable
		/// by the query-string fallback.
		/// </summary>
		public string PostTable
		{
			get 
			{ 
				if(String.Empty == _PostTable || _PostTable == null)
				{
					_PostTable = (String.Empty == Post("PostBBS"))? Fetch.TablePrefix + "topic":Post("PostBBS");
				}
				if(!IsSafeTableName(_PostTable))
				{
					_PostTable = Fetch.TablePrefix + "topic";
				}
				return _PostTable; 
			}
		}
		#endregion
		/// <summary>
		/// Accepts only word characters, dots and square brackets, e.g. "dbo.[posts2]" passes but
		/// "posts;x" or "posts 2" does not.
		/// </summary>
		private static bool IsSafeTableName(string name)
		{
			return name != null && Regex.IsMatch(name, @"^[\w\.\[\]]+$");
		}
		/// <summary>
		/// Each pattern is tested as a plain substring, but replaced as a regular expression over
		/// the whole input. A null or empty pattern array returns the input unchanged.
		/// </summary>
		private string FilterWarnWords(string[] pattern,string oldValue,string newValue)
		{
			string result="";			
			if(pattern!=null && pattern.Length>0)
			{
				for(int i=0;i<pattern.Length;i++)
				{
					if(oldValue.IndexOf(pattern[i])!=-1)
					{
						result= Regex.Replace(oldValue,pattern[i],newValue);
					}
					else
					{
						result=oldValue;
					}
				}
				return result;
			}
			return oldValue;
		}
		/// <summary>
		/// Reads setting index 36 of the board's cached settings and splits it on '|', e.g. "a|b"
		/// gives ["a","b"]. With no settings for the board, the word list becomes null.
		/// </summary>
		private void GetWarnWords(uint _boardid)
		{
			bs=ForumCaching.GetBoardSettingByBoardId(_boardid);
			if(bs==null)
			{
				_warnwords=null;
				return;
			}
			_warnwords = bs[36].ToString().Split(Convert.ToChar("|"));
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			_TplNav_.Add("审核管理列表", "");

			// Only masters and super masters may use this page; everyone else gets the
			// no-permission prompt.
			if(!user.IsMaster && !user.IsSuperMaster) 
			{
				Prompt("你没有操作权限。");
			}

			//显示问题帖子内容
			if(Get("Act")=="list" && Get("mboardid")!="")
			{
				// Separators are '|', ',', CR and LF, so "abc|def,\r\nxyz" yields
				// "abc","def","","","xyz"; the two empty entries are skipped below.
				lists = GetSensitiveChars(Get("mboardid")).Split('|', ',', '\r', '\n');
				DataTable dts = null;
				try
				{
					UbbCode uc=new UbbCode();
					dts = GetDataByTopicID(Get("PostBBS"), Get("DealID"), Get("topicid"));
					if(dts.Rows.Count>0)
					{	
						Title = dts.Rows[0]["title"].ToString();
						// Script filtering runs on the raw body before UBB conversion. Robots get
						// the simple server-side rendering, others the client-side one driven by
						// the row's usingtag and isformat.
						Content = uc.FilterXSS(dts.Rows[0]["body"].ToString());
						if(IsRobots)
						{
							Content=uc.GetServerSideSimpleUbbContent(Content);
						}
						else
						{
							// The (int) and (bool) casts need those columns to come back as
							// exactly Int32 and Boolean, or they throw InvalidCastException.
							Content=uc.GetClientSideContent(Content,(int)dts.Rows[0]["usingtag"],(bool)dts.Rows[0]["isformat"]);
						}
						Content=FilterWarnWords(_warnwords,Content,"**");
						DataAndTime = dts.Rows[0]["dateandtime"].ToString();
						for(int i = 0;i < lists.Length;i++)
						{
							if(String.Empty == lists[i]) continue;
							// Highlighting runs after UBB conversion, so the inserted font tags
							// are not reprocessed. String.Replace is case-sensitive, so only
							// exact-case matches turn red.
							Title = Title.Replace(lists[i],"<font color=\"red\">"+lists[i]+"</font>");
							Content = Content.ToString().Replace(lists[i],"<font color=\"red\">"+lists[i]+"</font>");
						}
					}
				}
				finally
				{
					if(dts!=null)
					{
						dts = null;
					}
				}	
				
			}
			if(Request.Form["Submit"] != null)
			{
				string OptionID = Post("OptionID");
				// The id list is encoded, then must be non-empty and a pure number list before any
				// table is touched.
				OptionID = Text.SqlEncode(OptionID);
				if(String.Empty == OptionID)
				{
					Prompt("请选择操作的项。");
				}
				if(!Utils.Text.IsNumberList(OptionID)) Prompt("参数 OptionID 不合法。");
				// Approval clears isaudit. For topics it clears it on the first post in the
				// topic's own post table and on the topic row, then rebuilds the search index for
				// those topics.
				if("Success" == Post("DealType"))
				{
					if(PostTable == Fetch.TablePrefix + "topic")
					{
						String conditions = String.Empty;

						conditions = "select topicid, PostTable from " + Fetch.TablePrefix + "topic where topicid in (" + OptionID + ")";
						conn.Execute(conditions);

						DataTable dt = conn.GetDataTable("select topicid, PostTable from " + Fetch.TablePrefix + "topic where topicid in (" + OptionID + ")");
						if(dt.Rows.Count <= 0) Prompt("没有找到数据。");

						uint[] topics = new uint[dt.Rows.Count];

						for(int i=0; i<dt.Rows.Count; i++)
						{
							topics[i] = uint.Parse(dt.Rows[i]["topicid"].ToString());
							string rootid = dt.Rows[i]["topicid"].ToString();
							string posttable = Text.SqlEncode(dt.Rows[i]["PostTable"].ToString());
							
							// The first post of a topic is the oldest row in its post table whose
							// rootid is the topic id.
							object topicid = conn.GetScalar("select top 1 AnnounceID from " + posttable + " where rootid=" + rootid + " order by DateAndTime asc");
							
							conn.Execute("update " + posttable + " set isaudit = 0 where AnnounceID = " + topicid.ToString());
							conn.Execute("update " + PostTable + " set isaudit = 0 where TopicID = " + rootid);
						}
						
						TopicIndexManager.CreateIndex(conn, Fetch.TablePrefix, topics);
					}
					else
					{
						// In a reply table the selected ids are AnnounceIDs, so only those reply
						// rows are approved.
						conn.Execute("update " + PostTable + " set isaudit = 0 where AnnounceID in(" + OptionID + ")");
					}
				
					UtilityHandler.InsertLog("审核通过<"+OptionID+">等主题",user.Name,1,conn,"password",user.UserID,(int)_boardid);
					Prompt("操作完毕。", "操作完毕", "返回管理列表,accesstopic.aspx", "", false);
				}
				else if("DeleteAll" == Post("DealType"))
				{
					// Topic deletion passes each topic's child count, so DeleteTopic can take that
					// many posts off the board's PostNum.
					if(PostTable == Fetch.TablePrefix + "topic")
					{
						DataTable dt = conn.GetDataTable("select topicid, PostTable, boardid, child  from " + Fetch.TablePrefix + "topic where topicid in (" + OptionID + ")");

						for(int i=0; i<dt.Rows.Count; i++)
						{
							string rootid = dt.Rows[i]["topicid"].ToString();
							string posttable = dt.Rows[i]["PostTable"].ToString();
							DeleteTopic(dt.Rows[i]["child"].ToString(),rootid,dt.Rows[i]["boardid"].ToString() );
						}
					}
					else
					{
                        // For replies, a join with the topic table supplies the root topic and
                        // board id that DeleteReply needs for its counter updates.
                        DataTable dt = conn.GetDataTable("select a.AnnounceID,b.topicid, b.boardid, b.child  from " + 
							PostTable + " as a, " + Fetch.TablePrefix + "topic as b where a.rootid=b.topicid and a.AnnounceID in (" + 
							OptionID + ")");

                        for (int i = 0; i < dt.Rows.Count; i++)
						{
							DeleteReply(dt.Rows[i]["topicid"].ToString(),dt.Rows[i]["AnnounceID"].ToString(),dt.Rows[i]["boardid"].ToString());
						}
					}
					UtilityHandler.InsertLog("审核删除<"+OptionID+">等主题",user.Name,1,conn,"password",user.UserID,(int)_boardid);
					Prompt("操作完毕。", "操作完毕", "返回管理列表,accesstopic.aspx", "", false);
				}
				else if("CheckAll" == Post("DealType"))
				{
					// Requeue sets isaudit=1 on the topic row and on every post under that root in
					// the topic's post table, putting them back into this listing.
					if(PostTable == Fetch.TablePrefix + "topic")
					{
						conn.Execute("update " + Fetch.TablePrefix + "topic set isaudit=1  where topicid in (" + OptionID + ")");
						DataTable dtx = conn.GetDataTable("select topicid, PostTable from " + Fetch.TablePrefix + "topic where topicid in (" + OptionID + ")");
						if(dtx.Rows.Count <= 0) Prompt("没有找到数据。");
						for(int i=0; i<dtx.Rows.Count; i++)
						{
							string rootid = dtx.Rows[i]["topicid"].ToString();
							string posttable = dtx.Rows[i]["PostTable"].ToString();
							conn.Execute("update " + posttable + " set isaudit=1 where rootid=" + rootid);
						}
					}
					else
					{
						conn.Execute("update " + PostTable + " set isaudit=1 where AnnounceID in(" + OptionID + ")");
					}
					UtilityHandler.InsertLog("待审<"+OptionID+">等主题",user.Name,1,conn,"password",user.UserID,(int)_boardid);
				}
				
				// Whatever the action, the submitted ids are parsed as uint and their search index
				// entries refreshed, e.g. "12,15" gives [12,15].
				if(Utils.Text.IsNumberList(OptionID))
				{
					string[] strIndex = OptionID.Split(',');
					if(strIndex != null && strIndex.Length > 0)
					{
						uint[] intIndex = new uint[strIndex.Length];
						for(int i = 0; i < intIndex.Length && i < strIndex.Length; i++)
						{
							intIndex[i] = uint.Parse(strIndex[i]);
						}
						
						TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, intIndex);
					}
				}
			}

			// Only when the form carries neither PostBBS nor boardid are the query-string values
			// used. This is how pager and list links, which pass both in the URL, keep their table
			// and board.
			if(Post("PostBBS")==null || Post("PostBBS")=="")
			{
				if(Post("boardid")==null || Post("boardid")=="")
				{
					_PostTable = String.Empty == Get("PostBBS")?Fetch.TablePrefix + "topic":Get("PostBBS");
					_boardid = (String.Empty == Get("boardid"))?0:uint.Parse(Get("boardid"));
				}
			}
			string SQL="";
			//获得总记录数
			_TplPager=new TempPager();
			//如果要检查的是主贴表
			if(PostTable == Fetch.TablePrefix + "topic")
			{
				string strboardid="";
				if(boardid!=0)
				{
					strboardid=" and " + PostTable + ".boardid=" + boardid.ToString(); 
				}
				
				// A posted keyword takes precedence; the query-string keyword is used only when
				// none is posted.
				if(Post("keyword")!=null && Post("keyword").Trim()!="" )
				{
					keyword = Post("keyword");
					if(strboardid.Trim()!="")
					{
						strboardid=strboardid+" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
					else
					{
						strboardid=" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
				}
				else if(Get("keyword")!=null && Get("keyword").Trim()!="" )
				{
					keyword = Get("keyword");
					if(strboardid.Trim()!="")
					{
						strboardid=strboardid+" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
					else
					{
						strboardid=" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
				}
				// If either posted time is filled, both must parse and the start must not be later
				// than the end. A start one day after the end gives TotalSeconds 86400 > 0, which
				// throws.
				if(Post("sposttime")!="" || Post("eposttime").Trim()!="" )
				{
					sposttime = Post("sposttime");
					eposttime= Post("eposttime");
					if(!IsDate(sposttime))
					{
						Throw("发表时间(开始)格式错误，或没有填写");
					}
					if(!IsDate(eposttime))
					{
						Throw("发表时间(结束)格式错误，或没有填写");
					}
					TimeSpan dtvalue= DateTime.Parse(sposttime)-DateTime.Parse(eposttime);
					if(dtvalue.TotalSeconds>0)
					{
						Throw("开始时间不能大于结束时间");
					}
					if(strboardid.Trim()!="")
					{
						// ToString("g") renders the current culture's short date and short time,
						// so seconds are dropped from both bounds.
						strboardid=strboardid+" and DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
					else
					{
						strboardid=" and DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
				}
				// Query-string times need both values present. If form times were also given, both
				// ranges are appended and must all hold.
				if(Get("sposttime")!="" && Get("eposttime").Trim()!="" )
				{
					sposttime = Get("sposttime");
					eposttime= Get("eposttime");
					if(!IsDate(sposttime))
					{
						Throw("发表时间(开始)格式错误，或没有填写");
					}
					if(!IsDate(eposttime))
					{
						Throw("发表时间(结束)格式错误，或没有填写");
					}
					TimeSpan dtvalue= DateTime.Parse(sposttime)-DateTime.Parse(eposttime);
					if(dtvalue.TotalSeconds>0)
					{
						Throw("开始时间不能大于结束时间");
					}
					if(strboardid.Trim()!="")
					{
						strboardid=strboardid+" and DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
					else
					{
						strboardid=" and DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
				}
				// Keeping Act=list in the URL keeps the single-post view active across pages; {p}
				// stands where the page number goes.
				if(Get("Act")!="")
				{
					_TplPager.Url="accesstopic.aspx?Act=list&PostBBS="+PostTable+"&boardid="+boardid+"&sposttime="+sposttime+"&eposttime="+eposttime+"&keyword="+Server.UrlEncode(keyword)+"&page={p}";
				}
				else
				{
					_TplPager.Url="accesstopic.aspx?PostBBS="+PostTable+"&boardid="+boardid+"&sposttime="+sposttime+"&eposttime="+eposttime+"&keyword="+Server.UrlEncode(keyword)+"&page={p}";
				}
				// The count uses the same filters as the page query; the (int) cast requires the
				// scalar to be Int32.
				_TplPager.Total=(int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + 
					"topic where isdelete=0 and isaudit=1" + strboardid);
				
				_TplPager.Calculate();
				// Keyset paging: page 1 takes the first Per matching rows by ascending TopicID.
				SQL="select top "+_TplPager.Per+" TopicID as DealID, TopicID, title, PostUserName, DateAndTime, BoardType, "+Fetch.TablePrefix+"board.boardid from " + Fetch.TablePrefix + "topic, "+Fetch.TablePrefix+"board where "+Fetch.TablePrefix+"topic.boardid="+Fetch.TablePrefix+"board.boardid and isaudit=1 and isdelete=0  "+strboardid+"";
				if(_TplPager.CurrentPage>1)
				{
					// Later pages require TopicID above the largest of the first PreviousRecords
					// matching ids. If PreviousRecords is 40, the page starts after the 40th
					// pending topic.
					SQL = SQL + " and TopicID > (select max(TopicID) from (select top " + _TplPager.PreviousRecords.ToString() + 
						" TopicID from " + Fetch.TablePrefix + "topic where isdelete=0 and isaudit=1 " + strboardid + 
						" order by TopicID asc) as Previous ) ";
				}
				// CompareTo is a string comparison, so values such as "2" or "10" trigger this.
				// int.Parse then needs the value to be numeric, and this bound is added on top of
				// the one above.
				if(Get("page").CompareTo("1")>0)
					SQL = SQL + " and TopicID > (select max(TopicID) from (select top " + 
						int.Parse(Get("page")).ToString() + " TopicID from " + Fetch.TablePrefix + "topic where isdelete=0 and isaudit=1 " + 
						strboardid + " order by TopicID asc) as Previous ) ";
				SQL = SQL + " order by TopicID asc";
				List = conn.GetDataTable(SQL);
			}
			else //如果检查的是回复表
			{
				// Reply listing: a reply is pending when isaudit=1 and LockTopic=0, and it must
				// join to its topic and that topic's board.
				string strboardid="";
				if(boardid!=0)
				{
					strboardid=" and " + PostTable + ".boardid=" + boardid.ToString(); 
				}
				if(Post("keyword")!=null && Post("keyword").Trim()!="" )
				{
					keyword = Post("keyword");
					if(strboardid.Trim()!="")
					{
						strboardid=strboardid+" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
					else
					{
						strboardid=" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
				}
				// Unlike the topic branch, this is a separate if. A posted and a query-string
				// keyword both add a title filter, and the query-string one is kept for the pager
				// URL.
				if(Get("keyword")!=null && Get("keyword").Trim()!="" )
				{
					keyword = Get("keyword");
					if(strboardid.Trim()!="")
					{
						strboardid=strboardid+" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
					else
					{
						strboardid=" and title like '%"+Text.SqlEncode(keyword)+"%'" ; 
					}
				}
				if(Post("sposttime").Trim()!="" || Post("eposttime").Trim()!="")
				{
					sposttime = Post("sposttime");
					eposttime= Post("eposttime");
					if(!IsDate(sposttime))
					{
						Throw("发表时间(开始)格式错误，或没有填写");
					}
					if(!IsDate(eposttime))
					{
						Throw("发表时间(结束)格式错误，或没有填写");
					}
					TimeSpan dtvalue= DateTime.Parse(sposttime)-DateTime.Parse(eposttime);
					if(dtvalue.TotalSeconds>0)
					{
						Throw("开始时间不能大于结束时间");
					}
					if(strboardid.Trim()!="")
					{
						// Time and board filters name PostTable explicitly because the joined
						// topic table has its own DateAndTime and boardid columns.
						strboardid=strboardid+" and "+PostTable+".DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and "+PostTable+".DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
					else
					{
						strboardid=" and "+PostTable+".DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and "+PostTable+".DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
				}
				if(Get("sposttime")!="" && Get("eposttime").Trim()!="" )
				{
					sposttime = Get("sposttime");
					eposttime= Get("eposttime");
					if(!IsDate(sposttime))
					{
						Throw("发表时间(开始)格式错误，或没有填写");
					}
					if(!IsDate(eposttime))
					{
						Throw("发表时间(结束)格式错误，或没有填写");
					}
					TimeSpan dtvalue= DateTime.Parse(sposttime)-DateTime.Parse(eposttime);
					if(dtvalue.TotalSeconds>0)
					{
						Throw("开始时间不能大于结束时间");
					}
					if(strboardid.Trim()!="")
					{
						strboardid=strboardid+" and "+PostTable+".DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and "+PostTable+".DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
					else
					{
						strboardid=" and "+PostTable+".DateAndTime>='"+Text.SqlEncode(DateTime.Parse(sposttime).ToString("g"))+"' and "+PostTable+".DateAndTime<='"+Text.SqlEncode(DateTime.Parse(eposttime).ToString("g"))+"'"; 
					}
				}
				if(Get("Act")!="")
				{
					_TplPager.Url="accesstopic.aspx?Act=list&PostBBS="+PostTable+"&boardid="+boardid+"&sposttime="+sposttime+"&eposttime="+eposttime+"&keyword="+Server.UrlEncode(keyword)+"&page={p}";
				}
				else
				{
					_TplPager.Url="accesstopic.aspx?PostBBS="+PostTable+"&boardid="+boardid+"&sposttime="+sposttime+"&eposttime="+eposttime+"&keyword="+Server.UrlEncode(keyword)+"&page={p}";
				}
				
				_TplPager.Total=(int)conn.GetScalar("select count(*) from "+Fetch.TablePrefix+"topic, "+
					Fetch.TablePrefix+
					"board, "+
					PostTable+
					" where "+Fetch.TablePrefix+
					"topic.topicid="+
					PostTable+
					".rootid and "+Fetch.TablePrefix+
					"topic.boardid="+Fetch.TablePrefix+
					"board.boardid and "+
					PostTable+
					".isaudit=1  and "+
					PostTable+
					".LockTopic=0 "+ 
					strboardid);
				_TplPager.Calculate();
				SQL="select top " + _TplPager.Per + " announceid as DealID, announceid,TopicID, title, PostUserName, " +
					PostTable+".DateAndTime, BoardType, "+Fetch.TablePrefix+"board.boardid from "+Fetch.TablePrefix+"topic, "+Fetch.TablePrefix+"board, "+PostTable+" where "+Fetch.TablePrefix+"topic.topicid="+PostTable+".rootid and "+Fetch.TablePrefix+"topic.boardid="+Fetch.TablePrefix+"board.boardid and "+PostTable+".isaudit=1  and "+PostTable+".LockTopic=0 "+strboardid+"";
				if(_TplPager.CurrentPage>1)
				{
					// The paging subquery reads only the post table, without the topic and board
					// join the main query uses.
					SQL = SQL + " and announceid > (select max(announceid) from (select top " + _TplPager.PreviousRecords.ToString() + 
						" announceid from " + PostTable + " where " + PostTable + ".isaudit=1 and " + PostTable + ".LockTopic=0 " + strboardid + 
						" order by announceid asc) as Previous ) ";
				}
				if((Get("page")).CompareTo("1")>0)
					SQL = SQL + " and announceid > (select max(announceid) from (select top " + 
						int.Parse(Get("page")).ToString() + " announceid from " + PostTable + " where " + PostTable + ".isaudit=1 and " + 
						PostTable + ".LockTopic=0 " + strboardid + " order by announceid asc) as Previous ) ";
				SQL = SQL + " order by announceid asc";
				List = conn.GetDataTable(SQL);
			}
			_TplPager._module = 0;
		}

		/// <summary>
		/// Soft-deletes one or more topics (Tid may be a comma list) and adjusts board and user
		/// counters to match. mEffectReplies is the reply count to take off PostNum.
		/// </summary>
		private void DeleteTopic(string mEffectReplies,string Tid,string mBid)
		{
			if(Tid == "") Prompt("没有指定要删除的主题！");
			if(!Utils.Text.IsNumberList(Tid)) Prompt("参数 Tid 不合法！");
	
			// The isdelete=0 condition keeps already deleted topics out of the count a. With
			// nothing newly deleted the method returns before touching any counter.
			int a=conn.Execute("update "+Fetch.TablePrefix+"topic set isdelete=1  where isdelete=0 and topicid in ("+Tid+")");
			if (a==0) return;

			string effectTopics=string.Empty;
			// Counts deleted topics posted today: SQL Server compares CONVERT style 10 strings,
			// Access compares DateValue.
			if(conn.Provider==DbProviderEnum.Mssql) 
			{
				effectTopics=conn.GetScalar("SELECT count(1) from "+Fetch.TablePrefix+"topic where CONVERT(char(10), dateandtime, 10)=CONVERT(char(10), GETDATE(), 10) and "+" topicid in ("+Tid+")").ToString();
			}
			else if (conn.Provider==DbProviderEnum.Access) 
			{
				effectTopics=conn.GetScalar("SELECT count(1) from "+Fetch.TablePrefix+"topic where DateValue(dateandtime) = DateValue(now()) and "+" topicid in ("+Tid+")").ToString();
			}
			if (conn.Provider==DbProviderEnum.Access) 
			{
				// Each counter drops by the amount, floored at zero when it is already at or below
				// it. TopicNum 10 with a=2 becomes 8; TopicNum 3 with a=5 becomes 0.
				conn.Execute("update "+Fetch.TablePrefix+"board set todaynum=IIF(todaynum<=0 OR todaynum<"+int.Parse(effectTopics)+", 0, todaynum-"+int.Parse(effectTopics)+"), TopicNum=IIF(TopicNum<=0 OR TopicNum<"+a+", 0, TopicNum-"+a+"), PostNum=IIF(PostNum<=0 OR PostNum<"+int.Parse(mEffectReplies)+", 0, PostNum-"+int.Parse(mEffectReplies)+") where boardid="+int.Parse(mBid));
			}
			else
			{
				conn.Execute("update "+Fetch.TablePrefix+"board set todaynum=(CASE WHEN todaynum<=0 OR todaynum<"+int.Parse(effectTopics)+" THEN 0 ELSE todaynum-"+int.Parse(effectTopics)+" END), TopicNum=(CASE WHEN TopicNum<=0 OR TopicNum<"+a+" THEN 0 ELSE TopicNum-"+a+" END), PostNum=(CASE WHEN PostNum<=0 OR PostNum<"+int.Parse(mEffectReplies)+" THEN 0 ELSE PostNum-"+int.Parse(mEffectReplies)+" END) where boardid="+int.Parse(mBid));
			}

			// Ordering by poster name puts each user's topics next to each other, so the loop can
			// count them in runs.
			DataTable dt = conn.GetDataTable("select PostUserName as name, title, class_label, boardid from "+Fetch.TablePrefix+"topic where topicid in ("+Tid+") order by PostUserName asc");
			string pre = string.Empty;
			string title = string.Empty;
			int num = 0;
			foreach(DataRow dr in dt.Rows)
			{
				title = dr["title"].ToString();
				// class_label 0 to 6 picks which per-type topic counter of the topic's own board
				// drops by one, floored at zero. Any other label changes no type counter.
				switch(dr["class_label"].ToString())
				{
					case "0":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_common=IIF(topicnum_common<=0, 0, topicnum_common-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_common=(CASE WHEN topicnum_common<=0 THEN 0 ELSE topicnum_common-1 END) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					case "1":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_vote=IIF(topicnum_vote<=0, 0, topicnum_vote-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_vote=(CASE WHEN topicnum_vote<=0 THEN 0 ELSE topicnum_vote-1 END) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					case "2":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_activity_convene=IIF(topicnum_activity_convene<=0, 0, topicnum_activity_convene-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_activity_convene=(CASE WHEN topicnum_activity_convene<=0 THEN 0 ELSE topicnum_activity_convene-1 END)  where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					case "3":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_merchandise=IIF(topicnum_merchandise<=0, 0, topicnum_merchandise-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_merchandise=(CASE WHEN topicnum_merchandise<=0 THEN 0 ELSE topicnum_merchandise-1 END)  where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					case "4":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_reward=IIF(topicnum_reward<=0, 0, topicnum_reward-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_reward=(CASE WHEN topicnum_reward<=0 THEN 0 ELSE topicnum_reward-1 END)  where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					case "5":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_video=IIF(topicnum_video<=0, 0, topicnum_video-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_video=(CASE WHEN topicnum_video<=0 THEN 0 ELSE topicnum_video-1 END) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					case "6":
						if(conn.Provider==DbProviderEnum.Access) 
						{
							conn.Execute("update "+Fetch.TablePrefix+"board  set  topicnum_pk=IIF(topicnum_pk<=0, 0, topicnum_pk-1) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						else
						{
							conn.Execute("update "+Fetch.TablePrefix+"board set topicnum_pk=(CASE WHEN topicnum_pk<=0 THEN 0 ELSE topicnum_pk-1 END) where boardid="+int.Parse(dr["boardid"].ToString())+"");
						}
						break;
					default:
						break;
				}
				// Run counting: when the name changes, the previous user's run is added to
				// UserDel. Names A,A,B add 2 for A here, and B's 1 is added after the loop.
				if(pre == (string)dr["name"]) num ++; else
				{
					if(pre!="")
						conn.Execute("update "+Fetch.TablePrefix+"user set UserDel=UserDel+"+num+" where UserName = '"+Text.SqlEncode(pre)+"'");
					pre = (string)dr["name"];
					num = 1;
				}
			}
			// Adds the final run, which the loop itself never writes.
			conn.Execute("update "+Fetch.TablePrefix+"user set  UserDel=UserDel+"+num+" where UserName = '"+Text.SqlEncode(pre)+"'");
			// Defaults for a board with no remaining topics: topic id 0, empty title and user, and
			// the current time.
			String[] values = {"0","","",DateTime.Now.ToString()};
			using(IDataReader reader = conn.GetReader("select top 1 topicid as id, title, lastreplyuser, LastPostTime as lastreplytime, PostUserName as name from "+Fetch.TablePrefix+"topic where boardid="+int.Parse(mBid)+" and isdelete=0 order by LastPostTime desc"))
			{
				if(reader.Read())
				{
					values[0] = reader[0].ToString();
					values[1] = reader[1].ToString();
					values[2] = reader[2].ToString();
					values[3] = reader[3].ToString();
					// A topic without a last reply user shows its poster instead.
					if(values[2] == null || values[2] == String.Empty) values[2] = reader[4].ToString();
				}
			}
			conn.Execute("update "+Fetch.TablePrefix+"board set lasttopicid="+int.Parse(values[0])+", lasttopictitle='"+SqlEncode(values[1])+"', lasttopicuser='"+Text.SqlEncode(values[2])+"', lasttopictime='"+Text.SqlEncode(values[3])+"' where boardid="+int.Parse(mBid));
			// Drops the cached board list and topped topics so they are rebuilt with the new
			// counters.
			Galraria.Utils.Caching.Remove("Index_BoardList");
			Galraria.Utils.Caching.Remove("ToppedTopics");
			// The logged title is from the last row in name order, cut to 40 characters.
			UtilityHandler.InsertLog("删除《" + Left(title,40,false) + "》等" + a + "个主题",user.Name,1, conn, "password", user.UserID, int.Parse(mBid));
			if(Utils.Text.IsNumberList(Tid))
			{
				string[] strIndex = Tid.Split(',');
				if(strIndex != null && strIndex.Length > 0)
				{
					uint[] intIndex = new uint[strIndex.Length];
					for(int i = 0; i < intIndex.Length && i < strIndex.Length; i++)
					{
						intIndex[i] = uint.Parse(strIndex[i]);
					}
					
					TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, intIndex);
				}
			}
		}

		/// <summary>
		/// Fetches title, body and format flags of one pending post. The post table name falls back
		/// to the topic table when it fails the name pattern, and DealID and topicid must be
		/// numeric or int.Parse throws.
		/// </summary>
		private DataTable GetDataByTopicID(String posttable, String DealID, String topicid)
		{
			string cmd = String.Empty;
			string TopicTable = Fetch.TablePrefix + "topic";
			if(!IsSafeTableName(posttable))
			{
				posttable = TopicTable;
			}
			if(posttable.Trim().ToLower() != TopicTable.ToLower())
			{
				// Reply case: fetches the pending, unlocked reply with AnnounceID DealID, joined
				// to its topic and board.
				cmd =	"select body,title,isformat,usingtag, " + Fetch.TablePrefix + "topic.dateandtime from " + 
					Fetch.TablePrefix +"topic, " + 
					Fetch.TablePrefix + "board, " + 
					posttable + " where " + 
					Fetch.TablePrefix + "topic.topicid=" + 
					posttable + ".rootid and " + 
					Fetch.TablePrefix + "topic.boardid=" + 
					Fetch.TablePrefix + "board.boardid and " + 
					posttable + ".isaudit=1  and " + 
					PostTable + ".LockTopic=0   and " + 
					posttable + ".AnnounceID=" + int.Parse(DealID);
			}
			else
			{
				// Topic case: this local PostTable hides the property and holds the post table
				// recorded on the topic row.
				object PostTable = conn.GetScalar("select PostTable from " + 
					TopicTable + " where TopicID=" + int.Parse(topicid));
				// Matches every post of the topic in its post table, in no set order; the caller
				// reads only the first row.
				cmd =	"select body,title,isformat,usingtag," + PostTable + ".dateandtime from " + 
					Fetch.TablePrefix + "topic, " + 
					Fetch.TablePrefix + "board, " + 
					PostTable + " where " + 
					Fetch.TablePrefix + "topic.topicid=" + 
					PostTable + ".rootid and " + 
					Fetch.TablePrefix + "topic.boardid=" + 
					Fetch.TablePrefix + "board.boardid and " +
					TopicTable + ".isaudit=1  and " + TopicTable + 
					".LockTopic=0 and " + 
					TopicTable + ".topicid=" + int.Parse(DealID);
			}
			
			return conn.GetDataTable(cmd);
		}

		/// <summary>
		/// Returns the raw sensitive word string from the board's audit settings file, or "" for
		/// board "0", a missing file or a file without the element.
		/// </summary>
		public string GetSensitiveChars(string boardid)
		{
			if("0"==boardid){return "";}
			// The board's audit_settings_id selects which checksetting_<id>.xml file is read.
			object xmlname= conn.GetScalar("select audit_settings_id from "+Fetch.TablePrefix+"board where boardid="+int.Parse(boardid));
			string title_characters=String.Empty;
			string filepath=Fetch.MapPath(Fetch.MapPath("files/localfiles/checksetting_"+xmlname.ToString()+".xml"));
			if(!File.Exists(filepath))
			{
				cache.Prompt("审核缓存文件不存在。");
				return "";
			}
			XmlTextReader xmlr=null;
			try
			{
				xmlr = new XmlTextReader(filepath);
				// With no resolver, the reader does not fetch external DTDs or entities referenced
				// by the file.
				xmlr.XmlResolver = null;
				xmlr.WhitespaceHandling = WhitespaceHandling.None;
				xmlr.MoveToContent();
				while(xmlr.Read())
				{
					// Every element is scanned, so if the element appears more than once, the last
					// one's text is returned.
					if("sensitive_character_list"==xmlr.Name)
					{title_characters=xmlr.ReadString();}
				}
			}
			catch(Exception ex)
			{
				// After a parse error the prompt is shown and whatever was read before the error
				// is still returned.
				cache.Prompt("错误的审核文件格式。"+ex.ToString());
			}
			finally
			{
				if(xmlr!=null&&xmlr.ReadState!=ReadState.Closed)
				{
					xmlr.Close();
					xmlr=null;
				}
			}
			return title_characters;
		}

		/// <summary>
		/// Marks one reply deleted by setting LockTopic=1, then updates board, topic and author
		/// counters. Tid is the root topic id and mBid its board.
		/// </summary>
		private void DeleteReply(string Tid,string _replyid,string mBid)
		{			

			DataTable dt = conn.GetDataTable("select UserName as name,Body as content, boardid from " + PostTable + " where AnnounceID=" + int.Parse(_replyid) );
			string mname="";
			if(dt.Rows.Count>0)
			{
				
				string mcontent =dt.Rows[0]["content"].ToString();
				// The author name stays "" when the reply row is not found.
				mname=(string)dt.Rows[0]["name"];
			}
			conn.Execute("update "+PostTable+" set LockTopic=1 where AnnounceID="+ int.Parse(_replyid));
			new pkpost().DeletePostDeal(conn,user,int.Parse(Tid),int.Parse(_replyid));

			// The board's today and post counts drop by one each, floored at zero.
			if(conn.Provider==DbProviderEnum.Access) 
			{
				conn.Execute("update "+Fetch.TablePrefix+"board set todaynum=IIF(todaynum<=0, 0, todaynum-1), PostNum=IIF(PostNum<=0, 0, PostNum-1) where boardid="+int.Parse(mBid));
			}
			else
			{
				conn.Execute("update "+Fetch.TablePrefix+"board set todaynum=(CASE WHEN todaynum<=0 THEN 0 ELSE todaynum-1 END), PostNum=(CASE WHEN PostNum<=0 THEN 0 ELSE PostNum-1 END) where boardid="+int.Parse(mBid)+"");
			}
			if(conn.Provider==DbProviderEnum.Mssql) 
			{
				// On SQL Server one statement lowers the topic's child count and sets
				// lastreplyuser to the newest remaining unlocked reply.
				conn.Execute("update "+Fetch.TablePrefix+"topic set child=(CASE WHEN child>0 THEN child-1 ELSE 0 END), lastreplyuser=(select top 1 username from "+PostTable+" where rootid="+int.Parse(Tid)+" and locktopic=0 and boardid>0 order by announceid desc) where topicid="+int.Parse(Tid));
			}
			else
			{
				// Other providers fetch that reply's user first and then update the topic with it.
				string replyuser = conn.GetScalar("select top 1 UserName from "+PostTable+" where RootID="+int.Parse(Tid)+" and LockTopic=0 order by AnnounceID desc").ToString();
				conn.Execute("update "+Fetch.TablePrefix+"topic set child=IIF(child<=0, 0, child-1), lastreplyuser='"+Text.SqlEncode(replyuser)+"' where topicid="+int.Parse(Tid));
			}
			// Adds one to the reply author's deleted-post count.
			conn.Execute("update "+Fetch.TablePrefix+"user  set UserDel=UserDel+1 where UserName='"+Text.SqlEncode(mname)+"'");
			if(Utils.Text.IsNumberList(Tid))
			{
				string[] strIndex = Tid.Split(',');
				if(strIndex != null && strIndex.Length > 0)
				{
					uint[] intIndex = new uint[strIndex.Length];
					for(int i = 0; i < intIndex.Length && i < strIndex.Length; i++)
					{
						intIndex[i] = uint.Parse(strIndex[i]);
					}
					
					TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, intIndex);
				}
			}
			
		}


		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent attaches Page_Load to the Load event before the base
			// initialisation runs.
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
