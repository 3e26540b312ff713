/*
 * Serves an admin page for topic recommendations. On a first load it either binds a list or fills
 * an edit form, depending on the action value. On a postback it checks the posted CommendID and
 * then saves, deletes or audits through TopicCommend. OnInit runs InitializeComponent, which wires
 * Page_Load to the request and Roll to each repeater row as it is created.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	///	等待审核用户编辑
	/// </summary>
	public class admin_commend : AdminMain
    {
        #region 变量和属性区域

        protected Repeater list;
        protected Pager pager;

        /// <summary>
        /// Holds the request's action: empty for the default list, "set" for the edit form, and
        /// "saveset", "delete" or "audit" on postback.
        /// </summary>
        private string _action = "";              // 远访问的目的

        public string Action
        {
            get { return _action; }
        }
        #endregion
		
		private void Page_Load(object sender, System.EventArgs e)
        {
            //类型判断（action='set'：为设置向导；action=“save”：保存设置；空：显示列表）
            _action = Get("action").Length > 0 ? Get("action") : Post("action");

            if (!IsPostBack) //非提交
            {
                TopicCommend tc = new TopicCommend();
                // 会员推荐的显示和操作
                if (_action == string.Empty)
                {
                    // With no action, AuditRecommendation's rows are listed; any unrecognized
                    // action falls to the final else and lists ReadAllRecommendation instead.
                    list.DataSource = tc.AuditRecommendation(0, conn);
                    list.DataBind();
                }
                else if ("set" == _action)
                {
                    //是否是纯数字
                    string commendid = Get("commendid");
                    // A non-numeric commendid skips the read and leaves the form controls unset.
                    if (Text.IsNumeric(commendid))
                    {
                        DataTable dt = tc.ReadRecommendationByCommendID(0, conn, commendid);
                        // Only an exact single match fills the form; zero or several rows leave it
                        // blank.
                        if (dt.Rows.Count == 1)
                        { // 设置会员推荐的具体项目
                            TextBox AliasTitle = FindControl("AliasTitle") as TextBox;
                            Span Title = FindControl("Title") as Span;
                            Span CommendID = FindControl("CommendID") as Span;
                            Title.Text = dt.Rows[0]["Title"].ToString();
                            AliasTitle.Text = dt.Rows[0]["AliasTitle"].ToString();
                            // The id goes into a hidden CommendID field so the saveset postback
                            // sends it back.
                            CommendID.Text = "<input type=\"hidden\" name=\"CommendID\" value=\""+ dt.Rows[0]["commendid"].ToString() +"\">";
                        }
                    }
                }
                else
                {
                    list.DataSource = tc.ReadAllRecommendation(0, conn);
                    list.DataBind();
                }
            }
            else
            {
                TopicCommend tc = new TopicCommend();
                string CommendID = Post("CommendID");
                // The whole CommendID value must pass the number-list check before any action; the
                // return then skips the switch.
                if (!Text.IsNumberList(CommendID))
                {
                    Throw("发现危险参数!");
                    Response.Write(CommendID);
                    return;
                }

                switch (_action)
                {
                    case "saveset": //设置单个会员推荐
                        string AliasTitle = Post("AliasTitle");
                        // saveset edits one record, so it also needs a single number; int.Parse
                        // runs only after that check.
                        if (Text.IsNumeric(CommendID))
                            tc.Audit(int.Parse(CommendID), conn, AliasTitle);
                        else
                            Throw("发现危险参数!");
                        break;
                    case "delete":
                        // The list string is passed to DeleteCommend unparsed.
                        tc.DeleteCommend(CommendID, conn);
                        break;
                    case "audit":
                        if (Text.IsNumberList(CommendID))
                            tc.Audit(CommendID, conn);
                        break;
                }
                // Reached after every case, including an action the switch does not match.
                Throw("操作成功!");
            }
		}

        /// <summary>
        /// 循环会员推荐项
        /// </summary>
        private void Roll(Object sender, RepeaterItemEventArgs e)
        {
            //操作按钮
            Anchor Modify = e.Item.FindControl("Modify") as Anchor;
            Anchor Title = e.Item.FindControl("Title") as Anchor;
            Span CommendID = e.Item.FindControl("CommendID") as Span;
            TextBox AliasTitle = e.Item.FindControl("AliasTitle") as TextBox;
            Anchor PostUserName = e.Item.FindControl("PostUserName") as Anchor;
            Span DateAndTime = e.Item.FindControl("DateAndTime") as Span;
            Span AuditStatu = e.Item.FindControl("AuditStatu") as Span;

            // Returns without binding when no row view is found for the item.
            DataRowView drv = GetDataRowViewFromRepeaterItemEventArgs(e);
            if (drv == null)
                return;
            
            //绑定项
            CommendID.Text = "<input type=\"checkbox\" name=\"CommendID\" value=\"" + drv["CommendID"].ToString() + "\" class=\"smallbox\"/>";
            // A non-blank AliasTitle replaces the link text; an AliasTitle of "  " trims to empty,
            // so Title shows, and the tooltip keeps Title either way.
            Title.Text = drv["AliasTitle"].ToString().Trim().Length > 0 ? drv["AliasTitle"].ToString() : drv["Title"].ToString();
            Title.Href = "../topic.aspx?topicid=" + drv["topicid"].ToString();
            Title.Attributes.Add("target", "_blank");
            Title.Attributes.Add("title", drv["Title"].ToString());
            PostUserName.Text = drv["PostUserName"].ToString();
            PostUserName.Href = "admin_user_alter.aspx?name=" + drv["PostUserName"].ToString();

            DateAndTime.Text = drv["DateAndTime"].ToString();
            // isAudit is lowered before comparing, so a boolean "True" counts as audited; anything
            // else gets the unaudited label.
            AuditStatu.Text = "true" == drv["isAudit"].ToString().ToLower() ? "<font color=\"green\"><b>已审</b></font>" : "<b>未审</b>";
            Modify.Text = "修改";
            // Links back to this page with action=set, which Page_Load uses to fill the edit form.
            Modify.Href = "?action=set&commendid=" + drv["CommendID"].ToString();
        }

        #region Web 窗体设计器生成的代码
        override protected void OnInit(EventArgs e)
		{
			// Runs before base.OnInit, so the handlers are attached before Load fires.
			InitializeComponent();
			base.OnInit(e);
		}
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
            this.list.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Roll);
		}
		#endregion
	}
}
