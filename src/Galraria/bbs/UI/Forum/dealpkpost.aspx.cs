/*
 * Handles bets on PK topics, with the action chosen by the a query parameter and every action
 * using the topicid query value. Action 2 places a bet when the form is posted and otherwise shows
 * the user's stake on each side. Action 1 settles the topic, action 3 shows the bets and requires
 * login, and action 4 lets a winner view or collect winnings. Any other value loads no table.
 */
using System;
using System.Data;
using Galraria.bbs.UI;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for dealpkpost.
	/// </summary>
	public class dealpkpost : Galraria.bbs.Kernel.Main
	{
		private string mA ;
		public string A
		{
			get
			{
				// Read once and cached, since OnInit needs the value before Page_Load runs.
				if(this.mA==null)
				{
					this.mA =Galraria.Utils.Fetch.Get("a");
				}
				return mA;
			}
		}
		public dealpkpost()
		{}
		protected int zhengfangs;
		protected int fanfangs;
		protected System.Data.DataTable mGetUserBets;
		protected System.Data.DataTable mGetDealedPost;
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			if("3"==A)
			{
				// Only action 3 calls RequireLogin, and it does so before InitializeComponent and
				// base.OnInit.
				Galraria.bbs.Handlers.UtilityHandler.RequireLogin();
			}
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
		private void Page_Load(object sender, System.EventArgs e)
		{
			if("2"==A)
			{
				_TplNav_.Add("PK帖下注","");
				if(Request.Form["send"]!=null)
				{
					new Galraria.bbs.Entity.Article.pkpost().InputMoney(conn,user,Galraria.Utils.Fetch.Post("uPkType"),Galraria.Utils.Fetch.Post("inmoney"),Galraria.Utils.Fetch.Get("topicid"));
				}
				else
				{

					mGetUserBets=new Galraria.bbs.Entity.Article.pkpost().GetUserBets(conn,user,Galraria.Utils.Fetch.Get("topicid"));
					if(mGetUserBets.Rows.Count>0)
					{
						// Type 1 stakes go to zhengfangs and any other type to fanfangs; for rows
						// (1, 50) and (2, 30) these become 50 and 30, and when one type repeats,
						// the last row wins.
						for(int i=0;i<mGetUserBets.Rows.Count;i++)
						{
							if("1"==mGetUserBets.Rows[i]["type"].ToString())
							{
								this.zhengfangs=int.Parse(mGetUserBets.Rows[i]["inmoney"].ToString());
							}
							else
							{
								this.fanfangs=int.Parse(mGetUserBets.Rows[i]["inmoney"].ToString());
							}
						}
					}
				}
			}
			else if("1"==A)
			{
				if(user.IsGuest)
				{
					Prompt("游客不能操作此项");
				}
				_TplNav_.Add("PK帖结帖","");
				if(Request.Form["send"]!=null)
				{
					new Galraria.bbs.Entity.Article.pkpost().PkisKo(conn,Galraria.Utils.Fetch.Get("topicid"),user,Galraria.Utils.Fetch.Post("uPkType"));
				}
				else
				{
					// DealPkPost runs before GetDealedPost, so the table is read after that call.
					new Galraria.bbs.Entity.Article.pkpost().DealPkPost(conn,Galraria.Utils.Fetch.Get("topicid"));
					mGetDealedPost=new Galraria.bbs.Entity.Article.pkpost().GetDealedPost(conn,user,Galraria.Utils.Fetch.Get("topicid"));
				}
			}
			else if("3"==A)
			{
				_TplNav_.Add("查看PK下注情况","");
				mGetDealedPost=new Galraria.bbs.Entity.Article.pkpost().GuestGetDealedPost(conn,Galraria.Utils.Fetch.Get("topicid"));
			}
			else if("4"==A)
			{
				_TplNav_.Add("PK获胜者领取金钱","");
				if(Request.Form["getnow"]!=null)
				{
					// Passing true on a posted getnow collects the winnings; passing false returns
					// the table for display.
					new Galraria.bbs.Entity.Article.pkpost().GetMyWinMoney(conn,Galraria.Utils.Fetch.Get("topicid"),user,true);
				}
				else
				{
					mGetDealedPost=new Galraria.bbs.Entity.Article.pkpost().GetMyWinMoney(conn,Galraria.Utils.Fetch.Get("topicid"),user,false);
				}
			}
		}
	}
}
