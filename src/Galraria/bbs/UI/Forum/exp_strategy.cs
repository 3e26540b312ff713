/*
 * Shows the credit strategy page to a logged-in user. OnInit requires login before wiring up
 * Page_Load. Page_Load calls GetData, which fills exps with the strategy text of the user's role
 * and extentstr with one table cell per extended credit row. It then adds a navigation entry and
 * calls Finish.
 */
using System;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    using System.Web;
    using System.Web.Caching;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;


    /// <summary>
    /// Summary description for exp_strategy.
    /// </summary>
    public class exp_strategy : Main
    {
        protected System.Web.UI.WebControls.Repeater list;
        protected System.Web.UI.HtmlControls.HtmlForm exp_s;
        protected string exps;//经验标准
        protected string extentstr;

        private void RepeatExExp()
        {
            list.DataSource = UserHandler.ExtExps;
            list.DataBind();
        }
        private string GetExp()
        {
            // The role is looked up from both the role id and the experience value, over the
            // page's shared connection.
            Role role = UserHandler.GetRole(user.RoleId, user.Experience, conn);
            string tmpExp = "";
            // When no role matches, the strategy stays an empty string.
            if (role != null)
            {
                tmpExp = role.ExpStrategy;
            }
            return tmpExp;
        }



        private void GetData()
        {
            exps = GetExp();
            extentstr = "";
            // Each row of UserHandler.ExtExps adds exactly one cell, so the cell count equals the
            // row count.
            for (int i = 0; i < UserHandler.ExtExps.Rows.Count; i++)
            {
                // bool.Parse throws unless the Enabled value converts to the text True or False,
                // in any letter case.
                if (bool.Parse(UserHandler.ExtExps.Rows[i]["Enabled"].ToString()))
                {
                    extentstr += "<td> " + UserHandler.ExtExps.Rows[i]["Name"].ToString() + "</td>";
                }
                else
                {
                    // Disabled rows show the Field value in grey instead of the Name value.
                    extentstr += "<td><font color='#888888'>" + UserHandler.ExtExps.Rows[i]["Field"].ToString() + "</font></td>";
                }
            }


        }


        private void Page_Load(object sender, System.EventArgs e)
        {
            GetData();
            _TplNav_.Add("查看积分策略", "");
            Finish();

        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
        {
            // Called before InitializeComponent attaches Page_Load.
            UtilityHandler.RequireLogin();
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
