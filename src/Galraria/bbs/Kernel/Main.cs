/*
 * Serves as the shared base page for the forum's screens, building per-request state before a
 * derived page renders. The constructors check a signed-in user's lock status, record page-view
 * statistics and create the header, navigation, pager and footer helpers. OnInit then runs the
 * site-wide gates: the service-down notice, the access permission and the scheduled closing hours.
 * For a numeric boardid it also builds the board breadcrumb. Board settings, the ad setting, the
 * jump list and the user are each fetched on first use and cached in fields for the rest of the
 * request.
 */
using System;
using System.Data;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;


namespace Galraria.bbs.Kernel
{
	public class Main : Origin
	{
		/// <summary>
		/// Filled lazily by the user property from User.Current, so every member in the request
		/// sees the same object.
		/// </summary>
		private User _user;

		/// <summary>
		/// Set in OnInit and read by TemplateFooter.ProcessedTime to report how long the request
		/// took to render.
		/// </summary>
		private DateTime m_startTime;

		private string _extension;
		/// <summary>
		/// Runs the full check path with user verification turned on.
		/// </summary>
		public Main(bool isDisabledLeftBar) : this(isDisabledLeftBar,true)
		{
		}
		/// <summary>
		/// Chains through Main(true) into Main(true, true), so the user is verified and the
		/// templates are built before this body sets the app_prefix cookie from the system config.
		/// </summary>
		public Main()  : this(true) {
			_extension=Property.Extension;
			//增加COOKIES prefix value
			System.Web.HttpCookie oCookies;
			oCookies = new System.Web.HttpCookie("app_prefix", Fetch.GetCurrentForumSystemConfigInfo().AppPrefix);
			System.Web.HttpContext.Current.Response.Cookies.Add(oCookies);
		}

		private string _skin = null;
		private bool _skinCookieRewrited = false;

		public bool iscallopenstat=true;

		protected CheckBoard cheBoar = new CheckBoard();
		public bool IsTheBoarMarster = false;

		/// <summary>
		/// Builds the templates but skips user verification, the lock check and stats. Passing 2
		/// also clears iscallopenstat, which turns off both CheckSpecialTerminate and the
		/// opening-hours check.
		/// </summary>
		public Main(int i)
		{
			_extension=Property.Extension;
			_TplHeader_ = new TemplateHeader(this);
			_TplNav_ = new TemplateNavigation(this);
			_TplPager_ = new TemplatePager(this);
			_TplFooter_ = new TemplateFooter(this);
			if(2==i)
			{
				iscallopenstat=false;
			}
		}

		/// <summary>
		/// Returns the highlight class attribute only when the first pattern found in the
		/// lowercased URL is the one at index _i. For "/message_list.aspx" with _i = 2, patterns 0
		/// and 1 miss and pattern 2 matches, so the class is returned. With _i = 5, the loop hits
		/// "message_" at index 2 first and breaks, so the result is empty.
		/// </summary>
		protected string _user2bar(int _i) {
			string pageURL = Fetch.CurrentUrl.ToLower();
			string[] _a = { "/user_alter.aspx","/user_upface.aspx", "/message_", "exp_", "pop_", "friend", "favourite"};
			for (int i = 0; i < _a.Length; i++) {
				if (pageURL.IndexOf(_a[i]) != -1) {
					if (_i != i)break;
					return " class = \"bg1\" ";
				}
			}
			return "";
		}

		private BoardSetting mBoardSettings = null;

		public Main(bool isDisabledLeftBar,bool verifyUser)
		{ 

			// VerifyUserStatus runs before anything else reads user.Name, so the lock check below
			// sees the name it settles on.
			if( verifyUser )
			{
				user.VerifyUserStatus( conn );
			}

			IDataReader dr;
			// Only named users are looked up; the guest name would match no account.
			if (user.Name!="游客"){
				dr=conn.GetReader("select LockUser, unlocktime from "+Fetch.TablePrefix+"user where UserName='"+Text.SqlEncode(user.Name)+"' and isdelete=0");
				try
				{
					while(dr.Read() )
					{
						// A locked account with an unlock date later than today is sent away with
						// that date in long date format, after its reader, connection and user
						// cookie are dropped. A lock with no unlock date asks the user to contact
						// an administrator. A lock whose date has passed falls through and is not
						// reported.
						if( dr[ "LockUser" ].ToString() == "1")
						{
							if( !( dr[ "unlocktime" ] is DBNull ) && ( DateTime ) dr[ "unlocktime" ] > DateTime.Today )
							{
								string temp = ( ( DateTime ) dr[ "unlocktime" ] ).ToString("D");
								dr.Close();
								conn.Close();
								Cookie.Remove( "user" );
								UtilityHandler.Prompt( "该帐号已经被锁定，暂时不能使用，解除期限为: " + temp );
							}
							else if( dr[ "unlocktime" ] is DBNull )
							{
								UtilityHandler.Prompt( "该帐号已经被锁定，暂时不能使用，请与管理员联系!" );
							}
						}
					}
				}
				finally
				{
					if (dr!=null) ((IDisposable)dr).Dispose();
				}
			}

			// Both settings must hold parseable values, because Boolean.Parse and ushort.Parse
			// throw otherwise. The update frequency must also fit 0 to 65535.
			bool EnableStatsViews=Boolean.Parse(Config.Settings["EnableStatsViews"].ToString());
			ushort _ufv=ushort.Parse(Config.Settings["PageViewUpdateFrequency"].ToString());
			if(EnableStatsViews)
			{
				Stats.EnterStatsHandler(conn,this.Context,user, _ufv);
			} 
			_extension=Property.Extension;
			_TplHeader_ = new TemplateHeader(this);
			_TplNav_ = new TemplateNavigation(this);
			_TplPager_ = new TemplatePager(this);
			_TplFooter_ = new TemplateFooter(this);
					   
		} 
		#region 继续底层函数
		/// <summary>
		/// Builds a query-string fragment covering the last two months. Both time1 and time2 use
		/// the current culture's short date format.
		/// </summary>
		protected string timerange{
			get {
				DateTime t=System.DateTime.Now;
				return "&time1=" + t.AddMonths(-2).ToString("d") + "&time2=" + t.ToString("d");
			}
		}

		protected virtual string KeyWord {
			set {
			}
			get {
				return null;
			}
		}

		/// <summary>
		/// Only the first call hits the cache. Later calls return the stored settings even for a
		/// different boardid, and BoardLoginGuard and GetBoardSettings share the same field.
		/// </summary>
		protected BoardSetting GetBoardSet(UInt32 boardid) {
			if( mBoardSettings == null )
			{
				mBoardSettings = ForumCaching.GetBoardSettingByBoardId(boardid);
			}

			return mBoardSettings;
		}


		/// <summary>
		/// The argument is ignored. Masters, and pages built with Main(2), skip the opening-hours
		/// check, which is passed the current hour with no leading zero, such as "9".
		/// </summary>
		public void OpenStat( bool istrue )
		{
			if( iscallopenstat && !user.IsMaster)
			{
				getOpenStat( System.DateTime.Now.Hour.ToString() );
			}
		}

		private int _isuseleft=-1;
		/// <summary>
		/// A missing userleft cookie gives -1, and because -1 is also the "not yet read" marker,
		/// the cookie is read again on each access. A value of "0" gives 1 and any other value
		/// gives 0.
		/// </summary>
		protected int IsUseLeft{
			get {
				if (-1==_isuseleft){
					_isuseleft=Cookie.Get("userleft")==null?-1:Cookie.Get("userleft").Value.ToString()=="0"?1:0;
				}
				return _isuseleft;
			}
		}
		#endregion

		#region Space Ads Template Properties

		private string[,] mArrayContextText;

		/// <summary>
		/// Splits the ad text on newlines into rows of NumberCountText cells and caches the grid.
		/// With 5 lines and 2 per row, dt = ceil(5/2) = 3, giving rows [0,1], [2,3] and [4, null].
		/// The result stays null when ads are missing, disabled, empty or set to zero per row.
		/// </summary>
		protected virtual string[,] ArrayContextText {
			get {
				if (mArrayContextText == null
					&& AdsSetting != null
					&& AdsSetting.IsEnableText
					&& AdsSetting.ContentText != null
					&& string.Empty != AdsSetting.ContentText
					&& AdsSetting.NumberCountText > 0) {
					string strContextText = AdsSetting.ContentText;
					string[] arText = strContextText.Split('\n');
					if (arText != null && arText.Length > 0) {
						int dt = (int)Math.Ceiling((double)arText.Length / (double)AdsSetting.NumberCountText);
						mArrayContextText = new string[dt, AdsSetting.NumberCountText];
						for (int i = 0, j = 0; j < dt && i < arText.Length; j++)
							for (int k = 0; k < AdsSetting.NumberCountText && i < arText.Length; i++, k++)
								ArrayContextText[j, k] = arText[i];
					}
				}
				return mArrayContextText;
			}
		}

		private AdsSetting mAdsSetting;

		protected virtual AdsSetting AdsSetting {
			get {
				if (mAdsSetting == null) {
					mAdsSetting = ForumCaching.GetDefaultAdsSetting();
				}
				return mAdsSetting;
			}
		}

		protected virtual bool IsEnableAdsText {
			get {
				return false;
			}
		}

		#endregion

		#region Page Properties
		protected virtual User user {
			get {
				if ( _user == null ) {
					_user = User.Current;
				}
				return _user;
			}
		}

		#region Page handling methods

		private string mUserName;

		/// <summary>
		/// Guests always get the fixed guest name, not whatever name the user object carries.
		/// </summary>
		protected string UserName {
			get {
				if (mUserName == null || string.Empty == mUserName) {
					if (!user.IsGuest) {
						mUserName = user.Name;
					} else {
						mUserName = "游客";
					}
				}
				return mUserName;
			}
		}

		private string mCurrentSkinPath;

		/// <summary>
		/// Joins the upward path, the template and the skin. With PathUpSeek "..", template
		/// "default" and skin "blue", it yields "../templates/default/skins/blue/", and an empty
		/// PathUpSeek drops the leading slash. Any "null" after the first character resets the path
		/// to the default template and skin.
		/// </summary>
		protected string CurrentSkinPath {
			get {
				if (mCurrentSkinPath == null) {
					string x = Fetch.PathUpSeek;
					mCurrentSkinPath = x + (x != string.Empty ? "/" : string.Empty) + "templates/" + CurrentTemplateName + "/skins/" + CurrentSkinName + "/";
				}

				if (mCurrentSkinPath.ToString().IndexOf("null") > 0)
					mCurrentSkinPath = "templates/default/skins/default/";

				return mCurrentSkinPath;
			}
		}

		/// <summary>
		/// 访问的URL文件名后缀
		/// </summary>
		protected string Extension {
			get {
				return _extension;
			}
		}

		#endregion

		#endregion

		#region Prompt
		/// <summary>
		/// Shows the message with a back link and no title, links or auto-jump.
		/// </summary>
		protected void Prompt( string message )
		{
			Prompt( message, null, null, null, true );
		}

		/// <summary>
		/// Finish runs first so the footer records the query count before the prompt page is
		/// produced.
		/// </summary>
		protected void Prompt( string message, string title, string links, string autojump, bool showback )
		{
			Finish();
			UtilityHandler.Prompt( message, title, links, autojump, showback, "" );
		}

		protected void Prompt( string message, string title, string links, string autojump, bool showback, string markpic )
		{
			Finish();
			UtilityHandler.Prompt( message, title, links, autojump, showback, markpic );
		}
		#endregion
		#region skin data

		protected string skin{
			get {
				return _skin;
			}
		}

		protected bool SkinCookieRewrited{
			get {
				return _skinCookieRewrited;
			}
		}

		private string mCurrentTemplateName = null;

		protected string CurrentTemplateName {
			get {
				if (mCurrentTemplateName == null) {
					mCurrentTemplateName = Fetch.CurrentTemplateName;
					if (mCurrentTemplateName == null || string.Empty == mCurrentTemplateName) {
						mCurrentTemplateName = "default";
					}
				}
				return mCurrentTemplateName;
			}
		}

		private string mCurrentSkinName = null;

		protected string CurrentSkinName {
			get {
				if (mCurrentSkinName == null) {
					mCurrentSkinName = Fetch.CurrentSkinName;
					if (mCurrentSkinName == null || string.Empty == mCurrentSkinName) {
						mCurrentSkinName = "default";
					}
				}
				return mCurrentSkinName;
			}
		}

		private int mSelectedBoardId = 0;

		/// <summary>
		/// Holds a board id that derived pages set; nothing in this class reads it.
		/// </summary>
		protected int SelectedBoardId {
			get {
				return mSelectedBoardId;
			}
			set {
				mSelectedBoardId = value;
			}
		}

		/// <summary>
		/// Checks the board's entry thresholds in settings slots 30 to 35: posts, experience,
		/// money, power, featured posts and minutes since joining. Each failed threshold raises a
		/// prompt. The money fee is charged once per session per board, keyed "setting(32)" plus
		/// the board id.
		/// </summary>
		protected void BoardLoginGuard(UInt32 boardid)
		{
			if(mBoardSettings == null)
			{
				mBoardSettings = ForumCaching.GetBoardSettingByBoardId(boardid);
			}

			if(mBoardSettings == null)
				return;

			if(int.Parse(mBoardSettings[30].ToString()) > user.UserPost)
				Prompt("进入该版面需要最少发表"+mBoardSettings[30].ToString()+"篇文章，您当前发表的文章数不够。");
			if(int.Parse(mBoardSettings[31].ToString()) > user.Experience)
				Prompt("进入该版面需要用户最少拥有"+mBoardSettings[31].ToString()+"点积分，您当前的积分不够。");

			if(SessionState.Get("setting(32)"+boardid)==null)
			{
				// With a fee of 50 and 120 money, the user is left with 70. The new value is
				// written to the cookie and saved through conn, and only then is the session
				// marked, so a user without enough money is asked again on the next visit.
				if(int.Parse(mBoardSettings[32].ToString()) > 0)
				{
					if(int.Parse(mBoardSettings[32].ToString()) > user.Money)
						Prompt("进入该版面需要用户花费"+mBoardSettings[32].ToString()+"点金钱，您当前的金钱不够。");
					else if(int.Parse(mBoardSettings[32].ToString()) <= user.Money)
					{
						int i = int.Parse(mBoardSettings[32].ToString());
						i = user.Money - i < 0 ? 0 : user.Money - i;
						user.UpdateCookieMoney(i);
						user.Update( conn );
						SessionState.Set("setting(32)"+boardid, mBoardSettings[32].ToString());
					}
				}
				else
				{
					SessionState.Set("setting(32)"+boardid, mBoardSettings[32].ToString());
				}
			}

			if(int.Parse(mBoardSettings[33].ToString()) > user.UserPower)
				Prompt("进入该版面需要用户最少拥有"+mBoardSettings[33].ToString()+"点威望，您当前的威望值不够。");

			if(int.Parse(mBoardSettings[34].ToString()) > user.UserIsClassical)
				Prompt("进入该版面需要用户最少发表过"+mBoardSettings[34].ToString()+"篇精华文章，您当前的精华文章篇数不够。");

			// Compares whole minutes since registration with slot 35. With a limit of 60 and a
			// join 45 minutes ago, 45 - 60 = -15 is below zero, so the user is refused.
			if((DateTime.Now - user.JoinTime).TotalMinutes - long.Parse(mBoardSettings[35]) < 0)
				Prompt("进入该版面需要用户注册时间间隔"+mBoardSettings[35].ToString()+"分钟以上，您当前的注册时间是"+user.JoinTime.ToString("g")+"。");
		}
		/// <summary>
		/// Applies the board's display and access settings in order. Slot 0 is a redirect URL,
		/// which ends the checks. Slot 1 is a logo that replaces the header's. Slot 2 selects an
		/// access mode. Slot 5 selects an hourly schedule.
		/// </summary>
		protected void GetBoardSettings(UInt32 boardid,string ShowStat)
		{
			if(mBoardSettings == null)
			{
				mBoardSettings = ForumCaching.GetBoardSettingByBoardId(boardid);
			}

			if(mBoardSettings == null)
				return;

			if(""!=mBoardSettings[0])//重定向
			{
				base.Response.Redirect(mBoardSettings[0].ToString());
				return;
			}
			if(""!=mBoardSettings[1])//版面logo
			{
				this._TplHeader_.LogoPic = mBoardSettings[1].ToString();
			}
			if("0"!=mBoardSettings[2])//访问限制
			{
				// Mode 1 sends the visitor to the board's form page until the session holds
				// "setting(2)" plus the board id.
				if("1"==mBoardSettings[2])//输入版面特定的表单单项
				{
					if(SessionState.Get("setting(2)"+boardid)==null)
						base.Response.Redirect(Fetch.PathUpSeek+"/show_form.aspx?boardid="+boardid);
				}
				else if("2"==mBoardSettings[2])//根据用户名黑白名单
				{
					int f = -1;					
					if(f==Array.IndexOf(mBoardSettings[4].ToString().Split(','),user.Name))
					{
						if(!user.IsMaster && !user.IsSuperMaster)
						Prompt("您没有权限登录该认证版面，请与管理员联系。　");
					}						
				}					
			}
			if("0"!=mBoardSettings[5])//限制访问时间段
			{
				// Hour flags start at slot 6, so hour 14 reads slot 20. Flag "0" means closed
				// under schedule 1, or read-only under schedule 2 when ShowStat is "isRead".
				int h = int.Parse( System.DateTime.Now.Hour.ToString()) + 6;
				if("1"==mBoardSettings[5])
				{
					if("0"==mBoardSettings[(ushort)h].ToString())
					{
						Prompt("该版面在当前时刻是关闭的，请选择其开放时间段访问。");
						return;
					}
				}
				else if(ShowStat=="isRead")
				{
					if("2"==mBoardSettings[5])
					{
						if("0"==mBoardSettings[(ushort)h].ToString())
						{
							Prompt("该版面在当前时刻只读状态。");
							return;
						}
					}
				}
			}
		}

		/// <summary>
		/// A non-empty staff query value throws a credits page built from the forum name, the
		/// version and fixed contact text. When the ServiceDown setting parses as true, the
		/// configured reason is shown with no back link. ServiceDown must hold a parseable bool.
		/// </summary>
		private void CheckSpecialTerminate()
		{
			if(Fetch.Get("staff")!=string.Empty)
			{
				string t = "论坛名称: " + Property.bbsName + "<br />";
				t += "论坛版本: " + Property.bbsVersion + "<br />";
				t += "开 发 商: 示例软件公司<br />";
				t += "电子信箱: <a href='mailto:webmaster@forum.example'>webmaster(at)@forum.example</a><br />";
				t += "联系方法: 网站事业部：000-00000000<br/> 主机事业部：000-00000001 000-00000002 <br>/ 传 真：000-00000003<br/>";
				t += "官方论坛: <a href='http://www.forum.example/' target='_blank'>http://www.forum.example/</a>";
				Throw(t, "著作签名", null, null, false);
			}
			if(Boolean.Parse(Config.Settings["ServiceDown"]))
				Prompt(Config.Settings["ReasonOfServiceDown"],null,null,null,false);
		}
		/// <summary>
		/// Detects a post from another domain but takes no action; derived pages can override this.
		/// </summary>
		protected virtual void DenyDifferDomainPost()
		{
			if(Fetch.IsPostFromAnotherDomain)
			{
			}
		}
		protected virtual void CheckCookieSupport()
		{
		}
		protected virtual string NewlyAnnounce{
			get {
				return "欢迎光临 <b>"+Property.bbsName+"</b>";
			}
		}
		protected virtual void RenderContentForRobots() {

		}

		#region Authority
		/// <summary>
		/// Each check hands the current user and connection to UserHandler, which decides the
		/// outcome.
		/// </summary>
		protected virtual void CheckAllowPower(PopStrategyEnum power)
		{
			UserHandler.CheckAllowPower(user,power,conn);
		}
		protected virtual void CheckAdminPower(ManagerStrategyEnum power)
		{
			UserHandler.CheckAdminPower(user,power,conn);
		}
		protected virtual void CheckAllowAccess()
		{
			UserHandler.CheckAllowPower(user,PopStrategyEnum.AllowAccess,conn);
		}
		protected virtual void CheckBoardPower(int boardid,BoardStrategyEnum power)
		{
			UserHandler.CheckBoardPower(user,boardid,power,conn);
		}
		#endregion
		#region Path Rewrite
		/// <summary>
		/// Passes the plain URL and its rewritten forms to UtilityHandler.Rewrite, which chooses
		/// the one to emit.
		/// </summary>
		protected virtual string Rewrite(string origin, string rewrited)
		{
			return UtilityHandler.Rewrite(origin,rewrited);
		}

		protected virtual string Rewrite(string origin, string rewrited, string rewritedir)
		{
			return UtilityHandler.Rewrite(origin,rewrited,rewritedir);
		}
		#endregion

		/// <summary>
		/// The openStat setting selects the mode: 0 is off, 1 closes the whole forum and 2 makes it
		/// read-only for non-masters. It applies when the current hour appears in the
		/// pipe-separated openStatV list, for example "0|1|2". Hours are compared as unpadded
		/// strings.
		/// </summary>
		protected void getOpenStat(string Time)
		{
			if(Config.Settings["openStat"] != null && string.Empty != Config.Settings["openStat"])
			{				
				string[] ti=null;
				int viStat=int.Parse(Config.Settings["openStat"]);

				if(0!=viStat)
				{
					ti=Config.Settings["openStatV"].ToString().Split('|');
					foreach(string str in ti)
					{
						if(str==Time)
						{
							if(1==viStat)//全站关闭
							{
								Prompt("论坛在当前时刻是关闭的，请选择其开放时间段访问。");
								return;
							}
							else if(2==viStat)
							{
								if(!user.IsMaster)
								{
									Prompt("论坛当前时间为定时只读状态。");
									return;
								}
							}
						}
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// The order matters here. The robot hook and the service checks come first. The start time
		/// is stamped before any database-heavy step so the footer timing covers it. The board
		/// breadcrumb links its last item on every page except the board page itself. The
		/// opening-hours check runs last.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			base.OnInit(e);

			if( IsRobots )
			{
				RenderContentForRobots();
			}

			if(iscallopenstat)
			CheckSpecialTerminate();

			DenyDifferDomainPost();
			m_startTime = System.DateTime.Now;
			CheckAllowAccess();
			if(IsNumeric(Get("boardid")))
			{
				InitBoardNavBy(System.Convert.ToInt32(Get("boardid")),!(this is Galraria.bbs.UI.Forum.board));
			}

			OpenStat(true);
		}
		private BoardJumpList bjl;

		/// <summary>
		/// The jump list is fetched from ForumCaching once per request and reused by every
		/// breadcrumb lookup.
		/// </summary>
		protected BoardJumpList boardJumpList
		{
			get
			{
				if(bjl == null)
				{
					bjl = ForumCaching.GetBoardJumpList();
				}
				return bjl;
			}
		}

		protected virtual void InitBoardNavBy(int boardId)
		{
			InitBoardNavBy(boardId,false);
		}

		/// <summary>
		/// Checks hidden-board rights first. It then walks from the board up through its parents,
		/// collecting the ancestors into an array that grows by one slot each time, and sorts them
		/// with bubblesorter. Each ancestor becomes a breadcrumb link with a hover jump menu. It
		/// returns early for ids of zero or less, a missing jump list or an unknown board.
		/// </summary>
		protected virtual void InitBoardNavBy(int boardId, bool useLinkAtLast)
		{
			CheckHiddenBoard(user,(uint)boardId);

			if(boardId <= 0)
			{
				return;
			}

			// BoardInfo does not loaded correctly
			if(boardJumpList == null)
			{
				return;
			}

			int start = boardJumpList.IndexOf((uint)boardId);
			if(-1 == start)
			{
				return;
			}

			if(null == boardJumpList[start])
			{
				return;
			}

			// Begin to init navigation of Main
			this._TplNav_.Visible = true;

			BoardJumpList.BoardInfo[] bi = new BoardJumpList.BoardInfo[1];

			int end = 0;

			for(BoardJumpList.BoardInfo _bi = boardJumpList[start].GetParent(); null != _bi; _bi = _bi.GetParent())
			{
				if(end == bi.Length)
				{
					BoardJumpList.BoardInfo[] _ = new BoardJumpList.BoardInfo[bi.Length+1];
					Array.Copy(bi,0,_,0,end);
					bi = _;
				}

				bi[end++] = _bi;
			}

			if(end > 0)
			{
				bubblesorter.sort(bi);

				for(int i = 0; i < bi.Length; i++)
				{
					if(null != bi[i])
					{
						// Gives Rewrite three URL forms; for board 5 they are
						// "board.aspx?boardid=5", "board-5" plus the extension, and "board/b5"
						// plus the extension.
						this._TplNav_.Add(bi[i].BoardType,Rewrite("board.aspx?boardid="+bi[i].BoardId.ToString(),"board-" + bi[i].BoardId.ToString() + this.Extension ,"board/b" + bi[i].BoardId.ToString() + this.Extension)," onmouseover=\"showmenu(event, New_BoardJumpList(" + bi[i].BoardId.ToString() + ", window.boardList),'',0);\" ");
					}
				}
			}

			// The current board is appended last, as plain text or as the same kind of link.
			if(!useLinkAtLast)
			{
				this._TplNav_.Add(boardJumpList[start].BoardType,string.Empty);
			}
			else
			{
				this._TplNav_.Add(boardJumpList[start].BoardType,Rewrite("board.aspx?boardid="+boardJumpList[start].BoardId.ToString(),"board-" + boardJumpList[start].BoardId.ToString() + this.Extension ,"board/b" + boardJumpList[start].BoardId.ToString() + this.Extension )," onmouseover=\"showmenu(event, New_BoardJumpList(" + boardJumpList[start].BoardId.ToString() + ", window.boardList),'',0);\" ");
			}
		}

		/// <summary>
		/// Only hidden boards are checked. The user's limits are loaded for the board, and limit 51
		/// equal to "0" brings up the no-access prompt.
		/// </summary>
		protected virtual void CheckHiddenBoard(User user, uint boardId)
		{
			if(0 == boardId || null == user)
			{
				return;
			}

			CommonBoardInfo info = ForumCaching.GetCommonBoardInfoById(boardId);
			if(null == info)
			{
				return;
			}

			if(!info.IsHidden)
			{
				return;
			}

			user.InitUserLimit(boardId);
			if("0" == user.GetUserLimitValue(51))
			{
				Galraria.bbs.Handlers.UtilityHandler.Prompt("您没有权限进入隐含版面！");
			}
		}

		/// <summary>
		/// Any exception while reading the query count is swallowed so that base.Finish always
		/// runs.
		/// </summary>
		protected override void Finish()
		{
			try
			{
				this._TplFooter_.Queries = conn.Queries;
			}
			catch
			{
			}

			base.Finish ();
		}

		protected readonly TemplateHeader _TplHeader_;
		protected readonly TemplateNavigation _TplNav_;
		protected readonly TemplatePager _TplPager_;
		protected readonly TemplateFooter _TplFooter_;

		#region Template
		/// <summary>
		/// Carries header data for the templates. The title defaults to the home-page title, and
		/// the forum name, keywords and description come from the site config.
		/// </summary>
		protected class TemplateHeader
		{
			internal TemplateHeader(Main main)
			{
				this.mVisible = true;
				this.mHtmlTitle = "论坛首页";
				this.mBbsName = Config.Settings["bbsName"];
				this.mMetaKeyWords = Config.Settings["metaKeyword"];
				this.mMain = main;
				this.mLogo = null;
			}

			public string[] MenuList()
			{
				string[] _a = new string[1];
				return _a;
			}

			public string HtmlTitle
			{				
				get
				{
					return mHtmlTitle;
				}
				set
				{
					mHtmlTitle = value;
				}
			}

			public string LogoPic
			{
				get
				{
					return mLogo;
				}
				set
				{
					mLogo = value;
				}
			}

			public string BbsName
			{
				get
				{
					return mBbsName;
				}
				set
				{
					mBbsName = value;
				}
			}

			/// <summary>
			/// When empty, this falls back to the login script under the current template, for
			/// example "templates/default/scripts/user_login.js".
			/// </summary>
			public string ScriptQuote
			{
				get
				{
					if(mScriptQuote == null || string.Empty == mScriptQuote)
					{
						mScriptQuote = "templates/" + Fetch.CurrentTemplateName + "/scripts/user_login.js";
					}
					return mScriptQuote;
				}
				set
				{
					mScriptQuote = value;
				}
			}

			public string MetaKeyWords
			{
				get
				{
					return mMetaKeyWords;
				}
				set
				{
					mMetaKeyWords = value;
				}
			}

			public string MetaDescription
			{
				get
				{
					return mMetaDescription;
				}
				set
				{
					mMetaDescription = value;
				}
			}

			public bool Visible
			{
				get
				{
					return mVisible;
				}
				set
				{
					mVisible = value;
				}
			}
			private bool mVisible;
			private string mHtmlTitle;
			private string mMetaDescription = Config.Settings["metaDescript"];
			private string mBbsName;
			private string mScriptQuote;
			private string mMetaKeyWords;
			private string mLogo;
			private Main mMain;
		}

		/// <summary>
		/// Holds breadcrumb entries as three parallel arrays of title, link and props that share
		/// one index and one count. The arrays start at 6 slots, and the bar stays hidden until
		/// InitBoardNavBy turns it on.
		/// </summary>
		protected class TemplateNavigation
		{
			internal TemplateNavigation(Main main)
			{
				mMain = main;
				mTitleArray = new string[6];
				mLinkArray = new string[6];
				mPropsArray = new string[6];
			}

			public void Add(string title, string link)
			{
				Add(title,link,null);
			}

			/// <summary>
			/// A null or empty title throws. When all slots are full, the three arrays double
			/// together, so the 7th entry grows them from 6 to 12. A null link or props is stored
			/// as an empty string.
			/// </summary>
			public void Add(string title, string link, string props)
			{
				if(title == null || string.Empty == title)
					throw new ArgumentNullException();					

				if(this.mCount == this.mTitleArray.Length)
				{
					string[] _ = new string[this.mCount * 2];
					Array.Copy(this.mTitleArray,0,_,0,this.mCount);
					this.mTitleArray = _;
					_ = null;

					string[] __ = new string[this.mCount * 2];
					Array.Copy(this.mLinkArray,0,__,0,this.mCount);
					this.mLinkArray = __;
					__ = null;

					string[] ___ = new string[this.mCount * 2];
					Array.Copy(this.mPropsArray,0,___,0,this.mCount);
					this.mPropsArray = ___;
					___ = null;
				}

				this.mTitleArray[this.mCount] = title;
				this.mLinkArray[this.mCount] = link == null ? string.Empty : link;
				this.mPropsArray[this.mCount] = props == null ? string.Empty : props;

				this.mCount++;
			}

			/// <summary>
			/// Bounds are checked against the entry count, not the array length, so unused slots
			/// can't be read.
			/// </summary>
			public string GetTitleByIndex(int index)
			{
				if(index < 0 || index >= mCount)
					throw new IndexOutOfRangeException();

				return this.mTitleArray[index];
			}

			public string GetLinkByIndex(int index)
			{
				if(index < 0 || index >= mCount)
					throw new IndexOutOfRangeException();

				return this.mLinkArray[index];
			}

			public string GetPropsByIndex(int index)
			{
				if(index < 0 || index >= mCount)
					throw new IndexOutOfRangeException();

				return this.mPropsArray[index];
			}
			public bool Visible
			{
				get
				{
					return this.mVisible;
				}
				set
				{
					this.mVisible = value;
				}
			}
			public int Count
			{
				get
				{
					return this.mCount;
				}
			}
			private bool mVisible = false;
			private Main mMain;
			private int mCount;
			private string[] mTitleArray;
			private string[] mLinkArray;
			private string[] mPropsArray;
		}

		protected class TemplateFooter
		{
			internal TemplateFooter(Main main)
			{
				this.mMain = main;
			}

			public bool Visible
			{
				get
				{
					return this.mVisible;
				}
				set
				{
					this.mVisible = value;
				}
			}

			/// <summary>
			/// Falls back to Property.companyName whenever the stored name is null or empty.
			/// </summary>
			public string CompanyName
			{
				get
				{
					if(mCompanyName == null || string.Empty == mCompanyName)
					{
						mCompanyName = Property.companyName;
					}
					return mCompanyName;
				}
				set
				{
					mCompanyName = value;
				}
			}

			public string BbsVersion
			{
				get
				{
					return mBbsVersion;
				}
				set
				{
					mBbsVersion = value;
				}
			}

			/// <summary>
			/// Computed once on first read, in milliseconds since m_startTime, with -1 marking "not
			/// yet computed". Reading it before OnInit sets the start time measures from DateTime's
			/// default value.
			/// </summary>
			public double ProcessedTime
			{
				get
				{
					if(mProcessedTime < 0)
					{
						mProcessedTime = DateTime.Now.Subtract(this.mMain.m_startTime).TotalMilliseconds;
					}
					return mProcessedTime;
				}
				set
				{
					mProcessedTime = value;
				}
			}

			public int Queries
			{
				get
				{
					return mQueries;
				}
				set
				{
					mQueries = value;
				}
			}

			public string BbsIcp
			{
				get
				{
					return Property.bbsICP;
				}
			}

			private bool mVisible = true;
			private Main mMain;
			private string mCompanyName;
			private string mBbsVersion = "<a href=\"http://www.forum.example/\" target=\"_blank\" title=\"访问示例论坛官方网站\">Galraria.Net</a> <a href=\"http://n.forum.example/\" target=\"_blank\" title=\"访问示例论坛.Net官方网站，国内最大论坛服务提供商\">" + Property.bbsVersion + "</a>";
			private double mProcessedTime = -1;
			private int mQueries;
		}

		/// <summary>
		/// Holds paging numbers. Negative record counts are stored as 0, and the page size starts
		/// at 1.
		/// </summary>
		protected class TemplatePager
		{
			internal TemplatePager(Main main)
			{
				mMain = main;
			}

			public int RecordCount
			{
				get
				{
					return mRecordCount;
				}
				set
				{
					if(value < 0)
					{
						mRecordCount = 0;
						return;
					}

					mRecordCount = value;
				}
			}

			/// <summary>
			/// Computed on first read while zero. With 45 records and a page size of 20 there are 3
			/// pages: pages 1 and 2 give 20 and page 3 gives 45 - 40 = 5. With 12 records the
			/// answer is 12. A result of 0 is computed again on the next read.
			/// </summary>
			public int CurrentPageRecordCount
			{
				get
				{
					// Count Current Page Record Count First
					if(mCurrentPageRecordCount == 0)
					{
						mCurrentPageRecordCount = mPageSize;

						if(mRecordCount <= mPageSize)
						{
							mCurrentPageRecordCount = mRecordCount;
						}
						else if(mAbsolutePage == this.PageCount)
						{
							mCurrentPageRecordCount = mRecordCount - (mAbsolutePage - 1) * mPageSize;
						}
					}

					return mCurrentPageRecordCount;
				}
				set
				{
					if(value < 0)
					{
						mCurrentPageRecordCount = 0;
						return;
					}

					mCurrentPageRecordCount = value;
				}
			}

			public int AbsolutePage
			{
				get
				{
					return mAbsolutePage;
				}
				set
				{
					mAbsolutePage = value;
				}
			}

			public int PageSize
			{
				get
				{
					return mPageSize;
				}
				set
				{
					// A page size below 1 goes to Terminator.Throw before the assignment.
					if(value < 1)
					{
						new Terminator().Throw("PageSize 属性的值不能小于1");
					}

					mPageSize = value;
				}
			}

			/// <summary>
			/// Rounds up, so 41 records at 20 per page give 3 pages; zero or fewer records give 0.
			/// </summary>
			public int PageCount
			{
				get
				{
					if(mRecordCount <= 0)
					{
						return 0;
					}

					return (int)Math.Ceiling((double)mRecordCount / (double)mPageSize);
				}
			}

			public short PageNavNumber
			{
				get
				{
					return mPageNavNumber;
				}
				set
				{
					mPageNavNumber = value;
				}
			}

			public System.Collections.Hashtable Options
			{
				get
				{
					return mOptions;
				}
			}

			/// <summary>
			/// Offset of the current page's first record, so page 3 at 20 per page gives 40. It is
			/// 0 when the page is past the last one.
			/// </summary>
			public int PreviousRecords
			{
				get
				{
					if(mAbsolutePage > this.PageCount)
					{
						return 0;
					}

					return (mAbsolutePage - 1) * mPageSize;
				}
			}

			private Main mMain;
			private int mRecordCount = 0;
			private int mCurrentPageRecordCount = 0;
			private int mAbsolutePage = 1;
			private int mPageSize = 1;
			private short mPageNavNumber = 10;
			private System.Collections.Hashtable mOptions = new System.Collections.Hashtable();
		}
		#endregion
		private string mHtmlAction;
		/// <summary>
		/// Reads the pt query value through the integer check and falls back to "0" when it is
		/// empty. The result is cached until it is set.
		/// </summary>
		public virtual string _HtmlAction_
		{
			get
			{
				if(this.mHtmlAction == null)
				{
					this.mHtmlAction = this.Get("pt",CheckGetEnum.IsInt);
					this.mHtmlAction = this.mHtmlAction != string.Empty ? this.mHtmlAction.ToString() : "0";
				}

				return this.mHtmlAction;
			}
			set
			{
				this.mHtmlAction = value;
			}
		}

		protected virtual string[] InitActionForm
		{
			get
			{
					string[] _a = {  "", "", "", "", "", "", "", "", "","","",""};
					return _a;
			}
		}
		protected virtual string reword_money
		{
			get
			{
				return "1";
			}
			set
			{

			}
		}

		private string[] mPkSettings;

		/// <summary>
		/// Created on first read as an 18-entry default array, unless the setter has already
		/// replaced it.
		/// </summary>
		protected virtual string[] PkSettings
		{
			get
			{
				if(mPkSettings == null)
				{
					mPkSettings = new string[] { "10%","0","0","0.1","0.1","0.1","0","0","0","0","0","0","0","0","0","","","" };
				}

				return mPkSettings;
			}
			set
			{
				mPkSettings = value;
			}
		}

		private DataTable mInitProForm;

		protected virtual DataTable InitProForm
		{
			get
			{
				return mInitProForm;
			}
			set
			{
				mInitProForm = value;
			}
		}

		private string mEditTitle;

		/// <summary>
		/// The pt value from the raw query is cached on first read. The verb depends on topicid
		/// being present, which gives a reply title, or absent, which gives a new-post title. Codes
		/// 0 to 4 and 6 pick the kind of topic, and any other code falls back to a new topic.
		/// </summary>
		protected virtual string EditTitle
		{
			get
			{
				if(mEditTitle == null)
				{
					mEditTitle = Request.QueryString["pt"] != null ? Request.QueryString["pt"].ToString() : "0";
				}

				string EditTitle = Request.QueryString["topicid"] == null ? "发表" : "回复";
				switch(mEditTitle)
				{
					case "0":
						return EditTitle + "新主题";
					case "1":
						return EditTitle + "投票主题";
					case "2":
						return EditTitle + "活动主题";
					case "3":
						return EditTitle + "交易主题";
					case "4":
						return EditTitle + "悬赏主题";
					case "6":
						return EditTitle + "PK主题";
					default:
						return EditTitle + "新主题";
				}
			}
			set
			{
				mEditTitle = value;
			}
		}
	}
}
