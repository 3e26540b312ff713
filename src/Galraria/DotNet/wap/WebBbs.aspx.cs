/*
 * Shows the bodies of one topic's posts on a mobile page and links back to the board listing.
 * Page_Load parses the topic, page and board numbers from the request before ShowContent runs,
 * because ShowContent reads the topic id field. ShowContent first asks GetPosttable which table
 * holds the topic's posts. It then reads every post with locktopic 0 and that root id.
 */
using System;
using System.Data;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.MobileControls;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Entity;


namespace Galraria.DotNet.wap
{
	public class WebBbs : System.Web.UI.MobileControls.MobilePage
	{
		protected System.Web.UI.MobileControls.TextView TextContent;
		protected System.Web.UI.MobileControls.Link LinkReturn;
		protected System.Web.UI.MobileControls.Form wapContent;

		private Connection conn = Connection.Current;
		private uint nBoardId = 0;
		private uint nTopicId = 0;
		/// <summary>
		/// Defaults to 1 when absent; it is only passed on to the return link.
		/// </summary>
		private uint nPageNum = 1;

		private void Page_Load(object sender, System.EventArgs e)
		{
			
			if(Request.Params["topicid"] != null )
			{
				// uint.Parse throws on non-numeric or negative input such as "-1".
				nTopicId = uint.Parse(Request.Params["topicid"]);
			}
			if(Request.Params["pagenum"] != null )
			{
				nPageNum = uint.Parse(Request.Params["pagenum"]);
			}

			if(Request.Params["boardid"] != null )
			{
				nBoardId = uint.Parse(Request.Params["boardid"]);
			}			
			LinkReturn.NavigateUrl = "index.aspx?boardid=" + nBoardId.ToString() + "&pagenum=" + nPageNum.ToString();
			
			ShowContent();

			
			ActiveForm = wapContent; 
		}

		private string GetPosttable(uint topicid)
		{
			// Stays empty when no Topic row has this id.
			string posttable="";
			string sqlstr = string.Format("SELECT posttable FROM "+ Fetch.TablePrefix +"Topic WHERE topicid={0}", topicid);
			IDataReader dr = conn.GetReader(sqlstr);
			
			if (dr.Read())
			{
				posttable=dr.GetString(0);
			}
			dr.Close();

			return posttable;
		}
		private void ShowContent()
		{
			 string posttable = GetPosttable(nTopicId);
			 string sqlstr = string.Format("SELECT body FROM {0} WHERE locktopic=0 AND rootid={1}", posttable,nTopicId);	
			IDataReader dr = conn.GetReader(sqlstr);

			TextContent.Text="";
			while (dr.Read())
			{
				// Each body is HTML-encoded and followed by two line breaks, so posts are
				// separated by a blank line.
				this.TextContent.Text += Server.HtmlEncode(dr.GetString(0));
				this.TextContent.Text += "<br/>";
				this.TextContent.Text += "<br/>";
			}
			dr.Close();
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
