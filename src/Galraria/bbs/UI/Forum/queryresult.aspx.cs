/*
 * Shows the payment result text stored on the protrade row whose id comes from the NBID query
 * value. When no row matches, it shows a fixed not-found message instead.
 */
using Galraria.bbs.Kernel;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.UI;

namespace Galraria.bbs.UI.Forum
{
	public class queryresult : Main
	{
		private string mNBID;

        /// <summary>
        /// Reads NBID once and caches it, falling back to "0" when the key is absent. Page_Load
        /// then runs it through int.Parse, which throws on non-numeric text.
        /// </summary>
        protected string NBID
        {
            get
            {
                if(mNBID==null)
                    mNBID=Request.QueryString["NBID"]!=null?Request.QueryString["NBID"].ToString():"0";
                return mNBID;
            }
        }



        public string PayResult;

		private void Page_Load(object sender, System.EventArgs e)
		{
            DataTable dt=conn.GetDataTable("select PayResultStr from  "+Galraria.Utils.Fetch.TablePrefix+"protrade where id="+int.Parse(NBID));
            if(dt.Rows.Count>0)
            {
                this.PayResult=dt.Rows[0]["PayResultStr"].ToString();
            }
            else
                this.PayResult="错误的参数，没有找到你要找的内容。";
                
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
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
