namespace Galraria.bbs.Entity
{
    using System;
    using System.Data;
    using Galraria.Data;
    using Galraria.Utils;

    /// <summary>
    /// Summary description for BoardStatus.
    /// </summary>
    public class BoardStatus : BoardList
    {
        private  bool _IsHidden;
        private ushort mBrowseRequire;
        private ushort mTopicRequire;
        private ushort mReplyRequire;

        private uint mParentId;
        private uint mPostNum;
        private uint mTodayNum;
        private uint mTopicNum;

        private uint mTopicNumCommon;
        private uint mTopicNumVote;
        private uint mTopicNumActivityConvene;
        private uint mTopicNumMerchandise;
        private uint mTopicNumReward;
        private uint mTopicNumVideo;
        private uint mTopicNumPk;

        private string mBoardMaster;
        private string mRules;
        private string mIndexImg;
        private string mBoardTopStr;
        private string mAliasName;

        private int mTopicNumWithoutTopped = -1;

        internal BoardStatus(IDataReader reader)
            : base(reader) { }

        protected override void Initialize(IDataReader reader)
        {
            mBrowseRequire = 0;
            mTopicRequire = 0;
            mReplyRequire = 0;

            mParentId = Convert.ToUInt32(reader["parentid"].ToString());

            mTopicNum = Convert.ToUInt32(reader["topicnum"].ToString());

            mTopicNumCommon = Convert.ToUInt32(reader["topicnum_common"].ToString());

            mTopicNumVote = Convert.ToUInt32(reader["topicnum_vote"].ToString());

            mTopicNumActivityConvene = Convert.ToUInt32(reader["topicnum_activity_convene"].ToString());

            mTopicNumMerchandise = Convert.ToUInt32(reader["topicnum_merchandise"].ToString());

            mTopicNumReward = Convert.ToUInt32(reader["topicnum_reward"].ToString());

            mTopicNumVideo = Convert.ToUInt32(reader["topicnum_video"].ToString());

            mTopicNumPk = Convert.ToUInt32(reader["topicnum_pk"].ToString());

            mPostNum = Convert.ToUInt32(reader["postnum"].ToString());

            mTodayNum = Convert.ToUInt32(reader["todaynum"].ToString());

            mBoardMaster = reader["boardmaster"].ToString();

            mRules = reader["rules"].ToString();

            mIndexImg = reader["indeximg"].ToString();

            mBoardTopStr = reader["boardtopstr"].ToString();

            mAliasName = reader["aliasname"].ToString();
            string hidden = reader["ishidden"].ToString();
            if (Text.IsNumeric(hidden))
            {
                _IsHidden = "0" == hidden ? false : true;
            }
            else
            {
                _IsHidden = bool.Parse(hidden);
            }
            if (mBoardTopStr == null) {
                mBoardTopStr = string.Empty;
            }

            base.Initialize(reader);
        }

        public override bool IsHidden
        {
            get { return _IsHidden; }
        }

        /// <summary>
        /// Get BrowseRequire for the Board Status
        /// </summary>
        public ushort BrowseRequire
        {
            get { return mBrowseRequire; }
        }

        /// <summary>
        /// Get OperationRequire for the Board Status
        /// </summary>
        public ushort TopicRequire
        {
            get { return mTopicRequire; }
        }

        /// <summary>
        /// Get ReplyRequire for the Board Status
        /// </summary>
        public ushort ReplyRequire
        {
            get { return mReplyRequire; }
        }

        /// <summary>
        /// Get ParentId for the Board Status
        /// </summary>
        public uint ParentId
        {
            get { return mParentId; }
        }



        /// <summary>
        /// Get TopicNum for the Board Status
        /// </summary>
        public uint TopicNum
        {
            get { return mTopicNum; }
        }



        /// <summary>
        /// Get TopicNumWithoutTopped for the Board Status
        /// </summary>
        public int TopicNumWithoutTopped
        {
            get
            {
                if (mTopicNumWithoutTopped <= -1)
                {
                    object o = Galraria.Data.Connection.Current.GetScalar("SELECT COUNT(1) FROM " + Fetch.TablePrefix + "topic_index_topped WHERE boardid=" + mBoardId.ToString());
                    if (o == null)
                    {
                        mTopicNumWithoutTopped = 0;
                    }
                    else
                    {
                        mTopicNumWithoutTopped = int.Parse(o.ToString());
                    }
                }
                return mTopicNumWithoutTopped;
            }
        }

        /// <summary>
        /// Get TopicNumCommon for the Board Status
        /// </summary>
        public uint TopicNumCommon
        {
            get { return mTopicNumCommon; }
        }



        /// <summary>
        /// Get TopicNumVote for the Board Status
        /// </summary>
        public uint TopicNumVote
        {
            get { return mTopicNumVote; }
        }



        /// <summary>
        /// Get TopicNumActivityConvene for the Board Status
        /// </summary>
        public uint TopicNumActivityConvene
        {
            get { return mTopicNumActivityConvene; }
        }



        /// <summary>
        /// Get TopicNumMerchandise for the Board Status
        /// </summary>
        public uint TopicNumMerchandise
        {
            get { return mTopicNumMerchandise; }
        }



        /// <summary>
        /// Get TopicNumReward for the Board Status
        /// </summary>
        public uint TopicNumReward
        {
            get { return mTopicNumReward; }
        }



        /// <summary>
        /// Get TopicNumVideo for the Board Status
        /// </summary>
        public uint TopicNumVideo
        {
            get { return mTopicNumVideo; }
        }



        /// <summary>
        /// Get TopicNumPk for the Board Status
        /// </summary>
        public uint TopicNumPk
        {
            get { return mTopicNumPk; }
        }



        /// <summary>
        /// Get PostNum for the Board Status
        /// </summary>
        public uint PostNum
        {
            get { return mPostNum; }
        }



        /// <summary>
        /// Get TodayNum for the Board Status
        /// </summary>
        public uint TodayNum
        {
            get { return mTodayNum; }
        }



        /// <summary>
        /// Get BoardMaster for the Board Status
        /// </summary>
        public string BoardMaster
        {
            get { return mBoardMaster; }
        }



        /// <summary>
        /// Get Rules for the Board Status
        /// </summary>
        public string Rules
        {
            get { return mRules; }
        }



        /// <summary>
        /// Get the Image Url for this Board
        /// </summary>
        public string IndexImg
        {
            get { return mIndexImg; }
        }



        /// <summary>
        /// Get BoardTopStr for the Board Status
        /// </summary>
        public string BoardTopStr
        {
            get
            {
                if (mBoardTopStr == null)
                {
                    mBoardTopStr = string.Empty;
                }
                return mBoardTopStr;
            }
        }



        /// <summary>
        /// Get AliasName for the Board Status
        /// </summary>
        public string AliasName
        {
            get { return mAliasName; }
        }
    }
}
