/*
 * Admin page that lists uploaded attachments with paging and filters, and deletes the checked ones
 * on postback. Page_Load runs any delete first. InitPageIndex then builds a shared WHERE clause in
 * _sqlFilter from the request values and sets the pager total. RepeatAttachs reuses that clause to
 * fetch one page joined to topic titles. Roll formats each repeater row as it is created.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using Galraria.bbs.Handlers;
using System.IO;
using Galraria.Controls;
using Galraria.Data;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// admin_attach_list 管理附件页面
	/// </summary>
	public class admin_attach_list : AdminMain
	{
		protected Repeater list;
		protected Span result;
		protected HtmlInputText uploader;
		protected HtmlInputText topicid;
		protected HtmlInputText replyid;
		protected HtmlSelect filter;
		protected Galraria.bbs.Controls.BoardSelect inboards;
		protected Pager pager;

		/// <summary>
		/// WHERE clause shared by the count and list queries; InitPageIndex must fill it before
		/// RepeatAttachs runs.
		/// </summary>
		private string _sqlFilter;

		public admin_attach_list()
		{
			// Starts with an always-true condition so each filter can simply append " and ...".
			_sqlFilter = " where 1=1 ";
		}

		private void InitPageIndex()
		{
			string str = string.Empty;
		
			str = this.Get("inboards",CheckGetEnum.NoHTML);
			// Boards are restricted only by a non-empty number list; "-1" leaves all boards in.
			if(str!=string.Empty&&str!="-1"&&Utils.Text.IsNumberList(str.ToString()))
			{
				inboards.SelectedValue = str;
				pager.SetItem("inboards",str);
				_sqlFilter +=" and "+Utils.Fetch.TablePrefix+"upfile.F_BoardID in ("+str+") ";
			}

			// Reply and topic ids are used only when numeric, and are passed through int.Parse
			// before being added.
			str = Get("replyid");
			if(IsNumeric(str))
			{ 
				replyid.Value = str;
				pager.SetItem("replyid",str);
				_sqlFilter +=" and "+Utils.Fetch.TablePrefix+"upfile.F_AnnounceID = "+int.Parse(str)+" ";
			}
			
			str = Get("topicid");
			if(IsNumeric(str))
			{
				topicid.Value = str;
				pager.SetItem("topicid",str);
				_sqlFilter += " and "+Utils.Fetch.TablePrefix+"upfile.topicid = "+int.Parse(str)+" ";
			}

			str = Get("uploader",CheckGetEnum.NoHTML);
			if (str != string.Empty)
			{
				uploader.Value = str;
				pager.SetItem("uploader",str);
				// Matches the uploader name exactly, after SqlEncode.
				_sqlFilter += " and "+Utils.Fetch.TablePrefix+"upfile.F_Username = '"+SqlEncode(str)+"' ";
			}

			str =  Get("filter");
			// Any other filter value adds no condition.
			switch(str)
			{
				case "image" :
					_sqlFilter += " and "+Utils.Fetch.TablePrefix+"upfile.F_FileType=1 ";
					pager.SetItem("filter","image");
					break;
				case "nonimage" :
					_sqlFilter += " and "+Utils.Fetch.TablePrefix+"upfile.F_FileType<>1 ";
					pager.SetItem("filter","nonimage");
					break;
			}
			
			ListItem li;
			// Reselects the matching dropdown option; an unknown value leaves the selection as it
			// is.
			li = filter.Items.FindByValue(str);
			if(li!=null)
			{
				li.Selected = true;
			}
			
			// " where 1=1 " plus " and x" gives "where 1=1  and x", which becomes "where x"; with
			// no filters the placeholder stays.
			_sqlFilter = _sqlFilter.Replace("where 1=1  and","where");
			// The count query runs only when pager.GetTotal returns false.
			if (!pager.GetTotal())
			{
				pager.Total = int.Parse(conn.GetScalar("select count(*) from "+Utils.Fetch.TablePrefix+"upfile "+_sqlFilter).ToString());
			}

			pager.Calculate();
		}

		private void RepeatAttachs()
		{
			string strSQL;

			strSQL = "select top " + pager.Per + " "
				+ Utils.Fetch.TablePrefix+"upfile.F_ID, "
				+ Utils.Fetch.TablePrefix+"upfile.topicid, "
				+ Utils.Fetch.TablePrefix+"upfile.F_Username, F_Viewname, F_FileType, F_FileSize, F_Filename, F_DownNum, F_Addtime, "
				+ Utils.Fetch.TablePrefix+"topic.title, "
				+ Utils.Fetch.TablePrefix+"topic.isdelete "
				+ "from "+Utils.Fetch.TablePrefix+"upfile left outer join "+Utils.Fetch.TablePrefix+"topic on "
				+ Utils.Fetch.TablePrefix+"upfile.topicid = "+Utils.Fetch.TablePrefix+"topic.TopicID "
				+ _sqlFilter;

			// Past page one, takes the top PreviousRecords ids in descending order and keeps only
			// ids below the smallest of them. The clause can start with " and" because _sqlFilter
			// always holds a where.
			if (pager.CurrentPage > 1)
			{
				strSQL += " and "+Utils.Fetch.TablePrefix+"upfile.F_ID < (select min(F_ID) from (select top " + pager.PreviousRecords + 
					" F_ID from "+Utils.Fetch.TablePrefix+"upfile " + _sqlFilter + " order by F_ID desc) as Previous) ";
			}

			// Same descending id order as the subquery, so the skipped rows and this page line up.
			strSQL += " order by "+Utils.Fetch.TablePrefix+"upfile.F_ID desc";
			list.DataSource = conn.GetDataTable(strSQL);
			list.DataBind();
		}

		private void Roll(object sender, RepeaterItemEventArgs e)
		{
			DataRowView record = GetDataRowViewFromRepeaterItemEventArgs(e);
			if (record == null)
			{
				return;
			}

			Span attachid = e.Item.FindControl("attachid") as Span;
			Anchor attachname = e.Item.FindControl("attachname") as Anchor;
			Span attachsize = e.Item.FindControl("attachsize") as Span;
			Span downs = e.Item.FindControl("downs") as Span;
			Anchor topictitle = e.Item.FindControl("topictitle") as Anchor;
			Span topicid = e.Item.FindControl("topicid") as Span;
			Anchor username = e.Item.FindControl("username") as Anchor;
			Span uploadtime = e.Item.FindControl("uploadtime") as Span;

			// Bind data
			attachid.Text = "<input type='checkbox' class='checkbox' value='" + record["F_ID"] + "' name='attachid' />";
			attachname.Href = "../attach.aspx?attachid=" + record["F_ID"];
			attachname.Text = Left(record["F_Viewname"], 16);
			// The left join yields DBNull here when the attachment has no matching topic row.
			if (record["isdelete"] is System.DBNull)
			{
				topictitle.Text = "-- 该附件未随帖子一起发表 --";
				topictitle.Attributes.Add("class", "t3");
			}
			else
			{
				topictitle.Text = Left(record["title"], 34);
				// Deleted topics link to the admin review page and get the t3 style.
				if ((bool)record["isdelete"])
				{
					topictitle.Href = "admin_review_topic.aspx?topicid=" + record["topicid"];
					topictitle.Attributes.Add("class", "t3");
				}
				else
				{
					topictitle.Href = "../topic.aspx?topicid=" + record["topicid"];
				}
			}
			topicid.Text = record["topicid"].ToString();
			// Bytes to kilobytes with one decimal, e.g. 2560 gives "2.5 kb".
			attachsize.Text = (Convert.ToDouble(record["F_FileSize"]) / 1024).ToString("f1") + " kb";
			// Images (type 1) show "---" in place of a download count.
			downs.Text = (int)record["F_FileType"] == 1 ? "---" : record["F_DownNum"] + " 次";
			username.Text = (string)record["F_Username"];
			// The name links back to this page, filtered by that uploader.
			username.Href = "admin_attach_list.aspx?uploader=" + Server.UrlEncode(username.Text);
			uploadtime.Text = ((DateTime)record["F_Addtime"]).ToString("g");
		}

		private void Operate()
		{
			string attachid = Post("attachid");
			if (attachid == string.Empty)
			{
				result.Text = "没有选中任何记录。";
				return;
			}

			// Only a number list may reach the IN clauses below.
			if (!Galraria.Utils.Text.IsNumberList(attachid))
			{
				result.Text = "对不起，地址栏参数错误，请不要私自篡改！";
				return;
			}

			// Files are removed from disk before their rows. A failed file delete is swallowed, so
			// the row is still deleted.
			IDataReader reader = conn.GetReader("select F_Filename from "+Utils.Fetch.TablePrefix+"upfile where F_ID in ("+attachid+")");
			while(reader.Read())
			{
				try
				{
					File.Delete(Utils.Fetch.MapPath(Utils.Config.uploadfiles + reader["F_Filename"]));
				}
				catch{}
			}
			reader.Close();

			// n is the number of rows the delete reports.
			int n = conn.Execute("delete from "+Utils.Fetch.TablePrefix+"upfile where F_ID in ("+attachid+")");
			
			result.Text = "执行完毕，" + n + "个附件被删除";
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// Deleting before listing keeps removed attachments out of the count and the page.
			if (IsPostBack)
			{
				Operate();
			}
	
			InitPageIndex();
			
			RepeatAttachs();	

			Finish();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		/// Hooks Page_Load and binds Roll to ItemCreated, so rows are formatted as they are
		/// created.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new EventHandler(Page_Load);
			list.ItemCreated += new RepeaterItemEventHandler(Roll);
		}
		#endregion

	}
}
