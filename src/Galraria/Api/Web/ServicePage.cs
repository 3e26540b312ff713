/*
 * Serves a cross-site integration endpoint that lets partner applications check, register, log in,
 * update, delete, query and log out forum users. A POSTed XML document is flattened into
 * __RequestData by __Initialize, checked for an allowed appid and an MD5 signature by
 * __ProcessRequest, and then routed on its "action" value. Every handler reports back through the
 * shared __IsSuccess, __ResponseBodyMessage and ResponseChoiceList state, which __Finish writes
 * out as one XML reply. A second entry path, __SaveCookie, runs when the query string carries
 * syskey and username, and it writes no XML body. __Throw marks failure, writes the reply at once
 * and ends the response.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using System.Xml;
using Galraria.bbs;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.Api.Web
{
    /// <summary>
    /// Page that answers integration calls; conn, config, Len and Finish are inherited from Origin.
    /// </summary>
    public class ServicePage : Origin
    {
        /// <summary>
        /// Flattened request: first-level XML element names mapped to their URL-decoded text; stays
        /// null until __Initialize or __SaveCookie builds it.
        /// </summary>
        private NameValueCollection __RequestData = null;
        /// <summary>
        /// Extra name/value pairs emitted as child elements of body in the reply; created lazily
        /// through ResponseChoiceList, and only __GetUserInfo fills it.
        /// </summary>
        private NameValueCollection __ResponseChoiceList = null;

        /// <summary>
        /// Value of APPID from pdo.config, echoed back as the appid element of every reply.
        /// </summary>
        private readonly string __AppId = string.Empty;
        /// <summary>
        /// Shared secret from SYSKEY; a request is signed with the MD5 of username + this value.
        /// </summary>
        private readonly string __SysKey = string.Empty;
        /// <summary>
        /// Accepted application identifiers; __CheckAppId passes any appid that contains one of
        /// these as a substring.
        /// </summary>
        readonly string[] __ReqAppIdList = new string[] { "galraria", "powereasy", "oblog", "other" };

        /// <summary>
        /// Defaults to a success message, so a handler that neither throws nor sets a message still
        /// reports success.
        /// </summary>
        private string __ResponseBodyMessage = "操作成功！";
        private bool __IsSuccess = true;

        /// <summary>
        /// Set once the reply has been produced, so __Finish runs its body only once, whether
        /// __Throw, __SaveCookie or the finally block in OnInit reaches it first.
        /// </summary>
        private bool __Finished = false;

        private readonly Config __ApiCfg = null;

        public ServicePage()
        {
            // The path is resolved relative to the requested page, so pdo.config must sit in the
            // same folder as this page.
            __ApiCfg = new Config(Server.MapPath("./pdo.config"));
            __SysKey = __ApiCfg["SYSKEY"];
            __AppId = __ApiCfg["APPID"];
        }
        /// <summary>
        /// 接口服务处理的核心方法
        /// </summary>
        /// <param name="e">传入 EventArgs</param>
        protected override void OnInit(EventArgs e)
        {
            // Any exception from the steps below, including a bool.Parse failure on a malformed
            // config value, becomes an error reply through __ProcessException.
            try
            {
                // Refuses only when integration is disabled and this site is the main system; with
                // ENABLED false and MAINSYSTEM false the request is still processed.
                if (!bool.Parse(__ApiCfg["ENABLED"]) && bool.Parse(__ApiCfg["MAINSYSTEM"]))//没有启用，且为主系统点登录是否启用站群整合
                {
                    // __RequestData is still null here, so the reply's needcookie element is
                    // written empty.
                    __Throw("整合接口未开启！");
                    return;
                }
                // A query string carrying both syskey and username selects the cookie path instead
                // of the XML protocol.
                if(Fetch.Get("syskey").Length>0 && Fetch.Get("username").Length>0)
                {
                    __SaveCookie();
                    return;
                }
                // Order matters: the body must be parsed before __ProcessRequest reads appid,
                // syskey and action from it.
                __Initialize();
                __ProcessRequest();
            }
            catch (Exception ex)
            {
                __ProcessException(ex);
            }
            finally
            {
                // Runs on success as well as failure; if __Throw already produced the reply, the
                // __Finished guard makes this a no-op.
                __Finish();
            }
        }
        /// <summary>
        /// 用于初始化类
        /// </summary>
        private void __Initialize()
        {
            //设置输出 Http头 属性
            Response.ContentType = "text/xml";
            // Header values are set before anything is written, because the XML writer in __Finish
            // emits into Response.Output with this encoding.
            Response.ContentEncoding = Encoding.GetEncoding("gb2312");

            __RequestData = new NameValueCollection();
            XmlTextReader reader = null;
            try
            {
                reader = new XmlTextReader(Request.InputStream);
                // With no resolver, the reader does not fetch DTDs or external entities named in
                // the posted document.
                reader.XmlResolver = null;
                reader.WhitespaceHandling = System.Xml.WhitespaceHandling.None;
                // Skips the XML declaration and moves onto the root element, so the depth test
                // below counts from it.
                reader.MoveToContent();
                string nodeInnerText = string.Empty;

                while (reader.Read())
                {
                    // Only direct children of the root become fields; deeper elements are skipped.
                    // For example, <root><action>login</action><username>a%20b</username></root>
                    // yields action=login and username="a b".
                    if (1 == reader.Depth)//根节点下的节点都是第一层子节点
                    {
                        if (reader.IsStartElement())//获取节点
                        {
                            // ReadString gathers the element's text content; an element with no
                            // text is stored as an empty string rather than being left out.
                            nodeInnerText = reader.ReadString();
                            if (nodeInnerText == null || nodeInnerText.Length == 0)
                            {
                                __RequestData[reader.Name] = string.Empty;
                            }
                            else
                            {
                                // Values arrive URL-encoded and are decoded here. A repeated
                                // element name overwrites the earlier value, because the indexer
                                // replaces it.
                                __RequestData[reader.Name] = Server.UrlDecode(nodeInnerText);
                            }
                        }
                    }
                }
            }
            finally
            {
                if (reader != null)
                {
                    // Closing in finally releases the request stream reader even when malformed
                    // XML throws out of the loop.
                    reader.Close();
                    reader = null;
                }
            }
        }
        /// <summary>
        /// 用于处理转发过来的请求信息
        /// </summary>
        private void __ProcessRequest()
        {
            // Both checks must pass before any action runs: the appid has to match the allowed
            // list and the syskey has to sign the username.
            if (!__CheckAppId())
            {
                __Throw("程序标识 “" + __RequestData["appid"] + "”不合法！");
                return;
            }
            if (!__CheckSysKey())
            {
                __Throw("安全码不正确！");
                return;
            }
            // Action names are case-sensitive; an unknown or missing action falls to the default
            // error.
            switch (__RequestData["action"])
            {
                case "checkemail":
                    // The Boolean results of the check handlers are discarded here; a failed check
                    // has already written the error reply through __Throw.
                    __CheckEmail();
                    break;
                case "checkname":
                    __CheckUser();
                    break;
                case "reguser":
                    __RegisterUser();
                    break;
                case "login":
                    __UserLogin();
                    break;
                case "update":
                    __UpdateUserInfo();
                    break;
                case "delete":
                    __DeleteUser();
                    break;
                case "getinfo":
                    __GetUserInfo();
                    break;
                case "logout":
                    __logout();
                    break;
                default:
                    __Throw("未指定的操作类型！");
                    break;
            }
        }
        /// <summary>
        /// Logs out the current forum user; does nothing when no "user" cookie is present, and any
        /// exception inside is discarded, so the reply keeps its default success message.
        /// </summary>
        private void __logout()
        {
            try
            {
                if (Cookie.Get("user") == null)
                    return;
                
                // User.Current is read before the cookies are removed, because its Name keys every
                // update below.
                User user = Galraria.bbs.Entity.User.Current;
                Cookie.Remove("login_" + Fetch.UrlEncode(user.Name));
                
                // Clears the user's online flag in the user table.
                conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "user set isonline=0 where username=@UserName", conn.CreateParameter("@UserName", System.Data.DbType.String, user.Name));
                HttpCookie session = Cookie.Get("session");
                // With a session cookie the online row is matched by its sessionid; without one it
                // is matched by user name. Either way the row is turned back into a guest entry
                // with power 0.
                if (session == null)
                {
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "online set power=0, username='游客' where username=@UserName", conn.CreateParameter("@UserName", System.Data.DbType.String, user.Name));
                }
                else
                {
                    conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "online set power=0, username='游客' where id=@Id", conn.CreateParameter("@Id", System.Data.DbType.String, session.Values["sessionid"].ToString()));
                }
                Cookie.Remove("user");
                // Drops the cached online list so the next reader rebuilds it without this user.
                Caching.Remove("OnlineList");

                SessionState.Set("pop_strategy", null);
                SessionState.Set("exp_strategy", null);
                SessionState.Set("mng_strategy", null);
                conn.Close();
            }
            catch
            { }
        }
        /// <summary>
        /// 用于捕获异常信息
        /// </summary>
        private void __ProcessException(Exception ex)
        {
            // The full exception text, stack trace included, becomes the reply's error message.
            __Throw(ex.ToString());
        }
        /// <summary>
        /// 用于完成此次请求的应答处理
        /// </summary>
        private void __Finish()
        {
            // Guard against writing the reply twice; see __Finished.
            if (__Finished)
            {
                return;
            }

            __Finished = true;
            // The flag is set and the base Finish called before any writing, so a second call
            // returns at once even if writing throws.
            Finish();

            XmlTextWriter writer = null;
            try
            {
                writer = new XmlTextWriter(Response.Output);
                writer.Formatting = Formatting.Indented;
                writer.WriteStartDocument();

                writer.WriteStartElement("root");

                writer.WriteStartElement("appid");
                writer.WriteString(__AppId);
                writer.WriteEndElement();

                writer.WriteStartElement("status");
                // Status is "0" for success and "1" for failure.
                writer.WriteString(__IsSuccess ? "0" : "1");
                writer.WriteEndElement();

                writer.WriteStartElement("needcookie");
                // Echoes needcookie as "1" only when the request sent exactly "1"; when no request
                // data was parsed the element stays empty.
                if (__RequestData != null)
                {
                    writer.WriteString("1" == __RequestData["needcookie"] ? "1" : "0");
                }
                writer.WriteEndElement();

                writer.WriteStartElement("body");

                writer.WriteStartElement("message");
                writer.WriteString(__ResponseBodyMessage);
                writer.WriteEndElement();

                // Entries are written in insertion order; an entry with an empty or null key is
                // skipped, since it cannot form an element name.
                if (__ResponseChoiceList != null && __ResponseChoiceList.Count > 0)
                {
                    string key = null;
                    for (int i = 0; i < __ResponseChoiceList.Count; i++)
                    {
                        key = __ResponseChoiceList.GetKey(i);
                        if (key != null && key.Length > 0)
                        {
                            // Keys become element names as they stand, so every key must be a
                            // valid XML name; __GetUserInfo uses column aliases for this.
                            writer.WriteStartElement(key);
                            writer.WriteString(__ResponseChoiceList[i]);
                            writer.WriteEndElement();
                        }
                    }
                }

                writer.WriteEndElement();//body Element End

                writer.WriteEndElement();//root Element End

                writer.WriteEndDocument();
            }
            finally {
                if (writer != null)
                {
                    // Closing the writer flushes the document into the response output.
                    writer.Close();
                    writer = null;
                }
            }
        }
        /// <summary>
        /// Handles a query-string call: it verifies syskey, then logs the user out when no password
        /// is given, or logs in with the given password; it sets only cookies and database rows and
        /// writes no XML reply.
        /// </summary>
        private void __SaveCookie() {
            // A fresh collection is needed because __UserLogin and __Finish read __RequestData,
            // and the XML body is never parsed on this path.
            __RequestData = new NameValueCollection();
            string username = Fetch.Get("username");
            __RequestData["username"] = username;
            string key = Fetch.Get("syskey");
            if (key == null || key.Length == 0)
            {
                __Throw("安全码不能为空！");
                return;
            }
            // Same signature rule as __CheckSysKey: syskey must be the MD5 of username + SYSKEY,
            // in 32-character or middle-16 form.
            if (!__ValidateMD5(username + __SysKey, key))
            {
                __Throw("安全码不正确！");
                return;
            }
            string password = Fetch.Get("password");
            // An empty password means logout: the online row is reset to a guest by session id or
            // user name, and the user cookie, cached online list and strategy session keys are
            // cleared.
            if (password.Length == 0) {
                HttpCookie session = Cookie.Get("session");
                if (session == null)
                {
                    conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "online SET power=0, username='游客' WHERE username=@UserName", conn.CreateParameter("@UserName", System.Data.DbType.String, username));
                }
                else
                {
                    conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "online SET power=0, username='游客' WHERE id=@Id", conn.CreateParameter("@Id", System.Data.DbType.String, session.Values["sessionid"]));
                }
                Cookie.Remove("user");
                Caching.Remove("OnlineList");
                SessionState.Set("pop_strategy", null);
                SessionState.Set("exp_strategy", null);
                SessionState.Set("mng_strategy", null);
            }
            else {
                // These fields are copied into __RequestData so that __UserLogin can read the
                // credentials exactly as it does for an XML login.
                __RequestData["action"] = "login";
                __RequestData["syskey"] = Fetch.Get("syskey");
                __RequestData["password"] = password;
                __RequestData["savecookie"] = Fetch.Get("savecookie");
                __UserLogin();
            }
            // Marking the request finished here makes the finally in OnInit skip __Finish, so no
            // XML is written for a successful call on this path.
            __Finished = true;
            Finish();
        }
        /// <summary>
        /// 用于检测 AppId 是否合法
        /// </summary>
        private bool __CheckAppId()
        {
            // A missing or empty appid fails at once.
            string requestAppId = __RequestData["appid"];
            if (requestAppId == null || requestAppId.Length == 0)
            {
                return false;
            }
            for (int i = 0; i < __ReqAppIdList.Length; i++)
            {
                // Substring match: an appid of "myoblog2" passes because it contains "oblog".
                if (-1 != requestAppId.IndexOf(__ReqAppIdList[i]))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 用于检测 SysKey 是否合法
        /// </summary>
        private bool __CheckSysKey()
        {
            // The username must be present because it is part of the signed string.
            string username = __RequestData["username"];
            if (username == null || username.Length == 0)
            {
                return false;
            }

            string md5String = __RequestData["syskey"];
            if (md5String == null || md5String.Length == 0)
            {
                return false;
            }
            // Example: username "tom" is signed as MD5("tom" + SYSKEY); either the whole
            // 32-character digest or its middle 16 characters is accepted.
            if (!__ValidateMD5(username + __SysKey, md5String))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 表示出错终止
        /// </summary>
        /// <param name="errorMessage">指定一个错误信息</param>
        private void __Throw(string errorMessage)
        {
            // Records the failure, writes the reply and ends the response; callers still return
            // right after, so nothing further runs in the handler.
            __IsSuccess = false;
            __ResponseBodyMessage = "Galraria.Net Api 错误提示：" + errorMessage;
            __Finish();
            // Response.End stops the page's normal processing once the reply has been written.
            Response.End();
        }
        /// <summary>
        /// 将响应信息设置为成功
        /// </summary>
        /// <param name="errorMessage">指定一个成功信息提示</param>
        private void __SetSuccessMessage(string errorMessage)
        {
            // Only the message and flag change; the reply is written later by __Finish.
            __IsSuccess = true;
            __ResponseBodyMessage = errorMessage;
        }
        /// <summary>
        /// 验证MD5值
        /// </summary>
        /// <param name="rawString">MD5基字符串</param>
        /// <param name="md5String">MD5值</param>
        /// <returns>提供的MD5验证结果</returns>
        private bool __ValidateMD5(string rawString, string md5String)
        {
            // Empty or null input on either side never validates.
            if (rawString == null || rawString.Length == 0 ||
                md5String == null || md5String.Length == 0)
            {
                return false;
            }

            string md5 = null;

            // The digest is tried first with UTF-8, then with the request's own content encoding,
            // so signers using either encoding are accepted.
            md5 = Text.MD5(rawString, Encoding.UTF8);
            if (32 == md5String.Length && md5 == md5String)
            {
                return true;
            }
            // A 16-character value is compared with characters 8 to 23 of the 32-character digest,
            // i.e. the middle of the hex string.
            if (16 == md5String.Length && md5.Substring(8, 16) == md5String)
            {
                return true;
            }

            md5 = Text.MD5(rawString, Request.ContentEncoding);
            if (32 == md5String.Length && md5 == md5String)
            {
                return true;
            }
            if (16 == md5String.Length && md5.Substring(8, 16) == md5String)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检测请求参数中的 用户名是否合法
        /// </summary>
        private bool __CheckUser()
        {
            // Validates the username sent in the request; on failure the error reply is already
            // written.
            return __CheckUser(__RequestData["username"]);
        }
        /// <summary>
        /// 检测请求参数中的 邮箱是否合法
        /// </summary>
        private bool __CheckEmail()
        {
            // An absent or empty email counts as valid; only a supplied address is checked.
            string email = __RequestData["email"];
            if (email != null && email.Length > 0) //检查用户提交的Email是否已经被人使用
            {
                // Format check is minimal: the address just has to contain both "@" and "."; for
                // example "a@b" fails and "a.b@c" passes.
                if (-1 == email.IndexOf("@") || -1 == email.IndexOf("."))
                {
                    __Throw("请正确输入电子信箱");
                    return false;
                }
                // Counts existing users with the same address; any match is reported as already in
                // use.
                int searchCount = int.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "user WHERE UserEmail=@UserEmail", conn.CreateParameter("@UserEmail", System.Data.DbType.String, email)).ToString());
                if (searchCount > 0)//若这里不为0则表示有其他用户使用过该Email
                {
                    __Throw("电子邮件“" + email + "”已被使用！");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 检测指定的用户是否合法
        /// </summary>
        private bool __CheckUser(string userName)
        {
            // Shared validator for every action that carries a username; each failure writes its
            // own error reply and returns false.
            if (userName == null || userName.Length == 0)
            {
                __Throw("用户名未设置！");
                return false;
            }
            // LengthOfName is the maximum for base.Len; the messages below quote half of it as the
            // Chinese-character limit, so 14 would read as 3-14 letters or 2-7 characters.
            int maxLength = int.Parse(base.config["LengthOfName"]);
            // When ChineseNameOnly is on, RegExp.isChinese must accept the name before any length
            // check is made.
            if (bool.Parse(Config.Settings["ChineseNameOnly"].ToString()) && RegExp.isChinese(userName) == false)//只允许中文用户名
            {
                __Throw("对不起，用户名只能是2-" + (maxLength / 2).ToString() + "个汉字，不能包含字母或数字！");
                return false;
            }
            //进行用户名是否合法检测
            if (base.Len(userName.Trim()) < 3 || base.Len(userName.Trim()) > maxLength)
            {
                __Throw("用户名必须是长度为3-" + maxLength.ToString() + "个字母及数字或者2-" + (maxLength / 2).ToString() + "个汉字！");
                return false;
            }
            // Any one of these punctuation characters anywhere in the name rejects it.
            string limitSymbol = "!@#$%^&*()+=|\\/?<>,.:;'\"`[]{}";
            for (int i = 0; i < limitSymbol.Length; i++)
            {
                if (-1 != userName.IndexOf(limitSymbol[i]))
                {
                    __Throw("用户名只能是字母、数字或中文，不允许包含特殊字符");
                    return false;
                }
            }
            // Email and duplicate-name checks run only for registration and name checks; update,
            // delete and getinfo stop after the format checks above.
            if ("reguser" == __RequestData["action"] || "checkname" == __RequestData["action"])
            {
                // 检查用户提交的Email是否已经被人使用
                string email = __RequestData["email"];
                // Same email rules as __CheckEmail, repeated so that reguser also validates the
                // address.
                if (email != null && email.Length > 0) //检查用户提交的Email是否已经被人使用
                {
                    if (-1 == email.IndexOf("@") || -1 == email.IndexOf("."))
                    {
                        __Throw("请正确输入电子信箱");
                        return false;
                    }
                    int searchCount = int.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "user WHERE UserEmail=@UserEmail", conn.CreateParameter("@UserEmail", System.Data.DbType.String, email)).ToString());
                    if (searchCount > 0)//若这里不为0则表示有其他用户使用过该Email
                    {
                        __Throw("电子邮件“" + email + "”已被使用！");
                        return false;
                    }
                }
                //检查该用户名是否已经存在
                if (int.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "user WHERE username=@UserName", conn.CreateParameter("@UserName", System.Data.DbType.String, userName)).ToString()) > 0)
                {
                    __Throw("用户名“" + userName + "”已被注册！");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 注册用户
        /// </summary>
        private void __RegisterUser()
        {
            // Registration must be enabled in the forum config; bool.Parse throws on a malformed
            // value, which becomes an error reply.
            if (!bool.Parse(base.config["EnableUserRegistration"]))
            {
                __Throw("论坛暂时不允许注册新会员！");
                return;
            }
            // For reguser this also covers the email and duplicate-name checks.
            if (__CheckUser() == false) { return; }
            
            string passWord = __RequestData["password"];
            // Password length must be 6 to 20 characters inclusive.
            if (passWord == null || passWord.Length < 6 || passWord.Length > 20)
            {
                __Throw("密码应为6-20位");
                return;
            }
            string question = __RequestData["question"];
            if (question == null || question.Length == 0)
            {
                __Throw("请填写找回密码的问题！");
                return;
            }
            string answer = __RequestData["answer"];
            if (answer == null || answer.Length == 0)
            {
                __Throw("请填写找回密码的问题答案！");
                return;
            }
            string sex = __RequestData["gender"];
            // Gender "1" or missing stores UserSex false; any other value stores true.
            // __UpdateUserInfo and __GetUserInfo keep this mapping, with gender 1 matching UserSex
            // 0.
            if (sex == null || sex.Length == 0 || "1" == sex)
            {
                sex = "false";
            }
            else
            {
                sex = "true";
            }

            // Hashed with the request encoding and the (8, 16) arguments; __UserLogin accepts a
            // stored 16-character value against the middle slice of a 32-character MD5.
            string password = password = Text.MD5(passWord, Request.ContentEncoding, 8, 16);
            // New users get group 9, zero experience, face "1.gif" and an empty profile text.
            string usersqlstr = "INSERT INTO " + Fetch.TablePrefix + "user(username, [UserPassword], UserEP, UserSex, UserEmail, UserQuesion, UserAnswer, UserFace, UserInfo, usergroupid) VALUES(@UserName, @UserPassword, 0, @UserSex, @UserEmail, @UserQuesion, @UserAnswer, '1.gif', '', 9)";
            int i = conn.ExecuteNonQuery(usersqlstr, conn.CreateParameter("@UserName", System.Data.DbType.String, __RequestData["username"]), conn.CreateParameter("@UserPassword", System.Data.DbType.String, password), conn.CreateParameter("@UserSex", System.Data.DbType.Boolean, sex), conn.CreateParameter("@UserEmail", System.Data.DbType.String, __RequestData["email"]), conn.CreateParameter("@UserQuesion", System.Data.DbType.String, question), conn.CreateParameter("@UserAnswer", System.Data.DbType.String, answer));
            if (i > 0)
            {
                // Site statistics record the newest user name and the total user count.
                string[] keys = new string[] { "NewUserName", "Users" };
                string[] values = StatisticHandler.GetValues(keys);
                values[0] = __RequestData["username"];
                // Users must parse as an integer; for example "120" becomes "121".
                values[1] = (int.Parse(values[1]) + 1).ToString();
                StatisticHandler.SetValues(keys, values);

                __SetSuccessMessage("成功注册！");
            }
            else
            {
                // Reached when the insert reports no affected rows.
                __Throw("注册失败！错误信息：未知的原因！");
            }
        }
        /// <summary>
        /// 用户登录验证
        /// </summary>
        private void __UserLogin()
        {
            string userName = __RequestData["username"];
            if (userName == null || userName.Length == 0)
            {
                __Throw("请输入用户名！");
                return;
            }
            string password = __RequestData["password"];
            if (password == null || password.Length == 0)
            {
                __Throw("请输入密码！");
                return;
            }

            // A denied IP is refused before the account is looked up, so the reply says nothing
            // about whether the user exists.
            if (UserHandler.IsDeniedIp(conn)) //禁止登陆的IP不用判断用户名和密码是否正确，直接提示拒绝登陆
            {
                __Throw("对不起，你所在的IP段已被拒绝登录本论坛。") ;
                return;
            }

            // Deleted users (isdelete=1) are not found, so they cannot log in.
            string sqlUser = "SELECT TOP 1 UserLastIP, randpass, buycredit, sellcredit,trafutong, UserTopic, UserPost, userisclassical, UserDel, UserLogins, UserFace, LastLogin, UserGroupID, UserPower, LockUser, unlocktime, UserPassword,truepassword, UserEP, [UserMoney], UserID, UserName, JoinDate, isactivated, albumtotal, favalbumtotal, favphotototal FROM " + Fetch.TablePrefix + "user WHERE username=@UserName and isdelete=0";
            DataTable userTable = conn.GetDataTable(sqlUser, conn.CreateParameter("@UserName", System.Data.DbType.String, userName));
            if (userTable == null || userTable.Rows.Count == 0)
            {
                Cookie.Remove("user");
                __Throw("登录失败，用户名不存在！");
                return;
            }
            DataRow userRow = userTable.Rows[0];

            // A locked account is refused while its unlock time is later than today, or when it
            // has no unlock time; once the unlock date has passed it falls through, and the UPDATE
            // at the end resets LockUser to 0.
            if (userRow["LockUser"].ToString() == "1")
            {
                if (userRow["unlocktime"] is System.DBNull == false && (DateTime)userRow["unlocktime"] > System.DateTime.Today)
                {
                    DateTime unlocktime = (DateTime)userRow["unlocktime"];
                    // The "D" format is the long date pattern of the server's current culture.
                    string message = unlocktime.ToString("D");
                    Cookie.Remove("user");
                    __Throw("该帐号已经被锁定，暂时不能使用，解除期限为: " + message);
                    return;
                }
                else if (userRow["unlocktime"] is System.DBNull)
                {
                    __Throw("该帐号已经被锁定，暂时不能使用!");
                    return;
                }
            }

            //检测密码是否正确
            bool isEqual = false;
            string dbPassword = userRow["UserPassword"].ToString();
            // Accepts a 32-character hash from the caller whose middle 16 characters equal a
            // 16-character stored password.
            if (password.Length >= 24 && dbPassword == password.Substring(8, 16))
            {
                isEqual = true;
            }
            // A direct match against the stored value is also accepted; otherwise the branch below
            // computes MD5 forms of the supplied password and compares them.
            if (password == dbPassword && !isEqual)
            {
                isEqual = true;
            }
            else
            {
                // Tries UTF-8 first, then the request encoding, each as the full 32-character
                // digest or its middle 16 characters, depending on the stored length.
                string md5Password = Text.MD5(password, Encoding.UTF8);
                if (32 == dbPassword.Length && md5Password == dbPassword)
                {
                    isEqual = true;
                }
                if (16 == dbPassword.Length && md5Password.Substring(8, 16) == dbPassword)
                {
                    isEqual = true;
                }
                if (!isEqual)
                {
                    md5Password = Text.MD5(password, Request.ContentEncoding);
                    if (32 == dbPassword.Length && md5Password == dbPassword)
                    {
                        isEqual = true;
                    }
                    if (16 == dbPassword.Length && md5Password.Substring(8, 16) == dbPassword)
                    {
                        isEqual = true;
                    }
                }
            }
            if (!isEqual)
            {
                Cookie.Remove("user");
                __Throw("登录失败，密码不正确！");
                return;
            }

            // isactivated is parsed from its string form, so the column must read as "True" or
            // "False".
            if (!bool.Parse(userRow["isactivated"].ToString()))
            {
                Cookie.Remove("user");
                __Throw("对不起，您的注册帐号尚未被管理员激活。论坛目前设置新注册会员需要审核通过才能使用，请牢记注册信息，待管理员审核激活后才可登录。");
                return;
            }

            // The existing cookie's fade value is kept across logins; a new cookie starts at "0".
            string fadeStatus = "0";
            byte[] randBytes = new byte[16];
            new RNGCryptoServiceProvider().GetBytes(randBytes);
            // A fresh random token for each login: 16 random bytes are Base64-encoded and hashed,
            // and the same value goes into the cookie and the user row below.
            string randPassword = Text.MD5(Convert.ToBase64String(randBytes));
            HttpCookie cookie = Cookie.Get("user");
            if (cookie == null)
            {
                cookie = Cookie.Set("user");
            }
            else fadeStatus = cookie.Values["fade"];
            // The name is stored URL-encoded and trimmed, matching the trimmed name used in the
            // length check.
            cookie.Values["name"] = System.Web.HttpContext.Current.Server.UrlEncode(userName.Trim());
            cookie.Values["userid"] = userRow["userid"].ToString();
            cookie.Values["roleid"] = userRow["usergroupid"].ToString();
            // roleid and power both carry the user group id.
            cookie.Values["power"] = userRow["usergroupid"].ToString();
            cookie.Values["dv_truepassword"] = randPassword;
            cookie.Values["experience"] = userRow["UserEP"].ToString();
            cookie.Values["money"] = userRow["UserMoney"].ToString();
            // Derived from group id, stored password, name and join date; the join-date format
            // must stay exactly as written for the token to match.
            cookie.Values["token1"] = Text.GenerateToken(userRow["usergroupid"].ToString() + dbPassword + userName + ((DateTime)userRow["joindate"]).ToString("yyyy-MM-dd H:mm:ss"));
            cookie.Values["token2"] = dbPassword;
            cookie.Values["jointime"] = ((DateTime)userRow["joindate"]).ToString("G");
            cookie.Values["fade"] = fadeStatus;
            cookie.Values["face"] = Text.TextEncode(userRow["UserFace"].ToString());
            cookie.Values["userpost"] = userRow["UserPost"].ToString();
            cookie.Values["userisclassical"] = userRow["userisclassical"].ToString();
            cookie.Values["userdel"] = userRow["UserDel"].ToString();
            cookie.Values["userlogins"] = userRow["UserLogins"].ToString();
            cookie.Values["usertopic"] = userRow["UserTopic"].ToString();
            cookie.Values["trafutong"] = userRow["trafutong"].ToString();
            cookie.Values["buycredit"] = userRow["buycredit"].ToString();
            cookie.Values["sellcredit"] = userRow["sellcredit"].ToString();
            cookie.Values["albumtotal"] = userRow["albumtotal"].ToString();
            cookie.Values["favalbumtotal"] = userRow["favalbumtotal"].ToString();
            cookie.Values["favphotototal"] = userRow["favphotototal"].ToString();
            cookie.Values["randpass"] = randPassword;
            cookie.Values["logdate"] = System.DateTime.Now.ToString();
            cookie.Values["UserLastIP"] = userRow["UserLastIP"].ToString();

            // savecookie is a day count; a non-numeric value makes int.Parse throw, which becomes
            // an error reply.
            int savaDate = 0;
            if (__RequestData["savecookie"] != null && __RequestData["savecookie"].Length > 0)
            {
                savaDate = int.Parse(__RequestData["savecookie"]);
            }
            if (savaDate > 0)
            {
                // Example: savecookie=30 sets expiry to midnight today plus 30 days and also
                // stores that date in the cookie's expires value.
                cookie.Expires = DateTime.Today.AddDays(savaDate);
                cookie.Values["expires"] = DateTime.Today.AddDays(savaDate).ToString("G");
            }
            else if (cookie.Values["expires"] != string.Empty && cookie.Values["expires"] != null)
            {
                cookie.Expires = DateTime.Parse(cookie.Values["expires"]);
            }

            Cookie.Save(cookie);
            // Clears the per-user strategy session keys, which are suffixed with the URL-encoded
            // name.
            SessionState.Set("pop_strategy" + Fetch.UrlEncode(userName), null);
            SessionState.Set("exp_strategy" + Fetch.UrlEncode(userName), null);
            SessionState.Set("mng_strategy" + Fetch.UrlEncode(userName), null);

            // Unlocks the account, marks it online, stores the new random token in both randpass
            // and truepassword, stamps the login time with the provider's date function and bumps
            // the login count.
            string updateLastLogin = "UPDATE " + Fetch.TablePrefix + "user SET LockUser=0, isonline=1, randpass=@RandPass, LastLogin=" + conn.DbDateFunc + ", UserLogins=UserLogins+1, UserLastIP=@UserLastIp, truepassword=@TruePassword WHERE username=@UserName";
            conn.ExecuteNonQuery(updateLastLogin, conn.CreateParameter("@RandPass", System.Data.DbType.String, randPassword), conn.CreateParameter("@UserLastIp", System.Data.DbType.String, Fetch.UserIp), conn.CreateParameter("@TruePassword", System.Data.DbType.String, randPassword), conn.CreateParameter("@UserName", System.Data.DbType.String, userName));
            Caching.Remove("OnlineList");
            __SetSuccessMessage("登录成功！");
        }
        /// <summary>
        /// 更新用户资料信息
        /// </summary>
        private void __UpdateUserInfo()
        {
            // Only the name format is checked here; the name is not checked for existence, so an
            // unknown user still gets a success reply.
            if (__CheckUser() == false) { return; }
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // The no-op assignment gives every optional clause below a leading comma to attach to.
            StringBuilder sql = new StringBuilder("UPDATE " + Fetch.TablePrefix + "user SET username=username");
            if (__RequestData["password"] != null && __RequestData["password"].Length > 0)
            {
                sql.Append(", UserPassword=@UserPassword");
                // The new password is hashed with the one-argument Text.MD5.
                parameters.Add(conn.CreateParameter("@UserPassword", System.Data.DbType.String, Galraria.Utils.Text.MD5(__RequestData["password"])));
            }
            if (__RequestData["email"] != null && __RequestData["email"].Length > 0)
            {
                sql.Append(", UserEmail=@UserEmail");
                parameters.Add(conn.CreateParameter("@UserEmail", System.Data.DbType.String, __RequestData["email"]));
            }
            if (__RequestData["question"] != null && __RequestData["question"].Length > 0)
            {
                sql.Append(", UserQuesion=@UserQuesion");
                parameters.Add(conn.CreateParameter("@UserQuesion", System.Data.DbType.String, __RequestData["question"]));
            }
            if (__RequestData["answer"] != null && __RequestData["answer"].Length > 0)
            {
                sql.Append(", UserAnswer=@UserAnswer");
                // The recovery answer is stored hashed on update, while registration stores it as
                // sent.
                parameters.Add(conn.CreateParameter("@UserAnswer", System.Data.DbType.String, Galraria.Utils.Text.MD5(__RequestData["answer"])));
            }
            if (__RequestData["truename"] != null && __RequestData["truename"].Length > 0)
            {
                sql.Append(", truename=@TrueName");
                parameters.Add(conn.CreateParameter("@TrueName", System.Data.DbType.String, __RequestData["truename"]));
            }
            if (__RequestData["gender"] != null && __RequestData["gender"].Length > 0)
            {
                // Gender "0" writes UserSex=1 and any other non-empty value writes 0; the literal
                // goes straight into the SQL, so there is no parameter for it.
                sql.Append(", UserSex=" + ("0" == __RequestData["gender"] ? "1" : "0"));
            }

            // The WHERE parameter is added last to follow the order of the SET parameters.
            sql.Append(" WHERE username=@UserName");
            parameters.Add(conn.CreateParameter("@UserName", System.Data.DbType.String, __RequestData["username"]));
            conn.ExecuteNonQuery(sql.ToString(), parameters.ToArray());
            __SetSuccessMessage("用户资料更新成功！");
        }
        /// <summary>
        /// 删除用户
        /// </summary>
        private void __DeleteUser()
        {
            // Accepts one name or a comma-separated list such as "a,b,c".
            string userNames = __RequestData["username"];
            if (userNames == null || userNames.Length == 0)
            {
                __Throw("删除用户资料失败，原因是：未设置用户名！");
                return;
            }
            string[] users = userNames.Split(',');
            if (users == null || users.Length == 0)
            {
                __Throw("删除用户资料失败，原因是：用户名格式不合法！");
                return;
            }

            for (int i = 0; i < users.Length; i++)
            {
                // Every name must pass the format checks before anything is changed; the first
                // failure ends the request with no deletion.
                if (__CheckUser(users[i]) == false) { return; }
            }

            //执行删除用户的SQL语句
            List<IDbDataParameter> parameters = new List<IDbDataParameter>();
            // The list begins with a blank literal so each parameter can be added with a leading
            // comma; "a,b" gives IN(' ', @UserName0, @UserName1).
            StringBuilder sql = new StringBuilder("' '");
            for (int i = 0; i < users.Length; i++)
            {
                sql.Append(", @UserName" + i.ToString());
                parameters.Add(conn.CreateParameter("@UserName" + i.ToString(), System.Data.DbType.String, users[i]));
            }

            // Soft delete: rows are flagged with isdelete=1 rather than removed.
            conn.ExecuteNonQuery("UPDATE " + Fetch.TablePrefix + "user SET isdelete=1 WHERE username IN(" + sql.ToString() + ")", parameters.ToArray());
            string[] keys = new string[] { "NewUserName", "Users" };
            string[] values = StatisticHandler.GetValues(keys);
            // The user count drops by one for the whole request, never below zero, however many
            // names were listed.
            int cusers = int.Parse(values[1]);
            if (cusers > 0)
            {
                values[1] = (cusers - 1).ToString();
            }
            // If the recorded newest user was deleted, it is replaced by the name of the remaining
            // user with the highest userid; if no user remains, the old name is kept.
            if (-1 != System.Array.IndexOf<string>(users, values[0]))
            {
                object obj = conn.GetScalar("SELECT TOP 1 userid FROM " + Fetch.TablePrefix + "user WHERE isdelete=0 ORDER BY userid DESC");
                if (obj != null)
                {
                    values[0] = conn.GetScalar("SELECT TOP 1 username FROM " + Fetch.TablePrefix + "user WHERE userid=@UserId", conn.CreateParameter("@UserId", System.Data.DbType.Int32, obj)).ToString();
                }
            }
            StatisticHandler.SetValues(keys, values);

            __SetSuccessMessage("已成功地删除了指定的用户！");
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        private void __GetUserInfo()
        {
            // Format check only; a missing user is caught by the empty result below.
            if (__CheckUser() == false) { return; }
            string sql = null;
            // Access lacks CASE WHEN, so the gender column uses IIF there; both branches return
            // the same column names.
            if (conn.Provider == DbProviderEnum.Access)
            {
                // Column aliases become reply element names; the fields the forum does not keep
                // are returned as empty strings.
                sql
                    = "username, UserEmail AS email, UserQuesion AS question, UserAnswer AS answer, truename, "
                    + "IIF(UserSex=0, 1, 0) AS gender, '' AS birthday, '' AS qq, '' AS msn, '' AS mobile, "
                    + "'' AS telephone, '' AS address, '' AS zipcode, '' AS homepage, firstip AS userip, JoinDate AS jointime, "
                    + "'' AS experience, '' AS ticket, '' AS valuation, UserMoney AS balance, UserPost AS posts, LockUser AS userstatus";
            }
            else {
                sql
                    = "username, UserEmail AS email, UserQuesion AS question, UserAnswer AS answer, truename, "
                    + "(CASE WHEN UserSex=0 THEN 1 ELSE 0 END) AS gender, '' AS birthday, '' AS qq, '' AS msn, '' AS mobile, "
                    + "'' AS telephone, '' AS address, '' AS zipcode, '' AS homepage, firstip AS userip, JoinDate AS jointime, "
                    + "'' AS experience, '' AS ticket, '' AS valuation, UserMoney AS balance, UserPost AS posts, LockUser AS userstatus";
            }
            
            // Rows flagged as deleted are still returned here.
            DataTable userTable = conn.GetDataTable("SELECT " + sql + " FROM " + Fetch.TablePrefix + "user WHERE username=@UserName", conn.CreateParameter("@UserName", System.Data.DbType.String, __RequestData["username"]));
            if (userTable == null || userTable.Rows.Count == 0)
            {
                __Throw("您要查找的用户不存在！");
                return;
            }
            DataRow row = userTable.Rows[0];
            // Added before the columns, so savecookie is written first in the body.
            ResponseChoiceList["savecookie"] = "0";
            for (int i = 0; i < userTable.Columns.Count; i++)
            {
                // Each column is copied in select order as text.
                ResponseChoiceList[userTable.Columns[i].ColumnName] = row[userTable.Columns[i]].ToString();
            }
        }

        /// <summary>
        /// Creates the collection on first use, so __Finish sees null when no handler added
        /// anything.
        /// </summary>
        private NameValueCollection ResponseChoiceList
        {
            get
            {
                if (__ResponseChoiceList == null)
                {
                    __ResponseChoiceList = new NameValueCollection();
                }
                return __ResponseChoiceList;
            }
        }
    }
}
