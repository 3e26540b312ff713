/*
 * Shows the logged-in user's friend list one page at a time and deletes checked entries on
 * postback. On load, deletions run first; then the page size is set, the total is counted, and one
 * page of friend rows joined with their user records is loaded into the DataSet for the template.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.bbs;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;

namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    ///user_friend 的摘要说明。
    /// </summary>
    public class user_friend : Main
    {
        protected DataSet list;
        protected TempPager _TplPager;
        private void GetData()
        {
            // Friend rows are filtered to the current user before the left join, so a friend with
            // no matching user row still appears, with empty user columns.
            string sql = "SELECT top " + _TplPager.Per + " f.F_id as id, f.F_friend as friendname, f.F_addtime as addtime, u.UserSex as sex, u.UserEP as experience, u.UserGroupID as power, u.LastLogin as lasttime,u.isonline as isonline FROM (SELECT * FROM " + Fetch.TablePrefix + "friend WHERE F_username = '" + Text.SqlEncode(user.Name) + "') f Left OUTER JOIN " + Fetch.TablePrefix + "user u ON f.F_friend = u.username";
            if (_TplPager.CurrentPage > 1)
            {
                // Later pages skip the newest PreviousRecords ids; for example, with Per 10 and
                // PreviousRecords 20, the query returns the next 10 ids in descending order.
                sql += " where f.F_id not in (select top " + _TplPager.PreviousRecords + " F_id from " + Fetch.TablePrefix + "friend where F_username = '" + Text.SqlEncode(user.Name) + "' order by F_id desc)";
            }
            sql += " order by f.F_id desc";
            list.Tables.Add(conn.GetDataTable(sql));
        }
        protected void SetPageIndex()
        {
            string sql = "select count(*) from " + Fetch.TablePrefix + "friend where F_username = '" + Text.SqlEncode(user.Name) + "' ";
            // The count query runs only when GetTotal returns false; Calculate must run before
            // GetData reads CurrentPage and PreviousRecords.
            if (!_TplPager.GetTotal())
            {
                _TplPager.Total = Int32.Parse(conn.GetScalar(sql).ToString());
            }
            _TplPager.Calculate();
        }
        /// <summary>
        /// 保存表单
        /// </summary>
        private void SavePost()
        {
            if (Post("chkbox") != "")
            {
                string chk = Post("chkbox");
                // The posted list is placed unquoted inside IN(...), so only a number list is
                // accepted, and the username condition limits deletion to this user's rows.
                if (!Text.IsNumberList(chk))
                {
                    Prompt("对不起，地址栏参数错误，请不要私自篡改!");
                    return;
                }
                conn.Execute("delete from " + Fetch.TablePrefix + "friend where F_id in(" + chk + ") and F_username = '" + Text.SqlEncode(user.Name) + "'");
            }
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            list = new DataSet();
            // Deletion runs before counting so the total and pages reflect the removed friends.
            SavePost();
            _TplPager = new Galraria.bbs.Kernel.TempPager();
            _TplPager._module = 0;
            // An empty FriendPer setting falls back to 10 per page.
            if (Galraria.Utils.Config.Settings["FriendPer"] != string.Empty)
            {
                _TplPager.Per = Int32.Parse(Galraria.Utils.Config.Settings["FriendPer"].ToString());
            }
            else
            {
                _TplPager.Per = 10;
            }
            SetPageIndex();
            _TplPager.Url = "user_friend.aspx?page={p}";
            _TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg5');return false;\"";
            GetData();
            _TplNav_.Add("我的好友列表", "");
            Finish();
        }
        #region Web 窗体设计器生成代码
        protected override void OnInit(EventArgs e)
        {
            // Login is required before the Load handler is wired up.
            Handlers.UtilityHandler.RequireLogin();
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
        }
        #endregion
    }
}
