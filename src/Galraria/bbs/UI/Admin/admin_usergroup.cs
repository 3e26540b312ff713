/*
 * Admin page that lists every user group. Page_Load shows the current skin name and binds the
 * repeater, and Roll fills each row with an edit link, icon, id, title, required mark and enabled
 * state. The skin name is resolved once through a lazy property and reused in every row's icon
 * path.
 */
using System;
using System.Web.UI.WebControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Web;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 用户组管理列表页面。
	/// </summary>
	public class admin_usergroup : AdminMain
	{
		protected Repeater list;
        protected Span skinname;
        private string _skin;
        /// <summary>
        /// Created on first access only, then cached for the rest of the request.
        /// </summary>
        private string skin
        {
            get
            {
                if (_skin == null)
                {
                    _skin = (new Skin()).SkinName;
                }
                return _skin;
            }
        }
		private void RepeatGroups()
		{
			// The id is aliased as UserGroupID, so each row exposes it under the name Roll reads.
			list.DataSource = conn.GetDataTable("select *, id as UserGroupID from " + Fetch.TablePrefix + "UserGroups");
			list.DataBind();
		}
		private void Roll(object sender, RepeaterItemEventArgs e)
		{
			System.Data.DataRowView objLi = GetDataRowViewFromRepeaterItemEventArgs(e);
			if(objLi == null)return;
			Anchor alter = e.Item.FindControl("alter") as Anchor;
			Img icon = e.Item.FindControl("icon") as Img;
			Span groupid = e.Item.FindControl("groupid") as Span;
			Span groupname = e.Item.FindControl("groupname") as Span;
			Span enabled = e.Item.FindControl("enabled") as Span;
			Span required = e.Item.FindControl("required") as Span;

			alter.Href = "admin_usergroup_alter.aspx?id=" + objLi["UserGroupID"];
			icon.Src = objLi["TitlePic"].ToString();
			// An empty TitlePic leaves the icon without a source. Otherwise "$skin" is replaced
			// and the path made relative to the parent folder, so "images/$skin/g.gif" with skin
			// "blue" becomes "../images/blue/g.gif".
			if(icon.Src != string.Empty)icon.Src = "../" + icon.Src.Replace("$skin",skin);
			groupid.Text = objLi["UserGroupID"].ToString();
			groupname.Text = objLi["title"].ToString();
			bool isRequired = (bool)objLi["Required"];
			if(isRequired)
			{
				required.Text = "<b>√</b>";
				// Built-in groups 0, 1, 7, 8 and 9 get a label naming their role; any other
				// required group shows only the check mark.
				switch(groupid.Text)
				{
					case "0":;required.Text += " <span class='t3'>(游客组)</span>";break;
					case "1":;required.Text += " <span class='t3'>(普通注册用户组)</span>";break;
					case "7":;required.Text += " <span class='t3'>(版主组)</span>";break;
					case "8":;required.Text += " <span class='t3'>(超级版主组)</span>";break;
					case "9":;required.Text += " <span class='t3'>(管理员组)</span>";break;
				}
			}
			bool isEnabled = (bool)objLi["Enabled"];
			if(isEnabled)
			{
				// An enabled required group reads "must be enabled" rather than plain "enabled".
				enabled.Text = isRequired?"必须启用":"已启用";
				enabled.Attributes.Add("style","color:green");
			}
			else
			{
				enabled.Text = "未启用";
				enabled.Attributes.Add("style","color:red");
			}
		}
		private void Page_Load(object sender, EventArgs e)
		{
            skinname.Text = skin;
			RepeatGroups();
			Finish();		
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
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
			list.ItemCreated += new RepeaterItemEventHandler(Roll);
		}
		#endregion

    }
}
