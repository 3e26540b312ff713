/*
 * Dispatches on the lower-cased "action" query value to log out, mark all boards read, or clear
 * the forum's cookies and session, and prompts on any other value. Logout removes the login cookie
 * and resets the online flags in the user and online tables. It then drops the cached online list
 * and the session strategy values, and calls an external logout hook loaded by reflection if it is
 * enabled. Finally it redirects to the prompt page. MakeParameter builds the parameters for those
 * updates on the shared connection.
 */
using System;
using System.Data;
using System.Web;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;
using System.IO;
using System.Reflection;
using Galraria.bbs.IAPI;
namespace Galraria.bbs.UI.Forum
{
	public class user_abandon : Origin
	{
		string action;
		public user_abandon()
		{
			// The action is read in the constructor, so it is set before Page_Load switches on it;
			// ToLower lets "Logout" and "logout" both match.
			action = Get("action").ToLower();
		}
		#region List Code
		#region MyRegion Logout()
		/// <summary>
		///退出登录
		/// </summary>
		private void Logout()
		{
			if(Utils.Cookie.Get("user") == null)
				UtilityHandler.Prompt("你还没有登录到论坛，不需要退出登录。", null, "论坛首页,"+UtilityHandler.Rewrite("index.aspx", "index"+Property.Extension), UtilityHandler.Rewrite("index.aspx", "index"+Property.Extension), true, "");
			
			// User.Current is read before the "user" cookie is removed further down, so the name
			// is still available for the updates below.
			User mInfo = User.Current;
			
			Utils.Cookie.Remove("login_" + Fetch.UrlEncode(mInfo.Name));
			
			conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "user set isonline=0 where username=@username", new IDbDataParameter[] { MakeParameter("@username", mInfo.Name) });
			
			// With a session cookie, the online row is matched by its session id, so only this
			// visitor's row is reset to a guest.
			HttpCookie mCookie = Utils.Cookie.Get("session");
			if(null == mCookie)		// 保险起见  防止出 服务器出现问题
				conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "online set power=0, username='游客' where username=@username", new IDbDataParameter[] { MakeParameter("@username", mInfo.Name) });
			else
				conn.ExecuteNonQuery("update " + Fetch.TablePrefix + "online set power=0, username='游客' where id=@id", new IDbDataParameter[] { MakeParameter("@id", mCookie.Values["sessionid"].ToString()) });

			Utils.Cookie.Remove("user");
			Utils.Caching.Remove("OnlineList");
			SessionState.Set("pop_strategy", null);
			SessionState.Set("exp_strategy", null);
			SessionState.Set("mng_strategy", null);
			conn.Close();

			// A missing config file, an unreadable value or a parse failure all leave the hook
			// disabled.
			bool enabled = false;

			try
			{
				if(File.Exists(Fetch.MapPath("api/1.0/pdo.config")))
				{
					enabled = bool.Parse(new Config("api/1.0/pdo.config")["ENABLED"]);
				}
			}
			catch
			{
				enabled = false;
			}

			string pdo = "";
			Exception ex = null;

			if(enabled)
			{
				try
				{
					// The hook is loaded by name at runtime; a failure to load, cast or run it is
					// caught and its message is shown through Prompt.
					IPDOAction action = (IPDOAction) Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
					action.Logout(mInfo.Name, ref pdo);
				}
				catch(Exception e)
				{
					ex = e;
				}

				if(null != ex)
					UtilityHandler.Prompt(ex.Message);

			}

			// Whatever the hook wrote into pdo is URL-encoded and passed on as GetPdoUrl; it stays
			// empty when the hook is disabled.
			string url_prompt = "prompt.aspx?Prompt_Message=" + Server.UrlEncode("你已经成功退出登录") + "&Prompt_Links=返回主页,index.aspx" + "&GetPdoUrl=" + Server.UrlEncode(pdo);
			Response.Redirect(url_prompt);
		}
		#endregion
		#region MyRegion MakeRead()
		private void MarkRead()
		{
			HttpCookie mCookie = Galraria.Utils.Cookie.Get("visit");
			if(null == mCookie)
				mCookie = Galraria.Utils.Cookie.Set("visit");
			// Both lasttime and thistime are set to the current time, and the cookie is kept for
			// one year.
			mCookie.Values["lasttime"] = DateTime.Now.ToString("G");
			mCookie.Values["thistime"] = DateTime.Now.ToString("G");
			mCookie.Expires = DateTime.Now.AddYears(1);
			Galraria.Utils.Cookie.Save(mCookie);
			UtilityHandler.Prompt("已成功将所有版面标记已读", "标记已读", "返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), false, "");
		}
		#endregion
		#region MyRegion RemoveAll()
		private void RemoveAll()
		{
			Galraria.Utils.Cookie.Remove("user");
			Galraria.Utils.Cookie.Remove("session");
			Galraria.Utils.Cookie.Remove("visit");
			Galraria.Utils.Cookie.Remove("skin");
			Galraria.Utils.Cookie.Remove("upload");
			Galraria.Utils.Cookie.Remove("timelimiter");
			Session.RemoveAll();
			UtilityHandler.Prompt("已成功将本论坛所有相关Cookie删除", "清空Cookies", "返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), false, "");
		}
		#endregion
		#endregion

		private IDbDataParameter MakeParameter(string name, object value)
		{
			IDbDataParameter par = conn.CreateParameter();
			par.ParameterName = name;
			// A null value becomes an empty string, so a missing name still yields a usable
			// parameter.
			par.Value = null == value ? (object)string.Empty : value;
			return par;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			switch(action)
			{
				case "logout":
					Logout();
					break;
				case "markread":
					MarkRead();
					break;
				case "removeall":
					RemoveAll();
					break;
				default:
					UtilityHandler.Prompt("本页拒绝直接访问");
					break;
			}
			// Finish runs after every branch, including the rejection prompt for an unknown
			// action.
			Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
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
