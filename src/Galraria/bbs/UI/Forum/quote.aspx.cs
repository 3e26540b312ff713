/*
 * Produces lists of topics, users or pictures, chosen by the list query value, with link and text
 * columns JavaScript-encoded. The constructor reads every option into fields: row count, title
 * length, date format, base path, sort key and board filter. ParseSort both maps the sort key to
 * an ORDER BY clause and may extend filter, so it must run after filter is initialised. Page_Load
 * dispatches to one Quote method, which queries the data and then fills each row's placeholder
 * columns with links, short titles and formatted dates. The template reads the results through the
 * DataRow-array properties.
 */
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.UI;

namespace Galraria.bbs.UI.Forum
{
	public class quote : Main
	{
		
		/// <summary>
		/// Maximum length passed to Left for short titles; it defaults to 30 when textlength is not
		/// numeric.
		/// </summary>
		private int textlength;

		/// <summary>
		/// Row count used in each query's top clause; it defaults to 10 when loops is not numeric.
		/// </summary>
		private int loops;

		private string type;

		private string sort;

		private string filter;

		private string path;

		private string format;

		#region DataSource

		private DataRow[] mTopicList;

		protected DataRow[] TopicList
		{
			get 
			{
				return this.mTopicList;
			}
		}

		private DataRow[] mUserList;

		protected DataRow[] UserList
		{
			get 
			{
				return this.mUserList;
			}
		}

		private DataRow[] mPictureList;

		protected DataRow[] PictureList
		{
			get 
			{
				return this.mPictureList;
			}
		}

		#endregion

		public quote()
		{
			this.type = Get("list");
			this.format = Get("format");
			// An empty format falls back to "M-d" and is then SqlEncoded before use with
			// DateTime.ToString.
			this.format = this.format == "" ? "M-d" : format;
			this.format = Text.SqlEncode(this.format);
			this.textlength = this.IsNumeric(Get("textlength")) ? int.Parse(Get("textlength")) : 30;
			this.loops = this.IsNumeric(Get("loops")) ? int.Parse(Get("loops")) : 10;

			// path defaults to currentPath. If that is also empty, path becomes null, and
			// concatenating null in C# adds nothing, so the links then have no prefix.
			this.path = Get("path") == string.Empty ? this.currentPath : Get("path");
			this.path = this.path == string.Empty ? null : Text.SqlEncode(this.path);

			// filter always starts with isdelete=0. ParseSort and the boards check then append to
			// it, and QuoteTopic and QuoteUser use it as their WHERE clause.
			this.filter = " where isdelete=0 ";
			string s = Get("sort");
			this.sort = this.ParseSort(s);

			// A boards value of -1 or empty means no board restriction. A value failing
			// Text.IsNumberList calls Prompt before the IN clause is appended.
			string i = Get("boards",Utils.CheckGetEnum.String);
			if (i != null && i != "-1" && i != "")
			{
				if (!Text.IsNumberList(i))
				{
					this.Prompt("错误的参数：版面ID类型不正确。");
				}
				this.filter += "and boardid in (" + Text.SqlEncode(i) + ")";
			}
		}

		/// <summary>
		/// Returns the ORDER BY text for the current type. Unknown sort keys fall back to topicid
		/// desc for topics and to the constant 1 for users and pictures, and an unknown type yields
		/// an empty string. "classical" also narrows topics to isclassical&lt;&gt;0 by appending to
		/// filter.
		/// </summary>
		private string ParseSort(string s)
		{
			string t = "";
			switch (this.type)
			{
				case "topic":
					switch (s)
					{
						case "new":
							t = "topicid desc";
							break;
						case "hot":
							t = "Child desc";
							break;
						case "classical":
							t = "topicid desc";
							this.filter += " and isclassical<>0 ";
							break;
						default:
							t = "topicid desc";
							break;
					}
					break;
				case "user":
					switch (s)
					{
						case "new":
							t = "joindate desc";
							break;
						case "exp":
							t = "UserEP desc";
							break;
						case "mny":
							t = "[UserMoney] desc";
							break;
						default:
							t = "1";
							break;
					}
					break;
				case "picture":
					switch (s)
					{
						case "new":
							t = "a.F_Addtime desc";
							break;
						case "hot":
							t = "t.Child desc";
							break;
						default:
							t = "1";
							break;
					}
					break;
			}
			return t;
		}

		/// <summary>
		/// The query returns empty aliased columns as slots for the loop to fill. Select() turns
		/// the table into a DataRow array for the template, and the connection is closed before the
		/// loop because the loop only touches the in-memory rows.
		/// </summary>
		private void QuoteTopic()
		{
			//quote TopicCollection
			string s = "select top " + loops + " topicid, title, postusername, dateandtime, child, hits, titlecolor, lastreplyuser, lastposttime, '' AS TitleHref, '' AS ShortTitle, '' AS AuthorHref, '' AS AddTimeStrFormat, '' AS LastTimeStrFormat, '' AS LastUserHref from " + Fetch.TablePrefix + "topic " + filter + " order by " + Text.SqlEncode(sort);
            DataTable t = conn.GetDataTable(s);
			if (t != null && t.Rows.Count > 0)
			{
				this.mTopicList = t.Select();
			}
			conn.Close();

			if (this.mTopicList != null && this.mTopicList.Length > 0)
			{
				for (int j = 0; j < this.mTopicList.Length; j++)
				{
					DataRow d = this.mTopicList[j];
					// Rewrite receives both link forms; for topicid 42 they are path plus
					// topic.aspx?topicid=42 and path plus topic-42 followed by Extension.
					d["TitleHref"] = this.JavaScriptEncode(this.Rewrite(path + "topic.aspx?topicid=" + d["topicid"], path + "topic-" + d["topicid"] + this.Extension));
					// Left cuts the title to textlength, for example 30 characters by default,
					// before it is encoded.
					d["ShortTitle"] = this.JavaScriptEncode(this.Left(d["title"], this.textlength));
					d["AuthorHref"] = this.JavaScriptEncode(this.Rewrite(path + "user_info.aspx?name=" + Utils.Fetch.UrlEncode(d["PostUserName"].ToString()), path + "info-" + Utils.Fetch.UrlEncode(d["PostUserName"].ToString()) + this.Extension));
					d["PostUserName"] = this.JavaScriptEncode(d["PostUserName"].ToString());
					// Both dates use the same format field; a DBNull in DateAndTime or
					// LastPostTime would fail the DateTime cast.
					d["AddTimeStrFormat"] = ((DateTime)d["DateAndTime"]).ToString(format);
					d["LastTimeStrFormat"] = ((DateTime)d["LastPostTime"]).ToString(format);
					// A topic with no last reply user gets "#" as its link and "------" as the
					// displayed name.
					if (d["lastreplyuser"].ToString() == "")
					{
						d["LastUserHref"] = "#";
						d["lastreplyuser"] = "------";
					}
					else
					{
						d["LastUserHref"] = this.JavaScriptEncode(this.Rewrite(path + "user_info.aspx?name=" + Utils.Fetch.UrlEncode(d["lastreplyuser"].ToString()), path + "info-" + Utils.Fetch.UrlEncode(d["lastreplyuser"].ToString()) + this.Extension));
						d["lastreplyuser"] = this.JavaScriptEncode(d["lastreplyuser"].ToString());
					}
				}
			}
		}

		private void QuoteUser()
		{
			//quote UserCollection
            string s = "select top " + loops + " UserName, isonline, (UserTopic + UserPost - UserDel) as post, UserGroupID, UserPower, UserEP, [UserMoney], JoinDate, '' AS NameHref, '' AS Role, '' AS Power, '' AS JoinTimeStrFormat from " + Fetch.TablePrefix + "user " + filter + " order by " + Text.SqlEncode(sort);
			DataTable t = conn.GetDataTable(s);
			if (t != null && t.Rows.Count > 0)
			{
				this.mUserList = t.Select();
			}
			conn.Close();

			if (this.mUserList != null && mUserList.Length > 0)
			{
				for (int j = 0; j < this.mUserList.Length; j++)
				{
					DataRow d = this.mUserList[j];
                    d["NameHref"] = this.JavaScriptEncode(this.Rewrite(path + "user_info.aspx?name=" + Utils.Fetch.UrlEncode(d["UserName"].ToString()), path + "info-" + Utils.Fetch.UrlEncode(d["UserName"].ToString()) + this.Extension));
					// Power and Role come from UserHandler lookups made once per row. Power is
					// looked up by UserPower, and Role by UserGroupID together with UserEP.
					d["Power"] = this.JavaScriptEncode(UserHandler.GroupName((int)d["UserPower"], conn));
                    d["Role"] = this.JavaScriptEncode(UserHandler.GetRole((int)d["UserGroupID"], (int)d["UserEP"], conn).Name);
					d["JoinTimeStrFormat"] = ((DateTime)d["JoinDate"]).ToString(format);
				}
			}
		}

		/// <summary>
		/// Picture rows are uploads with F_FileType 1 that are joined to an undeleted topic. This
		/// query builds its own WHERE clause and does not use the shared filter. The boards value
		/// is read again here and added only when it passes IsNumberList.
		/// </summary>
		private void QuotePicture()
		{
			//quote PictureCollecton
			string s = "select top " + loops + " a.f_id, a.F_Username, a.topicid, a.F_Filename, a.F_Addtime, t.title, '' AS TopicHref, '' AS TopicShortTitle, '' AS PictureSrc, '' AS UserHref, '' AS UploadTimeStrFormat from "+Fetch.TablePrefix+"upfile a inner join "+Fetch.TablePrefix+"topic t on t.topicid=a.topicid where a.F_FileType=1 and t.isdelete=0 ";
			string bid = Get("boards",Utils.CheckGetEnum.String);
			if (bid != null && bid != "-1" && bid != "" && Text.IsNumberList(bid))
			{
				s += " and a.boardid in (" + bid + ")";
			}
			// The sort text here carries the a. and t. aliases that ParseSort produces for
			// pictures, which match the aliases in this query.
			s += " order by " + sort;
            DataTable t = conn.GetDataTable(s);
			if (t != null && t.Rows.Count > 0)
			{
				this.mPictureList = t.Select();
				if (this.mPictureList != null && mPictureList.Length > 0)
				{
					for (int j = 0; j < this.mPictureList.Length; j++)
					{
						DataRow d = this.mPictureList[j];
						d["TopicHref"] = this.JavaScriptEncode(this.Rewrite(path + "topic.aspx?topicid=" + d["topicid"], path + "topic-" + d["topicid"].ToString() + this.Extension));
						d["TopicShortTitle"] = this.Left(d["title"], this.textlength);
						// PictureSrc joins path, the configured upload folder and the stored file
						// name.
						d["PictureSrc"] = this.JavaScriptEncode(path + Galraria.Utils.Config.uploadfiles + d["F_Filename"].ToString());
						d["UserHref"] = base.JavaScriptEncode(this.Rewrite(path + "user_info.aspx?name=" + Utils.Fetch.UrlEncode(d["F_Username"].ToString()), path + "info-" + Utils.Fetch.UrlEncode(d["F_Username"].ToString()) + this.Extension));
						d["UploadTimeStrFormat"] = ((DateTime)d["F_Addtime"]).ToString(format);
					}
				}
			}
			conn.Close();
		}

		/// <summary>
		/// Any list value other than topic, user or picture runs no query, and all three row arrays
		/// stay null.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			switch (type)
			{
				case "topic":
				{
					QuoteTopic();
					break;
				}
				case "user":
				{
					QuoteUser();
					break;
				}
				case "picture":
				{
					QuotePicture();
					break;
				}
			}
		}

		private void RollTopic(Object sender, RepeaterItemEventArgs e)
		{
		}

		private void RollUser(Object sender, RepeaterItemEventArgs e)
		{
		}

		private void RollPicture(Object sender, RepeaterItemEventArgs e)
		{
		}

		protected override void OnInit(EventArgs e)
		{
			InitializeComponent();
			base.OnInit(e);
		}

		private void InitializeComponent()
		{ 
			this.Load += new EventHandler(this.Page_Load);
		}
	}
}
