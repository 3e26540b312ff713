/*
 * Lists uploaded attachments page by page, filtered by board, file kind and uploader and sorted by
 * time, downloads or size. Users with power above 3 can also delete the selected attachments.
 * Page_Load checks AllowViewAttachList and runs deletions first, then calls
 * SetFilterAndOrderForListSql, SetPageIndex, RepeatAttachs and ShowAttachStatistic in that order.
 * This order is required because the count and statistic queries reuse the _sqlFilter built first,
 * and RepeatAttachs reads the pager's current page after Calculate has run. Finally Page_Load
 * builds the pager link and calls Finish. OnInit requires a login before any of this runs.
 */
namespace Galraria.bbs.UI.Forum
{
    using Galraria.bbs.Entity;
    using Galraria.bbs.Handlers;
    using Galraria.bbs.Kernel;
    using Galraria.Data;
    using Galraria.Utils;
    using System;
    using System.Data;
    using System.IO;
    using System.Web.UI;

    public class attach_list : Main
    {
        private string _sqlFilter;
        /// <summary>
        /// Built with a "$sort" marker, which is then replaced by asc or desc. It stays unset when
        /// a numeric attachid selects a single attachment.
        /// </summary>
        private string _sqlOrder;
        protected string attachstatistic;
        protected Attach_list[] AttachList;
        protected string result;
        protected string operaterow;
        protected DataSet list;
        protected TempPager _TplPager;
        protected string uploader;
        protected string BoardJumpList;
        protected string filter;
        protected string column;
        protected string sort;

        /// <summary>
        /// Deletes the attachments whose ids were posted as attachid. An empty value or a value
        /// that is not a number list only sets a message. Otherwise the stored files are removed
        /// from disk first, then the rows.
        /// </summary>
        private void Operate()
        {
            string s = Post("attachid");
            if (s.Length == 0)
            {
                this.result = "没有选中任何记录。";
            }
            else if (!Text.IsNumberList(s))
            {
                this.result = "参数不合法";
            }
            else
            {
                // Text.IsNumberList has already accepted the value, so it goes into the IN list as
                // given. For example "4,9" gives f_id in (4,9).
                using (IDataReader reader = base.conn.GetReader("select F_Filename from " + Fetch.TablePrefix + "upfile where f_id in (" + Text.SqlEncode(s) + ")"))
                {
                    while (reader.Read())
                    {
                        try
                        {
                            // A file that cannot be deleted is ignored, so the other files and
                            // every row are still removed.
                            File.Delete(Fetch.MapPath(Config.uploadfiles + reader["F_Filename"]));
                        }
                        catch
                        {
                        }
                    }
                }
                // The count reported to the user is the value Execute returns for the delete.
                int deleted = base.conn.Execute("delete from " + Fetch.TablePrefix + "upfile where f_id in (" + Text.SqlEncode(s) + ")");
                this.result = "执行完毕，" + deleted + "个附件被删除";
            }
        }

        private void Page_Load(object sender, EventArgs e)
        {
            this.list = new DataSet();
            this._TplPager = new TempPager();
            this._TplPager._module = 0;
            // An empty AttachPer setting gives 10 rows per page. A value that is not a number
            // makes int.Parse throw.
            if (Config.Settings["AttachPer"] != string.Empty)
            {
                this._TplPager.Per = int.Parse(Config.Settings["AttachPer"].ToString());
            }
            else
            {
                this._TplPager.Per = 10;
            }
            // filter and column pass through Text.SqlEncode, while sort and BoardJumpList are kept
            // as sent. All four only feed the pager link built below.
            this.filter = Text.SqlEncode((base.Request["filter"] == null) ? "" : base.Request["filter"]);
            this.column = Text.SqlEncode((base.Request["column"] == null) ? "" : base.Request["column"]);
            this.sort = (base.Request["sort"] == null) ? "" : base.Request["sort"];
            this.BoardJumpList = (base.Request["BoardJumpList"] == null) ? "" : base.Request["BoardJumpList"];
            UserHandler.CheckAllowPower(this.user, PopStrategyEnum.AllowViewAttachList, this.conn);
            // Users with power above 3 may delete when attachid is sent. Everyone else gets
            // operaterow set to "none".
            if (this.user.Power > 3)
            {
                if (base.Request["attachid"] != null)
                {
                    this.Operate();
                }
            }
            else
            {
                this.operaterow = "none";
            }
            OnlineHandler.TraceUserStatus(this.user, "<a href=\"attach_list.aspx\">查看论坛附件集</a>", -1, this.conn);
            this.SetFilterAndOrderForListSql();
            this.SetPageIndex();
            this.RepeatAttachs();
            this.ShowAttachStatistic();
            this._TplNav_.Add("论坛附件集列表", "");
            // The uploader name comes from the query string and falls back to the posted form.
            string s = this.Get("uploader");
            if (s.Length == 0)
            {
                s = this.Post("uploader");
            }
            // The three link rules run in turn, and the last match wins. With newstyle only, the
            // first link is kept. A query style adds style=new_style. A style that is only posted
            // sets that link, but the third rule then replaces it, because the query holds neither
            // style nor newstyle.
            if (this.Get("newstyle") != string.Empty)
            {
                this._TplPager.Url = Text.JoinString(new string[] { "attach_list.aspx?page={p}&amp;uploader=", base.Server.UrlEncode(s), "&amp;BoardJumpList=", base.Server.UrlEncode(this.BoardJumpList), "&amp;filter=", base.Server.UrlEncode(this.filter), "&amp;column=", base.Server.UrlEncode(this.column), "&amp;sort=", base.Server.UrlEncode(this.sort) });
            }
            if ((this.Get("style") != string.Empty) || (this.Post("style") != string.Empty))
            {
                this._TplPager.Url = Text.JoinString(new string[] { "attach_list.aspx?page={p}&amp;uploader=", base.Server.UrlEncode(s), "&amp;style=new_style", "&amp;BoardJumpList=", base.Server.UrlEncode(this.BoardJumpList), "&amp;filter=", base.Server.UrlEncode(this.filter), "&amp;column=", base.Server.UrlEncode(this.column), "&amp;sort=", base.Server.UrlEncode(this.sort) });
            }
            if ((this.Get("style") == string.Empty) && (this.Get("newstyle") == string.Empty))
            {
                this._TplPager.Url = Text.JoinString(new string[] { "attach_list.aspx?page={p}&amp;uploader=", base.Server.UrlEncode(s), "&amp;BoardJumpList=", base.Server.UrlEncode(this.BoardJumpList), "&amp;filter=", base.Server.UrlEncode(this.filter), "&amp;column=", base.Server.UrlEncode(this.column), "&amp;sort=", base.Server.UrlEncode(this.sort) });
            }
            this.Finish();
        }

        /// <summary>
        /// Turns query values into the enums that GetAttachList takes. An empty BoardJumpList or
        /// "-1" means board 0. Convert.ToUInt16 throws on a list such as "1,2" or on a value above
        /// 65535.
        /// </summary>
        private void RepeatAttachs()
        {
            string s = this.Get("uploader");
            ushort boardid = 0;
            if (this.Get("BoardJumpList") == "" || this.Get("BoardJumpList") == "-1")
            {
                boardid = 0;
            }
            else
            {
                boardid = Convert.ToUInt16(this.Get("BoardJumpList"));
            }
            string filesid = this.Get("attachid");
            FileType type = FileType.All;
            // Empty or "all" gives All and "image" gives Pic. Any other value, "nonimage"
            // included, gives Office.
            string filterValue = (this.Get("filter") == "") ? "all" : this.Get("filter");
            if (string.Compare(filterValue, "all") == 0)
            {
                type = FileType.All;
            }
            else if (string.Compare(this.Get("filter"), "image") == 0)
            {
                type = FileType.Pic;
            }
            else
            {
                type = FileType.Office;
            }
            // An unknown column keeps uploadtime. Only "asc" sorts ascending; anything else, empty
            // included, gives desc.
            ColumnType columnname = ColumnType.uploadtime;
            if (string.Compare(this.Get("column"), "uploadtime") == 0)
            {
                columnname = ColumnType.uploadtime;
            }
            else if (string.Compare(this.Get("column"), "downs") == 0)
            {
                columnname = ColumnType.downs;
            }
            else if (string.Compare(this.Get("column"), "attachsize") == 0)
            {
                columnname = ColumnType.attachsize;
            }
            SortType sortname = SortType.asc;
            if (string.Compare(this.Get("sort"), "asc") == 0)
            {
                sortname = SortType.asc;
            }
            else
            {
                sortname = SortType.desc;
            }
            // Uses the pager's CurrentPage and Per, so it must run after SetPageIndex.
            this.AttachList = Attach_list.GetAttachList(this.conn, filesid, SqlEncode(s), boardid, type, columnname, sortname, this._TplPager.CurrentPage, this._TplPager.Per);
        }

        /// <summary>
        /// A numeric attachid limits the filter to that one id and returns early. The board, type
        /// and uploader filters are then ignored, and _sqlOrder is left unset.
        /// </summary>
        private void SetFilterAndOrderForListSql()
        {
            string s = this.Get("attachid");
            if (this.IsNumeric(s))
            {
                this._sqlFilter = " where " + Fetch.TablePrefix + "upfile.F_ID=@FID";
                this._TplPager.SetItem("attachid", s);
                return;
            }
            s = this.Get("BoardJumpList");
            if ((s == string.Empty) || (s == "-1"))
            {
                // "where 1 = 1" lets every later condition be appended with " and ".
                this._sqlFilter = " where 1 = 1 ";
            }
            else if (!Text.IsNumberList(s))
            {
                this._sqlFilter = " where 1 = 1 ";
            }
            else
            {
                // A list accepted by Text.IsNumberList is put straight into the clause, so "3,7"
                // gives F_BoardID in (3,7).
                this._sqlFilter = " where " + Fetch.TablePrefix + "upfile.F_BoardID in (" + s + ") ";
                this._TplPager.SetItem("BoardJumpList", s);
            }
            s = this.Get("filter");
            switch (s)
            {
                case "image":
                    // Images are the rows with F_FileType 1, the same type that attach.aspx serves
                    // without a download header.
                    this._sqlFilter = this._sqlFilter + " and F_FileType=1 ";
                    this._TplPager.SetItem("filter", "image");
                    break;
                case "nonimage":
                    this._sqlFilter = this._sqlFilter + " and F_FileType<>1 ";
                    this._TplPager.SetItem("filter", "nonimage");
                    break;
            }
            s = this.Get("uploader", CheckGetEnum.String);
            if (s != string.Empty)
            {
                // The uploader is compared through the @uploader parameter. The pager item drops
                // single quotes from the name.
                this._sqlFilter = this._sqlFilter + " and " + Fetch.TablePrefix + "upfile.F_Username = @uploader";
                this._TplPager.SetItem("uploader", s.Replace("'", ""));
                this.uploader = s;
            }
            s = this.Get("column");
            switch (s)
            {
                case "downs":
                    // Rows with equal counts or sizes are ordered by the higher F_ID first.
                    this._sqlOrder = " order by F_DownNum $sort, " + Fetch.TablePrefix + "upfile.F_ID desc";
                    this._TplPager.SetItem("column", "downs");
                    break;
                case "attachsize":
                    this._sqlOrder = " order by F_FileSize $sort, " + Fetch.TablePrefix + "upfile.F_ID desc";
                    this._TplPager.SetItem("column", "attachsize");
                    break;
                default:
                    this._sqlOrder = " order by " + Fetch.TablePrefix + "upfile.F_ID $sort";
                    this._TplPager.SetItem("column", "uploadtime");
                    break;
            }
            s = this.Get("sort");
            if (s == "asc")
            {
                this._sqlOrder = this._sqlOrder.Replace("$sort", "asc");
                this._TplPager.SetItem("sort", "asc");
            }
            else
            {
                this._sqlOrder = this._sqlOrder.Replace("$sort", "desc");
                this._TplPager.SetItem("sort", "desc");
            }
        }

        /// <summary>
        /// Counts rows only when the pager's GetTotal returns false. Both parameters are always
        /// supplied, even when _sqlFilter names neither. The left outer join keeps attachments that
        /// have no matching topic in the count.
        /// </summary>
        private void SetPageIndex()
        {
            if (!this._TplPager.GetTotal())
            {
                string cmdText = "select count(*) from " + Fetch.TablePrefix + "upfile left outer join " + Fetch.TablePrefix + "topic on " + Fetch.TablePrefix + "upfile.topicid=" + Fetch.TablePrefix + "topic.topicid " + this._sqlFilter;
                IDbDataParameter fidParam = this.conn.CreateParameter();
                fidParam.ParameterName = "@FID";
                fidParam.Value = this.Get("attachid");
                IDbDataParameter uploaderParam = this.conn.CreateParameter();
                uploaderParam.ParameterName = "@uploader";
                uploaderParam.Value = this.Get("uploader");
                this._TplPager.Total = (int)this.conn.GetScalar(cmdText, new IDbDataParameter[] { fidParam, uploaderParam });
            }
            // The pager's CurrentPage is read after this call by RepeatAttachs and
            // ShowAttachStatistic.
            this._TplPager.Calculate();
        }

        /// <summary>
        /// Fills attachstatistic only on page 1 and only when the total is above zero. The text
        /// gives the file count and total size for the same filter, without the topic join.
        /// </summary>
        private void ShowAttachStatistic()
        {
            this.attachstatistic = " ";
            if ((this._TplPager.CurrentPage != 1) || (this._TplPager.Total == 0))
            {
                this.attachstatistic = " ";
            }
            else
            {
                string commandText = "select count(*), sum(F_FileSize) from " + Fetch.TablePrefix + "upfile " + this._sqlFilter;
                IDbDataParameter fidParam = this.conn.CreateParameter();
                fidParam.ParameterName = "@FID";
                fidParam.Value = this.Get("attachid");
                IDbDataParameter boardParam = this.conn.CreateParameter();
                boardParam.ParameterName = "@BJumpList";
                boardParam.Value = this.Get("BoardJumpList");
                IDbDataParameter uploaderParam = this.conn.CreateParameter();
                uploaderParam.ParameterName = "@uploader";
                uploaderParam.Value = this.Get("uploader");
                IDataReader reader = this.conn.GetReader(commandText, new IDbDataParameter[] { fidParam, boardParam, uploaderParam });
                if (!reader.Read())
                {
                    reader.Close();
                    this.attachstatistic = " ";
                }
                else
                {
                    int count = (int)reader[0];
                    // Bytes become KB, and totals above 1000 KB are shown in MB. For example,
                    // 512,000 bytes shows as 500.0KB, and 2,097,152 bytes becomes 2048 KB, which
                    // is shown as 2.0MB.
                    double size = Convert.ToDouble(reader[1]) / 1024.0;
                    string unit = "KB";
                    reader.Close();
                    if (size > 1000.0)
                    {
                        size /= 1024.0;
                        unit = "MB";
                    }
                    this.attachstatistic = "此查询集合共<font color='#FF0000'>{0}</font>个附件,占用磁盘<font color='#FF0000'>{1}</font>";
                    this.attachstatistic = string.Format(this.attachstatistic, count, size.ToString("f1") + unit);
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            // Login is required before the designer setup and before the base page initialises.
            UtilityHandler.RequireLogin();
            this.InitializeComponent();
            base.OnInit(e);
        }

        private void InitializeComponent()
        {
            this.Load += new EventHandler(this.Page_Load);
        }

        /// <summary>
        /// Never returns null. Before RepeatAttachs fills the list, it stores and returns an empty
        /// array.
        /// </summary>
        protected Attach_list[] Attachs
        {
            get
            {
                if (this.AttachList == null)
                {
                    this.AttachList = new Attach_list[0];
                }
                return this.AttachList;
            }
        }
    }
}
