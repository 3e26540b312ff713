namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// DateTimeManger.DateDiff 的计算方式
	/// </summary>
	public enum DateInterval
	{
		Second,
		Minute,
		Hour,
		Day,
		Week,
		Month,
		Quarter,
		Year
	}
}
