/*
 * Admin page for a list of random advertisements kept in files/localfiles/randadvertise.xml, each
 * an item element with name and content children. On a first visit it either deletes the item
 * whose position is given in ?item= and redirects back, or reads the file into a DataSet and binds
 * it to the repeater with positional ids. A postback adds a new item from the two text boxes. The
 * edit page addresses items by the same zero-based position.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Galraria;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Controls;
using Galraria.Web;
using Galraria.Model;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using System.Xml;

namespace Galraria.bbs.UI.Admin
{
    public class admin_randadvertise : Galraria.bbs.Kernel.AdminMain
    {
        private string _filePath;
        protected System.Web.UI.WebControls.Repeater list;
        protected System.Web.UI.WebControls.TextBox name;
        protected System.Web.UI.WebControls.TextBox content;

        public admin_randadvertise()
        {
            // The physical path is resolved once per page instance and used by every read and
            // write below.
            _filePath = Galraria.Utils.Fetch.MapPath("files/localfiles/randadvertise.xml");
        }

        private void Roll(Object sender, RepeaterItemEventArgs e)
        {
            DataRowView row = (DataRowView)GetDataRowViewFromRepeaterItemEventArgs(e);
            if (row == null)
                return;

            Span lname = e.Item.FindControl("name") as Span;
            Anchor lremove = e.Item.FindControl("remove") as Anchor;
            Anchor lalter = e.Item.FindControl("alter") as Anchor;

            lname.Text = Server.HtmlEncode(row["name"].ToString());
            // item is the row's position, which GetData uses on a later request as the index of
            // the item element to remove.
            lremove.Href = "admin_randadvertise.aspx?item=" + row["id"];
            lalter.Href = "admin_randadvertise_alter.aspx?item=" + row["id"];
        }

        //得到XML源数据
        private void GetData()
        {
            // A numeric item query value means a delete request; the index counts item elements in
            // document order, starting from zero.
            if (IsNumeric(Get("item")))
            {
                XmlDocument remXmlDoc = new XmlDocument();
                // With no resolver, loading does not fetch external DTDs or entities.
                remXmlDoc.XmlResolver = null;
                remXmlDoc.Load(_filePath);
                XmlNode remNode = remXmlDoc.GetElementsByTagName("item").Item(System.Convert.ToInt32(Get("item")));
                remXmlDoc.DocumentElement.RemoveChild(remNode);
                remXmlDoc.Save(_filePath);
                // Response.Redirect ends the response, so after a delete the list below is not
                // built in this request.
                Response.Redirect("admin_randadvertise.aspx");
            }

            DataSet ds = new DataSet();
            ds.ReadXml(_filePath);
            // A file whose root has no item children yields no table, which leaves the repeater
            // unbound.
            if (ds.Tables.Count != 0)
            {
                    DataTable dt = ds.Tables[0];
                    // The id column is each row's position, so the third item gets 2, matching the
                    // index used for removal and editing.
                    dt.Columns.Add("id");   //添加id作为删除参数
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dt.Rows[i]["id"] = i.ToString();
                    }
                    dt.AcceptChanges();
                    DataView view = dt.DefaultView;
                    view.Sort = "id asc";

                    list.DataSource = view;
                    list.DataBind();
            }
             
            ds.Dispose();
        }

        //将提交的字段保存入XML源数据
        private void SavePost()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(_filePath);
            XmlElement ele = xmlDoc.CreateElement("item");
            // Prepending makes the new item index 0 and moves every existing item up by one, so an
            // item that was at 0 is now at 1.
            xmlDoc.DocumentElement.PrependChild(ele);

            XmlElement elename = xmlDoc.CreateElement("name");
            XmlElement elecontent = xmlDoc.CreateElement("content");

            ele.AppendChild(elename);
            ele.AppendChild(elecontent);

            elename.InnerText = name.Text;
            elecontent.InnerText = content.Text;

            xmlDoc.Save(_filePath);
            // Redirecting turns the postback into a fresh GET, so the list is rebuilt from the
            // saved file.
            Response.Redirect("admin_randadvertise.aspx");
        }
		
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!IsPostBack)
            {
                GetData();
            }
            else
            {
                SavePost();
            }
			
            Finish();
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
            list.ItemCreated += new RepeaterItemEventHandler(Roll);
        }
        #endregion
    }
}
