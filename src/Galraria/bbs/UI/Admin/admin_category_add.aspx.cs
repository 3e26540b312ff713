/*
 * Adds a forum category on postback. It rejects an empty name or a duplicate name, then inserts
 * the new category with the next sort position and shows a result page with follow-up links.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
	public class admin_category_add : AdminMain
	{
		protected TextBox categoryname;

		private void SavePost()
		{

			
			if (categoryname.Text.Trim() == string.Empty)
			{
				Alert("请输入名称");
			}
			string strCheckQuery = "select count(*) from " + Fetch.TablePrefix + "category where categoryname = '" + SqlEncode(categoryname.Text) + "'";
			// The name is compared exactly as typed, while the empty check above trims it.
			if ((int)this.conn.GetScalar(strCheckQuery) != 0)
			{
				Alert("这个分类名称已经存在。");
			}
			object o = this.conn.GetScalar("select max(sortid) from " + Fetch.TablePrefix + "category");
			// New categories go last; for example, a maximum sortid of 4 gives 5, and a
			// non-numeric maximum, as from an empty table, gives 1.
			int isortid = this.IsNumeric(o) ? (int)o + 1 : 1;
			this.conn.Execute("insert into " + Fetch.TablePrefix + "category (categoryname, sortid) values ('" + this.SqlEncode(this.categoryname.Text) + "', " + isortid + ")");
			// Each follow-up link is written as "label,url", and the links are separated by "|".
			Throw("新分类已添加成功。", null, "继续添加分类,admin_category_add.aspx|添加版面,admin_board_add.aspx|查看论坛结构总览,admin_board_list.aspx", "admin_board_list.aspx", false);
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (this.IsPostBack) SavePost();
			this.Finish();
		}
		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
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
