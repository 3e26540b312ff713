/*
 * Manages a list of links kept in an XML file. On a first request it lists the items, and if the
 * query carries a numeric item index it deletes that item first. A postback adds a new item from
 * the form fields. GetData loads the file into a DataSet, numbers the rows and binds a sorted view
 * to the repeater, and the repeater's ItemCreated handler Roll fills each row's controls. Sort
 * numbers are stored offset by m_baseValue and shifted back for display.
 */
using System;
using System.Web.UI.WebControls;
using System.Data;
using System.Xml;
using Galraria.Utils;
using Galraria.Controls;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_friendlink 的摘要说明。
	/// </summary>
	public class admin_friendlink : AdminMain
	{
		#region 全局变量声明
		/// <summary>
		/// Added to each stored sort number so the values share one digit count: 5 and 12 become
		/// 1000005 and 1000012, which sort in numeric order even when compared as text.
		/// </summary>
		private int m_baseValue=1000000;
		private string _filePath=Fetch.MapPath("files/localfiles/friendlink.xml");
		protected Repeater list;
		protected TextBox text;
		protected TextBox url;
		protected TextBox logo;
		protected TextBox sortid;
		protected TextBox mwidth;
		protected TextBox mheight;
		#endregion

		#region 方法
		private void Roll(object sender,RepeaterItemEventArgs e)
		{
			DataRowView dr=GetDataRowViewFromRepeaterItemEventArgs(e);
			if(null==dr)
				return;
			
			Span sp_sortid=e.Item.FindControl("sortid") as Span;
			Span sp_text=e.Item.FindControl("text") as Span;
			Img img_logo=e.Item.FindControl("logo") as Img;
			Anchor a_url=e.Item.FindControl("url") as Anchor;
			Anchor a_remove=e.Item.FindControl("remove") as Anchor;
			Anchor a_alter=e.Item.FindControl("alter") as Anchor;
			e.Item.FindControl("mwidth");
			e.Item.FindControl("mheight");

			sp_sortid.Text=(int.Parse(dr["sortid"].ToString())-m_baseValue).ToString();
			sp_text.Text=dr["text"].ToString();
			img_logo.Attributes.Add("alt",dr["text"].ToString());
			
			if(dr["logo"] is System.DBNull)
				img_logo.Visible=false;
			else
			{
				string sr_logo=dr["logo"].ToString();
				// Relative logo paths get a ../ prefix so they resolve one folder above this page.
				img_logo.Src=RegExp.IsRelativePath(sr_logo)?"../"+sr_logo:sr_logo;
			}
			a_url.Text = a_url.Href = dr["url"].ToString();
			a_remove.Href=string.Concat("admin_friendlink.aspx?item=",dr["id"]);
			a_alter.Href=string.Concat("admin_friendlink_alter.aspx?item=",dr["id"]);
		}
		private void GetData()
		{
			if(IsNumeric(Get("item")))//删除指定项
			{
				XmlDocument myXmlDoc = new XmlDocument();
				myXmlDoc.Load(_filePath);
				// The index counts item elements in document order, which matches the id given to
				// each row below before the view is sorted.
				XmlNode delNode = ((XmlNodeList)myXmlDoc.GetElementsByTagName("item")).Item(int.Parse(Get("item")));
				myXmlDoc.DocumentElement.RemoveChild(delNode);
				myXmlDoc.Save(_filePath);
				// Redirect ends the request, so the list is rebuilt on a fresh load without the
				// item query.
				Response.Redirect("admin_friendlink.aspx");
			}
			DataSet ds=new DataSet(); 
			ds.ReadXml(_filePath);
			// A file with no items yields no table, and the repeater is then left unbound.
			if(ds.Tables.Count!=0)
			{
				DataTable dt=ds.Tables[0];
				// Each row's position becomes the id used in its remove and alter links.
				dt.Columns.Add("id");
				for(int i=0;i<dt.Rows.Count;i++)
					dt.Rows[i]["id"]=i.ToString();
				dt.AcceptChanges();
				DataView dv=dt.DefaultView;
				dv.Sort="sortid asc";
				list.DataSource=dv;
				list.DataBind();
			}
			ds.Dispose();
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
			XmlElement root = myXmlDoc.DocumentElement;
			XmlElement node = myXmlDoc.CreateElement("item");
			// Placing the new item first does not affect the display, because the view sorts by
			// sortid.
			root.PrependChild(node);
			XmlElement nSortID=myXmlDoc.CreateElement("sortid");
			XmlElement nText=myXmlDoc.CreateElement("text");
			XmlElement nUrl=myXmlDoc.CreateElement("url");
			XmlElement nLogo=myXmlDoc.CreateElement("logo");
			XmlElement nWidth=myXmlDoc.CreateElement("width");
			XmlElement nHeight=myXmlDoc.CreateElement("height");
			node.AppendChild(nSortID);
			node.AppendChild(nText);
			node.AppendChild(nUrl);
			node.AppendChild(nLogo);
			node.AppendChild(nWidth);
			node.AppendChild(nHeight);
			nSortID.InnerText=(int.Parse(sortid.Text)+m_baseValue).ToString();
			nText.InnerText=HtmlEncode(text.Text);
			nUrl.InnerText=HtmlEncode(url.Text);
			nLogo.InnerText=HtmlEncode(logo.Text);
			// Parsing and reprinting stores the number in canonical form, so 007 becomes 7.
			nWidth.InnerText=int.Parse(mwidth.Text).ToString();
			nHeight.InnerText=int.Parse(mheight.Text).ToString();
			myXmlDoc.Save(_filePath);
			Response.Redirect("admin_friendlink.aspx");
		}
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// A first load lists items or deletes one, and every postback saves a new item.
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
			list.ItemCreated+=new RepeaterItemEventHandler(this.Roll);
		}
		#endregion
	}
}
