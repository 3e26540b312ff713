/*
 * Holds the fields of a post-editing form for the current HTTP request. Many properties read their
 * value lazily from the posted form through Fetch.Post on first access and keep it in a backing
 * field. A setter can override that value. The flags istop, istopall, isclassical and LockTopic
 * are derived from operate_topset. The hidden-input token is computed from TopicId, BoardId,
 * HiddenTitle, AfterMinutes and UserName, so those five values must match what the form carried.
 * The constructor binds to HttpContext.Current and loads the bad-word list from configuration.
 */
using System;
using System.Web;
using System.Data;
using System.Text.RegularExpressions;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.Kernel
{
	public class HtmlEditor
	{
		/// <summary>
		/// Captured in the constructor. HttpContext.Current is null outside a request, so this
		/// class should be built during one.
		/// </summary>
		private HttpContext context;

		private string _operate_topset; 
		private int _titlecolor; 
        private bool _isuserhtml = false;
		private int _istop; 
		private int _istopall; 
		private int _isclassical; 
		private int _LockTopic; 
		private uint  _audit_settings_id;

		public HtmlEditor()
		{
			context = HttpContext.Current;
			Initialize();
		}

		/// <summary>
		/// Only lock, top, topall or classical are taken from the post. Any other posted value, or
		/// none, keeps the value already held, and null becomes an empty string so the CompareTo
		/// calls in the flag properties below do not throw.
		/// </summary>
		public string operate_topset
		{
			get
			{
                if (string.Empty != Fetch.Post("operate_topset"))
                {
                    if ("lock".CompareTo(Fetch.Post("operate_topset")) == 0 || "top".CompareTo(Fetch.Post("operate_topset")) == 0 || "topall".CompareTo(Fetch.Post("operate_topset")) == 0 || "classical".CompareTo(Fetch.Post("operate_topset")) == 0)
                        _operate_topset = Fetch.Post("operate_topset");
                    else
                        _operate_topset = _operate_topset == null ? "" : _operate_topset;
                }
				else
                    _operate_topset = _operate_topset == null ? "" : _operate_topset;
				return _operate_topset;
            }
            set
            {
                _operate_topset = value;
            }
		}

        /// <summary>
        /// The post is read only while the field is 0. A posted operate_titleset that is neither
        /// empty nor HTML has its first 10 characters dropped and the rest parsed as an int. Remove
        /// therefore throws on values shorter than 10 characters, and int.Parse throws if the
        /// remainder is not numeric.
        /// </summary>
        public int titlecolor
        {
			get
			{
                if (_titlecolor == 0 && "".CompareTo(Fetch.Post("operate_titleset")) != 0 && "HTML".CompareTo(Fetch.Post("operate_titleset")) != 0)
					_titlecolor = int.Parse(Fetch.Post("operate_titleset").Remove(0,10));
                return _titlecolor;
            }
            set
            {
                _titlecolor = value;
            }
        }

        /// <summary>
        /// Becomes true when operate_titleset is exactly HTML, the value that titlecolor skips.
        /// Once true it stays true unless it is set back.
        /// </summary>
        public bool isuserhtml
        {
			get
			{
				if(!_isuserhtml && "HTML".CompareTo(Fetch.Post("operate_titleset")) == 0)
                    _isuserhtml = true;
                return _isuserhtml;
            }
            set
            {
				_isuserhtml = value;
            }
        }

		/// <summary>
		/// Each of these four flags becomes 1 when operate_topset names it; e.g. a post of topall
		/// sets istopall to 1 and leaves istop at 0. A nonzero value given to the setter is kept as
		/// is.
		/// </summary>
		public int istop
		{
			get
			{
				if(_istop == 0 && operate_topset.CompareTo("top") == 0)
					_istop = 1;
				return _istop;
            }
            set
            {
                _istop = value;
            }
		}

		public int istopall
		{
			get
			{
				if(_istopall == 0 && operate_topset.CompareTo("topall") == 0)
					_istopall = 1;
				return _istopall;
            }
            set
            {
                _istopall = value;
            }
		}

		public int isclassical
		{
			get
			{
				if(_isclassical == 0 && operate_topset.CompareTo("classical") == 0)
					_isclassical = 1;
				return _isclassical;
            }
            set
            {
                _isclassical = value;
            }
		}

		public int LockTopic
		{
			get
			{
				if(_LockTopic == 0 && operate_topset.CompareTo("lock") == 0)
					_LockTopic = 1;
				return _LockTopic;
            }
            set
            {
                _LockTopic = value;
            }
		}

        /// <summary>
        /// The cache is keyed on 0: the post is parsed only while the field is 0 and IsNumeric
        /// matches, so a posted 0 is re-read on every access. IsNumeric accepts a leading minus,
        /// which uint.Parse rejects with OverflowException.
        /// </summary>
        public uint audit_settings_id
		{
			get
			{
                if(_audit_settings_id == 0 && IsNumeric(Fetch.Post("audit_settings_id")))
					_audit_settings_id = uint.Parse(Fetch.Post("audit_settings_id"));
				return _audit_settings_id;
            }
            set
            {
                _audit_settings_id = value;
            }
		}

		private int mMaxTilteLength = 50;
		/// <summary>
		/// When the board setting for BoardId exists, the limit is entry 37 of that setting parsed
		/// as an int; otherwise it is 50. A non-numeric entry makes int.Parse throw.
		/// </summary>
		public int MaxTilteLength
		{
            get
            {
                BoardSetting setting = ForumCaching.GetBoardSettingByBoardId((uint)BoardId);
                if (setting != null)
                    return int.Parse(setting[37]);
                else
                    return mMaxTilteLength;
            }
		}

        private int mMinTilteLength = 35;
        /// <summary>
        /// Reads entry 37 of the board setting, as MaxTilteLength does, and falls back to 35.
        /// </summary>
        public int MinTilteLength
        {
            get
            {
                BoardSetting setting = ForumCaching.GetBoardSettingByBoardId((uint)BoardId);
                if (setting != null)
                    return int.Parse(setting[37]);
                else
                    return mMinTilteLength;
            }
        }

		private bool mVisible = true;
		public bool Visible
		{
			get
			{
				return mVisible;
            }
            set
            {
                mVisible = value;
            }
		}

		private EditorModeEnum mMode;
		public EditorModeEnum Mode
		{
			get
			{
				return mMode;
            }
            set
            {
                mMode = value;
            }
		}

		private string mCaption;
		public string Caption
		{
			get
			{
				return mCaption;
            }
            set
            {
                mCaption = value;
            }
		}

		/// <summary>
		/// 0 also means unread, so a value of 0 re-reads the post on each access. There is no
		/// IsNumeric check here, so Convert.ToInt32 throws on non-numeric text.
		/// </summary>
		private int mAllowHiddenNamePost;
		public int AllowHiddenNamePost
		{
			get
			{
				if(mAllowHiddenNamePost == 0)
				{
                    if(Fetch.Post("AllowHiddenNamePost") == string.Empty)
						mAllowHiddenNamePost = 0;
					else
                        mAllowHiddenNamePost = Convert.ToInt32(Fetch.Post("AllowHiddenNamePost"));
				}
			
				return mAllowHiddenNamePost;
            }
            set
            {
                mAllowHiddenNamePost = value;
            }
		}

		private int mTopicId = 0;
		public int TopicId
		{
			get
			{
				if(mTopicId == 0 && IsNumeric(Fetch.Post("topicid")))
                    mTopicId = Convert.ToInt32(Fetch.Post("topicid"));
				return mTopicId;
            }
            set
            {
                mTopicId = value;
            }
		}

		/// <summary>
		/// BoardId also selects the board setting used by the title length limits, and it is part
		/// of the hidden-input token.
		/// </summary>
		private int mBoardId = 0;
		public int BoardId
		{
			get
			{
                if (mBoardId == 0 && IsNumeric(Fetch.Post("boardid")))
                    mBoardId = Convert.ToInt32(Fetch.Post("boardid"));
				return mBoardId;
            }
            set
            {
                mBoardId = value;
            }
		}

		private int mClassId = 0;
        public int ClassId
		{
			get
			{
                if (mClassId == 0 && IsNumeric(Fetch.Post("classid")))
                    mClassId = Convert.ToInt32(Fetch.Post("classid"));
                return mClassId;
            }
            set
            {
                mClassId = value;
            }
		}

		/// <summary>
		/// String properties like this one re-read the post while the held value is null or empty,
		/// so setting an empty string does not stick.
		/// </summary>
		private string mAttachIds;
		public string AttachIds
		{ 
			get
			{ 
				if(mAttachIds == null || string.Empty == mAttachIds)
					mAttachIds = Fetch.Post("attachids");
				return mAttachIds;
			}
			set
			{
				mAttachIds = value;
			}
		}

		private string mUserName;
		public string UserName
		{ 
			get
			{ 
				if(mUserName == null || string.Empty == mUserName)
					mUserName = Fetch.Post("username");
				return mUserName;
			}
			set
			{
				mUserName = value;
			}
		}

		private string mUserID;
		public string UserID
		{  
			get
			{ 
				if(mUserID == null || string.Empty == mUserID)
					mUserID = Fetch.Post("userid");
				return mUserID;
            }
            set
            {
                mUserID = value;
            }
		}

        private int mVoteDays = 0;
		public int VoteDays
		{ 
			get
			{
                if (mVoteDays == 0 && IsNumeric(Fetch.Post("votetimeout")))
                    mVoteDays = Convert.ToInt32(Fetch.Post("votetimeout"));
				return mVoteDays;
            }
            set
            {
                mVoteDays = value;
            }
		}

		private int mVoteType = 0;
        public int VoteType
		{ 
			get
			{
                if (mVoteType == 0 && IsNumeric(Fetch.Post("votetype")))
                    mVoteType = Convert.ToInt32(Fetch.Post("votetype"));
                return mVoteType;
            }
            set
            {
                mVoteType = value;
            }
		}

		private string mVoteItems;
		public string VoteItems
		{ 
			get
			{ 
				if(mVoteItems == null || string.Empty == mVoteItems)
					mVoteItems = Fetch.Post("vote");
				return mVoteItems;
			}
			set
			{
				mVoteItems = value;
			}
		}

		/// <summary>
		/// UCP, Wealth, Power and UArticle read the post on every access instead of caching. They
		/// return 0 for an empty value, and int.Parse throws on any other non-numeric text.
		/// </summary>
		private int mUcp = 0;
		public int UCP
		{ 
			get 
			{ 
				if(Fetch.Post("ucp") == string.Empty || Fetch.Post("ucp") == "")
                    return 0;
				return int.Parse(Fetch.Post("ucp")); 
            }
            set
            {
                mUcp = value;
            }
		}

		private int mWealth = 0;
		public int Wealth
		{ 
			get 
			{ 
				if(Fetch.Post("uwealth") == string.Empty || Fetch.Post("uwealth") == "")
                    return 0;
				return int.Parse(Fetch.Post("uwealth")); 
            }
            set
            {
                mWealth = value;
            }
		}

		private int mPower = 0;
		public int Power
		{ 
			get 
			{ 
				if(Fetch.Post("upower") == string.Empty || Fetch.Post("upower") == "")
					return 0; 
				return int.Parse(Fetch.Post("upower")); 
            }
            set
            {
                mPower = value;
            }
		}

		private int mArticle = 0;
		public int UArticle
		{ 
			get
			{ 
				if(Fetch.Post("uarticle") == string.Empty || Fetch.Post("uarticle") == "")
					return 0; 
				return int.Parse(Fetch.Post("uarticle")); 
            }
            set
            {
                mArticle = value;
            }
		}

        private int mLockVote = 0;
		public int LockVote
		{
			get
			{
				if (mLockVote == 0 && IsNumeric(Fetch.Post("lockvote")))
					mLockVote = Convert.ToInt32(Fetch.Post("lockvote"));
				return mLockVote;
            }
            set
            {
                mLockVote = value;
            }
		}

        private int mVoteRequire = 0;
        public int VoteRequire
        {
            get
            {
                if (mVoteRequire == 0 && IsNumeric(Fetch.Post("uep")))
                    mVoteRequire = Convert.ToInt32(Fetch.Post("uep"));
                return mVoteRequire;
            }
            set
            {
                mVoteRequire = value;
            }
        }

        private int mBrowseRequire = 0;
        public int BrowseRequire
        {
            get
            {
                if (mBrowseRequire == 0 && IsNumeric(Fetch.Post("browserequire")))
                    mBrowseRequire = Convert.ToInt32(Fetch.Post("browserequire"));
                return mBrowseRequire;
            }
            set
            {
                mBrowseRequire = value;
            }
        }

        private int mBrowseMoney = 0;
        public int BrowseMoney
        {
            get
            {
                if (mBrowseMoney == 0 && IsNumeric(Fetch.Post("browsemoney")))
                    mBrowseMoney = Convert.ToInt32(Fetch.Post("browsemoney"));
                return mBrowseMoney;
            }
            set
            {
                mBrowseMoney = value;
            }
        }

		private string mTitle;
		public string Title
		{ 
			get
			{ 
				if(mTitle == null || string.Empty == mTitle)
					mTitle = Fetch.Post("title");
				return mTitle;
			}
			set
			{
				mTitle = value;
			}
		}

        /// <summary>
        /// Stored as a long but parsed with Convert.ToInt32, so a numeric post beyond the int range
        /// passes IsNumeric and then throws OverflowException.
        /// </summary>
        private long mAfterMinutes = 0;
		public long AfterMinutes
		{ 
			get
			{
                if (0 == mAfterMinutes && IsNumeric(Fetch.Post("afterminutes")))
					mAfterMinutes = Convert.ToInt32(Fetch.Post("afterminutes"));
				return mAfterMinutes;
            }
            set
            {
                mAfterMinutes = value;
            }
		}

		private string mHiddenTitle;
		public string HiddenTitle
		{ 
			get
			{ 
				if(mHiddenTitle == null || string.Empty == mHiddenTitle)
					mHiddenTitle = Fetch.Post("hiddentitle");
				return mHiddenTitle;
			}
			set
			{
				mHiddenTitle = value;
			}
		}

		/// <summary>
		/// The posted body is passed by reference to Article.FilterWords before it is kept, so
		/// later reads return the filtered text. A value given to the setter is returned unchanged.
		/// </summary>
		private string mContent;
		public string Content
		{ 
			get
			{ 
				if(mContent == null || string.Empty == mContent)
                {
					mContent = Fetch.Post("body");
					Article.FilterWords(ref mContent);
				}
				return mContent;
			}
			set
			{
				mContent = value;
			}
		}

        /// <summary>
        /// 0 means not yet read; an absent post stores -1, so the absence is remembered and not
        /// looked up again.
        /// </summary>
        private int _UsingTag = 0;
		public int UsingTag
		{ 
			get
			{ 
				if(_UsingTag == 0)
                    _UsingTag = Fetch.Post("UsingTag") == string.Empty ? -1 : int.Parse(Fetch.Post("UsingTag"));
				return _UsingTag;
            }
		}

		public bool FormatContent
		{ 
			get
			{ 
                return false; 
            }
		}

        /// <summary>
        /// A separate flag byte records whether the value is settled, because false is also a valid
        /// result. The first get yields true only for the posted text 1, and any set fixes the
        /// value so the post is no longer consulted.
        /// </summary>
        private bool mMultiVote = false;
		private byte mMultiVote_flag = 0;
        public bool MultiVote
        {
            get
            {
                if (mMultiVote_flag == 0)
                {
                    mMultiVote_flag = 1;
                    mMultiVote = "1" == Fetch.Post("multivote");
                }
                return mMultiVote;
            }
            set
            {
                mMultiVote_flag = 1;
                mMultiVote = value;
            }
        }

        private bool mDeleteVote = false;
        private bool mDeleteVoteRowVisible = false;
        public bool DeleteVoteRowVisible
        {
            get
            {
                return mDeleteVoteRowVisible;
            }
            set
            {
                mDeleteVoteRowVisible = value;
            }
        }
		/// <summary>
		/// Uses the same settled-flag pattern as MultiVote, for the deletevote field.
		/// </summary>
		private byte mDeleteVote_flag = 0;
        public bool DeleteVote
        {
            get
            {
                if (mDeleteVote_flag == 0)
                {
                    mDeleteVote_flag = 1;
                    mDeleteVote = "1" == Fetch.Post("deletevote");
                }
                return mDeleteVote;
            }
            set
            {
                mDeleteVote_flag = 1;
                mDeleteVote = value;
            }
        }

        private bool mAllowUploadAttach = false;
        public bool AllowUploadAttach
        {
            get
            {
                return mAllowUploadAttach;
            }
            set
            {
                mAllowUploadAttach = value;
            }
        }

        private bool mAllowFlash = false;
        public bool AllowFlash
        {
            get
            {
                return mAllowFlash;
            }
            set
            {
                mAllowFlash = value;
            }
        }

        private bool mAllowMedia = false;
        public bool AllowMedia
        {
            get
            {
                return mAllowMedia;
            }
            set
            {
                mAllowMedia = value;
            }
        }

        private bool mAllowQuote = false;
        public bool AllowQuote
        {
            get
            {
                return mAllowQuote;
            }
            set
            {
                mAllowQuote = value;
            }
        }

        private bool mAllowHide = false;
        public bool AllowHide
        {
            get
            {
                return mAllowHide;
            }
            set
            {
                mAllowHide = value;
            }
        }

        private bool mAllowCode = false;
        public bool AllowCode
        {
            get
            {
                return mAllowCode;
            }
            set
            {
                mAllowCode = value;
            }
        }

        private DataTable mBoardClass;
        public DataTable BoardClass
        {
            get
            {
                return mBoardClass;
            }
            set
            {
                mBoardClass = value;
            }
        }

        private string mBadWords;
        public string BadWords
        {
            get
            {
                return mBadWords;
            }
            set
            {
                mBadWords = value;
            }
        }

        private int mLimitExp = 0;
        public int LimitExp
        {
            get
            {
                return mLimitExp;
            }
            set
            {
                mLimitExp = value;
            }
        }

        private int mLimitMny = 0;
        public int LimitMny
        {
            get
            {
                return mLimitMny;
            }
            set
            {
                mLimitMny = value;
            }
        }

        private int mContentSize = 0;
        public int ContentSize
        {
            get
            {
                return mContentSize;
            }
            set
            {
                mContentSize = value;
            }
        }

        /// <summary>
        /// A posted token is cached. When none is posted, a new token is generated on every read
        /// and not stored, so it follows the current values of the five properties it is built
        /// from.
        /// </summary>
        private string mToken;
        public string Token
        {
            get
            {
                if (mToken == null || string.Empty == mToken)
                {
                    if ("" != Galraria.Utils.Fetch.Post("token"))
                        mToken = Galraria.Utils.Fetch.Post("token");
                    else
                        return GenerateHiddenInputToken();
                }
                return mToken;
            }
            set
            {
                mToken = value;
            }
        }

        /// <summary>
        /// Matches an optional leading minus followed by one or more digits, so empty text, spaces
        /// and decimals fail. Regex.IsMatch throws ArgumentNullException on null.
        /// </summary>
        protected virtual bool IsNumeric(string str)
        {
            string regexString = @"^\-?[0-9]+$";
            return Regex.IsMatch(str, regexString);
        }

        /// <summary>
        /// Applies the same test to obj.ToString(); a null obj throws NullReferenceException.
        /// </summary>
        protected virtual bool IsNumeric(object obj)
        {
            string regexString = @"^\-?[0-9]+$";
            return Regex.IsMatch(obj.ToString(), regexString);
        }

        private void InitializeRowVisibles()
        {
            BindBoardClass();
        }

		public void BindBoardClass()
		{
        }

		private void SetGlobalScript()
		{
		}

		/// <summary>
		/// The five values are appended to a fixed salt with no separators, e.g. TopicId 12
		/// followed by BoardId 3 adds "123", and the result is passed to Text.GenerateToken.
		/// Reading them here goes through their getters, which may pull them from the post.
		/// </summary>
		private string GenerateHiddenInputToken()
		{
			string key = "HIDDEN_INPUT_TOKEN_SALT";
			key += this.TopicId;
			key += this.BoardId;
			key += this.HiddenTitle;
			key += this.AfterMinutes;
			key += this.UserName;
			return Galraria.Utils.Text.GenerateToken(key);
		}

		/// <summary>
		/// Recomputes the token from the current property values and compares it with the posted
		/// one. Setting any of the five inputs between rendering the form and this check therefore
		/// produces a mismatch, which calls UtilityHandler.UserAlert.
		/// </summary>
		public void CheckHiddenInputToken()
		{
            string HiddenInputToken = GenerateHiddenInputToken();
            if (HiddenInputToken != Galraria.Utils.Fetch.Post("token"))
                UtilityHandler.UserAlert("请勿非法篡改HTML隐藏表单控件 !");
		}

		/// <summary>
		/// Called from the constructor. Zeroing mClassId makes ClassId read the post on first
		/// access, and the bad-word list is taken from the BadWords entry of Config.Settings.
		/// </summary>
		private void Initialize()
		{
			//初始化
			mClassId = mContentSize = mLimitExp = mLimitMny = 0;
			mBadWords = Galraria.Utils.Config.Settings["BadWords"];
			InitializeRowVisibles();
			
			SetGlobalScript();
		}
	}

    /// <summary>
    /// Holds three static, publicly writable counts that every caller shares; the instance
    /// constructor sets nothing.
    /// </summary>
    public class StrategyLength
    {

        public static int PopStrategy = 61;
        public static int ManagerStrategy = 14;
        public static int BoardStrategy = 14;

        public StrategyLength()
        {
        }
    }
}
