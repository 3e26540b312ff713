/*
 * Lists the categories of one board and adds new ones. A first visit binds all class rows for the
 * boardid query value to the inclass repeater. Its ItemCreated handler, Roll, fills each row's
 * name, description, edit link and delete link. A postback goes to CheckPost, which inserts a row
 * into the class table and reports success.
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
	///		admin_class_add 的摘要说明
	/// </summary>
	public class admin_class_add : AdminMain
	{
        protected Repeater inclass;         // 列表
        protected Anchor returntoboard;     // 返回查看链接


        /// <summary>
        /// 绑定每一行分类
        /// </summary>
        private void Roll(Object sender, RepeaterItemEventArgs e)
        {
            // A null result means the item has no data row, so it is left unchanged.
            DataRowView drv = GetDataRowViewFromRepeaterItemEventArgs(e);
            if (drv == null)
                return;

            Anchor alter = e.Item.FindControl("alter") as Anchor; // 修改链接
            Anchor remove = e.Item.FindControl("remove") as Anchor; // 删除链接
            Span classname = e.Item.FindControl("classname") as Span; // 分类名称
            Span desc = e.Item.FindControl("desc") as Span; // 分类说明

            //绑定项目
            classname.Text = TextEncode(drv["classname"]);
            // Name and description go through TextEncode before display; the ids in the links
            // below come straight from the row.
            desc.Text = TextEncode(drv["description"]);

            alter.Href = "admin_class_alter.aspx?classid=" + drv["id"] + "&boardid=" + drv["boardid"];
            remove.Href = "admin_class_remove.aspx?classid=" + drv["id"];
            // The delete link is followed only if the browser confirm dialog returns true.
            remove.Attributes.Add("onclick", "return confirm('确定要删除吗?')");
        }

        /// <summary>
		/// 检查提交
		/// </summary>
		private void CheckPost()
		{
            //检查类型名称
			if(Post("classname") == "")
				Throw("分类名称必须填写");
			
            //插入数据库
			conn.Execute("insert into " + Fetch.TablePrefix + "class(classname, description, boardid) values('"+Text.SqlEncode(Post("classname"))+"','"+ Text.SqlEncode(Post("description")) +"', "+ int.Parse(Get("boardid")) +")");
			
            //提示成功
			Throw("添加成功。", null, "返回版面分类列表," + Fetch.CurrentUrl);
		}

        /// <summary>
        /// A postback here means the add form was submitted.
        /// </summary>
        private void Page_Load(System.Object sender, EventArgs e)
		{
            //检查提交
			if(IsPostBack)
				CheckPost();
			else
			{   //取出当面分类列表
				// boardid is parsed as int, so a missing or non-numeric value throws before the
				// query runs.
				string m_strSQL="select * from "+ Fetch.TablePrefix +"class where boardid="+int.Parse(Get("boardid"))+"";
				DataTable dt=conn.GetDataTable(m_strSQL);
				//绑定列表
				inclass.DataSource = dt;
				inclass.DataBind();

                //绑定链接
				returntoboard.Href = "admin_board_alter.aspx?boardid=" + Text.SqlEncode(Get("boardid"));
			}

			Finish(); //清空资源，输出模板
		}


		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			
			InitializeComponent();
			base.OnInit(e);
		}
		
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
            this.inclass.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Roll);
		}
		#endregion
	}
}
