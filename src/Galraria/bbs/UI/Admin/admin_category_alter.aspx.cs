/*
 * Renames or deletes forum categories picked from a dropdown. The dropdown is filled from the
 * category table in sort order only on the first request, and postbacks rely on the control's
 * posted state. Both button handlers accept only a posted id that is a signed integer, write the
 * change and then rebuild the board structure cache so the forum reflects it.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
	public class admin_category_alter : AdminMain
	{
		protected TextBox categoryname;
		protected DropDownList categories;
		protected Button alter;
		protected Button delete;

		private void AlterButton_Click(object sender, EventArgs e)
		{
			if (this.categoryname.Text.Trim() == "")
			{
				Alert("请输入名称");
			}
			// The id is checked before it goes into SQL text; "-1" is the value of the placeholder
			// entry.
			if (!Regex.IsMatch(this.Post("categories") ?? string.Empty, @"^-?\d+$")) return;
			// The category being edited is left out of the duplicate check, so saving an unchanged
			// name passes.
			string strCheckQuery = "select count(*) from " + Fetch.TablePrefix + "category where id <> " + Galraria.Utils.Text.SqlEncode(this.Post("categories")) + " and categoryname = '" + SqlEncode(categoryname.Text) + "'";
			if ((int)this.conn.GetScalar(strCheckQuery) != 0)
			{
				Alert("这个分类名称已经存在。");
			}
			this.conn.Execute("update " + Fetch.TablePrefix + "category set categoryname='" + this.SqlEncode(this.categoryname.Text) + "' where id = " + Galraria.Utils.Text.SqlEncode(this.Post("categories")));
			// The cache is rebuilt after every change so the board structure shows the new name.
			UtilityHandler.RewriteBoardStructureCacheFile(this.conn);
			Throw("操作完毕，分类名已修改成功。", null, "继续修改分类,admin_category_alter.aspx|添加版面,admin_board_add.aspx|查看论坛结构总览,admin_board_list.aspx", "admin_board_list.aspx", false);

		}
		private void DeleteButton_Click(object sender, EventArgs e)
		{
			if (!Regex.IsMatch(Post("categories") ?? string.Empty, @"^-?\d+$")) return;
			// Boards in the category are detached with RootID -1 and browserequire 8 before the
			// category row is removed, and the count of updated boards is reported in the result
			// message.
			int _boardsMoved = this.conn.Execute("update " + Fetch.TablePrefix + "board set RootID=-1, browserequire=8 where RootID=" + Galraria.Utils.Text.SqlEncode(Post("categories")));
			this.conn.Execute("delete from " + Fetch.TablePrefix + "category where id = " + Post("categories"));
			UtilityHandler.RewriteBoardStructureCacheFile(this.conn);
			Throw("分类已被删除，有" + _boardsMoved + "个版面被闲置了，您可以通过修改来设定它所属新的版面。", null, "查看论坛结构总览,admin_board_list.aspx", "admin_board_list.aspx", false);
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!this.Page.IsPostBack)
			{
				// The first entry carries "-1" so that no real category is selected by default.
				this.categories.Items.Clear();
				this.categories.Items.Add(new ListItem("选择要修改的分类", "-1"));
				string strQuery = "select categoryname, id from " + Fetch.TablePrefix + "category order by sortid asc";
				IDataReader dr = this.conn.GetReader(strQuery);
				while (dr.Read())
				{
					this.categories.Items.Add(new ListItem(dr.GetString(0), dr.GetInt32(1).ToString()));
				}
				// The reader is closed once all rows are read, before Finish runs.
				dr.Close();
			}
			this.Finish();
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent also attaches a browser confirmation prompt to the delete button, so
		/// deletion asks the user first.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			this.alter.Click += new EventHandler(this.AlterButton_Click);
			this.delete.Click += new EventHandler(this.DeleteButton_Click);
			this.delete.Attributes.Add("onclick", "return confirm('删除后此分类下的版面将不能被检索到而闲置，确定要删除吗？')");
		}

		#endregion
	}
}
