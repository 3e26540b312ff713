/*
 * HtmlEditor gathers the fields of a post editor form. Most values are read lazily from the posted
 * form the first time they are asked for, and then kept unless set explicitly. Layout flags and
 * limits are plain settable properties. The constructor captures the current HttpContext and loads
 * the bad-word list from Config.Settings. A hidden-input token ties TopicId, BoardId, HiddenTitle,
 * AfterMinutes and UserName together: Token hands it out, and CheckHiddenInputToken recomputes it
 * from the current values and prompts when the posted token differs.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

using Galraria;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;
using Galraria.Controls;
namespace Galraria.Utils
{
	public class HtmlEditor
	{
		private HttpContext context;

		public HtmlEditor()
		{
			context = HttpContext.Current;
			Initialize();
		}

		public int MaxTilteLength
		{
			get
			{
				// Looks up the board by BoardId, which may first pull boardid from the form. When
				// a setting exists, entry 37 is parsed as an int. Otherwise the default of 50 is
				// returned.
				BoardSetting currentboard = ForumCaching.GetBoardSettingByBoardId((uint)this.BoardId);
				if(currentboard!=null) return int.Parse(currentboard[37]);
				return mMaxTilteLength;
			}
		}

		public int MinTilteLength
		{
			get
			{
				// Uses the same board lookup as MaxTilteLength. Without a board setting it falls
				// back to 35.
				BoardSetting currentboard = ForumCaching.GetBoardSettingByBoardId((uint)this.BoardId);
				if(currentboard!=null) return int.Parse(currentboard[37]);
				return mMinTilteLength;
			}
		}

		public bool Visible
		{
			get { return mVisible; }
			set { mVisible = value; }
		}

		public EditorModeEnum Mode
		{
			get { return mMode; }
			set { mMode = value; }
		}

		public string Caption
		{
			get { return mCaption; }
			set { mCaption = value; }
		}

		public int TopicId
		{
			get
			{
				// The form is read only while the field is 0 and the posted text matches
				// IsNumeric. A posted or assigned 0 makes every access re-read the form. A digit
				// string beyond the Int32 range passes IsNumeric but makes Convert.ToInt32 throw.
				if (mTopicId == 0 && IsNumeric(Fetch.Post("topicid")))
				{
					mTopicId = Convert.ToInt32(Fetch.Post("topicid"));
				}
				return mTopicId;
			}
			set { mTopicId = value; }
		}

		public int BoardId
		{
			get
			{
				if (mBoardId == 0 && IsNumeric(Fetch.Post("boardid")))
				{
					mBoardId = Convert.ToInt32(Fetch.Post("boardid"));
				}
				return mBoardId;
			}
			set { mBoardId = value; }
		}

		public int ClassId
		{
			get
			{
				if (mClassId == 0 && IsNumeric(Fetch.Post("classid")))
				{
					mClassId = Convert.ToInt32(Fetch.Post("classid"));
				}
				return mClassId;
			}
			set { mClassId = value; }
		}

		public string AttachIds
		{
			get
			{
				// String fields re-read the form while they are null or empty, so assigning an
				// empty string does not stick.
				if (mAttachIds == null || String.Empty == mAttachIds)
				{
					mAttachIds = Fetch.Post("attachids");
				}
				return mAttachIds;
			}
			set { mAttachIds = value; }
		}

		public string UserName
		{
			get
			{
				if (mUserName == null || String.Empty == mUserName)
				{
					mUserName = Fetch.Post("username");
				}
				return mUserName;
			}
			set { mUserName = value; }
		}

		public int VoteDays
		{
			get
			{
				if (mVoteDays == 0 && IsNumeric(Fetch.Post("votedays")))
				{
					mVoteDays = Convert.ToInt32(Fetch.Post("votedays"));
				}
				return mVoteDays;
			}
			set { mVoteDays = value; }
		}

		public int VoteRequire
		{
			get
			{
				if (mVoteRequire == 0 && IsNumeric(Fetch.Post("voterequire")))
				{
					mVoteRequire = Convert.ToInt32(Fetch.Post("voterequire"));
				}
				return mVoteRequire;
			}
			set { mVoteRequire = value; }
		}

		public int BrowseRequire
		{
			get
			{
				if (mBrowseRequire == 0 && IsNumeric(Fetch.Post("browserequire")))
				{
					mBrowseRequire = Convert.ToInt32(Fetch.Post("browserequire"));
				}
				return mBrowseRequire;
			}
			set { mBrowseRequire = value; }
		}

		public int BrowseMoney
		{
			get
			{
				if (mBrowseMoney == 0 && IsNumeric(Fetch.Post("browsemoney")))
				{
					mBrowseMoney = Convert.ToInt32(Fetch.Post("browsemoney"));
				}
				return mBrowseMoney;
			}
			set { mBrowseMoney = value; }
		}

		public string Title
		{
			get
			{
				if (mTitle == null || String.Empty == mTitle)
				{
					mTitle = Fetch.Post("title");
				}
				return mTitle;
			}
			set { mTitle = value; }
		}

		public long AfterMinutes
		{
			get
			{
				if (0 == mAfterMinutes && IsNumeric(Fetch.Post("afterminutes")))
				{
					// The field is a long, but the posted value is parsed as Int32, so larger
					// values throw.
					mAfterMinutes = Convert.ToInt32(Fetch.Post("afterminutes"));
				}
				return mAfterMinutes;
			}
			set { mAfterMinutes = value; }
		}

		public string HiddenTitle
		{
			get
			{
				if (mHiddenTitle == null || String.Empty == mHiddenTitle)
				{
					mHiddenTitle = Fetch.Post("hiddentitle");
				}
				return mHiddenTitle;
			}
			set { mHiddenTitle = value; }
		}

		public string VoteItems
		{
			get
			{
				if (mVoteItems == null || String.Empty == mVoteItems)
				{
					mVoteItems = Fetch.Post("voteitems");
				}
				return mVoteItems;
			}
			set { mVoteItems = value; }
		}

		public string Content
		{
			get
			{
				if (mContent == null || String.Empty == mContent)
				{
					mContent = Fetch.Post("body");
				}
				return mContent;
			}
			set { mContent = value; }
		}

		public int UsingTag
		{
			get
			{
				return -1;
			}
		}

		public bool FormatContent
		{
			get
			{
				return false;
			}
		}

		public bool MultiVote
		{
			get
			{
				// The byte flag separates "not read yet" from a stored false. Only the exact
				// posted value "1" gives true.
				if (mMultiVote_flag == 0)
				{
					mMultiVote_flag = 1;
					mMultiVote = ("1" == Fetch.Post("multivote"));
				}
				return mMultiVote;
			}
			set
			{
				// Setting the value also marks it as read, so the form is no longer consulted.
				mMultiVote_flag = 1;
				mMultiVote = value;
			}
		}

		public bool DeleteVoteRowVisible
		{
			get { return mDeleteVoteRowVisible; }
			set { mDeleteVoteRowVisible = value; }
		}

		public bool DeleteVote
		{
			get
			{
				if (mDeleteVote_flag == 0)
				{
					mDeleteVote_flag = 1;
					mDeleteVote = ("1" == Fetch.Post("deletevote"));
				}
				return mDeleteVote;
			}
			set
			{
				mDeleteVote_flag = 1;
				mDeleteVote = value;
			}
		}

		public bool AllowUploadAttach
		{
			get { return mAllowUploadAttach; }
			set { mAllowUploadAttach = value; }
		}

		public bool AllowFlash
		{
			get { return mAllowFlash; }
			set { mAllowFlash = value; }
		}

		public bool AllowMedia
		{
			get { return mAllowMedia; }
			set { mAllowMedia = value; }
		}

		public bool AllowQuote
		{
			get { return mAllowQuote; }
			set { mAllowQuote = value; }
		}

		public bool AllowHide
		{
			get { return mAllowHide; }
			set { mAllowHide = value; }
		}

		public bool AllowCode
		{
			get { return mAllowCode; }
			set { mAllowCode = value; }
		}

		public DataTable BoardClass
		{
			get { return mBoardClass; }
			set { mBoardClass = value; }
		}

		public string BadWords
		{
			get { return mBadWords; }
			set { mBadWords = value; }
		}

		public int LimitExp
		{
			get { return mLimitExp; }
			set { mLimitExp = value; }
		}

		public int LimitMny
		{
			get { return mLimitMny; }
			set { mLimitMny = value; }
		}

		public int ContentSize
		{
			get { return mContentSize; }
			set { mContentSize = value; }
		}

		public string Token
		{
			get
			{
				if (mToken == null || String.Empty == mToken)
				{
					// A non-empty posted token is kept. Otherwise a token is computed from the
					// current field values each time and is not cached.
					if ("" != Fetch.Post("token"))
					{
						mToken = Fetch.Post("token");
					}
					else
					{
						return GenerateHiddenInputToken();
					}
				}
				return mToken;
			}
			set { mToken = value; }
		}

		protected virtual bool IsNumeric(string str)
		{
			string pattern = @"^\-?[0-9]+$";
			// Accepts an optional minus sign followed by digits only. An empty string fails.
			return Regex.IsMatch(str, pattern);
		}

		protected virtual bool IsNumeric(object obj)
		{
			string pattern = @"^\-?[0-9]+$";
			// ToString is called first, so a null object throws.
			return Regex.IsMatch(obj.ToString(), pattern);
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

		
		private string GenerateHiddenInputToken()
		{
			string token = "HIDDEN_INPUT_TOKEN_SALT";

			// TopicId, BoardId, HiddenTitle, AfterMinutes and UserName are appended after the
			// fixed salt in that order. TopicId 12, BoardId 3, empty HiddenTitle, AfterMinutes 0
			// and UserName "abc" append "1230abc" before Text.GenerateToken runs.
			token += TopicId;

			token += BoardId;
			token += this.HiddenTitle;
			token += AfterMinutes;
			token += this.UserName;

			return Text.GenerateToken(token);
		}

		public void CheckHiddenInputToken()
		{
			// The token is recomputed from the values as they stand now, so any change to those
			// five fields between rendering and posting gives a mismatch.
			string thisToken = GenerateHiddenInputToken();
			if (thisToken != Fetch.Post("token"))
			{
				UtilityHandler.Prompt("请勿非法篡改HTML隐藏表单控件 !");
			}
		}
		private void Initialize()
		{
			// ClassId, ContentSize, LimitExp and LimitMny start at 0 until set.
			mClassId = mContentSize = mLimitExp = mLimitMny = 0;
            mBadWords = Config.Settings["BadWords"];

			InitializeRowVisibles();
			SetGlobalScript();
		}

		#region private fields...

		/// <summary>
		/// Defaults used by the title length properties when the board has no setting.
		/// </summary>
		private int mMaxTilteLength=50;
		private int mMinTilteLength=35;
		private bool mVisible = true;
		private EditorModeEnum mMode;
		private string mCaption;
		private int mTopicId, mBoardId, mClassId;
		private string mAttachIds, mUserName;
		private int mVoteDays, mVoteRequire;
		private int mBrowseRequire, mBrowseMoney;
		private long mAfterMinutes;
		private string mTitle, mHiddenTitle, mVoteItems;
		private string mContent;
		/// <summary>
		/// 0 means multivote has not been read from the form yet.
		/// </summary>
		private byte mMultiVote_flag;
		private bool mMultiVote;
		private bool mDeleteVoteRowVisible=false;
		/// <summary>
		/// 0 means deletevote has not been read from the form yet.
		/// </summary>
		private byte mDeleteVote_flag;
		private bool mDeleteVote;
		private bool mAllowUploadAttach;
		private bool mAllowFlash;
		private bool mAllowMedia;
		private bool mAllowQuote;
		private bool mAllowHide;
		private bool mAllowCode;
		private DataTable mBoardClass;
		private string mBadWords;
		private int mLimitExp;
		private int mLimitMny;
		private int mContentSize;
		private string mToken;

		#endregion
	}
}
