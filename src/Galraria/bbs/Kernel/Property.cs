using System;
using Galraria.Utils;

namespace Galraria.bbs.Kernel
{
	/// <summary>
	/// 论坛的基本属性
	/// </summary>
	public class Property
	{
		/// <summary>
		/// 改写后的 URL 文件名后缀
		/// </summary>
		public static string Extension
		{
			get { return ".aspx"; }
		}

		/// <summary>
		/// 当前的帖子表
		/// </summary>
		public static string CurrentPostTable
		{
			get { return Fetch.TablePrefix + "bbs1"; }
		}

		public static string bbsName
		{
			get { return Config.Settings["bbsName"]; }
		}

		public static string bbsVersion
		{
			get { return "8.2.0"; }
		}

		public static string companyName
		{
			get { return Config.Settings["companyName"]; }
		}

		public static string bbsICP
		{
			get { return Config.Settings["bbsICP"]; }
		}

		public static string AppPrefix
		{
			get { return Fetch.GetCurrentForumSystemConfigInfo().AppPrefix; }
		}

		/// <summary>
		/// 程序是否已注册授权。注册要由授权服务器核对, 这里没有授权服务器,
		/// 也没有授权码, 所以始终是未注册, 这个检查保持有效。
		/// </summary>
		public static bool IsProgramRegistered
		{
			get { return false; }
		}
	}

	/// <summary>
	/// 权限数组的长度
	/// </summary>

	/// <summary>
	/// 在线名单的权限 (pop_strategy 的下标)
	/// </summary>
	public class OnlineListLimit
	{
		/// <summary>在线统计</summary>
		public const int CanSearchOnlineUser = 5;
		/// <summary>在线列表</summary>
		public const int WhoIsOnlineLimit = 6;
	}

	public enum StrategyEnum
	{
		pop_strategy,
		mng_strategy
	}

	/// <summary>
	/// 用户组权限 (usergroups.pop_strategy) 的下标
	/// </summary>
	public enum PopStrategyEnum
	{
		AllowAccess = 0,
		AllowViewUserInfo = 1,
		AllowChangeStyle = 4,
		AllowViewOnlineList = 6,
		AllowSendMessage = 13,
		MessageSize = 14,
		FavouriteCount = 15,
		UserCustomFace = 10,
		AllowNewPk = 19,
		AllowNewDeal = 20,
		AllowNewVote = 21,
		AllowVote = 22,
		AllowNewTopic = 23,
		AllowNewReply = 24,
		AllowNewActivity = 25,
		AllowNewReward = 26,
		AllowHide = 29,
		AllowViewElite = 32,
		AllowViewAttachList = 52,
		AllowDownloadFiles = 54,
		AttachType = 61
	}

	/// <summary>
	/// 管理权限 (usergroups.mng_strategy, StrategyLength.ManagerStrategy 项, 1 允许 0 不允许) 的下标, admin_manager_strategy 以其名称为表单项
	/// </summary>
	public enum ManagerStrategyEnum
	{
		AllowDeleteTopic = 0,
		AllowDeleteReply = 1,
		AllowMoveTopic = 2,
		AllowLockTopic = 3,
		AllowTopTopic = 4,
		AllowEliteTopic = 5,
		AllowEditPost = 6,
		AllowCheckPost = 7,
		AllowViewIp = 8,
		AllowLockUser = 9,
		AllowAppraise = 10,
		AllowRecommend = 11,
		AllowManageAttach = 12,
		AllowManageAnnounce = 13
	}

	/// <summary>
	/// 版面权限 (board_role.strategy, StrategyLength.BoardStrategy 项) 的下标; Allow 开头的是开关 (1/0),
	/// 其余是数值: 发帖时能设的阅读积分与金钱上限 (board_addtopic 读第 6、7 项)
	/// </summary>
	public enum BoardStrategyEnum
	{
		AllowAccess = 0,
		AllowNewTopic = 1,
		AllowNewReply = 2,
		AllowNewVote = 3,
		AllowQuote = 4,
		AllowUpload = 5,
		BrowseRequireLimit = 6,
		BrowseMoneyLimit = 7,
		AllowHide = 8,
		AllowCode = 9,
		AllowFlash = 10,
		AllowMedia = 11,
		AllowElite = 12,
		AllowVote = 13
	}

	/// <summary>
	/// 短消息所在的信箱
	/// </summary>
	public enum MessageStatus
	{
		InBox = 0,
		OutBox = 1,
		Draft = 2,
		RecycleBox = 3
	}

	/// <summary>
	/// 计算扩展积分的动作, 每个动作在 exp_strategy 中占 12 项
	/// </summary>
	public enum Action
	{
		Login = 0,
		Regist = 1,
		NewTopic = 2,
		NewReply = 3,
		Elite = 4,
		Top = 5,
		DeleteTopic = 6,
		DeleteReply = 7,
		Vote = 8,
		Search = 9,
		Download = 10
	}

	/// <summary>
	/// 编辑器的用途
	/// </summary>
	public enum EditorModeEnum
	{
		NewTopic,
		NewVote,
		NewReply,
		ModifyReply,
		NewGroupTopic,
		NewGroupReply,
		ModifyGroupTopic,
		ModifyGroupReply
	}
}

namespace Galraria.bbs
{
	/// <summary>
	/// 版面管理权限 (pop_strategy 的下标)
	/// </summary>
	public enum Limits
	{
		删除主题 = 36,
		删除回帖 = 37,
		转移主题 = 38,
		移动帖子 = 38,
		锁定主题 = 39,
		置顶帖子 = 40
	}

	/// <summary>
	/// 日志的类型 (log.l_type)
	/// </summary>
	public enum WriteLogType
	{
		管理 = 1,
		删除 = 2,
		拒绝 = 6
	}
	/// <summary>
	/// 附件的文件类型 (upfile.F_FileType), All 为不限
	/// </summary>
	public enum FileType
	{
		All = -1,
		Other = 0,
		Pic = 1,
		Picture = Pic,
		Flash = 2,
		Office = 3,
		RAR = 4,
		ZIP = 5,
		ARJ = 6
	}

	/// <summary>
	/// 附件列表的排序列
	/// </summary>
	public enum ColumnType
	{
		ID,
		downs,
		attachsize,
		uploadtime
	}

	public enum SortType
	{
		asc,
		ASC = asc,
		desc
	}
}
