/*
 * Handles the payment return. It reads the result from the URL through pay, checks that the status
 * is numeric and maps to text, and then updates the protrade row. The trade id comes from the part
 * of mch_name before the first underscore, matching the "id_name" form trade builds. A failed
 * update is appended to paylog.log.
 */
using System;
using System.IO;
using System.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
	public class tradesuccess : Main
	{
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			_TplHeader_.Visible=false;
			_TplFooter_.Visible=false;
			string	PayValue="";
			pay objpay=new pay();
			// When no pay values can be read from the URL, the page does nothing.
			if(objpay.GetPayValueFromUrl(out PayValue))
			{
				if(!Galraria.Utils.RegExp.IsUnsNumeric(objpay.status))
				{
					this.Prompt("错误的参数。 请联系管理员。");
				}

				string UnPayResultText=objpay.GetmText(objpay.status);
				if ( string.Empty == UnPayResultText )
				{
					this.Prompt("错误的参数。");
					return;
				}
				try
				{
					// mch_name is "protradeid_productname", so element 0 is the trade id.
					objpay.mch_vno=objpay.mch_name.Split('_')[0];
					// 支付结果处理
					conn.ExecuteNonQuery("update "+Galraria.Utils.Fetch.TablePrefix+"protrade set cft_tid=@cft_tid,pay_cftid=@pay_cftid,trastat="+int.Parse(objpay.status)+", PayResultStr=@PayResultStr where protradeid=@protradeid",
						new IDbDataParameter[] { MakeParameter("@cft_tid", objpay.cft_tid), MakeParameter("@pay_cftid", objpay.pay_cftid), MakeParameter("@PayResultStr", UnPayResultText), MakeParameter("@protradeid", objpay.mch_vno) });
				}
				catch(Exception ex)
				{
					// Opened in append mode, so each failure adds to the log.
					StreamWriter sr = new StreamWriter(Server.MapPath("./paylog.log"),true);
					sr.WriteLine("请求字参数："+Request.QueryString.ToString());
					sr.WriteLine("\r\n");
					sr.WriteLine("调用失败。"+ex.ToString());
					sr.WriteLine("\r\n");
					sr.Close();
					this.Prompt("调用失败。");
				}
			}
		}

		private IDbDataParameter MakeParameter(string name, object value)
		{
			IDbDataParameter par = conn.CreateParameter();
			par.ParameterName = name;
			par.Value = null == value ? (object)string.Empty : value;
			return par;
		}

		#region Web 窗体设计器生成的代码

		/// <summary>
		/// Unlike the other trade pages, no login is required here.
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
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
