/*
 * Shows one topic and one page of its posts. Page_Load reads the topic and its board by the
 * topicid query value and runs the board's access checks. It then raises the hit count, loads the
 * page of posts and, when the topic has a poll, the poll. RepeatPosts reads TopicInfo, so
 * TopicInfo must be set before it is called.
 */
using System;
namespace Galraria.bbs.UI.Forum
{
	using System.Data;

	/// <summary>
	///		论坛 - 浏览主题页面
	/// </summary>
	public class topic : Galraria.bbs.Kernel.Main
	{
		private int _topicid;
		protected Galraria.bbs.Kernel.TempPager _TplPager;

		/// <summary>
		/// 主题信息: title, boardid, PostUserName, class_label, PollID, posttable, BoardType ...
		/// </summary>
		protected DataRow TopicInfo;
		protected DataTable Posts;
		protected VoteInfo Vote;
		protected int FirstPostId;

		protected int TopicId{
			get{
				return this._topicid;
			}
		}

		/// <summary>
		/// 用户资格检查, 同版面列表
		/// </summary>
		private void CheckUserPower(int _browseRequire, bool _isAdmin) {
			// A user is stopped when their Power is below the board's browse requirement, they are
			// not a board master and the request is not from a robot. A guest (Power 0) on a board
			// that requires 1 is asked to log in; anyone else gets a message naming both groups.
			if (_browseRequire > this.user.Power && !_isAdmin && !this.IsRobots) {
				if ( this.user.Power == 0 && _browseRequire == 1) {
					Prompt("本版面不对游客开放，请先登录论坛，如果还未注册成为论坛会员，请先注册。",null,
						"转到论坛登录页,login.aspx|注册新会员,user_reg.aspx","user_login.aspx",true);
				}
				Prompt("你的身份是"+Galraria.bbs.Handlers.UserHandler.GroupName(this.user.Power,this.conn)+"，浏览本版面需要"+Galraria.bbs.Handlers.UserHandler.GroupName(_browseRequire,this.conn)+"以上身份。");
			}
		}

		/// <summary>
		/// 帖子列表, 按发表顺序分页
		/// </summary>
		private void RepeatPosts(string posttable)
		{
			// Only posts with LockTopic=0 are counted and listed.
			string q = " where RootID=" + this._topicid + " and LockTopic=0";
			_TplPager = new Galraria.bbs.Kernel.TempPager();
			_TplPager.Total = (int)conn.GetScalar("select count(*) from " + posttable + q);
			// Page size is item 44 of the board's settings when the board has settings, and the
			// global PageSizeOfReplies otherwise.
			_TplPager.Per = GetBoardSet((uint)(int)TopicInfo["boardid"]) == null ? int.Parse(base.config["PageSizeOfReplies"]) : int.Parse(GetBoardSet((uint)(int)TopicInfo["boardid"])[44]);
			_TplPager.Calculate();
			_TplPager.Url = "topic.aspx?topicid=" + this._topicid + "&page={p}";

			string sql = "select top " + _TplPager.Per + " AnnounceID, UserName, DateAndTime, Body from " + posttable + q;
			if (_TplPager.CurrentPage > 1) {
				// Pages after the first keep only ids above the largest id among the first
				// PreviousRecords posts. For example, with PreviousRecords 20 the page starts
				// after the 20th post. This relies on AnnounceID rising in posting order.
				sql += " and AnnounceID > (select max(AnnounceID) from (select top " + _TplPager.PreviousRecords + " AnnounceID from " + posttable + q + " order by AnnounceID asc) as Previous)";
			}
			Posts = conn.GetDataTable(sql + " order by AnnounceID asc");
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
		#endregion

		private void Page_Load(object sender, System.EventArgs e)
		{
			string id = Get("topicid", Galraria.Utils.CheckGetEnum.Int);
			this._topicid = IsNumeric(id) ? int.Parse(id) : 0;
			// A deleted topic, or a topic whose board row is missing, is treated as not found.
			DataTable dt = conn.GetDataTable("select t.topicid, t.title, t.boardid, t.PostUserName, t.class_label, t.PollID, t.posttable, b.BoardType, b.browserequire, b.BoardMaster from " + Galraria.Utils.Fetch.TablePrefix + "topic t inner join " + Galraria.Utils.Fetch.TablePrefix + "board b on t.boardid=b.boardid where t.topicid=" + this._topicid + " and t.isdelete=0");
			if (dt.Rows.Count == 0) {
				Prompt("主题不存在或已被删除，请不要手动修改地址栏进行访问。");
				return;
			}
			TopicInfo = dt.Rows[0];
			uint boardid = (uint)(int)TopicInfo["boardid"];

			//检查浏览访问权限
			CheckHiddenBoard(this.user, boardid);
			user.InitUserLimit(boardid);
			user.GetUserLimit(boardid, 0);
			this.GetBoardSettings(boardid, "");
			this.BoardLoginGuard(boardid);
			this.CheckBoardPower((int)boardid, Galraria.bbs.Kernel.BoardStrategyEnum.AllowAccess);
			CheckUserPower((int)TopicInfo["browserequire"], base.user.TheUserIsBoardMaster(TopicInfo["BoardMaster"].ToString()));

			// The hit count is raised on every load that reaches this line.
			conn.Execute("update " + Galraria.Utils.Fetch.TablePrefix + "topic set hits=hits+1 where topicid=" + this._topicid);
			string posttable = TopicInfo["posttable"].ToString();
			RepeatPosts(posttable);

			// Vote stays null unless PollID is positive.
			if ((int)TopicInfo["PollID"] > 0)
				Vote = new VoteInfo(conn, (int)TopicInfo["PollID"], user);
			if ((int)TopicInfo["class_label"] == 4)
				FirstPostId = (int)conn.GetScalar("select min(AnnounceID) from " + posttable + " where RootID=" + this._topicid);
			Finish();
		}
	}
}
