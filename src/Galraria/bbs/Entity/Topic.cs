/*
 * Represents one forum topic loaded from a single data-reader row. The constructor parses each
 * column into a private field, and the public properties only read those fields back. Two
 * properties do more: Title shortens long titles, and Ext_info splits a comma-separated column the
 * first time it is read. PagesIndex uses the reply count and topic id to build an HTML strip of
 * page links that point to topic.aspx.
 */
using System;
using Galraria.Utils;
using System.Data;
using System.Data.Common;
using Galraria.Model;

namespace Galraria.bbs.Entity
{
    /// <summary>
    /// 主题类
    /// </summary>
    public class Topic:TopicBase
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="reader"></param>
        internal Topic(IDataReader reader)
        {
            // Each flag is true only when the column's text is exactly "1". Any other value is
            // false, including a database null, because that converts to an empty string.
            _IsTop = "1" == reader["istop"].ToString();
            _IsTopAll = "1" == reader["istopall"].ToString();
            _IsClassical = "1" == reader["isclassical"].ToString();
            // The numeric Parse calls throw when a column is null, empty, non-numeric or outside
            // the target type's range, so a single bad column stops the whole Topic from being
            // built.
            _BoardId = ushort.Parse(reader["boardid"].ToString());
            _PostUserId = uint.Parse(reader["postuserid"].ToString());
            // Unlike the other numeric fields, this one converts the raw column value directly
            // instead of parsing its string form.
            _LockTopic = Convert.ToInt32(reader["LockTopic"]);
            _TitleColor = int.Parse(reader["titlecolor"].ToString());
            _Limitexp = int.Parse(reader["limitexp"].ToString());
            _Money = int.Parse(reader["money"].ToString());
            _Expression = int.Parse(reader["Expression"].ToString());
            _Id = uint.Parse(reader["topicid"].ToString());
            _Hits = uint.Parse(reader["hits"].ToString());
            // The reply count comes from the "child" column, and PagesIndex uses it to work out
            // how many pages the topic has.
            _ReplyNum = uint.Parse(reader["child"].ToString());
            _PollId = uint.Parse(reader["PollID"].ToString());
            _LeftTitle = reader["lefttitle"].ToString();
            _Title = reader["title"].ToString();
            _PostUserName = reader["postusername"].ToString();
            _LastReplyUserName = reader["lastreplyuser"].ToString();
            _AttachType = reader["attachtype"].ToString();
            // DateTime.Parse reads the text using the current culture, so the stored format has to
            // match that culture.
            _LastPostTime = DateTime.Parse(reader["lastposttime"].ToString());
            _DateAndTime = DateTime.Parse(reader["DateAndTime"].ToString());
            _TopicType = ushort.Parse(reader["class_label"].ToString());
            _PostTable = reader["posttable"].ToString();
            _repostmoney = int.Parse(reader["repostmoney"].ToString());
            _ext_info = reader["ext_info"].ToString();
        }
        /// <summary>
        /// 对辅助页码导航-显示页码
        /// </summary>
        /// <returns></returns>
        public string PagesIndex(uint PageSize)
        {
            // Calls the two-argument overload with the template name from
            // Utils.Fetch.CurrentTemplateName, which is used in the pager icon's image path.
            return PagesIndex(PageSize, Utils.Fetch.CurrentTemplateName);
        }
        /// <param name="PageSize"></param>
        /// <param name="CurrentTemplateName"></param>
        /// <returns></returns>
        public string PagesIndex(uint PageSize,string CurrentTemplateName)
        {
            string pages = "";
            int j = 0;
            // When every reply fits on one page, no pager is built and an empty string is
            // returned.
            if (this.ReplyNum > PageSize)
            {
                // Rounds up so that a part-filled last page still counts. For example, 45 replies
                // with a PageSize of 10 gives 4.5, which rounds up to 5 pages.
                uint page_count = (uint)Math.Ceiling((double)this.ReplyNum / (double)PageSize);
                pages = "<img src=templates/" + CurrentTemplateName + "/images/pagelist.gif />";
                // Page 1 never gets a link; the strip begins with the icon and then page 2.
                for (int i = 2; i <= page_count; i++)
                {
                    // With 10 pages, the output is the icon followed by links 2 to 6, then " ... "
                    // added once when i is 7, nothing for 8 and 9, and a final link to page 10.
                    if (i <= 6)
                    {
                        // Each link passes the topic id, the total reply count and the target page
                        // number in its query string.
                        pages = pages + " <a href=\"topic.aspx?topicid=" + this.Id + "&total=" + this.ReplyNum + "&page=" + i + "\" class=\"fon6\">" + i + "</a>";
                    }
                    else if (i == page_count)
                    {
                        pages = pages + " <a href=\"topic.aspx?topicid=" + this.Id + "&total=" + this.ReplyNum + "&page=" + i + "\" class=\"fon6\">" + i + "</a>";
                    }
                    else if (j == 0)
                    {
                        // Setting j to 1 makes sure only one ellipsis is added for the whole run
                        // of skipped middle pages.
                        j = 1;
                        pages = pages + " ... ";
                    }
                }
            }
            if (!(pages == ""))
            {
                return pages;
            }
            return "";
        }

        /// <summary>
        /// These fields are assigned only in the constructor and no member writes to them, so a
        /// Topic keeps the values of the row it was built from.
        /// </summary>
        private bool _IsTop, _IsTopAll, _IsClassical;
        private ushort _BoardId, _TopicType;
        private int _LockTopic, _TitleColor, _Limitexp, _Money, _Expression, _repostmoney;
        private uint _Id, _Hits, _ReplyNum, _PostUserId, _PollId;
        private string _LeftTitle, _Title, _PostUserName, _LastReplyUserName, _AttachType, _PostTable, _ext_info;
        private DateTime _LastPostTime, _DateAndTime;
        /// <summary>
        /// 置顶
        /// </summary>
        public bool IsTop
        {
            get { return _IsTop; }
        }
        /// <summary>
        /// 总置顶
        /// </summary>
        public bool IsTopAll
        {
            get { return _IsTopAll; }
        }
        /// <summary>
        /// 精华
        /// </summary>
        public bool IsClassical
        {
            get { return _IsClassical; }
        }
        /// <summary>
        /// 所属版块ID
        /// </summary>
        public override ushort BoardId
        {
            get { return _BoardId; }
        }
        /// <summary>
        /// 所属分类标签
        /// </summary>
        public override ushort TopicType
        {
            get { return _TopicType; }
        }
        /// <summary>
        /// 主题状态
        /// </summary>
        public int LockTopic
        {
            get { return _LockTopic; }
        }
        /// <summary>
        /// 标题颜色
        /// </summary>
        public int TitleColor
        {
            get { return _TitleColor; }
        }
        /// <summary>
        /// 经验限制
        /// </summary>
        public int Limitexp
        {
            get { return _Limitexp; }
        }
        /// <summary>
        /// 金额
        /// </summary>
        public int Money
        {
            get { return _Money; }
        }
        /// <summary>
        /// 心情
        /// </summary>
        public int Expression
        {
            get { return _Expression; }
        }
        /// <summary>
        /// Topic ID
        /// </summary>
        public override uint Id
        {
            get { return _Id; }
        }
        /// <summary>
        /// 点击数
        /// </summary>
        public uint Hits
        {
            get { return _Hits; }
        }
        /// <summary>
        /// 回复数
        /// </summary>
        public uint ReplyNum
        {
            get { return _ReplyNum; }
        }
        /// <summary>
        /// 发表用户ID
        /// </summary>
        public override uint PostUserId
        {
            get { return _PostUserId; }
        }
        /// <summary>
        /// 与其相关的投票ID
        /// </summary>
        public uint PollId
        {
            get { return _PollId; }
        }
        /// <summary> 
        /// 左标题
        /// </summary>
        public string LeftTitle
        {
            get { return _LeftTitle; }
        }
        /// <summary>
        /// 标题
        /// </summary>
        public override string Title
        {
            get
            {
                string tit="";
                // An empty stored title gives an empty string. Titles up to 40 characters are
                // returned unchanged. A 50-character title is cut to its first 40 characters,
                // followed by "..... ".
                if (_Title.Length>0)
                {
                    if (_Title.Length>40)
                    {
                        tit = _Title.Substring(0,40).ToString()+"..... ";
                    }
                    else
                    {
                        tit = _Title;                        
                    }
                }
                return tit;
            }
        }
        /// <summary>
        /// 发帖用户名
        /// </summary>
        public string PostUserName
        {
            get { return _PostUserName; }
        }
        /// <summary>
        /// 回复用户名
        /// </summary>
        public string LastReplyUserName
        {
            get { return _LastReplyUserName; }
        }
        /// <summary>
        /// 附件类型
        /// </summary>
        public string AttachType
        {
            get { return _AttachType; }
        }
        /// <summary>
        /// 主题对应内容表
        /// </summary>
        public string PostTable
        {
            get { return _PostTable; }
        }
        /// <summary>
        /// 最后回复时间
        /// </summary>
        public DateTime LastPostTime
        {
            get { return _LastPostTime; }
        }
        /// <summary>
        /// 发表时间
        /// </summary>
        public DateTime DateAndTime
        {
            get { return _DateAndTime; }
        }
        /// <summary>
        /// 转贴文件金币
        /// </summary>
        public int Repostmoney
        {
            get { return _repostmoney; }
        }
        /// <summary>
        /// Holds the split result for Ext_info. It stays null until that property is first read.
        /// </summary>
        string[] mExt_info;
        /// <summary>
        /// 扩展选项
        /// </summary>
        public string[] Ext_info
        {
            get { 
                // The string is split only on the first read, and later reads return the same
                // array, so every caller shares it and any change one caller makes shows up for
                // the others. An empty column gives an array holding one empty string.
                if(mExt_info==null)
                    mExt_info=_ext_info.Split(',');
                return mExt_info; 
            }
        }
    }
}
