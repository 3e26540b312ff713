/*
 * Holds the data of a post being written and runs the checks and database writes for a reply.
 * SaveAsNewReply drives the flow: InitBoardSet loads the board's limits into the private fields,
 * then permission, content and post-interval checks run. After that the reply row is inserted into
 * the topic's own post table, and the topic, board, user and attachment rows are updated in turn.
 * The internal fields are shared state: the checks read the same values that the inserts write.
 * The topic id also decides whether topic or reply length limits apply.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 帖子: 新主题、投票和回复的数据与发帖前的检查
	/// </summary>
	public partial class Article
	{
		#region 帖子数据
		/// <summary>发帖人</summary>
		public User user;

		/// <summary>
		/// Backing fields for the public properties below. The checks and the SQL read these fields
		/// directly rather than through the properties.
		/// </summary>
		internal int _boardid;
		internal int _topicid;
		internal int _replyid;
		internal int _voteid;
		internal string _author;
		internal int _authorid;
		internal string _content;
		/// <summary>
		/// Defaults to true and is stored as isformat 1 or 0 in the post row.
		/// </summary>
		internal bool _formatContent = true;
		internal int _browseRequire;
		internal int _browseMoney;
		internal string _attachids;
		internal string _attachtype;
		internal int _iconid;
		internal int _classid;
		/// <summary>
		/// Starts from Property.CurrentPostTable. InitializePostRequirements may replace it with
		/// the table found in tablelist.
		/// </summary>
		internal string _currentposttable = Property.CurrentPostTable;
		internal string _voteItems;
		internal string _votenum;
		internal int _voteDays;
		internal int _voteRequire;
		internal int _uarticle;
		internal int _power;
		internal int _ucp;
		internal int _uwealth;
		internal int _lockvote;
		internal int _votetype;

		public string Title;
		/// <summary>
		/// Defaults to 1 and is written unchanged to the usingtag column of the post row.
		/// </summary>
		public int UsingTag = 1;
		public int titlecolor;
		public int istop;
		public int istopall;
		public int isclassical;
		public int LockTopic;
		/// <summary>0: 标题中的 HTML 要转换</summary>
		public int isuserhtml;
		/// <summary>1: 匿名发帖</summary>
		public int AllowHiddenNamePost;

		public int BoardId { get { return _boardid; } set { _boardid = value; } }
		public int TopicId { get { return _topicid; } set { _topicid = value; } }
		public string Author { get { return _author; } set { _author = value; } }
		public int AuthorID { get { return _authorid; } set { _authorid = value; } }
		public string Content { get { return _content; } set { _content = value; } }
		public bool FormatContent { get { return _formatContent; } set { _formatContent = value; } }
		public int BrowseRequire { get { return _browseRequire; } set { _browseRequire = value; } }
		public int BrowseMoney { get { return _browseMoney; } set { _browseMoney = value; } }
		public string AttachIds { get { return _attachids; } set { _attachids = value; } }
		public int IconId { get { return _iconid; } set { _iconid = value; } }
		public int ClassId { get { return _classid; } set { _classid = value; } }
		public string VoteItems { get { return _voteItems; } set { _voteItems = value; } }
		public string VoteNum { get { return _votenum; } set { _votenum = value; } }
		public int VoteDays { get { return _voteDays; } set { _voteDays = value; } }
		public int VoteRequire { get { return _voteRequire; } set { _voteRequire = value; } }
		public int UArticle { get { return _uarticle; } set { _uarticle = value; } }
		public int Power { get { return _power; } set { _power = value; } }
		public int UCP { get { return _ucp; } set { _ucp = value; } }
		public int Wealth { get { return _uwealth; } set { _uwealth = value; } }
		public int LockVote { get { return _lockvote; } set { _lockvote = value; } }
		public int VoteType { get { return _votetype; } set { _votetype = value; } }
		#endregion

		#region 版面的发帖限制 (InitBoardSet 读取)
		/// <summary>
		/// These limits start at 50, 4 and 1048576. They stay at those values unless InitBoardSet
		/// assigns board-specific ones.
		/// </summary>
		private int _titlelength = 50;
		private int _contentminilength = 4;
		private int _contentmaxlength = 1048576;
		private string[] _warnwords;
		private int _PostInterval;
		/// <summary>
		/// RequireContent uses postMaxLen for new topics and rePleyMaxLen for replies. A value of 0
		/// or less disables this group limit.
		/// </summary>
		private int postMaxLen;
		private int rePleyMaxLen;
		#endregion

		/// <summary>
		/// 发帖前取得当前的帖子表
		/// </summary>
		public void InitializePostRequirements(Connection conn)
		{
			// Takes the first tablelist row with TableType=1. If there is no row, the scalar is
			// null and the default table name is kept.
			object table = conn.GetScalar("select top 1 TableName from " + Fetch.TablePrefix + "tablelist where TableType=1");
			_currentposttable = table == null ? Property.CurrentPostTable : table.ToString();
		}

		/// <summary>
		/// 把不良词语换成 ***
		/// </summary>
		public static void FilterWords(ref string content)
		{
			content = Text.ShitEncode(content);
		}

		#region 检查
		private void RequireTitle()
		{
			// The checks run in order: empty title, length against _titlelength, then banned
			// words. Each one reports its message through UtilityHandler.UserAlert.
			if (Title == null || Title.Trim().Length == 0)
				UtilityHandler.UserAlert("请填写帖子标题。");
			if (Text.Len(Title) > _titlelength)
				UtilityHandler.UserAlert("帖子标题不能超过" + _titlelength + "个字节。");
			// A non-empty return value is the banned word, which is then shown in the alert. An
			// empty string means no banned word was found.
			string word = IsWarnwords(Title);
			if (word.Length > 0)
				UtilityHandler.UserAlert("标题中含有论坛禁止的词语：" + word);
		}

		private void RequireContent()
		{
			int len = Text.Len(_content);
			if (_content == null || _content.Trim().Length == 0)
				UtilityHandler.UserAlert("请填写帖子内容。");
			if (len < _contentminilength || len > _contentmaxlength)
				UtilityHandler.UserAlert("帖子内容应在" + _contentminilength + "到" + _contentmaxlength + "个字节之间。");
			// The topic id picks the limit. With _topicid 0 (a new topic) postMaxLen applies; with
			// any other id rePleyMaxLen applies. For example, a limit of 2000 and a length of 2500
			// raise the alert.
			int max = _topicid == 0 ? postMaxLen : rePleyMaxLen;
			if (max > 0 && len > max)
				UtilityHandler.UserAlert("您所在的用户组发帖内容不能超过" + max + "个字节。");
			string word = IsWarnwords(_content);
			if (word.Length > 0)
				UtilityHandler.UserAlert("内容中含有论坛禁止的词语：" + word);
		}

		private void RequireVoteItems()
		{
			// Items are separated by "|". Input such as "| |" becomes " " after the bars are
			// removed, trims to empty, and counts as no items.
			if (_voteItems == null || _voteItems.Replace("|", string.Empty).Trim().Length == 0)
				UtilityHandler.UserAlert("请填写投票项目。");
		}

		/// <summary>
		/// 检查发帖权限与置顶、精华、锁定、标题颜色等设置的权限 (kind: 1 回复, 2 主题)
		/// </summary>
		private void ChectPopStrage(groupstrategy UserBaseStrategy, int kind)
		{
			// The checks are skipped when there is no strategy or no user, or when the user's
			// Power is 1.
			if (UserBaseStrategy == null || user == null || user.Power == 1)
				return;
			// The code passed depends on the kind: 23 for kind 2 and 24 otherwise. Each flag that
			// is set then adds its own ShowPopMsg code.
			UserBaseStrategy.ShowPopMsg(kind == 2 ? 23 : 24);
			if (istop == 1) UserBaseStrategy.ShowPopMsg(40);
			if (istopall == 1) UserBaseStrategy.ShowPopMsg(46);
			if (isclassical == 1) UserBaseStrategy.ShowPopMsg(41);
			if (LockTopic == 1) UserBaseStrategy.ShowPopMsg(39);
			if (titlecolor != 0) UserBaseStrategy.ShowPopMsg(58);
		}

		private bool IsDate(string value)
		{
			DateTime d;
			// The result is true whenever DateTime.TryParse accepts the text under the current
			// culture settings.
			return DateTime.TryParse(value, out d);
		}

		private static bool Det(DateTime now, string date)
		{
			return convene.Det(now, date);
		}
		#endregion

		/// <summary>
		/// 标题中的 HTML 转为文字
		/// </summary>
		private string TitleDeal(string title)
		{
			return Text.HtmlEncode(title);
		}

		/// <summary>
		/// 由附件的文件类型得出主题的附件类型
		/// </summary>
		private void GetAtypeType()
		{
			// The id list is concatenated with "-1", so a list such as "3,7," becomes "3,7,-1" for
			// both the number check and the IN clause.
			if (string.IsNullOrEmpty(_attachids) || _attachids == "-1" || !Text.IsNumberList(_attachids + "-1"))
				return;
			object type = null;
			try
			{
				// Any exception from the query is swallowed. In that case type stays null and the
				// attachment type becomes empty.
				type = Connection.Current.GetScalar("select top 1 F_Type from " + Fetch.TablePrefix + "upfile where F_ID in (" + _attachids + "-1)");
			}
			catch (Exception)
			{
			}
			// An empty string is stored when there is no matching row or the column is DBNull.
			_attachtype = type == null || type is DBNull ? string.Empty : type.ToString();
		}

		/// <summary>
		/// 编辑后内容中去掉了的附件, 在末尾补上附件标记
		/// </summary>
		private void AppendDroppedAttachMark(Connection conn, groupstrategy UserBaseStrategy)
		{
			if (string.IsNullOrEmpty(_attachids) || !Text.IsNumberList(_attachids + "-1"))
				return;
			foreach (string id in _attachids.Split(','))
			{
				// Example: ids "3,7," with content containing [upload=3] append only
				// "\n[upload=7][/upload]". The empty piece after the trailing comma is skipped.
				if (id.Trim().Length > 0 && id.Trim() != "-1" && _content.IndexOf("[upload=" + id.Trim() + "]") < 0)
					_content += "\n[upload=" + id.Trim() + "][/upload]";
			}
		}

		/// <summary>
		/// 发帖 afterMinutes 分钟后的编辑, 在内容末尾注明编辑人与时间
		/// </summary>
		private void AppendReeditedMark(long afterMinutes)
		{
			// Nothing is added for 0 or fewer minutes. The time uses the "g" format of the current
			// culture.
			if (afterMinutes > 0)
				_content += "\n[align=right][color=#000066][本帖最后由 " + _author + " 于 " + DateTime.Now.ToString("g") + " 编辑][/color][/align]";
		}

		/// <summary>
		/// 回复主题
		/// </summary>
		public void SaveAsNewReply(Connection conn, groupstrategy UserBaseStrategy, User user, CheckBoard cheBoar, ref string mBackMsg, uint audit_settings_id)
		{
			// Limits must be loaded first, because RequireContent and PostCheckTime use the values
			// InitBoardSet assigns.
			InitBoardSet(conn, UserBaseStrategy, (uint)_boardid);
			ChectPopStrage(UserBaseStrategy, 1);
			RequireContent();
			PostCheckTime(conn, user, 1, _PostInterval);
			// A reply goes into the table recorded on its topic, not into _currentposttable.
			object table = conn.GetScalar("select posttable from " + Fetch.TablePrefix + "topic where topicid=" + _topicid);
			if (table == null)
				UtilityHandler.Prompt("该主题不存在或已被删除。");
			string postTable = table.ToString();
			// The anonymous name is used only for the topic and board "last user" fields. The post
			// row keeps the real author and records anonymity in isanonymous.
			string author = AllowHiddenNamePost == 0 ? _author : "匿名";
			// RootID and ParentID are both the topic id, so each reply hangs directly under the
			// topic.
			conn.Execute("insert into " + postTable + " (isanonymous, boardid, RootID, ParentID, Body, UserName, PostUserID, ip, usingtag, isformat) values (" + AllowHiddenNamePost + ", " + _boardid + ", " + _topicid + ", " + _topicid + ", '" + Text.SqlEncode(_content) + "', '" + Text.SqlEncode(_author) + "', " + _authorid + ", '" + Text.SqlEncode(Fetch.UserIp) + "', " + UsingTag + ", " + (_formatContent ? "1" : "0") + ")");
			// The new reply's id is read back as the largest AnnounceID this user has in this
			// topic.
			_replyid = (int)conn.GetScalar("select max(AnnounceID) from " + postTable + " where RootID=" + _topicid + " and PostUserID=" + _authorid);
			conn.Execute("update " + Fetch.TablePrefix + "topic set child=child+1, lastposttime=" + conn.DbDateFunc + ", lastreplyuser='" + Text.SqlEncode(author) + "' where topicid=" + _topicid);
			// The topic title is cut with Text.Left to 26 before it is stored as the board's last
			// topic title.
			string title = Text.Left(Convert.ToString(conn.GetScalar("select title from " + Fetch.TablePrefix + "topic where topicid=" + _topicid)), 26, false);
			// todaynum is reset to 1 when lasttopictime falls on a different day than now.
			// Otherwise it is incremented. For example, the first reply of a new day sets it to 1
			// and the next one sets it to 2.
			conn.Execute("update " + Fetch.TablePrefix + "board set todaynum=(CASE WHEN " + conn.DbDateDiff("d", "lasttopictime", conn.DbDateFunc) + "<>0 THEN 1 ELSE todaynum+1 END), postnum=postnum+1, lasttopicid=" + _topicid + ", lasttopictitle='" + Text.SqlEncode(title) + "', lasttopicuser='" + Text.SqlEncode(author) + "', lasttopictime=" + conn.DbDateFunc + " where boardid=" + _boardid);
			conn.Execute("update " + Fetch.TablePrefix + "user set lastposttime=" + conn.DbDateFunc + ", UserPost=UserPost+1 where UserID=" + _authorid);
			// Attachments are tied to this board, topic and reply. This uses the same
			// comma-terminated id list as GetAtypeType.
			if (!string.IsNullOrEmpty(_attachids) && _attachids != "-1" && Text.IsNumberList(_attachids + "-1"))
				conn.Execute("update " + Fetch.TablePrefix + "upfile set F_BoardID=" + _boardid + ", topicid=" + _topicid + ", F_AnnounceID=" + _replyid + " where F_ID in (" + _attachids + "-1)");
			// These steps run only after all database writes: index refresh, experience,
			// statistics, the board audit check with kind 1, and the posted-key event.
			TopicIndexManager.UpdateIndex(conn, Fetch.TablePrefix, new uint[] { (uint)_topicid });
			UserHandler.CalculateExtExperience(Kernel.Action.NewReply, user, conn, UserBaseStrategy);
			StatisticHandler.Calculate("Replies", 1);
			if (cheBoar != null)
				cheBoar.CheckUserGroup(conn, UserBaseStrategy, user.RoleId, user, (uint)_topicid, (uint)_replyid, 1, _content, ref mBackMsg, audit_settings_id);
			PostedKeyEvent();
		}
	}

	/// <summary>
	/// 主题的随机标题键 (topic.TitleKey)
	/// </summary>
	public class topresetg
	{
		/// <summary>
		/// Returns the first 8 characters of the MD5 of the board id plus a new Guid. Because the
		/// Guid is new on each call, every call yields a fresh key.
		/// </summary>
		public string GetRandomBoardTitleKey(Connection conn, string boardid)
		{
			return Text.MD5(boardid + Guid.NewGuid().ToString()).Substring(0, 8);
		}
	}
}
