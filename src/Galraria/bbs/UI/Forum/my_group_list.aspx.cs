/*
 * Builds a group's main listing page and follows the same steps as the group index page, but with
 * more sidebar data. That data covers good posts, the largest groups, the newest site topics and
 * the newest members. Guests are prompted before joining, and a logged-in user's signature is
 * read. When only GBoardId is given, GroupId is filled in from the board, because the closing
 * steps parse GroupId. These closing steps load the new-member list, add one to the group's hit
 * counter and read the owner's name, signature and id.
 */
using System;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
	public class my_group_list : Galraria.bbs.Kernel.Main
	{
		public System.Data.DataTable mBoardList;
		public System.Data.DataTable mTopicList;
		public System.Data.DataTable mGetHostGroup;
		public System.Data.DataTable mGetMaxUserNumGroup;
		public System.Data.DataTable mGetIndexTopPostIsGood;
		public System.Data.DataTable mGetIndexTopPost;
		public System.Data.DataTable mGetNewGroupTop;
		public System.Data.DataTable mNewsTops;
		public System.Data.DataTable mGetGroupNewUsers;

		#region Web 窗体主程序

		protected Galraria.bbs.Kernel.TempPager _TplPager;
		protected Galraria.bbs.Entity.group.GroupInfos mGroupInfos;
		protected string[] __mGroupInfos__;
		protected string[] mGroupManagers;
		protected string[] groupInfos;
		protected bool IsUseManagerBar;

		#region Properties
		private IndexModuleHelper _ModuleHelper;
		protected IndexModuleHelper ModuleHelper
		{
			get
			{
				return _ModuleHelper;
			}
		}
	
		private string mGroupId;
		public string GroupId
		{
			set
			{
				this.mGroupId = value;
			}
			get
			{
				return this.mGroupId;
			}
		}

		private string mGBoardId;
		public string GBoardId
		{
			set
			{
				this.mGBoardId = value;
			}
			get
			{
				return this.mGBoardId;
			}
		}

		private Online _Online;
		protected Online Online
		{
			get
			{
				return _Online;
			}
		}

		UserGroupInfo[] mUserGroupList;
		protected UserGroupInfo[] UserGroupList
		{
			get
			{
				if(mUserGroupList == null)
				{
					mUserGroupList = new Galraria.bbs.Entity.UserGroupInfo[0];
				}
				return mUserGroupList;
			}
		}
		#endregion	

		protected System.Data.DataTable __ds__;

		private void GetGroups()
		{
			
			__ds__ = conn.GetDataTable("select top 5 a.id,a.AppUserName,a.GroupName,a.LimitUser,a.GroupInfo, b.UserName,b.IsLock "+
										"from "+Fetch.TablePrefix+"group_Name a "+
										"left outer join "+Fetch.TablePrefix+"group_user b on a.id=b.groupid order by UserNum desc");

		}

		#endregion		

		private void Page_Load(object sender, System.EventArgs e)
		{
			//初始化参数
			GroupId = base.Request.QueryString["GroupId"];
			GBoardId = base.Request.QueryString["GBoardId"];

			//当是加入圈子操作的时候触发AddToGroup方法
			if (Get("Action")== "AddGroupMe" || Post("Action") == "AddGroupMe")
			{
				// Guests get a login prompt before AddToGroup is called.
				if (user.IsGuest)
				{
					Prompt("请先登录。");
				}
				mGroup.AddToGroup(conn,Text.SqlEncode(user.Name));
			}

			// UserID 0 is treated as no account, so userSign keeps its empty default.
			if (user.UserID != 0)
			{
				userSign = conn.GetScalar("select top 1 UserSign from " + Fetch.TablePrefix + "user where userid=" + user.UserID).ToString();
			}

			_ModuleHelper = IndexModuleHelper.CreateInstance(conn, 0);
			_Online = new Online(conn);
			mUserGroupList = UserGroupInfo.Sort(UserHandler.GetUserGroups(conn), "UserGroupID", false);

			if(  GroupId == null && GBoardId == null )
			{
				Prompt("错误的参数。");
			}
			
			//操作主题，置顶，加精...
			if((Request.Form["OPA"] != null) && (Request.Form["_TopicID_"] != null) && (Request.Form["Submit"] != null))
			{
				group.GroupInfos opInfos = new group.GroupInfos();
				opInfos.InitGroupIdGBouardIdFromBoardId(conn, GBoardId);
				bool isGroupManager = (user.IsMaster)||(user.IsBoardMaster)||(user.IsSuperMaster)||(-1 != System.Array.IndexOf(mGroup.GetGroupManagers(conn, opInfos.GroupId), user.Name));
				if("dele" == Request.Form["OPA"].ToString())
				{
					if((user.IsMaster)||(user.IsBoardMaster)||(user.IsSuperMaster))
					{
						new group.GroupTopic().DeleteTopics(conn, GBoardId, Request.Form["_TopicID_"]);
					}
				}
				else if("isbest" == Request.Form["OPA"].ToString())
				{	
					if(isGroupManager)
					{
						new group.GroupTopic().SetBest(conn, GBoardId, Request.Form["_TopicID_"]);
					}
				}
				else if("lock" == Request.Form["OPA"].ToString())
				{
					if(isGroupManager)
					{
						new group.GroupTopic().SetAnnouceLocked(conn, GBoardId, Request.Form["_TopicID_"]);
					}
				}
			}
			
			//导航条
			_TplNav_.Visible = true;

			mGroupInfos = new group.GroupInfos();

			_TplNav_.Add("个性圈子","quan.aspx");
			if(!user.IsGuest)
			{
				object tempGroupId = group.GroupInfos.GetUserGroupGroup(conn,(uint)user.UserID);
				if( tempGroupId != null )
				{
					tempGroupId = "my_group_list.aspx?GroupId="+tempGroupId.ToString();
					_TplNav_.Add("我的圈子",tempGroupId.ToString());
				}else{
					_TplNav_.Add("申请圈子","ad2group.aspx");
				}
			}else{
					_TplNav_.Add("申请圈子","ad2group.aspx");
			}

			_TplPager = new Galraria.bbs.Kernel.TempPager();
			_TplPager._module = 0;

			if( string.Empty != GBoardId && GBoardId != null ) 
			{	
				if (Get("OrderBy") != null && Get("OrderBy") != "")
				{
					if (uint.Parse(Get("OrderBy")) == 0)
					{
						mTopicList = new group.GroupTopic().GetTopicListIndex(conn, _TplPager, GBoardId, GroupId, 0);
					}
					else if (uint.Parse(Get("OrderBy")) == 1)
					{
						mTopicList = new group.GroupTopic().GetTopicListIndex(conn, _TplPager, GBoardId, GroupId,1);
					}
				}
				else
				{
					mTopicList = new group.GroupTopic().GetTopicListIndex(conn, _TplPager, GBoardId, GroupId, 2);
				}

				__mGroupInfos__ = mGroupInfos.GetGroupIndexChildInfoFromBoardId(conn, GBoardId);
				// GroupId is filled in from the board because GetGroupNewUsers, the hit update and
				// the owner query at the end all use it.
				if (GroupId == null)
				{
					GroupId = mGroupInfos.GroupId.ToString();
				}

				_TplNav_.Add(__mGroupInfos__[0],"my_group_index.aspx?GroupId="+mGroupInfos.GroupId);
				_TplNav_.Add(__mGroupInfos__[1],"");	//GroupBoard
				
				mGroupManagers = mGroup.GetGroupManagers(conn, mGroupInfos.GroupId);
				mGroupUsers = mGroup.GetGroupUser(conn, mGroupInfos.GroupId);
			
			}
			else
			{
				__mGroupInfos__ = mGroupInfos.GetGroupIndexChildInfoFromGroupId(conn, GroupId);
				mBoardList = new group.GroupBoard().GetIndexBoardList(conn, GroupId);

				_TplNav_.Add(__mGroupInfos__[0],"");	//GroupBoard
				
				mGroupManagers = mGroup.GetGroupManagers(conn, GroupId);
				mGetIndexTopPost = mGroup.GetIndexTopPost(conn, 20, uint.Parse(GroupId));
				// Twelve good posts of this group, and the twelve groups with the most members.
				mGetIndexTopPostIsGood = mGroup.GetIndexTopPostIsGood(conn,12, uint.Parse(GroupId));
				mGetMaxUserNumGroup = mGroup.GetMaxUserNumGroup(conn,12);
			}

			if (!user.IsMaster)
			{
				mGroupInfos.ShowGroupStatMsg(mGroupInfos.GroupNameStat, 0, null, null, null);
			}
	
			IsUseManagerBar = ((-1 != System.Array.IndexOf(mGroupManagers, user.Name)) || user.IsMaster || user.IsSuperMaster);

			//如果是管理者，则不显示插件公告.
			if (!IsUseManagerBar)
			{
				mGroupInfos.ShowGroupStatMsg(mGroupInfos.GroupNameStat, 1, null, null, null);
			}

			//数据转换....方便页面显示
			mGroupInfos.GroupNameStat[0] = ("1" == mGroupInfos.GroupNameStat[0] ? "正常" : 
													"2" == mGroupInfos.GroupNameStat[1] ? "锁定" : 
													"3" == mGroupInfos.GroupNameStat[1] ? "关闭" : "" );

			// Nine hot groups and eighteen newest groups, more than the index page loads.
			mGetHostGroup = mGroup.GetHostGroup(conn,9);

			//获取新建的18个圈子.
			mGetNewGroupTop = mGroup.GetNewGroupTop(conn,18);

			// The twelve most recent non-deleted topics across the whole forum, not only this
			// group.
			mNewsTops = conn.GetDataTable("select top 12 title,topicid from "+Fetch.TablePrefix+"topic where isdelete=0 order by DateAndTime desc");

			// Twelve newest members; GroupId must parse as UInt32 or this throws.
			mGetGroupNewUsers =  mGroup.GetGroupNewUsers(conn,(uint)(UInt32.Parse(GroupId)),12);

			// Every load of the page, postbacks included, adds one to the group's hit count.
			conn.Execute("update "+Fetch.TablePrefix+"group_name set hits=hits+1 where id="+GroupId);
			// Joins the group to its owner's user row through AppUserID; when no row matches, the
			// three owner fields stay null.
			System.Data.DataTable dt = conn.GetDataTable("select top 1 username, usersign,userid from "+Fetch.TablePrefix+"group_name as a,"
				+" "+Fetch.TablePrefix+"user as b where a.AppUserID=b.userid and a.id="+GroupId+"");
			if(dt.Rows.Count>0)
			{
				GroupUserName=dt.Rows[0]["username"].ToString();
				// The field keeps its spelling as declared; the template reads it by this name.
				GrouupUserSinged=dt.Rows[0]["UserSign"].ToString();
				GroupUserId=dt.Rows[0]["userid"].ToString();
			}
		}
		protected string GroupUserName;
		protected string GrouupUserSinged;
		protected string GroupUserId;
		protected System.Data.DataTable mGroupUsers;
		protected System.Data.DataTable dt;

		protected string Msg = "";
		public string userSign="";

		/// <summary>
		/// Created by the field initializer, so it already exists when Page_Load handles a join
		/// request.
		/// </summary>
		protected group mGroup = new group();

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			#region Web Form Generated Code
			this.Load += new System.EventHandler(this.Page_Load);
			#endregion
			base.OnInit(e);
		}
		#region Web Form Generated Code
		
		/// <summary>
		/// Static, so it uses the current connection instead of the page's conn; it returns the row
		/// count of the online table as a string.
		/// </summary>
		public static string getUserOnline()
		{
			return Galraria.Data.Connection.Current.GetScalar("select count(*) from "+Fetch.TablePrefix+"online").ToString();
		}
		#endregion
		#endregion

	}
}
