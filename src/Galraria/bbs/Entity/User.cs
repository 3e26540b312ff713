/*
 * Represents a forum member. The current visitor is rebuilt once per request from the login cookie
 * and cached in HttpContext.Items; other members are loaded by name or ID from the user table. The
 * cookie path recomputes a token over several cookie values and uses them only when it matches
 * token1, then reloads ID, group, experience and money from the database, while the other profile
 * values stay cookie-backed. Group permission strategies are loaded lazily. Update methods change
 * the in-memory fields and write them back to the cookie through SaveCookie, which does nothing
 * when there is no cookie.
 */
using System;
using System.Data;
using System.Web;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 当前用户: 来自登录 Cookie (UserHandler.SaveLogin 写入), 没有登录时是游客
	/// </summary>
	public class User
	{
		/// <summary>
		/// 权限的设置方式 (groupstrategy.UseStrag)
		/// </summary>
		public enum BaseStrategy
		{
			/// <summary>
			/// The numeric value becomes the first line of each file written by WriteUserLimit:
			/// group files use AlloType (1) and board-role files use AlloBoard (2).
			/// </summary>
			AlloSystem = 0,
			AlloType = 1,
			AlloBoard = 2
		}

		public const string GuestName = "游客";
		/// <summary>
		/// 游客所属的用户组
		/// </summary>
		public const int GuestRoleId = 7;

		/// <summary>
		/// Set only after the cookie token matches. IsGuest, every cookie-backed property and
		/// SaveCookie depend on it, and members loaded from the database keep it null, so they
		/// report IsGuest as true.
		/// </summary>
		private HttpCookie mCookie;
		private string mName = GuestName;
		private int mUserID;
		private int mRoleId = GuestRoleId;
		private int mPower;
		private int mExperience;
		private int mMoney;
		private string mPassword = string.Empty;
		/// <summary>
		/// With no known join date this is the construction time, so IsOveredNewRegWaiting is false
		/// for such an instance whenever a positive wait is configured.
		/// </summary>
		private DateTime mJoinTime = DateTime.Now;
		private groupstrategy mUserBaseStrategy;
		private string mFace = string.Empty;
		private int mAlbumTotal;
		private int mFavAlbumTotal;
		private int mFavPhotoTotal;

		/// <summary>
		/// 本次请求的当前用户
		/// </summary>
		public static User Current
		{
			get
			{
				// The first access in a request builds the user from the cookie and stores it
				// under CurrentUser. Later accesses in the same request share that one instance,
				// including any reset made by VerifyUserStatus.
				User user = HttpContext.Current.Items["CurrentUser"] as User;
				if (user == null)
				{
					user = new User(Cookie.Get("user"));
					HttpContext.Current.Items["CurrentUser"] = user;
				}
				return user;
			}
		}

		/// <summary>
		/// 按用户名从数据库读取的会员 (不是当前用户)
		/// </summary>
		public User(string name, Connection conn) : this(conn, "UserName='" + Text.SqlEncode(name) + "'")
		{
		}

		/// <summary>
		/// 按用户 ID 从数据库读取的会员 (不是当前用户), 如相册的主人
		/// </summary>
		public User(int userid, Connection conn) : this(conn, "UserID=" + userid)
		{
		}

		private User(Connection conn, string filter)
		{
			// The filter is put after WHERE and deleted members are excluded. If no row matches,
			// the constructor returns and the instance keeps the guest defaults: guest name, role
			// 7 and ID 0.
			using (IDataReader reader = conn.GetReader("select UserID, UserName, UserGroupID, UserEP, UserMoney, JoinDate, UserFace, albumtotal, favalbumtotal, favphotototal from " + Fetch.TablePrefix + "user where " + filter + " and isdelete=0"))
			{
				if (!reader.Read())
					return;
				mName = reader["UserName"].ToString();
				mUserID = (int)reader["UserID"];
				// Here power is copied from the group ID, while the cookie path reads power from
				// its own cookie value.
				mRoleId = mPower = (int)reader["UserGroupID"];
				mExperience = (int)reader["UserEP"];
				mMoney = (int)reader["UserMoney"];
				mJoinTime = (DateTime)reader["JoinDate"];
				mFace = reader["UserFace"].ToString();
				mAlbumTotal = (int)reader["albumtotal"];
				mFavAlbumTotal = (int)reader["favalbumtotal"];
				mFavPhotoTotal = (int)reader["favphotototal"];
			}
		}

		/// <summary>
		/// 来自登录 Cookie 的会员
		/// </summary>
		public User() : this(Cookie.Get("user"))
		{
		}

		private User(HttpCookie cookie)
		{
			// Without a name and token1 the visitor stays a guest with all defaults.
			if (cookie == null || cookie.Values["name"] == null || cookie.Values["token1"] == null)
				return;
			try
			{
				string name = HttpUtility.UrlDecode(cookie.Values["name"]);
				DateTime joinTime = DateTime.Parse(cookie.Values["jointime"]);
				// The expected token is generated from power, token2, the decoded name and the
				// join time in this fixed format. A change to any of these cookie values makes it
				// differ from token1, and the constructor returns with the visitor still a guest.
				string token = Text.GenerateToken(cookie.Values["power"] + cookie.Values["token2"] + name + joinTime.ToString("yyyy-MM-dd H:mm:ss"));
				if (token != cookie.Values["token1"])
					return;
				// mCookie is assigned only after the token matches, which is what makes IsGuest
				// false.
				mCookie = cookie;
				mName = name;
				mJoinTime = joinTime;
				mPassword = cookie.Values["token2"];
				mPower = CookieInt("power");
				// The database values replace the cookie's for ID, group, experience and money. If
				// the member row is gone, those keep their defaults while the name and cookie
				// stay, and VerifyUserStatus is what turns such a visitor back into a guest.
				using (IDataReader reader = Connection.Current.GetReader("select UserID, UserGroupID, UserEP, UserMoney from " + Fetch.TablePrefix + "user where UserName='" + Text.SqlEncode(name) + "' and isdelete=0"))
				{
					if (reader.Read())
					{
						mUserID = (int)reader["UserID"];
						mRoleId = (int)reader["UserGroupID"];
						mExperience = (int)reader["UserEP"];
						mMoney = (int)reader["UserMoney"];
					}
				}
				mFace = cookie.Values["face"];
				mAlbumTotal = CookieInt("albumtotal");
				mFavAlbumTotal = CookieInt("favalbumtotal");
				mFavPhotoTotal = CookieInt("favphotototal");
			}
			catch (FormatException)
			{
				// A FormatException, such as one from parsing an invalid jointime, clears the
				// cookie and name so the visitor counts as a guest.
				mCookie = null;
				mName = GuestName;
			}
		}

		private int CookieInt(string key)
		{
			int value;
			// Guests, missing keys and non-numeric values all read as 0.
			return mCookie != null && int.TryParse(mCookie.Values[key], out value) ? value : 0;
		}

		/// <summary>
		/// Writes one value into the login cookie and saves it. Without a cookie (guests and
		/// database-loaded members) the call returns and only the in-memory field changes.
		/// </summary>
		private void SaveCookie(string key, string value)
		{
			if (mCookie == null)
				return;
			mCookie.Values[key] = value;
			Cookie.Save(mCookie);
		}

		#region 属性
		public bool IsGuest
		{
			get { return mCookie == null; }
		}

		public string Name
		{
			get { return mName; }
		}

		public string UserName
		{
			get { return mName; }
		}

		public int UserID
		{
			get { return mUserID; }
		}

		/// <summary>
		/// 所属用户组 (usergroups.id)
		/// </summary>
		public int RoleId
		{
			get { return mRoleId; }
		}

		public int UserGroupID
		{
			get { return mRoleId; }
		}

		/// <summary>
		/// 身份: 0 游客, 1 管理员, 2 超级版主, 3 版主, 其他为会员
		/// </summary>
		public int Power
		{
			get { return mPower; }
		}

		public bool IsMaster
		{
			get { return mPower == 1; }
		}

		public bool IsSuperMaster
		{
			get { return mPower == 2; }
		}

		public bool IsBoardMaster
		{
			get { return mPower == 3; }
		}

		/// <summary>
		/// 是否是该版的版主 (boardMaster: 版主名单, 以 | 分隔), 管理员和超级版主也算
		/// </summary>
		public bool TheUserIsBoardMaster(string boardMaster)
		{
			if (IsGuest)
				return false;
			if (IsMaster || IsSuperMaster)
				return true;
			// The list is split on both | and , and matched case-sensitively against the whole
			// name, so "tom|ann" matches ann but not Ann or an.
			return boardMaster != null && Array.IndexOf(boardMaster.Split('|', ','), mName) >= 0;
		}

		/// <summary>
		/// 新会员注册后是否已过了发帖等待时间 (WaitMinutesToPostAfterReg 分钟)
		/// </summary>
		public bool IsOveredNewRegWaiting
		{
			get
			{
				int minutes;
				// An unreadable setting means no wait applies. Otherwise the minutes since the
				// join time must reach the setting; joined 20 minutes ago with a setting of 30
				// gives false.
				return !int.TryParse(Config.Settings["WaitMinutesToPostAfterReg"], out minutes) || DateTime.Now.Subtract(mJoinTime).TotalMinutes >= minutes;
			}
		}

		/// <summary>
		/// 财付通帐户
		/// </summary>
		public string trafutong
		{
			// These cookie-backed values are null for a guest or when the key is absent.
			get { return mCookie == null ? null : mCookie.Values["trafutong"]; }
		}

		/// <summary>
		/// 买家信用
		/// </summary>
		public string buycredit
		{
			get { return mCookie == null ? null : mCookie.Values["buycredit"]; }
		}

		/// <summary>
		/// 卖家信用
		/// </summary>
		public string sellcredit
		{
			get { return mCookie == null ? null : mCookie.Values["sellcredit"]; }
		}

		public string Password
		{
			get { return mPassword; }
		}

		public int Experience
		{
			get { return mExperience; }
		}

		public int UserEP
		{
			get { return mExperience; }
		}

		public int Money
		{
			get { return mMoney; }
		}

		public DateTime JoinTime
		{
			get { return mJoinTime; }
		}

		public DateTime LastLogin
		{
			get
			{
				DateTime value;
				// Falls back to the current time for guests or when logdate cannot be parsed.
				return mCookie != null && DateTime.TryParse(mCookie.Values["logdate"], out value) ? value : DateTime.Now;
			}
		}

		public int UserPost
		{
			// These counters are read from the cookie on every access, not from the database.
			get { return CookieInt("userpost"); }
		}

		public int UserTopic
		{
			get { return CookieInt("usertopic"); }
		}

		public int UserIsClassical
		{
			get { return CookieInt("userisclassical"); }
		}

		/// <summary>
		/// 威望
		/// </summary>
		public int UserPower
		{
			get { return CookieInt("userpower"); }
		}

		public string Face
		{
			get { return mFace; }
		}

		/// <summary>
		/// 相册数、收藏的相册数、收藏的相片数 (user 表的 albumtotal、favalbumtotal、favphotototal)
		/// </summary>
		public int AlbumTotal
		{
			get { return mAlbumTotal; }
		}

		public int FavAlbumTotal
		{
			get { return mFavAlbumTotal; }
		}

		public int FavPhotoTotal
		{
			get { return mFavPhotoTotal; }
		}

		/// <summary>
		/// 是否隐身
		/// </summary>
		public bool IsFade
		{
			// Only the exact string "1" counts as hidden.
			get { return mCookie != null && mCookie.Values["fade"] == "1"; }
		}
		#endregion

		#region 权限
		/// <summary>
		/// 用户组的权限数组 (usergroups 的 pop_strategy 或 mng_strategy), 在会话中缓存
		/// </summary>
		public string[] GetStrategy(StrategyEnum strategy, Connection conn)
		{
			// The session key joins the strategy column name with the URL-encoded user name, so
			// each column and user is cached apart. A null result reads back as a cache miss, so
			// it is queried again on the next call.
			string key = strategy.ToString() + Fetch.UrlEncode(mName);
			string[] value = SessionState.Get(key) as string[];
			if (value == null)
			{
				object text = conn.GetScalar("select " + strategy.ToString() + " from " + Fetch.TablePrefix + "usergroups where id=" + mRoleId);
				value = text == null ? null : text.ToString().Split(';');
				SessionState.Set(key, value);
			}
			return value;
		}

		/// <summary>
		/// 该用户组在版面上的权限 (board_role), 没有特别设置时 islimited 为 false
		/// </summary>
		public string[] GetBoardStrategy(int boardid, Connection conn, out bool islimited)
		{
			// A missing row and a NULL strategy both mean no board-specific setting: islimited is
			// false and null is returned.
			object text = conn.GetScalar("select strategy from " + Fetch.TablePrefix + "board_role where boardid=" + boardid + " and roleid=" + mRoleId);
			islimited = text != null && !(text is DBNull);
			return islimited ? text.ToString().Split(';') : null;
		}

		/// <summary>
		/// 用户组的基本设置, 首次使用时读取
		/// </summary>
		public groupstrategy UserBaseStrategy
		{
			get
			{
				// Loaded without a board on first use. The object is then reused until a
				// board-specific InitUserLimit call replaces it.
				if (mUserBaseStrategy == null)
					InitUserLimit(0);
				return mUserBaseStrategy;
			}
		}

		/// <summary>
		/// 读取用户组在版面上的设置 (files/localfiles 下的设置文件, 没有时用 usergroups 表)
		/// </summary>
		public void InitUserLimit(uint boardid)
		{
			// Every call builds a new groupstrategy and discards the earlier one, so after a
			// board-specific call UserBaseStrategy returns that board's settings.
			mUserBaseStrategy = new groupstrategy();
			Connection conn = Connection.Current;
			mUserBaseStrategy.InitUserRole(conn, boardid, (uint)mRoleId, (uint)mUserID, mExperience);
			// When no pop strategy was loaded for the board, the group-level pop and exp
			// strategies are read instead.
			if (mUserBaseStrategy.UserRole_pop_strategy == null)
			{
				mUserBaseStrategy.InitExp_Pop_strategy(conn, (uint)mRoleId);
				mUserBaseStrategy.UserRole_exp_strategy = mUserBaseStrategy.InitExp_strategy(conn, (uint)mRoleId);
			}
		}

		/// <summary>
		/// 检查用户组的权限, 没有其中一项时提示
		/// </summary>
		public void GetUserLimit(params int[] indexes)
		{
			// Uses whatever strategy is currently loaded, which is board-specific if InitUserLimit
			// was called with a board earlier on this instance.
			UserBaseStrategy.ShowPopMsg(indexes);
		}

		/// <summary>
		/// 检查用户组在版面上的权限, 没有其中一项时提示
		/// </summary>
		public void GetUserLimit(uint boardid, params int[] indexes)
		{
			// Reloads for the given board on every call, so repeated checks query again.
			InitUserLimit(boardid);
			mUserBaseStrategy.ShowPopMsg(indexes);
		}

		public string GetUserLimitValue(int index)
		{
			return UserBaseStrategy.GetLimitValue(true, index);
		}

		/// <summary>
		/// 把用户组与版面角色的权限写成 InitUserLimit 读取的设置文件 (files/localfiles 下的
		/// usergroups_pop_{组}.xml 与 board_id-{版面}-usergroups_id-{组}.xml): 设置方式、pop_strategy、exp_strategy、0 各占一行
		/// </summary>
		public static void CreateAllUserLimit()
		{
			Connection conn = Connection.Current;
			// Each group row writes a file named after its id, then each board_role row writes one
			// named after board and role; existing files are overwritten.
			foreach (DataRow row in conn.GetDataTable("select id, pop_strategy, exp_strategy from " + Fetch.TablePrefix + "usergroups").Rows)
				WriteUserLimit("usergroups_pop_" + row["id"], BaseStrategy.AlloType, row);
			foreach (DataRow row in conn.GetDataTable("select boardid, roleid, pop_strategy, exp_strategy from " + Fetch.TablePrefix + "board_role").Rows)
				WriteUserLimit("board_id-" + row["boardid"] + "-usergroups_id-" + row["roleid"], BaseStrategy.AlloBoard, row);
		}

		private static void WriteUserLimit(string name, BaseStrategy strategy, DataRow row)
		{
			// Writes four CRLF-separated lines: the strategy number, the two strategy strings and
			// a final 0. A NULL column becomes an empty line because DBNull converts to an empty
			// string.
			System.IO.File.WriteAllText(Fetch.MapPath("files/localfiles/" + name + ".xml"), (int)strategy + "\r\n" + row["pop_strategy"] + "\r\n" + row["exp_strategy"] + "\r\n0");
		}

		/// <summary>
		/// 版面不再单独设置该用户组的权限时删除它的设置文件
		/// </summary>
		public static void DeleteUserLimitForBoardRole(int boardid, string roleid)
		{
			// File.Delete raises no error when the file does not exist.
			System.IO.File.Delete(Fetch.MapPath("files/localfiles/board_id-" + boardid + "-usergroups_id-" + roleid + ".xml"));
		}

		/// <summary>
		/// 用户组在版面上的一项权限的值
		/// </summary>
		public string GetUserLimitValue(uint boardid, int index)
		{
			InitUserLimit(boardid);
			return mUserBaseStrategy.GetLimitValue(true, index);
		}
		#endregion

		#region 更新
		public void VerifyUserStatus()
		{
			VerifyUserStatus(Connection.Current);
		}

		/// <summary>
		/// 与数据库核对登录状态: 会员被删除或密码已改时, 当前登录失效
		/// </summary>
		public void VerifyUserStatus(Connection conn)
		{
			if (IsGuest)
				return;
			string password = null;
			using (IDataReader reader = conn.GetReader("select UserID, UserPassword from " + Fetch.TablePrefix + "user where UserName='" + Text.SqlEncode(mName) + "' and isdelete=0"))
			{
				if (reader.Read())
				{
					mUserID = (int)reader["UserID"];
					password = reader["UserPassword"].ToString();
				}
			}
			// The stored password is checked against token2 from the cookie; a deleted or missing
			// member leaves password null and fails as well. On failure the cookie is removed and
			// the identity fields return to guest values, and because Current caches this instance
			// the rest of the request sees a guest.
			if (password == null || !Text.ComparePassword(password, mPassword))
			{
				Cookie.Remove("user");
				mCookie = null;
				mName = GuestName;
				mUserID = 0;
				mRoleId = GuestRoleId;
				mPower = 0;
			}
		}

		/// <summary>
		/// 查看是否有未读短消息, 结果记在 Cookie 的 newmessage 中
		/// </summary>
		public void SeekNewMessages(Connection conn)
		{
			// The distinct recipients of unread, undeleted, sent messages are cached under one key
			// shared by all users, not per user, so the flag reflects that cached list until the
			// entry is replaced.
			DataTable recipients = Caching.Get("NewMessageRecipients") as DataTable;
			if (recipients == null)
			{
				recipients = conn.GetDataTable("select distinct incept from " + Fetch.TablePrefix + "message where flag=0 and delR=0 and issend<>0");
				Caching.Set("NewMessageRecipients", recipients);
			}
			// The name is escaped with SqlEncode before it goes into the DataTable filter
			// expression. The result is stored in the cookie as "1" or "0".
			SaveCookie("newmessage", recipients.Select("incept='" + Text.SqlEncode(mName) + "'").Length > 0 ? "1" : "0");
		}

		public void UpdateCookieMoney(int money)
		{
			mMoney = money;
			SaveCookie("money", money.ToString());
		}

		public void CalculateMoney(int money)
		{
			// Adds a signed delta: money 100 with -30 gives 70. The new value reaches the cookie,
			// but the database changes only when Update is called.
			UpdateCookieMoney(mMoney + money);
		}

		public void CalculateExperience(int experience)
		{
			// Experience follows the same rule: cookie now, database only through Update.
			mExperience += experience;
			SaveCookie("experience", mExperience.ToString());
		}

		public void UpdateAlbumTotal(Connection conn, int offset)
		{
			mAlbumTotal = UpdateTotal(conn, "albumtotal", mAlbumTotal, offset);
		}

		public void UpdateFavAlbumTotal(Connection conn, int offset)
		{
			mFavAlbumTotal = UpdateTotal(conn, "favalbumtotal", mFavAlbumTotal, offset);
		}

		public void UpdateFavPhotoTotal(Connection conn, int offset)
		{
			mFavPhotoTotal = UpdateTotal(conn, "favphotototal", mFavPhotoTotal, offset);
		}

		/// <summary>
		/// 相册的计数加上 offset, 写入数据库与 Cookie
		/// </summary>
		private int UpdateTotal(Connection conn, string column, int total, int offset)
		{
			// The database adds offset to its own stored value, while the field and cookie get the
			// in-memory total plus offset; total 4 with offset -1 stores 3.
			conn.Execute("update " + Fetch.TablePrefix + "user set " + column + "=" + column + "+" + offset + " where userid=" + mUserID);
			SaveCookie(column, (total + offset).ToString());
			return total + offset;
		}

		/// <summary>
		/// 把金钱与积分写回数据库
		/// </summary>
		public void Update(Connection conn)
		{
			// Writes the absolute money and experience held by this instance, replacing whatever
			// the row holds.
			conn.Execute("update " + Fetch.TablePrefix + "user set UserMoney=" + mMoney + ", UserEP=" + mExperience + " where userid=" + mUserID);
		}
		#endregion
	}
}
