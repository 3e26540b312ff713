/*
 * Renders the current user's permission strategy as two HTML table-row strings, list1 and list2,
 * for the template. Bind pairs each of the 30 captions with the strategy value at the same index,
 * and ParseValue turns flag entries into a tick or a cross.
 */
using System;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// pop_strategy 的摘要说明。
	/// </summary>
	public class pop_strategy : Kernel.Main
	{
		protected string list1;
		protected string list2;

		private void Bind()
		{
			string[] captionArray = new string[]
			{
				"允许访问论坛",
				"允许查看用户资料",
				"允许隐身",
				"允许使用搜索",
				"允许切换风格",
				"允许查看在线名单",
				"允许查看会员列表",
				"允许查看IP",
				"允许查看附件列表",
				"允许自定义头衔",
				"允许使用自定义头像",
				"使用个性签名",
				"个性签名最大字节数",
				"允许发短信",
				"短信内容最大字节数",
				"收藏夹容量",
				"好友列表容量",
				"允许发起投票",
				"允许参与投票",
				"允许发起主题",
				"允许发表回复",
				"允许设置主题积分上限",
				"允许设置主题金钱上限",
				"允许主题内容最大字节数",
				"允许回复内容最大字节数",
				"允许上传附件类型",
				"允许上传附件大小/天",
				"允许上传附件次数/天",
				"允许查看版面精华帖",
				"允许引用回帖"
			};
			int num = 0;
			string text = "<tr><td class='category' width='150' align='right'>$Power</td><td>$Value</td></tr>";
			string text2 = "<tr><td class='category' width='150' align='right'>$Power</td><td>$Value</td></tr>";
			this.list1 = (this.list2 = "");
			string[] strategy = base.user.GetStrategy(StrategyEnum.pop_strategy, this.conn);
			// A missing strategy, or one with fewer than 30 entries, leaves both lists empty
			// instead of indexing past the end.
			if (strategy == null || strategy.Length < 30)
			{
				return;
			}
			num = 0;
			// Entries 0–14 go to list1 and entries 15–29 to list2.
			while (num < 15)
			{
				this.list1 += text.Replace("$Power", captionArray[num]).Replace("$Value", this.ParseValue(strategy[num], num));
				num++;
			}
			num = 15;
			while (num < 30)
			{
				this.list2 += text2.Replace("$Power", captionArray[num]).Replace("$Value", this.ParseValue(strategy[num], num));
				num++;
			}
		}

		private string ParseValue(string v, int i)
		{
			// The index is cast to PopStrategyEnum, so the caption order must follow that enum.
			// Names starting with Allow are flags, where only "1" shows √ and anything else shows
			// ×; all other entries show the raw value.
			PopStrategyEnum popStrategyEnum = (PopStrategyEnum)i;
			if (popStrategyEnum.ToString().StartsWith("Allow"))
			{
				if (!(v == "1"))
				{
					return "×";
				}
				return "√";
			}
			else
			{
				return v;
			}
		}
		private void Page_Load(object sender, EventArgs e)
		{
            this.list1 = (this.list2 = "");
			this.Bind();
			this._TplNav_.Add("查看权限策略", "");
			this.Finish();
		}
		protected override void OnInit(EventArgs e)
        {
			// Login is required before the Load handler is attached.
			UtilityHandler.RequireLogin();
			this.InitializeComponent();
            base.OnInit(e);
		}
		private void InitializeComponent()
		{
			Load += new EventHandler(Page_Load);
		}

		public pop_strategy()
		{
		}
	}
}
