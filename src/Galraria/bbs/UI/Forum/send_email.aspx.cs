/*
 * Emails an invitation code. When act=send, Page_Load checks that the code in the query string is
 * one of the user's invite codes. SetMail then copies the posted fields into the four fields, and
 * SendRandomPasswordToEmail sends them as HTML mail through the configured SMTP server and marks
 * the code as sent. The page title is set and Finish is called on every request.
 */
using System;
using System.Data.SqlClient;
using System.Text;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.Utils;


namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	///发送邀请码页面
	/// </summary>
	public class send_email : Main
	{
		
		#region Parameters controller
		protected  string _content;
		protected  string _subject;
		protected  string _fromAddr;
		protected  string _toAddr;
		#endregion

		/// <summary>
		/// The SMTP login uses the service account name and password from config, passed as CDO
		/// fields. If Send throws, the code is not marked as sent and no success prompt is shown.
		/// </summary>
		private void SendRandomPasswordToEmail(string strContent, string subject, string fromAddr, string ToAddr)
		{
			System.Web.Mail.MailMessage objMessage = new System.Web.Mail.MailMessage();
			objMessage.From = fromAddr;
			objMessage.To = ToAddr;

			
			objMessage.Subject = subject;
			objMessage.Body = strContent;
			objMessage.BodyFormat = System.Web.Mail.MailFormat.Html;
			objMessage.BodyEncoding = System.Text.Encoding.GetEncoding("gb2312");
			objMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1"); 
			objMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", config["ServiceMail"]); 
			objMessage.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", config["PasswordOfServiceMail"]); 
			System.Web.Mail.SmtpMail.SmtpServer = config["SmtpServerAddress"];
			System.Web.Mail.SmtpMail.Send(objMessage);
			InviteCode.SetSend(conn,Text.SqlEncode(Get("Code").ToString()));
			Prompt("发送邀请码成功","系统提示","返回控制面版,user_edit.aspx","",false);
		}
		private void SetMail()
		{
			// A blank sender or recipient address triggers a prompt asking for it.
			if(Post("From").Trim() =="")
				Prompt("请输入发送人地址");
			if(Post("To").Trim() =="")
				Prompt("请输入接收者地址");
			
			// A blank subject or body becomes the empty string; otherwise the posted value is kept
			// untrimmed.
			if(Post("subject").Trim() =="")
				_subject = "";
			else
				_subject = Post("subject");
			if(Post("Content").Trim() =="")
				_content = "";
			else
				_content =Post("Content");

			_fromAddr = Post("From");
			_toAddr = Post("To");
		}
		private void Page_Load(object sender, System.EventArgs e)
		{

			if(Get("act")=="send")
			{
				// The code is SQL-encoded because it sits in quotes inside a DataTable Select
				// filter expression.
				if(InviteCode.GetCode(conn,user.UserID).Select("code='"+Text.SqlEncode(Get("Code"))+"'").Length==0)
					Prompt("该邀请码不存在或已被使用!");
				SetMail();
				SendRandomPasswordToEmail(_content,_subject,_fromAddr,_toAddr);
			}


				_TplHeader_.HtmlTitle="发送邀请码";
				Finish();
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
