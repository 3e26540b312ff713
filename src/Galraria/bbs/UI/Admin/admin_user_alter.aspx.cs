/*
 * Admin page that shows one member's record, chosen by the name query value, and saves edits to
 * it. On the first request Page_Load loads the record into the form controls and then applies the
 * first-admin rule; on post-back it applies that rule and then saves. GetName has to run first,
 * because the name anchor's Text it sets is the key that every later query and link uses. Saving
 * updates the user table, and when the pdo.config switch is on it also passes the same changes to
 * an assembly loaded by name.
 */
using System;
using System.Data;
using System.IO;
using System.Timers;
using System.Reflection;
using System.Web.UI.WebControls;

namespace Galraria.bbs.UI.Admin
{
	public class admin_user_alter : Galraria.bbs.Kernel.AdminMain 
	{
		protected Galraria.Controls.Anchor name;
		protected Galraria.Controls.Anchor addmedal;
		protected Galraria.Controls.Anchor medallist;
		protected Galraria.Controls.Span lasttime;
		protected Galraria.Controls.Span firstip;
		protected Galraria.Controls.Span lastip;
		protected Galraria.Controls.Span posts;
		protected Galraria.Controls.Span deletes;
		protected Galraria.Controls.Span logins;
		protected Galraria.Controls.Span jointime;
		protected System.Web.UI.WebControls.TextBox truename;
		protected System.Web.UI.WebControls.TextBox password;
		protected System.Web.UI.WebControls.TextBox experience;
		protected System.Web.UI.WebControls.TextBox money;
		protected System.Web.UI.WebControls.TextBox email;
		protected System.Web.UI.WebControls.TextBox lockdays;
		protected System.Web.UI.WebControls.TextBox todayuploads;
		protected System.Web.UI.WebControls.TextBox rank;
		protected System.Web.UI.WebControls.TextBox msn;
		protected System.Web.UI.WebControls.TextBox homepage;
		protected System.Web.UI.WebControls.TextBox qq;
		protected System.Web.UI.WebControls.TextBox telephone;
		protected System.Web.UI.WebControls.TextBox mobile;
		protected System.Web.UI.WebControls.TextBox address;
		protected System.Web.UI.WebControls.TextBox face;
		protected System.Web.UI.WebControls.TextBox facewidth;
		protected System.Web.UI.WebControls.TextBox faceheight;
		protected System.Web.UI.WebControls.TextBox signature;
		protected System.Web.UI.WebControls.DropDownList sex;
		protected System.Web.UI.WebControls.DropDownList power;
		protected System.Web.UI.WebControls.DropDownList isactivated;
		protected System.Web.UI.WebControls.DropDownList ishide;
		protected Galraria.Controls.Anchor offline;
		protected Galraria.Controls.Anchor refuseip;
		protected Galraria.Controls.Span buttons;
		#region 取用户名
		private void GetName()
		{
			if(this.Get("name",Utils.CheckGetEnum.None)==string.Empty) 
			{
				this.Throw("没有获取到注册名参数");
			}
			// All later SQL and URLs read name.Text, so they see the name in the form TextEncode
			// returns, not the raw query text.
			this.name.Text=TextEncode(this.Get("name"));
			this.name.Href="../user_info.aspx?name="+Server.UrlEncode(this.name.Text);
		}
		#endregion

		#region 获取用户数据
		private void GetData()
		{
			// A request with offline=1 clears the member's isonline flag and deletes their online
			// rows before the record is read. Otherwise the link is set to reload this page with
			// offline=1.
			if(this.Get("offline")!="1") 
			{
				this.offline.Href="admin_user_alter.aspx?name="+Server.UrlEncode(this.name.Text)+"&offline=1";
			}
			else 
			{
				this.conn.Execute("update "+Utils.Fetch.TablePrefix+"user set isonline=0 where UserName='"+Utils.Text.SqlEncode(this.name.Text)+"'");
				this.conn.Execute("delete from "+Utils.Fetch.TablePrefix+"online where UserName='"+Utils.Text.SqlEncode(this.name.Text)+"'");
				this.offline.Text="已强制其下线";
				this.offline.Attributes.Add("class","t3");
			}
			string sql="select usergroupid, UserName, UserSex, UserEmail, UserInfo, UserFace, UserSign, UserPower, UserEP, [UserMoney], rank, LockUser, unlocktime, UserLogins, firstip, UserLastIP, LastLogin, JoinDate, UserTopic, UserPost, UserDel, todayuploads, isdelete, truename, isactivated, UserHidden from "+Utils.Fetch.TablePrefix+"user where UserName='"+Utils.Text.SqlEncode(this.name.Text)+"'";
			DataTable dt=this.conn.GetDataTable(sql);
			DataRow dr=null;
			if(dt.Rows.Count<1) 
			{
				this.Throw("不存在该注册名");
			}
			dr=dt.Rows[0];
			this.email.Text=dr["UserEmail"].ToString();
			this.signature.Text=dr["UserSign"].ToString();
			this.experience.Text=dr["UserEP"].ToString();
			this.money.Text=dr["UserMoney"].ToString();
			this.rank.Text=dr["rank"].ToString();
			this.logins.Text=dr["UserLogins"].ToString();
			this.firstip.Text=dr["firstip"].ToString();
			this.lastip.Text=dr["UserLastIP"].ToString();
			this.refuseip.Href="admin_refuseip.aspx?ip="+dr["UserLastIP"];
			// The casts assume LastLogin and JoinDate are not NULL.
			this.lasttime.Text=((DateTime)dr["LastLogin"]).ToString();
			this.jointime.Text=((DateTime)dr["joindate"]).ToString();
			// The post count is topics plus replies: 12 topics and 30 replies show as 42.
			this.posts.Text=((int)dr["UserTopic"]+(int)dr["UserPost"]).ToString();
			this.deletes.Text=dr["UserDel"].ToString();
			this.todayuploads.Text=dr["todayuploads"].ToString();
			this.truename.Text=dr["truename"].ToString();
			// Item 1 is selected for a true UserSex and item 0 otherwise, so the sex list needs
			// those two items in that order.
			sex.Items[((bool)dr["UserSex"])?1:0].Selected=true;
			// Once an account is activated the list is disabled, so it can only be changed for
			// accounts not yet activated.
			isactivated.Enabled=!((bool)dr["isactivated"]);
			isactivated.SelectedIndex=((bool)dr["isactivated"])?1:0;
			ishide.SelectedIndex=((bool)dr["UserHidden"])?1:0;
			// Every user group becomes an option, with rolename as text and id as value. The
			// option matching the member's usergroupid is selected, and SavePost stores the posted
			// value as usergroupid.
			DataTable rt=this.conn.GetDataTable("select * from "+Utils.Fetch.TablePrefix+"usergroups");
			for(int i=0;i<rt.Rows.Count;i++) 
			{
				this.power.Items.Add(new ListItem(rt.Rows[i]["rolename"].ToString(),rt.Rows[i]["id"].ToString()));
				if(rt.Rows[i]["id"].ToString()==dr["usergroupid"].ToString()) 
					this.power.Items[this.power.Items.Count-1].Selected=true;
			}
			// Remaining lock days are the whole days left plus one, and never below zero. An
			// unlock time 2 days 5 hours away shows 3. One that passed 5 hours ago shows 1, and
			// one that passed 1 day 2 hours ago shows 0. The string check skips a NULL unlocktime.
			if(dr["LockUser"].ToString()=="1" && dr["unlocktime"].ToString()!=string.Empty) 
			{
				TimeSpan sp=((DateTime)dr["unlocktime"]).Subtract(DateTime.Now);
				int d=Math.Max(sp.Days+1,0);
				this.lockdays.Text=d.ToString();
			}
			else 
			{
				lockdays.Text="0";
			}
			// UserFace holds either the path alone or path, width and height joined by tabs. The
			// width and height boxes are filled only when all three parts are present.
			string[] uf=dr["UserFace"].ToString().Split('\t');
			this.face.Text=uf[0];
			if(uf.Length==3)
			{
				this.facewidth.Text=uf[1];
				this.faceheight.Text=uf[2];
			}
			// UserInfo holds homepage, qq, msn, telephone, mobile and address separated by tabs.
			// If there are fewer than six fields, all six boxes stay empty.
			string[] userinfo=dr["UserInfo"].ToString().Split('\t');
			if(userinfo.Length>=6)
			{
				this.homepage.Text=userinfo[0];
				this.qq.Text=userinfo[1];
				this.msn.Text=userinfo[2];
				this.telephone.Text=userinfo[3];
				this.mobile.Text=userinfo[4];
				this.address.Text=userinfo[5];
			}
			// For a member marked deleted, the buttons span gets a notice text instead.
			if((bool)dr["isdelete"]) 
			{
				this.buttons.Text="该会员记录在废弃状态(已被删除)，无法进行编辑";
				this.buttons.Attributes.Add("class","t2");
			}
			// The $username placeholder in the two medal links is replaced with the URL-encoded
			// name.
			this.addmedal.Href=this.addmedal.Href.Replace("$username",this.Server.UrlEncode(this.name.Text));
			this.medallist.Href=this.medallist.Href.Replace("$username",this.Server.UrlEncode(this.name.Text));
		}
		#endregion

		#region 检查第一管理员
		/// <summary>
		/// 限制为第一管理员 2005.3.8
		/// </summary>
		private void CheckFirstAdmin() 
		{
			// The first admin is the admin row with the earliest addtime. Only that admin may edit
			// the first admin's own member record; every other member can be edited by any admin.
			string fir=(string) conn.GetScalar("select top 1 adduser from "+ Utils.Fetch.TablePrefix +"admin order by addtime asc");
			if(fir==this.name.Text && fir!=this.AdminName) 
				this.Throw("“"+fir+"”是默认管理员，其资料只能由本人编辑，你没有权限编辑它。");
		}
		#endregion

		#region 检查提交数据是否合法
		private void CheckPostData() 
		{
			if(!this.IsNumeric(this.experience.Text))
				this.Alert("论坛积分数必须是数字");
			if(!this.IsNumeric(this.lockdays.Text))
				this.Alert("锁定天数必须是数字");
			if(!this.IsNumeric(this.todayuploads.Text))
				this.Alert("今日已上传附件数必须是数字");
			if(this.Len(this.rank.Text)>16 || this.rank.Text.Length>12)
				this.Alert("头衔的长度必须在8个汉字或12个字母以内");
			if(this.signature.Text.Length>250)
				this.Alert("签名长度必须在250字以内");
			// Width and height are checked only when both boxes have text.
			if(this.facewidth.Text!=null && this.facewidth.Text!=string.Empty && this.faceheight.Text!=null && this.faceheight.Text!=string.Empty)
			{
				if(!this.IsNumeric(this.facewidth.Text) || !this.IsNumeric(this.faceheight.Text))
					this.Throw("头像的宽和高只能是数字");
			}
		}
		#endregion

		#region 保存编辑提交的数据
		private void SavePost() 
		{
			this.CheckPostData();
			string userinfo=Galraria.bbs.Handlers.UserHandler.MakeupUserInfo(this.homepage.Text,this.qq.Text,this.msn.Text,this.telephone.Text,this.mobile.Text,this.address.Text);
			// Tabs are removed from the path because tab separates the parts of UserFace. Width
			// and height are appended only when both are given, matching the split in GetData.
			string face=this.SqlEncode(this.face.Text).Replace("\t","");
			if(this.facewidth.Text != "" && this.faceheight.Text != "")
			{
				face=face+"\t"+this.facewidth.Text;
				face=face+"\t"+this.faceheight.Text;
			}
			// Each numeric box goes through int.Parse into the SQL. The group id comes from the
			// posted power value.
			string _sql="update "+Utils.Fetch.TablePrefix+"user set truename='"+this.SqlEncode(this.truename.Text)+"', UserSex="+int.Parse(this.sex.SelectedItem.Value)+", UserEmail='"+Utils.Text.SqlEncode(this.email.Text)+"', UserInfo='"+Utils.Text.SqlEncode(userinfo)+"', UserFace='"+Utils.Text.SqlEncode(face)+"', UserSign='"+Utils.Text.SqlEncode(this.signature.Text)+"', usergroupid="+int.Parse(this.Post("power"))+", UserEP="+int.Parse(this.experience.Text)+", [UserMoney]="+int.Parse(this.money.Text)+", todayuploads="+int.Parse(this.todayuploads.Text)+", rank='"+Utils.Text.SqlEncode(this.rank.Text)+"', isactivated="+int.Parse(this.isactivated.SelectedItem.Value)+", UserHidden="+int.Parse(this.ishide.SelectedItem.Value);
			// An empty password box leaves the stored password unchanged. Otherwise the MD5 of the
			// typed text is stored.
			if(this.password.Text!=null && this.password.Text!="") 
			{
				_sql+=", [UserPassword]='"+Utils.Text.SqlEncode(Utils.Text.MD5(this.password.Text))+"'";
			}
			// Exactly "0" unlocks the member and sets unlocktime to one day before now. Any other
			// number locks the member until that many days from now, for example 3 gives now plus
			// 3 days.
			if(this.lockdays.Text=="0") 
			{
				_sql+=", LockUser=0, unlocktime="+this.conn.DbDateAdd("d",-1,this.conn.DbDateFunc);
			}
			else 
			{
				_sql+=", LockUser=1, unlocktime="+this.conn.DbDateAdd("d",int.Parse(this.lockdays.Text),this.conn.DbDateFunc);
			}
			_sql+=" where UserName='"+Utils.Text.SqlEncode(this.name.Text)+"'";
			this.conn.Execute(_sql);
			// adv becomes true only when the config file exists and its ENABLED value parses as
			// true. Any exception while reading it leaves adv false.
			bool adv=false;
			try {
				if(System.IO.File.Exists(Utils.Fetch.MapPath("api/1.0/pdo.config"))) 
				{
					adv=bool.Parse(new Utils.Config("api/1.0/pdo.config")["ENABLED"]);
				}
			}
			catch {
				adv=false;
			}
			if(adv) 
			{
				try {
					// The type is created by name from the assembly and cast to IPDOAction. Any
					// failure during loading or in the two calls is reported through Throw with
					// the exception's message. The password is passed as typed (not hashed, and
					// possibly empty), and the face is passed without width and height.
					Galraria.bbs.IAPI.IPDOAction api=(Galraria.bbs.IAPI.IPDOAction) Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
					api.UpdateUser(this.name.Text,this.password.Text,null,this.email.Text,null,this.truename.Text,userinfo,this.face.Text,this.sex.SelectedItem.Value);
					api.LockUser(this.name.Text,this.lockdays.Text=="0"?0:1);
				}
				catch(System.Exception e) {
					this.Throw(e.Message);
				}
			}
			// The success message offers links back to this member and to the member search.
			this.Throw("恭喜，资料已编辑成功。",null,"返回查看,admin_user_alter.aspx?name="+Server.UrlEncode(this.name.Text)+"|返回会员查询页,admin_user_search.aspx?name="+Server.UrlEncode(this.name.Text)+"&action=search","admin_user_alter.aspx?name="+Server.UrlEncode(this.name.Text),false);
		
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			// GetName runs on every request, before anything else that reads name.Text.
			this.GetName();
			if(!IsPostBack) 
			{
				this.GetData();
				this.CheckFirstAdmin();
			}
			else 
			{
				this.CheckFirstAdmin();
				this.SavePost();
			}
			this.Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Page_Load is attached before base.OnInit runs.
		/// </summary>
		override protected void OnInit(EventArgs e) {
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
		private void InitializeComponent() {    
			this.Load+=new EventHandler(Page_Load);
		}
		#endregion
	}
}
