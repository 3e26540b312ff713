/*
 * Loads one news record, chosen by the NewsID request value, into dtNews so the page can show it.
 * When NewsID is missing or empty, no query runs and dtNews stays null.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Forum
{
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    /// <summary>
    /// gather_view 的摘要说明。
    /// </summary>
    public class gather_view : Main
    {
        protected string NewsID;
        protected DataTable dtNews;
        #region gather_view

        public gather_view()
        {
        }

        #endregion
        private void Page_Load(object sender, System.EventArgs e)
        {
            NewsID = Request["NewsID"];
            if (NewsID != null && NewsID != "")
            {
                // int.Parse throws on a non-numeric NewsID, so only an integer is placed into the
                // SQL text; surrounding spaces are trimmed first.
                dtNews = conn.GetDataTable("Select NewsTitle, NewsFrom, NewsDate, NewsBody, NewsWriter From " + Fetch.TablePrefix +
                    "NodeDTL Where 1 = 1 And NewsID = " + int.Parse(NewsID.Trim()));
            }
        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent attaches Page_Load before the base OnInit runs.
        /// </summary>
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
