/*
 * Serves the forum help page. Page_Load records the visitor's status, prepares the level table,
 * board name and version, and adds a navigation entry. It then reads the numeric content parameter
 * before calling Finish. The protected query methods read the help table and always filter on
 * H_Type=0. Top-level categories have H_ParentID=0 and entries under them have a non-zero parent.
 * GetAllHelp returns one page of those entries, ten at a time, newest id first.
 */
using System;
using System.Text;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using System.Data;

namespace Galraria.bbs.UI.Forum
{
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    /// <summary>
    /// Summary description for help.
    /// </summary>
    public class help : Main
    {
        protected int Content { get { return content; } }
        /// <summary>
        /// Stays 0 whenever the content parameter is missing or not numeric.
        /// </summary>
        protected int content = 0;
        protected string showlevelsstr;
        protected string bbsnamestr;
        protected string bbsversionstr;
        protected TempPager _TplPager;
        private void Page_Load(object sender, System.EventArgs e)
        {
            OnlineHandler.TraceUserStatus(user, "浏览论坛帮助", -1, conn);
            showlevelsstr = ShowLevels();
            bbsnamestr = Property.bbsName;
            bbsversionstr = Property.bbsVersion.ToString();
            _TplNav_.Add("论坛使用帮助", "");
           // Any non-empty content value passes this test; only a numeric one is then used.
           if( Get("content")!=""||Get("content")!=string.Empty)
           {
               if (IsNumeric(Get("content")))
               {
                   content = int.Parse(Get("content").ToString());
               }
               else
               {
                   content = 0;
               }
           }
           else
               content = 0;
            Finish();

        }
        private string ShowLevels()
        {

            string[] levels = config["UserLevelName"].Split('|');
            // Step between levels is ten points for each level short of twenty, but never below
            // 75. Five levels give 150; thirteen or more give 75.
            float num = Math.Max((20 - levels.Length) * 10, 75);
            StringBuilder str = new StringBuilder();
            for (int i = 0; i < levels.Length; i++)
            {
                // Level i needs num*i*i points, so with five levels the thresholds are 0, 150,
                // 600, 1350 and 2400.
                str.Append("　　　" + levels[i] + " :　" + (num * i * i) + " 点<br />");
            }
            return str.ToString();
        }


        protected DataTable GetFirstClass()
        {
            string strSql ="select * from " + Fetch.TablePrefix + "help where H_ParentID=0 and H_Type=0";
            return conn.GetDataTable(strSql);

        }

        protected void SetPageIndex()
        {

            string sql = "select count(*) from " + Fetch.TablePrefix + "help where H_ParentID<>0 and H_Type=0";
            // The count query runs only when GetTotal returns false; Calculate runs either way.
            if (!_TplPager.GetTotal())
                _TplPager.Total = int.Parse(conn.GetScalar(sql).ToString());
            _TplPager.Calculate();
        }
        protected DataRowCollection GetAllHelp()
        {

            _TplPager = new TempPager();
            _TplPager._module = 0;
            _TplPager.Per = 10;
            // Must run before the SQL below is built, because that SQL reads CurrentPage and
            // PreviousRecords from the pager.
            SetPageIndex();
            _TplPager.Url = "help.aspx?page={p}";
            // Inserted into page links so a click loads the page through ajaxpage and the normal
            // navigation is cancelled.
            _TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg7');return false;\"";
            string strSql;
            strSql = "select top " + _TplPager.Per + " * from " + Fetch.TablePrefix + "help where H_ParentID<>0 and  H_Type=0";
            if (_TplPager.CurrentPage > 1)
            {
                // Later pages skip the first PreviousRecords ids in the same descending order,
                // then take the next Per rows.
                strSql += " and h_id not in( select top " + _TplPager.PreviousRecords + " h_id from " + Fetch.TablePrefix + "help where H_ParentID<>0 and H_Type=0 order by h_id desc)";
            }
            strSql = strSql + " order by h_id desc";
            DataTable dt = conn.GetDataTable(strSql);
            return dt.Rows;
        }
        protected DataTable GetHelpContent(int id)
        {
            // Returns the rows whose parent is the given id, that is, the entries of one category.
            string strSql = "select * from " + Fetch.TablePrefix + "help where H_ParentID=" + id.ToString()+" and H_Type=0";
            return conn.GetDataTable(strSql);
        }
        protected DataTable GetContent(int id)
        {
            // Only the H_Content column is fetched.
            string strSql = "select H_Content from " + Fetch.TablePrefix + "help where H_ID=" + id.ToString() + " and H_Type=0";
            DataTable dt = conn.GetDataTable(strSql);
            return dt;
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
