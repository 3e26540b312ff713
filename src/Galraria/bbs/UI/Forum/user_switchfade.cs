/*
 * Toggles the logged-in user's hidden online status. Page_Load checks the AllowHide permission,
 * then flips the "fade" value in the "user" cookie, writes the same flag to the online table,
 * drops the cached "OnlineList" and shows a prompt linking back to the index. The shared field
 * _setToFade carries the new state between these steps.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// user_switchfade 的摘要说明。
	/// </summary>
	public class user_switchfade : Galraria.bbs.Kernel.Main
	{
    private bool _setToFade;//用于判断是否隐身，true表示切换为隐身，false表示切换为显示
    private void ResetUserCookie()
    {
      System.Web.HttpCookie cok = Galraria.Utils.Cookie.Get("user");
      // A stored "1" turns hiding off; any other value, missing included, turns it on: "0" becomes
      // "1".
      _setToFade = cok.Values["fade"] == "1" ? false : true;
      cok.Values["fade"] = _setToFade ? "1" : "0";
      // Expires is copied from the stored "expires" value only when that value is non-empty.
      if ((cok.Values["expires"] != string.Empty) && (cok.Values["expires"] != null))
        cok.Expires = System.DateTime.Parse(cok.Values["expires"]);
      Galraria.Utils.Cookie.Save(cok);
    }
    private void ResetOnlineData()
    {
      IDbDataParameter p = conn.CreateParameter();
      p.ParameterName = "@name";
      p.DbType = DbType.String;
      p.Value = user.Name;
      // The flag is written into the SQL text as 1 or 0, while the user name goes in through the
      // @name parameter.
      conn.ExecuteNonQuery("update " + Galraria.Utils.Fetch.TablePrefix + "online set isfade=" + (_setToFade ? 1 : 0) + " where username=@name", new IDbDataParameter[] { p });
      conn.Close();
    }
    private void ResetOnlineCache()
    {
      Galraria.Utils.Caching.Remove("OnlineList");
    }

    private void Page_Load(object sender, System.EventArgs e)
    {
      Galraria.bbs.Handlers.UserHandler.CheckAllowPower(user,Galraria.bbs.Kernel.PopStrategyEnum.AllowHide,conn);

      // This must run first, since it sets _setToFade, which the update and the prompt read.
      ResetUserCookie();
      ResetOnlineData();
      ResetOnlineCache();
      Prompt(
        "切换成功，你现在的在线状态是“" 
        + (_setToFade ? "隐身" : "正常") 
        + "登录”。",
        "论坛提示",
        "RefText,RefHref|返回论坛首页," + Rewrite("index.aspx", "index" + Extension) ,
        Rewrite("index.aspx", "index" + Extension), false
        );
    }

    #region Web 窗体设计器生成的代码
    protected override void OnInit(EventArgs e)
    {
      Galraria.bbs.Handlers.UtilityHandler.RequireLogin();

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
