/*
 * Deletes the class row for the classid query value on every request, then reports success with a
 * link back to the referring page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	///		admin_class_remove
	/// </summary>
	public class admin_class_remove : AdminMain
	{

		private void Page_Load(object sender, System.EventArgs e)
		{
            // classid is parsed as int, so a non-numeric value throws and nothing is deleted.
            conn.Execute("delete from "+Fetch.TablePrefix+"class where id="+int.Parse(Get("classid"))+"");
			Throw("删除成功。", null, "返回版面分类列表," + Fetch.Referrer);
		}

        #region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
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
