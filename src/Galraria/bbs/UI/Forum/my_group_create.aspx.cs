/*
 * Handles a form post that creates a group record for a named owner user. On load, guests are
 * prompted to log in. When the query value act equals newGroup, the posted fields are checked, the
 * owner's user id is looked up by name, and a row is inserted into the prefixed group_Name table.
 */
using System;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.bbs.Entity;
using System.Web;

namespace Galraria.bbs.UI.Forum
{
	public class my_group_create : my_group_base
	{
		public System.Data.DataTable mBoardList;
		protected Galraria.bbs.Kernel.TempPager _TplPager;

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (user.IsGuest)
			{
				UtilityHandler.Prompt("您还未登陆,请先登陆", "系统提示", "返回登页面,user_login.aspx","user_login.aspx",true,"",true);
			}

			group mGroup = new group();	

			if (Get("act") == "newGroup")
			{
				string GroupName = HttpContext.Current.Request.Form["GroupName"];
				string GroupInfo = HttpContext.Current.Request.Form["GroupInfo"];
				string AppUserName = HttpContext.Current.Request.Form["AppUserName"];
				string Stats = HttpContext.Current.Request.Form["Stats"];
				string ViewFlag = HttpContext.Current.Request.Form["ViewFlag"];

				if (string.Empty == GroupName || string.Empty == AppUserName 
					|| string.Empty == Stats || string.Empty == ViewFlag)
				{
					UtilityHandler.Prompt("信息没有填写完整。");
				}

				// Takes the first user id whose name matches exactly; it becomes AppUserID in the
				// insert.
				object tUserId = conn.GetScalar ("select top 1 userid from "+Fetch.TablePrefix+"user where userName='"+Text.SqlEncode(AppUserName)+"'");
				if( tUserId==null)
				{
					UtilityHandler.Prompt("用户("+AppUserName+")不存在。");
				}
				string APPUserId = tUserId.ToString();

				// Stats and ViewFlag must pass the numeric check because the insert embeds them
				// through int.Parse.
				if (!RegExp.IsNumeric(Stats) )
				{
					UtilityHandler.Prompt("不正确的参数("+Stats+")。");
				}
				
				if ( !RegExp.IsNumeric(ViewFlag) )
				{
					UtilityHandler.Prompt("不正确的参数("+ViewFlag+")。");
				}


				int defaultAdd = 0;
				// With defaultAdd at 0, any existing group under this owner name (a count of 1 or
				// more) raises the prompt, so each name gets at most one group.
				if (defaultAdd < (int)conn.GetScalar("select count(*) from "+Fetch.TablePrefix+"group_Name where AppUserName='"+Text.SqlEncode(AppUserName)+"'"))
				{
					UtilityHandler.Prompt("一个用户只能添加一个圈子，请选择其它用户。");
				}

				// Text values go through Text.SqlEncode inside quotes, while numeric values are
				// written unquoted, so Stats "2" becomes 2.
				string sql = "insert into "+Fetch.TablePrefix+"group_Name([GroupName], GroupInfo, AppUserID, AppUserName, Stats,ViewFlag)"
				    +"values('"+Text.SqlEncode(GroupName)+"', '"+Text.SqlEncode(GroupInfo)+"', "
				    + int.Parse(APPUserId) +", '"+Text.SqlEncode(AppUserName)+"',"+ int.Parse(Stats)+", "+ int.Parse(ViewFlag)+")";
				conn.Execute(sql);		//插入group	

				UtilityHandler.Prompt("恭喜，圈子申请成功。","圈子申请成功","返回成员管理列表,my_group_list.aspx","",false,"",true);
			}
			
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs first so Page_Load is attached to Load before the page
			// raises it.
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
