/*
 * Serves the page for replying to a forum topic, optionally quoting an earlier post. On a normal
 * request, Page_Load loads the quoted post into the editor, reads the topic and board conditions,
 * checks the user's rights and prepares the editor. When the form posts DvHtmlEditorSubmit as "1",
 * it checks limits and content length, saves the reply as an Article and shows a success prompt
 * with links back. The constructor reads topicid and replyid from the query string, and the editor
 * field, created in Page_Load, is shared by every helper. GetQouteInfo must run before
 * ReadConditionInfo because it can replace _topicid, which the condition query then uses.
 */
using System;
using System.Data;
using Galraria.Web;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// 论坛 - 发表新回复页面
	/// </summary>
	public class topic_addreply: Kernel.Main
	{
		#region Class Members

			/// <summary>
			/// Id of the post being quoted; it stays 0 when replyid is absent or not numeric, and 0
			/// means no quote.
			/// </summary>
			private int _replyid;
			/// <summary>
			/// Topic being replied to; GetQouteInfo may overwrite it with the quoted post's RootID.
			/// </summary>
			private int _topicid;
			/// <summary>
			/// Created in Page_Load rather than the constructor, so anything touching it must run
			/// after that point.
			/// </summary>
			protected Kernel.HtmlEditor editor;
			/// <summary>
			/// Set true only by GetQouteInfo when a reply id is present; Page_Load then also checks
			/// the AllowQuote board power.
			/// </summary>
			private bool _quoted;
			
		#endregion

		#region Constructor

			/// <summary>
			/// 构造
			/// </summary>
			public topic_addreply()
			{
				this._topicid = int.Parse(Get( "topicid", Galraria.Utils.CheckGetEnum.Number ));
				// replyid is optional: it is parsed only when numeric, otherwise _replyid keeps
				// its default of 0.
				if( IsNumeric( Get( "replyid" ) ) )
				{
					this._replyid = int.Parse(Get( "replyid" ));
				}
				this._quoted = false;
			}

		#endregion

		#region Override Members
	
			/// <summary>
			/// 绑定编辑器到模板的属性
			/// </summary>
			protected new Kernel.HtmlEditor _TplEditor_
			{
				// Hides the base property with new so the template binds to this page's editor,
				// which is null until Page_Load assigns it.
				get
				{
					return this.editor;
				}
			}
			
		#endregion

		#region Support Methods
		
			/// <summary>
			/// 移除隐藏内容
			/// </summary>
			/// <param name="content">原始内容</param>
			/// <returns>修改后的内容</returns>
			private string RemovePartOfRequireReply( string content )
			{
				string pattern;			
				// Every hide block is stripped in two steps: tags are first normalised to upper
				// case so the ordinal-style IndexOf search below matches any spelling.
				pattern = @"\[(\/)?hide\]";
				// The optional slash is captured into $1, so "[hide]" becomes "[HIDE]" and
				// "[/Hide]" becomes "[/HIDE]".
				content = System.Text.RegularExpressions.Regex.Replace( content, pattern, "[$1HIDE]", System.Text.RegularExpressions.RegexOptions.IgnoreCase );
				int start = 0;
				// Searching resumes at the same start because Remove shifts the rest of the text
				// left; an unclosed [HIDE] ends the loop and is left in place.
				while( (start = content.IndexOf( "[HIDE]", start )) != -1 )
				{
					int end = content.IndexOf( "[/HIDE]", start );
					if( end == -1 )
						break;
										
					// 7 is the length of "[/HIDE]". Example: in "a[HIDE]x[/HIDE]b", start is 1 and
					// end is 8, so 14 characters are removed, leaving "ab".
					content = content.Remove( start, end - start + 7 );
				}

				return content;
			}
			
			/// <summary>
			/// 获取要回复的帖子的信息
			/// </summary>
			private void GetQouteInfo()
			{
				// The user name is always set; without a reply id only the topic id is set and the
				// editor content is left untouched.
				this.editor.UserName = user.Name;
				
				if( this._replyid == 0 )
				{
					this.editor.TopicId = this._topicid;
					return;
				}

				this._quoted = true;
				Data.Connection conn = this.conn;
				// The topic row names the table holding its posts; a null or empty value falls
				// back to the current post table.
				string sql = "SELECT posttable FROM " + Galraria.Utils.Fetch.TablePrefix + "topic WHERE topicid=@TopicId";
				string posttable = (string) conn.GetScalar( sql, conn.CreateParameter( "@TopicId", DbType.Int32, this._topicid ) );
				if( posttable == null || posttable.Length == 0 )
				{
					posttable = Kernel.Property.CurrentPostTable;
				}
				// Joins the quoted post with its author's user row to get the root topic, mask
				// flag, author, time, body and author flags.
				System.Data.IDataReader reader = conn.GetReader( "select r.RootID as topicid,r.mask as lonemask, r.UserName as name, r.DateAndTime as addtime, r.Body as content, u.LockUser as islock, u.isdelete, u.UserHidden as ishide from " + posttable + " r inner join " + Utils.Fetch.TablePrefix + "user u on r.UserName=u.UserName where r.AnnounceID=" + this._replyid.ToString() );
				if( !reader.Read() )
				{
					reader.Close();
					Prompt("没有找到记录");
				}
				string content = "";
				string name = reader["name"].ToString();
				string addtime = reader[ "addtime" ].ToString();
				// The topic id comes from the post's RootID, so the later condition checks use the
				// topic the quoted post belongs to.
				this.editor.TopicId = this._topicid = (int)reader["topicid"];
				// The body is copied only when the author is not hidden; otherwise the quote frame
				// is built around empty text.
				if (!(bool)reader["ishide"]) 
				{
					content = this.RemovePartOfRequireReply( (string)reader["content"] );
					// The greedy match runs from the first opening quote tag to the last closing
					// one. For example, "[quote]a[/quote]b[quote]c[/quote]" is removed entirely,
					// including "b".
					string pattern = @"\[quote(title)?\][\s\S]*\[\/quote(title)?\]";
					content = System.Text.RegularExpressions.Regex.Replace( content, pattern, "", System.Text.RegularExpressions.RegexOptions.IgnoreCase );
					// Edit notices are removed; without Singleline this pattern does not cross
					// line breaks.
					pattern = @"\[该帖子由.*最后编辑\]";
					content = System.Text.RegularExpressions.Regex.Replace( content, pattern, "" ).Trim();;
					// With Singleline the greedy match spans lines, from the first quote div to
					// the last closing div.
					content = System.Text.RegularExpressions.Regex.Replace( content, "<div class=\"quote\">.*</div>", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline );
				}
				string islock = reader["islock"].ToString();
				bool lonemask = (bool)reader["lonemask"];
				reader.Close();
				this.editor.Content = "<fieldset><legend><b> " + name + " </b>于 " + addtime + " 在大作中提到</legend>" + content + "</fieldset>";
				// The overrides below run in order and each replaces the content, so when several
				// apply the mask message wins, then the locked-user message, then the money
				// message.
				int limitmny = (int) conn.GetScalar( "select money from " + Galraria.Utils.Fetch.TablePrefix + "topic where topicid=" + this._topicid.ToString() );
				if (limitmny > 0)
				{
					this.editor.Content = "<fieldset><legend><b> 提示 </b></legend>这是一个金钱帖，因此内容已被屏蔽！</fieldset>";
				}
				if (islock == "2")
				{
					this.editor.Content = "<fieldset><legend><b> 提示 </b></legend>发帖用户已被屏蔽，因此内容已被屏蔽！</fieldset>";
				}
				if (lonemask)
				{
					this.editor.Content = "<fieldset><legend><b> 提示 </b></legend>被引用的内容已被屏蔽！</fieldset>";
				}
			}
			
			/// <summary>
			/// 读取相关条件的信息
			/// </summary>
			private void ReadConditionInfo()
			{
				string sql;
				System.Data.IDataReader reader;
				int limitexp;
				int replyRequire;
				bool isLocked;
				bool isSelf;
				bool isAdmin;

				// Joins the topic with its board, restricted to a topic whose isdelete flag is 0.
				sql =
					"select "
						+ Galraria.Utils.Fetch.TablePrefix + "board.audit_settings_id as audit_settings_id,"
						+ Galraria.Utils.Fetch.TablePrefix + "topic.limitexp, "
						+ Galraria.Utils.Fetch.TablePrefix + "topic.PostUserName as name, "
						+ Galraria.Utils.Fetch.TablePrefix + "topic.title, "
						+ Galraria.Utils.Fetch.TablePrefix + "topic.boardid, "
						+ Galraria.Utils.Fetch.TablePrefix + "board.BoardType as boardname, "
						+ Galraria.Utils.Fetch.TablePrefix + "board.replyrequire, "
						+ Galraria.Utils.Fetch.TablePrefix + "board.BoardMaster as admins, "
						+ Galraria.Utils.Fetch.TablePrefix + "topic.LockTopic as islock "
					+ "from " + Galraria.Utils.Fetch.TablePrefix + "topic inner join "
						+ Galraria.Utils.Fetch.TablePrefix + "board on "
						+ Galraria.Utils.Fetch.TablePrefix + "topic.boardid=" + Galraria.Utils.Fetch.TablePrefix + "board.boardid "
					+ "where "
						+ Galraria.Utils.Fetch.TablePrefix + "topic.topicid=" + this._topicid.ToString()
						+ " and " + Galraria.Utils.Fetch.TablePrefix + "topic.isdelete=0";
				reader = this.conn.GetReader( sql );
				if( !reader.Read() )
				{
					reader.Close();
					Prompt("没有找到主题，可能已经被删除。");
				}
				limitexp = (int)reader["limitexp"];
				this.editor.audit_settings_id = uint.Parse( reader["audit_settings_id"].ToString() );
				replyRequire = (int)reader["replyrequire"];
				isLocked = (bool)reader[ "islock" ];
				// Plain string equality, so the poster name must match the current user's name
				// exactly, including case.
				isSelf = ((string)reader[ "name" ] == user.Name);
				isAdmin = user.TheUserIsBoardMaster(reader[ "admins" ].ToString());
				this.editor.BoardId = (int)reader[ "boardid" ];
				this.editor.HiddenTitle = (string)reader[ "title" ];
				reader.Close();
				// This limit check runs only when a specific post is being quoted.
				if ( this._replyid != 0 )
				{
					//如果不是回复则不检查
					this.user.GetUserLimit((uint)this.editor.BoardId ,new int[]{0,33});
				}
				// The board navigation must be built before the reply entry is added, because
				// InitEditor later takes the last navigation title as the editor caption.
				this.InitBoardNavBy( this.editor.BoardId, true );
				this._TplNav_.Add( "发表回复", "" );
				this._TplHeader_.HtmlTitle = "对《" + this.editor.HiddenTitle + "》发表观点";
				this._TplNav_.Visible = true;

				this.CheckUserPower( replyRequire, limitexp, isLocked, isAdmin, isSelf);
			}
			
			/// <summary>
			/// 依据条件判断当前用户发帖权限
			/// </summary>
			/// <param name="replyRequire">发回复贴所需的级别</param>
			/// <param name="requireExp">发回复所需的经验值</param>
			/// <param name="isLocked">指示帖子是否已被锁定</param>
			/// <param name="isAdmin">指示当前用户是任是管理组成员</param>
			/// <param name="isSelf">指示当前用户是否是原贴作者</param>
			private void CheckUserPower( int replyRequire, int requireExp , bool isLocked, bool isAdmin, bool isSelf )
			{
				// Checks run in order. The experience rule is waived for board masters and the
				// topic's author, while the level and lock rules are waived only for board
				// masters. Example: requireExp 100 and Experience 50 for a plain user who is not
				// the author triggers the score prompt.
				if(!user.IsOveredNewRegWaiting)
				{
					Prompt("新会员必须在注册超过" + base.config["WaitMinutesToPostAfterReg"] + "分钟之后才能发言。");
				}
				// A requireExp of 0 or less turns the experience rule off.
				if(requireExp>0 && requireExp > user.Experience && !isAdmin && !isSelf)
				{
					Prompt("你的积分不够，不能对该主题进行回复。");
				} 
				if( replyRequire > user.Power && ! isAdmin)
				{
					Prompt("你的身份是" + Handlers.UserHandler.GroupName( user.Power, this.conn ) + "，本版面发表回帖需要" + Handlers.UserHandler.GroupName( replyRequire, this.conn ) + "以上身份。");
				}
				if( isLocked && ! isAdmin )
				{
					Prompt("此主题已经被锁，你不能对它发表回帖。");
				}
			}		

		#endregion
		
		#region Form/Action Handler
			/// <summary>
			/// 显示表单屏障，用于门控表单
			/// </summary>
			/// <param name="conn">数据库连接对象</param>
			/// <param name="boardid">版块标识</param>
			/// <param name="roleid">角色标识</param>
			/// <param name="userep">经验值 for 用于检测权限</param>
			/// <returns>Void</returns>
			public void ShowFormGard(  Data.Connection conn, uint boardid, uint roleid, uint userid, int userep )
			{
				// Maps the action code to a limit id: "1" checks 22, and "0", "2", "3", "4" or "6"
				// check 24; any other code checks nothing.
				if (this._HtmlAction_ == "1")
				{
					this.user.GetUserLimit( boardid, new int[]{0, 22} );
					return;
				}
				if (this._HtmlAction_ == "0" || this._HtmlAction_ == "2" || this._HtmlAction_ == "3" || this._HtmlAction_ == "4" || this._HtmlAction_ == "6" )
				{
					this.user.GetUserLimit( boardid, new int[]{0, 24} );
					return;
				}
			}
		#endregion

		#region Web Form Designer generated code
		
			/// <summary>
			/// 处理事件
			/// </summary>
			/// <param name="sender">触发此方法的对象</param>
			/// <param name="e">包含 EventArgs 的事件数据</param>
			private void Page_Load( object sender, System.EventArgs e )
			{
				int RegWaitTime  = int.Parse(this.config["WaitMinutesToPostAfterReg"].ToString()); 
				// When no join date is found, the current time is used instead.
				object regdate = this.conn.GetScalar("select JoinDate from "  + Galraria.Utils.Fetch.TablePrefix + "user where userid=" + this.user.UserID) ?? DateTime.Now;
				double  regwaittime = Math.Floor(Galraria.bbs.Handlers.UserHandler.CheckPostTime(this.conn,regdate.ToString(),RegWaitTime));
				// A floored result above zero is shown to the user as the minutes still to wait.
				if (regwaittime > 0)
				{
					Prompt("系统设置注册" + RegWaitTime + "分钟后才能发贴,再过" + regwaittime + "分钟才可以发贴!");
				}				
				//发表新回复权限判断 Start
				object boardStr = this.conn.GetScalar("select boardid from " + Galraria.Utils.Fetch.TablePrefix + "topic where topicid=@TopicId", this.conn.CreateParameter("@TopicId", DbType.Int32, this._topicid));
				if (boardStr == null)
					Prompt("您要查找的帖子不存在！");
				uint boardid = uint.Parse(boardStr.ToString());
				// Board settings are read by position: [5] selects the time mode and [6] to [29]
				// hold one flag per hour of the day.
				Galraria.bbs.Entity.BoardSetting settings = Galraria.bbs.Entity.ForumCaching.GetBoardSettingByBoardId(boardid);

				#region 判断用户权限
				// In mode "2" or "1", the slot for hour i is i+6. For example, at 14:00
				// settings[20] is checked, and "0" there triggers the prompt. The two branches
				// differ only in their message.
				if (settings[5] == "2")
				{
					//指示只读时间，此时应关闭帖子浏览
					for (int i = 0; i <= 23; i++)
					{
						UInt16 timeIndex = (UInt16)(i + 6);
						if (settings[timeIndex] == "0")
						{
							//表示关闭
							if (i.ToString() == (DateTime.Now.Hour).ToString())
							{
								this.Prompt("本版块在本时间段为只读状态，暂时不能浏览主题。");
								break;
							}
						}
					}
				}
				else if (settings[5] == "1")
				{
					//指示浏览时间段，此时应关闭帖子浏览
					for (int i = 0; i <= 23; i++)
					{
						UInt16 timeIndex = (UInt16)(i + 6);
						if (settings[timeIndex] == "0")
						{
							//表示关闭
							if (i.ToString() == (DateTime.Now.Hour).ToString())
							{
								this.Prompt("本版块在本时间段为关闭状态，暂时不能浏览主题。");
								break;
							}
						}
					}
				}
				#endregion

				this.editor = new Kernel.HtmlEditor();	
				// The form-post branch; any other request shows the reply form.
				if("1" == base.Request.Form[ "DvHtmlEditorSubmit" ])
				{	
					this.ShowFormGard( conn, (uint)this.editor.BoardId, (uint)this.user.RoleId, (uint)this.user.UserID, this.user.Experience );
					this.GetBoardSettings((uint)this.editor.BoardId, "isRead");
					try
					{
						string[] strategy = user.GetStrategy( Galraria.bbs.Kernel.StrategyEnum.pop_strategy, this.conn );
						if( user.Power != 1 && strategy != null )
						{
							// The length must lie strictly between settings[40] and settings[39].
							// For example, with 5 and 1000, a length of exactly 5 also alerts.
							// Users with Power 1 skip this check, and any exception leaves it
							// unchecked.
							if( this.editor.Content.Length <= int.Parse( settings[40] ) 
								|| this.editor.Content.Length >= int.Parse( settings[39] ) )
							{
								Handlers.UtilityHandler.UserAlert("回复内容的字符数应 " + settings[40] + " 到 " + settings[39] + " 之间");
							}
						}
					}
					catch
					{}
					// The hidden form token is checked before anything is saved.
					this.editor.CheckHiddenInputToken();
										
					string Message = "";
					// cheBoar is set to the editor's audit settings id and initialised before
					// being passed to SaveAsNewReply.
					cheBoar.Id=(int)this.editor.audit_settings_id;
					cheBoar.InitXlmData(1);
					Galraria.bbs.Entity.Article obj = new Galraria.bbs.Entity.Article();
					obj.user				= this.user;
					obj.BoardId				= this.editor.BoardId;
					obj.TopicId				= this.editor.TopicId;
					obj.Author				= this.user.Name;
					obj.AuthorID			= this.user.UserID;
					obj.Title				= this.editor.HiddenTitle;
					// Only Content passes through FilterXSS; FormatContent is copied straight from
					// the editor.
					obj.Content				= new Galraria.Utils.UbbCode().FilterXSS(this.editor.Content);
					obj.UsingTag			= this.editor.UsingTag;
					obj.FormatContent		= this.editor.FormatContent;
					obj.AttachIds			= this.editor.AttachIds;
					obj.SaveAsNewReply( this.conn, user.UserBaseStrategy, this.user , cheBoar, ref Message ,this.editor.audit_settings_id );

					Handlers.UtilityHandler.Prompt( "恭喜，您已成功发表了回帖。",
						"发表成功",
						"返回刚才回复的主题," +Rewrite("topic.aspx?topicid=" + obj.TopicId + "&page=65535",  "last-" + obj.TopicId + Extension) + "|" +
						"返回主题列表," +Rewrite("board.aspx?boardid=" + obj.BoardId ,  "board-" + obj.BoardId + Extension),Rewrite("topic.aspx?topicid="+obj.TopicId + "&page=65535","last-" + obj.TopicId + Extension), false, "", true);
				}
				else
				{					
					// Order matters: GetQouteInfo fixes the topic id, ReadConditionInfo sets the
					// BoardId used by the later checks, and InitEditor needs the navigation built
					// there.
					this.GetQouteInfo();					
					this.ReadConditionInfo( );
					this.ShowFormGard( this.conn, (uint)this.editor.BoardId, (uint)this.user.RoleId, (uint)this.user.UserID, this.user.Experience );
					if( this._quoted )
					{
						this.CheckBoardPower( this.editor.BoardId, Kernel.BoardStrategyEnum.AllowQuote );
					}
					Galraria.bbs.Handlers.UserHandler.CheckBoardPower( this.user, this.editor.BoardId, Kernel.BoardStrategyEnum.AllowNewReply, this.conn );
					this.InitEditor( );		
					Handlers.UserHandler.CheckAllowPower( this.user, Kernel.PopStrategyEnum.AllowNewReply, this.conn );
					// The topic title in the online-status text is cut to 30 characters by Left.
					string detail = "回复: <a href=\""+Rewrite("topic.aspx?topicid="+this._topicid,  "topic-" + this._topicid + Extension)+"\">" + Left(this.editor.HiddenTitle, 30) + "</a>";
					Handlers.OnlineHandler.TraceUserStatus( this.user, detail, this.editor.BoardId, this.conn );
				}
				// Both branches end by putting the editor in new-reply mode before Finish.
				this.editor.Mode = Kernel.EditorModeEnum.NewReply;
				this.Finish();
			}
			
			/// <summary>
			/// 初始化编辑器
			/// </summary>
			private void InitEditor( )
			{
				this.editor.AllowUploadAttach = Handlers.UserHandler.IsBoardAllow( this.user, this.editor.BoardId, Kernel.BoardStrategyEnum.AllowUpload, this.conn );
				// The caption is the last navigation title, which is the reply entry added in
				// ReadConditionInfo.
				this.editor.Caption = _TplNav_.GetTitleByIndex( _TplNav_.Count - 1 );
				
				try
				{
					string[] strategy = user.GetStrategy( Galraria.bbs.Kernel.StrategyEnum.pop_strategy, this.conn );
					if( user.Power != 1 && strategy != null )
					{
						Galraria.bbs.Entity.BoardSetting settings = Galraria.bbs.Entity.ForumCaching.GetBoardSettingByBoardId( (uint)this.editor.BoardId );
						// ContentSize is max minus min, for example 1000 - 5 = 995. Any parse
						// failure is swallowed and the editor keeps its defaults.
						this.editor.ContentSize = int.Parse( settings[39] ) - int.Parse( settings[40] );
						this.editor.LimitExp = int.Parse( strategy[25] );
						this.editor.LimitMny = int.Parse( strategy[26] );
					}
				}
				catch
				{}
			}
		#endregion
		
		#region Web Form Designer generated code
			
			/// <summary>
			/// 重载触发事件
			/// </summary>
			/// <param name="e">参数</param>
			protected override void OnInit(EventArgs e)
			{
				//
				// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
				//
				InitializeComponent();
				// InitializeComponent runs first so Page_Load is attached to Load before the base
				// initialisation.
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
