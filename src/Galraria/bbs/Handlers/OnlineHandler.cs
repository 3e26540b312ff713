/*
 * Records each visitor in the forum's online table and keeps the users' isonline flag in step with
 * it, using the "visit" and "session" cookies as request state. TraceUserStatus is the entry
 * point: it skips robots, checks the visit rate, and goes on to CheckUserStatus only when the
 * page, board and topic differ from the last visit. CheckUserStatus then either inserts a fresh
 * row, after purging expired rows, or updates the row keyed by the session id. If that write
 * changes nothing, FoundOnlineException clears the stale state and prompts the visitor.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.Handlers
{
    public class OnlineHandler{
        /// <summary>
        /// Timeout in minutes, cached across requests; while it stays below 1 the getter reads
        /// configuration again.
        /// </summary>
        private static int _userTimeOut;

        /// <summary>
        /// Converts the configured minutes to seconds, so a setting of 20 yields 1200. A setting
        /// below 1 raises a configuration prompt.
        /// </summary>
        private static int UserTimeOut{
            get{
                if (_userTimeOut < 1){
                    _userTimeOut = int.Parse(Config.Settings["UserTimeOut"]);
                }
                if (_userTimeOut < 1){
                    UtilityHandler.Prompt("论坛配置错误: 在线超时时间设置(UserTimeOut)不能为0");
                }
                return _userTimeOut*60;
            }
        }

        public static void TraceUserStatus(User user, string action, int boardid, Connection conn){
            if (Fetch.IsRobots){
                return;
            }
            UtilityHandler.CheckActionSpan(conn, user.Power, ActionSpanEnum.Visit, user);
            // The token combines the request path, the board id and the topicid query value, so
            // one page with one board and topic gives one token.
            string token = Text.GenerateToken(Text.JoinString(HttpContext.Current.Request.FilePath, "__bid_", boardid.ToString(),
                "__tid_", Fetch.Get("topicid")));
            HttpCookie cookie = Cookie.Get("visit");
            if (cookie == null){
                cookie = Cookie.Set("visit");
            }
            // An unchanged token means the same page was requested again, so the online table is
            // left untouched.
            if (cookie.Values["token"] == token){
                return;
            }
            cookie.Values["token"] = token;
            cookie.Expires = DateTime.Now.AddYears(1);
            Cookie.Save(cookie);
            CheckUserStatus(user, action, boardid, conn);
        }

        /// <summary>
        /// Moves the previous "thistime" into "lasttime", so "lasttime" holds the start of the
        /// prior visit. A first visit gets a "lasttime" two hours in the past.
        /// </summary>
        private static void ResetVisitTime(){
            HttpCookie cookie = Cookie.Get("visit");
            if (cookie == null){
                cookie = Cookie.Set("visit");
                cookie.Values["lasttime"] = DateTime.Now.AddMinutes(-120).ToString("G");
            } else{
                cookie.Values["lasttime"] = cookie.Values["thistime"];
            }
            cookie.Values["thistime"] = DateTime.Now.ToString("G");
            cookie.Expires = DateTime.Now.AddYears(1);
            Cookie.Save(cookie);
        }

        /// <summary>
        /// The order matters: the update's subquery needs the expired rows, which the delete then
        /// removes. Only rows with power above 0 clear a user's flag, but expired guest rows are
        /// deleted too.
        /// </summary>
        private static void KickTimeoutUser(Connection conn){
            conn.Execute("update " + Fetch.TablePrefix + "user set isonline=0 where UserName in (select distinct username from " +
                         Fetch.TablePrefix + "online where " + conn.DbDateDiff("s", "startime", conn.DbDateFunc) + ">" + UserTimeOut + " and power>0)");
            conn.Execute("delete from " + Fetch.TablePrefix + "online where " + conn.DbDateDiff("s", "startime", conn.DbDateFunc) + ">" +
                         UserTimeOut);
        }

        private static void FoundOnlineException(int UserID, HttpCookie cSession, Connection conn){
            if (UserID != 0){
                conn.Execute("update " + Fetch.TablePrefix + "user set isonline = 0 where UserID = " + UserID);
            }
            string sessionId = cSession.Values["sessionid"];
            // The online row is deleted only when the cookie's session id is all digits.
            if (Regex.IsMatch(sessionId, "^[0-9]+$", RegexOptions.Compiled)){
                conn.Execute("delete from " + Fetch.TablePrefix + "online where id = '" + Text.SqlEncode(sessionId) + "' ");
            }
            // Dropping the cookie and the session value sends the next request down the
            // new-session branch of CheckUserStatus.
            Cookie.Remove(cSession);
            SessionState.Remove("sessionid");
            conn.Close();
            UtilityHandler.Prompt("更新在线信息失败，可能您的在线信息已过期，或者Cookies已失效。", null,
                "刷新本页,javascript:location.reload()|返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension));
        }

        /// <summary>
        /// Each branch builds a single insert or update into sql. The cookie is saved before that
        /// statement runs, and a result of zero rows is treated as a lost session.
        /// </summary>
        private static void CheckUserStatus(User user, string action, int boardid, Connection conn){
            if (SessionState.Get("sessionid") == null){
                SessionState.Set("sessionid", HttpContext.Current.Session.SessionID);
            }
            string sql = "";
            HttpCookie cookie = Cookie.Get("session");
            // A missing cookie marks a new visit, either the first one or one after the cookie
            // expired UserTimeOut seconds after the last request.
            if (cookie == null){
                cookie = Cookie.Set("session");
                cookie.Values["sessionid"] = SessionState.Get("sessionid").ToString();
                ResetVisitTime();
                KickTimeoutUser(conn);
                // The cached online list is dropped because rows were just purged and one is about
                // to be added.
                Caching.Remove("OnlineList");
                // A guest whose IP already has a guest row gets no second row. Returning here
                // skips saving the cookie, so the next request enters this branch again.
                if (user.Power == 0 && (int) conn.GetScalar("select count(1) from " + Fetch.TablePrefix + "online where power = 0 and ip = '" +
                                                            Text.SqlEncode(Fetch.UserIp) + "'") > 0){
                    return;
                }
                // Clears any leftover row with the same session id so the insert does not
                // duplicate it.
                conn.Execute(Text.JoinString("DELETE FROM ", Fetch.TablePrefix, "online WHERE id= '",
                    Text.SqlEncode(cookie.Values["sessionid"]), "'"));
                object scalar = conn.GetScalar("select UserFace from " + Fetch.TablePrefix + "user where username = '" +
                                               Text.SqlEncode(user.Name) + "'");
                string face = "";
                if (scalar == null){
                    face = "";
                } else{
                    face = scalar.ToString();
                }
                if (face.IndexOf("http://") == -1 && face != ""){
                    face = Config.uploadfaces + face;
                }
                sql = string.Concat("insert into ", Fetch.TablePrefix, "online (id, username, power, ip, boardid, [stats], startime, browser, isfade,userpic) values ('",
                    Text.SqlEncode(cookie.Values["sessionid"]), "', '", Text.SqlEncode(user.Name), "', ", user.Power.ToString(), ", '", Text.SqlEncode(Fetch.UserIp), "', ",
                    boardid, ", '", Text.SqlEncode(action), "', ", conn.DbDateFunc, ", '", Text.SqlEncode(Fetch.UserBrowser),
                    "', ", user.IsFade ? "1" : "0", ", '", Text.SqlEncode(face), "')");
                // Setting "logon" to 1 lets a later guest request on this session detect that the
                // member logged out.
                if (!user.IsGuest){
                    cookie.Values["logon"] = "1";
                    UserHandler.CheckLogin(user.Name, user.Password, -1, conn);
                }
            } else{
                string face = "";
                if (!user.IsGuest && user.Name != ""){
                    object scalar2 = conn.GetScalar("select UserFace from " + Fetch.TablePrefix + "user where username = '" +
                                                    Text.SqlEncode(user.Name) + "' ");
                    if (scalar2 == null){
                        face = "";
                    } else{
                        face = scalar2.ToString();
                    }
                }
                if (face.IndexOf("http://") == -1 && face != ""){
                    face = Config.uploadfaces + face;
                }
                // Both providers' statements reset creation_date to now when the previous startime
                // is at least 40 minutes (2400 seconds) old, otherwise they keep it. They then
                // refresh startime. They differ only in column quoting and date functions.
                if (conn.Provider == DbProviderEnum.MsAccess){
                    sql = string.Concat("update ", Fetch.TablePrefix, "online set userpic='", Text.SqlEncode(face), "',username='",
                        Text.SqlEncode(user.Name), "', power=", user.Power.ToString(), ", boardid=", boardid.ToString(), ", `stats`='",
                        Text.SqlEncode(action), "', isfade=", user.IsFade ? "1" : "0",
                        ", creation_date=IIF(DATEDIFF('s', startime, NOW())>=2400, NOW(), creation_date), startime=", conn.DbDateFunc,
                        " where id = '",
                        Text.SqlEncode(cookie.Values["sessionid"]), "' ");
                } else{
                    sql = string.Concat("update ", Fetch.TablePrefix, "online set userpic='", Text.SqlEncode(face), "',username='",
                        Text.SqlEncode(user.Name),
                        "', power=", user.Power.ToString(), ", boardid=", boardid.ToString(), ", [stats]='", Text.SqlEncode(action), "', isfade=",
                        user.IsFade ? "1" : "0",
                        ", creation_date=(CASE WHEN (DATEDIFF(SECOND, startime, GETDATE())/60)>=40 THEN GETDATE() ELSE creation_date END), startime=",
                        conn.DbDateFunc, " where id = '",
                        Text.SqlEncode(cookie.Values["sessionid"]), "' ");
                }
                if (user.IsGuest){
                    // The session was logged in but the user is now a guest. The subquery reads
                    // the old username before the update at the end replaces it, which marks that
                    // member offline.
                    if (cookie.Values["logon"] == "1"){
                        cookie.Values["logon"] = "0";
                        conn.Execute("update " + Fetch.TablePrefix + "user set isonline=0 where UserName=(select username from " +
                                     Fetch.TablePrefix + "online where id='" + Text.SqlEncode(cookie.Values["sessionid"]) + "')");
                    }
                } else{
                    user.SeekNewMessages(conn);
                }
            }
            // The cookie expires together with the timeout, matching when KickTimeoutUser purges
            // the row.
            cookie.Expires = DateTime.Now.AddSeconds(UserTimeOut);
            Cookie.Save(cookie);
            int rows = 0;
            // The error shown has the site root path stripped from the exception text.
            try{
                rows = conn.Execute(sql);
            } catch (Exception ex){
                conn.Close();
                UtilityHandler.Prompt("更新在线信息时失败，错误信息是：" +
                                      ex.ToString().Replace(HttpContext.Current.Server.MapPath("/"), "") + "<br />", null,
                    "刷新本页,javascript:location.reload()|返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension));
            }
            // Zero rows usually means this session's row is gone, for example purged by another
            // request's KickTimeoutUser. The count also stays 0 if the statement threw.
            if (rows == 0){
                FoundOnlineException(user.UserID, cookie, conn);
            }
        }
    }
}
