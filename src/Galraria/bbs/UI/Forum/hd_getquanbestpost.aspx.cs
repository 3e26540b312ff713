/*
 * Lists group topics joined to their groups, 25 per page, optionally limited to one group id taken
 * from the query string, and leaves that page of rows in activedata for the page markup. Page_Load
 * builds the pager and counts matching rows only when the pager has no total yet. It then pages by
 * skipping the topic ids that earlier pages would hold.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Kernel;
using System.Data.SqlClient;
using Galraria.Web;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
    public class hd_getquanbestpost : Galraria.bbs.Kernel.Main
    {
        protected Galraria.bbs.Kernel.TempPager _TplPager;
        private string _action;
        /// <summary>
        /// Holds the current page of joined group and topic rows; stays null until Page_Load runs.
        /// </summary>
        public DataTable activedata = null;
        public hd_getquanbestpost()
        {
        }
        public string action
        {
            get
            {
                if (_action == null)
                {
                    // Read once per request and cached; later reads return the stored value.
                    _action = Galraria.Utils.Fetch.Get("action");
                }
                return _action;
            }
        }

        void Page_Load(object sender, EventArgs e)
        {
            _TplPager = new TempPager();
            _TplPager.Url = "hd_getquanbestpost.aspx?action=null&page={p}";
            _TplPager.Per			= 25;
            string sqlstr = "";
            #region sortid
            if(string.Empty!=Fetch.Get("groupid"))
            {
                _TplPager.Url = _TplPager.Url +"&groupid="+Fetch.Get("groupid");
                // int.Parse throws on a non-numeric groupid, so the SQL filter only ever receives
                // a number; the same value is also appended to the pager URL so page links keep
                // the filter.
                sqlstr = " and a.id=" + int.Parse(Fetch.Get("groupid"));
            }
            #endregion
            if (!_TplPager.GetTotal())
            {
                _TplPager.Total =
                    (int)(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name  as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + sqlstr));
            }
            _TplPager.Calculate();
            string sql;
            sql = "select top " + this._TplPager.Per +
            " b.isgoodpost, b.Title,b.topicid, a.id,a.GroupName,a.AppUserName,AppDate,stats,TopicNum,PostUserName from " + Fetch.TablePrefix + "group_Name  as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + sqlstr;
            if (this._TplPager.CurrentPage > 1)
            {
                // Skips rows of earlier pages: on page 3 with 25 per page, the subquery takes the
                // first 50 topic ids in the same id, topicid order as the outer query, and the
                // outer top 25 then starts at the 51st row.
                sql = sql + " and b.topicid not in (" +
                    "select top " + this._TplPager.Per * (this._TplPager.CurrentPage - 1) + 
                    " b.topicid from " + Fetch.TablePrefix + "group_Name as a," 
                    + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " 
                    + sqlstr +" order by a.id asc, b.topicid asc) ";
            }
            sql = sql +" order by a.id, b.topicid";
            activedata = Connection.Current.GetDataTable(sql);
           
        }

        #region Web 窗体设计器生成的代码
        protected override void OnInit(EventArgs e)
        {
            this.Load += new System.EventHandler(this.Page_Load);
            base.OnInit(e);
        }
        #endregion
    }
}
