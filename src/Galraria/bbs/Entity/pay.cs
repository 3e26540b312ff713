/*
 * Reads the payment gateway's return parameters from the current request's query string into
 * public fields. It rebuilds the signed parameter string, checks it against the request's MD5
 * signature, and maps a trade status code to its description.
 */
using System;
using System.Web;
using Galraria.Utils;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 财付通支付结果：支付网关返回到 tradesuccess.aspx 的参数
	/// </summary>
	public class pay
	{
		/// <summary>
		/// 交易状态
		/// </summary>
		public string status;
		/// <summary>
		/// 财付通交易号
		/// </summary>
		public string cft_tid;
		/// <summary>
		/// 买家财付通帐号
		/// </summary>
		public string pay_cftid;
		/// <summary>
		/// 商品名称：交易编号_商品名称
		/// </summary>
		public string mch_name;
		/// <summary>
		/// 交易编号
		/// </summary>
		public string mch_vno;

		/// <summary>
		/// 从返回地址取支付结果，并以论坛的财付通密钥校验签名（签名的做法同 trade.aspx）
		/// </summary>
		/// <param name="PayValue">参与签名的参数串</param>
		/// <returns>签名正确时为 true</returns>
		public bool GetPayValueFromUrl(out string PayValue)
		{
			HttpRequest request = HttpContext.Current.Request;
			status = request.QueryString["status"];
			cft_tid = request.QueryString["cft_tid"];
			pay_cftid = request.QueryString["pay_cftid"];
			mch_name = request.QueryString["mch_name"];
			// The signed string uses a fixed parameter order. cmdno is signed but not stored, and
			// an absent parameter adds nothing to the concatenation.
			PayValue = "cmdno=" + request.QueryString["cmdno"] + "&status=" + status + "&cft_tid=" + cft_tid + "&pay_cftid=" + pay_cftid + "&mch_name=" + mch_name;
			string sign = request.QueryString["sign"];
			// A missing sign fails. Otherwise it must equal, ignoring case, the MD5 of PayValue
			// followed by "&key=" and the futongkey setting.
			return sign != null && string.Equals(sign, Text.MD5(PayValue + "&key=" + Config.Settings["futongkey"]), StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// 交易状态的说明，未知的状态为空
		/// </summary>
		public string GetmText(string status)
		{
			// Codes are compared as exact text, so "03", "11" or null fall to the default and give
			// an empty string.
			switch (status)
			{
				case "1": return "交易创建，买家未付款";
				case "2": return "收货地址填写完毕，买家未付款";
				case "3": return "买家付款成功";
				case "4": return "卖家发货成功";
				case "5": return "买家收货确认，交易成功";
				case "6": return "交易关闭，未完成超时关闭";
				case "7": return "修改交易价格成功";
				case "8": return "买家发起退款";
				case "9": return "退款成功";
				case "10": return "退款关闭";
				default: return string.Empty;
			}
		}
	}
}
