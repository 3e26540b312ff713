/*
 * Lists every board, ordered by root and then by order number, with an editable order box for
 * each, and saves edited numbers on postback. Page_Load runs SavePost before rebinding, so the
 * list shows the saved values. Roll, hooked to the repeater's ItemCreated event, indents child
 * boards by depth and names each input as _namePrefix plus the board id. SavePost reads that id
 * back out of the form keys, updates the board's orders and its direct children's parentsortid,
 * then rebuilds the board cache.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Galraria;
using Galraria.Data;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_board_sort 的摘要说明。
	/// </summary>
	public class admin_board_sort:Kernel.AdminMain
	{
		/// <summary>
		/// Roll uses this prefix to name the inputs and SavePost uses it to recognise them, so both
		/// must use the same value.
		/// </summary>
		string _namePrefix;
		protected System.Web.UI.WebControls.Repeater list;
		protected Galraria.Controls.Span result;
		public admin_board_sort()
		{
			_namePrefix="_BoardItem_";
			}
		private void SavePost()
		{
			// Counts inputs whose posted value is not numeric; those boards keep their old order
			// number.
			int numErr=0;
			foreach(string str in Request.Form.AllKeys)
			{
				if(str.StartsWith(_namePrefix) && IsNumeric(str.Remove(0,_namePrefix.Length)))
				{
					if(IsNumeric(Post(str)))
					{
						int boardid=int.Parse(str.Remove(0,_namePrefix.Length));
						conn.Execute("update "+TablePrefix+"board set orders="+Post(str)+" where boardid="+boardid);
						// Boards whose parentid equals this board receive the same number as their
						// parentsortid.
						conn.Execute("update "+TablePrefix+"board set parentsortid="+Post(str)+" where parentid="+boardid);
					}
					else
					{
						numErr++;
					}
				}
			}
			// The cache is rebuilt even when every posted value was rejected.
			ForumCaching.RebuildBoardCacheFile(conn);
			if(numErr!=0)
			{
				result.Text="修改成功，版面已按新规则排序，有"+numErr+"个版面排序号未被修改，因为不是数字。";
			}
			else
			{
				result.Text="修改成功，版面已按新规则排序。";
			}
		}
		private void Roll(object sender,RepeaterItemEventArgs e)
		{
				DataRowView data=GetDataRowViewFromRepeaterItemEventArgs(e);
				if(data==null)return;
				if(data["RootID"] is DBNull)return;
				Galraria.Controls.Span boardtype=e.Item.FindControl("boardtype") as Galraria.Controls.Span;
				Galraria.Controls.Span orders=e.Item.FindControl("orders") as Galraria.Controls.Span;
				Galraria.Controls.Span isdisplay=e.Item.FindControl("isdisplay") as Galraria.Controls.Span;
				Galraria.Controls.Span fixedsortid=e.Item.FindControl("fixedsortid") as Galraria.Controls.Span;

				 if((int)data["depth"]>0)
				{
					//版面深度
					string dr="";
					// For example, depth 2 puts two full-width spaces before the |－ marker.
					for(int i=0;i<((int)data["depth"]);i++)
					{
						dr+="　";
					}
					boardtype.Text=dr+"|－"+(string)data["BoardType"];
					orders.Text=dr+"|－<input type='text' maxlength='3' size='4' name='"+_namePrefix+data["boardid"]+"' id='"+_namePrefix+data["boardid"]+"' value='"+data["orders"]+"' />";
					orders.Text+=" <span class='t3'>(子版面)</span>";
				}
				else
				{
					boardtype.Text="<b>"+(string)data["BoardType"]+"</b>";
					orders.Text="<input type='text' maxlength='3' size='4' name='"+_namePrefix+data["boardid"]+"' id='"+_namePrefix+data["boardid"]+"' value='"+data["orders"]+"' />";
					orders.Text+=" <span class='t3'>论坛版块</span>";
				}
				// Boards whose browserequire is above 7 get a note that they are not shown in the
				// forum.
				if((int)data["browserequire"]>7)//超版是7
				{
					isdisplay.Text="须超级版主以上身份才可浏览，所以未显示于论坛中";
				}
				if(fixedsortid!=null)
				{	
					fixedsortid.Text=System.Convert.ToSingle(data["fixedsortid"]).ToString();
				}
		}
		

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Saving comes before the query so the rebound list reflects the posted order.
			if(IsPostBack)
			{
				SavePost();
			}

			string sqlStr="select boardid,rootid,parentid,boardtype,boardmaster,depth,browserequire,topicrequire,replyrequire,topicnum,postnum,orders from "+TablePrefix+"board order by rootid,orders";
			list.DataSource=conn.GetDataTable(sqlStr);
			list.DataBind();
			Finish();
	}

		#region Web 窗体设计器生成的代码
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
			list.ItemCreated += new RepeaterItemEventHandler(Roll);
		}
		#endregion
}
}
