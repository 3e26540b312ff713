/*
 * Declares a user control whose protected image and span fields are left for markup or derived
 * code to fill. Its only runtime behavior is hooking an empty Page_Load to the Load event during
 * OnInit.
 */
using System;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.Controls;
using Galraria.bbs.Handlers;
using System.Data.Common;


namespace Galraria.DotNet
{
    using System.Web.UI;
    using System.Web.UI.WebControls;
    public class leftmsgbar : UserControl
    {
        protected User user;
        protected Img face;
        protected Span _logins,_topics,_replie,_deletes,_role,_boxmsg,_experience,_joinTime,_money,_strPower;
        public leftmsgbar()
        {


            new User();

        }


        private void Page_Load(object sender, System.EventArgs e)
        {
        }
        #region 通用事件方法
		
        override protected void OnInit(System.EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            //
            InitializeComponent();
            base.OnInit(e);
        }
			
        /// <summary>
        /// Runs from OnInit, so Page_Load is already subscribed before the control reaches its Load
        /// phase.
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(Page_Load);
        }
        #endregion
        
    }
}
