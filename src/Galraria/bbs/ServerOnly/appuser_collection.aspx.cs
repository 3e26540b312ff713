/*
 * Lists registered forum sites from the collection table as a paged, sortable table and lets
 * administrators delete selected rows. Page_Load sets the admin flag first, because both the
 * delete step and the per-row checkbox depend on it. On an admin postback the delete runs before
 * the count and page query, so the listing already reflects the removed rows. GetSortMode turns
 * the sort query value into an ORDER BY fragment that RepeatForums uses for both the page query
 * and its skip subquery, and Roll fills each repeater row as it is created.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Galraria.Controls;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.ServerOnly
{

    public class appuser_collection : Main
    {
        protected Repeater list;
        protected HtmlSelect sort;
		protected Pager pager;
		protected Span result;
		
		/// <summary>
		/// Set only by InitializeAdminPower; it stays false for guests.
		/// </summary>
		private bool _isAdmin;

		public appuser_collection() { }


		#region Initialization

		private void InitializeAdminPower()
		{
			if (this.user.IsGuest) return;
			this.user.VerifyUserStatus();
			// Power levels of 8 and above count as admin.
			this._isAdmin = this.user.Power > 7;
		}

		private void SetPageIndex()
		{
			// The row count is queried only when the pager reports it has no total yet, and
			// Calculate then runs on whichever total it holds.
			if (pager.GetTotal() == false)
			{
				pager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "collection");
			}
			pager.Calculate();

		}
		private string GetSortMode()
		{
			// The chosen value is also marked selected in the sort dropdown, so the control shows
			// the active ordering.
			string strSortString = this.Get("sort", CheckGetEnum.RegExp);
			ListItem li = this.sort.Items.FindByValue(strSortString);
			if (li != null) li.Selected = true;
			switch (strSortString)
			{
				case "days":
					{
						// The pager item keeps the sort key in the paging links, so later pages
						// use the same order.
						this.pager.SetItem("sort", "days");
						return " datediff(s, addtime, signintime) desc ";
					}
				case "data":
					{
						this.pager.SetItem("sort", "data");
						return " (topics+replies+users) desc ";
					}
				case "version":
					{
						this.pager.SetItem("sort", "version");
						return " version desc";
					}
				case "firsttime":
					{
						this.pager.SetItem("sort", "firsttime");
						return " addtime desc";
					}
				case "lasttime":
					{
						this.pager.SetItem("sort", "lasttime");
						return " signintime desc";
					}
				// Unknown or missing values fall back to the same ordering as "days".
				default:
					{
						this.pager.SetItem("sort", "days");
						return " datediff(s, addtime, signintime) desc ";
					}
			}
		}

		#endregion
		private void RepeatForums()
		{
			string strSortString = this.GetSortMode();
			// Paging takes the top Per rows after excluding the ids that the same ordering puts on
			// earlier pages, with pager.PreviousRecords as the number of ids to skip.
			string strQuery = "select top " + pager.Per + " id, bbsurl, bbsname, version, addtime, signintime, users, topics, replies from " +
				Fetch.TablePrefix + "collection ";
			if (pager.CurrentPage > 1)
			{
				strQuery += " where id not in (select top " + pager.PreviousRecords + " id from " +
					Fetch.TablePrefix + "collection order by " + strSortString + ", id desc )";
			}
			strQuery += " order by " + strSortString + ", id desc";

			this.list.DataSource = this.conn.GetDataTable(strQuery);
			this.list.DataBind();
		}

		private void Roll(Object sender, RepeaterItemEventArgs e)
		{
			// Items that carry no data row, such as header or footer templates, return here with
			// nothing filled in.
			DataRowView drv = this.GetDataRowViewFromRepeaterItemEventArgs(e);

			if (drv == null) return;

			Span box = (Span)e.Item.FindControl("box");
			Anchor bn = (Anchor)e.Item.FindControl("bbsname");
			Anchor bl = (Anchor)e.Item.FindControl("bbslink");
			Span v = (Span)e.Item.FindControl("version");
			Span at = (Span)e.Item.FindControl("addtime");
			Span st = (Span)e.Item.FindControl("signintime");
			Span us = (Span)e.Item.FindControl("datacount");
			if (this._isAdmin)
			{
				// The checkbox name matches the "recordid" field that Operate reads, and checked
				// boxes are expected to arrive as one comma-separated list of ids.
				box.Text = "<input type='checkbox' name='recordid' value='" + drv["id"] + "' class='smallbox' />";
			}
			else
			{
				box.Text = "-";
			}
			bn.Text = drv["bbsname"].ToString();
			// A name containing this marker text is blanked unless the site URL contains the given
			// domain.
			if (bn.Text.IndexOf("非常网") != -1 && drv["bbsurl"].ToString().IndexOf("Galraria.net") == -1) bn.Text = "";
			bn.Href = drv["bbsurl"] + "index.aspx";
			bl.Text = drv["bbsurl"].ToString();
			bl.Href = bn.Href;
			v.Text = drv["version"].ToString();
			// "d" gives a short date and "g" a short date and time, both in the current culture.
			at.Text = ((DateTime)drv["addtime"]).ToString("d");
			st.Text = ((DateTime)drv["signintime"]).ToString("g");
			// Activity rank is the sum of replies, users and topics; for example 1200 falls in the
			// 1000–2999 band and shows "★☆".
			int d = (int)drv["replies"] + (int)drv["users"] + (int)drv["topics"];
			if (d < 1)
			{
				us.Text = "-";
				return;
			}
			if (d > 0 && d < 300)
			{
				us.Text = "☆";
				return;
			}
			if (d >= 300 && d < 1000)
			{
				us.Text = "★";
				return;
			}
			if (d >= 1000 && d < 3000)
			{
				us.Text = "★☆";
				return;
			}
			if (d >= 3000 && d < 8000)
			{
				us.Text = "★★";
				return;
			}
			if (d >= 8000 && d < 20000)
			{
				us.Text = "★★☆";
				return;
			}
			if (d >= 20000 && d < 50000)
			{
				us.Text = "★★★";
				return;
			}
			if (d >= 50000 && d < 150000)
			{
				us.Text = "★★★☆";
				return;
			}
			if (d >= 150000 && d < 250000)
			{
				us.Text = "★★★★";
				return;
			}
			if (d >= 250000 && d < 500000)
			{
				us.Text = "★★★★☆";
				return;
			}
			if (d >= 500000)
			{
				us.Text = "★★★★★";
				return;
			}
		}

		private void Operate()
		{
			this.result.Text = "执行完毕，0条记录受影响。";
			string strRecordToDel = this.Post("recordid");
			if (strRecordToDel == string.Empty) return;
			// Only comma-separated lists of digits with optional spaces, such as "3, 7,12", pass;
			// anything else leaves the zero-count message.
			if (strRecordToDel == null || !Regex.IsMatch(strRecordToDel, @"^\s*\d+(\s*,\s*\d+)*\s*$")) return;
			int ir = conn.Execute("delete from " + Fetch.TablePrefix + "collection where id in (" + strRecordToDel + ")");
			// The template has a single "0", which is replaced by the number of deleted rows, such
			// as 3.
			this.result.Text = this.result.Text.Replace("0", ir.ToString());

			UtilityHandler.InsertLog("从CVB使用者列表中删除" + ir + "条记录", this.user.Name, false, this.conn, "password");
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			this.InitializeAdminPower();
			if (this.IsPostBack && this._isAdmin)
			{
				Operate();
			}
			this.SetPageIndex();
			this.RepeatForums();
		}

		#region Web Form Designer generated code
		/// <summary>
		/// InitializeComponent wires the Load handler and the repeater's ItemCreated handler before
		/// the base init runs.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
			this.list.ItemCreated += new RepeaterItemEventHandler(this.Roll);

		}
		#endregion
	}
}
