/*
 * Edits one advertisement in files/localfiles/randadvertise.xml, chosen by the zero-based position
 * passed as ?item=. A first visit copies that item's name and content into the text boxes. A
 * postback writes the boxes back into the same elements, saves the file and returns to the list
 * page.
 */
using System;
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
    public class admin_randadvertise_alter : Galraria.bbs.Kernel.AdminMain
    {
        protected System.Web.UI.WebControls.TextBox name;
        protected System.Web.UI.WebControls.TextBox content;
        int _id;
        private string _filePath;

        public admin_randadvertise_alter()
        {
            // item must parse as an integer or the constructor throws; it is read here, before any
            // Load handler runs.
            _id = int.Parse(Get("item", Galraria.Utils.CheckGetEnum.Safety));
            _filePath = Galraria.Utils.Fetch.MapPath("files/localfiles/randadvertise.xml");
        }

        //得到XML源数据
        private void GetData()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(_filePath);

            // The index picks the _id-th name element in the whole document, which lines up with
            // the _id-th item as long as each item holds one name and one content.
            name.Text = xmlDoc.GetElementsByTagName("name").Item(_id).InnerText;
            content.Text = xmlDoc.GetElementsByTagName("content").Item(_id).InnerText;
        }

        //将提交的字段保存入XML源数据
        private void SavePost()
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(_filePath);

            // Only the text of the existing elements changes, so item order and every other item's
            // index stay the same.
            xmlDoc.GetElementsByTagName("name").Item(_id).InnerText =name.Text;
            xmlDoc.GetElementsByTagName("content").Item(_id).InnerText = content.Text;
            
            xmlDoc.Save(_filePath);

            Response.Redirect("admin_randadvertise.aspx");
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Loading happens only on the first request; on postback the text boxes hold the
            // edited values that SavePost writes.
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

        }
        #endregion
    }
}
