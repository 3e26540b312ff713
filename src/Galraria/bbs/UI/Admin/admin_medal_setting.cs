/*
 * Edits the forum medal list kept in an XML file, where each Item element holds Name, Remark and
 * Icon. A first request renders every item as an editable table row, after optionally removing the
 * item whose position is given in the query. A postback writes the edited fields back, appends a
 * new item, and then removes the ticked ones. Items are known only by their position in the file,
 * so the row index ties form fields to nodes.
 */
namespace Galraria.bbs.UI.Admin
{
	using System;
	using System.Data;
	using System.Xml;
	using Galraria.Utils;
	using Galraria.Controls;
	using Galraria.Data;
	using Galraria.bbs.UI;

	public class admin_medal_setting : Galraria.bbs.Kernel.AdminMain
	{
		string _filePath;
		protected Place list;
		public admin_medal_setting()
		{
			_filePath = Fetch.MapPath("files/localfiles/medal.xml");
		}

		private void GetData()
		{
			// A numeric "item" query value removes the Item at that zero-based position before the
			// list is shown.
			if(IsNumeric(Get("item")))
			{
				XmlDocument doc=new XmlDocument();
				doc.Load(_filePath);
				XmlNode node;
				node=doc.GetElementsByTagName("Item").Item(int.Parse(Get("item")));
				doc.DocumentElement.RemoveChild(node);
				doc.Save(_filePath);
			}
			DataSet ds = new DataSet();
			ds.ReadXml(_filePath);
			if(ds.Tables.Count!=0)
			{
				int i=0;
				foreach(DataRow row in ds.Tables[0].Rows)
				{
					list.InnerText+="<tr>";
					// The checkbox value and the field name suffixes are the row position i, which
					// matches the order in which SavePost and Delete walk the nodes.
					list.InnerText+="<td><input name='delete' type='checkbox' value ='"+i+"' class='smallbox' /></td>";
					list.InnerText+="<td><input name='name"+i+"' type='text' value ='"+row["Name"]+"' /></td>";
					list.InnerText+="<td><input name='remark"+i+"' type='text' value ='"+row["Remark"]+"' size='40'/></td>";
					list.InnerText+="<td><input name='icon"+i+"' type='text' value ='"+row["Icon"]+"' onblur='onInputIcon(this)'/></td>";
					list.InnerText+="<td><span id='icon" + i + "show" + "'></span></td>";
					list.InnerText+="</tr>";
					i++;
				}
			}
			ds.Dispose();
		}
		private void Add()
		{
			// An empty new name means no item is added.
			if(Post("newName")=="")
			{
				return;
			}
			
			XmlDocument doc=new XmlDocument();
			doc.Load(_filePath);
			XmlElement item = doc.CreateElement("Item");
			doc.DocumentElement.AppendChild(item);
			XmlElement name= doc.CreateElement("Name");
			XmlElement remark= doc.CreateElement("Remark");
			XmlElement icon= doc.CreateElement("Icon");
			item.AppendChild(name);
			item.AppendChild(remark);
			item.AppendChild(icon);
			name.InnerText=Post("newName");
			remark.InnerText = Post("newRemark");
			icon.InnerText = Post("newIcon");
			doc.Save(_filePath);
		}

		private void Delete()
		{
			// Posted indexes are positions from render time, so every node is looked up before any
			// is removed to keep removals from shifting later positions; a non-numeric entry makes
			// int.Parse throw.
			if(Post("delete")=="")
			{
				return;
			}
			XmlDocument doc=new XmlDocument();
			doc.Load(_filePath);
			string[] strArr=Post("delete").Split(',');
			XmlNodeList nodeList=doc.GetElementsByTagName("Item");
			XmlNode[] nodeArr = new XmlNode[strArr.Length];
			int i=0;
			foreach(string str in strArr)
			{
				nodeArr[i]=nodeList.Item(int.Parse(str));
				i++;
			}
			foreach(XmlNode node in nodeArr)
			{
				doc.DocumentElement.RemoveChild(node);
			}
			doc.Save(_filePath);
		}
		private void SavePost()
		{
			XmlDocument doc=new XmlDocument();
			doc.Load(_filePath);
			// Takes the children of the Medal root in order and sets each from the posted fields
			// with the same index.
			XmlNodeList nodeList=doc.SelectSingleNode("Medal").ChildNodes;
			int i=0;
			foreach(XmlNode node in nodeList)
			{
				node.SelectSingleNode("Name").InnerText=Post("Name"+i);
				node.SelectSingleNode("Remark").InnerText=Post("Remark"+i);
				node.SelectSingleNode("Icon").InnerText=Post("Icon"+i);
				i++;
			}
			doc.Save(_filePath);
			// Add appends at the end, so running it before Delete leaves the positions Delete uses
			// unchanged.
			Add();
			Delete();
			// Shows a completion message with a link back to the medal list.
			Throw("论坛勋章已经更新。",null,"返回勋章列表,admin_medal_setting.aspx",null,false);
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


		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		Required method for Designer support - do not modify
		///		the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{    
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
