/*
 * Renders the online-user list for one board inside a frame. Page_Load reads boardid, sets up an
 * 18-per-page pager and checks the user's role settings, then counts members and guests with
 * SetOnlineList. Depending on the configured list mode it stops there, or it counts the matching
 * rows, fetches one page ordered by power descending and fills each row's icon, display name and
 * profile link. The template reads the results through UserList, Member, Guest and
 * OnlineListTitle.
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
	/// Summary description for boardulist.
	/// </summary>
	public class boardulist : Galraria.bbs.Kernel.Main
	{
		protected TempPager _TplPager;
		protected int _boardid;
		private string mOnlineListTitle;
		
		public boardulist()
		{}

		protected string OnlineListTitle
		{
			get
			{
				return mOnlineListTitle;
			}
		}
		
		/// <summary>
		/// Read from configuration when the page is constructed and lowercased, so the later
		/// comparisons with none, useronly and userandguest ignore case.
		/// </summary>
		string onlineListMode=Galraria.Utils.Config.Settings["OnlineListMode"].ToLower();
		protected string OnlineListMode
		{
			get
			{
				return onlineListMode;
			}
		}
		private uint member=0;
		private uint guest=0;
		protected uint Member
		{
			get
			{
				return member;
			}
		}
		protected uint Guest
		{
			get
			{
				return guest;
			}
		}
		protected void SetOnlineList()
		{
			string sql="select power from " + Galraria.Utils.Fetch.TablePrefix + "online where boardid=" + this._boardid;
			DataTable table= conn.GetDataTable(sql);
			// Both counts come from one query over the board's online rows; for powers 0, 0 and 3
			// this gives one member and two guests, and a negative power counts as neither.
			this.member=(uint)table.Select("power>0").Length;
			this.guest=(uint)table.Select("power=0").Length;
		}
		private DataTable mUserList;
		protected DataTable UserList
		{
			get
			{
				return this.mUserList;
			}
		}
		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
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

		private void Page_Load(object sender, System.EventArgs e)
		{
			_TplHeader_.Visible=false;
			_TplFooter_.Visible=false;
			// Response.End stops the request here, so int.Parse below never sees an empty value; a
			// non-numeric boardid still throws.
			if(string.Empty==Galraria.Utils.Fetch.Get("boardid"))
			{
				Response.End();
			}
			this._boardid=int.Parse(Galraria.Utils.Fetch.Get("boardid"));
			this._TplPager=new TempPager();
			this._TplPager._target="ListIframe";
			this._TplPager._module=0;
			this._TplPager.Per=18;
			this._TplPager.Calculate();
			this._TplPager._url="boardulist.aspx?boardid="+this._boardid+"&page={p}";
			this.user.InitUserLimit((uint)_boardid);

			if ( this.user.UserBaseStrategy.UserRole_exp_strategy == null || this.user.UserBaseStrategy.UserRole_pop_strategy == null )
			{
				Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
			}
			
			// issue#UPD2005070822 : 根据用户组权限判定是否可以查看在线列表。
			if(this.user.UserBaseStrategy.UserRole_pop_strategy[5] == "0")
			{
				// The page lives in a frame, so the notice is written by script into the parent
				// page's OnlineListContainer before the response ends.
				this.Response.Write("<script type=\"text/javascript\">parent.document.getElementById('OnlineListContainer').innerHTML = "
					+ "'<div class=\"friendlink\"><div align=left style=\"margin-top:8px\">"
					+ "<font class=fon3>在线名单没有开放</font></div></div>';</script>。");
				this.Response.End();
			}
			
			this.SetOnlineList();
			// In none mode only the counts are set, and UserList stays null.
			if(this.onlineListMode=="none")
			{
				this.mOnlineListTitle="当前设置不显示在线用户列表";
				return;
			}
			// Total is counted only when the pager cannot supply it; a mode other than the two
			// below leaves it untouched.
			if(false == this._TplPager.GetTotal())
			{
				if(this.onlineListMode=="userandguest")
				{
					this._TplPager.Total=(int)conn.GetScalar("select count(1) from "+Galraria.Utils.Fetch.TablePrefix+"online where boardid="+this._boardid);
				}
				else if("useronly"==this.onlineListMode)
				{
					this._TplPager.Total=(int)conn.GetScalar("select count(1) from "+Galraria.Utils.Fetch.TablePrefix+"online where boardid="+this._boardid+" and power>0");
				}
			}
			this._TplPager.Calculate();
			// The empty columns are placeholders that the loop below fills for each row.
			string sql="select distinct top  "+this._TplPager.Per+" id,startime, userpic, username, power, isfade, '', '' AS IconSrc, '' AS AnchorName, '' AS AnchorHref from "+Galraria.Utils.Fetch.TablePrefix+"online ";                   
			if("useronly"==this.onlineListMode){
				sql+=" where power>0 and boardid="+this._boardid;
			}
			else if("userandguest"==this.onlineListMode)
			{
				sql+="where boardid="+this._boardid;
			}
			// Later pages skip the ids of the first PreviousRecords rows in the same
			// power-descending order, so each page starts where the earlier ones end.
			if(this._TplPager.CurrentPage>1)
			{
				if("useronly"==this.onlineListMode)
				{
					sql+=" and id not in (select top "+this._TplPager.PreviousRecords+" id from "+Galraria.Utils.Fetch.TablePrefix+"online where power>0 and boardid="+this._boardid+" order by power desc) ";
				}
				if("userandguest"==this.onlineListMode)
				{
					sql+=" and id not in (select top "+this._TplPager.PreviousRecords+" id from "+Galraria.Utils.Fetch.TablePrefix+"online where  boardid="+this._boardid+" order by power desc) ";
				}
			}
			sql+="order by power desc";
			DataTable dbUserList= conn.GetDataTable(sql);
			// Both branches keep the same table; only the title differs by mode.
			if(this.onlineListMode!="useronly")
			{
				this.mUserList=dbUserList;
				this.mOnlineListTitle="";
			}
			else
			{
				this.mUserList=dbUserList;
				this.mOnlineListTitle="当前设置只显示会员";
			}

			if(null!=this.mUserList && this.mUserList.Rows.Count>0)
			{
				for(int i=0;i<this.mUserList.Rows.Count;i++)
				{
					DataRow row=this.mUserList.Rows[i];
					row["IconSrc"]=Galraria.bbs.Handlers.UserHandler.IconName((int)row["power"],this.CurrentSkinName,(bool)row["isfade"], conn);
					// A hidden row with nonzero power shows an anonymous label instead of its
					// name; a hidden row with power 0 keeps its name.
					if((bool)row["isfade"]&&(int)row["power"]!=0)
					{
						row["AnchorName"]="隐身会员";
					}
					else
					{
						row["AnchorName"]=row["username"];
					}
					// A row whose name equals this literal gets the guest icon and label,
					// overriding the icon chosen above.
					if("卒卒卒卒卒卒_游客"==row["AnchorName"].ToString())
					{
						row["IconSrc"]="icon/online_guest.gif";
						row["AnchorName"]="游客";
					}
					// Only rows showing a real name get a profile link, with the name URL-encoded;
					// a member whose name equals one of these labels gets no link.
					if("游客"!=row["AnchorName"].ToString()&&"隐身会员"!=row["AnchorName"].ToString())
						row["AnchorHref"]="user_info.aspx?name="+Server.UrlEncode(row["AnchorName"].ToString());

				}
			}
		}
	}
}
