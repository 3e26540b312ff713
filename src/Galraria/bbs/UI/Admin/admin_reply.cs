/*
 * Lists replies whose LockTopic is nonzero, newest first and one page at a time, and lets an admin
 * either restore the checked ones to the forum or delete them for good. Each load runs Operate
 * first, so a posted restore or delete is applied before the page is counted and bound again. Roll
 * fills each repeater row as it is created. Restore adds back the topic, board and user counters
 * and recalculates experience before clearing LockTopic. Remove deletes the attachment files and
 * then the reply rows.
 */
using System;
using System.Data;
using System.IO;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	public class admin_reply : AdminMain
	{
		protected Repeater list;
		protected Pager pager;
		protected Span result;
		protected HtmlInputRadioButton restore;
		protected HtmlInputRadioButton remove;

		private void IntializePageIndex()
		{
			// The count query runs only when pager.GetTotal() returns false. It uses the same
			// LockTopic<>0 filter as the listing.
			if( !pager.GetTotal() )
			{
				pager.Total = (int)conn.GetScalar( "select count(*) from " + Property.CurrentPostTable + " where LockTopic<>0" );
			}
			
			pager.Calculate();
		}

		private void RepeatReplies()
		{
			string sql = "select top " + pager.Per.ToString() + " AnnounceID, Body, UserName, RootID, DateAndTime from " + Property.CurrentPostTable + " where LockTopic<>0 ";

			// Paging works by AnnounceID rather than row offset. For example, if PreviousRecords
			// is 40, the subquery takes the 40 highest held-back IDs and this page starts below
			// the smallest of them.
			if( pager.CurrentPage > 1 )
			{
				sql += " and AnnounceID < (select min(AnnounceID) from (select top " + pager.PreviousRecords.ToString() + " AnnounceID from " + Property.CurrentPostTable + " where LockTopic<>0 order by AnnounceID desc) as Previous)";
			}

			sql += " order by AnnounceID desc";
			
			list.DataSource = conn.GetDataTable( sql );
			list.DataBind();
		}

		/// <summary>
		/// Handles list.ItemCreated. It returns early when no DataRowView can be taken from the
		/// item.
		/// </summary>
		private void Roll( object sender, RepeaterItemEventArgs e )
		{
			DataRowView row = GetDataRowViewFromRepeaterItemEventArgs( e );

			if( row == null )
			{
				return;
			}

			Span primarykey = e.Item.FindControl( "primarykey" ) as Span;
			Anchor content = e.Item.FindControl( "content" ) as Anchor;
			Anchor topic = e.Item.FindControl( "topic" ) as Anchor;
			Span topicid = e.Item.FindControl( "topicid" ) as Span;
			Anchor name = e.Item.FindControl( "name" ) as Anchor;
			Span addtime = e.Item.FindControl( "addtime" ) as Span;

			// Each checkbox is named primarykey, so the checked IDs come back as one list through
			// Post("primarykey") in Operate.
			primarykey.Text = "<input type='checkbox' name='primarykey' class='smallbox' value='" + row[ "AnnounceID" ] + "' />";
			
			// Line breaks are flattened before the body is cut to 56 characters, and the text is
			// HTML-encoded after the cut.
			content.Text = Server.HtmlEncode( Left( row[ "Body" ].ToString().Replace( "\r", "" ).Replace( "\n", " " ), 56 ) );
			content.Href = "admin_review_reply.aspx?replyid=" + row[ "AnnounceID" ];
			
			topic.Href = "admin_review_topic.aspx?topicid=" + row[ "RootID" ];
			topicid.Text = row[ "RootID" ].ToString();

			name.Text = ( string )row[ "UserName" ];
			name.Href = "admin_user_alter.aspx?name=" + Server.UrlEncode( name.Text );
			
			addtime.Text = ( ( DateTime )row[ "DateAndTime" ] ).ToString( "g" );
		}

		private void Restore( string idList )
		{
			if( !Galraria.Utils.Text.IsNumberList( idList ) )
			{
				Throw( "参数不正确idList" );
			}

			// The inner join picks up, for each locked reply, the board of its topic. That board
			// is needed for the board counter and the role lookup below.
			DataTable dt = conn.GetDataTable( "select " + Galraria.Utils.Fetch.TablePrefix + "topic.boardid, " + Property.CurrentPostTable + ".UserName, " + Property.CurrentPostTable + ".RootID from " + Property.CurrentPostTable + " inner join " + Galraria.Utils.Fetch.TablePrefix + "topic on " + Property.CurrentPostTable + ".RootID=" + Galraria.Utils.Fetch.TablePrefix + "topic.topicid where " + Property.CurrentPostTable + ".LockTopic<>0 and " + Property.CurrentPostTable + ".AnnounceID in (" + idList + ")" );
			Galraria.bbs.Handlers.groupstrategy gs = new Galraria.bbs.Handlers.groupstrategy();
			
			foreach( DataRow drow in dt.Rows )
			{
				int RootID = int.Parse( drow["RootID"].ToString() );
				int boardid = int.Parse( drow["boardid"].ToString() );
				string userName = ( string )drow["UserName"];
				// For each reply, the topic's Child and the board's PostNum each go up by one, and
				// the author's UserDel goes down by one.
				conn.Execute( "update " + Galraria.Utils.Fetch.TablePrefix + "topic set Child=Child+1 where topicid = " + RootID );
				conn.Execute( "update " + Galraria.Utils.Fetch.TablePrefix + "board set PostNum=PostNum+1 where boardid = " + boardid );
				conn.Execute( "update " + Galraria.Utils.Fetch.TablePrefix + "user set UserDel=UserDel-1 where UserName='" + Galraria.Utils.Text.SqlEncode( drow["UserName"].ToString() ) + "'" );
				
				Galraria.bbs.Entity.User user = new Galraria.bbs.Entity.User( userName, conn );
				// Both strategies are cleared before InitUserRole, so the null check tests this
				// user's role settings and not ones left from the previous row.
				gs.UserRole_exp_strategy = null;
				gs.UserRole_pop_strategy = null;
				gs.InitUserRole( conn, uint.Parse( boardid.ToString() ), ( uint )user.RoleId, ( uint )user.UserID, user.Experience );
				if( gs.UserRole_exp_strategy == null || gs.UserRole_pop_strategy == null )
				{
					UtilityHandler.Prompt( "无法读取用户角色设置，请登录后台用户组管理设置。" );
				}
				UserHandler.CalculateExtExperience( Galraria.bbs.Kernel.Action.NewReply, user, conn, gs );
			}

			// iCount is the number of rows this update touched. That number is added to the
			// Replies statistic and shown in the result.
			int iCount = conn.Execute( "update " + Property.CurrentPostTable + " set LockTopic=0 where AnnounceID in (" + idList + ")" );
			StatisticHandler.Calculate( "Replies", iCount );
			// 清空首页列表缓存
			Galraria.Utils.Caching.Remove( "Index_BoardList" );
			result.Text = "操作完毕，" + iCount + "个回帖已被还原到论坛中。";
		}

		private void Remove( string idList )
		{
			if( !Galraria.Utils.Text.IsNumberList( idList ) )
			{
				Throw( "参数不正确idList" );
			}

			// Attachment names are read before the replies are deleted, because they are found by
			// F_AnnounceID.
			IDataReader reader = conn.GetReader( "select F_Filename from " + Galraria.Utils.Fetch.TablePrefix + "upfile where F_AnnounceID in (" + idList + ")" );
			int i = 0;
			while( reader.Read() )
			{
				string fileName = reader["F_Filename"].ToString();
				if( fileName == string.Empty )
				{
					continue;
				}
				try
				{
					// i counts attachments whose delete did not throw: it goes up before the
					// delete and back down in the catch. Rows with an empty name are skipped and
					// not counted.
					i++;						
					File.Delete( Galraria.Utils.Fetch.MapPath( Galraria.Utils.Config.uploadfiles + fileName ) );
				}
				catch
				{
					i--;
				}
			}

			reader.Close();


			// The LockTopic<>0 condition leaves any listed reply that is not held back undeleted.
			int iCount = conn.Execute( "delete from " + Property.CurrentPostTable + " where LockTopic<>0 and AnnounceID in (" + idList + ")" );
			result.Text = "操作完毕，" + iCount + "篇回帖及" + i + "个相关个附件被彻底删除";
		}

		private void Operate()
		{
			// An empty value means no box was checked. Restore is tested before remove.
			string idList = Post( "primarykey" );
			if( idList == "" )
			{
				result.Text = "没有选中任何记录";
				return;
			}
			if( restore.Checked )
			{
				Restore( idList );
				return;
			}
			if( remove.Checked )
			{
				Remove( idList );
				return;
			}
			result.Text = "没有指定操作";
		}

		private void Page_Load( object sender, EventArgs e )
		{
			Operate();
			IntializePageIndex();
			RepeatReplies();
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
