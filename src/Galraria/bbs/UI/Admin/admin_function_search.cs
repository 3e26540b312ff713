/*
 * Answers a menu search by matching the keyword as a substring of admin menu names and replying in
 * plain text. It sends 0 for no match, go& plus the link for a single match, or an HTML list of
 * links that open in the frmright frame.
 */
using System;
using System.Data;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	///admin_function_search 的摘要说明。
	/// </summary>
	public class admin_function_search : AdminMain
	{
		#region 全局变量声明
		private string action;
		private string keyword;
		private string str;
		#endregion
		private void Page_Load(object sender, System.EventArgs e)
		{
			// The query string value is used first, and the form value only when the query value
			// is empty.
			action = Get("action")==string.Empty?Post("action"):Get("action");
			keyword = string.Empty==Get("keyword")?Post("keyword"):Get("keyword");
			keyword=Server.UrlDecode(keyword);
			if(string.Empty==keyword)
			{
				Response.Write("0");Response.End();
			}
			else
			{
				string sql = "select * from "+Galraria.Utils.Fetch.TablePrefix+"admin_menu where name like '%"+keyword.Replace("'","''")+"%'";
				DataTable searchResult = conn.GetDataTable(sql);

				int searchRow = searchResult.Rows.Count;
			
				// With no match, str stays null, so the final write adds nothing after the 0.
				if(searchRow<=0)Response.Write("0");
				else if(searchRow==1)
				{
					str = "go&"+searchResult.Rows[0]["link"].ToString();
				}
				else
				{
					for(int i=0;i<searchRow;i++)
					{
						this.str =this.str+"["+searchResult.Rows[i]["parent"]+"]  <a href=\""+searchResult.Rows[i]["link"]+"\" target=\"frmright\">"+searchResult.Rows[i]["name"]+"</a><br /><br />"; 
					}
				}	
				Response.Write(str);Response.End();
			}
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
