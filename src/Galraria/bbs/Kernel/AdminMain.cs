/*
 * Base page for admin back-office pages. During OnInit it first answers a "staff" query with a
 * signature message. It then checks that the current user is an administrator with a valid admin
 * cookie. The user is loaded lazily from User.Current and cached for the page instance. AdminName
 * is filled in only by VerifyAdminStatus, so it stays null until OnInit has run that check.
 */
using System;
using System.Web;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.Release;

namespace Galraria.bbs.Kernel
{
	public class AdminMain : Origin
	{
		private User _user;
		protected User user
		{
			get
			{
				// Fetched on first access and reused for the rest of the request.
				if(_user == null)
					_user = User.Current;
				return _user;
			}
		}
		
		private string _adminName;
		/// <summary>
		/// Holds the URL-decoded, trimmed "adminname" value from the admin cookie, set inside
		/// VerifyAdminStatus.
		/// </summary>
		protected string AdminName
		{
            get
            {
                return _adminName;
            }
		}

        System.DateTime m_startTime;

        private void CheckSpecialTerminate()
        {
            // Any non-empty "staff" query value, whatever its content, produces the signature
            // message.
            if (Fetch.Get("staff") != string.Empty)
            {
                string result;
                result = "论坛名称: " + Property.bbsName + "<br />";
                result = result + "论坛版本: " + Property.bbsVersion + "<br />";
                result += "开 发 商: 示例网络科技有限公司<br />";
                result += "电子信箱: <a href='mailto:webmaster@forum.example'>webmaster(at)forum.example</a><br />";
                result += "官方论坛: <a href='http://www.forum.example/' target='_blank'>http://www.forum.example/</a>";
                Throw(result, "著作签名", null, null, false);
            }
        }

		protected virtual void VerifyAdminStatus()
		{
            user.VerifyUserStatus(this.conn);

            //检查用户身份是否为管理员
			if (user.Power != 1)
				Throw("你不是管理员，不能进入后台系统，请返回。", null, "返回论坛首页,../index.aspx,_top", null, false);

            //检查用户身份是否通过后台管理验证
			HttpCookie adminCookie = Cookie.Get("admin");
			if(adminCookie == null)
                Throw("请先登录论坛后台管理。", null, "登录后台管理,../admin_login.aspx,_top", null, false);
			
            //检查用户身份安全性
            _adminName = this.Server.UrlDecode(adminCookie.Values["adminname"].Trim());
            // The expected token is rebuilt from the configured DbLink joined with the trimmed
            // admin name, URL-encoded, then run through GenerateToken. Changing DbLink or editing
            // the cookie's name both make it differ, and the user and admin cookies are then
            // removed.
            if (adminCookie.Values["token"] != Text.GenerateToken(this.Server.UrlEncode(this.CurrentForumSystemConfigInfo.DbLink + this._adminName.Trim())))
            {
                Cookie.Remove("user");
                Cookie.Remove("admin");
                Throw("论坛后台检测到不安全因素，用户身份已失效，具体原因可能是：<br />→\u3000论坛保密配置被修改 <span style='color:green'>(正常情况)</span><br />→\u3000Cookies被认为来源不正或被篡改 <span style='color:red'>(警告)</span>", null, "返回论坛首页,../index.aspx,_top|返回登录页,../admin_login.aspx,_top", null, false);
            }
        }

        protected void RequireRegistered()
        {
            if (!Property.IsProgramRegistered)
                Throw(Authorization.Bulletin);
        }

		protected override void OnInit( EventArgs e )
		{
			base.OnInit(e);

			// The signature check comes before the administrator check, so it does not depend on
			// being logged in.
			CheckSpecialTerminate();
			VerifyAdminStatus();
            
            m_startTime = System.DateTime.Now;
		}

		protected override void Finish()
		{
			base.Finish();
		}
	}
}
