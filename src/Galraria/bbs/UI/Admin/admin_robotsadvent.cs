/*
 * Manages the log of search-engine robot visits stored in the robotsadvent table. On postback it
 * deletes the checked rows by id, and action=clear empties the whole table. SetPageIndex then
 * builds an optional keyword filter on agentinfo and sets the pager total. RepeatLogs fetches one
 * page newest first, and Roll renders each row and names the engine by matching its user agent.
 * SetPageIndex must run before RepeatLogs, because it sets _sqlFilter and calls pager.Calculate.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	public class admin_robotsadvent : AdminMain
	{

		protected Repeater list;
		protected Pager pager;
		protected Span result;
		protected HtmlInputText keyword;
		/// <summary>
		/// This stays null when there is no keyword. Concatenating it then adds nothing, and
		/// RepeatLogs uses the null test to choose "where" or "and".
		/// </summary>
		private string _sqlFilter;

		private void SetPageIndex()
		{
			// Single quotes are removed first. The cleaned keyword is then used in the filter, put
			// back into the search box and stored in the pager.
			string rawKeyword = this.Get( "keyword", CheckGetEnum.None ).Replace("'","");
			
			if( rawKeyword != string.Empty )
			{
				_sqlFilter = " where agentinfo like '%" + SqlEncode( rawKeyword ) + "%' ";
				keyword.Value = rawKeyword;
				pager.SetItem( "keyword", rawKeyword );
			}

			if( !pager.GetTotal() )
			{
				// The count uses the same filter as the page query, so the total matches the
				// filtered rows.
				pager.Total = ( int )conn.GetScalar( "select count(*) from " + Fetch.TablePrefix + "robotsadvent" + _sqlFilter );
			}

			pager.Calculate();
		}

		private void RepeatLogs()
		{
			string sql = "select top " + pager.Per + " id, agentinfo, pagetitle, realurl, rawurl, happentime from " + Fetch.TablePrefix + "robotsadvent " + _sqlFilter;

			if( pager.CurrentPage > 1 )
			{
				// The rows are in descending id order, so this page takes ids below the smallest
				// of the previous PreviousRecords newest ids. For example, with no filter this
				// appends "where id < (...)", and with a keyword it appends "and id < (...)".
				sql += ( _sqlFilter == null ? "where" : "and" ) + " id < (select min(id) from (select top " + pager.PreviousRecords + " id from " + Fetch.TablePrefix + "robotsadvent " + _sqlFilter + " order by id desc) as Previous) ";
			}

			sql += " order by id desc";

			list.DataSource = conn.GetDataTable( sql );
			list.DataBind();
		}

		private void Roll( object sender, RepeaterItemEventArgs e )
		{
			DataRowView row = GetDataRowViewFromRepeaterItemEventArgs( e );

			if( row == null )
			{
				return;
			}
			Anchor pagetitle = e.Item.FindControl( "pagetitle" ) as Anchor;
			Anchor rawurl = e.Item.FindControl( "rawurl" ) as Anchor;
			Anchor agent = e.Item.FindControl( "agent" ) as Anchor;
			Span happentime = e.Item.FindControl( "happentime" ) as Span;
			Span remove = e.Item.FindControl( "remove" ) as Span;

			// All checkboxes share the name remove. The browser posts one value per checked row,
			// which Page_Load reads as the id list to delete.
			remove.Text = "<input type='checkbox' name='remove' value='" + row[ "id" ] + "' />";

			// The shown text is shortened with Left. The full URL stays in href and in the title
			// tooltip.
			pagetitle.Text = Left( row["pagetitle"], 38 );
			pagetitle.Href = row["realurl"].ToString();
			pagetitle.Attributes.Add( "title" , pagetitle.Href );

			rawurl.Text = Left( row["rawurl"], 42 );
			rawurl.Href = row["rawurl"].ToString();
			rawurl.Attributes.Add( "title" , rawurl.Href );

			happentime.Text = ( ( DateTime )row["happentime"] ).ToString( "g" );
			
			// The first case-insensitive substring match wins, so order matters. For example, an
			// agent containing "Googlebot" is shown as Google.
			string[] knowSearchEngine = new string[] {  "Google", 	"Alexa","Yahoo",	"Baidu",	"Lycos",	"AltaVista",
															"Looksmart",	"Yisou",	"MSN",		"Netscape",	"NorthernLight",
															"WebCrawler",	"DirectHit","AOL Search","Iwon",	"Hotbot",	"Infoseek",	"Excite",	"Goto",	"Fast",	"Iask",	"Arthur"};
			
			string userAgentString = row[ "agentinfo" ].ToString();

			foreach( string searchEngine in knowSearchEngine )
			{
				if( userAgentString.ToLower().IndexOf( searchEngine.ToLower() ) != -1 )
				{
					agent.Text = searchEngine;
					break;
				}
			}

			// Agents that match no known engine get a fallback label.
			if( agent.Text == string.Empty || agent.Text == null )
			{
				agent.Text = "未知";
			}

			agent.Attributes.Add( "title", userAgentString );
		}

		private void Page_Load( object sender, EventArgs e )
		{
			if( IsPostBack )
			{
				string removeList = Post( "remove" );

				// When no box is checked, nothing is deleted and a message is shown instead.
				if( removeList != string.Empty )
				{
					if( !Galraria.Utils.Text.IsNumberList( removeList ) )
					{
						Galraria.bbs.Handlers.UtilityHandler.Prompt( "对不起，地址栏参数错误，请不要私自篡改！" );
					}

					// The reported number is the value Execute returns for the delete.
					int iCount = conn.Execute( "delete from " + Fetch.TablePrefix + "robotsadvent where id in (" + removeList + ")" );
					result.Text = "操作完成, " + iCount + "条记录被删除。";
				}
				else
				{
					result.Text = "没有选中任何记录";
				}
			}

			// Clearing comes from the query string, not from a postback. It deletes every row,
			// then calls Throw with a link back to this page.
			if( Get( "action" ) == "clear" )
			{
				conn.Execute( "delete from " + Fetch.TablePrefix + "robotsadvent" );
				Throw( "操作完成，搜索引擎机器人访问记录列表已被清空。", null, "点此返回,admin_robotsadvent.aspx", "admin_robotsadvent.aspx", false );
			}

			SetPageIndex();
			RepeatLogs();
			Finish();
		}

		#region 自动产生的代码
		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET 窗体设计器所必需的。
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
			list.ItemCreated += new RepeaterItemEventHandler( Roll );
		}

		#endregion
	}
}
