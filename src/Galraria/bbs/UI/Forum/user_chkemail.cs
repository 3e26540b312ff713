/*
 * When option is "email", writes one span with an ok or error icon: the address must be non-blank,
 * pass the e-mail pattern and not match any stored UserEmail. Any other option writes nothing.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	///		user_chkemail 的摘要说明。
	/// </summary>
	public class user_chkemail : Utils.Origin
	{
		/// <summary>
		/// Icon paths follow the current template name, read when the page object is built.
		/// </summary>
		string strPathok="templates/" +Galraria.Utils.Fetch.CurrentTemplateName +"/images/note_ok.gif";	
		string strPatherr="templates/" +Galraria.Utils.Fetch.CurrentTemplateName +"/images/note_error.gif";	
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			if(Get("option")=="email")
			{
				if(Get("email")!=null && Get("email").Trim()!="")
				{
					if (Galraria.Utils.RegExp.IsEmail(Get("email"))==false)
					{
						Response.Write("<span><img src=\"" +strPatherr+ "\"/>&nbsp;您输入的电子邮件不正确</span>");
						return;
					};
					string strSql=("select count(*) from "  + Galraria.Utils.Fetch.TablePrefix + "user where UserEmail='" + Galraria.Utils.Text.SqlEncode(Get("email"))  + "'");
					// Any nonzero count means the address is taken. The connection is closed right
					// after the count is read, before any output is written.
					int userCount = (int) conn.GetScalar(strSql);
					conn.Close();
					if(userCount!=0)
					{
						Response.Write("<span><img src=\"" +strPatherr+ "\"/>&nbsp;这个电子邮件已被使用,请换一个</span>");
						return;
					}
					Response.Write("<span><img src=\"" +strPathok+ "\"/>&nbsp;通过验证,可以使用</span>");
					return;
				}
				else
				{
					// Reached for a missing or whitespace-only address.
					Response.Write("<span><img src=\"" +strPatherr+ "\"/>&nbsp;请正确填写E-mail</span>");
				}
			}
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(System.EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// Page_Load is attached in InitializeComponent before base.OnInit runs.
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
