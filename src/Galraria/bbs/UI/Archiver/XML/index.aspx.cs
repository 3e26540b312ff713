/*
 * Lists every board below the top level as a tree, grouped under its parent category.
 * RenderForumTree loads the boards, joins each one to its parent's name and binds them to the
 * repeater. The repeater's ItemCreated handler, Roll, fills each row. Roll carries
 * _currentCategory from row to row to decide where a category heading opens and where the previous
 * group closes. Page_Load renders the tree, records robot visits and then calls Finish.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.Controls;
using Galraria.bbs.Kernel;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.Utils;


namespace Galraria.bbs.UI.Archiver.XML
{
	/// <summary>
	/// Index 的摘要说明。
	/// </summary>
	
	public class index : ArchiverXmlMain
	{
		#region # 变量定义

		/// <summary>
		/// 当前主题分类id
		/// </summary>
		private int _currentCategory;

		protected Repeater list;
		#endregion

		#region # 构造函数
		public index()
		{
			// 65535 marks that no category has been emitted yet, and Roll tests for it so the
			// first group gets no closing footer.
			this._currentCategory = 65535;
		}
		#endregion

		#region # 私有方法
		private void RenderForumTree()
		{
			// Ordering by rootid, orders and depth keeps each parent's children next to each
			// other, which Roll's check for a change of parentid relies on.
			string tsql = "SELECT b2.boardtype AS categoryname, b1.boardid, b1.depth, b1.boardtype, b1.topicnum, b1.postnum, b1.parentid, b1.readme " + 
				"FROM " + Fetch.TablePrefix + "board AS b1 " + 
				"LEFT JOIN " + Fetch.TablePrefix + "board AS b2 ON b2.boardid=b1.parentid " + 
				"WHERE b1.parentid>0 AND b1.depth>0 " + 
				"ORDER BY b1.rootid, b1.orders, b1.depth ASC";

			this.list.DataSource = conn.GetDataTable(tsql);
			this.list.DataBind();
		}
		#endregion

		#region # 事件

		private void Roll(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e) 
		{
			DataRowView dr = GetDataRowViewFromRepeaterItemEventArgs(e);
			if(null == dr)
			{
				return;
			}

			Span catehead   = (Span)e.Item.FindControl("catehead");	//大分类头
			Span catefoot   = (Span)e.Item.FindControl("catefoot");	//大分类脚
			Span boardid    = (Span)e.Item.FindControl("boardid");	//子节点id
			Span boardname  = (Span)e.Item.FindControl("boardname");	//子节点名
			Span subtitle   = (Span)e.Item.FindControl("boardsubject");	//子节点描述
			Span topics		= (Span)e.Item.FindControl("topics");	//主题数
			Span posts	    = (Span)e.Item.FindControl("posts");	//发贴数
			Span indent		= (Span)e.Item.FindControl("indent");	//缩进值

			// Example: parentids 3, 3, 7 give a heading only on row one (the footer stays hidden
			// while the sentinel holds), nothing on row two, and on row three a footer closing
			// group 3 plus a new heading.
			if(int.Parse(dr["parentid"].ToString())==this._currentCategory) 
			{
				catehead.Visible=false;
				catefoot.Visible=false;
			}
			else 
			{
				catefoot.Visible=(this._currentCategory!=65535);
				catehead.Visible=true;
				// The heading's markup text is a format template, and its {0} receives the encoded
				// category name.
				catehead.Text=string.Format(catehead.Text,TextEncode(dr["categoryname"].ToString()));
				this._currentCategory=int.Parse(dr["parentid"].ToString());

				if (this._currentCategory==0) 
				{
					this._currentCategory=int.Parse(dr["parentid"].ToString());
				}
			}
			boardid.Text    = dr["boardid"].ToString();
			boardname.Text  = TextEncode(dr["boardtype"]);
			subtitle.Text   = TextEncode(dr["readme"]);
			topics.Text     = dr["TopicNum"].ToString();
			// The shown post count adds topics and posts, so 10 topics and 25 posts give 35; the
			// indent is depth times two, so depth 2 gives 4.
			posts.Text      = (int.Parse(dr["TopicNum"].ToString())+int.Parse(dr["PostNum"].ToString())).ToString();
			indent.Text     = (int.Parse(dr["depth"].ToString())*2).ToString();

			// 清理控件默认补充属性
			boardid.Attributes.Clear();
			boardname.Attributes.Clear();
			subtitle.Attributes.Clear();
			topics.Attributes.Clear();
			posts.Attributes.Clear();
			indent.Attributes.Clear();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.RenderForumTree();
					
			if(IsRobots) {
				UtilityHandler.CatchRobotsAdvent("[XML] 首页",conn);
			}

			base.Finish();
		}
		#endregion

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
			this.list.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Roll);
		}
		#endregion
	}
}
