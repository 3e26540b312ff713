/*
 * Lists every post of one topic (rows whose RootID equals topicid) page by page for admin review.
 * Page_Load counts the rows when the pager has no total and lets the pager calculate paging. It
 * then selects the page's rows by AnnounceID position instead of by offset. The repeater's
 * ItemCreated event calls Roll for each item, which labels the author and renders the body through
 * UbbCode.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	public class admin_review_topic : AdminMain
	{
		protected Repeater list;
		protected Pager pager;
		

		private void Roll( object sender, RepeaterItemEventArgs e )
		{
			DataRowView row = GetDataRowViewFromRepeaterItemEventArgs( e );

			// Items that yield no DataRowView are left untouched.
			if( row == null )
			{
				return;
			}

			// The item template must hold controls with these ids and types. Otherwise `as` yields
			// null and the assignments below throw.
			Span mark = e.Item.FindControl( "mark" ) as Span;
			Anchor name = e.Item.FindControl( "name" ) as Anchor;
			Span addtime = e.Item.FindControl( "addtime" ) as Span;
			Span content = e.Item.FindControl( "content" ) as Span;

			// Rows are sorted by ascending AnnounceID, so only the first item of page 1 is the
			// topic's opening post. For example, with 10 per page, item 0 on page 2 is the 11th
			// post and is labelled as a follower.
			mark.Text = e.Item.ItemIndex == 0 && pager.CurrentPage == 1 ? "主题发起者" : "跟帖者";
			name.Text = TextEncode( row[ "UserName" ] );
			name.Href = "admin_user_alter.aspx?name=" + Server.UrlEncode( name.Text );
			addtime.Text = ( ( DateTime )row[ "DateAndTime" ] ).ToString( "g" );
			UbbCode ubb = new UbbCode();
			ubb.Content = row[ "Body" ].ToString();
			ubb.UsingTag = ( int )row[ "usingtag" ];
			ubb.EnableFormat = ( bool )row[ "isformat" ];
			content.Text = ubb.GetClientSideContent();
		}
		
		
		private void Page_Load(object sender, EventArgs e)
		{
			int topicid = int.Parse( this.Get( "topicid", CheckGetEnum.Int ) );
			pager.SetItem( "topicid", topicid );

			

			// The COUNT query runs only when GetTotal reports no total.
			if( !pager.GetTotal() )
			{
				pager.Total = ( int )conn.GetScalar( "select count(*) from " + Property.CurrentPostTable + " where RootID=" + topicid );
			}

			pager.Calculate();

			string sql = "select top " + pager.Per + " AnnounceID, UserName, Body, usingtag, isformat, DateAndTime from " + Property.CurrentPostTable + " where RootID=" + topicid;

			if( pager.CurrentPage > 1 )
			{
				// For example, if PreviousRecords is 40, the subquery takes the 40 lowest
				// AnnounceIDs of the topic, and this page starts after the largest of them.
				sql += " and AnnounceID > (select max(AnnounceID) from (select top " + pager.PreviousRecords + " AnnounceID from " + Property.CurrentPostTable + " where RootID=" + topicid + " order by AnnounceID asc) as Previous ) ";
			}

			sql += " order by AnnounceID asc";
			list.DataSource = conn.GetDataTable( sql );
			list.DataBind();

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
