using System;
using System.Text.RegularExpressions;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 广告方案 (fsetting / board_ads 的 setting, 各项以 &lt;&gt; 分隔)
	/// </summary>
	public class AdsSetting
	{
		internal uint mSettingId;
		internal string mAdsName;
		internal string mDescription;
		private string[] mItems = new string[0];

		/// <summary>
		/// 解析 setting 字段
		/// </summary>
		public static void SetAdsSetting(AdsSetting setting, string text)
		{
			setting.mItems = Regex.Split(text == null ? string.Empty : text, "<>");
		}

		private string Item(int index)
		{
			return index < mItems.Length ? mItems[index] : string.Empty;
		}

		/// <summary>
		/// 是否开启帖子内的随机广告 (第 16 项)
		/// </summary>
		public bool IsEnableRand
		{
			get { return "1" == Item(16); }
		}

		/// <summary>
		/// 帖子内的随机广告, 每行一条 (第 17 项)
		/// </summary>
		public string[] GetCodeRandArray()
		{
			return Item(17).Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// 是否开启文字广告 (第 19 项)
		/// </summary>
		public bool IsEnableText
		{
			get { return "1" == Item(19); }
		}

		/// <summary>
		/// 文字广告每行的条数 (第 20 项)
		/// </summary>
		public int NumberCountText
		{
			get
			{
				int n;
				return int.TryParse(Item(20), out n) ? n : 0;
			}
		}

		/// <summary>
		/// 文字广告显示的位置 (第 21 项, 按位: 1 主题列表)
		/// </summary>
		public int PositionText
		{
			get
			{
				int n;
				return int.TryParse(Item(21), out n) ? n : 0;
			}
		}

		/// <summary>
		/// 文字广告内容, 每行一条 (第 22 项)
		/// </summary>
		public string ContentText
		{
			get { return Item(22); }
		}
	}

	/// <summary>
	/// 公告
	/// </summary>
	public class AnnouncementInfo
	{
		private uint mAnnouncementId;

		public void SetAnnouncementId(uint id)
		{
			mAnnouncementId = id;
		}

		public uint AnnouncementId
		{
			get { return mAnnouncementId; }
		}

		public string Title;
		public DateTime AddTime;
		public string BackgroundMusic;
	}
}
