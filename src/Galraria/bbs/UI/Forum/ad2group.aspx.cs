/*
 * Serves the page for applying for a group. The constructor prepares the user's limits, and OnInit
 * requires a login before it hooks up Page_Load. Page_Load builds the navigation and checks a
 * limit setting. It then loads the group types for the template and, depending on the Action query
 * value, either creates a group or adds the current user to one.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;
using Galraria.bbs.UI.Forum;

namespace Galraria.bbs.UI.Forum
{
    public class ad2group : Main
    {
        protected DataTable mGetGroupType;


        protected string Msg = "";

        public ad2group()
        {
            this.user.InitUserLimit(0);
        }
        private void Page_Load(object sender, EventArgs e)
        {
            _TplNav_.Add("个性圈子", "quan.aspx");
            _TplNav_.Add("申请圈子", "");

            int[] mlimits = new int[2];
            this.user.GetUserLimit(mlimits);
            // Group creation counts as allowed only when GetUserLimitValue(0, 53) returns exactly
            // "1"; any other value, including an empty one, calls Prompt.
            string s = this.user.GetUserLimitValue(0, 53);
           
            if (s != "1")
            {
                UtilityHandler.Prompt("当前设置不允许创建圈子。");
            }

            group mGroup = new group();

            mGetGroupType = mGroup.GetGroupType(conn);

            // Action is matched case-sensitively, so only "NewGroup" and "AddGroupMe" trigger
            // work; a missing or different value just renders the page with the group types.
            string Action = (string)base.Request.QueryString["Action"];

            if (Action == "NewGroup")
            {

                mGroup.NewGroup(conn);


            }
            else if (Action == "AddGroupMe")
            {
                UtilityHandler.RequireLogin();
                // The current user's name goes through SqlEncode before AddToGroup receives it.
                mGroup.AddToGroup(conn,Utils.Text.SqlEncode(base.user.Name));
            }

        }
        protected override void OnInit(EventArgs e)
        {
            UtilityHandler.RequireLogin();
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }
    }
}
