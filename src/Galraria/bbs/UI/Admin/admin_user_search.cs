/*
 * Admin page that searches user records by query-string criteria, lists one page of matches, and
 * on postback applies a bulk activate or soft-delete to the checked users. On postback, Page_Load
 * first runs Operate and shows its result through Throw. IntializePageIndex then turns each
 * criterion present into a clause added to _sqlFilter and copies it into the pager, so page links
 * keep the criteria. On a search request, RepeatUsers runs a paged query with that same filter and
 * binds the Repeater, whose ItemCreated handler Roll fills each row. The filter must be complete
 * before the count and row queries run, since both read it.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Web;
using Galraria.Data;
using Galraria.Controls;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 用户资料查询页面
	/// </summary>
	public class admin_user_search : AdminMain
	{
		protected HtmlInputText name;
		protected HtmlInputText ip;
		protected HtmlInputText lasttime;
		protected HtmlInputText expmin;
		protected HtmlInputText expmax;
		protected HtmlInputCheckBox islock;
        protected HtmlInputCheckBox iswaitactivate;
		protected HtmlTableRow operaterow;
		protected HtmlTableRow initrow;
		protected HtmlInputRadioButton activate;
		protected HtmlInputRadioButton delete;
		protected Span result;
		protected Repeater list;
		protected Pager pager;
		/// <summary>
		/// 构造函数
		/// </summary>
        public admin_user_search()
        {
            // The filter starts by excluding soft-deleted rows, so every later clause is appended
            // with a leading "and".
            _sqlFilter = " where isdelete=0 ";
            
        }
		private string _sqlFilter;
		/// <summary>
		/// Builds the filter from the query string, writes the values used back into the form
		/// fields, and sets the pager total and page; returns true only when action=search, which
		/// decides whether results are shown.
		/// </summary>
		private bool IntializePageIndex()
		{			
			string value = string.Empty;
			value = Get("name",CheckGetEnum.Nothing);
			if(value != string.Empty)
			{
				name.Value = value.Replace("'","");
				// The name match is a prefix match: "ab" finds "abc" and "abd".
				_sqlFilter = _sqlFilter + " and UserName like '" + Text.SqlEncode(name.Value)+"%' ";
				pager.SetItem("name",name.Value);
			}
			value = Get("ip",CheckGetEnum.Nothing);
			if(value != string.Empty)
			{
				ip.Value = value.Replace("'","");
				// A "*" typed in the IP field becomes the SQL wildcard "%", so "10.0.*" matches
				// any address starting with 10.0.; no trailing % is added, so without a "*" the
				// match is exact.
				_sqlFilter = _sqlFilter + " and UserLastIP like '" + Text.SqlEncode(ip.Value.Replace("*","%")) + "' ";
				pager.SetItem("ip",ip.Value);
			}
			value = Get("lasttime",CheckGetEnum.Nothing);
			if(value != string.Empty)
			{
				lasttime.Value = value.Replace("'","");
				// Keeps only users whose last login is earlier than the given date.
				_sqlFilter = _sqlFilter + " and LastLogin < " + conn.DbDateVar(lasttime.Value);
				pager.SetItem("lasttime",lasttime.Value);
			}
			// The experience range is added only when both bounds are given; a single bound is
			// ignored.
			if(Get("expmin") != string.Empty && Get("expmax") != string.Empty)
			{
				expmin.Value = Get("expmin",CheckGetEnum.Number);
				expmax.Value = Get("expmax",CheckGetEnum.Number); 
				_sqlFilter = _sqlFilter + " and (UserEP between " + int.Parse(expmin.Value).ToString() + " and " + int.Parse(expmax.Value).ToString() + ") ";
				pager.SetItem("expmin",expmin.Value);
				pager.SetItem("expmax",expmax.Value);
			}
			if(Get("islock") == "1")
			{
				islock.Checked = true;
				_sqlFilter += " and LockUser <> 0 ";
				pager.SetItem("islock","1");
			}
            if (Get("iswaitactivate") == "1")
            {
                iswaitactivate.Checked = true;
                _sqlFilter += " and isactivated = 0 ";
                pager.SetItem("iswaitactivate", "1");
            }
            // Adding action=search to the pager keeps results showing when a page link is
            // followed.
            pager.SetItem("action", "search");
            // The count query runs only when the pager has no total yet and this request is a
            // search.
            if (!pager.GetTotal() && Get("action") == "search")
            {
                pager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "user " + _sqlFilter);
            }
				pager.Calculate();
			return(Get("action") == "search");
		}
		/// <summary>
		/// Pages without an offset clause: it takes the top Per rows after excluding the usernames
		/// of the first Per*(CurrentPage-1) rows in the same order. With Per=20 on page 3, the
		/// first 40 are excluded and the next 20 returned. Both queries must use the same filter
		/// and ordering, or rows are skipped or repeated.
		/// </summary>
		private void RepeatUsers()
		{
			string SqlEncodeText;
			SqlEncodeText = "select top " + pager.Per + " username, UserSex, UserPower, UserEP,UserGroupID, LockUser, unlocktime, isactivated, isonline, (UserTopic + UserPost - UserDel) as post, UserLastIP, joindate, LastLogin from " + Fetch.TablePrefix + "user " + _sqlFilter + " ";
			if(pager.CurrentPage > 1)SqlEncodeText += " and username not in (select top " + pager.Per * (pager.CurrentPage - 1) + " username from " + Fetch.TablePrefix + "user " + _sqlFilter + " order by joindate desc, username asc) ";
			SqlEncodeText += " order by joindate desc, username asc";
			list.DataSource = conn.GetDataTable(SqlEncodeText);
			list.DataBind();
		}
		/// <summary>
		/// Runs for each created item; items without a data row, such as header or footer, return
		/// at once.
		/// </summary>
		private void Roll(object sender, RepeaterItemEventArgs e)
		{
			DataRowView objLi = GetDataRowViewFromRepeaterItemEventArgs(e);
			if(objLi == null)return;
			Anchor name = e.Item.FindControl("name") as Anchor;
			Span box = e.Item.FindControl("box") as Span;
			Span sex = e.Item.FindControl("sex") as Span;
			Span level = e.Item.FindControl("level") as Span;
			Span status = e.Item.FindControl("status") as Span;
			Span post = e.Item.FindControl("post") as Span;
			Span experience = e.Item.FindControl("experience") as Span;
			Span lastip = e.Item.FindControl("lastip") as Span;
			Span lasttime = e.Item.FindControl("lasttime") as Span;
			Span jointime = e.Item.FindControl("jointime") as Span;
			Anchor alter = e.Item.FindControl("alter") as Anchor;
			// Users with power 9 get no checkbox, so they cannot be picked for the bulk
			// operations.
			if((int)objLi["UserPower"] == 9)
			{
				box.Text = "-";
			}
			else
			{
				// Every checked box posts under the same name "primarykey", which Operate reads as
				// a comma-separated list.
				box.Text = "<input type='checkbox' name='primarykey' class='smallbox' value=\"" + Server.HtmlEncode(objLi["UserName"].ToString()) + "\" />";
			}

			name.Text = TextEncode(objLi["UserName"]);
			name.Href = "admin_user_alter.aspx?name=" + Server.UrlEncode(name.Text);
			sex.Text = (bool)objLi["UserSex"]?"女":"男";
			level.Text = UserHandler.GroupName((int)objLi["usergroupid"],conn);
			// Status precedence: lock value 1, then 2, then not activated, then online or offline.
			if(objLi["LockUser"].ToString() == "1")
			{
				status.Text = "锁定";
				if(string.Empty == objLi["unlocktime"].ToString())
				{
					status.Attributes.Add("title","没有设置解除时间或时间格式错误！");
				}
				else
				{
					// Remaining days are rounded up and never negative: an unlock time 2.5 days
					// ahead gives 2+1=3, and a past time gives 0.
					int days= Math.Max(((DateTime)objLi["unlocktime"]).Subtract(DateTime.Now).Days+1,0);
					status.Attributes.Add("title",days.ToString() + "天后自动解除！");
				}
				status.Attributes.Add("class","t1");
			}
			else if(objLi["LockUser"].ToString() == "2")
			{
				status.Text = "屏蔽";
			}
			else if(!(bool)objLi["isactivated"])
			{
				status.Text = "未激活";
				status.Attributes.Add("class","t2");
			}
			else
			{
				status.Text = (bool)objLi["isonline"]?"在线":"离线";
			}
			post.Text = objLi["post"].ToString();
			experience.Text = objLi["UserEP"].ToString();
			lastip.Text = objLi["UserLastIP"].ToString();
			lasttime.Text = ((DateTime)objLi["LastLogin"]).ToString("g");
			jointime.Text = ((DateTime)objLi["joindate"]).ToString("d");
			alter.Href = "admin_user_alter.aspx?name=" + Server.UrlEncode(name.Text);
		}
		private void Operate()
		{
			// Names arrive comma-separated and each is quoted for the IN list, so "a,b" becomes
			// 'a','b'.
			string users = Post("primarykey");
			if(users != string.Empty)
			{
				users = Text.SqlEncode(users);
				users = "'" + users.Replace(",","','") + "'";
				int count = 0;
				if(activate.Checked)
				{
					// Only rows not yet activated are updated, so the count shows how many
					// actually changed.
					count = conn.Execute("update " + Fetch.TablePrefix + "user set isactivated=1 where isactivated=0 and username in (" + users + ")");
				}
				else if(delete.Checked)
				{
					// Deletion is soft: rows are flagged, their online entries removed, and the
					// Users statistic lowered by the number of rows updated.
					count = conn.Execute("update " + Fetch.TablePrefix + "user set isdelete=1, isonline=0 where username in (" + users + ")");
					conn.Execute("delete from " + Fetch.TablePrefix + "online where username in (" + users + ")");
					StatisticHandler.Calculate("Users",0 - count);

					//API start
					bool enabled = false;
					// The external hook is on only when its config file exists and ENABLED parses
					// as true; any error while reading leaves it off.
					try{if(System.IO.File.Exists(Fetch.MapPath("api/1.0/pdo.config"))){enabled = bool.Parse(new Config("api/1.0/pdo.config")["ENABLED"]);}}catch{enabled=false;};
					if(enabled)
					{
						try
						{
							// The handler is loaded by reflection, and any failure is swallowed,
							// so the delete still reports its count.
							Galraria.bbs.IAPI.IPDOAction action =(Galraria.bbs.IAPI.IPDOAction)(System.Reflection.Assembly.Load("Galraria.bbs.API.PDO")).CreateInstance("Galraria.bbs.API.PDO.PDOAction");
							action.DeleteUsers(users);
						}
						catch{};
					}
					//API end
				}
				result.Text = "操作完毕, " + count + "行记录受影响。";
			}
			else result.Text = "没有选中任何记录";
		}
		private void Page_Load(object sender, EventArgs e)
		{
			if(IsPostBack)
			{
				Operate();
				Throw(result.Text,null,"返回用户资料查询,admin_user_search.aspx",null,false);
			}

			if(IntializePageIndex())
			{
				RepeatUsers();
				initrow.Visible = false;
			}
			else
			{
				// Outside a search, the list and the operation row are hidden and the initial row
				// stays visible.
				list.Visible = operaterow.Visible = false;
			}
			Finish();
		}

		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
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
			list.ItemCreated += new RepeaterItemEventHandler(Roll);
		}
		#endregion
	}
}
