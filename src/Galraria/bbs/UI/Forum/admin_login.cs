/*
 * Serves the forum's admin back-end login page and processes its form. Without a posted do_action
 * of "do_admin_login", the page only checks that the visitor is logged in and is a master. On
 * submission, CheckAdminLogin looks up the admin row by name and then checks, in order, the
 * allowed-IP list, that the row belongs to the logged-in forum user, and the password. Each failed
 * check is logged and stops the login. On success it records the login time in the session,
 * updates the admin row's counters, issues an "admin" cookie carrying a token, and redirects to
 * the admin index.
 */
using System;
using System.Data;
using Galraria.Utils;
using System.Web;
using Galraria.bbs.Handlers;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	public class admin_login : Galraria.bbs.Kernel.Main
	{
        public admin_login() : base(2)
		{
		}

		protected void VerifyAdminStatus()
		{
			if (!base.user.IsMaster)
			{
				base.Throw("这里是论坛后台管理入口，请先使用具有管理员身份的注册账号登录论坛。", null, "转到论坛登录页,user_login.aspx|返回论坛首页,index.aspx", null, true);
			}
		}

		protected bool ChkLoginIP(string AcceptIP, string ChkIP)
		{
			if (ContainsIPEntry(AcceptIP, ChkIP))
			{
				return true;
			}
			string[] parts = ChkIP.Split('.');
			if (ContainsIPEntry(AcceptIP, Text.JoinString(parts[0],".",parts[1],".",parts[2],".*").Trim()))
			{
				return true;
			}
			if (ContainsIPEntry(AcceptIP, Text.JoinString(parts[0], ".", parts[1],".*.*").Trim()))
			{
				return true;
			}
			return ContainsIPEntry(AcceptIP, Text.JoinString(parts[0],".*.*.*").Trim());
		}

		private static bool ContainsIPEntry(string AcceptIP, string entry)
		{
			// Any run of characters other than hex digits, colons, dots and asterisks separates
			// entries, so commas, spaces or newlines all work as separators. Matching is exact and
			// case-sensitive.
			foreach (string item in System.Text.RegularExpressions.Regex.Split(AcceptIP, @"[^0-9A-Fa-f:\.\*]+"))
			{
				if (item == entry)
				{
					return true;
				}
			}
			return false;
		}

		private void CheckAdminLogin()
		{
            string scriptName = base.Request.FilePath.Remove(0, base.Request.FilePath.LastIndexOf("/") + 1);
			string password = base.Request.Form["password"];
			if (password == null)
			{
				password = string.Empty;
			}
			// A blank or whitespace-only password is rejected before the verification code is
			// checked.
			if (password.Trim() == string.Empty)
			{
				base.Throw("请输入密码");
			}
			if (base.isCheckVerifyCode)
			{
				base.CheckVerifyCode();
			}
			string adminName = this.Post("admin");
            string sql = "select username, [password], acceptip from " + Galraria.Utils.Fetch.TablePrefix + "admin where adduser = '" + this.SqlEncode(adminName.ToLower()) + "'";
			using (IDataReader dataReader = this.conn.GetReader(sql))
			{
				if (!dataReader.Read())
				{
					dataReader.Close();
					UtilityHandler.InsertLog(this.SqlEncode("尝试进入后台管理，但管理登录名不正确，登录失败。"), this.SqlEncode(base.user.Name), 5, this.conn, this.SqlEncode("password"), 0, 0);
					base.Throw("登录失败，您的操作将被记录在案，请勿试图非法闯入。");
				}
				// An empty acceptip column means this admin has no IP restriction.
				if (dataReader.GetString(2).Trim() != "" && !this.ChkLoginIP(dataReader.GetString(2).Trim(), Fetch.UserIp.Trim()))
				{
					dataReader.Close();
                    UtilityHandler.InsertLog(this.SqlEncode("尝试进入后台管理，但登录IP" + Fetch.UserIp + "受限，登录失败。"), this.SqlEncode(base.user.Name), 5, this.conn, this.SqlEncode("password"), 0, 0);
					base.Throw("登录失败，您的操作将被记录在案，请勿试图非法闯入。");
				}
				// The admin account must be tied to the forum user currently logged in; names are
				// compared case-insensitively.
				if (dataReader.GetString(0).Trim().ToLower() != base.user.Name.Trim().ToLower())
				{
					dataReader.Close();
					UtilityHandler.InsertLog(this.SqlEncode("尝试用管理名“" + this.SqlEncode(adminName) + "”进入后台管理，登录失败。"), this.SqlEncode(base.user.Name), 5, this.conn, this.SqlEncode("password"), 0, 0);
					base.Throw("登录失败，您的操作将被记录在案，请勿试图非法闯入。");
				}
				// The stored value is compared against the MD5 of the submitted password.
				if (!Text.ComparePassword(dataReader.GetString(1), Text.MD5(password)))
				{
					dataReader.Close();
					UtilityHandler.InsertLog(this.SqlEncode("尝试进入后台管理，但密码不正确，登录失败。"), this.SqlEncode(base.user.Name), 5, this.conn, this.SqlEncode("password"), 0, 0);
					base.Throw("登录失败，您的操作将被记录在案，请勿试图非法闯入。");
				}
			}
			DateTime loginTime = DateTime.Now;
			UtilityHandler.InsertLog("成功进入后台管理系统", this.SqlEncode(base.user.Name), 5, this.conn, "password", 0, 0);
            this.Session["sdt"] = loginTime;
			this.conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "admin set logins=logins+1, lastlogin=" + this.conn.DbDateFunc + ", lastloginip='" + this.SqlEncode(Fetch.UserIp) + "' where adduser='" + this.SqlEncode(adminName) + "'");
			HttpCookie cookie = Cookie.Set("admin");
			cookie.Values["adminname"] = base.Server.UrlEncode(adminName.Trim());
            // The token is made from the URL-encoded concatenation of the config's DbLink and the
            // admin name.
            cookie.Values["token"] = Text.GenerateToken(base.Server.UrlEncode(base.CurrentForumSystemConfigInfo.DbLink + adminName.Trim()));
			// With Expires left at DateTime.MinValue, the cookie is sent as a session cookie
			// rather than being persisted.
			cookie.Expires = DateTime.MinValue;
			Cookie.Save(cookie);
			this.conn.Close();            
            base.Response.Redirect(Galraria.Utils.Fetch.PathUpSeek + "/admin/index.aspx");
		}

		private void Page_Load(object sender, EventArgs e)
		{
            if ("do_admin_login" == base.Request.Form["do_action"])
			{
				this.CheckAdminLogin();
			}
			else
			{
				if (base.user.IsGuest)
				{
					base.Throw("请先登录论坛");
				}
				else
				{
					this.VerifyAdminStatus();
				}
			}
			base.Finish();
		}

		protected override void OnInit(EventArgs e)
		{
			this.InitializeComponent();
			base.OnInit(e);
			// The same title is reused as the navigation entry.
			base._TplHeader_.HtmlTitle = "登录后台管理系统";
			base._TplNav_.Visible = true;
			base._TplNav_.Add(base._TplHeader_.HtmlTitle, null);
		}

		private void InitializeComponent()
		{
			this.Load += new EventHandler(this.Page_Load);
		}
	}
}
