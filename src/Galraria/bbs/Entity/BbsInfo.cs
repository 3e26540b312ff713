/*
 * Declares three empty classes; BbsInfo inherits BbsInfoBase, while BbsInfoList stands alone.
 */
namespace Galraria.bbs.Entity
{
	public class BbsInfoBase
	{
		public BbsInfoBase(){}
	}

	public class BbsInfo : BbsInfoBase
	{
		public BbsInfo(){}
	}

	public class BbsInfoList
	{
		public BbsInfoList(){}
	}
}
