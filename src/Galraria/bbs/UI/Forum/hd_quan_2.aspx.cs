/*
 * Code-behind for a page that adds no logic beyond its base page: it wires an empty load handler
 * and exposes an empty Msg string.
 */
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using System;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Forum
{
	public class hd_quan_2 : Main
	{
      
        protected string Msg = "";

        public hd_quan_2()
		{
			
		}
        private void Page_Load(object sender, EventArgs e)
        {
         
        }


        protected override void OnInit(EventArgs e)
		{
			// Subscribes Page_Load so it runs when the page raises Load.
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
	
	}
}
