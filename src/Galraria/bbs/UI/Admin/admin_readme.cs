/*
 * Admin start page that fills labels with the signed-in user's name and group, the forum name and
 * version, and the server IP. It also shows the runtime version, whether two COM components can be
 * created, and totals for posts, topics, users and boards. For the default or admin_top action it
 * gathers user, topic, reply and online counts into StrPackJs, a query string for a remote
 * packjs.asp page. CanInitPackJs lets a subclass turn that step off.
 */
using Galraria;
using Web = Galraria.Web;
using Data = Galraria.Data;
using Galraria.Utils;
using Galraria.Model;

using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.SessionState;
using Galraria.Controls;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
    public class admin_readme : Galraria.bbs.Kernel.AdminMain
    {
        protected Galraria.Controls.Span bbsname;
        protected Galraria.Controls.Span bbsversion;
        protected Galraria.Controls.Span copyright;
        protected Galraria.Controls.Span iframesrc;
        protected Galraria.Controls.Span ServerIp;
        protected Galraria.Controls.Span dv_serFos;
        protected Galraria.Controls.Span dv_serJmail;
        protected Galraria.Controls.Span dv_servernet;
        protected Galraria.Controls.Span dv_version;
        protected Galraria.Controls.Span dv_bbsName;
        protected Galraria.Controls.Span dv_postnum;
        protected Galraria.Controls.Span dv_topicnum;
        protected Galraria.Controls.Span dv_users;
        protected Galraria.Controls.Span dv_boards;
        protected Galraria.Controls.Span userbar;
        protected Galraria.Controls.Span _version;
        private string mStrPackJs;
        /// <summary>
        /// Tries to create the COM object with the given ProgID through Server.CreateObject; any
        /// exception counts as not available, and the created object is not kept.
        /// </summary>
        private bool checkboj(string obj)
        {
           try
           {
             Server.CreateObject(obj);
             return true;
           }
           catch ( Exception e)
           {  return false;
           }
        }
        /// <summary>
        /// 远程调用packjs.asp页面的页面参数串
        /// </summary>
        protected string StrPackJs
        {
            // Returns an empty string until Page_Load has built the address.
            get { if (mStrPackJs == null) mStrPackJs = string.Empty; return mStrPackJs; }
        }
        /// <summary>
        /// 是否可以挂起统计请求线程
        /// </summary>
        protected virtual bool CanInitPackJs
        {
            // Always true here; an override that returns false skips the whole packjs block in
            // Page_Load.
            get { return true; }
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The group name comes from the user's power value through UserHandler.GroupName.
            userbar.Text = "" + user.Name + "(" + Galraria.bbs.Handlers.UserHandler.GroupName(user.Power, conn) + ") | <a href=\"index.aspx\" target=\"_top\">后台首页</a> | <a href=\"../index.aspx\" target=\"_blank\">论坛首页</a> | <a href=\"admin_abandon.aspx\" target=\"_parent\">退出</a>";
            bbsname.Text = Galraria.bbs.Kernel.Property.bbsName;
            // Local_Addr is the server address that received this request.
            ServerIp.Text = Request.ServerVariables.Get("Local_Addr").ToString();
            if (checkboj("Scripting.FileSystemObject") == true)
            {
                dv_serFos.Text = "<font color=green><b>√</b></font>";
            }
            else
            {
                dv_serFos.Text = "<font color=red><b>×</b></font>";
            }
            if (checkboj("JMail.SmtpMail") == true)
            {
                dv_serJmail.Text = "<font color=green><b>√</b></font>";
            }
            else
            {
                dv_serJmail.Text = "<font color=red><b>×</b></font>";
            }
            // Prints the parts in the order Major.Minor.Revision.Build, so version 4.0.30319.42000
            // shows as 4.0.42000.30319.
            dv_servernet.Text = ".NET CLR  " + Convert.ToString(Environment.Version.Major) + "." + Convert.ToString(Environment.Version.Minor) + "." + Convert.ToString(Environment.Version.Revision) + "." + Convert.ToString(Environment.Version.Build);
            dv_version.Text = Galraria.bbs.Kernel.Property.bbsVersion;
            dv_bbsName.Text = Galraria.bbs.Kernel.Property.bbsName;
            // The four single-column selects are stacked by UNION ALL, and the result column takes
            // the first select's name, PostNum, which is why every row below is read through that
            // name.
            DataTable dr = conn.GetDataTable("(SELECT SUM(PostNum) as PostNum FROM " + Fetch.TablePrefix + "board) UNION ALL (SELECT SUM(topicnum) FROM " + Fetch.TablePrefix + "board) UNION ALL (SELECT COUNT(1) AS C1 FROM " + Fetch.TablePrefix + "user) UNION ALL (SELECT COUNT(1) AS C2 FROM " + Fetch.TablePrefix + "board)");
            // Rows are read by position: post total, topic total, user count, board count.
            dv_postnum.Text = dr.Rows[0]["PostNum"].ToString();
            dv_topicnum.Text = dr.Rows[1]["PostNum"].ToString();
            dv_users.Text = dr.Rows[2]["PostNum"].ToString();
            dv_boards.Text = dr.Rows[3]["PostNum"].ToString();
            dr.Clear();
            #region packjs.asp
            if (CanInitPackJs)
            {
                // A missing, empty or admin_top action builds the statistics string; any other
                // action leaves it empty.
                if (Request["action"] == null || String.Empty == Request["action"] || "admin_top" == Request["action"])
                {
                    mStrPackJs = string.Empty;
                    string postables = conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "user").ToString();
                    string tcount = conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "topic").ToString();
                    uint rcount = 0;
                    DataTable dttab = conn.GetDataTable("SELECT TableName FROM " + Fetch.TablePrefix + "tablelist");
                    if (dttab != null && dttab.Rows.Count > 0)
                    {
                        for (int i = 0; i < dttab.Rows.Count; i++)
                        {
                            // The reply count is the sum of row counts over every table named in
                            // tablelist; an empty or missing tablelist leaves it at 0.
                            rcount += uint.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + dttab.Rows[i]["TableName"].ToString()).ToString());
                        }
                    }
                    string onlineCount = conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "online").ToString();
                    string strbbsurl = Request.Url.ToString();
                    int findfolder = strbbsurl.IndexOf("/admin");
                    if (-1 != findfolder)
                    {
                        // Keeps the URL up to and including the slash before the first /admin, so
                        // …/bbs/admin/admin_readme.aspx becomes …/bbs/.
                        strbbsurl = strbbsurl.Remove(findfolder + 1, strbbsurl.Length - findfolder - 1);
                    }
                    // Parameters c to k carry the forum name, forum URL, user count, reply count,
                    // master email, 1 for SQL Server or 0 otherwise, version, topic count and
                    // online count; text values are URL-encoded.
                    mStrPackJs = "http://stats.example/packjs.asp?c=" + Server.UrlEncode(Galraria.bbs.Kernel.Property.bbsName) + "&d=" + Server.UrlEncode(strbbsurl) + "&e=" + postables + "&f=" + rcount + "&g=" + Server.UrlEncode(Config.Settings["masterEmail"]) + "&h=" + Convert.ToInt32(conn.Provider == Galraria.Utils.DbProviderEnum.SqlServer) + "&i=" + Server.UrlEncode(Property.bbsVersion) + "&j=" + tcount + "&k=" + onlineCount;
                }
            }
            #endregion
            Finish();
        }

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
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
