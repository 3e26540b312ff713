/*
 * Base page for circle features. Its Page_Load is attached to PreLoad, so it runs before a
 * subclass's Load handlers. When the CircleSwitch setting parses as false, it prompts with
 * CircleSwitchMessage, or a default text if that setting is empty. Otherwise it loads the user's
 * limits.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.Security;
using Galraria.Data;
using Galraria.Utils;
using Galraria;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Forum
{
    public class my_group_base : Galraria.bbs.Kernel.Main
    {
        public my_group_base()
        {
            user.InitUserLimit(0u);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            string CircleSwitch = Config.Settings["CircleSwitch"];
            // An absent or empty switch leaves circles on. bool.Parse throws on any text other
            // than true or false.
            if (CircleSwitch != null && CircleSwitch.Length > 0 && !bool.Parse(CircleSwitch))
            {
                string CircleSwitchMessage = Config.Settings["CircleSwitchMessage"];
                if (CircleSwitchMessage == null || CircleSwitchMessage.Length == 0)
                {
                    CircleSwitchMessage = "圈子功能未开放！";
                }
                Prompt(CircleSwitchMessage);
            }
            else
            {
                // new int[2] passes two zeros.
                user.GetUserLimit(new int[2]);
            }
        }

        #region

        override protected void OnInit(EventArgs e)
        {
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
            this.PreLoad += new System.EventHandler(this.Page_Load);

        }
        #endregion
    }
}
