/*
 * Handles reward actions on a topic chosen by the pt query value: 4-1 marks a reply as the best
 * answer, 4-2 cancels the topic's reward and 4-3 starts it. Each branch checks its ids with
 * RegExp.IsNumeric before int.Parse, calls the matching reward method, then shows a success prompt
 * linking back to the topic. Any other pt, or none, runs no reward action.
 */
using System;
using System.Data.SqlClient;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Web;
using static Galraria.bbs.Entity.Article;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// openwopt 的摘要说明。
	/// </summary>
	public class openwopt : Galraria.bbs.Kernel.Main
	{
		public openwopt()
		{
			
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (Request.QueryString["pt"] !=null) 
			{
				if ("4-1"==Request.QueryString["pt"].ToString())
				{
					// Both topicid and replyid are needed here, since SetReward takes the reply
					// and its topic.
					if (Request.QueryString["topicid"] == null || !RegExp.IsNumeric(Request.QueryString["topicid"].ToString()) )
					{
						Prompt("错误的参数。");
					}
					if (Request.QueryString["replyid"] == null || !RegExp.IsNumeric(Request.QueryString["replyid"].ToString()) )
					{
						Prompt("错误的参数。");
					}
					int topicid=int.Parse(Request.QueryString["topicid"].ToString());
					int replyid=int.Parse(Request.QueryString["replyid"].ToString());

					reward _repardids=new reward();
					_repardids.SetReward(conn,replyid,topicid);
					// Rewrite is given both the query form topic.aspx?topicid=12 and the short
					// form topic-12 plus Extension, for topic 12, to build the return link.
					UtilityHandler.Prompt("恭喜，最佳答案设置成功。",
						"最佳答案设置成功",
						"返回刚才设置的主题," + Rewrite("topic.aspx?topicid=" + topicid.ToString(), 
						"topic-" + topicid.ToString() + Extension) + ", ", 
						Rewrite("topic.aspx?topicid=" + topicid.ToString(), "topic-" + topicid.ToString() + Extension),false,"",true);

				}
				else if ("4-2"==Request.QueryString["pt"].ToString()) 
				{
					if (Request.QueryString["topicid"] == null || !RegExp.IsNumeric(Request.QueryString["topicid"].ToString()) )
					{
						Prompt("错误的参数。");
					}
					int topicid=int.Parse(Request.QueryString["topicid"].ToString());

					reward _repardids=new reward();
					// Only topicid is needed to cancel the reward.
					_repardids.ReSetReward(conn,topicid);
					UtilityHandler.Prompt("恭喜，悬赏取消成功。",
						"悬赏取消成功",
						"返回刚才设置的主题," + Rewrite("topic.aspx?topicid=" + topicid.ToString(), 
						"topic-" + topicid.ToString() + Extension) + ", ", 
						Rewrite("topic.aspx?topicid=" + topicid.ToString(), "topic-" + topicid.ToString() + Extension),false,"",true);

				}
				else if ("4-3" == Request.QueryString["pt"].ToString()) 
				{
					if (Request.QueryString["topicid"] == null || !RegExp.IsNumeric(Request.QueryString["topicid"].ToString()) )
					{
						Prompt("错误的参数。");
					}
					int topicid=int.Parse(Request.QueryString["topicid"].ToString());

					reward _repardids=new reward();
					// Same checks and prompt as cancelling, but ActiveReward starts the reward.
					_repardids.ActiveReward(conn,topicid);
					UtilityHandler.Prompt("恭喜，悬赏启动成功。",
						"悬赏启动成功",
						"返回刚才设置的主题," + Rewrite("topic.aspx?topicid=" + topicid.ToString(), 
						"topic-" + topicid.ToString() + Extension) + ", ", 
						Rewrite("topic.aspx?topicid=" + topicid.ToString(), "topic-" + topicid.ToString() + Extension),false,"",true);
				}

			}
			// Called after the pt branches whatever pt holds.
			Finish();
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
