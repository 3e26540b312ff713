/*
 * Builds the page listing users who are currently online. Page_Load checks the viewer's limit and
 * permission, records the viewer's own status, and then calls RepeatUsers. RepeatUsers loads the
 * online list, takes the rows for the current page, and rewrites their display fields in place
 * before Finish renders. The template reads the rows from Onlines and the headline count from
 * _barmsg. Roll formats a single repeater item from a row, using the same rules for hidden
 * members, IP display and stay time.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Galraria.bbs.Kernel;
using Galraria.Controls;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Index1 的摘要说明。
	/// </summary>
	public class online:Galraria.bbs.Kernel.Main
	{
		/// <summary>
		/// Set in the constructor from the user's Power (1 or 2), then passed to HiddenIp for every
		/// IP shown.
		/// </summary>
		private bool _isAdmin;

		protected Galraria.bbs.Kernel.TempPager _TplPager = new TempPager();
		protected DataRow[] Onlines;
		protected string PagerStr;
		protected string _barmsg;
		protected string EnableStats;

		public online()
		{
			_isAdmin = user.Power == 1 || user.Power == 2;
			_TplNav_.Add("论坛在线情况","");
		}
		
		/// <summary>
		/// 重复控件
		/// </summary>
		private void RepeatUsers()
		{
			EnableStats = Config.Settings["EnableStatsViews"].ToString().ToUpper();
			_TplPager.Per = 20;
			_TplPager._module = 0;
			_TplPager.Url = "online.aspx?page={p}";
			string _filtername = string.Empty;
			_filtername = Text.SqlEncode(Get("filterName"));
			// Only the first page passes true here, together with the SQL-encoded name filter from
			// the query string.
			Online online = new Online(conn,_TplPager.CurrentPage == 1, _filtername);
			DataTable list = online.OnlineList.DataSource;
			_TplPager.Total = online.OnlineList.Total; 
			_TplPager.Calculate();
			// Worked example: Per 20, page 3 and Total 45 give count1 40 and per 60, which is
			// clamped to 45, so five rows are copied starting at offset PreviousRecords of the
			// table.
			int count1 = _TplPager.Per * (_TplPager.CurrentPage - 1);
			int per = _TplPager.Per * _TplPager.CurrentPage;
			per = per > _TplPager.Total ? _TplPager.Total : per;
			DataRow[] _onlines = new DataRow[per - count1];
			for (int i = 0; i < _onlines.Length; i++)
			{
				_onlines[i] = list.Rows[i + _TplPager.PreviousRecords];
			}
			// Onlines and _onlines point to the same array, so the loop below overwrites the
			// fields of the loaded rows in place.
			this.Onlines = _onlines;
			for (int i = 0; i < Onlines.Length; i++)
			{
				Onlines[i]["username"] = _onlines[i]["username"].ToString();
				string _tempUserpic = _onlines[i]["userpic"].ToString();
				Onlines[i]["userpic"] = _tempUserpic.Trim();
				if (_onlines[i]["isfade"] == null)
				{
					_onlines[i]["isfade"] = false;
				}
				// Hidden members get a fixed label instead of the group name that would otherwise
				// be looked up from power.
				Onlines[i]["identity"] = (bool)_onlines[i]["isfade"] ? "隐身会员" : UserHandler.GroupName((int)_onlines[i]["power"], conn);
				Onlines[i]["ip"] = UtilityHandler.HiddenIp(_onlines[i]["ip"].ToString(),_isAdmin);
				Onlines[i]["browser"] = _onlines[i]["browser"].ToString();
				Onlines[i]["stats"] = _onlines[i]["stats"].ToString();
				int starttime;
				string staystr;
				DateTime now = DateTime.Now;
				TimeSpan staytime = now.Subtract((DateTime)_onlines[i]["startime"]);
				// Stay time in whole seconds is split into minutes and seconds: 125 s gives 2分5秒,
				// and 45 s gives 0分45秒, which the Replace below shortens to 45秒.
				starttime = Convert.ToInt32(staytime.TotalSeconds);
				staystr = (starttime / 60) + "分" + (starttime % 60) + "秒";
				// startime is overwritten with its short date-time text only after the stay has
				// been computed from it, so this line must stay after the subtraction.
				Onlines[i]["startime"] = ((DateTime)_onlines[i]["startime"]).ToString("g");
				Onlines[i]["stay"] = "已停留 " + staystr.Replace("0分", "");
			}
			_barmsg = "当前论坛共有" + 
			
				online.OnlineList.OnlineTotal.ToString()
				
				+ "位用户在线";
			this.Onlines = _onlines;
		}
		/// <summary>
		/// 重复控件
		/// </summary>
		private void Roll(object sender, RepeaterItemEventArgs e)
		{
			// Items that carry no data row are skipped.
			DataRow row = GetDataRowFromRepeaterItemEventArgs(e);
			if (row == null)
			{
				return;
			}
			Anchor _UserName = e.Item.FindControl("name") as Anchor;
			Span _UserGroup = e.Item.FindControl("power") as Span;
			Span _Ip = e.Item.FindControl("ip") as Span;
			Span _Agent = e.Item.FindControl("agent") as Span;
			Span _Position = e.Item.FindControl("action") as Span;
			Span _IntTime = e.Item.FindControl("activetime") as Span;
			// Guests keep their guest name even when flagged hidden; only named users are shown
			// with the hidden label.
			if ((bool)row["isfade"] && (string)row["username"] != "游客")
			{
				_UserName.Text = "隐身会员";
			}
			else
			{
				_UserName.Text = (string)row["username"];
			}
			// Only real names get a profile link, URL-encoded in both the plain and the rewritten
			// form.
			if (_UserName.Text != "游客" && _UserName.Text != "隐身会员")
			{
				_UserName.Href = this.Rewrite("user_info.aspx?name=" + Server.UrlEncode(_UserName.Text),
					"info-" + Server.UrlEncode(_UserName.Text) + Extension);
			}
			_UserGroup.Text = (bool)row["isfade"] ? "隐身会员" : UserHandler.GroupName((int)row["power"], conn);
			_Ip.Text = UtilityHandler.HiddenIp(row["ip"].ToString(),_isAdmin);
			_Agent.Text = row["browser"].ToString();
			_Position.Text = row["stats"].ToString();
			int starttime;
			string staystr;
			DateTime now = DateTime.Now;
			TimeSpan staytime = now.Subtract((DateTime)row["startime"]);
			starttime = Convert.ToInt32(staytime.TotalSeconds);
			staystr = (starttime / 60) + "分" + (starttime % 60) + "秒";
			_IntTime.Text = ((DateTime)row["startime"]).ToString("g");
			_IntTime.Attributes.Add("title", "已停留 " + staystr.Replace("0分", ""));
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// Order matters: the limit and view permission are checked before the viewer's status
			// is recorded and the list is built.
			user.GetUserLimit(OnlineListLimit.WhoIsOnlineLimit);
			UserHandler.CheckAllowPower(user, PopStrategyEnum.AllowViewOnlineList, conn);
			OnlineHandler.TraceUserStatus(user,"查看论坛在线名单",-1,conn);
			RepeatUsers();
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
