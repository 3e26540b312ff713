namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 财付通交易支付（交易页面的支付接口；个人管理中心只持有它）
	/// </summary>
	public class pay
	{
		public pay()
		{
		}
	}
}
