/*
 * Serves a remote user-account API for the forum over HTTP. A query string that carries both
 * syskey and username signs the browser in or out through cookies, and writes no response body.
 * Any other request has its body parsed as XML. CheckPost validates that body, the action value
 * picks one handler, and OutputData writes an XML reply. The handlers share state through the
 * fields: xmlDoc holds the request and later the reply, and status and message carry the outcome.
 * Every request is accepted only when syskey equals the MD5 of the username joined to the SYSKEY
 * value in api/1.0/pdo.config.
 */
namespace Galraria.bbs.UI.Forum.API
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web;
	using System.Web.Security;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using System.Xml;
	using Galraria;
	using Galraria.Data;
	using Galraria.Utils;
	using Galraria.bbs.Handlers;
	
	/// <summary>
	/// All fields are filled per request: Page_Load or SaveUserCookie fill them first, and only
	/// then do the handlers read them.
	/// </summary>
	public class UserApiPage : Origin
	{
        /// <summary>
        /// Holds the parsed request until GetInfo or OutputData calls LoadXml to replace it with
        /// the reply template, so handlers must read request nodes before that happens.
        /// </summary>
        XmlDocument xmlDoc;
        
        string message;
		string action;
		string username;
		string syskey;
		string appid;
		string userTrueIP;
        /// <summary>
        /// 0 means success and 1 means failure; OutputData copies this number into the reply's
        /// status element.
        /// </summary>
        int status;

//存储COOKIE
		private void SaveUserCookie()
		{
			syskey = Text.SqlEncode(Get("syskey"));
			username = Text.SqlEncode(Get("username"));
            // Returns with no cookie change when an apostrophe appears anywhere after the first
            // character of the username.
            if (username.IndexOf("'") > 0)
            {
                return;
            }
			string password = Text.SqlEncode(Get("password"));
			string saveCookie = Get("savecookie");
			// An empty savecookie is treated as 0; a non-numeric value makes int.Parse below
			// throw.
			if(saveCookie == "")
			{
				saveCookie = "0";
			}
			Config pdoConfig = new Config("api/1.0/pdo.config");
			// The caller proves it knows the shared key by sending MD5(username + SYSKEY); on a
			// mismatch nothing is changed.
			if(syskey != Text.MD5(username + pdoConfig["SYSKEY"]))
			{
			    return;	
			}
			int saveDays = 0;
			// Maps 1, 2 and 3 to 7, 30 and 365 days; 0 or any other number gives 0, which makes
			// SaveLogin reuse any expiry already stored in the cookie.
			switch(int.Parse(saveCookie))
			{
				case 0:
					saveDays = 0;
					break;
				case 1:
					saveDays = 7;
					break;
				case 2:
					saveDays = 30;
					break;
				case 3:
					saveDays = 365;
					break;
				default:
					saveDays = 0;
					break;
			}
			// An empty password means sign-out: the online row is reset to guest with power 0,
			// matched by the session cookie id if one exists and otherwise by username, and the
			// cached OnlineList is dropped so it gets rebuilt.
			if(password == "")
			{
                HttpCookie hcS = Cookie.Get("session");
                if (hcS == null)
                    conn.Execute("update " + Fetch.TablePrefix + "online set power=0, username='游客' where username='" + username + "'");
                else
                    conn.Execute("update " + Fetch.TablePrefix + "online set power=0, username='游客' where id='" + Text.SqlEncode(hcS.Values["sessionid"]) + "'");
                Cookie.Remove("user");
                Utils.Caching.Remove("OnlineList");
			}
			else
			{
				userTrueIP = Fetch.UserIp;
				// Unlike UserLogin, this path passes the password to CheckLogin without hashing,
				// so the caller must send it in the form that Text.ComparePassword is given there.
				CheckLogin(SqlEncode(username), password, saveDays);
			}
		}

//判断POST数据是否正确
		private bool CheckPost()
		{
	        // appid, username, action and syskey are required; userip is optional.
	        XmlNode x_appid = xmlDoc.SelectSingleNode("root/appid");
			XmlNode x_user = xmlDoc.SelectSingleNode("root/username");
			XmlNode x_act = xmlDoc.SelectSingleNode("root/action");
			XmlNode x_syskey = xmlDoc.SelectSingleNode("root/syskey");
			XmlNode x_userIP = xmlDoc.SelectSingleNode("root/userip");
			if(x_appid == null || x_user == null || x_act == null || x_syskey == null)
			{
                message = "数据非法，操作中止！";
                status = 1;
				return false;
			}
			appid = x_appid.InnerText;
			username = x_user.InnerText;
			syskey = x_syskey.InnerText;
			action = x_act.InnerText;
			userTrueIP = x_userIP == null ? "" : x_userIP.InnerText;
			// Without a userip node, the IP of the calling request is used; IsDeniedIp checks this
			// value, and CheckLogin stores it as UserLastIP.
			if(userTrueIP == "")
			{
			    userTrueIP = Fetch.UserIp;
			}
            if (username.IndexOf("'") > 0)
            {
                status = 1;
                message = "参数非法，操作中止！";
                return false;
            }
            Config pdoConfig = new Config("api/1.0/pdo.config");
			// Uses the same shared-key rule as SaveUserCookie, computed over the raw username
			// taken from the XML.
			if(syskey != Text.MD5(username + pdoConfig["SYSKEY"]))
			{
			    status = 1;
                message = "非法请求。";
                return false;
			}
			return true;
		}

//检测某用户名是否可用
		private void CheckName()
		{
			Galraria.Data.Connection Conn = conn;
			// A count of 0 means the name is free. The (int) cast below requires the database to
			// return the count as an int.
			IDataReader rd = Conn.GetReader("select count(username) from " + Fetch.TablePrefix + "user where username='" + Text.SqlEncode(username) + "'");
			if(!rd.Read())
			{
				rd.Close();
				conn.Close();
                status = 1;
				message = "用户名检测失败！";
				return;
			}
			else
			{
				if((int)rd[0] == 0)
                {
                    message = "已通过检测，可以使用";
                    status = 0;
                }
                else
                {
                    message = "此注册名已被占用或禁用";
                    status = 1;
                }
			}
            rd.Close();
			conn.Close();
		}

//获取用户信息
		private void GetInfo()
		{
            // Replaces the request with a reply skeleton that OutputData later completes. This
            // works because OutputData skips reloading its template when the action is getinfo,
            // and that holds even when no user is found.
            xmlDoc.LoadXml("<root><appid/><status>0</status><body><message/><email/><question/><answer/><savecookie/><truename/>" +
                "<gender/><birthday/><qq/><msn/><mobile/><telephone/><address/><zipcode/><homepage/><userip/><jointime/>" +
                "<experience/><ticket/><valuation/><balance/><posts/><userstatus/></body></root>");
            string queryCmd = "select * from " + Fetch.TablePrefix + "user where username='" + Text.SqlEncode(username) + "'";
            DataTable dt = conn.GetDataTable(queryCmd);
            if(dt.Rows.Count < 1)
			{
                status = 1;
                message = "所查询的用户不存在！";
                return;
			}
            DataRow dr = dt.Rows[0];
            xmlDoc.DocumentElement.SelectSingleNode("body/email").InnerText = dr["UserEmail"].ToString();
            xmlDoc.DocumentElement.SelectSingleNode("body/question").InnerText = dr["UserQuesion"].ToString();
            xmlDoc.DocumentElement.SelectSingleNode("body/answer").InnerText = dr["UserAnswer"].ToString();
            // UserSex true becomes "0" and false becomes "1"; UpdateUser and RegUser write it back
            // using the same inverted mapping.
            if (dr["UserSex"].ToString() == "True")
                xmlDoc.DocumentElement.SelectSingleNode("body/gender").InnerText = "0";
            else
                xmlDoc.DocumentElement.SelectSingleNode("body/gender").InnerText = "1";
            // UserInfo is tab-separated, and only its first six fields are shown. With fewer than
            // six fields, for example "a\tb\tc" or the single space RegUser stores, all six
            // contact elements stay empty.
            string[] usertemp = dr["UserInfo"].ToString().Split('\t');
            if (usertemp != null && usertemp.Length >= 6)
            {
                xmlDoc.DocumentElement.SelectSingleNode("body/homepage").InnerText = usertemp[0];
                xmlDoc.DocumentElement.SelectSingleNode("body/qq").InnerText = usertemp[1];
                xmlDoc.DocumentElement.SelectSingleNode("body/msn").InnerText = usertemp[2];
                xmlDoc.DocumentElement.SelectSingleNode("body/telephone").InnerText = usertemp[3];
                xmlDoc.DocumentElement.SelectSingleNode("body/mobile").InnerText = usertemp[4];
                xmlDoc.DocumentElement.SelectSingleNode("body/address").InnerText = usertemp[5];
            }
            xmlDoc.DocumentElement.SelectSingleNode("body/userip").InnerText = dr["UserLastIP"].ToString();
            xmlDoc.DocumentElement.SelectSingleNode("body/jointime").InnerText = dr["JoinDate"].ToString();
            xmlDoc.DocumentElement.SelectSingleNode("body/experience").InnerText = dr["UserEP"].ToString();
            xmlDoc.DocumentElement.SelectSingleNode("body/ticket").InnerText = dr["UserMoney"].ToString();
            // Topics and replies are added together, so 12 topics and 30 replies give 42. A null
            // column turns into an empty string, which Int32.Parse rejects.
            int posts = Int32.Parse(dr["UserTopic"].ToString()) + Int32.Parse(dr["UserPost"].ToString());
            xmlDoc.DocumentElement.SelectSingleNode("body/posts").InnerText = posts.ToString();
            // LockUser 1 or 2 is copied as is, and anything else gives 0. An account that is not
            // activated overrides this with 4, so a locked, unactivated account reports 4.
            int userstatus = 0;
            if (dr["LockUser"].ToString() == "1")
                userstatus = 1;
            if (dr["LockUser"].ToString() == "2")
                userstatus = 2;
            // A DBNull in isactivated counts the same as false.
            if (!(dr["isactivated"] is bool && (bool)(dr["isactivated"])))
                userstatus = 4;
            xmlDoc.DocumentElement.SelectSingleNode("body/userstatus").InnerText = userstatus.ToString();
            xmlDoc.DocumentElement.SelectSingleNode("body/truename").InnerText = dr["truename"].ToString();

            status = 0;
            message = "数据查询完毕！";

		}

//远程登录
		private void UserLogin()
		{
			// savecookie comes from the query string, not from the XML body, and follows the same
			// day mapping as SaveUserCookie.
			string password = xmlDoc.DocumentElement.SelectSingleNode("password").InnerText;
			string saveCookie = Get("savecookie");
			int saveDays = 0;
			if(saveCookie == "")
			{
				saveCookie = "0";
			}
			switch(int.Parse(saveCookie))
			{
				case 0:
					saveDays = 0;
					break;
				case 1:
					saveDays = 7;
					break;
				case 2:
					saveDays = 30;
					break;
				case 3:
					saveDays = 365;
					break;
				default:
					saveDays = 0;
					break;
			}
			// The password becomes characters 8 to 23 of its MD5 hex digest, lowercased, which is
			// 16 characters. On failure, the message set by CheckLogin is kept.
			if(!CheckLogin(SqlEncode(username), Text.MD5(password).Substring(8, 16).ToLower(), saveDays))
			{
                status = 1;
				return;
			}
            status = 0;
            message = "Login Successed.";
		}

        /// <summary>
        /// 检查当前IP是否被拒绝
        /// </summary>
        public bool IsDeniedIp()
        {
            // The IP becomes an integer, and the address is denied when it falls within any stored
            // startip to endip range.
            long Ip = Fetch.Ip2Int(userTrueIP);
            string sql = "select count(*) from " + Fetch.TablePrefix + "refuseip where startip<=" + Ip + " and endip>=" + Ip;
            int Count = (int)conn.GetScalar(sql);
            if (Count == 0)
                return false;
            else
                return true;
        }



		/// <summary>
		/// 检查用户登录状态
		/// </summary>
		public bool CheckLogin(string name, string password,int saveDays)
		{
            // The IP check runs before the account lookup, so a denied range gets its own message
            // whatever the credentials are.
            if (IsDeniedIp())
            {
                conn.Close();
                Cookie.Remove("user");
                message = "对不起，你所在的IP段已被拒绝登录本论坛。";
                status = 1;
                return false;
            }
			Galraria.Data.Connection Conn = conn;
			// Only rows with isdelete=0 match, so users soft-deleted by DeleteUser get the same
			// "wrong name or password" reply.
			IDataReader rd = Conn.GetReader("select LastLogin as lasttime, UserGroupID as roleid, UserPower as power, LockUser as islock, unlocktime, UserPassword as password, UserEP as experience, UserMoney as money, UserName as name, JoinDate as jointime, isactivated from " + Fetch.TablePrefix + "user where UserName='" + Text.SqlEncode(name) + "' and isdelete=0");
			if(!rd.Read())
			{
				rd.Close();
				conn.Close();
				Cookie.Remove("user");
                message = "会员名或密码错误。";
                status = 1;
				return false;
			}
			else
			{
				// A locked account whose unlocktime is still in the future, or is null, triggers a
				// prompt. When the unlock date has passed, the code falls through, and the update
				// below resets LockUser to 0 once login succeeds.
				if(rd["islock"].ToString() == "1")
				{
					if(!(rd["unlocktime"] is DBNull) && (DateTime)rd["unlocktime"] > DateTime.Today)
					{
						string unlockTime = ((DateTime)rd["unlocktime"]).ToString("D");
						rd.Close();
						conn.Close();
						Cookie.Remove("user");
                        status = 1;
                        UtilityHandler.Prompt("该帐号已经被锁定，暂时不能使用，解除期限为: " + unlockTime);
					}
					else if(rd["unlocktime"] is DBNull) UtilityHandler.Prompt("该帐号已经被锁定，暂时不能使用，请与管理员联系!");
				}
				// Compares the stored password column with the supplied value; a mismatch clears
				// the user cookie and gives the same message as an unknown name.
				if(!Text.ComparePassword((string)(rd["password"]), password))
				{
					rd.Close();
					conn.Close();
					Cookie.Remove("user");
                    message = "会员名或密码错误。";
                    status = 1;
					return false;
				}
				if(!(bool)rd["isactivated"])
				{
					rd.Close();
					conn.Close();
					Cookie.Remove("user");
                    status = 1;
                    message = "对不起，您的注册帐号尚未被论坛管理员激活。";
					return false;
				}
				
				// Writes the login cookie while the reader is still open, because every value it
				// needs comes from the current row.
				SaveLogin(name, (int)rd["roleid"], (int)rd["power"], (int)rd["experience"], (int)rd["money"], (string)rd["password"], (DateTime)rd["jointime"], saveDays);
		        
				DateTime lasttime = (DateTime)rd["lasttime"];
				rd.Close();
				// Marks the account online, clears the lock, stamps the database's current time,
				// adds one to the login count and records the IP that was checked.
				Conn.Execute("update " + Fetch.TablePrefix + "user set LockUser=0, isonline=1, LastLogin=" + conn.DbDateFunc + ", UserLogins=UserLogins+1, UserLastIP='" + Text.SqlEncode(userTrueIP) + "' where UserName='" + Text.SqlEncode(name) + "'");
                Caching.Remove("OnlineList");
				return true;
			}
		}

//保存登录记录
		public static void SaveLogin(string name, int roleid, int power, int experience, int money, string password, DateTime joinTime, int saveDays)
		{
			// An existing user cookie is reused so its fade value survives; a new cookie starts
			// with fade "0".
			HttpCookie hc = Cookie.Get("user");
            string fade = "0";
			if(hc == null)
				hc = Cookie.Set("user");
            else
            {
                fade = hc.Values["fade"];
            }
            hc.Values["name"] = HttpContext.Current.Server.UrlEncode(name.Trim());
			hc.Values["roleid"] = roleid.ToString();
			hc.Values["power"] = power.ToString();
			hc.Values["experience"] = experience.ToString();
			hc.Values["money"] = money.ToString();
			// token1 is built from power, the stored password, the name and the join time in a
			// fixed yyyy-MM-dd H:mm:ss format, so a change to any of these gives a different token
			// input.
			hc.Values["token1"] = Text.GenerateToken(power.ToString() + password + name + joinTime.ToString("yyyy-MM-dd H:mm:ss"));
            hc.Values["token2"] = password;
			hc.Values["jointime"] = joinTime.ToString("G");
			hc.Values["fade"] = fade;
			// A positive saveDays sets the expiry to midnight plus that many days and also stores
			// it in the expires value. A later login with 0 days restores that stored expiry
			// rather than making a session cookie.
			if(saveDays > 0)
			{
                hc.Expires = DateTime.Today.AddDays(saveDays);
                hc.Values["expires"] = (DateTime.Today.AddDays(saveDays)).ToString("G");
			}
			else
			{
				if(hc.Values["expires"] != string.Empty && hc.Values["expires"] != null)
					hc.Expires = DateTime.Parse(hc.Values["expires"]);
			}
			Cookie.Save(hc);

            // Clears three cached per-user session entries, keyed by the URL-encoded name, so they
            // are computed again after login.
            SessionState.Set("pop_strategy" + Fetch.UrlEncode(name), null);
            SessionState.Set("exp_strategy" + Fetch.UrlEncode(name), null);
            SessionState.Set("mng_strategy" + Fetch.UrlEncode(name), null);

		}

//退出
		private void Logout()
		{
			// Marks the user offline, then resets the online row as SaveUserCookie does. Here the
			// sessionid is parsed as an int, so a non-numeric value throws.
			conn.Execute("update " + Fetch.TablePrefix + "user set isonline=0 where UserName='" + Text.SqlEncode(username) + "'");
            HttpCookie hcS = Cookie.Get("session");
            if (hcS == null)
                conn.Execute("update " + Fetch.TablePrefix + "online set power=0, username='游客' where username='" + Text.SqlEncode(username) + "'");
            else
                conn.Execute("update " + Fetch.TablePrefix + "online set power=0, username='游客' where id=" + int.Parse(hcS.Values["sessionid"].ToString()));
            Cookie.Remove("user");
			Utils.Caching.Remove("OnlineList");
            status = 0;
            message = "Logout Successed.";
		}


//生成返回数据
		private void OutputData()
		{
            // Every action other than getinfo gets a fresh minimal template; getinfo keeps the
            // skeleton GetInfo filled in.
            if(action != "getinfo")
			    xmlDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\"?>\n<root><appid>Galraria bbs</appid><status>0</status><body><message/></body></root>");
            Config pdoConfig = new Config("api/1.0/pdo.config");
            xmlDoc.DocumentElement.SelectSingleNode("appid").InnerText = pdoConfig["APPID"];
            xmlDoc.DocumentElement.SelectSingleNode("status").InnerText = status.ToString();
		    // The message goes into a CDATA section, and any "]]>" inside it is rewritten so the
		    // section cannot end early.
		    XmlNode create = xmlDoc.CreateCDataSection(message.Replace("]]>","]]&gt;"));
            xmlDoc.DocumentElement.SelectSingleNode("body/message").AppendChild(create);
		    Response.Clear();
			Response.ContentType = "text/xml";
            // The charset matches the gb2312 encoding declared in the template.
            Response.Charset = "gb2312";
			xmlDoc.Save(Response.OutputStream);
		}


        //删除用户
        private void DeleteUser()
        {
            // Takes a comma-separated list: "a,b" becomes 'a','b' once the trailing comma is cut.
            // Accounts are soft-deleted by setting isdelete=1, not removed.
            string[] users = username.Split(',');
            string users1 = "";
            for (int i = 0; i < users.Length; i++)
            {
                users1 = users1 + "'" + SqlEncode(users[i]) + "',";
            }
            // Success is assumed first, and only a thrown database error switches it to 1.
            status = 0;
            if (users1 != "")
            {
                users1 = users1.Substring(0, users1.Length - 1);
                string sqlCmd = "update " + Fetch.TablePrefix + "user set isdelete=1 where username in (" + users1 + ")";
                try
                {
                    conn.Execute(sqlCmd);
                    message = "已成功地删除了指定用户！";
                }
                catch
                {
                    status = 1;
                    message = "数据库操作失败！";
                }
            }
        }



        //锁定用户
        private void LockUser()
        {
            // userstatus 1 locks the account until 365 days from now. Any other number unlocks it,
            // with unlocktime set to now. A non-numeric value throws inside the try and is
            // reported as a parameter error.
            string lockType = xmlDoc.SelectSingleNode("root/userstatus").InnerText;
            if (lockType == "")
            {
                status = 1;
                message = "没有指定操作类型！";
                return;
            }
            try
            {
                int type = Convert.ToInt32(lockType);
                if (type != 1) type = 0;
                DateTime unlockTime = DateTime.Now;
                if (type == 1) unlockTime = unlockTime.AddDays(365);
                // unlockTime goes into the SQL text through DateTime's default culture-dependent
                // ToString.
                string sqlCmd = "update " + Fetch.TablePrefix + "user set LockUser=" + type.ToString() + ", unlocktime='" + unlockTime + "' where username='" + SqlEncode(username) + "'";
                conn.Execute(sqlCmd);
                status = 0;
                if (type == 1) message = "锁定操作成功！";
                else message = "解锁操作成功！";
            }
            catch 
            {
                status = 1;
                message = "参数错误，操作中止！";
            }
        }



        //修改用户信息
        private void UpdateUser()
        {
            // Builds the SET list only from non-empty fields, so empty elements leave their
            // columns unchanged. Gender is applied only for "0" or "1".
            string password, email, gender, question, answer;
            string modifyData = "";
            password = xmlDoc.SelectSingleNode("root/password").InnerText;
            email = SqlEncode(xmlDoc.SelectSingleNode("root/email").InnerText);
            gender = xmlDoc.SelectSingleNode("root/gender").InnerText;
            question = SqlEncode(xmlDoc.SelectSingleNode("root/question").InnerText);
            answer = xmlDoc.SelectSingleNode("root/answer").InnerText;
            if (password != "")
            {
                // Stores the same 16-character MD5 slice that UserLogin computes before calling
                // CheckLogin.
                password = Text.MD5(password).Substring(8, 16);
                modifyData = modifyData + "[UserPassword]='" + password + "',";
            }
            if (email != "")
            {
                modifyData = modifyData + "UserEmail='" + email + "',";
            }
            if (gender == "0")
            {
                modifyData += "UserSex=1,";
            }
            else if (gender == "1")
            {
                modifyData += "UserSex=0,";
            }
            if (question != "")
            {
                modifyData = modifyData + "UserQuesion='" + question + "',";
            }
            if (answer != "")
            {
                // The answer is stored as its full MD5 digest.
                answer = Text.MD5(answer);
                modifyData = modifyData + "UserAnswer='" + answer + "',";
            }
            if (modifyData != "")
            {
                // Cuts the trailing comma. Execute returns the affected row count, so an unknown
                // username gives 0 rows and reports failure.
                modifyData = modifyData.Substring(0, modifyData.Length - 1);
                modifyData = "update " + Fetch.TablePrefix + "user set " + modifyData + " where username='" + SqlEncode(username) + "'";
                if (conn.Execute(modifyData) > 0)
                {
                    status = 0;
                    message = "更新信息成功！";
                }
                else
                {
                    status = 1;
                    message = "更新信息失败！";
                }
            }
            else
            {
                status = 0;
                message = "没有需要更新的信息！";
            }

        }


        //注册
        private void RegUser()
        {
            string email, password, gender, question, answer, queryCmd;
            email = SqlEncode(xmlDoc.SelectSingleNode("root/email").InnerText);
            password = xmlDoc.SelectSingleNode("root/password").InnerText;
            gender = xmlDoc.SelectSingleNode("root/gender").InnerText;
            // "0" is stored as UserSex 1, and every other value, empty included, is stored as 0,
            // matching the inverted mapping in GetInfo.
            if (gender == "0")
            {
                gender = "1";
            }
            else
            {
                gender = "0";
            }
            question = SqlEncode(xmlDoc.SelectSingleNode("root/question").InnerText);
            answer = xmlDoc.SelectSingleNode("root/answer").InnerText;
            if (answer != "")
            {
                answer = Text.MD5(answer);
            }
            // The answer may be empty, but the password may not; an empty password stops
            // registration before any insert.
            if (password == "")
            {
                status = 1;
                message = "参数非法，操作失败！";
                return;
            }
            password = Text.MD5(password).Substring(8, 16);
            // A new account starts with 0 experience, a default face image, a single-space
            // UserInfo and group 9.
            queryCmd = "insert " + Fetch.TablePrefix + "user(username, [UserPassword], UserEP, UserSex, UserEmail, UserQuesion, UserAnswer, UserFace, UserInfo, usergroupid) values('" +
                Text.SqlEncode(username) + "', '" + Text.SqlEncode(password) + "', 0, " +
                gender + ", '" + Text.SqlEncode(email) + "', '" + Text.SqlEncode(question) + "', '" + Text.SqlEncode(answer) + "', 'userface/1.gif', ' ', 9)";
            if (conn.Execute(queryCmd) < 1)
            {
                status = 1;
                message = "注册失败！";
                return;
            }
            status = 0;
            message = "注册成功！";
        }

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Query-string mode needs both syskey and username to be non-empty; it sets cookies
			// only and skips OutputData.
			if(Fetch.Get("syskey") != "" && Fetch.Get("username") != "")
			{
                SaveUserCookie();
			}
			else
			{
                xmlDoc = new XmlDocument();
                // With no resolver, the parser does not fetch external DTDs or entities while
                // loading the body.
                xmlDoc.XmlResolver = null;
				try{
					// When loading fails, the document stays empty; CheckPost then finds no nodes
					// and fails, so a reply is still produced.
					xmlDoc.Load(Request.InputStream);
				}catch{
					message = "数据非法，操作中止！";
                    status = 1;
				}
                if (CheckPost())
                {
                    switch (action)
                    {
                        case "checkname":
                            CheckName();
                            break;
                        case "reguser":
                            RegUser();
                            break;
                        case "login":
                            UserLogin();
                            break;
                        case "logout":
                            Logout();
                            break;
                        case "update":
                            UpdateUser();
                            break;
                        case "delete":
                            DeleteUser();
                            break;
                        case "lock":
                            LockUser();
                            break;
                        case "getinfo":
                            GetInfo();
                            break;
                        default:
                            message = "未指定操作类型！";
                            status = 1;
                            break;
                    }
                }
				// Runs in XML mode whether CheckPost passed or not, so every such request gets a
				// status and a message.
				OutputData();
			}
            // Finish is called in both modes.
            Finish();
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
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
