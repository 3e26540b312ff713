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
        private static int _userTimeOut;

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
            string text = Text.GenerateToken(Text.JoinString(HttpContext.Current.Request.FilePath, "__bid_", boardid.ToString(),
                "__tid_", Fetch.Get("topicid")));
            HttpCookie httpCookie = Cookie.Get("visit");
            if (httpCookie == null){
                httpCookie = Cookie.Set("visit");
            }
            if (httpCookie.Values["token"] == text){
                return;
            }
            httpCookie.Values["token"] = text;
            httpCookie.Expires = DateTime.Now.AddYears(1);
            Cookie.Save(httpCookie);
            CheckUserStatus(user, action, boardid, conn);
        }

        private static void ResetVisitTime(){
            HttpCookie httpCookie = Cookie.Get("visit");
            if (httpCookie == null){
                httpCookie = Cookie.Set("visit");
                httpCookie.Values["lasttime"] = DateTime.Now.AddMinutes(-120).ToString("G");
            } else{
                httpCookie.Values["lasttime"] = httpCookie.Values["thistime"];
            }
            httpCookie.Values["thistime"] = DateTime.Now.ToString("G");
            httpCookie.Expires = DateTime.Now.AddYears(1);
            Cookie.Save(httpCookie);
        }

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
            string text = cSession.Values["sessionid"];
            if (Regex.IsMatch(text, "^[0-9]+$", RegexOptions.Compiled)){
                conn.Execute("delete from " + Fetch.TablePrefix + "online where id = '" + Text.SqlEncode(text) + "' ");
            }
            Cookie.Remove(cSession);
            SessionState.Remove("sessionid");
            conn.Close();
            UtilityHandler.Prompt("更新在线信息失败，可能您的在线信息已过期，或者Cookies已失效。", null,
                "刷新本页,javascript:location.reload()|返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension));
        }

        private static void CheckUserStatus(User user, string action, int boardid, Connection conn){
            if (SessionState.Get("sessionid") == null){
                SessionState.Set("sessionid", HttpContext.Current.Session.SessionID);
            }
            string text = "";
            HttpCookie httpCookie = Cookie.Get("session");
            if (httpCookie == null){
                httpCookie = Cookie.Set("session");
                httpCookie.Values["sessionid"] = SessionState.Get("sessionid").ToString();
                ResetVisitTime();
                KickTimeoutUser(conn);
                Caching.Remove("OnlineList");
                if (user.Power == 0 && (int) conn.GetScalar("select count(1) from " + Fetch.TablePrefix + "online where power = 0 and ip = '" +
                                                            Text.SqlEncode(Fetch.UserIp) + "'") > 0){
                    return;
                }
                conn.Execute(Text.JoinString("DELETE FROM ", Fetch.TablePrefix, "online WHERE id= '",
                    Text.SqlEncode(httpCookie.Values["sessionid"]), "'"));
                object scalar = conn.GetScalar("select UserFace from " + Fetch.TablePrefix + "user where username = '" +
                                               Text.SqlEncode(user.Name) + "'");
                string text2 = "";
                if (scalar == null){
                    text2 = "";
                } else{
                    text2 = scalar.ToString();
                }
                if (text2.IndexOf("http://") == -1 && text2 != ""){
                    text2 = Config.uploadfaces + text2;
                }
                text = string.Concat("insert into ", Fetch.TablePrefix, "online (id, username, power, ip, boardid, [stats], startime, browser, isfade,userpic) values ('",
                    Text.SqlEncode(httpCookie.Values["sessionid"]), "', '", Text.SqlEncode(user.Name), "', ", user.Power.ToString(), ", '", Text.SqlEncode(Fetch.UserIp), "', ",
                    boardid, ", '", Text.SqlEncode(action), "', ", conn.DbDateFunc, ", '", Text.SqlEncode(Fetch.UserBrowser),
                    "', ", user.IsFade ? "1" : "0", ", '", Text.SqlEncode(text2), "')");
                if (!user.IsGuest){
                    httpCookie.Values["logon"] = "1";
                    UserHandler.CheckLogin(user.Name, user.Password, -1, conn);
                }
            } else{
                string text3 = "";
                if (!user.IsGuest && user.Name != ""){
                    object scalar2 = conn.GetScalar("select UserFace from " + Fetch.TablePrefix + "user where username = '" +
                                                    Text.SqlEncode(user.Name) + "' ");
                    if (scalar2 == null){
                        text3 = "";
                    } else{
                        text3 = scalar2.ToString();
                    }
                }
                if (text3.IndexOf("http://") == -1 && text3 != ""){
                    text3 = Config.uploadfaces + text3;
                }
                if (conn.Provider == DbProviderEnum.MsAccess){
                    text = string.Concat("update ", Fetch.TablePrefix, "online set userpic='", Text.SqlEncode(text3), "',username='",
                        Text.SqlEncode(user.Name), "', power=", user.Power.ToString(), ", boardid=", boardid.ToString(), ", `stats`='",
                        Text.SqlEncode(action), "', isfade=", user.IsFade ? "1" : "0",
                        ", creation_date=IIF(DATEDIFF('s', startime, NOW())>=2400, NOW(), creation_date), startime=", conn.DbDateFunc,
                        " where id = '",
                        Text.SqlEncode(httpCookie.Values["sessionid"]), "' ");
                } else{
                    text = string.Concat("update ", Fetch.TablePrefix, "online set userpic='", Text.SqlEncode(text3), "',username='",
                        Text.SqlEncode(user.Name),
                        "', power=", user.Power.ToString(), ", boardid=", boardid.ToString(), ", [stats]='", Text.SqlEncode(action), "', isfade=",
                        user.IsFade ? "1" : "0",
                        ", creation_date=(CASE WHEN (DATEDIFF(SECOND, startime, GETDATE())/60)>=40 THEN GETDATE() ELSE creation_date END), startime=",
                        conn.DbDateFunc, " where id = '",
                        Text.SqlEncode(httpCookie.Values["sessionid"]), "' ");
                }
                if (user.IsGuest){
                    if (httpCookie.Values["logon"] == "1"){
                        httpCookie.Values["logon"] = "0";
                        conn.Execute("update " + Fetch.TablePrefix + "user set isonline=0 where UserName=(select username from " +
                                     Fetch.TablePrefix + "online where id='" + Text.SqlEncode(httpCookie.Values["sessionid"]) + "')");
                    }
                } else{
                    user.SeekNewMessages(conn);
                }
            }
            httpCookie.Expires = DateTime.Now.AddSeconds(UserTimeOut);
            Cookie.Save(httpCookie);
            int num = 0;
            try{
                num = conn.Execute(text);
            } catch (Exception ex){
                conn.Close();
                UtilityHandler.Prompt("更新在线信息时失败，错误信息是：" +
                                      ex.ToString().Replace(HttpContext.Current.Server.MapPath("/"), "") + "<br />", null,
                    "刷新本页,javascript:location.reload()|返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension));
            }
            if (num == 0){
                FoundOnlineException(user.UserID, httpCookie, conn);
            }
        }
    }
}
