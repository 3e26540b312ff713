/*
 * Reads one board's fields from name/value string pairs and finds a board's parent and children in
 * an XML board cache file. SetValue maps each field name through a lazily built static table of
 * indices to a typed private field. GetParent and GetChildren first try ForumCaching. On a miss,
 * they scan the file: each board is a depth-1 element, and each depth-2 child element is passed to
 * SetValue on a fresh instance. Results are cached for a few seconds, tied to the file by a cache
 * dependency.
 */
namespace Galraria.bbs.Entity
{
    using System;
    using System.IO;
    using System.Xml;

    /// <summary>
    /// Board information.
    /// </summary>
    public sealed class CommonBoardInfo: BoardInfoBase
	{
        /// <summary>
        /// Constructor.
        /// </summary>
        private static System.Collections.Hashtable Hashtable;

        internal CommonBoardInfo()
		{
		}

		/// <summary>
		/// Sets one field from its XML element name and text. GetParent and GetChildren call it for
		/// every depth-2 element they read.
		/// </summary>
		internal void SetValue(string name, string value)
		{
			// The name-to-index table is built on first use and then shared by all instances. It
			// is created with a capacity of 40 and a load factor of 0.5.
			if(Hashtable == null)
			{
				System.Collections.Hashtable ht = new System.Collections.Hashtable(20*2, 0.5F);
				ht.Add("boardid", 0);
                ht.Add("child", 1);
                ht.Add("rootid", 2);
                ht.Add("orders", 3);
                ht.Add("depth", 4);
                ht.Add("ads_id", 5);
                ht.Add("setting_id", 6);
                ht.Add("browserequire", 7);
                ht.Add("topicrequire", 8);
                ht.Add("replyrequire", 9);
                ht.Add("parentid", 10);
                ht.Add("announcementid", 11);
                ht.Add("parentstr", 12);
                ht.Add("boardmaster", 13);
                ht.Add("rules", 14);
                ht.Add("indeximg", 15);
                ht.Add("announcementtitle", 16);
                ht.Add("announcementbackgroundmusic", 17);
                ht.Add("announcementaddtime", 18);
                ht.Add("ishidden", 19);
                Hashtable = ht;
			}
			// A null or empty name is ignored rather than rejected.
			if(null == name || string.Empty == name)
				return;
			// A null value is treated as empty, so the empty-value defaults below also cover null.
			if(value == null)
				value = string.Empty;
		
			// Names are matched case-insensitively by lower-casing them, so "BoardId" finds
			// "boardid". Names not in the table are silently skipped.
			string lowerName = name.ToLower();
			object fieldIndex = Hashtable[lowerName];
			if(fieldIndex == null)
				return;
			switch((int)fieldIndex)
			{
				// Cases 0–4 and 10 parse the value without an empty check, so an empty value
				// throws FormatException. An out-of-range value such as "70000" for a ushort
				// throws OverflowException.
				case 0 :
							BoardId = ushort.Parse(value);
							break;
				case 1 :
							mChildNum = ushort.Parse(value);
							break;
				case 2 :
							mRootId = ushort.Parse(value);
							break;
				case 3 :
							mOrders = ushort.Parse(value);
							break;
				case 4 :
							mDepth = ushort.Parse(value);
							break;
				case 5 :
							// Cases 5–9 and 11 treat an empty value as 0 instead of parsing it.
							mAdsId = string.Empty == value ? (ushort)0 : ushort.Parse(value);
							break;
				case 6 :
							mSettingId = string.Empty == value ? (ushort)0 : ushort.Parse(value);
							break;
				case 7 :
							mBrowseRequire = string.Empty == value ? 0 : int.Parse(value);
							break;
				case 8 :
							mTopicRequire = string.Empty == value ? 0 : int.Parse(value);
							break;
				case 9 :
							mReplyRequire = string.Empty == value ? 0 : int.Parse(value);
							break;
				case 10 :
							mParentId = uint.Parse(value);
							break;
				case 11 :
							mAnnouncementId = String.Empty == value ? (uint)0 : uint.Parse(value);
							break;
				case 12 :
							mParentStr = value;
							break;
				case 13 :
							mBoardMaster = value;
							break;
				case 14 :
							mRules = value;
							break;
				case 15 :
							mIndexImg = value;
							break;
				case 16 :
							mAnnouncementTitle = value;
							break;
				case 17 :
							mAnnouncementBackgroundMusic = value;
							break;
				case 18 :
							// An empty announcement time is replaced by the current time, not left
							// at DateTime.MinValue.
							if(string.Empty == value)
							{
								mAnnouncementAddTime = DateTime.Now;
							}
							else
							{
								mAnnouncementAddTime = DateTime.Parse(value);
							}
							break;
				case 19 :
							// When Utils.Text.IsNumeric accepts the value, "0" means visible and
							// any other numeric text means hidden. Otherwise the value must be a
							// bool.Parse form such as "True" or "false".
							if(Utils.Text.IsNumeric(value))
							{
								mIsHidden = ("0" == value) ? false : true;
							}
							else
							{
								mIsHidden = bool.Parse(value);
							}
							break;
				default:
							break;
			}
		}

		/// <summary>
		/// Gets parent of current board.
		/// </summary>
		/// <returns>If exists , returns the parent , otherwise returns null </returns>
		/// <remarks>
		/// This method needs to get a cached instance of board , if cache 
		/// fails , it will query and create the instance , then insert result 
		/// to cache for next service.
		/// </remarks>
		public CommonBoardInfo GetParent()
		{
			// A board at depth 0 or with parent id 0 has no parent, and null is returned without
			// touching cache or file.
			if( mDepth == 0 || mParentId == 0 )
				return null;
			// The key is per board. For board 12 it is
			// "CommonBoardInfo::Instance::BoardId-12::Parent".
			string cacheKey = "CommonBoardInfo::Instance::BoardId-" + BoardId + "::Parent";
			object objBoard = ForumCaching.Get(cacheKey);
			if( objBoard != null && objBoard is CommonBoardInfo )
			{
				return (CommonBoardInfo)objBoard;
			}
			// When the cache file is absent the result is null, and nothing is cached.
			if( ! File.Exists(ForumCaching.BoardCacheFileMapPath) )
			{
				return null;
			}
			XmlTextReader xmlReader = null;
			try
			{
				// With external resolution off and whitespace nodes dropped, MoveToContent lands
				// on the root element. That puts boards at depth 1 and their fields at depth 2.
				xmlReader = new XmlTextReader(ForumCaching.BoardCacheFileMapPath);
				xmlReader.XmlResolver = null;
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				xmlReader.MoveToContent();
				CommonBoardInfo parentInfo = null;
				while( xmlReader.Read() )
				{
					// Each depth-1 start element is one board. Its BoardId attribute is compared
					// with this board's parent id, and a missing attribute makes uint.Parse throw.
					if( 1 == xmlReader.Depth
						&& xmlReader.IsStartElement() )
					{
						uint boardId = uint.Parse(xmlReader.GetAttribute("BoardId"));
						if( mParentId == boardId )
						{
							parentInfo = new CommonBoardInfo();
							parentInfo.BoardId = boardId;
						}
					}
					else if( parentInfo != null
						&& 2 == xmlReader.Depth
						&& xmlReader.IsStartElement() )
					{
						// ReadString consumes the field's text and leaves the reader on that
						// field's end tag.
						parentInfo.SetValue(xmlReader.Name,xmlReader.ReadString());
					}
					else if( parentInfo != null
						&& 1 == xmlReader.Depth
						&& (System.Xml.XmlNodeType.EndElement == xmlReader.NodeType))
					{
						// Reading stops at the end tag of the matched parent board, so the rest of
						// the file is not scanned.
						break;
					}
				}
				if( parentInfo != null )
				{
					// Only a found parent is cached, for 8 seconds or until the cache file
					// changes.
					ForumCaching.Insert(cacheKey,parentInfo,new System.Web.Caching.CacheDependency(ForumCaching.BoardCacheFileMapPath),DateTime.Now.AddSeconds(8));
				}
				return parentInfo;
			}
			finally
			{
				if(xmlReader != null)
				{
					xmlReader.Close();
					xmlReader = null;
				}
			}
		}

		/// <summary>
		/// Get sub category,normal boards.
		/// </summary>
		/// <remarks>
		/// This method needs to get a cached instance of board , if cache 
		/// fails , it will query and create the instance , then insert result 
		/// to cache for next service.
		/// </remarks>
		public CommonBoardInfo[] GetChildren()
		{
			// Children are cached under a separate key from the parent, using the same "BoardId-n"
			// pattern.
			string cacheKey = "CommonBoardInfo::Instance::BoardId-" + BoardId + "::Children";
			object objBoard = ForumCaching.Get(cacheKey);
			if( objBoard != null && objBoard is CommonBoardInfo[] )
			{
				return (CommonBoardInfo[])objBoard;
			}
			if( ! File.Exists(ForumCaching.BoardCacheFileMapPath) )
			{
				// A missing cache file gives an empty array, which is not cached.
				return new CommonBoardInfo[]{};
			}
			XmlTextReader xmlReader = null;
			try
			{
				xmlReader = new XmlTextReader(ForumCaching.BoardCacheFileMapPath);
				xmlReader.XmlResolver = null;
				xmlReader.WhitespaceHandling = WhitespaceHandling.None;
				xmlReader.MoveToContent();
				CommonBoardInfo[] info = new CommonBoardInfo[5];
				CommonBoardInfo tempInfo = null;
				int i=0;
				while( xmlReader.Read() )
				{
					if( 1 == xmlReader.Depth
						&& xmlReader.IsStartElement() )
					{
						// Boards are matched by their ParentId attribute. A child's own BoardId
						// comes only from a "boardid" field element handled by SetValue.
						uint parentId = uint.Parse(xmlReader.GetAttribute("ParentId"));
						if( BoardId == parentId )
						{
							tempInfo = new CommonBoardInfo();
						}
					}
					else if( tempInfo != null
						&& 2 == xmlReader.Depth
						&& xmlReader.IsStartElement() )
					{
						tempInfo.SetValue(xmlReader.Name,xmlReader.ReadString());
					}
					else if( tempInfo != null
						&& 1 == xmlReader.Depth
						&& (System.Xml.XmlNodeType.EndElement == xmlReader.NodeType)) 
					{
						// The buffer starts at 5 slots and doubles when full. With 7 children, the
						// 6th child triggers growth to 10 slots and i ends at 7.
						if( i == info.Length )
						{
                            //扩展数组
							CommonBoardInfo[] items = new CommonBoardInfo[info.Length*2];
							Array.Copy(info,0,items,0,info.Length);
							info = items;
							items = null;
						}
                        info[i++] = tempInfo;
						tempInfo = null;
					}
				}
                // The result is trimmed to exactly i entries. When i equals the buffer length, as
                // with exactly 5 or 10 children, the buffer itself is returned.
                CommonBoardInfo[] items1 = new CommonBoardInfo[i];
                if (i == info.Length)
                {
                    items1 = info;
                }
                else
                    Array.Copy(info, 0, items1, 0, i);
               
                // Unlike GetParent, an empty child list is still cached, for 12 seconds or until
                // the file changes.
                ForumCaching.Insert(cacheKey, items1, new System.Web.Caching.CacheDependency(ForumCaching.BoardCacheFileMapPath), DateTime.Now.AddSeconds(12));
				return items1;
			}
			finally
			{
				if(xmlReader != null)
				{
					xmlReader.Close();
					xmlReader = null;
				}
			}
		}

		/// <summary>
		/// Gets ads setting of board.
		/// </summary>
		public AdsSetting GetAdsSetting()
		{
			// mAdsId is 0 when the "ads_id" field was empty. That id is passed through to
			// ForumCaching unchanged.
			return ForumCaching.GetAdsSetting(mAdsId);
		}

		/// <summary>
		/// Gets other setting of board.
		/// </summary>
		public BoardSetting GetBoardSetting()
		{
			// Uses mSettingId, which defaults to 0 on an empty "setting_id" value in the same way.
			return ForumCaching.GetBoardSetting(mSettingId);
		}
        /// <summary>
        /// Set only by the "ishidden" case of SetValue, and false until then.
        /// </summary>
        private bool mIsHidden;
        #region public properties
		public bool IsHidden
		{
			get
			{
				return mIsHidden;
			}
		}
        /// <summary>
        /// For a top-level board depth is 0, which GetParent treats as having no parent.
        /// </summary>
        private ushort mDepth;
        public ushort Depth
        {
            get
            {
                return mDepth;
            }
        }
        private ushort mRootId;
        public ushort RootId
        {
            get
            {
                return mRootId;
            }
        }
        private ushort mOrders;
        public ushort Orders
        {
            get
            {
                return mOrders;
            }
        }
        private ushort mChildNum;
        public ushort ChildNum
        {
            get
            {
                return mChildNum;
            }
        }
        private int mBrowseRequire;
        public int BrowseRequire
        {
            get
            {
                return mBrowseRequire;
            }
        }
        private int mTopicRequire;
        public int TopicRequire
        {
            get
            {
                return mTopicRequire;
            }
        }
        private int mReplyRequire;
        public int ReplyRequire
        {
            get
            {
                return mReplyRequire;
            }
        }
        /// <summary>
        /// Compared with each board's BoardId attribute when GetParent searches the file.
        /// </summary>
        private uint mParentId;
        public uint ParentId
        {
            get
            {
                return mParentId;
            }
        }
        private uint mAnnouncementId;
        public uint AnnouncementId
        {
            get
            {
                return mAnnouncementId;
            }
        }
        private string mParentStr;
        public string ParentStr
        {
            get
            {
                return mParentStr;
            }
        }
        private string mBoardMaster;
        public string BoardMaster
        {
            get
            {
                return mBoardMaster;
            }
        }
        private string mRules;
        public string Rules
        {
            get
            {
                return mRules;
            }
        }
        /// <summary>
        /// Exposed as a method rather than a property. It returns null until an "indeximg" field
        /// has been set.
        /// </summary>
        public string IndexImg()
        {
            return mIndexImg;
        }
        private string mAnnouncementTitle;
        public string AnnouncementTitle
        {
            get
            {
                return mAnnouncementTitle;
            }
        }
        private string mAnnouncementBackgroundMusic;
        public string AnnouncementBackgroundMusic
        {
            get
            {
                return mAnnouncementBackgroundMusic;
            }
        }
        /// <summary>
        /// Holds the current time rather than a stored value when the field was read as empty.
        /// </summary>
        private DateTime mAnnouncementAddTime;
        public DateTime AnnouncementAddTime
        {
            get
            {
                return mAnnouncementAddTime;
            }
        }
        #endregion

        #region private vars
        /// <summary>
        /// These ids and the index image have no properties. They are reached only through
        /// GetAdsSetting, GetBoardSetting and IndexImg.
        /// </summary>
        private ushort mAdsId;
        private ushort mSettingId;
        private string mIndexImg;
        #endregion
    }
}
