/*
 * Edits one friend-link entry kept in an XML file. On the first request it reads the entry chosen
 * by the "item" query value into the text boxes. On postback it checks the numeric fields, writes
 * the boxes back into the same entry, saves the file and redirects to the list page. Entries are
 * found by position, as the _id-th element of each tag name across the whole document.
 */
using System;
using System.Web.UI.WebControls;
using System.Xml;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_friendlink_alter 的摘要说明。
	/// </summary>
	public class admin_friendlink_alter : AdminMain
	{
		#region 全局变量声明
		protected TextBox text;
		protected TextBox url;
		protected TextBox logo;
		protected TextBox sortid;
		protected TextBox mwidth;
		protected TextBox mheight;
		/// <summary>
		/// Sort numbers are stored with this offset added and shown with it removed; for example, a
		/// shown 5 is saved as 1000005, and 1000005 read back shows as 1000000 less, which is 5.
		/// </summary>
		private int m_baseValue=1000000;
		private int _id;
		private string _filePath=Utils.Fetch.MapPath("files/localfiles/friendlink.xml");
		#endregion
		public admin_friendlink_alter()
		{
			// _id is a zero-based position used in every tag list, so text, url and logo match the
			// sortid entry only if each entry carries one of each tag.
			_id=int.Parse(Get("item",Utils.CheckGetEnum.Int));
		}
		#region 方法
		private void GetData()
		{
			XmlDocument myXmlDoc = new XmlDocument();
			myXmlDoc.Load(_filePath);
			XmlNodeList nSortID=myXmlDoc.GetElementsByTagName("sortid");
			XmlNodeList nText=myXmlDoc.GetElementsByTagName("text");
			XmlNodeList nUrl=myXmlDoc.GetElementsByTagName("url");
			XmlNodeList nLogo=myXmlDoc.GetElementsByTagName("logo");
			XmlNodeList nWidth=myXmlDoc.GetElementsByTagName("width");
			XmlNodeList nHeight=myXmlDoc.GetElementsByTagName("height");
			sortid.Text=(int.Parse(nSortID[_id].InnerText)-m_baseValue).ToString();
			text.Text=nText.Item(_id).InnerText;
			url.Text=nUrl.Item(_id).InnerText;
			logo.Text=nLogo.Item(_id).InnerText;
			// Width and height are read through the sortid element's parent, and a missing one
			// shows as an empty box.
			mwidth.Text=(nSortID[_id].ParentNode["width"]==null)?"":nSortID[_id].ParentNode["width"].InnerText;
			mheight.Text=(nSortID[_id].ParentNode["height"]==null)?"":nSortID[_id].ParentNode["height"].InnerText;
		}
		/// <summary>
		/// Returns the named child element, and appends an empty one first when it is missing, so a
		/// save adds width and height to entries that lacked them.
		/// </summary>
		private static XmlElement GetChild(XmlNode item,string name)
		{
			XmlElement child=item[name];
			if(child==null)
				child=(XmlElement)item.AppendChild(item.OwnerDocument.CreateElement(name));
			return child;
		}
		private void SavePost()
		{
			if(!IsNumeric(sortid.Text))
			{
				Throw("排序号必须是一个整数");
			}
			if(!IsNumeric(mwidth.Text))
				Throw("宽度必须是一个整数");
			if(!IsNumeric(mheight.Text))
				Throw("高度必须是一个整数");
			
			XmlDocument myXmlDoc = new XmlDocument();
			myXmlDoc.Load(_filePath);
			XmlNodeList nSortID=myXmlDoc.GetElementsByTagName("sortid");
			XmlNodeList nText=myXmlDoc.GetElementsByTagName("text");
			XmlNodeList nUrl=myXmlDoc.GetElementsByTagName("url");
			XmlNodeList nLogo=myXmlDoc.GetElementsByTagName("logo");
			XmlNodeList nWidth=myXmlDoc.GetElementsByTagName("width");
			XmlNodeList nHeight=myXmlDoc.GetElementsByTagName("height");
			nSortID.Item(_id).InnerText=(int.Parse(sortid.Text)+m_baseValue).ToString();
			nText.Item(_id).InnerText=text.Text;
			nUrl.Item(_id).InnerText=url.Text;
			nLogo.Item(_id).InnerText=logo.Text;
			GetChild(nSortID.Item(_id).ParentNode,"width").InnerText=mwidth.Text;
			GetChild(nSortID.Item(_id).ParentNode,"height").InnerText=mheight.Text;
			myXmlDoc.Save(_filePath);
			Response.Redirect("admin_friendlink.aspx");
		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// After a successful save, Response.Redirect ends the response, so Finish is not
			// reached on that path.
			if(!IsPostBack)
				GetData();
			else
				SavePost();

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
