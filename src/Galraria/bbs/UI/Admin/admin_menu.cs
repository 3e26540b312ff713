/*
 * Fills the admin menu's two labels with the signed-in user's name and the admin name on every
 * request, postbacks included.
 */
namespace Galraria.bbs.UI.Admin
{
	using System;
	using Galraria.Utils;
	using Galraria.Data;
	using Galraria.Controls;

	public class admin_menu:Galraria.bbs.Kernel.AdminMain
	{
		protected Span username;
		protected Span adminname;
		private void Page_Load(object sender, System.EventArgs e)
		{
			username.Text = user.Name;
			adminname.Text  = AdminName;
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
