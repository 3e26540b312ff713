/*
 * Deletes old private messages and shows message counts. On postback SavePost builds a delete from
 * the chosen age and kind, runs it, clears the "NewMessageRecipients" cache if any row went and
 * shows how many were deleted. Every request then shows how many messages were deleted by both
 * sides, how many are read and the total.
 */
namespace Galraria.bbs.UI.Admin
{
	using System;
	using System.Data.SqlClient;
	using Galraria.Controls;
	using Galraria.Utils;
	using Galraria.Data;
	using System.Web.UI.WebControls;

	public class admin_message : Galraria.bbs.Kernel.AdminMain
	{
		protected Galraria.Controls.Span predel;
		protected Galraria.Controls.Span read;
		protected Galraria.Controls.Span total;
		protected Galraria.Controls.Span result;
		protected System.Web.UI.WebControls.DropDownList items;
		protected System.Web.UI.WebControls.DropDownList days;
		
		private void SavePost()
		{
			// Only messages older than the chosen days are deleted: with days 30, a message sent
			// 31 days ago is removed and one sent 30 days ago stays.
			string sql="delete from "+Fetch.TablePrefix+"message where "+conn.DbDateDiff("d","sendtime",conn.DbDateFunc)+">"+int.Parse(days.SelectedItem.Value);

			// "2" deletes read, sent messages; "3" adds no condition, so every message past the
			// age goes; "1" and any other value delete sent messages that both sender and
			// recipient have deleted.
			switch (items.SelectedItem.Value)
            {
				case "2":
					sql+=" and flag<>0 and issend=1";
					break;
				case "3":
					break;
				case "1":
				default:
					sql+=" and dels<>0 and delR<>0 and issend=1";
					break;
            }
			int recPreDel=conn.Execute(sql);
			// The cache is only cleared when rows were actually removed.
			if(recPreDel>0)
			{
				Caching.Remove("NewMessageRecipients");
			}
			result.Text = "操作完成，"+recPreDel+"条短信被删除。";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(IsPostBack==true)
			{
				SavePost();
			}
			// The counts run after SavePost, so on a postback they already show the result of the
			// delete.
			string sql="select count(*) from "+Fetch.TablePrefix+"message where delS<>0 and delR<>0";
			predel.Text=conn.GetScalar(sql).ToString();

			sql="select count(*) from "+Fetch.TablePrefix+"message where flag<>0";
			read.Text=conn.GetScalar(sql).ToString();

			sql="select count(*) from "+Fetch.TablePrefix+"message";
			total.Text=conn.GetScalar(sql).ToString();
			Finish();
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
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
