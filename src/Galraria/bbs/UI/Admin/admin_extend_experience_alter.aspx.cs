/*
 * Edits one entry of an extension points configuration kept in an XML file, picked by the "field"
 * query value. On the first request, GetData reads the file into a DataSet and fills the form
 * controls from the matching row. On postback, SavePost writes the form values back into the
 * matching Item elements, saves the file, clears the "ExtExps" cache entry and redirects to the
 * list page.
 */
using System;
using Galraria.Utils;
namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_extend_experience_alter 的摘要说明。
	/// </summary>
	public class admin_extend_experience_alter : Galraria.bbs.Kernel.AdminMain
	{
		#region 接口元素
		protected System.Web.UI.WebControls.TextBox name;		
		protected System.Web.UI.WebControls.TextBox unit;
		protected System.Web.UI.WebControls.TextBox initialization;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox enabled;
		protected System.Web.UI.HtmlControls.HtmlInputCheckBox visibled;
		protected Galraria.Controls.Span field;
		#endregion
		private string _field;
		private string _FilePath;
		public admin_extend_experience_alter()
		{
			// Read once here and shared by GetData and SavePost to find the entry.
			_field = Get("field");
			_FilePath = Galraria.Utils.Fetch.MapPath("files/localfiles/exexp.xml");
		}

		#region 数据操作

		private void GetData()
		{
			System.Data.DataSet ds=new System.Data.DataSet();
			ds.ReadXml(_FilePath);
			if(ds.Tables.Count==0)
			{
				Throw("没有读取到扩展积分配置信息。");
			}
			// Quotes are doubled so the value stays one literal in the filter, e.g. O'x becomes
			// 'O''x'; null becomes empty.
			System.Data.DataRow[] drs=ds.Tables[0].Select("field='" + (_field ?? "").Replace("'", "''") + "'");
			if(drs.Length==0)
			{
				Throw("没有读取到扩展积分配置信息。");
			}
			field.Text=_field;
			name.Text=drs[0]["Name"].ToString();
			unit.Text=drs[0]["Unit"].ToString();
			initialization.Text=drs[0]["Initialization"].ToString();
			// bool.Parse accepts only True or False, ignoring case, which is what SavePost writes
			// through bool.ToString.
			enabled.Checked=bool.Parse(drs[0]["Enabled"].ToString());
			visibled.Checked=bool.Parse(drs[0]["Visible"].ToString());
		}

		private void SavePost()
		{
			System.Xml.XmlDocument xml=new System.Xml.XmlDocument();
			// With no resolver, external resources such as DTDs are not fetched while loading.
			xml.XmlResolver=null;
			xml.Load(_FilePath);
			foreach(System.Xml.XmlElement item in xml.GetElementsByTagName("Item"))
			{
				// Every Item whose Field matches is updated, duplicates included.
				if(item.SelectSingleNode("Field").InnerText==_field)
				{
					item.SelectSingleNode("Name").InnerText=name.Text;
					item.SelectSingleNode("Unit").InnerText=unit.Text;
					item.SelectSingleNode("Initialization").InnerText=initialization.Text;
					item.SelectSingleNode("Enabled").InnerText=enabled.Checked.ToString();
					item.SelectSingleNode("Visible").InnerText=visibled.Checked.ToString();
				}
			}
			xml.Save(_FilePath);
			// Removed after saving so a copy cached under "ExtExps" is not reused.
			Galraria.Utils.Caching.Remove("ExtExps");
			Response.Redirect("admin_extend_experience.aspx");
		}

		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			if(!IsPostBack)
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
