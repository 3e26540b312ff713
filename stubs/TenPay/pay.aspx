<%@ Page Language="C#" EnableSessionState="false" %>
<%--
	Stand-in for the TenPay (财付通) payment gateway, a billing service that cannot be had here.
	serve.sh serves this folder at /tenpay/; the forum reaches it through its TenPay_PayGateUrl setting (web/Web.config).
	It takes the payment request that trade.aspx?s=4 sends and returns the buyer to the request's mch_returl with the
	result "not paid" (status 1: trade created, the buyer has not paid), signed as the forum signs its request: the MD5 of
	the parameters followed by "&key=" and the merchant's key (here the key the request carries). It never answers "paid".
--%>
<script runat="server">
	protected void Page_Load(object sender, EventArgs e)
	{
		string returl = Request.QueryString["mch_returl"];
		if (string.IsNullOrEmpty(returl))
		{
			Response.Write("错误的参数：mch_returl");
			return;
		}
		string result = "cmdno=" + Request.QueryString["cmdno"] + "&status=1&cft_tid=" + Request.QueryString["chnid"] + DateTime.Now.ToString("yyyyMMddHHmmssfff") + "&pay_cftid=&mch_name=";
		string name = Request.QueryString["mch_name"];
		byte[] hash = System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(result + name + "&key=" + Request.QueryString["key"]));
		string sign = BitConverter.ToString(hash).Replace("-", "").ToLower();
		Response.Redirect(returl + "?" + result + HttpUtility.UrlEncode(name) + "&sign=" + sign);
	}
</script>
