/*
 * Admin page that lists every forum board as an indented tree and moves one board a step up or
 * down among its siblings. Page_Load runs MoveBoard when the query carries action 0 or 1. It then
 * reads all boards ordered by rootid and orders and binds them to the repeater, whose ItemCreated
 * handler Roll fills each row's links and text. MoveBoard swaps rootid between top-level boards or
 * orders between sub-boards. FixBoard then walks the tree from parentid 0 to rewrite depth,
 * parentstr, rootid, child counts and a running orders number, sharing _NewOrders across its
 * recursive calls.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.Data;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using System.Text;

namespace Galraria.bbs.UI.Admin
{
    /// <summary>
	/// admin_board 的摘要说明。
	/// </summary>
public class admin_board_list:Kernel.AdminMain
{
  protected System.Web.UI.WebControls.Repeater boardlist;
	/// <summary>
	/// Running orders value handed out by FixBoard; reset to 1 by the top-level call and bumped
	/// once per board, so after a full pass boards are numbered 1, 2, 3 and on in depth-first order
	/// across the whole tree.
	/// </summary>
	int _NewOrders=1;
	public admin_board_list()
	{
	}
	/// <summary>
	/// Turns a comma-separated master list into admin edit links: each part is URL-encoded in the
	/// query and HTML-encoded as link text, parts are used untrimmed, and links are joined by a
	/// comma and space. For "a,b" it yields two anchors; for an empty string it yields nothing.
	/// </summary>
	string ShowBoardMaster(string boardmaster)
			{
				if(boardmaster==string.Empty)
				{
					return string.Empty;
				}
				if(boardmaster.IndexOf(",")==-1)
				{
					return "<a href='admin_user_alter.aspx?name="+Server.UrlEncode(boardmaster)+"'>"+Server.HtmlEncode(boardmaster)+"</a>";
				}
				else
				{
					string[] strs=boardmaster.Split(',');
					StringBuilder strRtn=new StringBuilder();
					for(int i=0;i<strs.Length;i++)
					{
						if(i!=0)
						{
							strRtn.Append(", ");
						}
						strRtn.AppendFormat("<a href='admin_user_alter.aspx?name={0}'>{1}</a>",Server.UrlEncode(strs[i]),Server.HtmlEncode(strs[i]));
					}
					return strRtn.ToString();
				}
			}

	/// <summary>
	/// Rows with no data view or a null RootID are left as templated; every other row gets its add,
	/// edit, remove, up and down links, indentation, tree label, master links and counts.
	/// </summary>
	private void Roll(object sender,RepeaterItemEventArgs e)
			{
				DataRowView data=GetDataRowViewFromRepeaterItemEventArgs(e);
				if(data==null)return;
				if(data["RootID"] is DBNull)return;

				Galraria.Controls.Anchor alter=e.Item.FindControl("alter") as Galraria.Controls.Anchor;
				Galraria.Controls.Anchor remove=e.Item.FindControl("remove") as Galraria.Controls.Anchor;
				HtmlTableCell indent=e.Item.FindControl("indent") as HtmlTableCell;
				Galraria.Controls.Span boardtype=e.Item.FindControl("boardtype") as Galraria.Controls.Span;
				Galraria.Controls.Span boardmaster=e.Item.FindControl("boardmaster") as Galraria.Controls.Span;
				Galraria.Controls.Span topics=e.Item.FindControl("topics") as Galraria.Controls.Span;
				Galraria.Controls.Span posts=e.Item.FindControl("posts") as Galraria.Controls.Span;
				Galraria.Controls.Anchor up=e.Item.FindControl("up") as Galraria.Controls.Anchor;
				Galraria.Controls.Anchor down=e.Item.FindControl("down") as Galraria.Controls.Anchor;
				Galraria.Controls.Anchor addboard=e.Item.FindControl("addboard") as Galraria.Controls.Anchor;
				addboard.Href="admin_board_add.aspx?parentboardid="+data["boardid"];
				// Up and down links call this page again with action 0 or 1 plus the row's current
				// boardid, rootid, orders and parentid, which MoveBoard reads back from the query.
				up.Href="admin_board_list.aspx?boardid="+data["boardid"]+"&action=0&rootid="+data["rootid"]+"&orders="+data["orders"]+"&parentid="+data["parentid"];
				down.Href="admin_board_list.aspx?boardid="+data["boardid"]+"&action=1&rootid="+data["rootid"]+"&orders="+data["orders"]+"&parentid="+data["parentid"];
				alter.Href="admin_board_alter.aspx?boardid="+data["boardid"];
				remove.Href="admin_board_remove.aspx?boardid="+data["boardid"];
				// Top-level boards (parentid below 1) get 4px left padding and all others 16px;
				// deeper nesting shows only through the label prefix below.
				indent.Attributes.Add("style","padding-left:"+(((int)data["parentid"]<1)?4:16)+"px");

			    // Sub-boards are prefixed with one full-width space per depth level and a branch
			    // mark, so depth 2 gives two spaces then the mark; depth 0 boards are shown in
			    // bold instead.
			    if((int)data["depth"]>0)
				{
					//版面深度
					for(int i=0;i<((int)data["depth"]);i++)
					{
						boardtype.Text+="　";
					}
					boardtype.Text+="|－"+(string)data["BoardType"];
				}
				else
				{
					boardtype.Text="<b>"+(string)data["BoardType"]+"</b>";
				}
				boardmaster.Text=ShowBoardMaster(data["BoardMaster"].ToString());
				topics.Text=data["TopicNum"].ToString();
				// The posts column is topics plus replies, so TopicNum 10 and PostNum 40 shows 50.
				posts.Text=((int)data["TopicNum"]+(int)data["PostNum"]).ToString();

			}


			private void Page_Load(object sender, System.EventArgs e)
			{
				// 在此处放置用户代码以初始化页面
				
				//执行动作
				//get参数
				string action=Get("action");
				// Only the values 0 (up) and 1 (down) trigger a move; any other or missing action
				// just lists the boards.
				if(action!=string.Empty && action!="" && IsNumeric(action))
				{
					if(action=="0" ||action=="1")
					{
						MoveBoard(action);
					}
				}
				
				// Read after any move so the list shows the renumbered values; sorting by rootid
				// then orders puts each top-level board before its sub-boards, since FixBoard
				// gives a parent a smaller orders value than its descendants and copies its rootid
				// down to them.
				string sqlStr="select boardid,rootid,parentid,boardtype,boardmaster,depth,browserequire,topicrequire,replyrequire,topicnum,postnum,orders from "+TablePrefix+"board order by rootid,orders";
				boardlist.DataSource=conn.GetDataTable(sqlStr);
				boardlist.DataBind();
				Finish();

			}

			/// <summary>
			/// Moves one board a step among siblings that share its parentid. Top-level boards
			/// (parentid 0) swap rootid with a neighbouring top-level board, sub-boards (parentid
			/// above 0) swap orders with a sibling, and parentid -1 (the default) matches neither
			/// branch; FixBoard(0) then rebuilds the tree fields.
			/// </summary>
			private void MoveBoard(string action)
			{ 
				// Missing query values fall back to boardid 0, orders 1, rootid 1 and parentid -1;
				// a non-numeric value makes int.Parse throw.
				string boardid=Get("boardid");
				boardid=(boardid!=string.Empty && boardid!=null)?boardid:"0";

				string orders=Get("orders");
				orders=(orders!=string.Empty && orders!=null)?orders:"1";

				string rootid=Get("rootid");
				rootid=(rootid!=string.Empty && rootid!=null)?rootid:"1";

				string parentid=Get("parentid");
				parentid=(parentid!=string.Empty && parentid!=null)?parentid:"-1";

				// newparentid starts from rootid, not parentid, and holds the target rootid.
				int neworders=int.Parse(orders);
				int newparentid=int.Parse(rootid);

				DataTable dtOrders;
				DataRow [] dr;
				// Up: the target is one less than the current value, clamped so it never drops
				// below the smallest value among the siblings at or before the board.
				if(int.Parse(action)==0)
				{
					//上移
					dtOrders=conn.GetDataTable("select boardid,rootid,orders,boardtype from "+TablePrefix+"board where parentid="+int.Parse(parentid));
					neworders--;//计算新的表中本身排序
					newparentid-=1;//计算存在论坛范围的新排序号
					if(int.Parse(parentid)==0)
					{
						
						//查找所有比该ID大的一级父版面
						//找出新旧交替的最大值
						dr=dtOrders.Select("rootid<="+int.Parse(rootid),"rootid,orders asc");
						if(dr!=null && dr.Length>0)
						{
							//land表示第一个比nSortID大的父版面ID
							int land=int.Parse(dr[0][1].ToString());
							//找出比nSortID最小的那个版面ID
							for(int i=0;i<dr.Length;i++)
							{
								if(land>int.Parse(dr[i][1].ToString()))
								{
									land=int.Parse(dr[i][1].ToString());
									i=dr.Length;
								}
							}
							//这里选择了最小
							//把新选中的版面ID赋为一个转换值(比存在的都小)
							newparentid=(newparentid<land)?land:newparentid;


							//根据previd、nSortID重新查找出父版面
							dr=dtOrders.Select("rootid ="+newparentid+" or rootid="+int.Parse(rootid));
							//如果查找正确则开始下面的循环交换结点位置
							if(dr.Length>1)
							{
								// The moving board and its direct children take the target rootid,
								// and the other board and its direct children take the old one;
								// deeper descendants get theirs when FixBoard copies rootid down
								// the tree.
								for(int i=0;i<dr.Length;i++)
								{
									if(boardid==dr[i][0].ToString())
									{
										conn.Execute("update "+TablePrefix+"board set rootid="+newparentid.ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+" or parentid="+int.Parse(dr[i][0].ToString()));
									}
									else
									{
										conn.Execute("update "+TablePrefix+"board set rootid="+int.Parse(rootid).ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+" or parentid="+int.Parse(dr[i][0].ToString()));
									}
								}
							}
						}
					}
					else if(int.Parse(parentid)>0)
					{
						//查找所有比该ID大的一级父版面
						dr=dtOrders.Select("orders<="+int.Parse(orders),"rootid,orders asc");
						//找出新旧交替的最大值
						if(dr!=null && dr.Length>0)
						{
							//land表示第一个比nSortID大的父版面ID
							int land=int.Parse(dr[0][2].ToString());
							//找出比nSortID最小的那个版面ID
							for(int i=0;i<dr.Length;i++)
							{
								if(land>int.Parse(dr[i][2].ToString()))
								{
									land=int.Parse(dr[i][2].ToString());
									i=dr.Length;
								}
							}
							neworders=(neworders<land)?land:neworders;

							//根据previd、nSortID重新查找出父版面
							dr=dtOrders.Select("Orders ="+neworders+" or Orders="+int.Parse(orders));
							//如果查找正确则开始下面的循环交换结点位置
							if(dr.Length>1)
							{
								// Swaps the orders values of the board and the sibling at the
								// target; if an update throws, its SQL text is written to the
								// response and the loop goes on.
								for(int i=0;i<dr.Length;i++)
								{
									if(boardid==dr[i][0].ToString())
									{
										try
										{
											conn.Execute("update "+TablePrefix+"board set orders="+neworders.ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
										catch
										{
											Response.Write("update "+TablePrefix+"board set orders="+neworders.ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
									}
									else
									{
										try
										{
											conn.Execute("update "+TablePrefix+"board set orders="+int.Parse(orders).ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
										catch
										{
											Response.Write("update "+TablePrefix+"board set orders="+int.Parse(orders).ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
									}
								}
							}
						}
					}
				}
				else if(int.Parse(action)==1)
				{
					//下移
					dtOrders=conn.GetDataTable("select boardid,rootid,orders,boardtype from "+TablePrefix+"board where parentid="+int.Parse(parentid));
					// Down mirrors up: the target is one more than the current value, bounded by
					// the sibling values found below.
					neworders++;//计算新的表中本身排序
					newparentid+=1;//计算存在论坛范围的新排序号
					if(int.Parse(parentid)==0)
					{
						//查找所有比该ID大的一级父版面
						dr=dtOrders.Select("rootid>="+int.Parse(rootid),"rootid,orders asc");
						//找出新旧交替的最大值
						if(dr!=null && dr.Length>0)
						{
							//land表示第一个比nSortID大的父版面ID
							int land=int.Parse(dr[0][1].ToString());
							//找出比nSortID最小的那个版面ID
							for(int i=0;i<dr.Length;i++)
							{
								if(land<int.Parse(dr[i][1].ToString()))
								{
									land=int.Parse(dr[i][1].ToString());
									i=dr.Length;
								}
							}
							// The target becomes the larger of rootid+1 and land, so with 3, 5, 6
							// board 3 swaps with 5 across the gap; for the last board land stays
							// its own rootid, no sibling has rootid+1 and nothing moves.
							newparentid=(newparentid<land)?land:newparentid;
							//根据previd、nSortID重新查找出父版面
							dr=dtOrders.Select("rootid ="+(newparentid)+" or rootid="+int.Parse(rootid));
							//如果查找正确则开始下面的循环交换结点位置
							if(dr.Length>1)
							{
								for(int i=0;i<dr.Length;i++)
								{
									if(boardid==dr[i][0].ToString())
									{
										conn.Execute("update "+TablePrefix+"board set rootid="+newparentid.ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+" or parentid="+int.Parse(dr[i][0].ToString())+"");
									}
									else
									{
										conn.Execute("update "+TablePrefix+"board set rootid="+(int.Parse(rootid).ToString())+" where boardid="+int.Parse(dr[i][0].ToString())+" or parentid="+int.Parse(dr[i][0].ToString())+"");
									}
										 
								}
							}
						}
					}
					else if(int.Parse(parentid)>0)
					{
						//查找所有比该ID大的一级父版面
						dr=dtOrders.Select("orders>="+orders,"rootid,orders asc");
						//找出新旧交替的最大值
						if(dr!=null && dr.Length>0)
						{
							//land表示第一个比nSortID大的父版面ID
							int land=int.Parse(dr[0][2].ToString());
							//找出比nSortID最小的那个版面ID
							for(int i=0;i<dr.Length;i++)
							{
								if(land<int.Parse(dr[i][2].ToString()))
								{
									land=int.Parse(dr[i][2].ToString());
								}
							}
							// The target is the smaller of orders+1 and that largest value, so
							// orders 2 with siblings 2, 3, 5 gives 3; for the last sibling the
							// target falls back to its own orders and only one row matches.
							neworders=(neworders>land)?land:neworders;
							//根据previd、nSortID重新查找出父版面
							dr=dtOrders.Select("Orders ="+neworders+" or Orders="+orders);
							//如果查找正确则开始下面的循环交换结点位置
							if(dr.Length>1)
							{
								for(int i=0;i<dr.Length;i++)
								{
									if(boardid==dr[i][0].ToString())
									{
										try
										{
											conn.Execute("update "+TablePrefix+"board set orders="+neworders.ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
										catch
										{
											Response.Write ("update "+TablePrefix+"board set orders="+neworders.ToString()+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
									}
									else
									{
										try
										{
											conn.Execute("update "+TablePrefix+"board set orders="+int.Parse(orders.ToString())+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
										catch
										{
											Response.Write ("update "+TablePrefix+"board set orders="+int.Parse(orders.ToString())+" where boardid="+int.Parse(dr[i][0].ToString())+"");
										}
									}
								}
							}
						}
					}
				}
				// Runs after either direction, whether or not a swap happened, to renumber the
				// whole tree.
				FixBoard(0);
			}
			/// <summary>
			/// 修复子版面从属版面序列
			/// </summary>
			/// <param name="Parentid">初始父ID,总是0</param>
			private void FixBoard(int Parentid)
			{
				// Only the outermost call resets the counter and marks top-level boards as depth 0
				// with parentstr '0'.
				if(Parentid==0)
				{
					_NewOrders=1;

					conn.Execute("update "+TablePrefix+"board set depth=0,parentstr='0' where parentid=0");
				}
				// Children of Parentid in display order; each is numbered before its own children
				// are visited, giving a preorder walk.
				DataTable dt=conn.GetDataTable("select boardid,rootid,parentstr,depth,child,boardtype from "+TablePrefix+"board where parentid="+Parentid+" order by rootid,orders asc");
				if(dt!=null)
				{
					string parentstr="";
					int depth=0;
					int rootid=0;
					int boardid=0;
					int child=0;
					for(int i=0;i<dt.Rows.Count;i++)
					{
						// Builds the parentstr handed to this board's children: the board's own
						// parentstr plus its id, or just its id when the board is top-level ('0');
						// parentstr '0' and id 5 give '5', then child 9 passes '5,9' to its
						// children.
						if(dt.Rows[i][2].ToString()!="0")
							parentstr=dt.Rows[i][2]+","+dt.Rows[i][0];
						else
							parentstr=dt.Rows[i][0].ToString();

						depth=(int)dt.Rows[i][3];
						rootid=(int)dt.Rows[i][1];
						boardid=(int)dt.Rows[i][0];
						depth++;
						// Children get depth one more than this board, the new parentstr and this
						// board's rootid; this must come before the recursive call, which reads
						// those values back as each child's own.
						conn.Execute("update "+TablePrefix+"board set depth="+depth+",parentstr='"+SqlEncode(parentstr)+"',rootid="+rootid+" where parentid="+boardid);
						child=(int)conn.GetScalar("select count(*) from "+TablePrefix+"board where parentid="+boardid.ToString());
						// Stores the fresh child count and the next running order number, so a
						// first top-level board with two sub-boards gets 1 and they get 2 and 3.
						conn.Execute("update "+TablePrefix+"board set child="+child+",orders="+(_NewOrders)+" where boardid="+boardid+"");
						_NewOrders++;
						FixBoard(boardid);
						// The board cache is rebuilt after every processed board, at every
						// recursion level.
						ForumCaching.RebuildBoardCacheFile(conn);
					}
				}
			} 

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Attaches Page_Load and Roll, which ItemCreated raises for each item when Page_Load calls
		/// DataBind.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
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
			boardlist.ItemCreated += new RepeaterItemEventHandler(Roll);
		}
		#endregion
}

}
