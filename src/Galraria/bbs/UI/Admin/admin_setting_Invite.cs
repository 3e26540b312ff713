/*
 * Administration page for per-user-group invite-registration settings, where each setting holds
 * code limits and money and experience rewards. Page_Load chooses a mode from the "Act" query
 * value: the settings list, an add form, an edit form filled from one stored row, or deleting
 * checked rows and then listing. After that, SaveData runs on every load but acts only when Act is
 * "Add" or "Edit", so saving and form display share one request path keyed by Act. The protected
 * fields carry values for the page's data binding, which this.DataBind triggers once the mode is
 * set.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 邀请注册设置类
	/// </summary>
	public class admin_setting_Invite : Galraria.bbs.Kernel.AdminMain
	{		
		/// <summary>
		/// Each Page_Load branch sets one of these to "block" and the other to "none", choosing
		/// whether the form or the list is shown; other Act values leave both null.
		/// </summary>
		protected string displayAddSetting; //邀请注册添加列表设置
		protected string displayList; //主列表设置
		protected System.Web.UI.WebControls.Repeater list; //定义主列表
		protected System.Data.DataTable usergroups;
		/// <summary>
		/// Built by GetUsergroup as "id|title－rolename" entries joined by "$", e.g. groups (1,
		/// Admin, a) and (2, User, b) give "1|Admin－a$2|User－b".
		/// </summary>
		protected string strusergroups;

		///以下是新建与编辑设置时使用的
		protected string action; //操作标记

		///以下是编辑时使用的
		protected uint id; //编辑时的ID

		///其它变量
		protected uint groupid; //用组id
		/// <summary>
		/// These reward and limit fields are filled only by GetDataById for the edit form;
		/// uint.Parse makes a negative or non-numeric stored value throw.
		/// </summary>
		protected uint codenum; //邀请的最大码数
		protected uint submoney; //用组每邀请一个注册用户所奖励的财富
		protected uint subEP;  //用组每邀请一个注册用户所奖励的经验值
		protected uint InvitorAddMoney; //被邀请人进入论坛注册时邀请人可获得的财富数量
		protected uint InvitorAddEP; //被邀请人进入论坛注册时邀请人可获得的经验值数量
		protected uint InvitedAddMoney; //被邀请人进入论坛注册时被邀请人可获得的财富数量
		protected uint InvitedAddEP; //被邀请人进入论坛注册时被邀请人可获得的经验值数量
		protected uint InDate; //可控制用户自注册账户以来经过多少天后可继续邀请新用户

		private void GetUsergroup()
		{
			usergroups=conn.GetDataTable("select id,title,rolename from "+Galraria.Utils.Fetch.TablePrefix + "usergroups order by id asc");

			// strusergroups starts null, and string concatenation treats null as empty, so the
			// first entry needs no special case.
			for (int i=0;i<usergroups.Rows.Count;i++)
			{
				// The last row gets no trailing "$", so the separator only ever appears between
				// entries.
				if (i==usergroups.Rows.Count-1)
					strusergroups=strusergroups+usergroups.Rows[i]["id"].ToString()+"|"+usergroups.Rows[i]["title"].ToString()+"－"+usergroups.Rows[i]["rolename"].ToString();
				else
					strusergroups=strusergroups+usergroups.Rows[i]["id"].ToString()+"|"+usergroups.Rows[i]["title"].ToString()+"－"+usergroups.Rows[i]["rolename"].ToString()+"$";
			}

		}
		/// <summary>
		/// Reuses the usergroups field for the single setting row, replacing the group table; the
		/// EditInfo branch calls this after GetUsergroup, so strusergroups is already built by
		/// then.
		/// </summary>
		private void GetDataById(uint id)
		{

			usergroups=conn.GetDataTable("select * from "+Galraria.Utils.Fetch.TablePrefix + "inviteRegsetting where id="+id);
			// Rows[0] throws if no setting has this id.
			groupid=uint.Parse(usergroups.Rows[0]["usergroupid"].ToString());
			codenum=uint.Parse(usergroups.Rows[0]["codenum"].ToString());
			InDate=uint.Parse(usergroups.Rows[0]["InDate"].ToString());
			submoney=uint.Parse(usergroups.Rows[0]["submoney"].ToString());
			subEP=uint.Parse(usergroups.Rows[0]["subEP"].ToString());
			InvitorAddMoney=uint.Parse(usergroups.Rows[0]["InvitorAddMoney"].ToString());
			InvitorAddEP=uint.Parse(usergroups.Rows[0]["InvitorAddEP"].ToString());
			InvitedAddMoney=uint.Parse(usergroups.Rows[0]["InvitedAddMoney"].ToString());
			InvitedAddEP=uint.Parse(usergroups.Rows[0]["InvitedAddEP"].ToString());
		}
		//Main List
		private void GetData()
		{
			// The inner join leaves out any setting whose usergroupid has no matching user group
			// row.
			list.DataSource=conn.GetDataTable("select a.id,b.title,b.rolename,codenum,InDate from "+Galraria.Utils.Fetch.TablePrefix + "inviteRegsetting as a Inner Join "+Galraria.Utils.Fetch.TablePrefix + "usergroups as b on a.usergroupid=b.id");
			list.DataBind();
		}
		/// <summary>
		/// Wired to the repeater's ItemCreated event; it writes HTML into the row's Span controls
		/// from the bound row's id, title, rolename and codenum.
		/// </summary>
		private void Roll(object sender,RepeaterItemEventArgs e)
		{
			DataRowView rowView = this.GetDataRowViewFromRepeaterItemEventArgs(e);
			if(rowView == null)
				return;

			Galraria.Controls.Span delete=e.Item.FindControl("delete") as Galraria.Controls.Span;
			Galraria.Controls.Span usergroup=e.Item.FindControl("usergroup") as Galraria.Controls.Span;
			Galraria.Controls.Span codenum=e.Item.FindControl("codenum") as Galraria.Controls.Span;
			Galraria.Controls.Span Edit=e.Item.FindControl("Edit") as Galraria.Controls.Span;

			// All checkboxes share the name "delete", so a posted form returns the checked ids
			// under that one key, which the DelInfo branch hands to DelInvote.
			delete.Text = "<input type='checkbox' name='delete' value='"+rowView["id"].ToString()+"' class='checkbox'/>";
			usergroup.Text = rowView["title"].ToString()+"－"+rowView["rolename"].ToString();
			codenum.Text = rowView["codenum"].ToString();
			Edit.Text="<a href=\"admin_setting_Invite.aspx?Act=EditInfo&id="+ rowView["id"].ToString() +"\">修改</a>";
		}

		//保存添加/编辑的数据
		private void SaveData()
		{
			// Called on every page load; when Act is anything other than "Add" or "Edit" it does
			// nothing.
			if (Get("Act").ToString()=="Add")  //添加新数据
			{
				///以下编辑内容生成代码语句，开始添加数据

				Galraria.bbs.Entity.Invite model = new Galraria.bbs.Entity.Invite();
				
				try{
					// The duplicate check runs before any field is set, so a group can be
					// configured only once through Add.
					if (model.IsExistData(conn,uint.Parse(Post("usergroup"))))
					{
						Throw("新增失败!已设置该用组为邀请注册","系统提示","","",true);
					}
					model.UserGroupId=uint.Parse(Post("usergroup"));
					model.CodeNum=uint.Parse(Post("codenum"));
					model.InDate=uint.Parse(Post("InDate"));
					model.Submoney=uint.Parse(Post("submoney"));
					model.SubEP=uint.Parse(Post("subEP"));
					model.InvitorAddMoney=uint.Parse(Post("InvitorAddMoney"));
					model.InvitorAddEP=uint.Parse(Post("InvitorAddEP"));
					model.InvitedAddMoney=uint.Parse(Post("InvitedAddMoney"));
					model.InvitedAddEP=uint.Parse(Post("InvitedAddEP"));
					model.AddInvote(conn);

					// After the row is stored, the same posted code count, parsed as int here, is
					// passed on to the users of that group.
					Galraria.bbs.Handlers.UserHandler.UpdateUserCodeNum(conn,model.UserGroupId,int.Parse(Post("codenum")));
					Throw("新增成功","系统提示","返回邀请注册列表,admin_setting_Invite.aspx","",false);					
				}
				finally
				{
					// The finally block only clears the local reference to the model.
					if (model != null)
					{
						model = null;
					}
				}


			}
			else if (Get("Act").ToString()=="Edit") //编辑数据
			{
				//以下编辑内容生成代码语句，开始添加数据

				Galraria.bbs.Entity.Invite model = new Galraria.bbs.Entity.Invite();
				
				try{
					model.UserGroupId=uint.Parse(Post("usergroup"));
					model.CodeNum=uint.Parse(Post("codenum"));
					model.InDate=uint.Parse(Post("InDate"));
					model.Submoney=uint.Parse(Post("submoney"));
					model.SubEP=uint.Parse(Post("subEP"));
					model.InvitorAddMoney=uint.Parse(Post("InvitorAddMoney"));
					model.InvitorAddEP=uint.Parse(Post("InvitorAddEP"));
					model.InvitedAddMoney=uint.Parse(Post("InvitedAddMoney"));
					model.InvitedAddEP=uint.Parse(Post("InvitedAddEP"));
					// Edit takes the row id from the query string and the group from the form, and
					// runs no duplicate-group check.
					model.EditInvote(conn,uint.Parse(Get("id")));

					Galraria.bbs.Handlers.UserHandler.UpdateUserCodeNum(conn,model.UserGroupId,int.Parse(Post("codenum")));
					Throw("修改成功","系统提示","返回邀请注册列表,admin_setting_Invite.aspx","",false);					
				}
				finally
				{
					if (model != null)
					{
						model = null;
					}
				}
			}
		}

		private void Page_Load(object sender, System.EventArgs e)
		{

			if (Get("Act")=="AddSetting")
			{
				displayAddSetting="block";
				displayList="none";
				action="Add"; //操作标记
				GetUsergroup();
			}
			else if (Get("Act")=="Newslist" || Get("Act")=="" || Get("Act")==null)
			{
				displayAddSetting="none";
				displayList="block";
				GetData();
			}
			else if (Get("Act")=="EditInfo")
			{
				displayAddSetting="block";
				displayList="none";
				GetUsergroup();
				// GetUsergroup must run first because GetDataById overwrites the usergroups table
				// it reads.
				GetDataById(uint.Parse(Get("id"))); //根据唯一标识ID获取各个表单字段的值
				action="Edit"; //操作标记
			}
			else if (Get("Act")=="DelInfo")
			{
				Galraria.bbs.Entity.Invite model = new Galraria.bbs.Entity.Invite();
				
				try{
					// The raw posted "delete" value, i.e. the checked ids, is passed through
					// unchanged.
					model.DelInvote(conn,Post("delete"));

					displayAddSetting="none";
					displayList="block";
					GetData();
				}
				finally
				{
					if (model != null)
					{
						model = null;
					}
				}
			}

			///保存编辑或添加的数据
			SaveData();

			this.DataBind();
			Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent attaches Page_Load and Roll before base.OnInit runs.
		/// </summary>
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
			this.list.ItemCreated += new RepeaterItemEventHandler(this.Roll);
		}
		#endregion
	}
}
