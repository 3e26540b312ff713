/*
 * Shows one reply for admin review. It reads a single row from the current post table, matching
 * the AnnounceID from the query string and a non-zero LockTopic. It fills the author link and the
 * post time, and renders the body through UbbCode. Page_Load runs as the Load handler wired in
 * InitializeComponent, which OnInit calls.
 */
using System;
using System.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	public class admin_review_reply : AdminMain
	{
		protected Anchor name;
		protected Span addtime;
		protected Span content;

		private void Page_Load( object sender, EventArgs e )
		{
			// The value comes through Get with the Int check, and int.Parse still throws if the
			// result is not an integer string.
			int AnnounceID = int.Parse( Get( "replyid", CheckGetEnum.Int ) );
			// A reply whose LockTopic is 0 matches no row, so it falls into the Throw branch
			// below.
			string sql = "select UserName, Body, usingtag, isformat, DateAndTime from " + Property.CurrentPostTable + " where LockTopic<>0 and AnnounceID=" + AnnounceID;
			IDataReader dr = conn.GetReader( sql );
			if( !dr.Read() )
			{
				dr.Close();
				this.Throw( "没有查询到记录，请不要手动修改url。" );
			}
			this.name.Text = TextEncode( dr["UserName"] );
			// The link uses the already text-encoded name, URL-encoded again for the query string.
			this.name.Href = "admin_user_alter.aspx?name=" + Server.UrlEncode( this.name.Text );
			this.addtime.Text = ( ( DateTime )dr["DateAndTime"] ).ToString( "g" );
			// The body is rendered with the row's own usingtag and isformat values. The casts
			// require those columns to be int and bool.
			UbbCode ubb = new UbbCode();
			ubb.Content = dr["Body"].ToString();
			ubb.UsingTag = ( int )dr["usingtag"];
			ubb.EnableFormat = ( bool )dr["isformat"];
			this.content.Text = ubb.GetClientSideContent();
			dr.Close();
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
		}

		#endregion
	}
}
