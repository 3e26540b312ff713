/*
 * Edits one category's name and description. A first visit loads the class row for classid into
 * the two text boxes. A postback requires a name, updates that row and links back to the category
 * list for boardid.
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
	///		admin_class_alter 的摘要说明
	/// </summary>
	public class admin_class_alter : AdminMain
	{
        protected TextBox classname;    // 类型名称
        protected TextBox description;  // 类型说明
        protected Anchor returnto;      // 返回链接


        /// <summary>
        /// 处理提交的数据
        /// </summary>
		private void CheckPost()
		{
            //检查提交
            if (Post("classname") == "")
                Throw("分类名称必须填写");

            //更新数据库
			conn.Execute("update "+ Fetch.TablePrefix +"class set classname='"+ SqlEncode(Post("classname")) +"', description='"+ SqlEncode(Post("description")) +"' where id="+ int.Parse(Get("classid")) +"");
			
            //提示成功
			Throw("修改成功。",null,"返回版面分类列表,admin_class_add.aspx?boardid="+Get("boardid"));
		}

        /// <summary>
        /// 加载页面内容
        /// </summary>
        private void Page_Load(System.Object sender, EventArgs e)
        {

            if (IsPostBack)
                CheckPost();
            else
            {
                //初始化数据
                string m_strSQL = "select * from " + Fetch.TablePrefix + "class where id=" + int.Parse(Get("classid"));
                DataTable dr = conn.GetDataTable(m_strSQL);

                // If no row matches classid, the table is empty and Rows[0] throws
                // IndexOutOfRangeException.
                classname.Text=dr.Rows[0]["classname"].ToString(); 	
                description.Text=dr.Rows[0]["description"].ToString();

                // boardid is used here only to build the link back to admin_class_add.
                returnto.Href = "admin_class_add.aspx?boardid=" + Get("boardid");
            }

            Finish(); //清空资源，输出页面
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
		}
		#endregion
	}
}
