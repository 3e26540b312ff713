/*
 * Builds the data shown by the forum home page's modules and works in two halves. The static
 * Rebuild methods query the database, using Access or SQL Server syntax, and write gb2312 XML
 * cache files under files/localfiles. Each file has top-level sections that carry a Count
 * attribute and hold Item children. CreateInstance finds the module names, usually in the current
 * template's index_module_list.config, and constructs an instance whose constructor runs
 * Initialize. Initialize calls one loader per recognised name, and each loader parses a cache file
 * into arrays of the nested info classes. Instances are kept in ForumCaching per board id, so the
 * loaded arrays are shared by every request until the entry is evicted, and the public getters
 * hand out copies rather than the arrays themselves.
 */
using System;
using System.Web;
using System.IO;
using System.Xml;
using System.Data;
using System.Collections;
using System.Web.Caching;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Web;
using Galraria.Web.Configuration;

using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// IndexModuleHelper 首页模块调用辅助类。
	/// 从首页用户控件中检索当前首页模块设计中涉及到的模块匹配项。
	/// </summary>
	public class IndexModuleHelper
	{
		#region IndexModuleHelper 字段

		/// <summary>
		/// Board whose BoardList index_board_list loads. CreateInstance also writes it back onto an
		/// instance it takes from the cache.
		/// </summary>
		private uint _BoardId;
		/// <summary>
		/// Count of friend links whose logo is non-empty. index_friendlinks_onlineuser adds to it
		/// both when it hits the cache and while it parses the file. It starts at zero for each new
		/// instance.
		/// </summary>
		private int _FriendLink_Logo_Count = 0;
		/// <summary>
		/// Module names given to the constructor. Initialize walks them once, and any name without
		/// a matching case does nothing.
		/// </summary>
		private string[] _ModuleList = null;
		/// <summary>
		/// Kept for index_board_list and for the day-rollover updates in index_stats_info.
		/// </summary>
		private Galraria.Data.Connection _Conn = null;

		/// <summary>
		/// Arrays filled by the loaders. Each one stays null when its section is missing or has
		/// Count 0, and the matching getter turns that null into an empty array.
		/// </summary>
		private BbsInfo[] _HotBbs = null;
		private BbsInfo[] _NewlyBbs = null;
		private BbsInfo[] _RecommendBbs = null;
		private CircleInfo[] _HotCircle = null;
		private CircleInfo[] _NewlyCircle = null;
		private CircleInfo[] _MostMemberCircle = null;
		/// <summary>
		/// Filled by index_stats_info. The default value has every counter at zero and NewMember
		/// null.
		/// </summary>
		private ForumStatisticInfo _ForumStatsInfo = default(ForumStatisticInfo);

		private FriendLinkInfo[] _FriendLinks = null;
		private Galraria.bbs.Entity.AnnouncementInfo[] _AnnouncementInfo = null;
		private AlbumPhotoInfo[] _NewlyPhotos = null;
		private AlbumPhotoInfo[] _HotPhotos = null;
		private AlbumPhotoInfo[] _RecommendPhotos = null;
		private AlbumInfo[] _RecommendAlbums = null;
		private AlbumInfo[] _NewlyAlbums = null;
		private MerchandiseInfo[] _NewlyMerchandises = null;
		private BbsInfo[] _HotCounter = null;
		private CreditInfo[] _CreditList = null;
		private MemberInfo[] _MostPostMembers = null;
		private MemberInfo[] _NewlyMembers = null;
		private MemberInfo[] _Administrators = null;
		
		/// <summary>
		/// Filled by index_board_list with the entry for _BoardId.
		/// </summary>
		private BoardList[] _BoardList = null;

		public static ForumSystemConfigInfo CfgInfo = new ForumSystemConfigInfo();
		/// <summary>
		/// Paths relative to the forum's physical root. The *MapPath properties prepend SiteMapPath
		/// to them. The Rebuild methods write these files and the loaders read them, so changing
		/// one path affects both sides.
		/// </summary>
		private static string BbsCacheFilePath = "files/localfiles/index.bbsdata.cache";
		private static string CircleCacheFilePath = "files/localfiles/index.circledata.cache";
		/// <summary>
		/// No Rebuild method in this class writes friendlink.xml or statistic.xml; the loaders here
		/// only read them.
		/// </summary>
		private static string FriendLinksCacheFilePath = "files/localfiles/friendlink.xml";
		private static string StatisticCacheFilePath = "files/localfiles/statistic.xml";
		private static string AlbumCacheFilePath = "files/localfiles/index.albumdata.cache";
		private static string MerchandiseCacheFilePath = "files/localfiles/index.merchandisedata.cache";
		private static string MemberCacheFilePath = "files/localfiles/index.memberdata.cache";

		#endregion

		#region 构造函数

		/// <summary>
		/// 初始化 IndexModuleHelper 类的新实例。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		/// <param name="moduleList">模块名称列表</param>
		private IndexModuleHelper(Galraria.Data.Connection conn, uint boardId, params string[] moduleList)
		{
			// A null connection or a null list throws ArgumentNullException, and an empty list
			// throws ArgumentException. Initialize therefore always has at least one entry to
			// walk.
			if (conn == null) { throw new ArgumentNullException("conn"); }
			if (moduleList == null) { throw new ArgumentNullException("moduleList"); }
			if (moduleList.Length == 0) { throw new ArgumentException("moduleList"); }

			_Conn = conn;
			_BoardId = boardId;
			_ModuleList = moduleList;

			// Initialize runs last because its loaders read _Conn and _BoardId. It loads all
			// module data eagerly, once for each instance.
			this.Initialize();
		}

		#endregion

		#region CreateInstance 方法组

		/// <summary>
		/// 用当前首页模块设计中涉及到的模块匹配项列表初始化 IndexModuleHelper 类的新实例。
		/// </summary>
		public static IndexModuleHelper CreateInstance(Galraria.Data.Connection conn, uint boardId)
		{
			// Passes a null list, which makes the other overload read the module names from the
			// template config.
			return CreateInstance(conn, boardId, null);
		}

		/// <summary>
		/// 用当前首页模块设计中涉及到的模块匹配项列表初始化 IndexModuleHelper 类的新实例。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		/// <param name="moduleList">模块名称列表</param>
		public static IndexModuleHelper CreateInstance(Galraria.Data.Connection conn, uint boardId, params string[] moduleList)
		{
			// A live request is required, because Fetch.MapPath and the current template name
			// below are resolved for the request. Without one, an HttpException is thrown.
			HttpContext context = HttpContext.Current;
			if (context == null)
			{
				throw new HttpException("HttpContext.Current不能为空！");
			}
			if (conn == null) { throw new ArgumentNullException("conn"); }
			// One cache entry per board. For example, board 7 uses the key
			// "ForumCaching:IndexModuleHelper7". On a hit, the shared instance is returned without
			// reading any file or querying the database.
			string cacheKey = "ForumCaching:IndexModuleHelper" + boardId.ToString();
			object obj = Entity.ForumCaching.Get(cacheKey);
			if (obj != null && obj is IndexModuleHelper)
			{
				IndexModuleHelper t = obj as IndexModuleHelper;
				// The key already contains boardId, so on a hit this assignment stores the value
				// the instance already holds.
				t._BoardId = boardId;

				return t;
			}

			// i counts the module names collected from the config file. It stays 0 if the file is
			// missing, unreadable or has no Item, or if no config was read.
			int i = 0;
			string configFile = null;
			if (moduleList == null || moduleList.Length == 0)
			{
				configFile = Fetch.MapPath("templates/" + Fetch.CurrentTemplateName + "/index_module_list.config");
				if (File.Exists(configFile))
				{
					XmlTextReader reader = null;
					try
					{
						reader = new XmlTextReader(configFile);
						reader.WhitespaceHandling = WhitespaceHandling.Significant;
						reader.MoveToContent();
						// Depth-1 SystemLabelList and CommonLabelList elements announce how many
						// names follow. Each one grows the array to i plus its Count and keeps the
						// names read so far. For example, Count 3 and then Count 2 give arrays of
						// length 3 and then 5.
						while (reader.Read())
						{
							if (reader.Depth == 1 && reader.IsStartElement() && ("SystemLabelList" == reader.Name || "CommonLabelList" == reader.Name))
							{
								// A missing or non-numeric Count makes int.Parse throw. The empty
								// catch below then ends the walk and keeps the names already
								// collected.
								int len = int.Parse(reader.GetAttribute("Count"));
								if (len > 0)
								{
									string[] mL = new string[i + len];
									if (moduleList != null) { Array.Copy(moduleList, 0, mL, 0, i); }
									moduleList = mL;
								}
							}
							else if (moduleList != null && reader.Depth == 2 && reader.IsStartElement())
							{
								if ("Item" == reader.Name)
								{
									// When there are more Items than the announced Counts, the
									// array grows by 10 slots at a time.
									if (i == moduleList.Length)
									{
										string[] mL = new string[i + 10];
										Array.Copy(moduleList, 0, mL, 0, i);
										moduleList = mL;
									}
									// Takes the element text as the module name. Empty text stays
									// in the list, and Initialize skips it later.
									moduleList[i++] = reader.ReadString();
								}
							}
						}
					}
					catch { }
					finally
					{
						if (reader != null)
						{
							reader.Close();
							reader = null;
						}
					}
				}
			}
			string[] results = null;
			// Picks the final list. With no names it uses the built-in default. If the array is
			// exactly full it is used as is. Otherwise it is trimmed to i; for example, Counts
			// totalling 5 with only 4 Items give a list of length 4.
			if (i == 0)
			{
				// Initialize has no case for "index_announcement_info"; announcements are loaded
				// on demand by the AnnouncementInfo property.
				results = new string[] { "index_board_list", "index_stats_info", "index_announcement_info", "index_circle_data", "index_bbs_data", "index_friendlinks_onlineuser", "index_albumphoto_module", "index_merchandise_module", "index_member_module" };
			}
			else if (i == moduleList.Length)
			{
				results = moduleList;
			}
			else
			{
				results = new string[i];
				Array.Copy(moduleList, 0, results, 0, i);
			}

			// The constructor loads every module before the instance is cached, so a cached
			// instance is always fully loaded. If a loader throws, the exception leaves this
			// method and nothing is cached.
			IndexModuleHelper imh = new IndexModuleHelper(conn, boardId, results);
			// When the list came from the config file, the cache entry depends on that file, so
			// editing it evicts the entry and the next call reads it again. A list passed in
			// explicitly is cached with no dependency.
			if (configFile != null)
			{
				ForumCaching.Insert(cacheKey, imh, new CacheDependency(configFile));
			}
			else
			{
				ForumCaching.Insert(cacheKey, imh, null);
			}

			return imh;
		}
		#endregion

		#region RebuildCache 方法组

		/// <summary>
		/// 重新构建圈子数据的缓存文件。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		public static bool RebuildCircleCacheFile(Galraria.Data.Connection conn,string TablePrefix)
		{
			// TablePrefix is not checked; it is put directly into each table name.
			if (conn == null) { throw new ArgumentNullException("conn"); }

			DataTable dt = null;
			// The root IndexCircleData receives three sections: MostMemberCircleList,
			// HotCircleList and NewlyCircleList, each with at most 5 items.
			XmlDocument xDoc = new XmlDocument();
			xDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\" ?><IndexCircleData></IndexCircleData>");

			// Access uses IIF and SQL Server uses CASE. Both clamp negative PostNum and UserNum to
			// 0, so the uint.Parse calls in index_circle_data accept every value.
			if (conn.Provider == DbProviderEnum.Access)
			{
				dt = conn.GetDataTable("SELECT TOP 5 id,CircleLogo, AppUserName AS admin, AppUserID, GroupName, LimitUser, IIF(PostNum>=0, PostNum, 0) AS PostNum, IIF(UserNum>=0, UserNum, 0) AS UserNum, GroupInfo FROM " + TablePrefix + "group_Name ORDER BY UserNum DESC");				
			}
			else
			{
				dt = conn.GetDataTable("SELECT TOP 5 id,CircleLogo, AppUserName AS admin, AppUserID, GroupName, LimitUser, (CASE WHEN PostNum>=0 THEN PostNum ELSE 0 END) AS PostNum, (CASE WHEN UserNum>=0 THEN UserNum ELSE 0 END) AS UserNum, GroupInfo FROM " + TablePrefix + "group_Name ORDER BY UserNum DESC");				
			}
			// Count is the row count, or "0" when there is no table. index_circle_data allocates
			// exactly Count slots, so this number must equal the number of Items written.
			XmlElement xElem_1 = xDoc.CreateElement("MostMemberCircleList");
			XmlAttribute xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			// The section is attached before its items are added. Children appended afterwards
			// still appear in the saved document.
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("CircleLogo");
					xAttr_1.Value = dt.Rows[i]["CircleLogo"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("GroupId");
					xAttr_1.Value = dt.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("GroupName");
					xAttr_1.Value = dt.Rows[i]["GroupName"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Admin");
					xAttr_1.Value = dt.Rows[i]["admin"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserNum");
					xAttr_1.Value = dt.Rows[i]["UserNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserNum");
					xAttr_1.Value = dt.Rows[i]["UserNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					// GroupInfo becomes the element's text. index_circle_data reads it with
					// ReadString into _Description.
					xElem_2.InnerText = dt.Rows[i]["GroupInfo"].ToString();
					xElem_1.AppendChild(xElem_2);

				}
			}
			// AppendChild first removes a node that is already in the tree. The section is already
			// the last child, so this call leaves the document unchanged.
			xDoc.DocumentElement.AppendChild(xElem_1);

			// Hot circles are ordered by post count, highest first.
			if (conn.Provider == DbProviderEnum.Access)
			{
				dt = conn.GetDataTable("SELECT TOP 5 id,CircleLogo, AppUserName AS admin, AppUserID, GroupName, LimitUser, IIF(PostNum>=0, PostNum, 0) AS PostNum, IIF(UserNum>=0, UserNum, 0) AS UserNum, GroupInfo FROM " + TablePrefix + "group_Name ORDER BY PostNum DESC");
			}
			else
			{
				dt = conn.GetDataTable("SELECT TOP 5 id,CircleLogo, AppUserName AS admin, AppUserID, GroupName, LimitUser, (CASE WHEN PostNum>=0 THEN PostNum ELSE 0 END) AS PostNum, (CASE WHEN UserNum>=0 THEN UserNum ELSE 0 END) AS UserNum, GroupInfo FROM " + TablePrefix + "group_Name ORDER BY PostNum DESC");
			}
			xElem_1 = xDoc.CreateElement("HotCircleList");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("CircleLogo");
					xAttr_1.Value = dt.Rows[i]["CircleLogo"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("GroupId");
					xAttr_1.Value = dt.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("GroupName");
					xAttr_1.Value = dt.Rows[i]["GroupName"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Admin");
					xAttr_1.Value = dt.Rows[i]["admin"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserNum");
					xAttr_1.Value = dt.Rows[i]["UserNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_2.InnerText = dt.Rows[i]["GroupInfo"].ToString();
					xElem_1.AppendChild(xElem_2);
				}
			}

			xDoc.DocumentElement.AppendChild(xElem_1);

			// Newest circles are ordered by AppDate, latest first.
			if (conn.Provider == DbProviderEnum.Access)
			{
				dt = conn.GetDataTable("SELECT TOP 5 id,CircleLogo, AppUserName AS admin, AppUserID, GroupName, LimitUser, IIF(PostNum>=0, PostNum, 0) AS PostNum, IIF(UserNum>=0, UserNum, 0) AS UserNum, GroupInfo FROM " + TablePrefix + "group_Name ORDER BY AppDate DESC");
			}
			else
			{
				dt = conn.GetDataTable("SELECT TOP 5 id,CircleLogo, AppUserName AS admin, AppUserID, GroupName, LimitUser, (CASE WHEN PostNum>=0 THEN PostNum ELSE 0 END) AS PostNum, (CASE WHEN UserNum>=0 THEN UserNum ELSE 0 END) AS UserNum, GroupInfo FROM " + TablePrefix + "group_Name ORDER BY AppDate DESC");
			}
			xElem_1 = xDoc.CreateElement("NewlyCircleList");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("CircleLogo");
					xAttr_1.Value = dt.Rows[i]["CircleLogo"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("GroupId");
					xAttr_1.Value = dt.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("GroupName");
					xAttr_1.Value = dt.Rows[i]["GroupName"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Admin");
					xAttr_1.Value = dt.Rows[i]["admin"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserNum");
					xAttr_1.Value = dt.Rows[i]["UserNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_2.InnerText = dt.Rows[i]["GroupInfo"].ToString();
					xElem_1.AppendChild(xElem_2);

				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);
			// Overwrites the circle cache file. The method returns true whenever it gets this far;
			// database or I/O errors are not caught and reach the caller.
			xDoc.Save(CircleCacheFileMapPath);
			xDoc = null;
			return true;
		}

		/// <summary>
		/// 重新构建讨论区数据的缓存文件。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		public static bool RebuildBbsCacheFile(Galraria.Data.Connection conn,string TablePrefix)
		{
			if (conn == null) { throw new ArgumentNullException("conn"); }

			XmlDocument xDoc = new XmlDocument();
			// The root IndexBbsData receives RecommendBbsList, HotBbsList and NewlyBbsList, each
			// with at most 10 items.
			xDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\" ?><IndexBbsData></IndexBbsData>");

			DataTable dt = null;
			// Recommended topics join Commend rows to their topics. Only non-deleted topics with
			// an audited recommendation are kept, newest recommendation first. The reply count
			// child is clamped to 0 or more, so the uint.Parse calls in index_bbs_data accept it.
			if (conn.Provider == DbProviderEnum.Access)
			{
				dt = conn.GetDataTable("Select Top 10 c.topicid, IIF(t.child >= 0, t.child, 0) AS PostNum, t.postuserid, t.postusername, t.title From " + TablePrefix + "Commend AS c Inner Join " + TablePrefix + "topic as t On t.topicid = c.topicid where t.isdelete = 0 And c.isaudit = 1 Order by c.DateAndTime DESC ");
			}
			else
			{
               dt = conn.GetDataTable("Select Top 10 c.topicid, (CASE WHEN t.child >= 0 THEN t.child ELSE 0 END) AS PostNum, t.postuserid, t.postusername, t.title From " + TablePrefix + "Commend AS c Inner Join " + TablePrefix + "topic as t On t.topicid = c.topicid where t.isdelete = 0 And c.isaudit = 1 Order by c.DateAndTime DESC ");
			}
			XmlElement xElem_1 = xDoc.CreateElement("RecommendBbsList");
			XmlAttribute xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("TopicId");
					xAttr_1.Value = dt.Rows[i]["topicid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dt.Rows[i]["title"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					// PostUserId and PostUserName are written, but index_bbs_data reads only
					// TopicId, PostNum and Title.
					xAttr_1 = xDoc.CreateAttribute("PostUserId");
					xAttr_1.Value = dt.Rows[i]["postuserid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserName");
					xAttr_1.Value = dt.Rows[i]["postusername"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			// Hot topics are ordered by reply count, highest first.
			if (conn.Provider == DbProviderEnum.Access)
			{
				dt = conn.GetDataTable("SELECT TOP 10 topicid, IIF(child>=0, child, 0) AS PostNum, postuserid, postusername, title FROM " + TablePrefix + "topic WHERE isdelete=0 AND isaudit=0 ORDER BY child DESC");
			}
			else
			{
				dt = conn.GetDataTable("SELECT TOP 10 topicid, (CASE WHEN child>=0 THEN child ELSE 0 END) AS PostNum, postuserid, postusername, title FROM " + TablePrefix + "topic WHERE isdelete=0 ORDER BY child DESC");
			}
			xElem_1 = xDoc.CreateElement("HotBbsList");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("TopicId");
					xAttr_1.Value = dt.Rows[i]["topicid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dt.Rows[i]["title"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserId");
					xAttr_1.Value = dt.Rows[i]["postuserid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserName");
					xAttr_1.Value = dt.Rows[i]["postusername"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			// Newest topics are ordered by dateandtime, and then by lastposttime as the
			// tie-breaker.
			if (conn.Provider == DbProviderEnum.Access)
			{
				dt = conn.GetDataTable("SELECT TOP 10 topicid, IIF(child>=0, child, 0) AS PostNum, postuserid, postusername, title FROM " + TablePrefix + "topic WHERE isdelete=0 AND isaudit=0 ORDER BY dateandtime DESC, lastposttime DESC");
			}
			else
			{
				dt = conn.GetDataTable("SELECT TOP 10 topicid, (CASE WHEN child>=0 THEN child ELSE 0 END) AS PostNum, postuserid, postusername, title FROM " + TablePrefix + "topic WHERE isdelete=0 AND isaudit=0 ORDER BY dateandtime DESC, lastposttime DESC");
			}
			// This section is attached only once, after its items are filled. The document is the
			// same as if it had been attached first.
			xElem_1 = xDoc.CreateElement("NewlyBbsList");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("TopicId");
					xAttr_1.Value = dt.Rows[i]["topicid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dt.Rows[i]["title"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserId");
					xAttr_1.Value = dt.Rows[i]["postuserid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserName");
					xAttr_1.Value = dt.Rows[i]["postusername"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);
			
			// Overwrites the bbs cache file; errors reach the caller.
			xDoc.Save(BbsCacheFileMapPath);
			xDoc = null;
			return true;
		}

		/// <summary>
		/// 重新构建相册图片数据的缓存文件。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		public static bool RebuildAlbumCacheFile(Galraria.Data.Connection conn, string TablePrefix)
		{
			if (conn == null) { throw new ArgumentNullException("conn"); }

			XmlDocument xDoc = new XmlDocument();
			// The root IndexAlbumData receives NewlyPhotos, RecommendPhotos and NewlyAlbum.
			xDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\" ?><IndexAlbumData></IndexAlbumData>");

			//图片数据
			string condition = "INNER JOIN " + TablePrefix + "album ON " + TablePrefix + "album.id=" + TablePrefix + "albumimg.albumid WHERE " + TablePrefix + "album.ishowdo IN(1)";
			DataTable dt = null;
			// The 10 newest photos by uploaddate. If GetPhoto's query fails, dt stays null, Count
			// is "0" and no items are written.
			GetPhoto(conn, ref dt, "uploaddate", condition,10, TablePrefix);
			XmlElement xElem_1 = xDoc.CreateElement("NewlyPhotos");
			XmlAttribute xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			// Only null is checked; an empty table simply runs the loop zero times.
			if (dt != null)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");

					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dt.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("AlbumId");
					xAttr_1.Value = dt.Rows[i]["albumid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("PhotoId");
					xAttr_1.Value = dt.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dt.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dt.Rows[i]["imgtitle"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("ZoomFile");
					xAttr_1.Value = dt.Rows[i]["zoomfile"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("ClickCount");
					xAttr_1.Value = dt.Rows[i]["clickcount"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("BbsCount");
					xAttr_1.Value = dt.Rows[i]["bbscount"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			// dt is reset so that a failed second query cannot leave the first table's rows in
			// place.
			dt = null;
			// The 10 photos with the highest bbscount form the recommended list.
			GetPhoto(conn, ref dt, "bbscount", condition,10, TablePrefix);
			xElem_1 = xDoc.CreateElement("RecommendPhotos");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");

					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dt.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("AlbumId");
					xAttr_1.Value = dt.Rows[i]["albumid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("PhotoId");
					xAttr_1.Value = dt.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dt.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dt.Rows[i]["imgtitle"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("ZoomFile");
					xAttr_1.Value = dt.Rows[i]["zoomfile"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("ClickCount");
					xAttr_1.Value = dt.Rows[i]["clickcount"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("BbsCount");
					xAttr_1.Value = dt.Rows[i]["bbscount"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			//相册
			DataTable dtAlbum = null;
			// No extra filter and ishowdo "1". This gives the 10 newest albums by createdate that
			// have at least one photo.
			GetAlbum(conn, ref dtAlbum, "createdate", "", "1", 10, TablePrefix);
			xElem_1 = xDoc.CreateElement("NewlyAlbum");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = (dtAlbum != null ? dtAlbum.Rows.Count.ToString() : "0");
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dtAlbum != null)
			{
				for (int i = 0; i < dtAlbum.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");

					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dtAlbum.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("AlbumId");
					// Album rows carry their own key in id, unlike photo rows, where the album key
					// is albumid.
					xAttr_1.Value = dtAlbum.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dtAlbum.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("CreationDate");
					// On SQL Server, CONVERT(char, ..., 120) gives a char(30) value padded with
					// spaces. Trim removes the padding so index_albumphoto_module's DateTime.Parse
					// reads only the date text.
					xAttr_1.Value = dtAlbum.Rows[i]["createdt"].ToString().Trim();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("TopZoomFile");
					// zoomfile comes from the cover image joined in GetAlbum through topimgid.
					xAttr_1.Value = dtAlbum.Rows[i]["zoomfile"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dtAlbum.Rows[i]["albumtitle"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("PhotoCount");
					xAttr_1.Value = dtAlbum.Rows[i]["photonum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xAttr_1 = xDoc.CreateAttribute("FavCount");
					xAttr_1.Value = dtAlbum.Rows[i]["favcount"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			xDoc.Save(AlbumCacheFileMapPath);
			xDoc = null;
			return true;
		}

		/// <summary>
		/// Fills dtPhotos with the top _pagesize rows of albumimg, ordered descending by
		/// _orderfilter, and returns the row count. _filter is inserted right after the table name,
		/// so it must be empty or start with a JOIN or WHERE clause. Both strings go into the SQL
		/// text unchanged.
		/// </summary>
		public static int GetPhoto(Galraria.Data.Connection conn, ref DataTable dtPhotos, string _orderfilter, string _filter, int _pagesize, string TablePrefix)
		{
			string sql = "";
			string t = TablePrefix + "albumimg";
			// The two column lists differ only in the upload date. Access returns the raw value,
			// while SQL Server converts it with style 120 to yyyy-mm-dd hh:mi:ss text. Both alias
			// it as uploaddt.
			string acc = t + ".id," + t + ".albumid," + t + ".userid," + t + ".username," + t + ".imgtitle," + t + ".imgtext," + t + ".clickcount," + t + ".bbscount," + t + ".favcount," + t + ".imgfile," + t + ".zoomfile," + t + ".filesize," + t + ".uploaddate AS uploaddt";
			string sql2000 = t + ".id," + t + ".albumid," + t + ".userid," + t + ".username," + t + ".imgtitle," + t + ".imgtext," + t + ".clickcount," + t + ".bbscount," + t + ".favcount," + t + ".imgfile," + t + ".zoomfile," + t + ".filesize,CONVERT(char," + t + ".uploaddate,120) AS uploaddt";
			// A statement is built only for Access and SqlServer; for any other provider sql stays
			// empty.
			switch (conn.Provider)
			{
				case DbProviderEnum.Access:
					sql = "SELECT TOP " + _pagesize.ToString() + " " + acc + " FROM " + TablePrefix + "albumimg " + _filter + " ORDER BY " + _orderfilter + " DESC";
					break;
				case DbProviderEnum.SqlServer:
					sql = "SELECT TOP " + _pagesize.ToString() + " " + sql2000 + " FROM " + TablePrefix + "albumimg " + _filter + " ORDER BY " + _orderfilter + " DESC";
					break;
			}
			// Any exception returns 0. dtPhotos is then left as the caller passed it, which is
			// null in RebuildAlbumCacheFile.
			try
			{
				dtPhotos = conn.GetDataTable(sql);
				return dtPhotos.Rows.Count;
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Works like GetPhoto for the album table. It joins albumimg on topimgid to add the
		/// cover's imgfile and zoomfile, and keeps only albums with photonum above 0 and ishowdo in
		/// the given list. _filter comes after those conditions, so it must be empty or start with
		/// AND or OR. Returns the row count, or 0 on any exception.
		/// </summary>
		public static int GetAlbum(Galraria.Data.Connection conn, ref DataTable _AlbumArr, string _orderfilter, string _filter, string _ishowdo, int _pagesize, string TablePrefix)
		{
			// _ishowdo is placed inside IN(...), so it is first checked with Text.IsNumberList.
			// When the check fails, UtilityHandler.Prompt is called with a message.
			if (!Text.IsNumberList(_ishowdo))
			{
				bbs.Handlers.UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
			}
			string sql = "";
			string t = TablePrefix + "album";
			string acc = t + ".id," + t + ".userid," + t + ".username," + t + ".albumtitle," + t + ".albumtype," + t + ".albumsubtype," + t + ".albumtext," + t + ".topimgid," + t + ".ishowdo," + t + ".accesspwd," + t + ".albumclass," + t + ".favcount," + t + ".photonum," + t + ".albumsize," + t + ".albummaxsize," + t + ".createdate AS createdt";
			string sql2000 = t + ".id," + t + ".userid," + t + ".username," + t + ".albumtitle," + t + ".albumtype," + t + ".albumsubtype," + t + ".albumtext," + t + ".topimgid," + t + ".ishowdo," + t + ".accesspwd," + t + ".albumclass," + t + ".favcount," + t + ".photonum," + t + ".albumsize," + t + ".albummaxsize,CONVERT(char," + t + ".createdate,120) AS createdt";
			switch (conn.Provider)
			{
				case DbProviderEnum.Access:
					// The Access statement qualifies topimgid with the album table name, while the
					// SQL Server statement uses the bare column.
					sql = "SELECT TOP " + _pagesize.ToString() + " " + acc + ",dai.imgfile,dai.zoomfile  FROM " + t + " INNER JOIN " + TablePrefix + "albumimg dai ON " + TablePrefix + "album.topimgid=dai.id WHERE ishowdo IN(" + _ishowdo + ") AND photonum > 0 " + _filter + " ORDER BY " + t + "." + _orderfilter + " DESC";
					break;
				case DbProviderEnum.SqlServer:
					sql = "SELECT TOP " + _pagesize.ToString() + " " + sql2000 + ",dai.imgfile,dai.zoomfile  FROM " + t + " INNER JOIN " + TablePrefix + "albumimg dai ON topimgid=dai.id WHERE ishowdo IN(" + _ishowdo + ") AND photonum > 0 " + _filter + " ORDER BY " + t + "." + _orderfilter + " DESC";
					break;
			}
			try
			{
				_AlbumArr = conn.GetDataTable(sql);
				return _AlbumArr.Rows.Count;
			}
			catch (Exception)
			{
				return 0;
			}
		}
		/// <summary>
		/// 重新构建交易服务商品数据的缓存文件。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		public static bool RebuildMerchandiseCacheFile(Galraria.Data.Connection conn, string TablePrefix)
		{
			if (conn == null) { throw new ArgumentNullException("conn"); }

			DataTable dt = null;
			XmlDocument xDoc = new XmlDocument();
			// The root IndexMerchandiseData receives NewlyMerchandises, HotCounter and CreditList.
			xDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\" ?><IndexMerchandiseData></IndexMerchandiseData>");

			//交易服务商品
			dt = conn.GetDataTable("SELECT TOP 10 counterid, id, procount, proname, proimg, prodesc, prooldprice AS PrePrice, pronowprice AS CurrentPrice FROM " + TablePrefix + "product ORDER BY prodate DESC");
			XmlElement xElem_1 = xDoc.CreateElement("NewlyMerchandises");
			XmlAttribute xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("CounterId");
					xAttr_1.Value = dt.Rows[i]["counterid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("MerchandiseId");
					xAttr_1.Value = dt.Rows[i]["id"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("MerchandiseName");
					xAttr_1.Value = dt.Rows[i]["proname"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("MerchandiseImage");
					xAttr_1.Value = dt.Rows[i]["proimg"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("MerchandiseDesc");
					xAttr_1.Value = dt.Rows[i]["prodesc"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PrePrice");
					xAttr_1.Value = dt.Rows[i]["PrePrice"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("CurrentPrice");
					xAttr_1.Value = dt.Rows[i]["CurrentPrice"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					// This Count on each Item holds procount. It is separate from the section's
					// Count, and the loader reads it into MerchandiseInfo._Count.
					xAttr_1 = xDoc.CreateAttribute("Count");
					xAttr_1.Value = dt.Rows[i]["procount"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			//交易榜
			if (conn.Provider == DbProviderEnum.Access)
			{
				// Not-deleted topics with class_label 3, highest reply count first, with the reply
				// count clamped to 0 or more.
				dt = conn.GetDataTable("SELECT TOP 10 topicid, IIF(child>=0, child, 0) AS PostNum, postuserid, postusername, title FROM " + TablePrefix + "topic WHERE class_label=3 AND isdelete=0 ORDER BY child DESC");
			}
			else
			{
				dt = conn.GetDataTable("SELECT TOP 10 topicid, (CASE WHEN child>=0 THEN child ELSE 0 END) AS PostNum, postuserid, postusername, title FROM " + TablePrefix + "topic WHERE class_label=3 AND isdelete=0 ORDER BY child DESC");
			}
			xElem_1 = xDoc.CreateElement("HotCounter");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("TopicId");
					xAttr_1.Value = dt.Rows[i]["topicid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostNum");
					xAttr_1.Value = dt.Rows[i]["PostNum"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("Title");
					xAttr_1.Value = dt.Rows[i]["title"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserId");
					xAttr_1.Value = dt.Rows[i]["postuserid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("PostUserName");
					xAttr_1.Value = dt.Rows[i]["postusername"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			//积分排行
			dt = conn.GetDataTable("SELECT TOP 10 userid, username, userpost, buycredit, sellcredit, (buycredit + sellcredit) as credit FROM " + TablePrefix + "user WHERE (buycredit + sellcredit)>0 ORDER BY (buycredit + sellcredit) DESC");
			xElem_1 = xDoc.CreateElement("CreditList");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dt.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dt.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserPost");
					xAttr_1.Value = dt.Rows[i]["userpost"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("BuyCredit");
					xAttr_1.Value = dt.Rows[i]["buycredit"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("SellCredit");
					xAttr_1.Value = dt.Rows[i]["sellcredit"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			// Overwrites the merchandise cache file; errors reach the caller.
			xDoc.Save(MerchandiseCacheFileMapPath);
			xDoc = null;
			return true;
		}

		/// <summary>
		/// 重新构建成员数据的缓存文件。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		public static bool RebuildMemberCacheFile(Galraria.Data.Connection conn, string TablePrefix)
		{
			if (conn == null) { throw new ArgumentNullException("conn"); }

			DataTable dt = null;
			XmlDocument xDoc = new XmlDocument();
			// The root IndexMemberData receives MostPostList, NewlyUserList and Administrators,
			// each with at most 10 users.
			xDoc.LoadXml("<?xml version=\"1.0\" encoding=\"gb2312\" ?><IndexMemberData></IndexMemberData>");

			//发帖排行
			dt = conn.GetDataTable("SELECT TOP 10 userid, username, userpost FROM " + TablePrefix + "user WHERE userpost>0 ORDER BY userpost DESC");
			XmlElement xElem_1 = xDoc.CreateElement("MostPostList");
			XmlAttribute xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dt.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dt.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserPost");
					xAttr_1.Value = dt.Rows[i]["userpost"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			//新进会员
			dt = conn.GetDataTable("SELECT TOP 10 userid, username, userpost FROM " + TablePrefix + "user ORDER BY joindate DESC");
			xElem_1 = xDoc.CreateElement("NewlyUserList");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dt.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dt.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserPost");
					xAttr_1.Value = dt.Rows[i]["userpost"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);

			//管理团队
			dt = conn.GetDataTable("SELECT TOP 10 userid, username, userpost FROM " + TablePrefix + "user WHERE usergroupid BETWEEN 1 AND 3 ORDER BY joindate DESC");
			xElem_1 = xDoc.CreateElement("Administrators");
			xAttr_1 = xDoc.CreateAttribute("Count");
			xAttr_1.Value = dt != null ? dt.Rows.Count.ToString() : "0";
			xElem_1.Attributes.Append(xAttr_1);
			xDoc.DocumentElement.AppendChild(xElem_1);

			if (dt != null && dt.Rows.Count > 0)
			{
				for (int i = 0; i < dt.Rows.Count; i++)
				{
					XmlElement xElem_2 = xDoc.CreateElement("Item");
					xAttr_1 = xDoc.CreateAttribute("UserId");
					xAttr_1.Value = dt.Rows[i]["userid"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserName");
					xAttr_1.Value = dt.Rows[i]["username"].ToString();
					xElem_2.Attributes.Append(xAttr_1);
					xAttr_1 = xDoc.CreateAttribute("UserPost");
					xAttr_1.Value = dt.Rows[i]["userpost"].ToString();
					xElem_2.Attributes.Append(xAttr_1);

					xElem_1.AppendChild(xElem_2);
				}
			}
			xDoc.DocumentElement.AppendChild(xElem_1);
			xDoc.Save(MemberCacheFileMapPath);
			xDoc = null;
			return true;
		}

		/// <summary>
		/// 刷新全部数据缓存。
		/// </summary>
		/// <param name="conn">数据库链接</param>
		public static bool RebuildAllCacheFile(Galraria.Data.Connection conn, string TablePrefix)
		{
			// Rebuilds the five cache files in this order. An exception in one stops the rest, and
			// files already saved stay as they are. statistic.xml and friendlink.xml are not
			// touched. Returns true only if every rebuild finished.
			RebuildBbsCacheFile(conn, TablePrefix);
			RebuildCircleCacheFile(conn, TablePrefix);
			RebuildAlbumCacheFile(conn, TablePrefix);
			RebuildMerchandiseCacheFile(conn, TablePrefix);
			RebuildMemberCacheFile(conn, TablePrefix);
			return true;
		}

		/// <summary>
		/// Rebuilds the home page announcement cache through ForumCaching and then one announcement
		/// cache per board in the board jump list. When that list is null, only the home page file
		/// is rebuilt.
		/// </summary>
		public static void RebuildAnnouncementsFile(Galraria.Data.Connection conn)
		{
			Entity.ForumCaching.RebuildIndexAnnouncementCacheFile(conn);
			BoardJumpList jlbl = Entity.ForumCaching.GetBoardJumpList();
			if (jlbl != null)
			{
				foreach (BoardJumpList.BoardInfo bi in jlbl)
				{
					Entity.ForumCaching.RebuildAnnouncementCacheFile(conn, bi.BoardId);
				}
			}
		}
		#endregion

		#region Init Methods

		/// <summary>
		/// 匹配初始化首页模块列表的数据操作。
		/// </summary>
		private void Initialize()
		{
			// A single pass in list order. A name listed twice runs its loader twice, and the
			// later run replaces the arrays.
			for (int i = 0; i < this._ModuleList.Length; i++)
			{
				// Null or empty entries come from config Items with empty text and are skipped.
				if (this._ModuleList[i] == null || this._ModuleList[i].Length == 0) { continue; }
				switch (this._ModuleList[i])
				{
					case "index_board_list":
						this.index_board_list(); break;
					case "index_stats_info":
						this.index_stats_info(); break;
					case "index_circle_data":
						this.index_circle_data(); break;
					case "index_bbs_data":
						this.index_bbs_data(); break;
					case "index_friendlinks_onlineuser":
						this.index_friendlinks_onlineuser(); break;
					case "index_albumphoto_module":
						this.index_albumphoto_module(); break;
					case "index_merchandise_module":
						this.index_merchandise_module(); break;
					case "index_member_module":
						this.index_member_module(); break;
				}
			}
		}

		/// <summary>
		/// Loads the forum counters from statistic.xml into _ForumStatsInfo. It also records a new
		/// daily post maximum and resets daily counts when the stored date is not today.
		/// </summary>
		private void index_stats_info()
		{
			// Defaults to now, so a file without a Today element never triggers the day rollover
			// below.
			DateTime today = DateTime.Now;
			XmlTextReader reader = null;
			// There is no catch. A missing or malformed statistic.xml, or an unparsable number or
			// date, escapes Initialize and CreateInstance.
			try
			{
				reader = new XmlTextReader(StatisticCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();
				// Cleared before reading, so values absent from the file read as zero or null.
				_ForumStatsInfo = default(ForumStatisticInfo);
				string v = string.Empty;
				while (reader.Read())
				{
					// The file is flat: each depth-1 element holds one named value. Names not
					// listed in the switch are ignored.
					if (reader.Depth == 1 && reader.IsStartElement())
					{
						v = reader.ReadString();
						if (v == null) { v = string.Empty; }
						switch (reader.Name)
						{
							case "NewUserName":
								_ForumStatsInfo._NewMember = v;
								break;
							case "Users":
								// uint.Parse rejects negatives, so empty text or text starting
								// with '-' becomes 0. For example, "-3" gives 0 and "42" gives 42.
								_ForumStatsInfo._UserNum = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "Topics":
								_ForumStatsInfo._TopicNum = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "Replies":
								_ForumStatsInfo._Replies = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "TodayTopics":
								_ForumStatsInfo._TodayTopics = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "YestodayTopics":
								_ForumStatsInfo._YestodayTopics = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "MaxOnlines":
								_ForumStatsInfo._MaxOnlines = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "MaxOnlineTime":
								// An empty value is taken as the current time.
								if (v == null || v.Length == 0)
									_ForumStatsInfo._MaxOnlineTime = DateTime.Now;
								else
									_ForumStatsInfo._MaxOnlineTime = DateTime.Parse(v);
								break;
							case "MaxPost":
								_ForumStatsInfo._MaxPost = (v.Length == 0 || '-' == v[0]) ? 0 : uint.Parse(v);
								break;
							case "Today":
								// The date the stored counters belong to. It is compared with the
								// current date below.
								today = DateTime.Parse(v);
								break;
						}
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
			// Records a new daily maximum. For example, with TodayTopics 120 and MaxPost 95,
			// MaxPost becomes 120 and "120" is written back through StatisticHandler.SetValue.
			if (_ForumStatsInfo._TodayTopics > _ForumStatsInfo._MaxPost)
			{
				_ForumStatsInfo._MaxPost = _ForumStatsInfo._TodayTopics;
				Galraria.bbs.Handlers.StatisticHandler.SetValue("MaxPost", _ForumStatsInfo._TodayTopics.ToString());
			}
			// Dates are compared as short date strings in the current culture. Because instances
			// are cached, this check runs only when a new instance is built.
			if (today.ToShortDateString() != DateTime.Now.ToShortDateString())
			{
				if (_Conn.Provider == DbProviderEnum.Access)
				{
					// Both dialects reset todaynum to 0 for boards whose last topic date is not
					// today and keep it for the others. Access uses FORMAT, and SQL Server uses
					// CONVERT with style 10.
					_Conn.Execute("update " + Fetch.TablePrefix + "board set todaynum = IIF(FORMAT(lasttopictime, 'yyyy-mm-dd')<>FORMAT(Now(), 'yyyy-mm-dd'), 0, todaynum)");
				}
				else
				{
					_Conn.Execute("update " + Fetch.TablePrefix + "board set todaynum = (CASE WHEN CONVERT(char(10), lasttopictime, 10) <> CONVERT(char(10),  GETDATE(), 10) THEN 0 ELSE todaynum END)");
				}
				// Only the in-memory count is cleared; statistic.xml is not written here.
				_ForumStatsInfo._TodayTopics = 0;
				new Galraria.bbs.Entity.group().UpdateGroupData(_Conn);
			}
		}

		private void index_board_list()
		{
			// Loads only the entry for this helper's board, passing a one-element id array.
			this._BoardList = Entity.ForumCaching.GetBoardListArrayById(this._Conn, new uint[] { this._BoardId });
		}

		/// <summary>
		/// 获取系统设计者引用的 Circle 信息。
		/// </summary>
		private void index_circle_data()
		{
			// When the CircleSwitch setting is off, all three lists are empty and no file is read.
			if (!this.CircleSwitch)//直接跳出圈子判断
			{
				_HotCircle = _NewlyCircle = _MostMemberCircle = new CircleInfo[0];
				return;
			}
			// A missing cache file also gives three empty lists instead of an exception.
			if (!File.Exists(CircleCacheFileMapPath))
			{
				_HotCircle = _NewlyCircle = _MostMemberCircle = new CircleInfo[0];
				return;
			}
			XmlTextReader reader = null;
			int i = 0, len = 0;
			CircleInfo[] circle = null;
			CircleInfo ci;
			try
			{
				reader = new XmlTextReader(CircleCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();

				// A streaming walk. circle points at the current section's array, i is its next
				// free slot and len is its Count. A section's start tag allocates Count slots, and
				// its end tag clears circle, so Items outside a known section are ignored.
				for (; reader.Read(); )
				{
					if (reader.Depth == 1 && reader.IsStartElement())
					{
						if ("HotCircleList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							// With Count 0 the field stays null and circle is not set, so the
							// matching getter returns an empty array.
							if (len > 0)
							{
								_HotCircle = new CircleInfo[len];
								circle = _HotCircle;
							}
						}
						else if ("NewlyCircleList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_NewlyCircle = new CircleInfo[len];
								circle = _NewlyCircle;
							}
						}
						else if ("MostMemberCircleList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_MostMemberCircle = new CircleInfo[len];
								circle = _MostMemberCircle;
							}
						}
					}
					else if (reader.Depth == 1 && reader.NodeType == XmlNodeType.EndElement)
					{
						if ("HotCircleList" == reader.Name)
						{
							circle = null;
							i = len = 0;
						}
						else if ("NewlyCircleList" == reader.Name)
						{
							circle = null;
							i = len = 0;
						}
						else if ("MostMemberCircleList" == reader.Name)
						{
							circle = null;
							i = len = 0;
						}
					}
					else if (circle != null && reader.Depth == 2 && reader.IsStartElement() && "Item" == reader.Name)
					{
						ci = new CircleInfo();
						ci._UserNum = uint.Parse(reader.GetAttribute("UserNum"));
						ci._GroupId = uint.Parse(reader.GetAttribute("GroupId"));
						ci._PostNum = uint.Parse(reader.GetAttribute("PostNum"));
						ci._GroupName = reader.GetAttribute("GroupName");
						ci._Admin = reader.GetAttribute("Admin");
						ci._CircleLogo = reader.GetAttribute("CircleLogo");
						// Reads the element's text, which RebuildCircleCacheFile fills with
						// GroupInfo.
						ci._Description = reader.ReadString();
						circle[i++] = ci;
					}
				}
			}
			finally
			{
				// There is no catch, so parse errors escape after the reader is closed.
				if (reader != null)
				{
					reader.Close();
					reader = null;
				}
			}
		}

		private void index_bbs_data()
		{
			// A missing file gives three empty topic lists.
			if (!File.Exists(BbsCacheFileMapPath))
			{
				_HotBbs = _NewlyBbs = _RecommendBbs = new BbsInfo[0];
				return;
			}

			XmlTextReader reader = null;
			int i = 0, len = 0;
			BbsInfo[] bbs = null;
			BbsInfo bi;
			try
			{
				reader = new XmlTextReader(BbsCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();

				// Uses the same section and cursor walk as index_circle_data. Start tags allocate
				// Count slots, end tags clear bbs, and Items fill bbs[i++].
				for (; reader.Read(); )
				{
					if (reader.Depth == 1 && reader.IsStartElement())
					{
						if ("HotBbsList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_HotBbs = new BbsInfo[len];
								bbs = _HotBbs;
							}
						}
						else if ("NewlyBbsList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_NewlyBbs = new BbsInfo[len];
								bbs = _NewlyBbs;
							}
						}
						else if ("RecommendBbsList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_RecommendBbs = new BbsInfo[len];
								bbs = _RecommendBbs;
							}
						}
					}
					else if (reader.Depth == 1 && reader.NodeType == XmlNodeType.EndElement)
					{
						if ("HotBbsList" == reader.Name)
						{
							bbs = null;
							i = len = 0;
						}
						else if ("NewlyBbsList" == reader.Name)
						{
							bbs = null;
							i = len = 0;
						}
						else if ("RecommendBbsList" == reader.Name)
						{
							bbs = null;
							i = len = 0;
						}
					}
					else if (bbs != null && reader.Depth == 2 && reader.IsStartElement() && "Item" == reader.Name)
					{
						bi = new BbsInfo();
						bi._TopicId = uint.Parse(reader.GetAttribute("TopicId"));
						bi._PostNum = uint.Parse(reader.GetAttribute("PostNum"));
						bi._Title = reader.GetAttribute("Title");
						bbs[i++] = bi;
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
		}

		/// <summary>
		/// 获取友情连接。
		/// </summary>
		private void index_friendlinks_onlineuser()
		{
			// The parsed array is cached under this key and shared by every instance.
			const string friendLinkCacheKey = "IndexFriendLinks";
			Object obj = Entity.ForumCaching.Get(friendLinkCacheKey);
			if (obj != null && obj is FriendLinkInfo[])
			{
				_FriendLinks = obj as FriendLinkInfo[];
				// A new instance's logo counter starts at zero, so a cache hit counts the logos
				// again.
				foreach (FriendLinkInfo f in _FriendLinks)
				{
					if (f != null && f._Logo != null && f._Logo.Length > 0) { this._FriendLink_Logo_Count++; }
				}
				return;
			}

			XmlTextReader reader = null;
			FriendLinkInfo[] fLinks = null;
			int i = 0;
			try
			{
				// There is no existence check or catch, so a missing or malformed friendlink.xml
				// throws out of Initialize.
				reader = new XmlTextReader(FriendLinksCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();
	
				// The initial capacity is 10, and it grows by 5 when full.
				fLinks = new FriendLinkInfo[10];

				// Child values are kept in these locals until the item's end tag, where they are
				// copied into a new FriendLinkInfo.
				UInt32 _SortId = 0, _Width = 0, _Height = 0;
				bool InItem = false;
				string _Title = null, _Url = null, _Logo = null;
				for (; reader.Read(); )
				{
					// A depth-1 item start tag begins collecting; depth-2 children are read only
					// while InItem is true.
					if (reader.Depth == 1 && reader.IsStartElement() && "item" == reader.Name) { InItem = true; }//开始读
					else if (InItem && reader.Depth == 2 && reader.IsStartElement())
					{
						switch (reader.Name)
						{
							// sortid, width and height go through uint.Parse, so empty, negative
							// or non-numeric text throws.
							case "sortid":
								_SortId = uint.Parse(reader.ReadString());
								break;
							case "text":
								_Title = reader.ReadString();
								break;
							case "url":
								_Url = reader.ReadString();
								break;
							case "logo":
								_Logo = reader.ReadString();
								break;
							case "width":
								_Width = uint.Parse(reader.ReadString());
								break;
							case "height":
								_Height = uint.Parse(reader.ReadString());
								break;
						}
					}
					else if (InItem && reader.Depth == 1 && reader.NodeType == XmlNodeType.EndElement && "item" == reader.Name)
					{
						// Grows when full. For example, 12 items grow the array from 10 to 15 at
						// the 11th item and are trimmed to 12 below.
						if (i == fLinks.Length)
						{
							FriendLinkInfo[] fL = new FriendLinkInfo[i + 5];
							Array.Copy(fLinks, 0, fL, 0, i);
							fLinks = fL;
							fL = null;
						}
						FriendLinkInfo flInfo = new FriendLinkInfo();
						flInfo._SortId = _SortId;
						flInfo._Title = _Title;
						flInfo._Url = _Url;
						flInfo._Logo = _Logo;
						flInfo._Width = _Width;
						flInfo._Height = _Height;

						if (_Logo != null && _Logo.Length > 0) { this._FriendLink_Logo_Count++; }
						fLinks[i++] = flInfo;
						InItem = false;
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
			// Zero items give an empty array, which is still cached. An array that is exactly full
			// is used as is.
			if (i == 0)
			{
				this._FriendLinks = new FriendLinkInfo[0];
			}
			else if (i == fLinks.Length)
			{
				this._FriendLinks = fLinks;
			}
			else
			{
				this._FriendLinks = new FriendLinkInfo[i];
				Array.Copy(fLinks, 0, this._FriendLinks, 0, i);
				fLinks = null;
			}
			// Sorts by SortId in ascending order. Array.Sort is not stable, so links with equal
			// SortId keep no set order.
			Array.Sort(this._FriendLinks, new SortFriendLinks());
			// The cache entry depends on friendlink.xml, so editing the file evicts it. A time 15
			// seconds ahead is also passed to ForumCaching.Insert.
			Galraria.bbs.Entity.ForumCaching.Insert(friendLinkCacheKey, this._FriendLinks, new CacheDependency(FriendLinksCacheFileMapPath), DateTime.Now.AddSeconds(15));
		}

		private void index_albumphoto_module()
		{
			// A missing file gives all five photo and album lists empty.
			if (!File.Exists(AlbumCacheFileMapPath))
			{
				_RecommendPhotos = _HotPhotos = _NewlyPhotos = new AlbumPhotoInfo[0];
				_RecommendAlbums = _NewlyAlbums = new AlbumInfo[0];
				return;
			}

			XmlTextReader reader = null;
			int i = 0, len = 0;
			// i is a section code: 1 NewlyPhotos, 2 HotPhotos, 3 RecommendPhotos, 4 NewlyAlbum, 5
			// RecommendAlbums, and 0 outside any section. Each t_ counter is its own section's
			// next slot and is never reset, so each section name should appear only once.
			sbyte t_0 = 0, t_1 = 0, t_2 = 0,t_3 = 0,t_4 = 0;
			AlbumPhotoInfo api;
			AlbumInfo ai;
			try
			{
				reader = new XmlTextReader(AlbumCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();

				for (; reader.Read(); )
				{
					if (reader.Depth == 1 && reader.IsStartElement())
					{
						if ("NewlyPhotos" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_NewlyPhotos = new AlbumPhotoInfo[len];
							}
							// The code is set even when Count is 0, because a section with Count 0
							// has no Items to store.
							i = 1;
						}
						else if ("HotPhotos" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_HotPhotos = new AlbumPhotoInfo[len];
							}
							i = 2;
						}
						else if ("RecommendPhotos" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_RecommendPhotos = new AlbumPhotoInfo[len];
							}
							i = 3;
						}
						else if ("NewlyAlbum" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_NewlyAlbums = new AlbumInfo[len];
							}
							i = 4;
						}
						else if ("RecommendAlbums" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_RecommendAlbums = new AlbumInfo[len];
							}
							i = 5;
						}
					}
					else if (reader.Depth == 1 && reader.NodeType == XmlNodeType.EndElement)
					{
						// Any depth-1 end tag closes the current section, so Items outside a
						// section are ignored.
						i = 0;
						len = 0;
					}
					else if (i > 0 && reader.Depth == 2 && reader.IsStartElement() && "Item" == reader.Name)
					{
						// Codes 1 to 3 hold photo Items and codes 4 to 5 hold album Items; each
						// kind has its own attribute set.
						if (i >= 1 && i <= 3)
						{
							api = new AlbumPhotoInfo();
							api._UserId = uint.Parse(reader.GetAttribute("UserId"));
							api._AlbumId = uint.Parse(reader.GetAttribute("AlbumId"));
							api._PhotoId = uint.Parse(reader.GetAttribute("PhotoId"));
							api._UserName = reader.GetAttribute("UserName");
							api._Title = reader.GetAttribute("Title");
							api._ZoomFile = reader.GetAttribute("ZoomFile");
							api._ClickCount = uint.Parse(reader.GetAttribute("ClickCount"));
							api._BbsCount = uint.Parse(reader.GetAttribute("BbsCount"));

							if (1 == i) { _NewlyPhotos[t_0++] = api; }
							else if (2 == i) { _HotPhotos[t_1++] = api; }
							else if (3 == i) { _RecommendPhotos[t_2++] = api; }

						}
						else
						{
							ai = new AlbumInfo();
							ai._UserId = uint.Parse(reader.GetAttribute("UserId"));
							ai._AlbumId = uint.Parse(reader.GetAttribute("AlbumId"));
							ai._UserName = reader.GetAttribute("UserName");
							// Parsed with the current culture. RebuildAlbumCacheFile writes this
							// value already trimmed.
							ai._CreationDate = DateTime.Parse(reader.GetAttribute("CreationDate"));
							ai._TopZoomFile = reader.GetAttribute("TopZoomFile");
							ai._Title = reader.GetAttribute("Title");
							// ushort.Parse throws for a photo count above 65535 or a negative one.
							ai._PhotoCount = ushort.Parse(reader.GetAttribute("PhotoCount"));
							ai._FavCount = uint.Parse(reader.GetAttribute("FavCount"));

							if (4 == i) { _NewlyAlbums[t_3++] = ai; }
							else if (5 == i) { _RecommendAlbums[t_4++] = ai; }
						}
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
		}

		/// <summary>
		/// 获取交易服务商品列表。
		/// </summary>
		private void index_merchandise_module()
		{
			// A missing file gives empty merchandise, hot counter and credit lists.
			if (!File.Exists(MerchandiseCacheFileMapPath))
			{
				this._NewlyMerchandises = new MerchandiseInfo[0];
				this._HotCounter = new BbsInfo[0];
				_CreditList = new CreditInfo[0];
				return;
			}

			XmlTextReader reader = null;
			int i = 0, len = 0;
			sbyte t_0 = 0, t_1 = 0, t_2 = 0;
			MerchandiseInfo mi;
			BbsInfo bi;
			CreditInfo ci;
			try
			{
				reader = new XmlTextReader(MerchandiseCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();

				for (; reader.Read(); )
				{
					// Same coded walk as index_albumphoto_module: 1 NewlyMerchandises, 2
					// HotCounter, 3 CreditList, each with its own t_ slot counter.
					if (reader.Depth == 1 && reader.IsStartElement())
					{
						if ("NewlyMerchandises" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0) { this._NewlyMerchandises = new MerchandiseInfo[len]; }
							i = 1;
						}
						else if ("HotCounter" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0) { this._HotCounter = new BbsInfo[len]; }
							i = 2;
						}
						else if ("CreditList" == reader.Name)
						{
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0) { this._CreditList = new CreditInfo[len]; }
							i = 3;
						}
					}
					else if (reader.Depth == 1 && reader.NodeType == XmlNodeType.EndElement)
					{
						i = 0;
						len = 0;
					}
					else if (i > 0 && reader.Depth == 2 && reader.IsStartElement() && "Item" == reader.Name)
					{
						if (1 == i)
						{
							mi = new MerchandiseInfo();
							mi._Id = uint.Parse(reader.GetAttribute("MerchandiseId"));
							mi._Name = reader.GetAttribute("MerchandiseName");
							// Prices, counts and credits use int.Parse, so negative values are
							// accepted; ids use uint.Parse and reject them.
							mi._CurrentPrice = int.Parse(reader.GetAttribute("CurrentPrice"));
							mi._Description = reader.GetAttribute("MerchandiseDesc");
							mi._Img = reader.GetAttribute("MerchandiseImage");
							mi._PrePrice = int.Parse(reader.GetAttribute("PrePrice"));
							mi._CounterId = uint.Parse(reader.GetAttribute("CounterId"));
							// This is the item's own Count attribute (procount), not its section's
							// Count.
							mi._Count = int.Parse(reader.GetAttribute("Count"));

							this._NewlyMerchandises[t_0++] = mi;
						}
						else if (2 == i)
						{
							bi = new BbsInfo();
							bi._PostNum = uint.Parse(reader.GetAttribute("PostNum"));
							bi._Title = reader.GetAttribute("Title");
							bi._TopicId = uint.Parse(reader.GetAttribute("TopicId"));

							this._HotCounter[t_1++] = bi;
						}
						else if (3 == i)
						{
							ci = new CreditInfo();
							ci._UserId = uint.Parse(reader.GetAttribute("UserId"));
							ci._UserName = reader.GetAttribute("UserName");
							ci._UserPost = uint.Parse(reader.GetAttribute("UserPost"));
							ci._BuyCredit = int.Parse(reader.GetAttribute("BuyCredit"));
							ci._SellCredit = int.Parse(reader.GetAttribute("SellCredit"));

							this._CreditList[t_2++] = ci;
						}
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
		}

		/// <summary>
		/// 获取成员列表。
		/// </summary>
		private void index_member_module()
		{
			// A missing file gives three empty member lists.
			if (!File.Exists(MemberCacheFileMapPath))
			{
				_MostPostMembers = _NewlyMembers = _Administrators = new MemberInfo[0];
				return;
			}

			XmlTextReader reader = null;
			int i = 0, len = 0;
			MemberInfo[] member = null;
			MemberInfo mi;
			try
			{
				reader = new XmlTextReader(MemberCacheFileMapPath);
				reader.WhitespaceHandling = WhitespaceHandling.Significant;
				reader.MoveToContent();

				// Same section and cursor walk as index_circle_data. Every Item needs numeric
				// UserId and UserPost, and Count must not be smaller than the Item count.
				for (; reader.Read(); )
				{
					if (reader.Depth == 1 && reader.IsStartElement())
					{
						if ("MostPostList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_MostPostMembers = new MemberInfo[len];
								member = _MostPostMembers;
							}
						}
						else if ("NewlyUserList" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_NewlyMembers = new MemberInfo[len];
								member = _NewlyMembers;
							}
						}
						else if ("Administrators" == reader.Name)
						{
							i = 0;
							len = int.Parse(reader.GetAttribute("Count"));
							if (len > 0)
							{
								_Administrators = new MemberInfo[len];
								member = _Administrators;
							}
						}
					}
					else if (reader.Depth == 1 && reader.NodeType == XmlNodeType.EndElement)
					{
						if ("MostPostList" == reader.Name)
						{
							member = null;
							i = len = 0;
						}
						else if ("NewlyUserList" == reader.Name)
						{
							member = null;
							i = len = 0;
						}
						else if ("Administrators" == reader.Name)
						{
							member = null;
							i = len = 0;
						}
					}
					else if (member != null && reader.Depth == 2 && reader.IsStartElement() && "Item" == reader.Name)
					{
						mi = new MemberInfo();
						mi._UserId = uint.Parse(reader.GetAttribute("UserId"));
						mi._UserPost = uint.Parse(reader.GetAttribute("UserPost"));
						mi._UserName = reader.GetAttribute("UserName");
						member[i++] = mi;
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
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Each getter in this group works the same way. A null field is replaced by a stored empty
		/// array, which is returned; an empty array is returned directly. Otherwise the getter
		/// returns a new array holding the same element objects, so a caller that reorders or
		/// replaces entries cannot change the instance shared through ForumCaching.
		/// </summary>
		public BoardList[] GetBoardList()
		{
			if (this._BoardList == null)
			{
				this._BoardList = new BoardList[0];
				return this._BoardList;
			}
			if (this._BoardList.Length == 0) { return this._BoardList; }

			BoardList[] boards = new BoardList[this._BoardList.Length];
			Array.Copy(this._BoardList, 0, boards, 0, boards.Length);
			return boards;
		}

		/// <summary>
		/// Circle lists, hot topics and the other lists below follow the same null, empty and copy
		/// rules as GetBoardList.
		/// </summary>
		public CircleInfo[] GetHotCircleList()
		{
			if (this._HotCircle == null)
			{
				this._HotCircle = new CircleInfo[0];
				return this._HotCircle;
			}
			if (this._HotCircle.Length == 0) { return this._HotCircle; }

			CircleInfo[] circle = new CircleInfo[this._HotCircle.Length];
			Array.Copy(this._HotCircle, 0, circle, 0, circle.Length);
			return circle;
		}

		public CircleInfo[] GetNewlyCircleList()
		{
			if (this._NewlyCircle == null)
			{
				this._NewlyCircle = new CircleInfo[0];
				return this._NewlyCircle;
			}
			if (this._NewlyCircle.Length == 0) { return this._NewlyCircle; }

			CircleInfo[] circle = new CircleInfo[this._NewlyCircle.Length];
			Array.Copy(this._NewlyCircle, 0, circle, 0, circle.Length);
			return circle;
		}

		public CircleInfo[] GetMostMemberCircleList()
		{
			if (this._MostMemberCircle == null)
			{
				this._MostMemberCircle = new CircleInfo[0];
				return this._MostMemberCircle;
			}
			if (this._MostMemberCircle.Length == 0) { return this._MostMemberCircle; }

			CircleInfo[] circle = new CircleInfo[this._MostMemberCircle.Length];
			Array.Copy(this._MostMemberCircle, 0, circle, 0, circle.Length);
			return circle;
		}

		public BbsInfo[] GetHotBbs()
		{
			if (this._HotBbs == null)
			{
				this._HotBbs = new BbsInfo[0];
				return this._HotBbs;
			}
			if (this._HotBbs.Length == 0) { return this._HotBbs; }

			BbsInfo[] bbs = new BbsInfo[this._HotBbs.Length];
			Array.Copy(this._HotBbs, 0, bbs, 0, bbs.Length);
			return bbs;
		}

		public BbsInfo[] GetNewlyBbs()
		{
			if (this._NewlyBbs == null)
			{
				this._NewlyBbs = new BbsInfo[0];
				return this._NewlyBbs;
			}
			if (this._NewlyBbs.Length == 0) { return this._NewlyBbs; }

			BbsInfo[] bbs = new BbsInfo[this._NewlyBbs.Length];
			Array.Copy(this._NewlyBbs, 0, bbs, 0, bbs.Length);
			return bbs;
		}

		public BbsInfo[] GetRecommendBbs()
		{
			if (this._RecommendBbs == null)
			{
				this._RecommendBbs = new BbsInfo[0];
				return this._RecommendBbs;
			}
			if (this._RecommendBbs.Length == 0) { return this._RecommendBbs; }

			BbsInfo[] bbs = new BbsInfo[this._RecommendBbs.Length];
			Array.Copy(this._RecommendBbs, 0, bbs, 0, bbs.Length);
			return bbs;
		}

		public FriendLinkInfo[] GetFriendLinks()
		{
			if (this._FriendLinks == null)
			{
				this._FriendLinks = new FriendLinkInfo[0];
				return this._FriendLinks;
			}
			if (this._FriendLinks.Length == 0) { return this._FriendLinks; }
			FriendLinkInfo[] fs = new FriendLinkInfo[this._FriendLinks.Length];
			Array.Copy(this._FriendLinks, 0, fs, 0, fs.Length);
			return fs;
		}

		public AlbumPhotoInfo[] GetNewlyPhotos()
		{
			if (this._NewlyPhotos == null)
			{
				this._NewlyPhotos = new AlbumPhotoInfo[0];
				return this._NewlyPhotos;
			}
			if (this._NewlyPhotos.Length == 0) { return this._NewlyPhotos; }

			AlbumPhotoInfo[] api = new AlbumPhotoInfo[this._NewlyPhotos.Length];
			Array.Copy(this._NewlyPhotos, 0, api, 0, api.Length);
			return api;
		}

		public AlbumPhotoInfo[] GetHotPhotos()
		{
			if (this._HotPhotos == null)
			{
				this._HotPhotos = new AlbumPhotoInfo[0];
				return this._HotPhotos;
			}
			if (this._HotPhotos.Length == 0) { return this._HotPhotos; }

			AlbumPhotoInfo[] api = new AlbumPhotoInfo[this._HotPhotos.Length];
			Array.Copy(this._HotPhotos, 0, api, 0, api.Length);
			return api;
		}

		public AlbumPhotoInfo[] GetRecommendPhotos()
		{
			if (this._RecommendPhotos == null)
			{
				this._RecommendPhotos = new AlbumPhotoInfo[0];
				return this._RecommendPhotos;
			}
			if (this._RecommendPhotos.Length == 0) { return this._RecommendPhotos; }

			AlbumPhotoInfo[] api = new AlbumPhotoInfo[this._RecommendPhotos.Length];
			Array.Copy(this._RecommendPhotos, 0, api, 0, api.Length);
			return api;
		}

		public AlbumInfo[] GetNewlyAlbums()
		{
			if (this._NewlyAlbums == null)
			{
				this._NewlyAlbums = new AlbumInfo[0];
				return this._NewlyAlbums;
			}
			if (this._NewlyAlbums.Length == 0) { return this._NewlyAlbums; }

			AlbumInfo[] ai = new AlbumInfo[this._NewlyAlbums.Length];
			Array.Copy(this._NewlyAlbums, 0, ai, 0, ai.Length);
			return ai;
		}

		public AlbumInfo[] GetRecommendAlbums()
		{
			if (this._RecommendAlbums == null)
			{
				this._RecommendAlbums = new AlbumInfo[0];
				return this._RecommendAlbums;
			}
			if (this._RecommendAlbums.Length == 0) { return this._RecommendAlbums; }

			AlbumInfo[] ai = new AlbumInfo[this._RecommendAlbums.Length];
			Array.Copy(this._RecommendAlbums, 0, ai, 0, ai.Length);
			return ai;
		}

		public MemberInfo[] GetMostPostMembers()
		{
			if (this._MostPostMembers == null)
			{
				this._MostPostMembers = new MemberInfo[0];
				return this._MostPostMembers;
			}
			if (this._MostPostMembers.Length == 0) { return this._MostPostMembers; }

			MemberInfo[] mi = new MemberInfo[this._MostPostMembers.Length];
			Array.Copy(this._MostPostMembers, 0, mi, 0, mi.Length);
			return mi;
		}

		public MemberInfo[] GetNewlyMembers()
		{
			if (this._NewlyMembers == null)
			{
				this._NewlyMembers = new MemberInfo[0];
				return this._NewlyMembers;
			}
			if (this._NewlyMembers.Length == 0) { return this._NewlyMembers; }

			MemberInfo[] mi = new MemberInfo[this._NewlyMembers.Length];
			Array.Copy(this._NewlyMembers, 0, mi, 0, mi.Length);
			return mi;
		}

		public MemberInfo[] GetAdministrators()
		{
			if (this._Administrators == null)
			{
				this._Administrators = new MemberInfo[0];
				return this._Administrators;
			}
			if (this._Administrators.Length == 0) { return this._Administrators; }

			MemberInfo[] mi = new MemberInfo[this._Administrators.Length];
			Array.Copy(this._Administrators, 0, mi, 0, mi.Length);
			return mi;
		}

		public MerchandiseInfo[] GetNewlyMerchandises()
		{
			if (this._NewlyMerchandises == null)
			{
				this._NewlyMerchandises = new MerchandiseInfo[0];
				return this._NewlyMerchandises;
			}
			if (this._NewlyMerchandises.Length == 0) { return this._NewlyMerchandises; }

			MerchandiseInfo[] mi = new MerchandiseInfo[this._NewlyMerchandises.Length];
			Array.Copy(this._NewlyMerchandises, 0, mi, 0, mi.Length);
			return mi;
		}

		public BbsInfo[] GetHotCounters()
		{
			if (this._HotCounter == null)
			{
				this._HotCounter = new BbsInfo[0];
				return this._HotCounter;
			}
			if (this._HotCounter.Length == 0) { return this._HotCounter; }

			BbsInfo[] bi = new BbsInfo[this._HotCounter.Length];
			Array.Copy(this._HotCounter, 0, bi, 0, bi.Length);
			return bi;
		}

		public CreditInfo[] GetCreditList()
		{
			if (this._CreditList == null)
			{
				this._CreditList = new CreditInfo[0];
				return this._CreditList;
			}
			if (this._CreditList.Length == 0) { return this._CreditList; }

			CreditInfo[] ci = new CreditInfo[this._CreditList.Length];
			Array.Copy(this._CreditList, 0, ci, 0, ci.Length);
			return ci;
		}

		#endregion

		#region Properties

		/// <summary>
		/// The struct is returned by value, so callers get a copy of the counters.
		/// </summary>
		public ForumStatisticInfo ForumStatsInfo
		{
			get
			{
				return _ForumStatsInfo;
			}
		}

		/// <summary>
		/// Returns 0 until the friend links are loaded.
		/// </summary>
		public int FriendLinksCount
		{
			get
			{
				if (this._FriendLinks == null) { return 0; }
				return this._FriendLinks.Length;
			}
		}

		public int FriendLinksLogoCount
		{
			get { return _FriendLink_Logo_Count; }
		}

		/// <summary>
		/// Loaded on first access from ForumCaching and kept on the instance. If the lookup returns
		/// null, it is tried again on the next access.
		/// </summary>
		public AnnouncementInfo[] AnnouncementInfo
		{
			get
			{
				if (_AnnouncementInfo == null)
				{
					_AnnouncementInfo = Entity.ForumCaching.GetIndexPageAnnouncementInfoArray();
				}
				return _AnnouncementInfo;
			}
		}

		/// <summary>
		/// Each of these counts is the length of the array sized from its section's Count, or 0
		/// when there is no array.
		/// </summary>
		public int NewlyPhotosCount
		{
			get
			{
				if (_NewlyPhotos == null) { return 0; }
				return _NewlyPhotos.Length;
			}
		}

		public int HotPhotosCount
		{
			get
			{
				if (_HotPhotos == null) { return 0; }
				return _HotPhotos.Length;
			}
		}

		public int NewlyAlbumsCount
		{
			get
			{
				if (_NewlyAlbums == null) { return 0; }
				return _NewlyAlbums.Length;
			}
		}

		/// <summary>
		/// Case-insensitive match against "true". A missing setting compares unequal, so circles
		/// are off by default.
		/// </summary>
		public bool CircleSwitch
		{
			get
			{
				return 0 == String.Compare("true", Galraria.Utils.Config.Settings["CircleSwitch"], true);
			}
		}

		#endregion

		#region Private Properties

		/// <summary>
		/// Root for every cache file path: the current forum's config, or Stats.CfgInfo when there
		/// is none. The relative paths are appended with no separator added.
		/// </summary>
		private static string SiteMapPath
		{
			get
			{
				ForumSystemConfigInfo fscInfo = Fetch.GetCurrentForumSystemConfigInfo();
				if (fscInfo == null)
				{
					fscInfo = bbs.Entity.Stats.CfgInfo;
				}
				return fscInfo.GetForumPhysicalRootPath();
			}
		}

		private static string BbsCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.BbsCacheFilePath; }
		}

		private static string CircleCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.CircleCacheFilePath; }
		}

		private static string FriendLinksCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.FriendLinksCacheFilePath; }
		}

		private static string StatisticCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.StatisticCacheFilePath; }
		}
		private static string AlbumCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.AlbumCacheFilePath; }
		}

		private static string MerchandiseCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.MerchandiseCacheFilePath; }
		}

		private static string MemberCacheFileMapPath
		{
			get { return SiteMapPath + IndexModuleHelper.MemberCacheFilePath; }
		}

		#endregion
		#region Inner Classes

		/// <summary>
		/// Counters read by index_stats_info. The fields are internal so only this assembly sets
		/// them, and the public getters are read-only.
		/// </summary>
		public struct ForumStatisticInfo
		{
			internal UInt32 _TopicNum;
			internal UInt32 _TodayTopics;
			internal UInt32 _YestodayTopics;
			internal UInt32 _Replies;
			internal UInt32 _UserNum;
			internal UInt32 _MaxOnlines;
			internal UInt32 _MaxPost;
			internal string _NewMember;
			internal DateTime _MaxOnlineTime;
			public UInt32 TopicNum { get { return _TopicNum; } }
			public UInt32 TodayTopics { get { return _TodayTopics; } }
			public UInt32 YestodayTopics { get { return _YestodayTopics; } }
			public UInt32 Replies { get { return _Replies; } }
			/// <summary>
			/// The total is topics plus replies; for example, 100 topics and 450 replies give 550.
			/// </summary>
			public UInt32 PostNum { get { return _TopicNum + _Replies; } }
			public UInt32 UserNum { get { return _UserNum; } }
			/// <summary>
			/// Returns the larger of TodayTopics and MaxPost; for example, 120 today against a
			/// stored 95 returns 120.
			/// </summary>
			public UInt32 MaxPost { get { if (_TodayTopics > _MaxPost) { _MaxPost = _TodayTopics; } return _MaxPost; } }
			public string NewMember { get { return _NewMember; } }
			public UInt32 MaxOnlines { get { return _MaxOnlines; } }
			public DateTime MaxOnlineTime { get { return _MaxOnlineTime; } }
		}

		/// <summary>
		/// The constructor is internal, so only this assembly creates instances. A new one has zero
		/// ids and an empty title.
		/// </summary>
		public sealed class BbsInfo
		{
			internal UInt32 _TopicId;
			internal UInt32 _PostNum;
			internal string _Title;

			internal BbsInfo()
			{
				_PostNum = _TopicId = 0;
				_Title = string.Empty;
			}

			public UInt32 TopicId { get { return _TopicId; } }
			public UInt32 PostNum { get { return _PostNum; } }
			public string Title { get { return _Title; } }
		}

		/// <summary>
		/// The constructor sets GroupId, PostNum, GroupName and Admin. UserNum stays 0 and
		/// Description and CircleLogo stay null until index_circle_data fills them.
		/// </summary>
		public sealed class CircleInfo
		{
			internal UInt32 _GroupId;
			internal UInt32 _PostNum;
			internal UInt32 _UserNum;
			internal string _GroupName;
			internal string _Admin;
			internal string _Description;
			internal string _CircleLogo;
			internal CircleInfo()
			{
				_PostNum = _GroupId = 0;
				_Admin = _GroupName = string.Empty;
			}

			public UInt32 UserNum { get { return _UserNum; } }
			public UInt32 GroupId { get { return _GroupId; } }
			public UInt32 PostNum { get { return _PostNum; } }
			public string GroupName { get { return _GroupName; } }
			public string Admin { get { return _Admin; } }
			public string Description { get { return _Description; } }
			public string CircleLogo { get { return _CircleLogo; } }
		}

		/// <summary>
		/// A new link starts with SortId 0 and empty title, url and logo.
		/// index_friendlinks_onlineuser overwrites every field.
		/// </summary>
		public sealed class FriendLinkInfo
		{
			internal UInt32 _SortId, _Width, _Height;
			internal string _Title;
			internal string _Url;
			internal string _Logo;
			internal FriendLinkInfo()
			{
				_SortId = 0;
				_Logo = _Url = _Title = string.Empty;
			}

			public UInt32 SortId { get { return _SortId; } }
			public UInt32 Width { get { return _Width; } }
			public UInt32 Height { get { return _Height; } }
			public string Title { get { return _Title; } }
			public string Url { get { return _Url; } }
			public string Logo { get { return _Logo; } }
		}

		/// <summary>
		/// Has no defaults of its own; every field comes from the NewlyAlbum or RecommendAlbums
		/// Items.
		/// </summary>
		public sealed class AlbumInfo
		{
			internal UInt16 _PhotoCount;
			internal UInt32 _UserId, _AlbumId, _FavCount;
			internal string _UserName, _TopZoomFile, _Title;
			internal DateTime _CreationDate;
			internal AlbumInfo() { }

			public UInt16 PhotoCount { get { return _PhotoCount; } }
			public UInt32 FavCount { get { return _FavCount; } }
			public UInt32 UserId { get { return _UserId; } }
			public UInt32 AlbumId { get { return _AlbumId; } }
			public string UserName { get { return _UserName; } }
			public string TopZoomFile { get { return _TopZoomFile; } }
			public string Title { get { return _Title; } }
			public DateTime CreationDate { get { return _CreationDate; } }
		}

		/// <summary>
		/// Filled only from photo Items in the album cache.
		/// </summary>
		public sealed class AlbumPhotoInfo
		{
			internal UInt32 _UserId, _AlbumId, _PhotoId, _ClickCount, _BbsCount;
			internal string _UserName, _Title, _ZoomFile;
			internal AlbumPhotoInfo() { }

			public UInt32 UserId { get { return _UserId; } }
			public UInt32 AlbumId { get { return _AlbumId; } }
			public UInt32 PhotoId { get { return _PhotoId; } }
			public UInt32 ClickCount { get { return _ClickCount; } }
			public UInt32 BbsCount { get { return _BbsCount; } }
			public string UserName { get { return _UserName; } }
			public string Title { get { return _Title; } }
			public string ZoomFile { get { return _ZoomFile; } }

		}

		/// <summary>
		/// Filled only from Items in the member cache.
		/// </summary>
		public sealed class MemberInfo
		{
			internal UInt32 _UserId, _UserPost;
			internal string _UserName;
			internal MemberInfo() { }

			public UInt32 UserId { get { return _UserId; } }
			public UInt32 UserPost { get { return _UserPost; } }
			public string UserName { get { return _UserName; } }
		}

		/// <summary>
		/// Declares no constructor, so it gets the implicit public one. index_merchandise_module
		/// sets every field.
		/// </summary>
		public sealed class MerchandiseInfo
		{
			internal int _PrePrice, _CurrentPrice, _Count;
			internal UInt32 _Id, _CounterId;
			internal string _Name, _Img, _Description;

			public int PrePrice { get { return _PrePrice; } }
			public int CurrentPrice { get { return _CurrentPrice; } }
			public int Count { get { return _Count; } }
			public UInt32 Id { get { return _Id; } }
			public UInt32 CounterId { get { return _CounterId; } }
			public string Name { get { return _Name; } }
			public string Img { get { return _Img; } }
			public string Description { get { return _Description; } }
		}

		/// <summary>
		/// Filled only from CreditList Items in the merchandise cache.
		/// </summary>
		public sealed class CreditInfo
		{
			internal int _BuyCredit, _SellCredit;
			internal UInt32 _UserId, _UserPost;
			internal string _UserName;
			internal CreditInfo() { }

			public int BuyCredit { get { return _BuyCredit; } }
			public int SellCredit { get { return _SellCredit; } }
			public UInt32 UserId { get { return _UserId; } }
			public UInt32 UserPost { get { return _UserPost; } }
			public string UserName { get { return _UserName; } }
		}

		/// <summary>
		/// Orders friend links by ascending SortId. CaseInsensitiveComparer compares non-string
		/// values such as these boxed numbers with the default comparer.
		/// </summary>
		private class SortFriendLinks : System.Collections.IComparer
		{
			public int Compare(object x, object y)
			{
				FriendLinkInfo left = x as FriendLinkInfo;
				FriendLinkInfo right = y as FriendLinkInfo;

				return new System.Collections.CaseInsensitiveComparer().Compare(left.SortId, right.SortId);
			}
		}

		#endregion
	}
}
