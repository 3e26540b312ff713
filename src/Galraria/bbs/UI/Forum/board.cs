/*
 * Renders one forum board's topic list and handles the moderator actions and quick new-topic posts
 * sent back to it. The constructor reads the board id from the query string, loads the user's
 * limits and the board setting, and checks the board's hourly schedule. Page_Load then takes one
 * of two paths. A quick-post submission saves a new topic and prompts. Otherwise the listing path
 * runs in a fixed order: board status and pager total, posted moderator actions, the list filter,
 * paging, last visit time, topics, classes and the editor. The query values recent, recentday, pt,
 * filter, classid and page choose the counting query and the TopicList factory, and the template
 * reads the results through protected properties.
 */
using System;
namespace Galraria.bbs.UI.Forum
{
	using System.Data;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Galraria.bbs.Controls;
	
	/// <summary>
	///		board 摘要说明。
	/// </summary>
	public class board : Galraria.bbs.Kernel.Main
	{
		/// <summary>
		/// Parsed from the "boardid" query value in the constructor and used in every query, cache
		/// lookup and link on this page.
		/// </summary>
		private int _boardid;
		/// <summary>
		/// 帖子类型 0普通贴 1置顶贴 2总置顶 ... 
		/// </summary>
		private Byte _isTop;
		/// <summary>
		/// Set in GetBoardStatus when the current user is among the board masters. CheckUserPower
		/// uses it to skip the browse-level check and the topic-level editor hiding.
		/// </summary>
		private bool _isAdmin;
		private bool _isContainChild;
		/// <summary>
		/// WHERE clause built by SetSqlFilterForList and appended to count queries in SetPageIndex,
		/// so it must be built first.
		/// </summary>
		private string _sqlFilter;

		/// <summary>
		/// Set by GetLastVisitTime and exposed to the template through LastVisitTime.
		/// </summary>
		private DateTime _lastVisitTime;
		/// <summary>
		/// Cached board setting, read by numeric index. It is null when the cache has no entry, and
		/// the constructor's hour checks are then skipped.
		/// </summary>
		protected Galraria.bbs.Entity.BoardSetting bs = null; 

		//显示分割线
		private void SetTopDelimitLine(bool istop, bool istopall)
		{
			// Acts only on the page whose number equals topPages, which is 0 unless changed, and
			// never once the state is 3.
			if (_TplPager.CurrentPage != topPages || _isTop == 3) return;
			// The first topped or globally topped item moves state 1 to 2, so the template can
			// draw the divider once.
			if(_isTop == 1 && (istop || istopall))
				_isTop = 2;
		}

		/// <summary>
		/// Returns the icon name by precedence: global top, then top, then a non-zero vote id, then
		/// classical, then locked, else normal. For example, istop and islock both true give "top".
		/// </summary>
		protected string GetNameOfIcon1(bool istop, bool istopall, bool isclassical, bool islock, int voteid)
		{
			if (istopall) return "topall";
			if (istop) return "top";
			if (voteid != 0) return "vote";
			if (isclassical) return "classical";
			if (islock) return "locked";
			return "normal";
		}
 
		protected Galraria.bbs.Controls.TableHeader onlinelistheader;
		protected Repeater boardlist, userlist, topiclist;
		protected Galraria.Controls.Img addtopic, addvote;
		/// <summary>
		/// Created in Page_Load, not at construction, so every method that uses the pager must run
		/// after Page_Load has started.
		/// </summary>
		protected Galraria.bbs.Kernel.TempPager _TplPager;
		protected Galraria.Controls.Span admins;
		protected HtmlSelect operate;
		
		/// <summary>
		///		说明类型
		/// </summary>
		private int topPages = 0;
		/// <summary>
		/// Tab captions filled at the end of Page_Load. Slot 0 is not set here; slots 1 to 3 are
		/// set only when the board has children, rules or classes.
		/// </summary>
		protected string[] Tabs = new string[4];
		/// <summary>
		/// Counts the optional tabs that were filled, from 0 to 3.
		/// </summary>
		protected int TabIndex = 0;

		//获取过滤的字符
		private void SetSqlFilterForList()
		{
			#region
			// Base filter for the normal list: this board, neither topped nor globally topped, and
			// not deleted.
			System.Text.StringBuilder nosticky = new System.Text.StringBuilder( " where boardid=" + this._boardid.ToString() + " and istopall=0 and istop=0 and isdelete=0 ");
			//使用精华过滤器进行过滤,点击过滤 第三种分支
			if (Get("filter") == "classical") {
				//权限检查，末枚举精华的权限
				CheckBoardPower(this._boardid, Galraria.bbs.Kernel.BoardStrategyEnum.AllowElite);
				// Both the board strategy and the user's strategy must allow elite viewing before
				// the classical filter is applied.
				Galraria.bbs.Handlers.UserHandler.CheckAllowPower(this.user, Galraria.bbs.Kernel.PopStrategyEnum.AllowViewElite, this.conn);

				// isclassical<>0 keeps any non-zero elite flag, not only 1. The pager item carries
				// filter=classical forward.
				nosticky.Append(" and isclassical<>0 ");
				_TplPager.SetItem("filter", "classical");
			}

			// classid is appended only when numeric, so the int.Parse below does not throw on it.
			if (IsNumeric(Get("classid"))) {
				nosticky.Append(" and classid = ");
				nosticky.Append(int.Parse(Get("classid"))); 
			}

			// Any non-empty recent value turns on the date window. recentday then goes through
			// int.Parse and throws FormatException when not numeric.
			if (Get("recent") != string.Empty) {
				// SQL Server counts days with datediff(day, ..., getdate()) and the other provider
				// with datediff('d', ..., now()). With recentday=7, a topic dated 7 calendar days
				// back still passes and one 8 days back does not.
				if (conn.Provider == Galraria.Utils.DbProviderEnum.SqlServer) {
					nosticky.Append(" and datediff(day,DateAndTime,getdate())<=");
					nosticky.Append(int.Parse(Get("recentday")));
				} else { 
					nosticky.Append(" and datediff('d',DateAndTime,now())<=");
					nosticky.Append(int.Parse(Get("recentday")));
				}
			}
			// Kept for SetPageIndex, which runs right after this in Page_Load.
			this._sqlFilter = nosticky.ToString();
			nosticky = null;
			#endregion
		}

		private bool _ismange = false;
		protected Galraria.bbs.Kernel.HtmlEditor editor;
		/// <summary>
		/// True when board setting 62 is "1" together with user limit 58, or when any one of the
		/// listed user limits is "1". Once true it is stored in _ismange and never reset, so later
		/// reads in the same request stay true. SaveAdminOperate ignores posted events when this is
		/// false.
		/// </summary>
		protected bool ismanage
		{
			get
			{
				//allowmanagetopic
				if(("1" == this.bs[62] && this.user.GetUserLimitValue(58) == "1") ||
					(this.user.GetUserLimitValue(36) == "1" ||
					this.user.GetUserLimitValue(36) == "1" ||
					this.user.GetUserLimitValue(40) == "1" ||
					this.user.GetUserLimitValue(46) == "1" ||
					this.user.GetUserLimitValue(41) == "1" ||
					this.user.GetUserLimitValue(50) == "1" ||
					this.user.GetUserLimitValue(42) == "1" ||
					this.user.GetUserLimitValue(43) == "1" ||
					this.user.GetUserLimitValue(47) == "1" ||
					this.user.GetUserLimitValue(43) == "1" ||
					this.user.GetUserLimitValue(44) == "1" ||
					this.user.GetUserLimitValue(55) == "1" ||
					this.user.GetUserLimitValue(56) == "1" ||
					this.user.GetUserLimitValue(38) == "1" ||
					this.user.GetUserLimitValue(57) == "1" ||
					this.user.GetUserLimitValue(58) == "1" ||
					this.user.GetUserLimitValue(59) == "1"))
					this._ismange = true;

				return this._ismange;
			}
		}
		
		/// <summary>
		/// 初始化变量
		/// </summary>
		public board()
		{
			// Runs before the page lifecycle, so the board id, the user limits and the board
			// setting are ready before OnInit and Page_Load.
			this._isTop = 1;
			// Uses CheckGetEnum.None. int.Parse throws when the boardid value is missing or not an
			// integer, so the page cannot be built without a numeric board id.
			this._boardid = int.Parse(this.Get("boardid", Galraria.Utils.CheckGetEnum.None));
			// Loads the user's limits for this board. Page_Load repeats this call with the same
			// id.
			user.InitUserLimit((uint)this._boardid);
			this.bs = Galraria.bbs.Entity.ForumCaching.GetBoardSettingByBoardId((uint)this._boardid);
			if(this.bs != null){
				// Setting 5 selects a schedule mode: "2" gives the read-only message and "1" the
				// closed message. Any other value skips the hour check.
				if(this.bs[5].ToString() == "2"){
                    #region
					// Hour i maps to setting index i + 6, so hour 0 reads index 6 and hour 23
					// reads index 29. At 14:30 server time, index 20 is checked, and a "0" there
					// shows the prompt.
					for(int i=0; i <= 23; i ++){
						ushort a = (ushort)(i + 6);
						if(this.bs[a].ToString() == "0"){
							// Compares the string forms of the loop hour and the current hour, so
							// only the current hour's flag can match; the loop stops at that
							// match.
							if(i.ToString() == System.DateTime.Now.Hour.ToString()){
								this.Prompt("本版块在本时间段为只读状态，暂时不能浏览主题。");
								break;
							}
						}
					}
					#endregion
				}
				else if(this.bs[5].ToString() == "1"){
                    #region
					// Same hour-to-index mapping as the read-only branch, with the closed-board
					// message.
					for(int i = 0; i <= 23; i ++){
						ushort a = (ushort)(i + 6);
						if(this.bs[a].ToString() == "0"){
							if(i.ToString() == System.DateTime.Now.Hour.ToString()){
								this.Prompt("本版块在本时间段为关闭状态，暂时不能浏览主题。");
								break;
							}
						}
					}
					#endregion
				}

			}
			// Created here so that CheckUserPower, InitEditor and the quick-post branch can all
			// reach the same editor instance.
			this.editor = new Galraria.bbs.Kernel.HtmlEditor();
		}
		/// <summary>
		/// True whenever the recent query value is non-empty, whatever its content. It is read
		/// fresh from the request on each access.
		/// </summary>
		public bool Recent
		{
			get
			{
				if(Get("recent")!= string.Empty)
					return true;
				else
					return false;
			}
			set
			{
				this.mRecent = value;
			}
		}
		/// <summary>
		/// Parses recentday when present and defaults to 1 otherwise. A non-numeric value throws
		/// FormatException.
		/// </summary>
		public int RecentDay
		{
			get
			{
				if(Get("recentday") != string.Empty)
					return int.Parse(Get("recentday"));
				else
					return 1;
			}
			set
			{
				this.mRecentDay = value;
			}
		}
		private bool mRecent = false;
		private int mRecentDay = 1;
		private string mKeyWord;
		/// <summary>
		/// Built lazily as " - " followed by board setting 52 and then cached. When the board has
		/// no cached setting it returns "" without caching, so the next read looks again.
		/// </summary>
		protected override string KeyWord{
			get{
				if(this.mKeyWord == null)
				{
					Galraria.bbs.Entity.BoardSetting boardsetting= Galraria.bbs.Entity.ForumCaching.GetBoardSettingByBoardId((uint)this._boardid);;
					if(boardsetting == null)
					{
						return "";
					}
					mKeyWord =" - "+ boardsetting[52].ToString();
				}
				return this.mKeyWord;
			}
			set{
				this.mKeyWord = value;
			}
		}
		/// <summary>
		/// Page size for replies: board setting 44 when the board has a setting, otherwise the
		/// site-wide PageSizeOfReplies config value.
		/// </summary>
		public uint PageSizeOfReplies{
			get{
				int rel;
				if(this.GetBoardSet((uint)this._boardid) == null)
				{
					rel = int.Parse(base.config["PageSizeOfReplies"]);
				}
				else
				{
					rel = int.Parse(this.GetBoardSet((uint)this._boardid)[44]);
				}
				return (uint)rel;
			}
		}

		/// <summary>
		/// Filled by GetBoardStatus with the display form of the board's master list; null until
		/// that method runs.
		/// </summary>
		protected string BoardMaster{
			get
			{
				return this.mBoardMaster;
			}
		}
		protected string RulesHtml{
			get
			{
				return  this.mRulesHtml;
			}
		}
		private string mBoardMaster;
		private string mRulesHtml;
		
		/// <summary>
		/// Loaded from the forum cache on first read and reused. If the cache returns null, each
		/// read asks again.
		/// </summary>
		public Galraria.bbs.Entity.AnnouncementInfo[] AnnouncementInfo{
			get{
				if(this.mAnnouncementInfo == null)
				{
					mAnnouncementInfo = Galraria.bbs.Entity.ForumCaching.GetAnnouncemnetInfoByBoardId((uint)this._boardid);
				}
				return this.mAnnouncementInfo;
			}
		}
		private Galraria.bbs.Entity.AnnouncementInfo[] mAnnouncementInfo;
		
		protected string CurrentBoardType{
			get{
				return mCurrentBoardType;
			}
		}
		private string mCurrentBoardType;

		protected bool IsAdmin{
			get{
				return this._isAdmin;
			}
		}
		/// <summary>
		/// Loaded in Page_Load from the forum cache. Page_Load returns early when it is null, so
		/// the listing and quick-post paths always find it set.
		/// </summary>
		private Galraria.bbs.Entity.BoardStatus mBoardStatus;
		protected Galraria.bbs.Entity.BoardStatus BoardStatus{
			get{
				return this.mBoardStatus;
			}
		}

		protected DateTime LastVisitTime{
			get{
				return _lastVisitTime;
			}
		}

		protected Galraria.bbs.Entity.Topic[] TopTopicList{
			get{
				return this.mTopTopicList;
			}
		}

		protected Galraria.bbs.Entity.Topic[] TopicList{
			get{
				return this.mTopicList;
			}
		}


		/// <summary>
		/// 版块类型
		/// </summary>
		private void GetBoardStatus()
		{
			
			// Page_Load has already returned when the status is null, before it calls this method.
			if (this.mBoardStatus == null) {
				Prompt("版面不存在。");
				
			}
			#region oo
			//版主
			mBoardMaster = Galraria.bbs.Handlers.UtilityHandler.DisplayBoardMaster(mBoardStatus.BoardMaster);

			//检查当前用户是否管理该版
			_isAdmin = base.user.TheUserIsBoardMaster(mBoardStatus.BoardMaster);

			// Minimum user power to browse and to post. Both are handed to CheckUserPower at the
			// end of this method.
			int _browseRequire = mBoardStatus.BrowseRequire;
			int _topicRequire = mBoardStatus.TopicRequire;

			mCurrentBoardType = mBoardStatus.BoardType;
			// A board counts as having children whenever its child count is non-zero.
			_isContainChild = mBoardStatus.ChildNum != 0;

			////规则
			mRulesHtml = mBoardStatus.Rules;

			// Without recent, the pager total comes from counts already held in the board status,
			// so no query runs.
			if (Get("recent") == string.Empty) 
			{
				if(Get("pt").Length == 0) {
					this._TplPager.Total = (int)this.mBoardStatus.TopicNum - this.mBoardStatus.TopicNumWithoutTopped;
				}else{
					// With pt present, _HtmlAction_ picks the per-type counter: "0" common through
					// "6" PK. "5" and any unknown code fall back to the default total.
					switch(_HtmlAction_) {
						case "0": this._TplPager.Total = (int)this.mBoardStatus.TopicNumCommon;  break;
						case "1": this._TplPager.Total = (int)this.mBoardStatus.TopicNumVote;  break;
						case "2": this._TplPager.Total = (int)this.mBoardStatus.TopicNumActivityConvene;  break;
						case "3": this._TplPager.Total = (int)this.mBoardStatus.TopicNumMerchandise;  break;
						case "4": this._TplPager.Total = (int)this.mBoardStatus.TopicNumReward;  break;
						case "6": this._TplPager.Total = (int)this.mBoardStatus.TopicNumPk;  break;
						default : this._TplPager.Total = (int)this.mBoardStatus.TopicNum - this.mBoardStatus.TopicNumWithoutTopped;  break;
					}
				}
			}
			else if(Get("pt").Length == 0)
			{
				// The recent path without pt counts this board's topics inside the day window with
				// a live query. The count is used only when GetTotal reports that the pager has no
				// total yet.
				int totalpage = 0;
				if(conn.Provider == Galraria.Utils.DbProviderEnum.SqlServer) {
					// Reads recentday straight from Request, so it must be present and numeric
					// here. With recentday=3, topics at most three days old are counted.
					totalpage = int.Parse(conn.GetScalar("select count(*) from "+Galraria.Utils.Fetch.TablePrefix+"topic where datediff(day,DateAndTime,getdate()) <= " + int.Parse(base.Request["recentday"].ToString()) + " and boardid=" + this._boardid.ToString()).ToString());
				} else { 
					string SQLCode = "select count(*) from "+Galraria.Utils.Fetch.TablePrefix+"topic where datediff('d',DateAndTime,now()) <= " + int.Parse(base.Request["recentday"].ToString()) + " and boardid=" + this._boardid.ToString();
					totalpage = int.Parse(conn.GetScalar(SQLCode).ToString());
				}
				if(!_TplPager.GetTotal())
				{
					this._TplPager.Total = totalpage;
				}
			}
			else
			{
				// The recent path with pt counts by class_label through RecentPtNum, using the
				// same type code and day window.
				this._TplPager.Total = RecentPtNum(int.Parse(_HtmlAction_), int.Parse(Get("recentday")));
			}

			//每页主题数
			_TplPager.Per = GetBoardSet((uint)this._boardid)==null?int.Parse(base.config["PageSizeOfTopics"]):int.Parse(this.GetBoardSet((uint)this._boardid)[43]);
			_TplPager.SetItem("pagevar", "page");
			// The pager's base URL carries the computed total along with the board id.
			this._TplPager.SetItem("_url","board.aspx?boardid=" + this._boardid +"&total=" + this._TplPager.Total);
			// Runs last because it needs _isAdmin and mCurrentBoardType, which are set above.
			CheckUserPower(_browseRequire,_topicRequire);
			#endregion
		}

		/// <summary>
		/// 最近若干天内某类主题的数量
		/// </summary>
		private int RecentPtNum(int classlabel, int recentday)
		{
			// Counts this board's topics whose class_label equals classlabel and whose date is
			// within recentday days. The count comes back as an object and is parsed through its
			// string form.
			string sql;
			if(conn.Provider == Galraria.Utils.DbProviderEnum.SqlServer) {
				sql = "select count(1) from " + Galraria.Utils.Fetch.TablePrefix + "topic where class_label=" + classlabel.ToString() + " and datediff(day,DateAndTime,getdate())<=" + recentday.ToString() + " and boardid=" + this._boardid.ToString();
			} else {
				sql = "select count(1) from " + Galraria.Utils.Fetch.TablePrefix + "topic where class_label=" + classlabel.ToString() + " and datediff('d',DateAndTime,now())<=" + recentday.ToString() + " and boardid=" + this._boardid.ToString();
			}
			return int.Parse(conn.GetScalar(sql).ToString());
		}
		

		/// <summary>
		/// 用户资格检查
		/// </summary>
		private void CheckUserPower(int _browseRequire, int _topicRequire) {
			// The browse check applies when the required level exceeds the user's power, unless
			// the user is a board master or the request comes from a robot.
			if (_browseRequire > this.user.Power && !this._isAdmin && !this.IsRobots) {
				// A guest with power 0 on a board that requires level 1 gets the login and
				// registration prompt first. Other users get a message naming both group levels.
				if ( this.user.Power == 0 && _browseRequire == 1) {
					Prompt("本版面不对游客开放，请先登录论坛，如果还未注册成为论坛会员，请先注册。",null,
						"转到论坛登录页,login.aspx|注册新会员,user_reg.aspx","user_login.aspx",true);
				}
				Prompt("你的身份是"+Galraria.bbs.Handlers.UserHandler.GroupName(this.user.Power,this.conn)+"，浏览本版面需要"+Galraria.bbs.Handlers.UserHandler.GroupName(_browseRequire,this.conn)+"以上身份。");
			}

			string on_boardcont = "版面: " + Galraria.bbs.Handlers.UtilityHandler.BoardLink(mCurrentBoardType,this._boardid);
			// Records this board as the user's current location for online tracking.
			Galraria.bbs.Handlers.OnlineHandler.TraceUserStatus(this.user,on_boardcont,this._boardid,conn);
			
			//字符快速新主题XE
			if(!this._isAdmin) {
				// Non-masters lose quick post when their power is below the topic requirement or
				// while they are still in the new-registration waiting period.
				if(_topicRequire > this.user.Power || !user.IsOveredNewRegWaiting)
					editor.Visible = false;
			}
			// This check sits outside the master test, so power 2 with a topic requirement of 9
			// hides the editor even for board masters.
			if(user.Power == 2 && _topicRequire == 9) {
				editor.Visible = false;
			}
			
			// The site-wide DisableQuickNew setting hides the editor for everyone. bool.Parse
			// throws unless the value is true or false, in any letter case.
			if(bool.Parse(this.config["DisableQuickNew"])) {
				editor.Visible = false;
			}
			editor.UserName = this.user.Name;
		}


		/// <summary>
		/// 设置页码
		/// </summary>
		private void SetPageIndex() 
		{
			
			// The page number is taken only when it is numeric; otherwise the pager keeps its
			// current page.
			if (IsNumeric(Get("page"))) 
				_TplPager.CurrentPage = Convert.ToInt32(Get("page"));
			_TplPager.SetItem("boardid",_boardid);
			
			if (this.GetBoardSet((uint)this._boardid) != null) {
				_TplPager.Per = int.Parse(this.GetBoardSet((uint)this._boardid)[43].ToString());
			}
			if(this.Get("recent") != string.Empty) {
				
				// With the classical filter or a numeric classid, the total comes from a count
				// over _sqlFilter instead of the board-status counters, and only when the pager
				// has no total yet. The unboxing cast to int expects count(*) to come back as a
				// 32-bit integer.
				if(this.Get("filter") == "classical" || this.IsNumeric(this.Get("classid"))) {
					string sql = "select count(*) from "+Galraria.Utils.Fetch.TablePrefix+"topic " + this._sqlFilter;
					if (!_TplPager.GetTotal())
						_TplPager.Total = (int)conn.GetScalar(sql);
				}
				if(this.Get("filter") == "classical" || this.IsNumeric(this.Get("classid"))) {
					string sql = "select count(*) from "+Galraria.Utils.Fetch.TablePrefix+"topic " + this._sqlFilter;
					if (!_TplPager.GetTotal())
						_TplPager.Total = (int)conn.GetScalar(sql);
				}
			}else if(this.Get("recent") == string.Empty) {
				
				if(this.Get("filter") == "classical" || this.IsNumeric(this.Get("classid"))) {
					string sql = "select count(*) from "+Galraria.Utils.Fetch.TablePrefix+"topic " + this._sqlFilter;
					if (!_TplPager.GetTotal())
						_TplPager.Total = (int)conn.GetScalar(sql);
				}
				if(this.Get("filter") == "classical" || this.IsNumeric(this.Get("classid"))) {
					string sql = "select count(*) from "+Galraria.Utils.Fetch.TablePrefix+"topic " + this._sqlFilter;
					if (!_TplPager.GetTotal())
						_TplPager.Total = (int)conn.GetScalar(sql);
				}
			}

			// Calculate must come after the total, page size and current page are set, since the
			// paging depends on all three.
			_TplPager.Calculate();
			_TplPager.isBoardList = true;
			// Builds the query string for page links so they keep the board, the type code, the
			// recent window, the total and the classical filter.
			string param = string.Empty;
			if(this.Get("recent")==string.Empty)
			{
				if(this.Get("pt")!=null && this.Get("pt") !="")
				{
					param = "boardid=" + this._boardid +"&pt="+ _HtmlAction_ +"&total=" + this._TplPager.Total + "" + ((Get("filter") == "classical")?"&filter=classical":"");
				}
				else
				{
					param = "boardid=" + this._boardid +"&total=" + this._TplPager.Total + "" + ((Get("filter") == "classical")?"&filter=classical":"");
				}
			}
            else
            {
                if(this.Get("pt")!=null && this.Get("pt") !="")
                {
                    param = "boardid=" + this._boardid +"&pt="+ _HtmlAction_ +"&recent=true&recentday="+Get("recentday")+"&total=" + this._TplPager.Total + "" + ((Get("filter") == "classical")?"&filter=classical":"");
                }
                else
                {
                    param = "boardid=" + this._boardid +"&recent=true&recentday="+Get("recentday")+"&total=" + this._TplPager.Total + "" + ((Get("filter") == "classical")?"&filter=classical":"");
                    
                }
            }

			// {p} is the page-number placeholder. For example, board 5 with 120 topics gives
			// "board.aspx?boardid=5&total=120&page={p}".
			_TplPager.Url = "board.aspx?" + param + "&page={p}";
		}

		/// <summary>
		/// 获取用户之前访问的时间
		/// </summary>
		private void GetLastVisitTime() {
			// A missing cookie or an empty lasttime falls back to two hours before now. Otherwise
			// Convert.ToDateTime parses the stored text and throws FormatException if it cannot.
			System.Web.HttpCookie cookie = Galraria.Utils.Cookie.Get("visit");
			if (cookie == null) {
				_lastVisitTime = DateTime.Now.AddMinutes(-120);
			} else if (cookie.Values["lasttime"] == string.Empty) {
				_lastVisitTime = DateTime.Now.AddMinutes(-120);
			} else {
				_lastVisitTime = Convert.ToDateTime(cookie.Values["lasttime"]);
			}
		}


		//分类信息
		private void RepeatClass() {

			// Loads every class row for this board. Select() with no filter returns all rows, in
			// table order, as the array the template reads.
			System.Data.DataTable dt = conn.GetDataTable("select * from "+Galraria.Utils.Fetch.TablePrefix + "class where boardid = " + _boardid +"");
			this.mClassList = dt.Select();
		}

		//帖子信息
		private void RepeatTopics() {
			// The page defaults to 1 when absent. A present value goes through uint.Parse with
			// CheckGetEnum.None.
			uint pageIndex = Get("page").Length == 0 ? 1u : uint.Parse(Get("page", Galraria.Utils.CheckGetEnum.None));
			ushort topicShowSize;
			// The page size must fit in a ushort, 0 to 65535, or ushort.Parse throws
			// OverflowException.
			topicShowSize = ushort.Parse(_TplPager.Per.ToString());
			Galraria.bbs.Entity.TopicList topicList ;
			topicList = null;

			if(Get("recent")!= string.Empty) {
				// uint.Parse throws on negative or non-numeric text, so the check below can only
				// catch a value of 0.
				uint recentdays = uint.Parse(base.Request["recentday"].ToString());
                
				if(recentdays<=0) {
					Prompt("对不起,地址栏参数错误,请不要私自篡改!");
				}
				// Precedence is classid, then any non-empty filter, then pt, then the plain list.
				// The non-recent branch below follows the same order without the day count.
				if(Get("classid")!= string.Empty) {//从classid列表中读取。
					topicList = Galraria.bbs.Entity.TopicList.CreateInstanceFromSpecialTopic(mBoardStatus,conn,recentdays,uint.Parse(Get("classid",Galraria.Utils.CheckGetEnum.None)), pageIndex, topicShowSize);

				} else {
					if(Get("filter")!= string.Empty) {
						topicList = Galraria.bbs.Entity.TopicList.CreateInstanceFromTheBest(mBoardStatus,conn,recentdays, pageIndex, topicShowSize);
					} else {
						if(Get("pt").Length == 0) {
							 topicList =  Galraria.bbs.Entity.TopicList.CreateInstance(mBoardStatus,conn,recentdays,pageIndex,topicShowSize);

						} else {
							// Codes "4" and "5" both use the reward factory. An unmatched code
							// leaves topicList null and falls to the empty arrays below.
							switch(_HtmlAction_) {
								case "0": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromCommon(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
								case "1": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromVote(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
								case "2": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromActivityConvene(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
								case "3": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromMerchandise(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
								case "4": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromReward(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
								case "5": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromReward(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
								case "6": topicList =  Galraria.bbs.Entity.TopicList.CreateInstanceFromPK(mBoardStatus,conn,recentdays,pageIndex,topicShowSize); break;
							}

						}
					}
				}
			} else {
				if(Get("classid")!= string.Empty) {//从classid列表中读取
				    topicList = Galraria.bbs.Entity.TopicList.CreateInstanceFromSpecialTopic(mBoardStatus,conn,uint.Parse(Get("classid",Galraria.Utils.CheckGetEnum.None)), pageIndex, topicShowSize);

				} else {

					if(Get("filter")!= string.Empty) {
						topicList = Galraria.bbs.Entity.TopicList.CreateInstanceFromTheBest(mBoardStatus,conn,pageIndex, topicShowSize);
					} else {
							
						if(Get("pt") == string.Empty) {
                            topicList =Galraria.bbs.Entity.TopicList.CreateInstance(mBoardStatus,conn,pageIndex,topicShowSize);

						} else {
							switch(_HtmlAction_) {
								case "0": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromCommon(mBoardStatus,conn,pageIndex,topicShowSize); break;
								case "1": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromVote(mBoardStatus,conn,pageIndex,topicShowSize); break;
								case "2": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromActivityConvene(mBoardStatus,conn,pageIndex,topicShowSize); break;
								case "3": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromMerchandise(mBoardStatus,conn,pageIndex,topicShowSize); break;
								case "4": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromReward(mBoardStatus,conn,pageIndex,topicShowSize); break;
								case "5": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromReward(mBoardStatus,conn,pageIndex,topicShowSize); break;
								case "6": topicList =Galraria.bbs.Entity.TopicList.CreateInstanceFromPK(mBoardStatus,conn,pageIndex,topicShowSize); break;
							}
						}
					}
				}
			}
			// A null list becomes two empty arrays, so the template can iterate both properties
			// without null checks.
			if(topicList !=null)
			{
				this.mTopicList = topicList.GetTopics();
				this.mTopTopicList = topicList.GetToppedTopics();
			}
			else
			{
				this.mTopicList = new Entity.Topic[0];
				this.mTopTopicList = new Entity.Topic[0];
			}
		}

		/// <summary>
		/// 取得图标地址
		/// </summary>
		/// <param name="topic"></param>
		/// <returns></returns>
		public string GetTopicIcon(Galraria.bbs.Entity.Topic topic)
		{
			// The base icon follows TopicType, with unknown types drawn as ordinary topics.
			// Classical then replaces it and locked replaces both, since later assignments win. A
			// locked classical vote topic gets topic_locked.gif.
			string sIcon = "";
			string sPicFileName = "<img src=\"templates/" + base.CurrentTemplateName + "/images/posts/";
			switch(topic.TopicType)
			{
				case 0://普通主题
					sIcon = sPicFileName + "new_post.gif\" alt=\"普通主题\">&nbsp;";
					break;
				case 1://投票主题
					sIcon = sPicFileName + "vote_post.gif\" alt=\"投票主题\">&nbsp;";
					break;
				case 2://活动召集主题
					sIcon = sPicFileName + "vote_action.gif\" alt=\"活动召集主题\">&nbsp;";
					break;
				case 3://商品交易主题
					sIcon = sPicFileName + "shop_post.gif\" alt=\"商品交易主题\">&nbsp;";
					break;
				case 4://悬赏主题
					sIcon = sPicFileName + "survey_post.gif\" alt=\"悬赏主题\">&nbsp;";
					break;
				case 5://视频主题
					sIcon = sPicFileName + "video_post.gif\" alt=\"视频主题\">&nbsp;";
					break;
				case 6://PK主题
					sIcon = sPicFileName + "pk_post.gif\" alt=\"PK主题\">&nbsp;";
					break;
				default:
					sIcon = sPicFileName + "new_post.gif\" alt=\"普通主题\">&nbsp;";
					break;
			}
			if(topic.IsClassical)
				sIcon = sPicFileName + "isbest.gif\" alt=\"精华主题\">&nbsp;";
			// LockTopic is compared through its string form, so only a value that prints as "1"
			// counts as locked.
			if(topic.LockTopic.ToString() == "1")
				sIcon = sPicFileName + "topic_locked.gif\" alt=\"锁定主题\">&nbsp;";
			
			return sIcon;
		}

		#region 获取标题修饰
		/// <summary>
		/// Maps a stored title color code "0" to "9" to an inline style attribute. "0" and unknown
		/// codes return an empty string, so no attribute is written.
		/// </summary>
		public string GetTitleColor(string titlecolor)
		{
			switch(titlecolor)
			{
				case "0":
					return "";
				case "1":
					return "style=\"color:red\"";//红色，无效果
				case "2":
					return "style=\"color:green\"";//绿色，无效果
				case "3":
					return "style=\"color:blue\"";//蓝色，无效果
				case "4":
					return "style=\"color:#ff6600\"";//橙色，无效果
				case "5":
					return "style=\"color:red;font-weight:bold\"";//红色，加粗
				case "6":
					return "style=\"color:green;font-weight:bold\"";//绿色，加粗
				case "7":
					return "style=\"color:blue;font-weight:bold\"";//蓝色，加粗
				case "8":
					return "style=\"color:#ff6600;font-weight:bold\"";//橙色，加粗
				case "9":
					return "style=\"color:#666666\"";//灰色，无效果
				default:
					return "";
			}
		}
		#endregion

		/// <summary>
		/// 保存管理操作
		/// </summary>
		private void SaveAdminOperate() {
			// Returns quietly unless the user passes ismanage and an event was posted, so ordinary
			// page views fall through to the listing.
			if (!ismanage || Post("event") == string.Empty) return;
			this.GetBoardSettings((uint)this._boardid,"isRead");
			// The event is lowercased, so every comparison below matches regardless of the case
			// that was posted.
			string _event = Galraria.Utils.Text.SqlEncode(Post("event").ToLower());
			string chkbox = Galraria.Utils.Text.SqlEncode(Post("chkbox"));
			#region 验证数据的有效性
			// chkbox must be non-empty and a number list before it is placed into IN(...) clauses;
			// otherwise Terminator throws with a message.
			if (chkbox == null || string.Empty == chkbox)
			{
				new Galraria.Utils.Terminator().Throw("参数错误，请选择要管理的主题！");
			}
			else if (!Galraria.Utils.Text.IsNumberList(chkbox))
			{
				new Galraria.Utils.Terminator().Throw("主题列表参数不符合要求或具有潜在威胁，请不要手动修改管理参数！");
			}
			#endregion
			// Removes spaces after commas, so "3, 8, 12" becomes "3,8,12".
			chkbox = chkbox.Replace(", ", ",");
			int count = 0;
			string doWhat = string.Empty;

			#region  主题推荐
			// Recommend hands the ids to TopicCommend and returns at once, skipping the log, the
			// index update and the closing prompt.
			if ("recommend" == _event)
			{
				Galraria.bbs.Entity.TopicCommend commend = new Galraria.bbs.Entity.TopicCommend();
				commend.Recommend(chkbox,user,this.BoardStatus.BoardId,conn);
				return;
			}
			#endregion

			#region  主题屏蔽
			if ("mask" == _event)
			{
				this.user.GetUserLimit(55);
				count = this.conn.ExecuteNonQuery("update " + Galraria.Utils.Fetch.TablePrefix + "topic set mask=1 where topicid in(" + chkbox + ")");
				doWhat = "屏蔽";
			}

			if ("dismask" == _event)
			{
				this.user.GetUserLimit(56);
				count = this.conn.ExecuteNonQuery("update " + Galraria.Utils.Fetch.TablePrefix + "topic set mask=0 where topicid in(" + chkbox + ")");
				doWhat = "解除屏蔽";
			}
			#endregion

			#region  沉底、提升
			// 主题沉底
			if ("go_down" == _event)
			{
				this.user.GetUserLimit(59);
				// go_down moves lastposttime back one year. A null time is first taken as five
				// years ago, so it ends six years back.
				if(conn.Provider == Galraria.Utils.DbProviderEnum.MSAccess) {
					count = conn.ExecuteNonQuery("UPDATE " + Galraria.Utils.Fetch.TablePrefix + "topic SET lastposttime=dateadd('yyyy', -1, IIF(lastposttime is Null,dateadd('yyyy',-5, now()),lastposttime)) WHERE topicid IN("+chkbox+")");
				} else {
					count = conn.ExecuteNonQuery("UPDATE "+Galraria.Utils.Fetch.TablePrefix+"topic SET lastposttime=DateAdd(Year, -1,CASE WHEN lastposttime  is null then dateadd(Year,-5, getdate()) ELSE lastposttime END) WHERE topicid IN(" + chkbox + ")");
				}
				doWhat = "沉底";
			}

			// 主题提升
			if ("go_up" == _event)
			{
				this.user.GetUserLimit(59);
				// go_up stamps the current time. Only the MSAccess and SqlServer branches exist,
				// so another provider leaves count at 0.
				if(conn.Provider == Galraria.Utils.DbProviderEnum.MSAccess) {
					count = conn.ExecuteNonQuery("UPDATE " + Galraria.Utils.Fetch.TablePrefix + "topic SET lastposttime=now() WHERE topicid IN(" + chkbox + ")");
				} else if(conn.Provider == Galraria.Utils.DbProviderEnum.SqlServer) {
					count = conn.ExecuteNonQuery("UPDATE " + Galraria.Utils.Fetch.TablePrefix + "topic SET lastposttime=getdate() WHERE topicid IN(" + chkbox + ")");
				}
				doWhat = "提升";
			}
			#endregion
            
			#region 主题标题修饰
		    if(_event.StartsWith("decoration")){
				this.user.GetUserLimit(58);
				// Remove(0,10) drops the ten letters of "decoration", so "decoration5" gives "5".
				// int.Parse throws on a non-numeric remainder.
				string num = _event.Remove(0,10);
				// Only rows whose color differs are updated, so count reflects real changes; code
				// 0 is logged as cancelling the decoration.
				count = this.conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "topic set titlecolor="+ int.Parse(num) +" where topicid in ("+ chkbox +") and titlecolor<>"+ int.Parse(num));
				if(num == "0"){
					doWhat = "取消了标题修饰";
				}else{
					doWhat = "修改了标题修饰";
				}
			} else {
				// arrEvent, arrEventWord and UsersLimitCodes line up index for index. The "no"
				// events sit at 4 to 7, so arrEvent[i-4] names the matching flag; "notop" at 5
				// maps to "top".
				string[] arrEvent = { "lock","top","topall","classical","nolock","notop","notopall","noclassical" };
				string[] arrEventWord = { "锁定","置顶","总置顶","设为精华", "解除锁定","取消置顶","取消总置顶","取消精华" };
				//权限判断
				int[] UsersLimitCodes = {39,40,46,41,42,43,47,44};

				for(int i=0;i<arrEvent.Length;i++) {
					if (arrEvent[i] == _event) {
						//权限判断
						this.user.GetUserLimit(UsersLimitCodes[i]);
						doWhat = arrEventWord[i];
                        #region
						// Topics are read one row at a time so that each author's counter and
						// experience can be updated.
						DataTable dtTopic = this.conn.GetDataTable("select topicid, postusername from "+Galraria.Utils.Fetch.TablePrefix+"topic where topicid in (" + chkbox + ")");
						int num = dtTopic.Rows.Count;
						if (num <= 0) 
							Prompt("没有要操作的数据。");
						for (int n=0; n<num; n++) 
						{
							if (arrEvent[i].StartsWith("no")) {
								// The column is "is" plus the event, with "islock" rewritten to
								// "LockTopic". "nolock" becomes "set LockTopic=0".
								count += this.conn.Execute(("update "+Galraria.Utils.Fetch.TablePrefix+"topic set is" + arrEvent[i-4] + "=0 where topicid=" + dtTopic.Rows[n]["topicid"]).Replace("islock","LockTopic"));
								// Index 7 is noclassical. It decrements the author's
								// userisclassical counter, but never below 0.
								if (7 == i) {
									if(conn.Provider == Galraria.Utils.DbProviderEnum.MSAccess) {
										this.conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"user set useris" + arrEvent[i-4] + "=IIF(useris"+arrEvent[i-4]+">0, useris"+arrEvent[i-4]+"-1, 0) where username='" + Galraria.Utils.Text.SqlEncode(dtTopic.Rows[n]["postusername"].ToString()) + "'");
									} else {
										this.conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"user set useris" + arrEvent[i-4] + "=(CASE WHEN useris"+arrEvent[i-4]+">0 THEN useris"+arrEvent[i-4]+"-1 ELSE 0 END) where username='" + Galraria.Utils.Text.SqlEncode(dtTopic.Rows[n]["postusername"].ToString()) + "'");
									}
								}
							} else {
								
								count += this.conn.Execute(("update "+Galraria.Utils.Fetch.TablePrefix+"topic set is" + arrEvent[i] + "=1 where topicid=" + dtTopic.Rows[n]["topicid"]).Replace("islock","LockTopic"));
								// Index 3 is classical, which adds one to the author's
								// userisclassical counter.
								if (3 == i) {
									this.conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"user set useris" + arrEvent[i] + "=useris" + arrEvent[i] + "+1 where username='" + Galraria.Utils.Text.SqlEncode(dtTopic.Rows[n]["postusername"].ToString()) + "'");
								}
								// The experience rule starts as NewTopic and switches to Top or
								// Elite for those two events before the author's experience is
								// recalculated.
								Galraria.bbs.Kernel.Action rules = Galraria.bbs.Kernel.Action.NewTopic;
								if (arrEvent[i] == "top") rules = Galraria.bbs.Kernel.Action.Top;
								if (arrEvent[i] == "classical") rules = Galraria.bbs.Kernel.Action.Elite;
								if (rules != 0)
									Galraria.bbs.Handlers.UserHandler.CalculateExtExperience(rules,new Entity.User(dtTopic.Rows[n]["postusername"].ToString(),conn),conn,this.user.UserBaseStrategy);
							}
						}
						#endregion
					}
				}
			}
			// Drops the cached topped topics so the next listing rebuilds them after the flag
			// changes.
			Galraria.Utils.Caching.Remove("ToppedTopics");
			#endregion
			// Top and global-top operations and their reversals are logged with type 2; all other
			// operations use type 1.
			if(doWhat.Trim() == "置顶" || doWhat.Trim()=="总置顶" || doWhat.Trim()=="取消置顶" || doWhat.Trim()=="取消总置顶") {
				Galraria.bbs.Handlers.UtilityHandler.InsertLog("操作成功！有" + count + "个主题被" + doWhat + "，谢谢维护。", user.Name, 2, this.conn,"password",user.UserID,_boardid);
			} else {
				Galraria.bbs.Handlers.UtilityHandler.InsertLog("操作成功！有" + count + "个主题被" + doWhat + "，谢谢维护。", user.Name, 1, this.conn,"password",user.UserID,_boardid);
			}
			
			//更新所选主题的索引
			string[] values = base.Request.Form.GetValues("chkbox");
			if (values != null && values.Length > 0) {
				uint[] topiccollection = new uint[values.Length];
				for (int i = 0;i<topiccollection.Length&&i<values.Length;i++) {
					topiccollection[i] = uint.Parse(values[i]);
				}
				Galraria.bbs.Entity.TopicIndexManager.UpdateIndex(this.conn,Galraria.Utils.Fetch.TablePrefix,topiccollection);
			}
			// Shows the result count, with a link back to this board in the three URL forms that
			// Rewrite chooses between.
			Galraria.bbs.Handlers.UtilityHandler.Prompt("操作成功！有" + count + "个主题被" + doWhat + "，谢谢维护。",null,
				"返回帖子列表,"+Rewrite("board.aspx?boardid="+_boardid,"board-"+_boardid+Extension,"board/b"+_boardid),Rewrite("board.aspx?boardid="+_boardid,"board-"+_boardid+Extension,"board/b"+_boardid),false,"",true);
		}
		protected System.Web.UI.WebControls.Panel announcePanel;
		protected Galraria.Controls.Span announce;
		protected Galraria.Controls.Anchor classical;
		protected Galraria.Controls.Anchor collect;
		protected Repeater classlist;
		
		/// <summary>
		/// 专题列表
		/// </summary>
		/// 
		protected HtmlTableRow topicclass;
		private Galraria.bbs.Entity.Topic[] mTopTopicList;
		private Galraria.bbs.Entity.Topic[] mTopicList;
		private System.Data.DataRow[] mClassList;
		private Galraria.bbs.Entity.AdsSetting mAdsSetting;
		
		/// <summary>
		/// Title display length: board setting 42 when the board has a setting, otherwise the
		/// TopicTitleLength config value.
		/// </summary>
		protected int TitleSize{
			get
			{
				if(this.GetBoardSet((uint)this._boardid)!= null) {
					return int.Parse(this.GetBoardSet((uint)this._boardid)[42]);
				} else {
					return int.Parse(this.config["TopicTitleLength"]);
				}
			}
		}
		protected string LeftTitle(string source,int len)
		{
			return Galraria.Utils.Text.Left(source,len,false);
		}
		protected System.Data.DataRow[] ClassList{
			get{
				return this.mClassList;
			}
		}
		protected Galraria.bbs.Kernel.HtmlEditor _TplEditor_{
			get{
				return editor;
			}
		}

		/// <summary>
		/// 获取广告设置
		/// </summary>
		protected override Galraria.bbs.Entity.AdsSetting AdsSetting{
			get{
				if(this.mAdsSetting == null){
					mAdsSetting = Galraria.bbs.Entity.ForumCaching.GetAdsSettingByBoardId((uint)this._boardid, this.conn);
					if(this.mAdsSetting == null)
						mAdsSetting = Galraria.bbs.Entity.ForumCaching.GetDefaultAdsSetting();
				}
				return this.mAdsSetting;
			}
		}

		protected override bool IsEnableAdsText{
			get{
				if(AdsSetting == null)
					return true;
				// Bit 0 of PositionText enables text ads: 5 (binary 101) enables them and 4
				// (binary 100) does not.
				return 1 == (1 & AdsSetting.PositionText);
			}
		}
		/// <summary>
		/// For robots, the board's BoardType value is read and passed on with a "[Full] " prefix
		/// and the words for a topic list.
		/// </summary>
		protected override void RenderContentForRobots(){
			object o = conn.GetScalar("select BoardType from "+Galraria.Utils.Fetch.TablePrefix+"board where boardid=" + this._boardid);
			Galraria.bbs.Handlers.UtilityHandler.CatchRobotsAdvent("[Full] "+o+"主题列表",conn);
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent wires Page_Load to the Load event before the base OnInit runs.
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Repeats the constructor's limit loading for this board before reading limit 0.
			uint uintBoardId =(uint)this._boardid;
			user.InitUserLimit(uintBoardId);
			user.GetUserLimit(uintBoardId,0);
			
			_TplPager = new Galraria.bbs.Kernel.TempPager();
			this._TplPager._module = Galraria.bbs.Kernel.TempPager.Module.BoardList;
			
			//obj set default Title on request.
			this._TplHeader_.HtmlTitle = "";
			// Later non-empty navigation titles overwrite earlier ones, so the last non-empty
			// title becomes the page title.
			for(int i=0; i<this._TplNav_.Count; i++)
			{
				if(string.Empty != this._TplNav_.GetTitleByIndex(i))
					this._TplHeader_.HtmlTitle = this._TplNav_.GetTitleByIndex(i);;
			}

			this.mBoardStatus = Galraria.bbs.Entity.ForumCaching.GetBoardStatusById(this.conn,(uint)this._boardid);
			if(this.mBoardStatus == null)
			{
				Prompt("版面不存在。");
				return;
			}
			this.GetBoardSettings((uint)this._boardid,"");
			this.BoardLoginGuard((uint)this._boardid);

			#region 判断用户请求类型 - 快速发表
			// A posted DvHtmlEditorSubmit of "1" marks a quick-post submission and skips the whole
			// listing path.
			if("1" == base.Request.Form["DvHtmlEditorSubmit"]) {
				this.GetBoardSettings((uint)this._boardid,"isRead");
				this.CheckBoardPower(this._boardid,Galraria.bbs.Kernel.BoardStrategyEnum.AllowNewTopic);
				Galraria.bbs.Handlers.UserHandler.CheckAllowPower(this.user,Galraria.bbs.Kernel.PopStrategyEnum.AllowNewTopic,this.conn);

				bool limitContentLength = false;
				int minContentLength = 0;
				int maxContentLength = 0;
				// Length limits apply only to users whose power is not 1 and who have a strategy.
				// Any exception while reading them leaves the limits off.
				try {
					string[] rel = this.user.GetStrategy(Galraria.bbs.Kernel.StrategyEnum.pop_strategy,this.conn);
					if(this.user.Power != 1 && rel != null) {//不是管理员权限
						minContentLength = int.Parse(this.bs[40]);
						maxContentLength = int.Parse(this.bs[39]);
						limitContentLength = true;
					}
				}
				catch {}
				if(limitContentLength) {
					// Both bounds are exclusive. With a minimum of 10 and a maximum of 5000, 10
					// characters are rejected, 11 are accepted and 5000 are rejected.
					if(this.editor.Content.Length <= minContentLength || this.editor.Content.Length >= maxContentLength) {//限制文字不符合要求
						Galraria.bbs.Handlers.UtilityHandler.UserAlert("提交内容字数应该在" + this.bs[40].ToString() + " 到 " +this.bs[39].ToString()+" 之间");
					}
				}
				string _error = "";
				// The editor's hidden token is checked before any article data is built or saved.
				editor.CheckHiddenInputToken();
				cheBoar.InitXlmData(1);
				Galraria.bbs.Entity.Article _art = new Entity.Article();
				_art.user = this.user;
				_art.BoardId = this._boardid;
				_art.Author = this.user.Name;
				_art.AuthorID = this.user.UserID;
				_art.Title = this.editor.Title;
				_art.Content = this.editor.Content;
				_art.UsingTag = this.editor.UsingTag;
				_art.FormatContent = this.editor.FormatContent;
				// The article is saved as a new topic, with any error text returned through
				// _error. The TopicId it assigns builds the links below.
				_art.SaveAsNewTopic(this.user.UserBaseStrategy,this.conn,user,cheBoar,ref _error,"",editor.audit_settings_id);
				// The prompt offers the new topic and the board list, with the new topic as the
				// default destination.
				Galraria.bbs.Handlers.UtilityHandler.Prompt(
					"恭喜，您已成功发表新的主题。","发表成功",
					"返回刚才发表的主题," + 
						Rewrite(
							"topic.aspx?topicid="+_art.TopicId,
							"topic-"+_art.TopicId+Extension,
							"topic/t"+_art.TopicId
						) + "|" +
						"返回主题列表," + 
						Rewrite(
							"board.aspx?boardid="+this._boardid.ToString(),
							"board-"+this._boardid.ToString()+Extension,
							"board/b"+this._boardid
						),
					Rewrite(
						"topic.aspx?topicid="+_art.TopicId,
						"topic-"+_art.TopicId+Extension,
						"topic/t"+_art.TopicId
					),
					false,"",true);
			} else {
				#region 正常访问判断，获取该版块信息，保存该版块的管理操作信息，获取主题信息
				//检查浏览访问权限
				this.CheckBoardPower(this._boardid,Galraria.bbs.Kernel.BoardStrategyEnum.AllowAccess);
				// The order matters. GetBoardStatus sets the total and _isAdmin,
				// SetSqlFilterForList comes before SetPageIndex, and SetPageIndex sets Per before
				// RepeatTopics reads it.
				this.GetBoardStatus();
				this.SaveAdminOperate();
				this.SetSqlFilterForList();
				this.SetPageIndex();
				this.GetLastVisitTime();
				this.RepeatTopics();
				// Runs before the tab checks below, which read ClassList.
				this.RepeatClass();
				this.InitEditor();
				#endregion
			}
			#endregion
			
			#region 结束
			// Each optional tab is filled and counted only when its content exists; an empty rules
			// string leaves its tab unset.
			if(this.BoardStatus != null && this.BoardStatus.Children.Count > 0)
			{
				this.Tabs[1] = "子论坛";
				this.TabIndex ++;
			}
			if(this.BoardStatus.Rules.ToString() != string.Empty)
			{
				this.Tabs[2] = "本版版规";
				this.TabIndex ++;
			}

			if(this.ClassList != null && this.ClassList.Length  > 0)
			{
				this.Tabs[3] = "本版专题";
				this.TabIndex ++;
			}
			Finish();
			#endregion
		}


		//快速发表
		private void InitEditor() {
			editor.Caption = "快速发表新主题";
			editor.BoardId = _boardid;
			try {
				string[] rel = this.user.GetStrategy(Galraria.bbs.Kernel.StrategyEnum.pop_strategy,this.conn);
				if(this.user.Power != 1 && rel != null)//不是管理员权限
				{
					// ContentSize is the maximum minus the minimum, so 5000 and 10 give 4990.
					// Strategy entries 25 and 26 feed LimitExp and LimitMny, and any parse failure
					// leaves the editor's defaults in place.
					editor.ContentSize = int.Parse(this.bs[39]) - int.Parse(this.bs[40]);
					editor.LimitExp = int.Parse(rel[25]);
					editor.LimitMny = int.Parse(rel[26]);
				}
			}
			catch {}
		}
	}
}
