/*
 * Renders a WAP forum index from two request parameters, a board id and a page number. A single
 * mobile form holds a board list and a topic list. If no status is found for the board, the
 * top-level boards are listed. If the board has child boards, those children are listed instead. A
 * board with topics also gets one page of twenty: pinned topics first, then regular ones, with
 * paging links back to this page.
 */
using System;
using System.Web.UI;
using System.Web.UI.MobileControls;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;


namespace Galraria.DotNet.wap
{
	public class wapMain : System.Web.UI.MobileControls.MobilePage
	{
		protected System.Web.UI.MobileControls.List ListBoard;
		protected System.Web.UI.MobileControls.Form wapIndex;
		protected System.Web.UI.MobileControls.Link LinkHome;
		protected System.Web.UI.MobileControls.Link LinkPrev;
		protected System.Web.UI.MobileControls.List ListTopic;
		protected System.Web.UI.MobileControls.Link LinkNextPage;
		protected System.Web.UI.MobileControls.Link LinkPrevPage;
		protected System.Web.UI.MobileControls.Label Label1;
		protected System.Web.UI.MobileControls.Label Label2;

		private Connection conn = Connection.Current;
		private uint nParentID = 0;
		private uint nCurrentID = 0;
		private uint nPageNum = 1;
		private BoardStatus bs = null;

		/// <summary>
		/// The board id and page number are parsed before InitMainBoard runs, because that method
		/// reads both fields. A non-numeric or negative value makes uint.Parse throw.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			//添加wap头信息


			Response.AppendHeader(".wbmp","image/vnd.wap.wbmp");          //wbmp格式
			Response.AppendHeader(".wml","text/vnd.wap.wml");         //wml格式
			Response.AppendHeader(".wmlc","application/vnd.wap.wmlc");       //wmlc格式
			Response.AppendHeader(".wmls","text/vnd.wap.wmlscript");      //WMLScript格式
			Response.AppendHeader(".wmlsc","application/vnd.wap.wmlscriptc"); //WMLScript编码格式
			Response.AppendHeader(".wsc","application/vnd.wap/wmlscripts");   //WSC脚本编码格式

			if(Request.Params["boardid"] != null )
			{
				nCurrentID = uint.Parse(Request.Params["boardid"]);
			}

			if(Request.Params["pagenum"] != null )
			{
				nPageNum = uint.Parse(Request.Params["pagenum"]);
			}			

			LinkHome.NavigateUrl = "index.aspx?boardid=0";

			InitMainBoard();

			
			// Makes wapIndex the form that is rendered for this request.
			ActiveForm = wapIndex; 
		}

		#region 生成首页论坛列表
		private void InitMainBoard() 
		{
			// Clears the lists and hides the optional controls, so each one shows only when a
			// later branch turns it on.
			this.ListBoard.Items.Clear();
			this.ListTopic.Items.Clear();
			this.Label2.Visible = false;
			this.LinkPrevPage.Visible = false;
			this.LinkNextPage.Visible = false;

			BoardList[] boardists= null;
			Topic[] topicts=null;

			//获得论坛信息
			bs = ForumCaching.GetBoardStatusById(conn,nCurrentID);

			//更改后退路径
			if(bs!=null)
			{
				// When no status is found, nParentID stays 0, so the back link targets boardid=0.
				nParentID = bs.ParentId;
			}
			this.LinkPrev.NavigateUrl = "index.aspx?boardid="+nParentID.ToString();

			//输出论坛列表
			if(bs== null)
			{
				//一级论坛
				boardists = ForumCaching.GetBoardListArrayByDepth(conn,0,false);
				foreach(BoardList bl in boardists)
				{
					MobileListItem sel = new MobileListItem(bl.BoardType,"index.aspx?boardid=" + bl.BoardId.ToString());
					this.ListBoard.Items.Add(sel);
				}
			}
			else if (bs!= null && bs.ChildNum >0)
			{
				//当前论坛有下级论坛
				boardists = ForumCaching.GetBoardListArrayById(conn,new uint[]{nCurrentID});
				foreach(BoardList bl in boardists)
				{
					// Lists the child boards of the board fetched by the current id, each linking
					// back to this page with its own id.
					foreach(BoardList.BoardInfo bif in bl.Children)
					{
						MobileListItem sel = new MobileListItem(bif.BoardType,"index.aspx?boardid=" + bif.BoardId.ToString());
						this.ListBoard.Items.Add(sel);
					}
				}
			}

			//生成论坛标题	
			if (bs!= null && bs.TopicNum >0)
			{
				//当前论坛有贴子
				this.Label2.Visible = true;
				this.ListTopic.Items.Clear();
				TopicList topiclist = null;
				// Fetches the board status again and asks for page nPageNum at twenty topics per
				// page.
				topiclist = TopicList.CreateInstance(ForumCaching.GetBoardStatusById(conn,nCurrentID), conn, nPageNum, 20);

				if (topiclist != null)
				{
					// The previous link appears only past the first page. For example, on page 3
					// the previous link goes to page 2 and the next link to page 4.
					if(nPageNum > 1)
					{
						uint prevPage = nPageNum-1;
						this.LinkPrevPage.NavigateUrl = "index.aspx?boardid="+ nCurrentID.ToString()+"&pagenum="+prevPage.ToString();
						this.LinkPrevPage.Visible = true;
					}
					uint nextPage = nPageNum + 1;
					this.LinkNextPage.NavigateUrl = "index.aspx?boardid="+ nCurrentID.ToString()+"&pagenum="+nextPage.ToString();
					// The next link is shown whenever a topic list was created, whatever the page
					// number.
					this.LinkNextPage.Visible = true;
					topicts = topiclist.GetToppedTopics();

					if (topicts.Length > 0)
					{
						foreach(Topic t in topicts)
						{
							// Each topic link carries the current page and board id along with the
							// topic id.
							MobileListItem listitem = new MobileListItem(t, t.Title,"bbscontent.aspx?topicid=" + t.Id+"&pagenum="+nPageNum.ToString()+"&boardid="+nCurrentID.ToString());
							ListTopic.Items.Add(listitem);
						}
					}

					// Regular topics are added after the pinned ones, so pinned topics stay at the
					// top of the list.
					topicts = topiclist.GetTopics();

					if (topicts.Length > 0)
					{
						foreach(Topic t in topicts)
						{	
							MobileListItem listitem = new MobileListItem(t, t.Title,"bbscontent.aspx?topicid=" + t.Id+"&pagenum="+nPageNum.ToString()+"&boardid="+nCurrentID.ToString());					
							ListTopic.Items.Add(listitem);
						}
					}
				}
			}

		}
		#endregion


		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// InitializeComponent runs before base.OnInit, so Page_Load is attached before the
			// load event fires.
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
