/*
 * Applies a visitor's forum style choice during OnInit, after loading user limits, setting the
 * title and navigation, checking the change-style permission and calling Finish. A query action of
 * chooseskin stores the skin in the tplskin cookie, using default when none is given, and returns
 * to the referring page or the index. A posted selected_skin of the form template/skin stores both
 * parts in two cookies and redirects to the index.
 */
using System;
using System.Web;
using Galraria.bbs.UI;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for choose_skin.
	/// </summary>
	public class choose_skin : Galraria.bbs.Kernel.Main
	{
		override protected void OnInit(EventArgs e)
		{
			base.OnInit(e);

			this.user.GetUserLimit(
				0, 
				new int[2] { 0, 4 });
		
			this._TplHeader_.HtmlTitle= "选择论坛风格";
			this.CheckAllowPower(PopStrategyEnum.AllowChangeStyle);
			
			this._TplNav_.Visible = true;
			this._TplNav_.Add(this._TplHeader_.HtmlTitle, null);
			this.Finish();

			if(this.Get("action")=="chooseskin")
			{
				DateTime expire = DateTime.Now.AddYears(1);
				HttpCookie c = Cookie.Get("tplskin");
				if(null == c) c = Cookie.Set("tplskin");
				c.Value=(string.Empty==this.Get("skin")?"default":this.Get("skin"));
				c.Expires = expire;
				Cookie.Save(c);

				if(null == this.Request.UrlReferrer)
				{
					Response.Redirect(Galraria.Utils.Text.JoinString(new string[] { Fetch.PathUpSeek, "/index.aspx" }));
					return;
				}
				Response.Redirect(this.Request.UrlReferrer.ToString());
				return;
			}
			if(this.Post("selected_skin").Length>0 && -1!=this.Post("selected_skin").IndexOf('/'))
			{
				// For blue/dark, tplname becomes blue and tplskin becomes dark; a value such as
				// a/b/c splits into three parts, so no cookie changes but the redirect still
				// happens.
				string[] skinparts = this.Post("selected_skin").Split('/');
				if(null != skinparts && 2 == skinparts.Length)
				{
					DateTime expire = DateTime.Now.AddYears(1);
					HttpCookie c = Cookie.Get("tplname");
					if(null == c) c = Cookie.Set("tplname");
					c.Value = skinparts[0];
					c.Expires = expire;
					Cookie.Save(c);

					HttpCookie sc = Cookie.Get("tplskin");
					if(null == sc) sc = Cookie.Set("tplskin");
					sc.Value = skinparts[1];
					sc.Expires = expire;
					Cookie.Save(sc);
				}
				this.Response.Redirect(Galraria.Utils.Text.JoinString(new string[] { Fetch.PathUpSeek, "/index.aspx" }));
			}
			
		}
		
	}
}
