/*
 * Provides static user operations for a forum over a Connection. It reads user groups and roles,
 * checks IP bans, runs login and writes the "user" cookie, tests permission strategies, works out
 * daily upload allowances, strips media tags from signatures, applies extended-experience rewards,
 * adds friends and builds medal and star image HTML. Login runs in this order: CheckLogin
 * validates the account row, SaveLogin writes the cookie and the truepassword column, the user row
 * gets a new randpass and online state, and CalculateExtExperience runs when the previous login is
 * at least 24 hours old. GroupPic, GroupName and IconName all read through GetUserGroups. The
 * methods share state through Caching keys, the session value "TryLogins" and the "user" and
 * "upload::userid::<id>" cookies.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.SessionState;
using System.Web.Caching;

using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.Handlers
{
    public class UserHandler
    {
        /// <summary>
        /// Text of the no-permission prompt used by CheckAllowPower, CheckAdminPower and
        /// CheckBoardPower: the current user group has no right to perform the operation.
        /// </summary>
        private const string LimitMessage = "您当前所属用户组成员没有权限执行该操作, 请返回!";

        /// <summary>
        /// Returns the first table of exexp.xml. With EnableExtendExpCaching on, the table is
        /// cached under "ExtExps" and reused. When the file holds no tables, the getter prompts and
        /// returns null.
        /// </summary>
        public static DataTable ExtExps
        {
            get
            {
                // bool.Parse throws unless the setting is exactly "true" or "false" in any letter
                // case, so a missing setting fails here.
                bool cached = bool.Parse(Config.Settings["EnableExtendExpCaching"]);
                DataTable tbl;
                object cachedata = Caching.Get("ExtExps");
                // A cached table is used only while the flag is on; with the flag off the XML file
                // is read on every access, even if a stale cache entry exists.
                if (cached && cachedata != null)
                    tbl = (DataTable)cachedata;
                else
                {
                    string path = Fetch.MapPath("files/localfiles/exexp.xml");
                    DataSet ds = new DataSet();
                    ds.ReadXml(path);

                    if (ds.Tables.Count == 0)
                    {
                        UtilityHandler.Prompt("没有读取到扩展积分配置信息。");
                        return null;
                    }
                    tbl = ds.Tables[0];
                    if (cached)
                    {
                        // The file dependency makes the cache entry drop when exexp.xml changes on
                        // disk, so edits take effect without a restart.
                        CacheDependency dependency = new CacheDependency(path);
                        Caching.Set("ExtExps", tbl, dependency);
                    }
                }
                return tbl;
            }
        }

        #region 用户组操作
        /// <summary>
        /// Overwrites TotalCodeNum with intnum for every user in the group; it does not add to the
        /// old value.
        /// </summary>
        public static void UpdateUserCodeNum(Connection conn, uint groupid, int intnum)
        {
            conn.ExecuteNonQuery("Update " + Fetch.TablePrefix + "user set TotalCodeNum=" + intnum + " where usergroupid=" + groupid);
        }
        /// <summary>
        /// Adds intnum to the user's usedCodeNum, so a negative intnum lowers it.
        /// </summary>
        public static void UpdateusedCodeNum(Connection conn, int userid, int intnum)
        {
            conn.ExecuteNonQuery("Update " + Fetch.TablePrefix + "user set usedCodeNum=usedCodeNum+" + intnum + " where userid=" + userid);
        }
        /// <summary>
        /// Adds both deltas to the current values; negative money or userEP subtracts.
        /// </summary>
        public static void UpdateMoneyAndEP(Connection conn, int userid, int money, int userEP)
        {
            conn.ExecuteNonQuery("Update " + Fetch.TablePrefix + "user set usermoney = usermoney + " + money + ", userEP =userEP + " + userEP + " where userid = " + userid);
        }
        /// <summary>
        /// Same update as the userid overload, but the row is matched by the SqlEncode-escaped user
        /// name.
        /// </summary>
        public static void UpdateMoneyAndEP(Connection conn, string username, int money, int userEP)
        {
            conn.ExecuteNonQuery("Update " + Fetch.TablePrefix + "user set usermoney=usermoney+" + money + ", userEP=userEP+" + userEP + " where username='" + Text.SqlEncode(username) + "'");
        }
        #endregion
        #region 邀请通过有效性

        /// <summary>
        /// An invite code is valid when a row with that code has state 2 and an EndDate later than
        /// the database's current time. One or more matches return true. The cast assumes GetScalar
        /// returns a boxed int.
        /// </summary>
        public static bool IsValidCode(Connection conn, string strCode)
        {

            string sql = "select count(*) from " + Fetch.TablePrefix + "inviteCode where code='" + Text.SqlEncode(strCode) + "' and state=2 and " + conn.DbDateFunc + " < EndDate";

            if ((int)conn.GetScalar(sql) != 0) return true;
            return false;
        }

        /// <summary>
        /// Gives the same money and EP bonus to both the inviter and the new user as two separate
        /// statements, inviter first.
        /// </summary>
        public static void RegByCode(Connection conn, int Inviteuserid, int Reguserid, int money, int userEP)
        {
            conn.Execute("Update " + Fetch.TablePrefix + "user set usermoney=usermoney+" + money + ",userEP=userEP+" + userEP + " where userid=" + Inviteuserid);
            conn.Execute("Update " + Fetch.TablePrefix + "user set usermoney=usermoney+" + money + ",userEP=userEP+" + userEP + " where userid=" + Reguserid);
        }

        #endregion

        /// <summary>
        /// Measures elapsed time against the database clock rather than the web server clock, then
        /// returns the remaining minutes of waittime. For example, waittime 30 with a join 10
        /// minutes ago gives 20. A result of zero or less means the wait is over. jointime is
        /// parsed with the current culture.
        /// </summary>
        public static double CheckPostTime(Connection conn, string jointime, int waittime)
        {
            object ret = conn.GetScalar("select " + conn.DbDateFunc);
            TimeSpan ts = DateTime.Parse(ret.ToString()) - DateTime.Parse(jointime);
            return waittime - ts.TotalMinutes;
        }

        #region 读取用户组和用户角色操作

        /// <summary>
        /// Returns the whole usergroups table. With caching on, it is stored under "userrole" with
        /// no expiry given in this call. GetRole filters this table in memory.
        /// </summary>
        public static DataTable GetUserRoles(Connection conn)
        {
            bool cached = bool.Parse(Config.Settings["EnableUserRoleCaching"]);
            DataTable tbl;
            string sql = "select * from " + Fetch.TablePrefix + "usergroups";

            if (cached)
            {
                object cachedata = Caching.Get("userrole");
                if (cachedata == null)
                {
                    tbl = conn.GetDataTable(sql);
                    Caching.Set("userrole", tbl);
                }
                else
                {
                    tbl = (DataTable)cachedata;
                }
            }
            else
            {
                tbl = conn.GetDataTable(sql);
            }

            return tbl;
        }

        /// <summary>
        /// Loads all user groups as UserGroupInfo, newest id first. With caching on, a non-empty
        /// result is kept under "usergroup" for five seconds. The type check skips any other object
        /// stored under that key.
        /// </summary>
        public static UserGroupInfo[] GetUserGroups(Connection conn)
        {
            bool cached = bool.Parse(Config.Settings["EnableUserGroupCaching"]);
            if (cached)
            {
                object obj = Caching.Get("usergroup");
                if (obj != null && obj is UserGroupInfo[])
                    return obj as UserGroupInfo[];
            }

            ArrayList lst = new ArrayList();
            try
            {
                // The GROUP BY covers every selected column, so identical rows collapse into one
                // entry.
                using (IDataReader reader = conn.GetReader("SELECT id, title, titlepic, enabled, required, grouppic FROM " + Fetch.TablePrefix + "usergroups  GROUP BY id, title, titlepic, enabled, required,grouppic ORDER BY id DESC"))
                {
                    while (reader.Read())
                    {
                        lst.Add(UserGroupInfo.CreateInstance(reader));
                    }
                }
            }
            catch
            {
                // Any read or mapping failure closes the connection, then rethrows the original
                // exception with its stack intact.
                conn.Close();
                throw;
            }

            if (lst.Count > 0)
            {
                UserGroupInfo[] roles = (UserGroupInfo[])lst.ToArray(typeof(UserGroupInfo));
                if (cached)
                    Caching.Set("usergroup", roles, null, DateTime.Now.AddSeconds(5));
                return roles;
            }
            else
            {
                // An empty result is not cached, so the next call queries again.
                return new UserGroupInfo[0];
            }
        }

        /// <summary>
        /// Returns the picture of the first enabled group whose id matches. A disabled or unknown
        /// group gives an empty string.
        /// </summary>
        public static string GroupPic(int groupid, Connection conn)
        {
            UserGroupInfo[] roles = GetUserGroups(conn);
            for (int i = 0; i < roles.Length; i++)
            {
                if (groupid == roles[i].UserGroupId && roles[i].IsEnable)
                {
                    return roles[i].GroupPic;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Same lookup as GroupPic but returns the group title, empty when no enabled group
        /// matches.
        /// </summary>
        public static string GroupName(int groupid, Connection conn)
        {
            UserGroupInfo[] roles = GetUserGroups(conn);
            for (int i = 0; i < roles.Length; i++)
            {
                if (groupid == roles[i].UserGroupId && roles[i].IsEnable)
                {
                    return roles[i].Title;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// role0 is the enabled group with id 0 and role1 is the enabled group matching groupid.
        /// With no enabled group 0, the result is empty in both modes. isFade uses group 0's
        /// TitlePic. Because the id-0 test comes first, groupid 0 never sets role1, so a non-fade
        /// call for group 0 returns empty.
        /// </summary>
        public static string IconName(int groupid, string skin, bool isFade, Connection conn)
        {
            UserGroupInfo[] roles = GetUserGroups(conn);
            UserGroupInfo role0 = null;
            UserGroupInfo role1 = null;
            for (int i = 0; i < roles.Length; i++)
            {
                if (roles[i].UserGroupId == 0 && roles[i].IsEnable)
                {
                    role0 = roles[i];
                }
                else if (roles[i].IsEnable && groupid == roles[i].UserGroupId)
                {
                    role1 = roles[i];
                }

            }
            if (role0 == null)
                return String.Empty;
            if (isFade)
                return role0.TitlePic.Replace("$skin", skin);
            else
            {
                if (role1 == null)
                    return String.Empty;

                return (role1.TitlePic == null || String.Empty == role1.TitlePic) ? String.Empty : role1.TitlePic.Replace("$skin", skin);
            }
        }
        #endregion

        #region 用户信息美化字符串
        /// <summary>
        /// Packs six contact fields into one tab-separated string. Each field's own tabs become
        /// spaces first, so splitting on tab always yields exactly six parts. A null argument
        /// throws on Replace.
        /// </summary>
        public static string MakeupUserInfo(string homepage, string qq, string msn, string telephone, string mobile, string address)
        {
            var strs = new string[] { homepage, qq, msn, telephone, mobile, address };
            for (int i = 0; i < strs.Length; i++)
                strs[i] = strs[i].Replace("\t", " ");
            return String.Join("\t", strs);
        }

        #endregion

        #region IP封禁查询

        /// <summary>
        /// Converts the request IP to a number with Fetch.Ip2Int and counts refuseip ranges that
        /// contain it, inclusive at both ends. Only rows with denyrange 0 count here.
        /// </summary>
        public static bool IsDeniedIp(Connection conn)
        {
            long ip = Fetch.Ip2Int(Fetch.UserIp);
            string sql = "select count(*) from " + Fetch.TablePrefix + "refuseip where startip<=" + ip.ToString() + " and endip>=" + ip.ToString() + " and denyrange=0";
            int ret = (int)conn.GetScalar(sql);
            return ret != 0;
        }

        /// <summary>
        /// Same range test as IsDeniedIp, but only rows with denyrange 1 count, keeping
        /// registration bans separate from login bans.
        /// </summary>
        public static bool IsDeniedRegIp(Connection conn)
        {
            long ip = Fetch.Ip2Int(Fetch.UserIp);
            string sql = "select count(*) from " + Fetch.TablePrefix + "refuseip where startip<=" + ip.ToString() + " and endip>=" + ip.ToString() + " and denyrange=1";
            int ret = (int)conn.GetScalar(sql);
            return ret != 0;
        }
        #endregion

        #region 登录操作
        /// <summary>
        /// Reads 8 bytes from the cryptographic RNG as an unsigned 64-bit number, formats it in
        /// decimal and hashes it with Text.MD5 to get the random pass.
        /// </summary>
        public static string GetRanPas()
        {
            byte[] bytes = new byte[8];
            new RNGCryptoServiceProvider().GetBytes(bytes);
            return Text.MD5(BitConverter.ToUInt64(bytes, 0).ToString());
        }

        /// <summary>
        /// A userid of "0" skips both the database update and the cookie. Otherwise userid must
        /// parse as an int, and an existing "user" cookie is required because its values are
        /// written directly.
        /// </summary>
        public static void UpdateRanPas(Connection conn, string userid, string mRandpass)
        {
            if ("0" == userid) return;
            conn.Execute("update " + Fetch.TablePrefix + "user set randpass='" + Text.SqlEncode(mRandpass) + "'  where userid=" + int.Parse(userid));
            HttpCookie cookie = Cookie.Get("user");
            cookie.Values["randpass"] = mRandpass;
            cookie.Values["logdate"] = DateTime.Now.ToString();
            Cookie.Save(cookie);
        }

        /// <summary>
        /// Increments the session counter and returns the new value: with nothing stored it saves
        /// and returns 1, and with 3 stored it saves and returns 4.
        /// </summary>
        public static int SetTryLogins()
        {
            int tryint = SessionState.Get("TryLogins") != null ? int.Parse(SessionState.Get("TryLogins").ToString()) : 0;
            SessionState.Set("TryLogins", tryint += 1);
            return tryint;
        }
        public static int GetTryLogins()
        {
            int tryint = SessionState.Get("TryLogins") != null ? int.Parse(SessionState.Get("TryLogins").ToString()) : 0;
            return tryint;
        }

        /// <summary>
        /// Checks run in this order: IP ban, existence of a non-deleted row with that name, lock
        /// state, password, activation and trimmed case-insensitive name equality. Each failing
        /// branch closes the reader and connection, removes the "user" cookie and prompts. A
        /// successful login then saves the cookie, updates the row and may grant the daily login
        /// reward.
        /// </summary>
        public static void CheckLogin(string name, string password, int saveDays, Connection conn)
        {
            if (IsDeniedIp(conn))
            {
                UtilityHandler.InsertLog("登录论坛时因IP被封而被拒绝", name, 6, conn, "password", 0, 0);
                conn.Close();
                Cookie.Remove("user");
                UtilityHandler.Prompt("对不起，你所在的IP段已被拒绝登录本论坛。");
            }
            // Fetches one non-deleted user row by the escaped name; the columns are read by name
            // further down.
            IDataReader reader = conn.GetReader("select UserLastIP, randpass, buycredit, sellcredit,trafutong, UserTopic, UserPost, userisclassical, UserDel, UserLogins, UserFace, LastLogin, UserGroupID, UserPower, LockUser, unlocktime, UserPassword,truepassword, UserEP, [UserMoney], UserID, UserName, JoinDate, isactivated, albumtotal, favalbumtotal, favphotototal from " + Fetch.TablePrefix + "user where UserName='" + Text.SqlEncode(name) + "' and isdelete=0");
            if (!reader.Read())
            {
                reader.Close();
                conn.Close();
                Cookie.Remove("user");
                UtilityHandler.Prompt("会员名或密码不正确，请尝试重新登录本站。", "登录失败", "转到会员登录页," + UtilityHandler.Rewrite("user_login.aspx", "login" + Property.Extension) + "|阅读帮助说明," + UtilityHandler.Rewrite("help.aspx", "help" + Property.Extension), UtilityHandler.Rewrite("user_login.aspx", "login" + Property.Extension));
            }

            // A locked account with an unlocktime after today is refused with the date in long
            // format ("D"). A null unlocktime gets the contact-the-administrator prompt. A past
            // unlocktime falls through to the password check.
            if (reader["LockUser"].ToString() == "1")
            {
                if (!(reader["unlocktime"] is DBNull) && (DateTime)reader["unlocktime"] > DateTime.Today)
                {
                    string unlocktime = ((DateTime)reader["unlocktime"]).ToString("D");
                    reader.Close();
                    conn.Close();
                    Cookie.Remove("user");
                    UtilityHandler.Prompt("该帐号已经被锁定，暂时不能使用，解除期限为: " + unlocktime);
                }
                else if (reader["unlocktime"] is DBNull)
                {
                    UtilityHandler.Prompt("该帐号已经被锁定，暂时不能使用，请与管理员联系!");
                }
            }

            // Text.ComparePassword compares the stored UserPassword with the supplied password.
            if (!Text.ComparePassword((string)reader["UserPassword"], password))
            {
                reader.Close();
                conn.Close();
                Cookie.Remove("user");
                UtilityHandler.Prompt("会员名或密码不正确，请尝试重新登录本站。", "登录失败", "转到会员登录页," + UtilityHandler.Rewrite("user_login.aspx", "login" + Property.Extension) + "|阅读帮助说明," + UtilityHandler.Rewrite("help.aspx", "help" + Property.Extension), UtilityHandler.Rewrite("user_login.aspx", "login" + Property.Extension));
            }
            // The column is cast directly to bool, so a NULL isactivated throws here.
            if (!(bool)reader["isactivated"])
            {
                reader.Close();
                conn.Close();
                Cookie.Remove("user");
                UtilityHandler.Prompt("对不起，您的注册帐号尚未被管理员激活。论坛目前设置新注册会员需要审核通过才能使用，请牢记注册信息，待管理员审核激活后才可登录。", "登录失败", "返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension));
            }
            if (reader["UserName"].ToString().ToUpper().Trim() != name.ToUpper().Trim())
            {
                reader.Close();
                conn.Close();
                Cookie.Remove("user");
                UtilityHandler.Prompt("注册名中某字母的大小写与注册时输入的不一致，请重试。");
            }
            // Every needed column is copied into locals so the reader can be closed before
            // SaveLogin and the later updates use conn.
            string RandPass = UserHandler.GetRanPas();
            string UserTopic = reader["UserTopic"].ToString();
            string UserLogins = reader["UserLogins"].ToString();
            string UserDel = reader["UserDel"].ToString();
            string userisclassical = reader["userisclassical"].ToString();
            string UserPost = reader["UserPost"].ToString();
            string face = Text.TextEncode(reader["UserFace"].ToString());
            int userid = (int)reader["UserID"];
            int grp = (int)reader["UserGroupID"];
            int experience = (int)reader["UserEP"];
            // A negative EP is clamped to 0 before it goes into the cookie.
            experience = experience < 0 ? 0 : experience;
            int money = (int)reader["UserMoney"];
            DateTime jointime = (DateTime)reader["joindate"];
            string trafutong = reader["trafutong"].ToString();
            string buycredit = reader["buycredit"].ToString();
            string sellcredit = reader["sellcredit"].ToString();
            // Going through ToString lets int.Parse accept the counters whatever numeric type the
            // columns have.
            int albumtotal = int.Parse(reader["albumtotal"].ToString());
            int favalbumtotal = int.Parse(reader["favalbumtotal"].ToString());
            int favphotototal = int.Parse(reader["favphotototal"].ToString());
            string UserLastIP = reader["UserLastIP"].ToString();
            DateTime LastLogin = (DateTime)reader["LastLogin"];
            reader.Close();

            // A successful login resets the failed-attempt counter kept by SetTryLogins.
            SessionState.Set("TryLogins", 0);

            // grp is passed as both roleid and power.
            UserHandler.SaveLogin(UserTopic, UserLogins, UserDel, userisclassical, UserPost, face, name, userid, grp, grp, experience, money,
                password, jointime, saveDays, trafutong, buycredit, sellcredit, albumtotal, favalbumtotal, favphotototal, RandPass, UserLastIP, conn);

            // The first update keys on the userid that SaveLogin just wrote into the cookie. If
            // that throws for any reason, the catch runs the same update keyed by name. Both store
            // the same RandPass that SaveLogin put in the cookie.
            try
            {
                conn.Execute("update " + Fetch.TablePrefix + "user set randpass='" + Text.SqlEncode(RandPass) + "', isonline=1, LastLogin=" + conn.DbDateFunc + ", UserLogins=UserLogins+1, UserLastIP='" + Text.SqlEncode(Fetch.UserIp) + "' where UserID=" + int.Parse(Cookie.Get("user")["userid"]) + "");
            }
            catch
            {
                conn.Execute("update " + Fetch.TablePrefix + "user set randpass='" + Text.SqlEncode(RandPass) + "', isonline=1, LastLogin=" + conn.DbDateFunc + ", UserLogins=UserLogins+1, UserLastIP='" + Text.SqlEncode(Fetch.UserIp) + "' where UserName='" + Text.SqlEncode(name) + "'");
            }

            User user = User.Current;
            user.SeekNewMessages(conn);
            // Removing "OnlineList" from the cache forces the online list to be rebuilt with this
            // user now online.
            Caching.Remove("OnlineList");

            // LastLogin was read before the row update, so it is the previous login. A previous
            // login 25 hours ago applies the Login reward; one 3 hours ago skips it.
            if (DateTime.Now.Subtract(LastLogin).TotalHours >= 24)
            {
                groupstrategy UserBaseStrategy = new groupstrategy();

                var cuser = User.Current;
                UserBaseStrategy.InitUserRole(conn, 0, (uint)cuser.RoleId, (uint)cuser.UserID, cuser.Experience);

                if (UserBaseStrategy.UserRole_exp_strategy == null || UserBaseStrategy.UserRole_exp_strategy == null)
                    UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");

                CalculateExtExperience(Kernel.Action.Login, cuser, conn, user.UserBaseStrategy);
            }
        }

        /// <summary>
        /// Returns the pop_strategy entry at the enum's index when it exists and is numeric. A null
        /// array, a short array or a non-numeric entry gives the sentinel -10000. For example,
        /// index 3 with entry "5" gives 5.
        /// </summary>
        public static int GetPopStrategyInt(User user, PopStrategyEnum item, Connection conn)
        {
            string[] str = user.GetStrategy(StrategyEnum.pop_strategy, conn);
            int index = (int)item;
            if (str != null && str.Length > index && Galraria.Utils.RegExp.IsNumeric(str[index]))
                return int.Parse(str[index]);
            return -10000;
        }

        /// <summary>
        /// Same test as GetPopStrategyInt, but returns the numeric entry as text; any failed test
        /// gives an empty string.
        /// </summary>
        public static string GetPopStrategyString(User user, PopStrategyEnum item, Connection conn)
        {
            string[] str = user.GetStrategy(StrategyEnum.pop_strategy, conn);
            int index = (int)item;
            if (str != null && str.Length > index && Galraria.Utils.RegExp.IsNumeric(str[index]))
                return str[index];
            return String.Empty;
        }

        /// <summary>
        /// Power 1 bypasses the check. Otherwise the user is refused only when the entry exists,
        /// parses, and is not 1. A null or short array, or an entry int.Parse rejects, leaves the
        /// user allowed because the catch discards the error.
        /// </summary>
        public static void CheckAllowPower(User user, PopStrategyEnum power, Connection conn)
        {
            if (user.Power == 1)
                return;

            string[] str = user.GetStrategy(StrategyEnum.pop_strategy, conn);
            int index = (int)power;
            if (str != null && str.Length > index)
            {
                try
                {
                    if (int.Parse(str[index]) != 1)
                    {
                        conn.Close();
                        UtilityHandler.Prompt(LimitMessage);
                    }
                }
                catch { }
            }
        }

        /// <summary>
        /// Only Power values 1, 2 and 3 pass the first test. Power 1 then skips the strategy
        /// lookup. Powers 2 and 3 need their mng_strategy entry at the enum index to parse as 1.
        /// The whole body sits in a try whose catch discards every exception.
        /// </summary>
        public static void CheckAdminPower(User user, ManagerStrategyEnum power, Connection conn)
        {
            try
            {
                if (user.Power != 1 && user.Power != 2 && user.Power != 3)
                {
                    conn.Close();
                    UtilityHandler.Prompt("版主及以上等级才有权限执行该操作，请返回");
                }

                if (user.Power == 1) return;

                string[] str = user.GetStrategy(StrategyEnum.mng_strategy, conn);
                int index = (int)power;

                if (str != null && str.Length > index && int.Parse(str[index]) != 1)
                {
                    conn.Close();
                    UtilityHandler.Prompt(LimitMessage);
                }
            }
            catch { }
        }

        /// <summary>
        /// Refuses with the shared permission message whenever IsBoardAllow returns false.
        /// </summary>
        public static void CheckBoardPower(User user, int boardid, BoardStrategyEnum power, Connection conn)
        {
            if (!IsBoardAllow(user, boardid, power, conn))
            {
                conn.Close();
                UtilityHandler.Prompt(LimitMessage);
            }
        }

        /// <summary>
        /// Power 1, an unlimited board and a null strategy all allow access. An entry 0 of "0"
        /// prompts that the board cannot be visited. An array whose length differs from
        /// StrategyLength.BoardStrategy allows. Otherwise the entry at the enum index must be "1",
        /// so with a full array, power index 5 and entry "0", the result is false.
        /// </summary>
        public static bool IsBoardAllow(User user, int boardid, BoardStrategyEnum power, Connection conn)
        {
            if (user.Power == 1) return true;

            bool islimited = true;
            string[] str = user.GetBoardStrategy(boardid, conn, out islimited);

            if (!islimited) return true;

            if (str == null) return true;

            if (str[0] == "0")
            {
                conn.Close();
                UtilityHandler.Prompt("您没有访问该版面的权限.");
            }

            if (str.Length != StrategyLength.BoardStrategy) return true;

            return str[(int)power] == "1";
        }

        /// <summary>
        /// Writes the login into the "user" cookie. An existing cookie is reused and keeps its
        /// "fade" value; a new cookie starts with fade "0". The randpass goes into
        /// "dv_truepassword", "randpass" and the truepassword column. The session strategy entries
        /// keyed by the URL-encoded name are cleared at the end.
        /// </summary>
        public static void SaveLogin(string UserTopic, string UserLogins, string UserDel, string userisclassical, string UserPost, string face, string name, int userid, int roleid, int power, int experience, int money, string password, DateTime joinTime, int saveDays,
                    string trafutong, string buycredit, string sellcredit, int albumtotal, int favalbumtotal, int favphotototal, string randpass, string UserLastIP, Connection conn)
        {

            HttpCookie cookie = Cookie.Get("user");
            string theFade = "0";
            if (cookie == null)
            {
                cookie = Cookie.Set("user");
            }
            else
            {
                theFade = cookie.Values["fade"];
            }
            // The name is URL-encoded so characters outside ASCII survive inside the multi-value
            // cookie.
            cookie.Values["name"] = HttpContext.Current.Server.UrlEncode(name.Trim());
            cookie.Values["userid"] = userid.ToString();
            cookie.Values["roleid"] = roleid.ToString();
            cookie.Values["power"] = roleid.ToString();
            cookie.Values["dv_truepassword"] = randpass;
            cookie.Values["experience"] = experience.ToString();
            cookie.Values["money"] = money.ToString();
            // token1 hashes the power, password, name and join time formatted "yyyy-MM-dd
            // H:mm:ss"; any change to that format changes the token.
            cookie.Values["token1"] = Text.GenerateToken(power + password + name + joinTime.ToString("yyyy-MM-dd H:mm:ss"));
            cookie.Values["token2"] = password;
            cookie.Values["jointime"] = joinTime.ToString("G");
            cookie.Values["fade"] = theFade;
            cookie.Values["face"] = face;
            cookie.Values["userpost"] = UserPost;
            cookie.Values["userisclassical"] = userisclassical;
            cookie.Values["userdel"] = UserDel;
            cookie.Values["userlogins"] = UserLogins;
            cookie.Values["usertopic"] = UserTopic;
            cookie.Values["trafutong"] = trafutong;
            cookie.Values["buycredit"] = buycredit;
            cookie.Values["sellcredit"] = sellcredit;
            cookie.Values["albumtotal"] = albumtotal.ToString();
            cookie.Values["favalbumtotal"] = favalbumtotal.ToString();
            cookie.Values["favphotototal"] = favphotototal.ToString();
            cookie.Values["randpass"] = randpass;
            cookie.Values["logdate"] = DateTime.Now.ToString();
            cookie.Values["UserLastIP"] = UserLastIP.ToString();
            // With saveDays greater than 0, expiry is today at midnight plus saveDays, and the
            // date is also stored in "expires". A later login with saveDays 0 reads "expires"
            // back, so an earlier remember-me setting keeps its expiry.
            if (saveDays > 0)
            {
                cookie.Expires = DateTime.Today.AddDays(saveDays);
                cookie.Values["expires"] = DateTime.Today.AddDays(saveDays).ToString("G");
            }
            else if (cookie.Values["expires"] != string.Empty && cookie.Values["expires"] != null)
            {
                cookie.Expires = DateTime.Parse(cookie.Values["expires"]);
            }
            Cookie.Save(cookie);

            conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "user set truepassword='" + Text.SqlEncode(randpass) + "' where username='" + Text.SqlEncode(name) + "'");

            // These session keys use the same URL-encoded name, so the strategy values held for
            // this name are cleared after login.
            SessionState.Set("pop_strategy" + Fetch.UrlEncode(name), null);
            SessionState.Set("exp_strategy" + Fetch.UrlEncode(name), null);
            SessionState.Set("mng_strategy" + Fetch.UrlEncode(name), null);
        }

        #endregion
        /// <summary>
        /// Works out the bytes and file count the user may still upload today. Below
        /// UploadRequireExp both outputs are negative sentinels. The limits come from pop_strategy
        /// entries 30 and 31, falling back to config values. Usage comes from the per-user upload
        /// cookie or, without it, from the user row.
        /// </summary>
        public static void GetCanUpload(groupstrategy UserBaseStrategy, User user, Config config, Connection conn, out int LeftLength, out int LeftCount)
        {
            int LengthLimit, CountLimit;

            // EP is re-read from the database (negative becomes 0), and the cookie's "experience"
            // value is overwritten when it differs from the User object.
            DataTable dtExp = conn.GetDataTable("select UserEP from " + Fetch.TablePrefix + "user where username='" + Text.SqlEncode(user.Name) + "'");
            int ugroup;
            if (dtExp.Rows.Count > 0)
            {
                ugroup = (int)dtExp.Rows[0]["UserEP"];
                ugroup = ugroup < 0 ? 0 : ugroup;
            }
            else
            {
                ugroup = 0;
            }
            HttpCookie cookie = Cookie.Get("user");
            if (user.Experience != ugroup)
            {
                cookie.Values["experience"] = ugroup.ToString();
            }

            if (ugroup < int.Parse(config["UploadRequireExp"]))
            {
                // The sentinels are -10 * 1024 * 1000 = -10,240,000 bytes and -10 files.
                LeftLength = -10 * 1024 * 1000;
                LeftCount = -10;
                return;
            }
            LengthLimit = 0;
            CountLimit = 0;
            string[] strs = UserBaseStrategy.mUserRole_pop_strategy;
            if (strs != null)
            {
                // If entries 30 or 31 are missing or not numbers, the catch switches to
                // AllowUploadPerDay and AllowUploadCountPerDay.
                try
                {
                    LengthLimit = int.Parse(strs[30]);
                    CountLimit = int.Parse(strs[31]);
                }
                catch
                {
                    LengthLimit = int.Parse(config["AllowUploadPerDay"]);
                    CountLimit = int.Parse(config["AllowUploadCountPerDay"]);
                }
            }
            else
            {
                LengthLimit = int.Parse(config["AllowUploadPerDay"]);
                CountLimit = int.Parse(config["AllowUploadCountPerDay"]);
            }

            HttpCookie cupload = Cookie.Get("upload::userid::" + user.UserID);
            // When the stored TodayDate is before today, this request starts a new day. It saves
            // today's date, zeroes the upload counters of every user, writes a zeroed upload
            // cookie for this user that expires at the next midnight, and returns the full limits.
            if (DateTime.Parse(Handlers.StatisticHandler.GetValue("TodayDate")) < DateTime.Today)
            {
                Handlers.StatisticHandler.SetValue("TodayDate", DateTime.Today.ToString());
                conn.Execute("update " + Fetch.TablePrefix + "user set todayuploads=0, todayuploadcount=0");

                cupload = Cookie.Set("upload::userid::" + user.UserID);
                cupload.Values["length"] = "0";
                cupload.Values["count"] = "0";
                cupload.Expires = DateTime.Today.AddDays(1);
                Cookie.Save(cupload);

                LeftLength = LengthLimit;
                LeftCount = CountLimit;
                return;
            }
            // A present upload cookie holds today's usage; the result is the limit minus that
            // usage, never below 0.
            if (cupload != null)
            {
                LeftLength = Math.Max(0, LengthLimit - int.Parse(cupload.Values["length"]));
                LeftCount = Math.Max(0, CountLimit - int.Parse(cupload.Values["count"]));
                return;
            }

            // Without a cookie, usage comes from the user row, which must exist because Rows[0] is
            // read unchecked.
            string sql = "select todayuploads, todayuploadcount from " + Fetch.TablePrefix + "user where UserName='" + Text.SqlEncode(User.Current.Name) + "'";
            DataTable dt = conn.GetDataTable(sql);

            int LengthLeft = (LengthLimit - (int)dt.Rows[0]["todayuploads"]);
            int CountLeft = (CountLimit - (int)dt.Rows[0]["todayuploadcount"]);

            cupload = Cookie.Set("upload::userid::" + user.UserID);
            // limit minus LengthLeft equals todayuploads. With limit 5000 and todayuploads 1200,
            // LengthLeft is 3800, the cookie stores "1200" and LeftLength is 3800. With
            // todayuploads 6000, LengthLeft is -1000 and LeftLength becomes 0.
            cupload.Values["length"] = (LengthLimit - LengthLeft).ToString();
            cupload.Values["count"] = (CountLimit - CountLeft).ToString();
            cupload.Expires = DateTime.Today.AddDays(1);
            Cookie.Save(cupload);

            LeftLength = Math.Max(0, LengthLeft);
            LeftCount = Math.Max(0, CountLeft);

        }

        #region 签名拦截替换
        /// <summary>
        /// With EableUsingImage true, the signature is only cut to LengthOfSignature characters by
        /// Text.Left. Otherwise the image, upload image, rm, mp and flash tags are removed first,
        /// so removed markup does not count toward the length.
        /// </summary>
        public static string ReplaceSignature(string signature)
        {
            var len = int.Parse(Config.Settings["LengthOfSignature"]);
            string sig = signature;

            if (bool.Parse(Config.Settings["EableUsingImage"]))
                return Text.Left(sig, len);

            // An [img] tag is removed only when at least five characters other than '[' sit
            // between the tags: "[img]a.gif[/img]" goes, "[img]a.gi[/img]" stays.
            string url = @"\[img\]([^\[]{5,})\[\/img\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            url = @"\[img=(left|right)\]([^\[]{5,})\[\/img\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            url = @"\[uploadimage\]([\d]+),([0-9a-zA-Z_\.\/\\]+)\[\/uploadimage\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            url = @"(\[uploadimage)(=left|=right|)(\][0-9]+,)[0-9a-zA-Z_\.\/\\]+(\[\/uploadimage\])";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            // Both .* parts are greedy and do not match newlines, so on one line everything from
            // the first [rm to the last [/rm] is removed, including text between two separate rm
            // blocks.
            url = @"\[rm(.)*\](.*)\[\/rm\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            url = @"\[mp(.)*\](.*)\[\/mp\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            // Flash tags are removed only when the content ends in ".swf"; the sized form needs
            // two numeric dimensions.
            url = @"\[flash\](.[^\[]*\.swf)\[\/flash\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);
            url = @"\[flash=(\d+),(\d+)\](.[^\[]*\.swf)\[\/flash\]";
            sig = Regex.Replace(sig, url, "", RegexOptions.IgnoreCase);

            return Text.Left(sig, len);
        }
        #endregion

        #region 处理扩展积分
        /// <summary>
        /// Applies the reward defined for an action. Users with Power 0 get nothing. The exp
        /// strategy must hold at least 144 entries, which is 12 slots for each of 12 actions. The
        /// exexp row for the user is created if missing and then updated, and the user row gets the
        /// EP, money and power deltas. The in-memory current user is adjusted too when the names
        /// match.
        /// </summary>
        public static void CalculateExtExperience(Kernel.Action action, User user, Connection conn, groupstrategy UserBaseStrategy)
        {
            if (user.Power == 0) return;
            string[] exp_strategy = UserBaseStrategy.UserRole_exp_strategy;
            if (exp_strategy == null || exp_strategy.Length < 144)
                return;

            // Slot startIndex is EP, +1 is money and +2 is UserPower. ExExp i reads slot
            // startIndex+i+1. For action 2, startIndex is 24: EP uses 24, money 25, power 26, and
            // ExExp1 through ExExp10 use 26 through 35.
            int startIndex = ((int)action) * 12;
            string sql = "update " + Fetch.TablePrefix + "exexp set $update where username='" + Text.SqlEncode(user.Name) + "'";

            string summary = "";
            string thisStr;
            for (int i = 1; i <= 10; i++)
            {
                thisStr = "ExExp" + i;
                if (i == 1)
                {
                    // Each value is wrapped in parentheses so a negative entry subtracts:
                    // "ExExp1=ExExp1+(-3)".
                    summary = summary + thisStr + "=" + thisStr + "+(" + exp_strategy[startIndex + i + 1] + ")";
                }
                else
                {
                    summary = summary + " , " + thisStr + "=" + thisStr + "+(" + exp_strategy[startIndex + i + 1] + ")";
                }
            }

            // The row is inserted first because an UPDATE on a missing row would silently change
            // nothing.
            int cnt = (int)conn.GetScalar("select count(1) from " + Fetch.TablePrefix + "exexp where username='" + Text.SqlEncode(user.Name) + "'");
            if (cnt < 1)
                conn.Execute("insert into " + Fetch.TablePrefix + "exexp(username) values('" + Text.SqlEncode(user.Name) + "')");

            conn.Execute(sql.Replace("$update", summary));
            // int.Parse on the three slots throws for a non-numeric entry. The exexp update has
            // already run by then, so the extended points stay changed.
            conn.Execute("update " + Fetch.TablePrefix + "user set UserEP = UserEP+(" + int.Parse(exp_strategy[startIndex]) + "), [UserMoney] = [UserMoney]+(" + int.Parse(exp_strategy[startIndex + 1]) + "), [UserPower] = [UserPower]+(" + int.Parse(exp_strategy[startIndex + 2]) + ") where [UserID] = " + user.UserID);
            var currentUser = User.Current;
            if (currentUser.Name == user.Name)
            {
                // Only EP and money are mirrored into the current User object; UserPower changes
                // only in the database.
                currentUser.CalculateExperience(int.Parse(exp_strategy[startIndex]));
                currentUser.CalculateMoney(int.Parse(exp_strategy[startIndex + 1]));
            }
        }

        #endregion

        #region 大使列表操作
        /// <summary>
        /// With a non-zero roleid, the role is looked up by id in the cached usergroups table. If
        /// none matches, or roleid is 0, the candidates are type-3 rows with limexp at or below
        /// experience, and the last returned row is used; no match gives an empty Role. For
        /// example, experience 150 with type-3 limexp values 0, 100 and 200 leaves rows 0 and 100.
        /// </summary>
        public static Role GetRole(int roleid, int experience, Connection conn)
        {
            var roles = UserHandler.GetUserRoles(conn);
            DataRow[] rows = null;
            if (roleid != 0)
            {

                rows = roles.Select("id=" + roleid);
            }
            if (rows == null || rows.Length < 1)
            {
                rows = roles.Select("type=3 AND limexp <= " + experience);
                if (rows == null || rows.Length < 1) return new Role();
            }
            return new Role(rows[rows.Length - 1]);
        }
        #endregion

        #region 好友操作

        /// <summary>
        /// Checks in order that the adder is not the guest name, is not adding themselves, that the
        /// friend exists and is not deleted, and that the pair is not already in the friend table,
        /// then inserts. With style "new_style" each refusal writes plain text and calls
        /// Response.End; otherwise it goes through UtilityHandler.Prompt.
        /// </summary>
        public static void AddFriend(string adder, int adduid, string friend, int friendid, Connection conn, string style)
        {
            if (adder == "游客")
            {
                conn.Close();
                if (style == "new_style")
                {
                    HttpContext.Current.Response.Write("不能添加自己为自己的好友!");
                    HttpContext.Current.Response.End();
                }
                else
                {
                    UtilityHandler.Prompt("你还没有登录，不能进行该操作，请先登录；若还未注册，建议先注册成为论坛会员。", null, "转到论坛登录页," + UtilityHandler.Rewrite("user_login.aspx", "login"+Property.Extension) + "|注册新会员," + UtilityHandler.Rewrite("user_reg.aspx", "user_reg"+Property.Extension), UtilityHandler.Rewrite("user_login.aspx", "login" + Property.Extension));

                }


            }
            // Names are compared with exact, case-sensitive string equality here.
            if (friend == adder)
            {
                conn.Close();
                if (style == "new_style")
                {
                    HttpContext.Current.Response.Write("不能添加自己为自己的好友!");
                    HttpContext.Current.Response.End();
                }
                else
                {
                    UtilityHandler.Prompt("不能添加自己为自己的好友!");
                }

            }

            string sql = "select count(1) from " + Fetch.TablePrefix + "user where UserName='" + Text.SqlEncode(friend) + "' and isdelete=0";
            int temp = (int)conn.GetScalar(sql);
            if (temp == 0)
            {
                conn.Close();
                if (style == "new_style")
                {
                    // The friend name is HTML-encoded because it is echoed back into the page.
                    HttpContext.Current.Response.Write("[" + HttpUtility.HtmlEncode(friend) + "] 用户不存在或者被删除，请返回!");
                    HttpContext.Current.Response.End();
                }
                else
                {
                    UtilityHandler.Prompt("[" + HttpUtility.HtmlEncode(friend) + "] 用户不存在或者被删除，请返回!");
                }

            }
            sql = "select count(1) from " + Fetch.TablePrefix + "friend where F_username='" + Text.SqlEncode(adder) + "' and F_friend='" + Text.SqlEncode(friend) + "'";
            temp = (int)conn.GetScalar(sql);
            if (temp != 0)
            {
                conn.Close();
                if (style == "new_style")
                {
                    HttpContext.Current.Response.Write("[" + HttpUtility.HtmlEncode(friend) + "] 已经是您的好友，不能重复添加!");
                    HttpContext.Current.Response.End();
                    // The duplicate branch returns explicitly after either kind of response, so no
                    // second row is inserted.
                    return;
                }
                else
                {
                    UtilityHandler.Prompt("[" + HttpUtility.HtmlEncode(friend) + "] 已经是您的好友，不能重复添加!");
                    return;
                }


            }
            // The ids are written as plain numbers next to the escaped names.
            sql = "insert into " + Fetch.TablePrefix + "friend(F_username, F_friend,F_uid,F_fid) values('" + Text.SqlEncode(adder) + "', '" + Text.SqlEncode(friend) + "'," + adduid.ToString() + "," + friendid.ToString() + ")";
            conn.Execute(sql);
        }

        /// <summary>
        /// Builds one img tag per medal row whose username matches, under the current template and
        /// skin, with the remark as alt text. No matches give an empty string. The medal table is
        /// cached under "usermedal" when EnableUserMedalCaching is on.
        /// </summary>
        public static string GetMedals(string name, Connection conn)
        {
            bool cached = bool.Parse(Config.Settings["EnableUserMedalCaching"]);
            DataTable tbl;
            string sql = "select * from " + Fetch.TablePrefix + "medal";
            object cachedata;
            if (cached)
            {
                cachedata = Caching.Get("usermedal");
                if (cachedata == null)
                {
                    tbl = conn.GetDataTable(sql);
                    Caching.Set("usermedal", tbl);
                }
                else
                {
                    tbl = (DataTable)cachedata;
                }
            }
            else
            {
                tbl = conn.GetDataTable(sql);
            }
            // Single quotes are doubled because DataTable.Select parses a filter expression. A
            // null name concatenates as empty and matches only rows whose username is empty.
            DataRow[] rows = tbl.Select("username='" + (name == null ? null : name.Replace("'", "''")) + "'");
            string strImg = "";
            foreach (DataRow row in rows)
            {
                strImg += "<img src='templates/" + Galraria.Utils.TemplateInfo.CurrentTemplateName + "/skins/" + Galraria.Utils.TemplateInfo.CurrentSkinName + "/medal/" + row["medal"] + "' alt='" + row["remark"] + "' /> ";
            }
            return strImg;
        }

        /// <summary>
        /// Each 15 rank points make a sun, each remaining 5 a moon, and the rest single stars. Rank
        /// 23 gives 1 sun, a remainder of 8, 1 moon and 3 stars. Zero or negative rank leaves every
        /// count at zero or below, so the loops add nothing and the result is empty.
        /// </summary>
        public static string GetStar(int rank, string skin)
        {
            string sunStar = "<img src='skin/" + skin + "/icon/sun.gif'  alt='Rank:" + rank + "' />";
            string moonStar = "<img src='skin/" + skin + "/icon/moon.gif' alt='Rank:" + rank + "' />";
            string myStar = "<img src='skin/" + skin + "/icon/star.gif' alt='Rank:" + rank + "' />";
            int sut = rank / 15;
            rank = rank % 15;
            int mut = rank / 5;
            int st = rank % 5;
            string strImg = "";
            while (sut-- > 0)
            {
                strImg += sunStar;
            }
            while (mut-- > 0)
            {
                strImg += moonStar;
            }
            while (st-- > 0)
            {
                strImg += myStar;
            }
            return strImg;
        }
        /// <summary>
        /// Same sun, moon and star arithmetic as the two-argument overload, but the images come
        /// from templates/&lt;tempname&gt;/skins/&lt;skin&gt;/icon.
        /// </summary>
        public static string GetStar(int rank, string tempname, string skin)
        {
            string sunStar = "<img src='templates/" + tempname + "/skins/" + skin + "/icon/sun.gif'  alt='Rank:" + rank + "' />";
            string moonStar = "<img src='templates/" + tempname + "/skins/" + skin + "/icon/moon.gif' alt='Rank:" + rank + "' />";
            string myStar = "<img src='templates/" + tempname + "/skins/" + skin + "/icon/star.gif' alt='Rank:" + rank + "' />";
            int sut = rank / 15;
            rank = rank % 15;
            int mut = rank / 5;
            int st = rank % 5;
            string strImg = "";
            while (sut-- > 0)
            {
                strImg += sunStar;
            }
            while (mut-- > 0)
            {
                strImg += moonStar;
            }
            while (st-- > 0)
            {
                strImg += myStar;
            }
            return strImg;
        }
        #endregion
    }
}
