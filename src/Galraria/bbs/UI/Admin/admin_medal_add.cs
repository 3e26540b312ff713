/*
 * Grants a medal to a named user. On the first request it fills the user name from the query
 * string and lists the medals in medal.xml through a repeater. Roll fills each row and makes a
 * click pass that medal's icon and name to the client-side onclicktr. On postback SavePost checks
 * the inputs, confirms the user exists, inserts a medal row and clears the "usermedal" cache, or
 * reports that the user does not exist.
 */
namespace Galraria.bbs.UI.Admin
{
	using System;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.Web;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
    
	using Galraria.Data;
	using Galraria.bbs.UI;
	using Galraria.bbs.Entity;
	using Galraria.Utils;
	using Galraria.Controls;

	public class admin_medal_add : Galraria.bbs.Kernel.AdminMain
	{
		protected System.Web.UI.WebControls.TextBox username;
		protected System.Web.UI.WebControls.TextBox medal;
		protected System.Web.UI.WebControls.TextBox remark;
		protected System.Web.UI.WebControls.Repeater list;

		string _filePath;
		string _skin;
		public admin_medal_add()
		{
			// The medal list path is resolved once, when the page object is built.
			_filePath = Fetch.MapPath("files/localfiles/medal.xml");
		}
		/// <summary>
		/// Skin is only built the first time a row needs a non-default skin path, then reused for
		/// every later row.
		/// </summary>
		private string skin
		{
			get
			{
				if(_skin==null)
				{
					_skin=new Skin().SkinName;
				}
				return _skin;
			}
		}
		
		private void CheckPost()
		{
			// The user name is trimmed before this test but the medal text is not, so a medal made
			// only of spaces gets past it.
			if(username.Text.Trim()==string.Empty)
			{
				Alert("请输入授予的用户名");
			}
			if(medal.Text=="")
			{
				Alert("请选择勋章");
			}
		}
		private void GetData()
		{
			username.Text = Get("name");
			DataSet ds = new DataSet();
			ds.ReadXml(_filePath);
			// If the XML file yields no table, the repeater is never bound and the list is empty.
			if(ds.Tables.Count!=0)
			{
				DataTable dt=ds.Tables[0];
				// Each row gets its position as its id, so the third medal gets "2"; AcceptChanges
				// marks the rows as unchanged.
				dt.Columns.Add("id");
				for(int i=0;i<dt.Rows.Count;i++)
				{
					dt.Rows[i]["id"]=i.ToString();
				}
				dt.AcceptChanges();
				DataView dv = dt.DefaultView;
				list.DataSource = dv;
				list.DataBind();
			}
			ds.Dispose();
		}
		private void Roll(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
		{
			DataRowView row=GetDataRowViewFromRepeaterItemEventArgs(e);
			// Repeater items that give no data row are left untouched.
			if(row==null)
			{
				return;
			}			
			Span name=e.Item.FindControl("name") as Span;
			Span remark=e.Item.FindControl("remark") as Span;
			Span icon = e.Item.FindControl("icon") as Span;
			Galraria.Controls.Img iconshow=e.Item.FindControl("iconshow") as Galraria.Controls.Img;
			HtmlTableRow tr = e.Item.FindControl("row") as HtmlTableRow;
			name.Text=row["Name"].ToString();
			remark.Text=row["Remark"].ToString();
			icon.Text=row["Icon"].ToString();
			// An empty or "default" DefaultSkin uses a fixed path, so icon "a.gif" becomes
			// ../templates/default/skins/default/medal/a.gif; any other value uses the current
			// template and skin.
			if(string.Empty==Galraria.Utils.Config.Settings["DefaultSkin"].ToString() || Galraria.Utils.Config.Settings["DefaultSkin"].ToString()=="default")
			{
				iconshow.Src = "../templates/"+"default/skins/default/medal/"+row["Icon"].ToString();
			}
			else
			{
				iconshow.Src = "../templates/"+Fetch.CurrentTemplateName+"/skins/"+skin+"/medal/"+row["Icon"].ToString();
			}
			tr.Attributes.Add("onclick","onclicktr('"+row["Icon"].ToString()+"','"+row["Name"].ToString()+"')");
		}
		private void SavePost()
		{
			CheckPost();
			int cnt=0;
			// Counts users whose name equals the text as entered; only a count above zero leads to
			// the insert.
			cnt=System.Convert.ToInt32(conn.GetScalar("select count(*) as total from "+Fetch.TablePrefix+"user where username ='"+SqlEncode(username.Text)+"'"));
			if(cnt>0)
			{
				conn.Execute("insert into "+Fetch.TablePrefix+"medal (username, medal, remark) values ('"+SqlEncode(username.Text)+"', '"+SqlEncode(medal.Text)+"', '"+SqlEncode(remark.Text)+"')");
				// Clearing "usermedal" means the next read of user medals picks up this grant.
				Caching.Remove("usermedal");
				Throw("成功授于勋章。",null,"返回继续授予勋章,admin_medal_add.aspx",null,false);
			}
			else
			{
				Throw("不存在该用户。",null,"返回重新授予勋章,admin_medal_add.aspx",null,false);
			}
		}

		#region Web Form Designer generated code

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			if(IsPostBack==false)
			{
				GetData();
			}
			else
			{
				SavePost();
			}
			Finish();
		}
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			this.list.ItemCreated+=new RepeaterItemEventHandler(Roll);
		}
		#endregion
	}
}
