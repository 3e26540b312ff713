/*
 * Serves board lists, board status, jump lists, announcements, ads settings and style settings to
 * forum pages, holding each result in the ASP.NET cache for a few seconds. Board lists and board
 * status come from database queries built for the current user's role, and hidden boards are
 * filtered through element 51 of the pop_strategy strings. The other lookups scan XML files under
 * files/localfiles with XmlTextReader and register a CacheDependency on the file, so rewriting the
 * file evicts the entry. The Rebuild methods regenerate those files from the database, and the
 * readers return null while a file does not exist. Every key passes through Get, Insert and
 * Remove, which prepend mCacheKeyPrefix, and Clear removes entries whose keys start with that
 * prefix.
 */
using System;
using System.Xml;
using System.Web;
using System.Text;
using System.Data;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Web.Caching;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 论坛缓存类
	/// </summary>
	public sealed class ForumCaching
	{
		public enum CacheItem
		{
			IndexPageBoardInfoList = 0,
			NavigationBoardInfo = 1,
			BoardJumpList = 2,
		}
		
		/// <summary>
		/// Get, Insert and Remove prepend this to every key, so callers pass short keys. Clear uses
		/// it to tell this class's entries apart from everything else in the application cache.
		/// </summary>
		private static string mCacheKeyPrefix = "ForumCaching::";
		
		/// <summary>
		/// Private, so the class is reached only through its static members.
		/// </summary>
		private ForumCaching()
		{ }
		
		#region 静态配置文件路径

		/// <summary>
		/// 论坛主页面板块信息 XML 文件存放的相对路径
		/// </summary>
		public static readonly string BoardCacheFilePath = "files/localfiles/board_all.xml";

		/// <summary>
		/// 论坛主页面板块信息 XML 文件存放的绝对路径
		/// </summary>
		public static readonly string BoardCacheFileMapPath = Fetch.MapPath(BoardCacheFilePath);

		/// <summary>
		/// 板块公告信息 XML 文件存放的相对路径，此文件记录了论坛所有板块的公告！
		/// Cols：公告序号（代表了记录的数量）<br/>
		/// Rows：数据集字段个数（代表了数据集的列数）<br/>
		/// Id(int)：公告标识列<br/>
		/// Title(nvarchar(200)：公告标题<br/>
		/// Addtime(smalldatetime)：公告添加的时间<br/>
		/// Bgs(nvarchar(100))：公告背景音乐 URL<br/>
		/// </summary>
		/// <example>
		/// 用例：使用 Forum.GetAnnouncemnetInfo 方法<br/></p>
		/// <p>参阅：Forum 类的 GetAnnouncemnetInfo(uint) 方法、GetCommonBoardInfo(uint) 方法、GetBoardInfo(uint) 方法。</p>
		/// </example>
		public static readonly string AnnouncementInfoFilePath = "files/localfiles/announcement.xml";

		/// <summary>
		/// 板块公告信息 XML 文件存放的绝对路径，此文件记录了论坛所有板块的公告！
		/// Cols：公告序号（代表了记录的数量）<br/>
		/// Rows：数据集字段个数（代表了数据集的列数）<br/>
		/// Id(int)：公告标识列<br/>
		/// Title(nvarchar(200)：公告标题<br/>
		/// Addtime(smalldatetime)：公告添加的时间<br/>
		/// Bgs(nvarchar(100))：公告背景音乐 URL<br/>
		/// </summary>
		/// <example>
		/// 用例：使用 Forum.GetAnnouncemnetInfo 方法<br/></p>
		/// <p>参阅：Forum 类的 GetAnnouncemnetInfo(uint) 方法、GetCommonBoardInfo(uint) 方法、GetBoardInfo(uint) 方法。</p>
		/// </example>
		public static readonly string AnnouncementInfoFileMapPath = Fetch.MapPath(AnnouncementInfoFilePath);

		/// <summary>
		/// 论坛主页面板块公告信息 XML 文件存放的相对路径
		/// </summary>
		public static readonly string IndexPageAnnouncementInfoFilePath = "files/localfiles/index_annoncement.xml";

		/// <summary>
		/// 论坛主页面板块公告信息 XML 文件存放的绝对路径
		/// </summary>
		public static readonly string IndexPageAnnouncementInfoFileMapPath = Fetch.MapPath(IndexPageAnnouncementInfoFilePath);

		/// <summary>
		/// 板块风格设置 XML 文件存放的相对路径
		/// </summary>
		public static readonly string BoardSettingCacheFilePath = "files/localfiles/board_settings.xml";

		/// <summary>
		/// 板块风格设置 XML 文件存放的绝对路径
		/// </summary>
		public static readonly string BoardSettingCacheFileMapPath = Fetch.MapPath(BoardSettingCacheFilePath);

		/// <summary>
		/// 板块版头版尾设置 XML 文件存放的相对路径
		/// </summary>
		public static readonly string AdsSettingCacheFilePath = "files/localfiles/forum_ads.xml";

		/// <summary>
		/// 板块版头版尾设置 XML 文件存放的绝对路径
		/// </summary>
		public static readonly string AdsSettingCacheFileMapPath = Fetch.MapPath(AdsSettingCacheFilePath);

		/// <summary>
		/// 论坛综合配置保存的相对路径
		/// </summary>
		public static readonly string GeneralCacheFile = "files/localfils/forum_general.xml";

		/// <summary>
		/// 论坛综合配置保存的绝对路径
		/// </summary>
		public static readonly string GeneralCacheFileMapPath = Fetch.MapPath(GeneralCacheFile);
		
		/// <summary>
		/// URL Rewrite 正则存储的相对路径
		/// </summary>
		public static readonly string RewriteRegularFile = "files/localfiles/RewriteRegular.config";

		/// <summary>
		/// URL Rewrite 正则存储的绝对路径
		/// </summary>
		public static readonly string RewriteRegularFilePath = Fetch.MapPath(RewriteRegularFile);
		
		#endregion
		
		#region 板块操作

		/// <summary>
		/// 获取论坛主页面板块数组
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="depth">板块列表的深度，0 为根，（即 ParentId = 0）</param>
		/// <returns>返回一个板块列组</returns>
		public static BoardList[] GetBoardListArrayByDepth(Connection conn, ushort depth)
		{
						  // Defaults initChildren to true, so boards one level deeper are attached
						  // as children of their parents.
						  return GetBoardListArrayByDepth(conn, depth, true);
		}

		/// <summary>
		/// 获取论坛主页面板块数组
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="depth">板块列表的深度，0 为根，（即 ParentId = 0）</param>
		/// <param name="initChildren">是否初始化子版块列表</param>
		/// <returns>返回一个板块列组</returns>
		public static BoardList[] GetBoardListArrayByDepth(Connection conn, ushort depth, bool initChildren)
		{
			User user = User.Current;
			// The key carries the role id because hidden-board filtering depends on the role.
			// Without it, a list filtered for one group would be served to another group.
			string cachekey = "BoardList::Array::Depth-" + depth.ToString() + "::CurrentUserId-" + user.RoleId.ToString();
			// A cached array is returned before conn is checked, so a null connection fails only
			// on a cache miss.
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is BoardList[])
			{
				return o as BoardList[];
			}
			if (conn == null)
				throw new ArgumentNullException();
			// Group-wide permission string for the current role. Once split on ';', element 51 of
			// the list is the flag consulted for every hidden board below.
			string roleStrategy = (string)conn.GetScalar("SELECT pop_strategy FROM " + Fetch.TablePrefix + "usergroups WHERE id=@Id", conn.CreateParameter("@Id", DbType.Int32, user.RoleId));
			string[] roleStrategyList=null;
			if(roleStrategy!=null && roleStrategy.Length>0)
				roleStrategyList =  roleStrategy.Split(';');
			int totalNumber = 0;
			// -1 means no slot is filled yet. Each new top-level board pre-increments it, so it
			// always indexes the last board added.
			int startIndex = -1;
			BoardList[] temp = null;
			// The first SELECT yields one header row whose total_num counts the boards at this
			// depth, padded with placeholder columns so it can be UNIONed with the real rows. The
			// second SELECT returns the boards, each joined to the pop_strategy of its own
			// board_role row. With depth 0 and initChildren true the filter reads "depth IN(0,1)";
			// otherwise it reads "depth=0". The header has rootid 0 and depth -1, and the first
			// Read below takes it as the count.
			string commandText = "(SELECT COUNT(1) AS total_num, -1 AS depth, 0 AS boardid, '' AS boardtype, '' AS boardmaster, '' AS lasttopictitle, '' AS lasttopicuser, '' AS lasttopictime, 0 AS todaynum, 0 AS topicnum, 0 AS postnum, '' AS readme, 0 AS child, '' AS indeximg, '' AS aliasname, 0 AS lasttopicid, 0 AS rootid, 0 AS orders, 0 AS ishidden, 0 AS parentid, '' AS pop_strategy FROM " + Fetch.TablePrefix + "board WHERE depth=" + depth.ToString() + ") UNION ALL (SELECT 0 AS total_num, board.depth, board.boardid, board.boardtype, board.boardmaster, board.lasttopictitle, board.lasttopicuser, board.lasttopictime, board.todaynum, board.topicnum, board.postnum, board.readme, board.child, board.indeximg, board.aliasname, board.lasttopicid, board.rootid, board.orders, board.ishidden, board.parentid, role.pop_strategy FROM " + Fetch.TablePrefix + "board AS board LEFT JOIN " + Fetch.TablePrefix + "board_role AS role ON (board.boardid=role.boardid AND role.roleid=" + user.RoleId + ") WHERE depth" + (initChildren ? " IN(" + depth.ToString() + ","+(depth+1)+")" : "=" + depth.ToString()) + ") ORDER BY rootid, orders, depth ASC";

			using (IDataReader read = conn.GetReader(commandText))
			{
				if (read.Read())
				{
					// Consumes the header row. totalNumber is an upper bound on the result,
					// because hidden boards may be skipped.
					totalNumber = int.Parse(read["total_num"].ToString());
				}
				temp = new BoardList[totalNumber];
				if (totalNumber > 0)
				{
					string ishidden = null;
					while (read.Read())
					{
						ishidden = read["ishidden"].ToString();
						// ishidden is compared as text with "0". Any other value marks the board
						// as hidden, and the board then faces the two permission checks.
						if ("0" != ishidden)
						{
							roleStrategy = read["pop_strategy"].ToString();
							// The board is skipped when its board-role string is present and
							// GetUserPopStrategy returns false for 51, or when the group list
							// holds "0" at index 51. A hidden board with neither string set is
							// kept.
							if ((roleStrategy!=null && roleStrategy.Length>0 && !groupstrategy.GetUserPopStrategy(roleStrategy,51))|| 
								(roleStrategyList!=null && roleStrategyList.Length>0 && "0"== roleStrategyList[51]))
							{
								continue;
							}
						}
						// Column 1 is depth. A row at the requested depth opens a new top-level
						// entry; any other row (depth+1) is treated as a possible child.
						if (depth == (ushort)read.GetInt32(1))
							temp[++startIndex] = new BoardList(read);
						else if (initChildren && startIndex > -1)
						{
							// A child is attached only to the most recently added top-level board,
							// so it relies on the ORDER BY placing children right after their
							// parent. Children of a skipped parent fail this id match and are
							// dropped.
							if (read["parentid"].ToString() == temp[startIndex].BoardId.ToString())
							{
								temp[startIndex].Children.Add(new BoardList.BoardInfo(read));
							}
						}
					}
				}			
			}
            
			// Trims the array to the filled count. For example, with totalNumber 5 and two boards
			// skipped, startIndex ends at 2 and a 3-element array is returned. When nothing is
			// kept, an empty array is cached.
			BoardList[] boardListArray = new BoardList[startIndex+1];
			if (startIndex > -1)
				Array.Copy(temp, 0, boardListArray, 0, startIndex+1);
			// Cached for 28 seconds with no dependency, so counters and last-topic fields can
			// trail the database by that long.
			ForumCaching.Insert(cachekey, boardListArray, null, DateTime.Now.AddSeconds(28));
			return boardListArray;
		}

		/// <summary>
		/// 获取论坛主页面板块数组
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="boardIds">板块编号列表</param>
		/// <returns>返回一个板块列组 BoardList[]</returns>
		public static BoardList[] GetBoardListArrayById(Connection conn, params uint[] boardIds)
		{
			// A null array throws, and an empty array returns an empty result without touching the
			// cache or the database.
			if (boardIds == null)
				throw new ArgumentNullException();
			if (boardIds.Length == 0)
				return new BoardList[] { };
			// A lone id of 0 stands for the root and is answered by the depth-0 listing.
			if (1 == boardIds.Length && boardIds[0] == 0)
				return ForumCaching.GetBoardListArrayByDepth(conn,0);
			StringBuilder builder = new StringBuilder();
			int n = 0;
			// Zero ids are dropped, and n counts the positive ones to size the first buffer. For
			// ids {3,0,7}, builder holds ",3,7" and n is 2.
			for (int i = 0; i < boardIds.Length; i++)
			{
				if (boardIds[i] > 0)
				{
					builder.Append("," + boardIds[i].ToString());
					n++;
				}
			}
			if (builder.Length == 0)
			{
				return new BoardList[] { };
			}
			// The literal "-2" leads the list so the comma before each id stays valid inside
			// IN(...). The example becomes "-2,3,7", which also forms part of the cache key.
			string boardidlist = "-2" + builder.ToString();
			User user = User.Current;
			string cachekey = "BoardList::Array::BoardIdList::" + boardidlist + "::CurrentUserId-" + user.RoleId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is BoardList[])
			{
				return o as BoardList[];
			}
			if (conn == null)
				throw new ArgumentNullException();
			int startindex = -1;
			BoardList[] tempboardlistarray = new BoardList[n];
			string roleStrategy = conn.GetScalar("SELECT pop_strategy FROM " + Fetch.TablePrefix + "usergroups WHERE id=@Id", conn.CreateParameter("@Id", DbType.Int32, user.RoleId)).ToString();
			string[] roleStrategyList=null;
			if(roleStrategy!=null && roleStrategy.Length>0)
				roleStrategyList =  roleStrategy.Split(';');
			// Returns the requested boards plus their direct children (parentid in the list), each
			// with the role's pop_strategy. The rootid, orders, depth order keeps each child after
			// its parent.
			string commandText = "SELECT board.boardid, board.boardtype, board.boardmaster, board.lasttopictitle, board.lasttopicuser, board.lasttopictime, board.todaynum, board.topicnum, board.postnum, board.readme, board.child, board.indeximg, board.lasttopicid, board.ishidden, role.id AS RoldId, board.parentid, role.pop_strategy FROM " + Fetch.TablePrefix + "board AS board LEFT JOIN " + Fetch.TablePrefix + "board_role AS role ON (role.boardid=board.boardid AND role.roleid=" + user.RoleId + ") WHERE board.boardid IN(" + boardidlist + ") OR parentid IN(" + boardidlist + ") ORDER BY board.rootid, board.orders, board.depth ASC";
			string boardtype = null;
			string ishidden = null;
			int i2 = 0;
			using (IDataReader read = conn.GetReader(commandText))
			{
				while (read.Read())
				{
					i2++;
					boardtype = read["boardtype"].ToString();
					ishidden = read["ishidden"].ToString();
					// Here ishidden goes through bool.Parse, so the column must read as "True" or
					// "False"; the hidden check that follows is the same as in the depth listing.
					if (bool.Parse(ishidden))
					{
						roleStrategy = read["pop_strategy"].ToString();
						if ((roleStrategy!=null && roleStrategy.Length>0 && !groupstrategy.GetUserPopStrategy(roleStrategy,51))|| 
							(roleStrategyList!=null && roleStrategyList.Length>0 && "0"== roleStrategyList[51]))
						{
							continue;
						}
					}
					// A row whose id is one of the requested ids becomes a top-level entry. Column
					// 0 is cast to uint so it compares equal to the elements of the params array.
					if (-1 != Array.IndexOf(boardIds, (uint)read.GetInt32(0)))
					{
						// Doubles the buffer when the next pre-increment would pass its end.
						if (startindex + 1 == tempboardlistarray.Length)
						{
							BoardList[] temp = new BoardList[tempboardlistarray.Length * 2];
							Array.Copy(tempboardlistarray, 0, temp, 0, startindex);
							tempboardlistarray = temp;
							temp = null;
						}
						tempboardlistarray[++startindex] = new BoardList(read);
					}
					else if (startindex >= 0)
					{
						// Any other row is attached as a child of the latest entry, but only when
						// its parentid matches that entry.
						if (tempboardlistarray[startindex].BoardId.ToString() == read["parentid"].ToString())
						{
							tempboardlistarray[startindex].Children.Add(new BoardList.BoardInfo(read));
						}
					}
				}
			}
			// The pre-increment turns the last index into a count. When the buffer is exactly full
			// it is returned as is; otherwise the filled part is copied.
			BoardList[] boardListArray = new BoardList[++startindex];
			if (startindex == tempboardlistarray.Length)
			{
				boardListArray = tempboardlistarray;
			}
			else
			{
				Array.Copy(tempboardlistarray, 0, boardListArray, 0, startindex);
			}
			tempboardlistarray = null;
			// Cached for 31 seconds with no dependency.
			ForumCaching.Insert(cachekey, boardListArray, null, DateTime.Now.AddSeconds(31));
			return boardListArray;
		}

		/// <summary>
		/// 获取板块状态
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="boardId">板块编号</param>
		/// <returns>返回一个代表当前板块状态信息的类实例</returns>
		public static BoardStatus GetBoardStatusById(Connection conn, uint boardId)
		{
			// Unlike the list methods, a null connection throws even when the cache could have
			// answered. A board id of 0 returns null.
			if (conn == null)
				throw new ArgumentNullException();
            if (boardId == 0)
				return null;
			User user = User.Current;
			// Keyed by both board and role, because the children list is filtered per role.
			string cachekey = "BoardStatus::Instance::BoardId-" + boardId.ToString() + "::CurrentUserId-" + user.RoleId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is BoardStatus)
			{
				return o as BoardStatus;
			}
			
			BoardStatus tmpInstance = null;
            string roleStrategy = conn.GetScalar("SELECT pop_strategy FROM " + Fetch.TablePrefix + "usergroups WHERE id=@Id", conn.CreateParameter("@Id", DbType.Int32, user.RoleId)).ToString();
            string[] roleStrategyList = null;
			if(roleStrategy!=null && roleStrategy.Length>0)
				roleStrategyList =  roleStrategy.Split(';');
            // Selects the board itself and its direct children in one query, together with each
            // row's role-specific pop_strategy.
            string commandText = "SELECT board.boardid, board.boardtype, board.boardmaster, board.lasttopictitle, board.lasttopicuser, board.lasttopictime, board.todaynum, board.topicnum, board.postnum, board.readme, board.child, board.indeximg, board.lasttopicid, board.browserequire, board.topicrequire, board.replyrequire, board.parentid, board.rules, board.boardtopstr, board.aliasname, board.topicnum_common, board.topicnum_vote, board.topicnum_activity_convene, board.topicnum_merchandise, board.topicnum_reward, board.topicnum_video, board.topicnum_pk, board.ishidden, role.pop_strategy FROM " + Fetch.TablePrefix + "board AS board LEFT JOIN " + Fetch.TablePrefix + "board_role AS role ON (role.boardid=board.boardid AND role.roleid=" + user.RoleId + ") WHERE board.boardid = " + boardId.ToString() + " OR board.parentid = " + boardId.ToString() + " ORDER BY board.rootid, board.orders, board.depth ASC";
			using (IDataReader read = conn.GetReader(commandText))
			{
				// The first row must be the requested board. If the board does not exist, or the
				// ordering puts another row first, no instance is built and null is returned
				// without caching.
				if (read.Read())
				{
					if (boardId == uint.Parse(read["boardid"].ToString()))
					{
                        tmpInstance = new BoardStatus(read);
                    }
                }
                if (tmpInstance == null)
				return null;

			    // The remaining rows are children. Hidden ones pass through the same two
			    // pop_strategy checks as the board lists; the requested board's own row is not
			    // checked.
			    while (read.Read())
				{
					if (bool.Parse(read["ishidden"].ToString()))
					{
                        roleStrategy = read["pop_strategy"].ToString();
                        if ((roleStrategy!=null && roleStrategy.Length>0 && !groupstrategy.GetUserPopStrategy(roleStrategy,51))|| 
							(roleStrategyList!=null && roleStrategyList.Length>0 && "0"== roleStrategyList[51]))
						{
							continue;
						}
					}
				    tmpInstance.Children.Add(new BoardList.BoardInfo(read));
				}
			}
            if (tmpInstance != null)
				ForumCaching.Insert(cachekey, tmpInstance, null, DateTime.Now.AddSeconds(30));
			return tmpInstance;
		}

		/// <summary>
		/// 通过板块编号获取板块跳转列表信息类实例
		/// </summary>
		/// <returns>返回一个代表板块跳转列表信息的类实例</returns>
		public static BoardJumpList GetBoardJumpList()
		{
            User user = User.Current;
			// Keyed per role id. The content is read from the board XML file written by
			// RebuildBoardCacheFile.
			string cachekey = "BoardJumpList::Instance::CurrentUserGroupId-" + user.RoleId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is BoardJumpList)
			{
				return o as BoardJumpList;
			}
			// A missing file returns null and caches nothing, so every call retries until the file
			// is rebuilt.
			if (!File.Exists(BoardCacheFileMapPath))
			{
				return null;
			}
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(BoardCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				// The root's Rows attribute is the board count written by RebuildBoardCacheFile,
				// and it sizes the list's storage.
				BoardJumpList tempBoardJumpList = new BoardJumpList(ushort.Parse(reader.GetAttribute("Rows")));
				BoardJumpList.BoardInfo boardInfoObject = null;
				int i = 0;
				while (reader.Read())
				{
					// A depth-1 start element is an Item, whose Depth and BoardId attributes seed
					// a BoardInfo tied to the list. Depth-2 elements are the per-column fields,
					// handed to SetValue by name. The Item's end tag stores the finished entry at
					// the next index i.
					if (1 == reader.Depth && reader.IsStartElement())
						boardInfoObject = new BoardJumpList.BoardInfo(tempBoardJumpList, ushort.Parse(reader.GetAttribute("Depth")), uint.Parse(reader.GetAttribute("BoardId")));
					else if (boardInfoObject != null && 2 == reader.Depth && reader.IsStartElement())
						boardInfoObject.SetValue(reader.Name, reader.ReadString());
					else if (boardInfoObject != null && 1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType)
					{
						tempBoardJumpList.mList[i++] = boardInfoObject;
						boardInfoObject = null;
					}
				}
				if (tempBoardJumpList != null)
					ForumCaching.Insert(cachekey, tempBoardJumpList, new CacheDependency(BoardCacheFileMapPath), DateTime.Now.AddSeconds(7.5));
				return tempBoardJumpList;
			}
			finally
			{
				// The reader is closed on every path. Parse exceptions, such as a missing Rows
				// attribute, propagate to the caller after the close.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// 通过板块编号读取论坛公共板块信息
		/// </summary>
		/// <param name="boardId">板块编号</param>
		/// <returns>返回一个公共板块信息的实例</returns>
		public static CommonBoardInfo GetCommonBoardInfoById(uint boardId)
		{
			if (boardId == 0)
				return null;
			// Keyed by board only, since nothing here depends on the user.
			string cachekey = "CommonBoardInfo:Instance:BoardId-" + boardId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is CommonBoardInfo)
			{
				return o as CommonBoardInfo;
			}
			if (!File.Exists(BoardCacheFileMapPath))
			{
				return null;
			}
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(BoardCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				CommonBoardInfo tempobject = null;
				while (reader.Read())
				{
					// Every Item's BoardId is parsed with uint.Parse. On the match, BoardId is set
					// explicitly, because the Item's attributes are not copied by the field loop.
					if (1 == reader.Depth && reader.IsStartElement() && boardId == uint.Parse(reader.GetAttribute("BoardId")))
					{
						tempobject = new CommonBoardInfo();
						tempobject.SetValue("BoardId", boardId.ToString());
					}
					else if (tempobject != null && 2 == reader.Depth && reader.IsStartElement())
						tempobject.SetValue(reader.Name, reader.ReadString());
					else if (tempobject != null && XmlNodeType.EndElement == reader.NodeType)
						break;
				}
				if (tempobject != null)
					ForumCaching.Insert(cachekey, tempobject, new CacheDependency(BoardCacheFileMapPath), DateTime.Now.AddSeconds(9.8));
				return tempobject;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		#endregion

		#region 公告操作

		/// <summary>
		/// 获取论坛主页指定数量的面的公告数组
		/// </summary>
		/// <returns>返回一个公告数组</returns>
		public static AnnouncementInfo[] GetIndexPageAnnouncementInfoArray()
		{
			string cachekey = "IndexAnnouncemnetInfo::Instance:Default";
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is AnnouncementInfo[])
			{
				return o as AnnouncementInfo[];
			}
			if (!File.Exists(IndexPageAnnouncementInfoFileMapPath))
			{
				return null;
			}
			ArrayList annocementsInfoList = new ArrayList();
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(IndexPageAnnouncementInfoFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				AnnouncementInfo temp = null;
				while (reader.Read())
				{
					// A depth-1 Announcement element starts a new object. Field names are compared
					// in lower case, so "Id", "Title", "AddTime" and "BackgroundMusic" written by
					// RebuildIndexAnnouncementCacheFile all match.
					if (1 == reader.Depth && reader.IsStartElement()&& "Announcement"==reader.Name)
						temp = new AnnouncementInfo();
					else if (reader.IsStartElement() && 2 == reader.Depth)
					{
						if ("id" == reader.Name.ToLower())
							temp.SetAnnouncementId(uint.Parse(reader.ReadString()));
						else if ("title" == reader.Name.ToLower())
							temp.Title = reader.ReadString();
						else if ("addtime" == reader.Name.ToLower())
							temp.AddTime = DateTime.Parse(reader.ReadString());
						else if ("backgroundmusic" == reader.Name.ToLower())
							temp.BackgroundMusic = reader.ReadString();
					}
					else if (1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType && "Announcement"==reader.Name && temp != null)
					{
						annocementsInfoList.Add(temp);
						temp = null;
					}
				}
				AnnouncementInfo[] AnnouncementInfoArray = null;
				// An empty result is still cached as an empty array, so a file with no
				// announcements is not re-read on every request.
				if (annocementsInfoList.Count == 0)
					AnnouncementInfoArray = new AnnouncementInfo[] { };
				else
					AnnouncementInfoArray = (AnnouncementInfo[])annocementsInfoList.ToArray(typeof(AnnouncementInfo));
				// Evicted when index_annoncement.xml changes, or after 10.1 seconds.
				ForumCaching.Insert(cachekey, AnnouncementInfoArray, new CacheDependency(IndexPageAnnouncementInfoFileMapPath), DateTime.Now.AddSeconds(10.1));
				return AnnouncementInfoArray;
			}
			catch
			{
				return null;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		/// <summary>
		/// 获取论坛主页最新公告
		/// </summary>
		/// <returns>返回一个包含论坛主页最新公告信息的公告实例</returns>
		public static AnnouncementInfo GetIndexPageAnnouncementInfo()
		{
			string cachekey = "AnnouncemnetInfo::Instance:Default";
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is AnnouncementInfo)
			{
				return o as AnnouncementInfo;
			}
			// Reads announcement.xml, which RebuildAnnouncementCacheFile writes newest id first
			// across all boards. Only the fields of the first Announcement are taken.
			if (!File.Exists(AnnouncementInfoFileMapPath))
			{
				return null;
			}
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(AnnouncementInfoFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				AnnouncementInfo temp = new AnnouncementInfo();
				while (reader.Read())
				{
					// Element names are matched case-sensitively here, exactly as
					// RebuildAnnouncementCacheFile writes them.
					if (2 == reader.Depth && reader.IsStartElement())
					{
						if ("Id" == reader.Name)
							temp.SetAnnouncementId(uint.Parse(reader.ReadString()));
						else if ("Title" == reader.Name)
							temp.Title = reader.ReadString();
						else if ("AddTime" == reader.Name)
							temp.AddTime = DateTime.Parse(reader.ReadString());
						else if ("BackgroundMusic" == reader.Name)
							temp.BackgroundMusic = reader.ReadString();
					}
					else if (1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType)
						break;
				}
				if (temp != null)
					ForumCaching.Insert(cachekey, temp, new CacheDependency(AnnouncementInfoFileMapPath), DateTime.Now.AddSeconds(10.1));
				return temp;
			}
			catch (Exception e)
			{
				// Failures are reported through Terminator with the relative file path.
				string err = e.Message;
				new Terminator().Throw("无法从 " + AnnouncementInfoFilePath + " 中加载 XML 数据。");
				return null;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		
		/// <summary>
		/// 获取指定板块的公告数组
		/// </summary>
		/// <param name="boardId">板块编号</param>
		/// <returns>返回一个公告数组</returns>
		public static AnnouncementInfo[] GetAnnouncemnetInfoByBoardId(uint boardId)
		{
			// Board 0 means the index page, which has its own file and cache entry.
			if (boardId == 0)
				return GetIndexPageAnnouncementInfoArray();
			string cachekey = "AnnouncemnetInfo::Instance:BoardId-" + boardId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is AnnouncementInfo[])
			{
				return o as AnnouncementInfo[];
			}
			// Returns null when either the announcement file or the board file is absent.
			if (!File.Exists(AnnouncementInfoFileMapPath) || !File.Exists(BoardCacheFileMapPath))
			{
				return null;
			}
			ArrayList announcementInfoArrayList = new ArrayList();
			XmlTextReader reader = null;
			try
			{
				string tempb = "";
				reader = new XmlTextReader(AnnouncementInfoFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				AnnouncementInfo tempinfo = null;
				while (reader.Read())
				{
					// tempb tracks the BoardId of the Announcement currently open, and depth-2
					// fields are copied only while it equals boardId. For example, with boardId 4,
					// an element carrying BoardId="7" sets tempb to "7", and its Id and Title
					// children are ignored.
					if (1 == reader.Depth && reader.IsStartElement() && reader.Name.ToLower()=="announcement" && boardId == uint.Parse(reader.GetAttribute("BoardId"))){
						tempb = reader.GetAttribute("BoardId");
						tempinfo = new AnnouncementInfo();
					}else if(1 == reader.Depth && reader.IsStartElement() && reader.Name.ToLower()=="announcement" && boardId != uint.Parse(reader.GetAttribute("BoardId"))){
						tempb = reader.GetAttribute("BoardId");
					}	
					else if (2 == reader.Depth && reader.IsStartElement() && boardId.ToString() == tempb)
					{
						if ("Id" == reader.Name)
							tempinfo.SetAnnouncementId(uint.Parse(reader.ReadString()));
						else if ("Title" == reader.Name)
							tempinfo.Title = reader.ReadString();
						else if ("AddTime" == reader.Name)
							tempinfo.AddTime = DateTime.Parse(reader.ReadString());
						else if ("BackgroundMusic" == reader.Name)
							tempinfo.BackgroundMusic = reader.ReadString();
					}
					else if (1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType && "Announcement"==reader.Name && tempinfo != null)
					{
						announcementInfoArrayList.Add(tempinfo);
						tempinfo = null;
					}
						
				}
				AnnouncementInfo[] announcementInfoArray = null;
				if (announcementInfoArrayList.Count == 0)
					announcementInfoArray = new AnnouncementInfo[] { };
				else
					announcementInfoArray = (AnnouncementInfo[])announcementInfoArrayList.ToArray(typeof(AnnouncementInfo));
				if (announcementInfoArray != null)
					ForumCaching.Insert(cachekey, announcementInfoArray, new CacheDependency(AnnouncementInfoFileMapPath), DateTime.Now.AddSeconds(5.6));
				return announcementInfoArray;
			}
			catch (Exception)
			{
				return null;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		#endregion

		#region 版头版尾操作

		public static AdsSetting GetDefaultAdsSetting()
		{
			// The id comes from the DefaultForumAds setting, and a value of 0 makes GetAdsSetting
			// return null.
			return GetAdsSetting(uint.Parse(Config.Settings["DefaultForumAds"].ToString()));
		}

		/// <summary>
		/// 通过设置编号获取板块的打印输出设置
		/// </summary>
		/// <param name="settingId">设置编号，0 为默认风格</param>
		/// <returns>返回一个代表指定设置编号的打印输出设置的类实例</returns>
		public static AdsSetting GetAdsSetting(uint settingId)
		{
			// 0 means no setting and returns null.
			if (settingId == 0)
				return null;
			string cachekey = "AdsSetting::Instance::SettingId-" + settingId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is AdsSetting)
			{
				return o as AdsSetting;
			}
			if (!File.Exists(AdsSettingCacheFileMapPath))
			{
				return null;
			}
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(AdsSettingCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				// Rows and Cols on the root are written by CommonRebuildCacheFile. When either is
				// 0 (an empty table), the lookup ends with null.
				if (int.Parse(reader.GetAttribute("Rows")) <= 0 || int.Parse(reader.GetAttribute("Cols")) <= 0)
				{
					return null;
				}
				bool isItem = false;
				AdsSetting tempBoardSetting = null;
				while (reader.Read())
				{
					// An Item's SettingId attribute is column 0 of its row. isItem latches on the
					// match, and the following depth-2 elements are that row's fields until the
					// Item's end tag.
					if (1 == reader.Depth && reader.IsStartElement() && "Item" == reader.Name && settingId == uint.Parse(reader.GetAttribute("SettingId")))
					{
						isItem = true;
						tempBoardSetting = new AdsSetting();
					}
					else if (isItem)
					{
						if (1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType && "Item" == reader.Name)
						{
							break;
						}
						else if (2 == reader.Depth && reader.IsStartElement())
						{
							// Only the type, setting and description columns are used; other
							// columns in the Item are ignored. The setting string is parsed by
							// AdsSetting.SetAdsSetting.
							switch (reader.Name)
							{
								case "type":
										tempBoardSetting.mAdsName = reader.ReadString();
									break;
								case "setting":
										AdsSetting.SetAdsSetting(tempBoardSetting,reader.ReadString());
									break;
								case "description":
										tempBoardSetting.mDescription = reader.ReadString();
									break;
							}
						}
					}
				}
				if (tempBoardSetting != null)
				{
					// The id is assigned after the scan, since it is not taken from the XML
					// fields.
					tempBoardSetting.mSettingId = settingId;
					ForumCaching.Insert(cachekey, tempBoardSetting, new CacheDependency(AdsSettingCacheFileMapPath), DateTime.Now.AddSeconds(8.8));
				}
				return tempBoardSetting;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		public static AdsSetting GetAdsSettingByAdsId(string cachefilepath, uint adsid)
		{
			if (adsid == 0)
				return null;
			// The file path is part of the key, so the same id read from different per-board files
			// gets separate entries.
			string cachekey = "AdsSetting::Instance::File-" + cachefilepath + "::SettingId-" + adsid.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is AdsSetting)
			{
				return o as AdsSetting;
			}
			// Same scan as GetAdsSetting, but on a caller-supplied relative path that is mapped on
			// each use.
			if (!File.Exists(Fetch.MapPath(cachefilepath)))
			{
				return null;
			}
			XmlTextReader reader = null;
			try
			{
				reader = new XmlTextReader(Fetch.MapPath(cachefilepath));
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				if (int.Parse(reader.GetAttribute("Rows")) <= 0 || int.Parse(reader.GetAttribute("Cols")) <= 0)
				{
					return null;
				}
				bool isItem = false;
				AdsSetting tempBoardSetting = null;
				while (reader.Read())
				{
					if (1 == reader.Depth && reader.IsStartElement() && "Item" == reader.Name && adsid == uint.Parse(reader.GetAttribute("SettingId")))
					{
						isItem = true;
						tempBoardSetting = new AdsSetting();
					}
					else if (isItem)
					{
						if (1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType && "Item" == reader.Name)
						{
							break;
						}
						else if (2 == reader.Depth && reader.IsStartElement())
						{
							switch (reader.Name)
							{
								case "type":
										tempBoardSetting.mAdsName = reader.ReadString();
									break;
								case "setting":
										AdsSetting.SetAdsSetting(tempBoardSetting,reader.ReadString());
									break;
								case "description":
										tempBoardSetting.mDescription = reader.ReadString();
									break;
							}
						}
					}
				}
				if (tempBoardSetting != null)
				{
					tempBoardSetting.mSettingId = adsid;
					// The dependency is on the given file, so deleting or rewriting it evicts this
					// entry.
					ForumCaching.Insert(cachekey, tempBoardSetting, new CacheDependency(Fetch.MapPath(cachefilepath)), DateTime.Now.AddSeconds(8.8));
				}
				return tempBoardSetting;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}
		/// <summary>
		/// 通过板块编号读取对应的板块打印输出配置类实例
		/// </summary>
		/// <param name="boardId">板块编号</param>
		/// <returns>返回一个代表板块打印输出的类实例</returns>
		public static AdsSetting GetAdsSettingByBoardId(uint boardId, Connection conn)
		{
			//板块可以指定单独的板块头尾
			//校验board_ads，如果没有值，就使用默认的，如果有值就使用指定的。
			if (boardId == 0)
				return GetDefaultAdsSetting();
			// The board-level key is checked before any database work, so within 6.66 seconds a
			// board's resolved setting is reused.
			string cachekey = "AdsSetting:Instance:BoardId-" + boardId.ToString();
			object AdsSettingObject = ForumCaching.Get(cachekey);
			if (AdsSettingObject != null && AdsSettingObject is AdsSetting)
			{
				return AdsSettingObject as AdsSetting;
			}
			// Per-board file written by ReBulidAdsSettingCacheFileByBoardId.
			string cachefilepath="files/localfiles/forum_ads_"+boardId+".xml";
			// The board's own ads_id column, which acts as the reference value for the per-board
			// file.
			object adsidobj = conn.GetScalar("select ads_id from " + Fetch.TablePrefix + "board where boardid=" + boardId);
			if (!File.Exists(Fetch.MapPath(cachefilepath)))
			{
				// Without a per-board file, the board's ads_id is looked up in the shared
				// forum_ads.xml, and a null or non-positive id yields null. This path caches
				// nothing under the board key.
				if (adsidobj == null || (int)adsidobj <= 0)return null;
				return GetAdsSetting(uint.Parse(adsidobj.ToString()));
			}
			AdsSetting adssetting = null;
			//取得cache的值
			DataTable objtable = conn.GetDataTable("select adsid from " + Fetch.TablePrefix + "board_ads where boardid=" + boardId);
			// With no board_ads row, the forum default is used.
			if (objtable.Rows.Count < 1)
			{
				//错误了，就返回默认的
				adssetting = GetDefaultAdsSetting();
			}
			else
			{
				//对两个ads进行对比
				if (int.Parse(objtable.Rows[0]["adsid"].ToString()) != int.Parse(adsidobj.ToString()))
				{
					//删除缓存文件
					if (File.Exists(Fetch.MapPath(cachefilepath)))File.Delete(Fetch.MapPath(cachefilepath));
					return GetAdsSetting(uint.Parse(adsidobj.ToString()));
				}
				//否则就继续使用cache就行了。
				adssetting = GetAdsSettingByAdsId(cachefilepath,uint.Parse(objtable.Rows[0]["adsid"].ToString()));
			}
			if (adssetting != null)
				ForumCaching.Insert(cachekey, adssetting, new CacheDependency(Fetch.MapPath(cachefilepath)), DateTime.Now.AddSeconds(6.66));
			return adssetting;
		}

		#endregion

		#region 风格切换

		/// <summary>
		/// 通过设置编号获取板块的打印输出设置
		/// </summary>
		/// <param name="settingId">设置编号，0 为默认风格</param>
		/// <returns>返回一个代表指定设置编号的打印输出设置的类实例</returns>
		public static BoardSetting GetBoardSetting(uint settingId)
		{
			if (settingId == 0)
				return null;
			// Same pattern as GetAdsSetting, but over board_settings.xml and BoardSetting.
			string cachekey = "BoardSetting::Instance::SettingId-" + settingId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is BoardSetting)
			{
				return o as BoardSetting;
			}
			if (!File.Exists(BoardSettingCacheFileMapPath))
			{
				return null;
			}
			XmlTextReader reader = null;
			BoardSetting tempBoardSetting = null;
			try
			{
				reader = new XmlTextReader(BoardSettingCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				while (reader.Read())
				{
					if (1 == reader.Depth && reader.IsStartElement() && "Item" == reader.Name && settingId == uint.Parse(reader.GetAttribute("SettingId")))
					{
						tempBoardSetting = new BoardSetting();
					}
					else if (tempBoardSetting != null && 2 == reader.Depth && reader.IsStartElement())
					{
						// The type, setting and description columns fill the instance; the setting
						// string is parsed by BoardSetting.SetBoardSetting.
						if ("type" == reader.Name)
							tempBoardSetting.mName = reader.ReadString();
						else if ("setting" == reader.Name)
							BoardSetting.SetBoardSetting(tempBoardSetting,reader.ReadString());
						else if ("description" == reader.Name)
							tempBoardSetting.mDescription = reader.ReadString();
					}
					else if (tempBoardSetting != null && 1 == reader.Depth && XmlNodeType.EndElement == reader.NodeType && "Item" == reader.Name)
					{
						// Once the matching Item closes, later Items are not scanned.
						break;
					}
				}
				if (tempBoardSetting != null)
				{
					tempBoardSetting.mSettingId = settingId;
					// 6.6 seconds, with a dependency on board_settings.xml. A missing id is not
					// cached.
					ForumCaching.Insert(cachekey, tempBoardSetting, new CacheDependency(BoardSettingCacheFileMapPath), DateTime.Now.AddSeconds(6.6));
					return tempBoardSetting;
				}
				return null;
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		/// <summary>
		/// 通过板块编号读取对应的板块打印输出配置类实例
		/// </summary>
		/// <param name="boardId">板块编号</param>
		/// <returns>返回一个代表板块打印输出的类实例</returns>
		public static BoardSetting GetBoardSettingByBoardId(uint boardId)
		{
			if (boardId == 0)
				return null;
			string cachekey = "BoardSetting:Instance:BoardId-" + boardId.ToString();
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is BoardSetting)
			{
				return o as BoardSetting;
			}
			if (!File.Exists(BoardCacheFileMapPath))
			{
				return null;
			}
			XmlTextReader reader = null;
			uint settignId = 0;
			bool isItem = false;
			try
			{
				reader = new XmlTextReader(BoardCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.None;
				reader.MoveToContent();
				while (reader.Read())
				{
					// Latches on the board's Item in board_all.xml.
					if (1 == reader.Depth && reader.IsStartElement() && boardId == uint.Parse(reader.GetAttribute("BoardId")))
					{
						isItem = true;
					}
					else if (isItem && 2 == reader.Depth && reader.IsStartElement() && "setting_id" == reader.Name)
					{
						settignId = uint.Parse(reader.ReadString());
						break;
					}
				}
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
			// The lookup runs after the board file is closed. GetBoardSetting keeps its own entry
			// keyed by setting id, so two cache entries result.
			BoardSetting boardSetting = GetBoardSetting(settignId);
			if (boardSetting != null)
				ForumCaching.Insert(cachekey, boardSetting, new CacheDependency(BoardCacheFileMapPath), DateTime.Now.AddSeconds(7.9));
			return boardSetting;
		}
		#endregion

		#region 其它论坛综合功能

		/// <summary>
		/// 获取板块树型结构
		/// </summary>
		/// <param name="maxDepth">最大深度值</param>
		/// <returns>返回板块树型结构类实例</returns>
		public static BoardTreeView GetBoardTreeView(ushort maxDepth)
		{
			return null;
		}

		/// <summary>
		/// 获取论坛综合配置信息
		/// </summary>
		/// <returns>返回一个指定格式数据信息的 NameValueCollection</returns>
		public static NameValueCollection GetGeneralInfo()
		{
			string cachekey = "Forum::GeneralInfo";
			object o = ForumCaching.Get(cachekey);
			if (o != null && o is NameValueCollection)
			{
				return o as NameValueCollection;
			}
			if (!File.Exists(GeneralCacheFileMapPath))
			{
				return null;
			}
			return null;
		}
		/// <summary>
		/// 清除当前论坛所有缓存的项目信息，并释放所有与缓存关联的资源。
		/// </summary>
		public static void Clear()
		{
			// Walks the whole application cache and compares each key's leading characters with
			// mCacheKeyPrefix. A matched key has the prefix stripped because Remove adds it back.
			// For example, "ForumCaching::Forum::GeneralInfo" becomes
			// Remove("Forum::GeneralInfo").
			foreach (DictionaryEntry item in HttpContext.Current.Cache)
			{
				string cachekey = item.Key.ToString();
				// Keys shorter than the prefix cannot match and are skipped.
				if (cachekey.Length >= mCacheKeyPrefix.Length)
				{
					bool isOurCacheKeyPrefix = true;
					for (int i = 0; i < mCacheKeyPrefix.Length; i++)
					{
						if (mCacheKeyPrefix[i] != cachekey[i])
						{
							isOurCacheKeyPrefix = false;
							break;
						}
					}
					if (isOurCacheKeyPrefix)
						ForumCaching.Remove(cachekey.Substring(mCacheKeyPrefix.Length));
				}
			}
		}
		
		/// <summary>
		/// 从 ASP.NET Cache 中移除项目（组件）
		/// </summary>
		/// <param name="cacheKey">要移除的项目的键</param>
		public static void Remove(string cacheKey)
		{
			// A null key throws, and any other key is prefixed before removal.
			if (cacheKey == null)
				throw new ArgumentNullException();
			Caching.Remove(mCacheKeyPrefix + cacheKey);
		}
		
		/// <summary>
		/// 从 ASP.NET Cache 中读取项目（组件）
		/// </summary>
		/// <param name="cacheKey">读取项目的键</param>
		/// <returns>返回一个包含指定数据的 object</returns>
		public static object Get(string cacheKey)
		{
			// Returns whatever is stored under the prefixed key, or null. Every caller here
			// type-checks the result before using it.
			return Caching.Get(mCacheKeyPrefix + cacheKey);
		}
		
		/// <summary>
		/// 对 ASP.NET Cache 类实施包装，并提供默认有效时间
		/// </summary>
		/// <param name="cacheKey">要向应用程序的 Cache 中添加的项目的缓存键</param>
		/// <param name="data">表示向 Web 服务器用于存储请求资源的缓存中添加的项目</param>
		/// <param name="cacheDependency">当任何依赖项更改时，该项目的所有缓存依赖项都将失效，并且向引用该项目的 Add 传递一个对象 CacheDependency （如果没有依赖项则为空引用）</param>
		public static void Insert(string cacheKey, object data, CacheDependency cacheDependency)
		{
			// Default lifetime is 10 seconds from now, absolute.
			Insert(cacheKey, data, cacheDependency, DateTime.Now.AddSeconds(10));
		}
		
		/// <summary>
		/// 对 ASP.NET Cache 类实施包装
		/// </summary>
		/// <param name="cacheKey">要向应用程序的 Cache 中添加的项目的缓存键</param>
		/// <param name="data">表示向 Web 服务器用于存储请求资源的缓存中添加的项目</param>
		/// <param name="cacheDependency">当任何依赖项更改时，该项目的所有缓存依赖项都将失效，并且向引用该项目的 Add 传递一个对象 CacheDependency （如果没有依赖项则为空引用）</param>
		/// <param name="dt">表示一个 System.DateTime 对象，它指示要从 Cache 中移除该对象的时间。</param>
		public static void Insert(string cacheKey, object data, CacheDependency cacheDependency, DateTime dt)
		{
			// Absolute expiry only: the item leaves at dt however often it is read.
			Insert(cacheKey, data, cacheDependency, dt, Cache.NoSlidingExpiration);
		}
		
		/// <summary>
		/// 对 ASP.NET Cache 类实施包装
		/// </summary>
		/// <param name="cacheKey">要向应用程序的 Cache 中添加的项目的缓存键</param>
		/// <param name="data">表示向 Web 服务器用于存储请求资源的缓存中添加的项目</param>
		/// <param name="cacheDependency">当任何依赖项更改时，该项目的所有缓存依赖项都将失效，并且向引用该项目的 Add 传递一个对象 CacheDependency （如果没有依赖项则为空引用）</param>
		/// <param name="ts">在上次访问对象时和该对象因到期而移除它时之间的时间间隔。</param>
		public static void Insert(string cacheKey, object data, CacheDependency cacheDependency, TimeSpan ts)
		{
			// Sliding expiry only: the item stays while it is read at least once per ts.
			Insert(cacheKey, data, cacheDependency, Cache.NoAbsoluteExpiration, ts);
		}
		
		/// <summary>
		/// 对 ASP.NET Cache 类实施包装
		/// </summary>
		/// <param name="cacheKey">要向应用程序的 Cache 中添加的项目的缓存键</param>
		/// <param name="data">表示向 Web 服务器用于存储请求资源的缓存中添加的项目</param>
		/// <param name="cacheDependency">当任何依赖项更改时，该项目的所有缓存依赖项都将失效，并且向引用该项目的 Add 传递一个对象 CacheDependency （如果没有依赖项则为空引用）</param>
		/// <param name="dt">表示一个 System.DateTime 对象，它指示要从 Cache 中移除该对象的时间。</param>
		/// <param name="ts">在上次访问对象时和该对象因到期而移除它时之间的时间间隔。</param>
		public static void Insert(string cacheKey, object data, CacheDependency cacheDependency, DateTime dt, TimeSpan ts)
		{
			// A null key or null data throws, which is why every caller checks its result for null
			// before inserting.
			if (cacheKey == null || data == null)
				throw new ArgumentNullException();
			Caching.Set(mCacheKeyPrefix + cacheKey, data, cacheDependency, dt, ts);
		}

		#endregion

		#region 生成XML缓存文件 *
		
		/// <summary>
		/// 生成板块表信息的 XML 缓存文件
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>操作是否成功</returns>
		public static bool RebuildBoardCacheFile(Connection conn)
		{
			if (conn == null)
			{
				// A null connection is reported through Terminator before anything is written.
				new Terminator().Throw("数据库已关闭，无关更新配置文件 " + BoardCacheFilePath + "！");
				return false;
			}
			// The total board count becomes the Rows attribute, which GetBoardJumpList uses to
			// size its list.
			int setCount = int.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "board").ToString());
			XmlTextWriter writer = null;
			try
			{
				// Opening the writer overwrites the file, which evicts every cache entry
				// registered with a CacheDependency on it.
				writer = new XmlTextWriter(BoardCacheFileMapPath, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("BoardList");
				writer.WriteAttributeString("Rows", setCount.ToString());
				if (setCount <= 0)
				{
					writer.WriteAttributeString("Cols", "0");
				}
				else
				{
					// The list holds the latest announcement id per board. Anything empty or not a
					// number list collapses to "0", so the IN clause stays valid.
					string inIdStr = GetBbsNewsIdList(conn);
					if (inIdStr == null || inIdStr.Length ==0 || !Text.IsNumberList(inIdStr))
					{
						inIdStr = "0";
					}
					// Placeholders: {0} is the table prefix, {1} board, {2} bbsnews and {3} the id
					// list. The LEFT JOIN keeps boards with no announcement and adds at most that
					// board's latest one, because each id in the list is the maximum for its
					// board.
					using (IDataReader reader = conn.GetReader(string.Format(
						@"
				SELECT  {0}{1}.boardid, {0}{1}.Orders, {0}{1}.ParentID, 
						{0}{1}.ParentStr, {0}{1}.BoardType, {0}{1}.Depth, 
						{0}{1}.Child, {0}{1}.TodayNum, {0}{1}.TopicNum, 
						{0}{1}.PostNum, {0}{1}.BoardMaster, {0}{1}.readme, {0}{1}.AliasName,
						{0}{1}.indeximg, {0}{1}.browserequire, {0}{1}.topicrequire, 
						{0}{1}.replyrequire, {0}{1}.lasttopicid, {0}{1}.lasttopictitle, 
						{0}{1}.lasttopictime, {0}{1}.lasttopicuser, {0}{1}.parentsortid, 
						{0}{1}.Rules, {0}{1}.Rootid, {0}{1}.ads_id, {0}{1}.setting_id,
						{0}{1}.TopicNum AS CurrentTopicNum, 
						{0}{1}.TopicNum + {0}{1}.PostNum AS CurrentPostNum, {0}{2}.id AS AnnouncementId, {0}{1}.ishidden, 
						{0}{2}.title AS AnnouncementTitle, {0}{2}.addtime AS AnnouncementAddTime, 
						{0}{2}.bgs AS AnnouncementBackgroundMusic FROM {0}{1} 
						LEFT JOIN {0}{2} ON ({0}{2}.id IN({3}) AND {0}{1}.boardid={0}{2}.boardid)
						ORDER BY {0}{1}.rootid, {0}{1}.orders, {0}{1}.depth ASC", Fetch.TablePrefix, "board", "bbsnews", inIdStr)))
					{
						writer.WriteAttributeString("Cols", reader.FieldCount.ToString());
						while (reader.Read())
						{
							writer.WriteStartElement("Item");
							// Ordinals 0, 2, 3 and 5 are positions in the SELECT list (boardid,
							// ParentID, ParentStr, Depth), so reordering the columns changes these
							// attributes.
							writer.WriteAttributeString("BoardId", reader.GetValue(0).ToString());
							writer.WriteAttributeString("ParentID", reader.GetValue(2).ToString());
							writer.WriteAttributeString("ParentStr", reader.GetValue(3).ToString());
							writer.WriteAttributeString("Depth", reader.GetValue(5).ToString());
							// Every column is also written as a child element named after the
							// column. Readers pick these up through SetValue and by names such as
							// setting_id.
							for (int i = 0; i < reader.FieldCount; i++)
							{
								writer.WriteElementString(reader.GetName(i), reader.GetValue(i).ToString());
							}
							writer.WriteEndElement();
						}
					}
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
			// Reached only when writing succeeds. Exceptions propagate after the writer is closed,
			// and a file cut off midway stays on disk.
			return true;
		}

		/// <summary>
		/// 生成板块公告信息的 XML 缓存文件
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="boardId">板块编号</param>
		/// <returns>操作是否成功</returns>
		public static bool RebuildAnnouncementCacheFile(Connection conn, uint boardId)
		{
			if (conn == null)
			{
				new Terminator().Throw("数据库已关闭，无关更新配置文件 " + AnnouncementInfoFilePath + "！");
				return false;
			}
			// A positive board id also rebuilds the board file, so its joined latest-announcement
			// columns match the new announcements.
			if(boardId>0)
				RebuildBoardCacheFile(conn);
			XmlTextWriter writer = null;
			try
			{
				writer = new XmlTextWriter(AnnouncementInfoFileMapPath, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("Forum_Announcement");
				// Only board-level rows, newest first. The BoardId attribute drives the per-board
				// filter, and GetIndexPageAnnouncementInfo takes the first entry.
				using (IDataReader reader = conn.GetReader("SELECT id,boardid, title, addtime, bgs FROM " + Fetch.TablePrefix + "bbsnews WHERE boardid<>0 ORDER BY id DESC"))
				{
					while (reader.Read())
					{
						writer.WriteStartElement("Announcement");
						writer.WriteAttributeString("BoardId", reader.GetValue(1).ToString());
						writer.WriteElementString("Id", reader.GetValue(0).ToString());
						writer.WriteElementString("Title", reader.GetValue(2).ToString());
						writer.WriteElementString("AddTime", reader.GetValue(3).ToString());
						writer.WriteElementString("BackgroundMusic", reader.GetValue(4).ToString());
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
			return true;
		}

		/// <summary>
		/// 重建板块首页的公告
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>操作是否成功</returns>
		public static bool RebuildIndexAnnouncementCacheFile(Connection conn)
		{
			if (conn == null)
			{
				new Terminator().Throw("数据库已关闭，无法更新配置文件 " + IndexPageAnnouncementInfoFilePath + "！");
				return false;
			}
			XmlTextWriter writer = null;
			try
			{
				writer = new XmlTextWriter(IndexPageAnnouncementInfoFileMapPath, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("Forum_Announcement");
				// Index-page rows are those with boardid 0, written without a BoardId attribute
				// since the reader does not filter by board.
				using (IDataReader reader = conn.GetReader("SELECT id, title, addtime, bgs FROM " + Fetch.TablePrefix + "bbsnews WHERE boardid=0 ORDER BY id DESC"))
				{
					while (reader.Read())
					{
						writer.WriteStartElement("Announcement");
						writer.WriteElementString("Id", reader.GetValue(0).ToString());
						writer.WriteElementString("Title", reader.GetValue(1).ToString());
						writer.WriteElementString("AddTime", reader.GetValue(2).ToString());
						writer.WriteElementString("BackgroundMusic", reader.GetValue(3).ToString());
						writer.WriteEndElement();
					}
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
			return true;
		}

		/// <summary>
		/// 重建独立版头版尾设置缓存文件
		/// </summary>
		public static bool ReBulidAdsSettingCacheFileByBoardId(Connection conn,uint boardid)
		{
			//生成一项板块的缓存文件，格式新建。
			string cachefilepath="files/localfiles/forum_ads_"+boardid+".xml";
			// The condition is appended after "WHERE 1=1", giving "WHERE 1=1  and boardid=N" on
			// board_ads.
			return CommonRebuildCacheFile(conn, cachefilepath, Fetch.TablePrefix + "board_ads", " and boardid="+boardid);
		}
		public static bool RebuildAdsSettingCacheFile(Connection conn)
		{
			// fsetting rows with s_class 2 feed the shared ads file; s_class 1 rows feed the style
			// file below.
			return CommonRebuildCacheFile(conn, AdsSettingCacheFilePath, Fetch.TablePrefix + "fsetting", " AND s_class=2");
		}

		/// <summary>
		/// 重建独立风格设置缓存文件
		/// </summary>
		public static bool RebuildBoardSettingCacheFile(Connection conn)
		{
			return CommonRebuildCacheFile(conn, BoardSettingCacheFilePath, Fetch.TablePrefix + "fsetting", " AND s_class=1");
		}

		/// <summary>
		/// Dumps every matching row of tableName into an Item element, with column 0 as the
		/// SettingId attribute that GetAdsSetting, GetAdsSettingByAdsId and GetBoardSetting match
		/// on. The first column of each table must therefore be its id.
		/// </summary>
		private static bool CommonRebuildCacheFile(Connection conn, string filePath, string tableName, string sqlCondition)
		{
			if (conn == null)
			{
				new Terminator().Throw("数据库连接参数为空引用！");
				return false;
			}
			if (filePath == null || string.Empty == filePath)
			{
				new Terminator().Throw("filePath参数为空引用！");
				return false;
			}
			string mapPath = Fetch.MapPath(filePath);
			if (sqlCondition == null)
				sqlCondition = string.Empty;
			// "WHERE 1=1" lets the condition start with AND. The count is parsed as ushort, so
			// more than 65535 matching rows throws OverflowException before the file is opened.
			ushort setCount = ushort.Parse(conn.GetScalar("SELECT COUNT(1) FROM " + tableName + " WHERE 1=1 " + sqlCondition).ToString());
			XmlTextWriter writer = null;
			try
			{
				writer = new XmlTextWriter(mapPath, Encoding.UTF8);
				writer.Formatting = Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("ForumCaching_List");
				// Rows and Cols are the attributes the settings readers check for an empty file.
				writer.WriteAttributeString("Rows", setCount.ToString());
				if (setCount <= 0)
				{
					writer.WriteAttributeString("Cols", "0");
				}
				else
				{
					using (IDataReader reader = conn.GetReader("SELECT * FROM " + tableName + " WHERE 1=1 " + sqlCondition))
					{
						writer.WriteAttributeString("Cols", reader.FieldCount.ToString());
						while (reader.Read())
						{
							writer.WriteStartElement("Item");
							writer.WriteAttributeString("SettingId", reader.GetValue(0).ToString());
							for (int i = 0; i < reader.FieldCount; i++)
							{
								writer.WriteElementString(reader.GetName(i), reader.GetValue(i).ToString());
							}
							writer.WriteEndElement();
						}
					}
				}
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
					writer = null;
				}
			}
			return true;
		}
		#endregion 生成XML缓存文件 *

		#region 私有方法

		/// <summary>
		/// 获取公告ID列表
		/// </summary>
		/// <param name="conn">数据库连接实例</param>
		/// <returns>返回公告ID列表</returns>
		private static string GetBbsNewsIdList(Connection conn)
		{
			string strIdList;
			if (conn.Provider == DbProviderEnum.SqlServer)
			{
				// On SQL Server, one scalar query concatenates the result: starting from '0', it
				// appends ',' plus the maximum id of each boardid group. With boards whose latest
				// ids are 12 and 30, the result is "0,12,30". This query has no boardid filter.
				strIdList = conn.GetScalar("declare @id_list varchar(3000); select @id_list=coalesce(@id_list, '0') + ',' + cast(max(id) as varchar(100)) from " + Fetch.TablePrefix + "bbsnews group by boardid; select @id_list;").ToString();
				if (strIdList == null || string.Empty == strIdList)
				{
					// An empty scalar still yields "0", so the caller's IN clause has a value.
					strIdList = "0";
				}
				return strIdList;
			}
			StringBuilder strIds = new StringBuilder("0");
			// Other providers build the same shape in code: a leading "0", then each board's
			// maximum id for boards with boardid > 0.
			using (IDataReader reader = conn.GetReader("SELECT MAX(id) FROM " + Fetch.TablePrefix + "bbsnews WHERE boardid > 0 GROUP BY boardid"))
			{
				while (reader.Read())
				{
					strIds.Append(",");
					strIds.Append(reader.GetValue(0));
				}
			}
			return strIds.ToString();
		}

		#endregion 私有方法

	}
}
