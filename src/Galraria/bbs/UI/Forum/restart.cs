/*
 * Reopens the forum by setting the ServiceDown config value back to False. Without a "start"
 * request value, it only prompts when the forum is already open. With one, it checks the posted
 * admin name and password before resetting the setting and showing a success link to the index
 * page.
 */
using System;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// restart 的摘要说明。
	/// </summary>
	public class restart : Main
	{	
		// 论坛关闭时也要能打开本页 (不检查 ServiceDown, 同提示页)
		public restart() : base(TemplateContentHolder)
		{
		}

		protected string adminname;
		
		protected string adminpass ;
		
		/// <summary>
		/// 检验是否有权限开启论坛
		/// </summary>
		private void CheckPost()
		{
			if (isCheckVerifyCode)
			{
				CheckVerifyCode();
			}
			// 初始化验证
			if (adminname == string.Empty||adminpass == string.Empty)
			{
				Alert("请输入管理名和密码");
			}
			string adminsql;
			// Fetches the stored password of the admin row whose adduser matches the posted name,
			// which passes through SqlEncode first.
			adminsql="select password from "+Fetch.TablePrefix+"admin where adduser='"+SqlEncode(adminname)+"'";
			string username = Convert.ToString(conn.GetScalar(adminsql));
			// The stored value is compared with Text.MD5 of the posted password, so the table must
			// hold hashes in that form.
			if (username != Text.MD5(adminpass))
			{
				Alert("管理名或密码不正确，请重新输入。");
			}
		}
		
		/// <summary>
		/// CheckPost runs before ResetConfig so that ServiceDown is cleared only after the
		/// credential checks.
		/// </summary>
		private void SavePost()
		{
			// 检验权限
			CheckPost();
			
			// 保存设置
			UtilityHandler.ResetConfig("ServiceDown", "False", System.Xml.XmlNodeType.Text);
		
			// 成功提示
			UtilityHandler.Prompt("操作成功，论坛已被开启。", null, "返回论坛首页," + UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), UtilityHandler.Rewrite("index.aspx", "index" + Property.Extension), false, "");
		}

		private void Page_Load(object sender, EventArgs e)
		{
			if (Request["start"] == null)
			{
				// 当论坛开启时，提示
				if (!bool.Parse(config["ServiceDown"]))
				{
					UtilityHandler.Prompt("论坛现在没有被关闭，不必重新开启。<br />请记住本页地址，当被关闭时，请使用本页重新开启论坛。");
				}
			}
			else
			{
				// 取提交量
				adminname = Request["adminname"] == null ? "" : Request["adminname"];
				// Missing fields become empty strings, which CheckPost rejects.
				adminpass = Request["adminpass"] == null ? "" : Request["adminpass"];
				// 重新开启论坛
				SavePost();
			}
			// 完成页面
			Finish();
		}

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
	}
}
