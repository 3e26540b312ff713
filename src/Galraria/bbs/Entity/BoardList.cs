/*
 * Builds board objects from database rows. BoardList reads id, type, child count and hidden flag
 * from a row through the virtual Initialize, which BoardStatus overrides to read more columns
 * before it calls the base version. The Children collection starts empty and is filled through
 * BoardInfoCollection.Add from inside the assembly. The nested BoardInfo reads any subset of its
 * known columns from a row by name, through a lookup table shared by all instances and built on
 * first use. Hidden flags are read the same way throughout: "0" is false, other numeric text is
 * true, and anything else goes to bool.Parse.
 */
namespace Galraria.bbs.Entity
{
    using System;
    using System.Data;
    using System.Collections;
    using Galraria.Utils;

    /// <summary>
    /// Summary description for BoardList.
    /// </summary>
    public class BoardList : BoardInfoBase
    {
        private  bool _IsHidden;
        private ushort mChildNum;

        /// <summary>
        /// A board row with counters and details of the last topic. Fields whose columns are absent
        /// from the row keep their defaults (0, null or DateTime.MinValue).
        /// </summary>
        public class BoardInfo : BoardInfoBase
        {
            /// <summary>
            /// Maps lower-cased column names to the switch case numbers. It is static, so the first
            /// constructor call builds it and later instances reuse it.
            /// </summary>
            private static Hashtable _lookup;

            private  bool _IsHidden;
            private ushort mChildNum;

            private uint mTodayNum;
            private uint mTopicNum;
            private uint mPostNum;
            private uint mLastTopicId;
            private string mBoardMaster;
            private string mReadme;
            private string mLastTopicTitle;
            private string mLastTopicUser;
            private string mIndexImg;
            private string mAliasName;

            private DateTime mLastTopicTime;

            internal BoardInfo(IDataReader reader)
            {
                if (_lookup == null)
                {
                    // Capacity 30 with load factor 0.5 leaves room for the 15 keys added below.
                    Hashtable lookup = new Hashtable(30, 0.5f);
                    lookup.Add("boardid", 0);
                    lookup.Add("child", 1);
                    lookup.Add("todaynum", 2);
                    lookup.Add("topicnum", 3);
                    lookup.Add("postnum", 4);
                    lookup.Add("lasttopicid", 5);
                    lookup.Add("boardtype", 6);
                    lookup.Add("boardmaster", 7);
                    lookup.Add("readme", 8);
                    lookup.Add("lasttopictitle", 9);
                    lookup.Add("lasttopicuser", 10);
                    lookup.Add("indeximg", 11);
                    lookup.Add("aliasname", 12);
                    lookup.Add("lasttopictime", 13);
                    lookup.Add("ishidden", 14);
                    _lookup = lookup;
                }
                object value;
                string name;
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    // Column names are lower-cased so the match ignores the case the data source
                    // uses, and names not in the table are skipped.
                    name = reader.GetName(i).ToLower();
                    value = _lookup[name];
                    if (null == value)
                    {
                        continue;
                    }
                    switch ((int)value)
                    {
                        case 0:
                            // Integer columns are read with GetInt32 and then cast down, so these
                            // columns must hold 32-bit integer values.
                            mBoardId = (uint)reader.GetInt32(i);
                            break;
                        case 1:
                            mChildNum = (ushort)reader.GetInt32(i);
                            break;
                        case 2:
                            mTodayNum = (uint)reader.GetInt32(i);
                            break;
                        case 3:
                            mTopicNum = (uint)reader.GetInt32(i);
                            break;
                        case 4:
                            mPostNum = (uint)reader.GetInt32(i);
                            break;
                        case 5:
                            mLastTopicId = (uint)reader.GetInt32(i);
                            break;
                        case 6:
                            // Unlike the other text columns, this one is read with GetString, so
                            // it must hold a string value.
                            mBoardType = reader.GetString(i);
                            break;
                        case 7:
                            // Text columns go through GetValue().ToString(), so a DBNull value
                            // becomes an empty string.
                            mBoardMaster = reader.GetValue(i).ToString();
                            break;
                        case 8:
                            mReadme = reader.GetValue(i).ToString();
                            break;
                        case 9:
                            mLastTopicTitle = reader.GetValue(i).ToString();
                            break;
                        case 10:
                            mLastTopicUser = reader.GetValue(i).ToString();
                            break;
                        case 11:
                            mIndexImg = reader.GetValue(i).ToString();
                            break;
                        case 12:
                            mAliasName = reader[i].ToString();
                            break;
                        case 13:
                            // The time is parsed from the value's text with DateTime.Parse under
                            // the current culture, so the text must be in a format that culture
                            // accepts.
                            mLastTopicTime = DateTime.Parse(reader.GetValue(i).ToString());
                            break;
                        case 14:
                            string tmp = reader.GetValue(i).ToString();
                            if(Text.IsNumeric(tmp))
                            {
                                _IsHidden = "0" == tmp ? false : true;
                            }else
                            {
                                _IsHidden = bool.Parse(tmp);
                            }
                            
                            break;
                        default:
                            break;
                    }
                }
            }

            public bool IsHidden
            {
                get { return _IsHidden; }
            }

            public ushort ChildNum
            {
                get { return mChildNum; }
            }

            /// <summary>
            /// Get TodayNum for this Board
            /// </summary>
            public uint TodayNum
            {
                get { return mTodayNum; }
            }

            /// <summary>
            /// Get TopicNum for this Board
            /// </summary>
            public uint TopicNum
            {
                get { return mTopicNum; }
            }

            /// <summary>
            /// Get PostNum for this Board
            /// </summary>
            public uint PostNum
            {
                get { return mPostNum; }
            }

            /// <summary>
            /// Sum of topics and replies, e.g. TopicNum 120 and PostNum 3400 give 3520.
            /// </summary>
            public uint CurrentPostNum
            {
                get { return mTopicNum + mPostNum; }
            }

            /// <summary>
            /// Get LastTopicId for this Board
            /// </summary>
            public uint LastTopicId
            {
                get { return mLastTopicId; }
            }

            /// <summary>
            /// Get BoardMaster for this Board
            /// </summary>
            public string BoardMaster
            {
                get { return mBoardMaster; }
            }

            /// <summary>
            /// Get Readme for this Board
            /// </summary>
            public string Readme
            {
                get { return mReadme; }
            }

            /// <summary>
            /// Get LastTopicTitle for this Board
            /// </summary>
            public string LastTopicTitle
            {
                get { return mLastTopicTitle; }
            }

            /// <summary>
            /// Get LastTopicUser for this Board
            /// </summary>
            public string LastTopicUser
            {
                get { return mLastTopicUser; }
            }

            /// <summary>
            /// Get the image url for this Board
            /// </summary>
            public string IndexImg
            {
                get { return mIndexImg; }
            }

            /// <summary>
            /// Get AliasName for this Board
            /// </summary>
            public string AliasName
            {
                get { return mAliasName; }
            }

            /// <summary>
            /// Get LastTopicTime for this Board
            /// </summary>
            public DateTime LastTopicTime
            {
                get { return mLastTopicTime; }
            }
        }

        /// <summary>
        /// Read-only view over an ArrayList of BoardInfo. Only this assembly can add items, and
        /// enumeration and CopyTo follow the order of insertion.
        /// </summary>
        public sealed class BoardInfoCollection : System.Collections.ICollection
        {

            private ArrayList mList;

            internal BoardInfoCollection()
            {

                mList = new ArrayList();

            }



            internal void Add(BoardInfo bi)
            {

                mList.Add(bi);

            }



            public void CopyTo(Array array, int index)
            {

                mList.CopyTo(array, index);

            }



            public IEnumerator GetEnumerator()
            {

                return mList.GetEnumerator();

            }



            /// <summary>
            /// The cast expects every stored item to be a BoardInfo, which the parameter type of
            /// Add ensures.
            /// </summary>
            public BoardInfo this[int index]
            {

                get { return (BoardInfo)mList[index]; }

            }



            public bool IsSynchronized
            {

                get { return mList.IsSynchronized; }

            }



            public int Count
            {

                get { return mList.Count; }

            }



            public object SyncRoot
            {

                get { return mList.SyncRoot; }

            }
        }

        private BoardInfoCollection mChildren;

        /// <summary>
        /// Leaves Children empty and reads no fields, so derived classes that use this constructor
        /// fill the fields themselves.
        /// </summary>
        protected BoardList()
        {

            mChildren = new BoardInfoCollection();

        }



        /// <summary>
        /// Chains to the protected constructor first, so Children exists before Initialize runs.
        /// Initialize is virtual, so an override runs here before the body of any derived
        /// constructor.
        /// </summary>
        internal BoardList(IDataReader reader)
            : this()
        {

            Initialize(reader);

        }



        protected virtual void Initialize(IDataReader reader)
        {

            // boardid goes through Convert.ToUInt16, so its value must fit 0–65535 before it is
            // widened into mBoardId.
            mBoardId = Convert.ToUInt16(reader["boardid"].ToString());

            mBoardType = reader["boardtype"].ToString();
            
            mChildNum = ushort.Parse(reader["child"].ToString());
            string tmp = reader["ishidden"].ToString();
            if(Text.IsNumeric(tmp))
            {
                _IsHidden = "0" == tmp ? false : true;
            }else{
                _IsHidden = bool.Parse(tmp);
            }
        }
        /// <summary>
        /// Virtual so that a subclass can return its own stored flag.
        /// </summary>
        public virtual bool IsHidden
        {
            get{return _IsHidden;}
        }
        public ushort ChildNum
        {

            get { return mChildNum; }

        }



        public BoardInfoCollection Children
        {

            get { return mChildren; }

        }
    }
}
