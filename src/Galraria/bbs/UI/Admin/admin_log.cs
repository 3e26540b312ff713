/*
 * Lists, filters, pages and deletes forum log records in the admin area. Page_Load reads BoardID,
 * LogType and KeyType from the query string. It then handles a posted batch delete or a full
 * clear. After that, SetPageIndex builds the shared _sqlFilter and the pager state, and RepeatLogs
 * reads one page of rows with that filter. Roll fills each repeater row, and its checkboxes supply
 * the ids for the next postback's delete.
 */
namespace Galraria.bbs.UI.Admin
{
	using System;
	using System.Data;
	using System.Data.SqlClient;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Galraria.Controls;
	using Galraria.Utils;
	using Galraria.Data;
	using Galraria.bbs.UI;
    
	public class admin_log : Galraria.bbs.Kernel.AdminMain
	{
		protected System.Web.UI.HtmlControls.HtmlInputText keyword;
		protected System.Web.UI.WebControls.Repeater list;
		protected Pager pager;
		protected Galraria.Controls.Span result;
		protected string BoardID;
		protected string LogType;
		protected string KeyType;
		string _sqlFilter = "";
		/// <summary>
		/// Builds the WHERE clause in _sqlFilter and sets the pager's URL and total, both of which
		/// RepeatLogs relies on, so this must run first; a non-numeric BoardID or LogType makes
		/// int.Parse throw.
		/// </summary>
		private void SetPageIndex()
		{
			if(BoardID != string.Empty)
			{
				_sqlFilter += " [l_boardid] = " + int.Parse(BoardID.Trim());
				pager.Url = Text.JoinString("admin_log.aspx?page={p}&amp;BoardID=",BoardID,"&amp;LogType=",LogType,"&amp;KeyType=",KeyType);
			}
			else
			{
				// This placeholder keeps the following " And ..." pieces valid, and because one
				// branch always appends, the filter is never empty and always gets " where "; for
				// example, BoardID 3 with no LogType or keyword gives " where  [l_boardid] = 3 And
				// 1  = 1 ".
				_sqlFilter += " 1 = 1 ";
			}
			if(LogType != string.Empty)
			{
				_sqlFilter += " And [l_type] = " + int.Parse(LogType.Trim());
				pager.Url = Text.JoinString("admin_log.aspx?page={p}&amp;BoardID=",BoardID,"&amp;LogType=",LogType,"&amp;KeyType=",KeyType);
			}
			else
			{
				_sqlFilter += " And 1  = 1 ";
			}
			
			string keyValue = Get("keyword", CheckGetEnum.Safety);
			if(keyValue != string.Empty)
			{
				// KeyType 0 matches the keyword in any of the four columns, and 1 to 4 match it in
				// one column each; any other value adds no condition but still carries the keyword
				// into the pager URL and the input box.
				if(KeyType == "0")
				{
					_sqlFilter += " And ([l_page] like '%"+Text.SqlEncode(keyValue)+"%' " + 
						" Or [l_content] like '%"+Text.SqlEncode(keyValue)+"%' " +
						" Or [l_ip] like '%"+Text.SqlEncode(keyValue)+"%' " +
						" Or [l_username] like '%"+Text.SqlEncode(keyValue)+"%' ) ";
				}
				else if(KeyType == "1")
				{
					_sqlFilter += " And [l_page] like '%"+Text.SqlEncode(keyValue)+"%' ";
				}
				else if(KeyType == "2")
				{
					_sqlFilter += " And [l_content] like '%"+Text.SqlEncode(keyValue)+"%' ";
				}
				else if(KeyType == "3")
				{
					_sqlFilter += " And [l_ip] like '%"+Text.SqlEncode(keyValue)+"%' ";
				}
				else if(KeyType == "4")
				{
					_sqlFilter += " And [l_username] like '%"+Text.SqlEncode(keyValue)+"%' ";
				}
				pager.SetItem("keyword", keyValue);
				keyword.Value = keyValue;
				pager.Url = Text.JoinString("admin_log.aspx?page={p}&amp;BoardID=",BoardID,"&amp;LogType=",LogType,"&amp;KeyType=",KeyType,"&amp;keyword=",Server.UrlEncode(keyValue));
			}
			if(_sqlFilter != string.Empty)
				_sqlFilter = " where " + _sqlFilter;
			// The count query runs only when the pager does not already report a total.
			if(!pager.GetTotal())
				pager.Total = (int)conn.GetScalar("Select Count(*) From " + Fetch.TablePrefix + "log " + _sqlFilter);
			
			pager.Calculate();
		}

		private void RepeatLogs()
		{
			// Pages newest first by l_id: the first page takes the top Per rows, and later pages
			// keep only ids below the smallest id among the top PreviousRecords rows under the
			// same filter.
			string sql = "select top " + pager.Per + " l_id, l_username, [l_content], l_addtime, l_ip,l_page, l_url from " + Fetch.TablePrefix + "log " + _sqlFilter;
			if(pager.CurrentPage>1)
			{
				// _sqlFilter is never null at this point, so the " and " branch is taken and joins
				// the existing where clause.
				sql += (_sqlFilter == null?" where "  : " and ") +  " l_id < (select min(l_id) from (select top " + pager.PreviousRecords + " l_id from " + Fetch.TablePrefix + "log " + _sqlFilter + " order by l_id desc) as Previous) ";
			}
			
			sql += " order by l_id desc";
			list.DataSource = conn.GetDataTable(sql);
			list.DataBind();
		}
		/// <summary>
		/// ItemCreated handler that fills one row's controls and returns early when the item
		/// carries no data row.
		/// </summary>
		private void Roll(object sender, RepeaterItemEventArgs e)
		{
			DataRowView row = GetDataRowViewFromRepeaterItemEventArgs(e);
			if(row == null)
			{
				return;
			}
			
			Span action = e.Item.FindControl("action") as Span;
			Anchor upage = e.Item.FindControl("upage") as Anchor;
			Anchor name = e.Item.FindControl("name") as Anchor;
			Span ip = e.Item.FindControl("ip") as Span;
			Span time = e.Item.FindControl("time") as Span;
			Span remove = e.Item.FindControl("remove") as Span;
			action.Text = TextEncode(row["l_content"]) + "<br />" +TextEncode(row["l_url"]).Trim();
			name.Text = TextEncode(row["l_username"]);
			// Links the user name to the admin user editing page, with the name URL-encoded in the
			// query.
			name.Href = "admin_user_alter.aspx?name=" + Server.UrlEncode(name.Text);
			ip.Text = row["l_ip"].ToString();
			time.Text = ((DateTime)row["l_addtime"]).ToString("g");
			// Each checkbox value is the row's l_id, so on postback the "remove" field arrives as
			// a comma-separated list of ids.
			remove.Text = "<input type='checkbox' name='remove' value='" + row["l_id"] + "' class='checkbox' />";
			upage.Text = row["l_page"].ToString();
			upage.Href = row["l_page"].ToString().Trim() + "?" + TextEncode(row["l_url"]).Trim();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			BoardID = Get("BoardID") == null?"":Get("BoardID") ;
			LogType = Get("LogType") == null?"":Get("LogType");
			KeyType = Get("KeyType") == null?"":Get("KeyType");
			if(IsPostBack)
			{
				// The ticked ids are deleted only when the posted list passes the number-list
				// check, and the message reports how many rows the delete affected.
				string clearids = Post("remove");
				if(clearids != string.Empty)
				{
					if(!Text.IsNumberList(clearids))
					{
						result.Text = "对不起，地址栏参数错误，请不要私自篡改!";
					}
					else
					{
						int execCnt;
						execCnt=conn.Execute("delete from " + Fetch.TablePrefix + "log where l_id in (" + clearids + ")");
						result.Text = "操作完成, " + execCnt.ToString() + "条记录被删除。";
					}
				}
				else
				{
					result.Text = "没有选中任何记录";
				}
			}
			// action=clear empties the whole log table and shows a completion message that links
			// back to this page.
			if(Get("action") == "clear")
			{
				conn.Execute("delete from " + Fetch.TablePrefix + "log ");
				Throw("操作完成，论坛日志列表已被清空。",null,"点此返回,admin_log.aspx","admin_log.aspx",false);
			}
			// The filter and pager must be set up before the page query in RepeatLogs uses them.
			SetPageIndex();
			RepeatLogs();
			Finish();
		}

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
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
			this.list.ItemCreated += new RepeaterItemEventHandler(Roll);

		}
		#endregion
	}
}
