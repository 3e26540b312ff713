using System;
using Galraria.bbs.UI;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for choose_emote.
	/// </summary>
	public class choose_emote : Galraria.bbs.Kernel.Main
	{
		public choose_emote()
		{}

		private void Page_Load(object sender, System.EventArgs e)
		{
			
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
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
