/*
 * Holds one album photo record and the SQL code that loads, lists, inserts, updates and deletes
 * it. Every statement is built as text in two forms, one for Access and one for SQL Server, chosen
 * by conn.Provider, and then run through the Connection. List methods create a new ALBUM_PHOTO for
 * each row, place them in a ref array and return the row count. Single-record methods load the row
 * into this instance and return true or false. Pages after the first are found by taking rows
 * older than the oldest date on the earlier pages. Apart from QueryFav, which hands off to
 * ALBUM_FAV, each database method catches any exception and returns 0, false or an empty string.
 */
using System;
using System.Data;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    public class ALBUM_PHOTO //图片-ID
    {
        /// <summary>
        /// The prefix is read once, when the static fields are initialised. TableFields is used for
        /// SQL Server and turns uploaddate into text with CONVERT style 120 (yyyy-mm-dd hh:mi:ss).
        /// acTableFields is used for Access and returns the raw uploaddate. Both name that column
        /// uploaddt, so the row readers can read "uploaddt" whichever provider ran the query.
        /// </summary>
        public static string TableName = Galraria.Utils.Fetch.TablePrefix + "albumimg";
        //完整字段列表，一般用于查询单个记录
        public static string TableFields =
        TableName + ".id," + TableName + ".albumid," + TableName + ".userid," +
        TableName + ".username," + TableName + ".imgtitle," + TableName + ".imgtext," +
        TableName + ".clickcount," + TableName + ".bbscount," + TableName + ".favcount," +
        TableName + ".imgfile," + TableName + ".zoomfile," + TableName + ".filesize,CONVERT(char," + TableName + ".uploaddate,120) AS uploaddt";
        //完整字段列表，一般用于查询单个表的记录
        public static string acTableFields =
        TableName + ".id," + TableName + ".albumid," + TableName + ".userid," +
        TableName + ".username," + TableName + ".imgtitle," + TableName + ".imgtext," +
        TableName + ".clickcount," + TableName + ".bbscount," + TableName + ".favcount," +
        TableName + ".imgfile," + TableName + ".zoomfile," + TableName + ".filesize,"  + TableName + ".uploaddate AS uploaddt";
        /// <summary>
        /// An id of 0 means the instance is not bound to a row. Delete refuses any id of 0 or
        /// below, and Query and QueryNewByUserId set it back to 0 when no row matches.
        /// </summary>
        private int _id = 0;
        public int id
        {
            set { _id = value; }
            get { return _id; }
        }
        private int _albumid = 0;
        public int albumid
        {
            set { _albumid = value; }
            get { return _albumid; }
        }
        private int _userid = 0;
        public int userid
        {
            set { _userid = value; }
            get { return _userid; }
        }
        private string _username = "";
        public string username
        {
            set { _username = value; }
            get { return _username; }
        }
        private string _imgtitle = "";
        public string imgtitle
        {
            set { _imgtitle = value; }
            get { return _imgtitle; }
        }
        private string _imgtext = "";
        public string imgtext
        {
            set { _imgtext = value; }
            get { return _imgtext; }
        }
        private int _clickcount = 0;
        public int clickcount
        {
            set { _clickcount = value; }
            get { return _clickcount; }
        }
        private string _imgfile = "";
        public string imgfile
        {
            set { _imgfile = value; }
            get { return _imgfile; }
        }
        private string _zoomfile = "";
        public string zoomfile
        {
            set { _zoomfile = value; }
            get { return _zoomfile; }
        }
        private int _filesize = 0;
        public int filesize
        {
            set { _filesize = value; }
            get { return _filesize; }
        }
        /// <summary>
        /// Stored as text. It holds whatever the query returned under uploaddt, or under recdt in
        /// the favourites list, so its format depends on the provider.
        /// </summary>
        private string _uploaddate = "";
        public string uploaddate
        {
            set { _uploaddate = value; }
            get { return _uploaddate; }
        }
        private int _bbscount = 0;
        public int bbscount
        {
            set { _bbscount = value; }
            get { return _bbscount; }
        }
        private int _favcount = 0;
        public int favcount
        {
            set { _favcount = value; }
            get { return _favcount; }
        }
        /// <summary>
        /// Only QueryBbs fills this array, and there is no setter. It stays null until QueryBbs
        /// succeeds with at least one row and is set back to null when that query throws.
        /// </summary>
        private PHOTO_BBS[] _bbs = null;
        public PHOTO_BBS[] bbs
        {
            get { return _bbs; }
        }
        /// <summary>
        /// Gives 0 instead of throwing when no messages have been loaded, so callers can loop on it
        /// without a null check.
        /// </summary>
        public int BbsLen
        {
            get
            {
                if (_bbs == null)
                    return 0;
                return _bbs.Length;
            }
        }
        /// <summary>
        /// Query with bAlbum set creates this album or reuses it. When an instance already exists,
        /// Query only changes its id and loads it again instead of allocating a new one.
        /// </summary>
        private ALBUM _album = null;
        public ALBUM album
        {
            set { _album = value; }
            get { return _album; }
        }
        /// <summary>
        /// Filled by QueryFav and also writable from outside. FavsLen reads it the same
        /// null-tolerant way that BbsLen reads _bbs.
        /// </summary>
        private ALBUM_FAV[] _Favs = null;
        public ALBUM_FAV[] Favs
        {
            set { _Favs = value; }
            get { return _Favs; }
        }
        public int FavsLen
        {
            get
            {
                if (_Favs == null)
                    return 0;
                return _Favs.Length;
            }
        }
        /// <summary>
        /// Unlike the raw zoomfile property, this gives a displayable path. If
        /// Album_DataLayer.FileIsExist accepts the stored name, the name is prefixed with the
        /// "picuploadfiles" config setting; otherwise the path from NoExistPhoto is returned
        /// instead.
        /// </summary>
        public string ZoomFile
        {
            get
            {
                if (Album_DataLayer.FileIsExist(_zoomfile))
                    return Galraria.Utils.Config.Settings["picuploadfiles"] + _zoomfile;
                return Album_DataLayer.NoExistPhoto();
            }
        }
        /// <summary>
        /// Same rule as ZoomFile, applied to the full-size file name.
        /// </summary>
        public string ImgFile
        {
            get
            {
                if (Album_DataLayer.FileIsExist(_imgfile))
                    return Galraria.Utils.Config.Settings["picuploadfiles"] + _imgfile;
                return Album_DataLayer.NoExistPhoto();
            }
        }
        /// <summary>
        /// Converts the stored byte count to kilobytes as text. For example, 1536 bytes gives
        /// 1536/1024 = 1.5, which prints as "1.50" when the culture's default fixed-point digit
        /// count is two.
        /// </summary>
        public string FileSize
        {
            get
            {
                // A size of zero or below skips the division and gives the literal "0".
                if (_filesize > 0)
                    return string.Format("{0:f}", (float)_filesize / 1024d);
                return "0";
            }
        }
        /// <summary>
        /// Creates an unbound instance. Load it with QueryNewByUserId, or set id and call Query.
        /// </summary>
        public ALBUM_PHOTO()
        {
            _id = 0;
        }
        /// <summary>
        /// Only the id is set. Every other field keeps its default until Query is called.
        /// </summary>
        public ALBUM_PHOTO(int _photoid_)
        {
            _id = _photoid_;
        }
        /// <summary>
        /// A light lookup that reads just the title column, without creating an instance.
        /// </summary>
        public static string GetTitleById(Connection conn, int _photoid_)
        {
            string strSql = "";
            // Only the ACCESS and SQLSERVER providers get SQL text in this switch, as in every
            // switch below; any other provider leaves strSql empty, and it is passed to the
            // connection unchanged.
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    strSql = "SELECT imgtitle FROM " + Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE id=" + _photoid_.ToString();
                    break;
            }
            try
            {
                // If no row matches or the query throws, the caller gets an empty string in both
                // cases, so an empty title cannot be told apart from a missing photo.
                DataTable dt = conn.GetDataTable(strSql);
                if (dt.Rows.Count > 0)
                    return dt.Rows[0]["imgtitle"].ToString();
                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        //查询用户收藏图片列表
        public static int QueryFavPhotoListByUserId(Connection conn, ref ALBUM_PHOTO[] _PhotoArr, int _userid_, int pagenum, int pagesize)
        {
            // Lists a user's favourite photos by joining the favourites table to this table on
            // favid = id. Only favtype 2 rows for that user are kept, and the newest favourite
            // comes first.
            string strSql = "";
            // Page numbers of 1 or below, including 0 and negative values, all return the first
            // page, taken straight with TOP pagesize.
            if (pagenum <= 1)
            {
                switch (conn.Provider)
                {
                    case DbProviderEnum.ACCESS:
                        strSql = "SELECT TOP " + pagesize.ToString() + " " + Text.SqlEncode(acTableFields) + ","
                                 + Text.SqlEncode(ALBUM_FAV.TableName) + ".recdate as recdt "
                                 + " FROM " + Text.SqlEncode(ALBUM_FAV.TableName) + " INNER JOIN " + Text.SqlEncode(ALBUM_PHOTO.TableName)
                                 + " ON " + Text.SqlEncode(ALBUM_FAV.TableName) + ".favid=" + Text.SqlEncode(ALBUM_PHOTO.TableName)
                                 + ".id "
                                 + " WHERE " + Text.SqlEncode(ALBUM_FAV.TableName) + ".userid=" + _userid_.ToString() + " AND " + Text.SqlEncode(ALBUM_FAV.TableName) + ".favtype=2 "
                                 + " ORDER BY " + Text.SqlEncode(ALBUM_FAV.TableName) + ".recdate DESC";
                                 break;
                    // The SQL Server form converts the favourite's recdate with style 120, so
                    // recdt comes back as text just like uploaddt.
                    case DbProviderEnum.SQLSERVER:
                        strSql = "SELECT TOP " + pagesize.ToString() + " " + Text.SqlEncode(ALBUM_PHOTO.TableFields) + ",convert(char," + ALBUM_FAV.TableName + ".recdate, 120) as recdt "
                                 + " FROM " + Text.SqlEncode(ALBUM_FAV.TableName) + " INNER JOIN " + Text.SqlEncode(ALBUM_PHOTO.TableName)
                                 + " ON " + Text.SqlEncode(ALBUM_FAV.TableName) + ".favid=" + Text.SqlEncode(ALBUM_PHOTO.TableName)
                                 + ".id "
                                 + " WHERE " + Text.SqlEncode(ALBUM_FAV.TableName) + ".userid=" + _userid_.ToString() + " AND " + Text.SqlEncode(ALBUM_FAV.TableName) + ".favtype=2 "
                                 + " ORDER BY " + Text.SqlEncode(ALBUM_FAV.TableName) + ".recdate DESC";
                        break;
                }
            }
            else
            {
                // For a later page the inner query takes the newest (pagenum-1)*pagesize recdates
                // of this user's favourites, and the outer query takes the next rows older than
                // the oldest of them. For example, pagenum 3 with pagesize 10 scans the top 20
                // dates and then returns up to 10 rows older than the 20th.
                switch (conn.Provider)
                {
                    case DbProviderEnum.ACCESS:
                        strSql = "SELECT TOP " + pagesize.ToString() + " " + Text.SqlEncode(acTableFields) + ","
                                 + Text.SqlEncode(ALBUM_FAV.TableName) + ".recdate as recdt "
                                 + " FROM " + Text.SqlEncode(ALBUM_FAV.TableName) + " INNER JOIN " + Text.SqlEncode(ALBUM_PHOTO.TableName)
                                 + " ON " + Text.SqlEncode(ALBUM_FAV.TableName) + ".favid=" + Text.SqlEncode(ALBUM_PHOTO.TableName)
                                 + ".id "
                                 + " WHERE " + Text.SqlEncode(ALBUM_FAV.TableName) + ".recdate < (SELECT MIN(df1.recdate) FROM (SELECT TOP " + ((pagenum - 1) * pagesize).ToString() + " recdate FROM " + Text.SqlEncode(ALBUM_FAV.TableName) + " WHERE userid=" + _userid_.ToString() + " AND favtype=2 ORDER BY recdate DESC) AS df1) AND "
                                 + Text.SqlEncode(ALBUM_FAV.TableName) + ".userid=" + _userid_.ToString() + " AND "
                                 + Text.SqlEncode(ALBUM_FAV.TableName) + ".favtype=2 " + " ORDER BY " + Text.SqlEncode(ALBUM_FAV.TableName) + ".recdate DESC";
                                 break;
                    case DbProviderEnum.SQLSERVER:
                        // This branch builds the SQL Server statement without passing the table
                        // names and field list through Text.SqlEncode, unlike the three branches
                        // above.
                        strSql = "SELECT TOP " + pagesize.ToString() + " " + ALBUM_PHOTO.TableFields + ",convert(char," + ALBUM_FAV.TableName + ".recdate, 120) as recdt "
                         + " FROM " + ALBUM_FAV.TableName + " INNER JOIN " + ALBUM_PHOTO.TableName
                         + " ON " + ALBUM_FAV.TableName + ".favid=" + ALBUM_PHOTO.TableName
                         + ".id "
                         + " WHERE " + ALBUM_FAV.TableName + ".recdate < (SELECT MIN(df1.recdate) FROM (SELECT TOP " + ((pagenum - 1) * pagesize).ToString() + " recdate FROM " + ALBUM_FAV.TableName + " WHERE userid=" + _userid_.ToString() + " AND favtype=2 ORDER BY recdate DESC) AS df1) AND "
                         + ALBUM_FAV.TableName + ".userid=" + _userid_.ToString() + " AND "
                         + ALBUM_FAV.TableName + ".favtype=2 " + " ORDER BY " + ALBUM_FAV.TableName + ".recdate DESC";
                        break;
                }
            }
            try
            {
                // The mapping below also runs for Access, where recdt is the unconverted date, so
                // the stored text differs by provider.
                DataTable dt = conn.GetDataTable(strSql);
                int totalRec = dt.Rows.Count;
                // When no rows come back, _PhotoArr is not touched and keeps whatever the caller
                // passed in; only the return value of 0 tells the caller the list is empty.
                if (totalRec > 0)
                {
                    // The caller's array is replaced before the loop. If int.Parse throws on any
                    // row, the caller keeps this new, partly filled array while the method returns
                    // 0.
                    _PhotoArr = new ALBUM_PHOTO[totalRec];
                    int i;
                    for (i = 0; i < totalRec; i++)
                    {
                        _PhotoArr[i] = new ALBUM_PHOTO(int.Parse(dt.Rows[i]["id"].ToString()));
                        _PhotoArr[i].albumid = int.Parse(dt.Rows[i]["albumid"].ToString());
                        _PhotoArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
                        _PhotoArr[i].username = dt.Rows[i]["username"].ToString();
                        _PhotoArr[i].imgtitle = dt.Rows[i]["imgtitle"].ToString();
                        _PhotoArr[i].imgtext = dt.Rows[i]["imgtext"].ToString();
                        _PhotoArr[i].clickcount = int.Parse(dt.Rows[i]["clickcount"].ToString());
                        _PhotoArr[i].bbscount = int.Parse(dt.Rows[i]["bbscount"].ToString());
                        _PhotoArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
                        _PhotoArr[i].imgfile = dt.Rows[i]["imgfile"].ToString();
                        _PhotoArr[i].zoomfile = dt.Rows[i]["zoomfile"].ToString();
                        _PhotoArr[i].filesize = int.Parse(dt.Rows[i]["filesize"].ToString());
                        // In this list, uploaddate holds the time the photo was added to
                        // favourites (recdt), not the time it was uploaded.
                        _PhotoArr[i].uploaddate = dt.Rows[i]["recdt"].ToString();
                    }
                }
                return totalRec;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Loads the favourite records that point at this photo, using type 2, the same favtype the
        /// favourites list query filters on. The result is written into _Favs.
        /// </summary>
        public int QueryFav(Connection conn)
        {
            return ALBUM_FAV.QueryFav(conn, ref _Favs, _id, 2);
        }

        /// <summary>
        /// Counts photos whose parent album's ishowdo value is in the given comma-separated list.
        /// </summary>
        public static int GetPhotoTotal(Connection conn, string _ishowdo)
        {
            string strSql = "";
            //ishowdo 输入检查
            if (!Text.IsNumberList(_ishowdo))
            {
                // Used when Text.IsNumberList rejects _ishowdo. The method then stops and reports
                // a count of 0, and no SQL is built.
                UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
                return 0;
            }

            // _ishowdo is placed inside IN(...) as given, once it has passed the number-list check
            // above.
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    strSql = "SELECT COUNT(*) FROM " + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid "
                        + "WHERE " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ")";
                    break;
            }
            try
            {
                // The cast unboxes the scalar as an int. Any other boxed type, or a null, throws
                // and ends in the catch, which returns 0.
                return (int)conn.GetScalar(strSql);
            }
            catch (Exception)
            {
                return 0;
            }
        }

        //所有图片按上传日期排序
        public static int QueryPhotoByUploaddate(Connection conn, ref ALBUM_PHOTO[] _PhotoArr, string _ishowdo, int _pagenum, int _pagesize)
        {
            //ishowdo 输入检查
            if (!Text.IsNumberList(_ishowdo))
            {
                // Same check as GetPhotoTotal. A rejected list leaves _PhotoArr untouched and
                // returns 0.
                UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
                return 0;
            }
            string strSql = "";
            // Page 1 or below returns the newest uploads, limited to albums whose ishowdo value is
            // in the list.
            if (_pagenum <= 1)
            {
                switch (conn.Provider)
                {
                    case DbProviderEnum.ACCESS:
                        strSql = "SELECT TOP " + _pagesize.ToString() + " " + acTableFields + " FROM "
                        + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid "
                        + " WHERE " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ") ORDER BY uploaddate DESC";
                        break;
                    case DbProviderEnum.SQLSERVER:
                        strSql = "SELECT TOP " + _pagesize.ToString() + " " + TableFields + " FROM "
                        + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid "
                        + " WHERE " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ") ORDER BY uploaddate DESC";
                        break;
                }
            }
            else
            {
                // Later pages repeat both the join and the ishowdo filter inside the subquery, so
                // the cutoff date comes from the same set of photos that the outer query pages
                // through. For example, pagenum 2 with pagesize 12 finds the oldest of the newest
                // 12 upload dates, then takes 12 photos uploaded before it.
                switch (conn.Provider)
                {
                    case DbProviderEnum.ACCESS:
                        strSql = "SELECT TOP " + _pagesize.ToString() + " " + acTableFields + " FROM "
                        + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid " + " WHERE uploaddate < (SELECT MIN(uploaddate) FROM (SELECT TOP " + ((_pagenum - 1) * _pagesize).ToString() + " uploaddate FROM "
                        + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid WHERE " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ") ORDER BY uploaddate DESC) as da1) AND " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ")" + " ORDER BY uploaddate DESC";
                        break;
                    case DbProviderEnum.SQLSERVER:
                        strSql = "SELECT TOP " + _pagesize.ToString() + " " + TableFields + " FROM "
                        + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid " + " WHERE uploaddate < (SELECT MIN(uploaddate) FROM (SELECT TOP " + ((_pagenum - 1) * _pagesize).ToString() + " uploaddate FROM "
                        + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName
                        + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid WHERE " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ") ORDER BY uploaddate DESC) as da1) AND " + ALBUM.TableName + ".ishowdo IN(" + _ishowdo + ")" + " ORDER BY uploaddate DESC";
                        break;
                }
            }
            try
            {
                // Rows are mapped the same way as in the favourites list, except that uploaddate
                // comes from uploaddt, the photo's own upload time.
                DataTable dt = conn.GetDataTable(strSql);
                int totalRec = dt.Rows.Count;
                if (totalRec > 0)
                {
                    _PhotoArr = new ALBUM_PHOTO[totalRec];
                    int i;
                    for (i = 0; i < totalRec; i++)
                    {
                        _PhotoArr[i] = new ALBUM_PHOTO(int.Parse(dt.Rows[i]["id"].ToString()));
                        _PhotoArr[i].albumid = int.Parse(dt.Rows[i]["albumid"].ToString());
                        _PhotoArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
                        _PhotoArr[i].username = dt.Rows[i]["username"].ToString();
                        _PhotoArr[i].imgtitle = dt.Rows[i]["imgtitle"].ToString();
                        _PhotoArr[i].imgtext = dt.Rows[i]["imgtext"].ToString();
                        _PhotoArr[i].clickcount = int.Parse(dt.Rows[i]["clickcount"].ToString());
                        _PhotoArr[i].bbscount = int.Parse(dt.Rows[i]["bbscount"].ToString());
                        _PhotoArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
                        _PhotoArr[i].imgfile = dt.Rows[i]["imgfile"].ToString();
                        _PhotoArr[i].zoomfile = dt.Rows[i]["zoomfile"].ToString();
                        _PhotoArr[i].filesize = int.Parse(dt.Rows[i]["filesize"].ToString());
                        _PhotoArr[i].uploaddate = dt.Rows[i]["uploaddt"].ToString();
                    }
                }
                return totalRec;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns the top _pagesize rows of this table only, with no album join. _filter is
        /// inserted as given right after the table name, so it must be empty or a full clause such
        /// as one starting with WHERE. _orderfilter is inserted as given and always sorted in
        /// descending order.
        /// </summary>
        public static int GetPhoto(Connection conn, ref ALBUM_PHOTO[] _PhotoArr, string _orderfilter, string _filter, int _pagesize)
        {
            string strSql = "";
            // There is no page-number parameter, so only the first _pagesize rows can be reached
            // through this method.
            switch (conn.Provider)
            {
                case DbProviderEnum.ACCESS:
                    strSql = "SELECT TOP " + _pagesize.ToString() + " " + acTableFields + " FROM "
                    + ALBUM_PHOTO.TableName + " " + _filter + " ORDER BY " + _orderfilter + " DESC";
                    break;
                case DbProviderEnum.SQLSERVER:
                    strSql = "SELECT TOP " + _pagesize.ToString() + " " + TableFields + " FROM "
                    + ALBUM_PHOTO.TableName + " " + _filter + " ORDER BY " + _orderfilter + " DESC";
                    break;
            }
            try
            {
                // As in the other lists, zero rows leave _PhotoArr as passed in, and a parse
                // failure leaves a partly filled new array with a return of 0.
                DataTable dt = conn.GetDataTable(strSql);
                int totalRec = dt.Rows.Count;
                if (totalRec > 0)
                {
                    _PhotoArr = new ALBUM_PHOTO[totalRec];
                    int i;
                    for (i = 0; i < totalRec; i++)
                    {
                        _PhotoArr[i] = new ALBUM_PHOTO(int.Parse(dt.Rows[i]["id"].ToString()));
                        _PhotoArr[i].albumid = int.Parse(dt.Rows[i]["albumid"].ToString());
                        _PhotoArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
                        _PhotoArr[i].username = dt.Rows[i]["username"].ToString();
                        _PhotoArr[i].imgtitle = dt.Rows[i]["imgtitle"].ToString();
                        _PhotoArr[i].imgtext = dt.Rows[i]["imgtext"].ToString();
                        _PhotoArr[i].clickcount = int.Parse(dt.Rows[i]["clickcount"].ToString());
                        _PhotoArr[i].bbscount = int.Parse(dt.Rows[i]["bbscount"].ToString());
                        _PhotoArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
                        _PhotoArr[i].imgfile = dt.Rows[i]["imgfile"].ToString();
                        _PhotoArr[i].zoomfile = dt.Rows[i]["zoomfile"].ToString();
                        _PhotoArr[i].filesize = int.Parse(dt.Rows[i]["filesize"].ToString());
                        _PhotoArr[i].uploaddate = dt.Rows[i]["uploaddt"].ToString();
                    }
                }
                return totalRec;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        //查询用户的新上传图片
        public bool QueryNewByUserId(Connection conn, int userid)
        {
            // Loads the newest upload by the given user into this instance, replacing its current
            // fields. The userid argument shadows the property of the same name only inside this
            // method.
            string strSql = "";
            switch (conn.Provider)
            {
                case DbProviderEnum.ACCESS:
                    strSql = "SELECT TOP 1 " + acTableFields + " FROM " + ALBUM_PHOTO.TableName + " WHERE userid=" + userid.ToString() + " ORDER BY uploaddate DESC";
                    break;
                case DbProviderEnum.SQLSERVER:
                    strSql = "SELECT TOP 1 " + TableFields + " FROM " + ALBUM_PHOTO.TableName + " WHERE userid=" + userid.ToString() + " ORDER BY uploaddate DESC";
                    break;
            }
            try
            {
                DataTable dt = conn.GetDataTable(strSql);
                // Fields are assigned one after another. If a parse throws partway through, the
                // earlier fields already hold the new row's values while the method returns false.
                if (dt.Rows.Count > 0)
                {
                    _id = int.Parse(dt.Rows[0]["id"].ToString());
                    _albumid = int.Parse(dt.Rows[0]["albumid"].ToString());
                    _userid = int.Parse(dt.Rows[0]["userid"].ToString());
                    _username = dt.Rows[0]["username"].ToString();
                    _imgtitle = dt.Rows[0]["imgtitle"].ToString();
                    _imgtext = dt.Rows[0]["imgtext"].ToString();
                    _clickcount = int.Parse(dt.Rows[0]["clickcount"].ToString());
                    _bbscount = int.Parse(dt.Rows[0]["bbscount"].ToString());
                    _favcount = int.Parse(dt.Rows[0]["favcount"].ToString());
                    _imgfile = dt.Rows[0]["imgfile"].ToString();
                    _zoomfile = dt.Rows[0]["zoomfile"].ToString();
                    _filesize = int.Parse(dt.Rows[0]["filesize"].ToString());
                    _uploaddate = dt.Rows[0]["uploaddt"].ToString();
                    return true;
                }
                else
                {
                    // A user with no photos leaves this instance unbound (id 0), which is what
                    // Delete and the update methods check or rely on.
                    _id = 0;
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Reloads the row for the current _id, so set id first. With bAlbum true, the parent album
        /// is loaded as well.
        /// </summary>
        public bool Query(Connection conn, bool bAlbum)
        {
            string strSql = "";
            switch (conn.Provider)
            {
                case DbProviderEnum.ACCESS:
                    // The INNER JOIN to the album table, aliased da, means a photo whose album row
                    // no longer exists returns no row, so this method resets id to 0 and returns
                    // false.
                    strSql = "SELECT " + acTableFields + " FROM " + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName + " da ON da.id = "
                    + ALBUM_PHOTO.TableName + ".albumid WHERE " + ALBUM_PHOTO.TableName + ".id = " + _id.ToString();
                    break;
                case DbProviderEnum.SQLSERVER:
                    strSql = "SELECT " + TableFields + " FROM " + ALBUM_PHOTO.TableName + " INNER JOIN " + ALBUM.TableName + " da ON da.id = "
                    + ALBUM_PHOTO.TableName + ".albumid WHERE " + ALBUM_PHOTO.TableName + ".id = " + _id.ToString();
                    break;
            }
            try
            {
                DataTable dt = conn.GetDataTable(strSql);
                if (dt.Rows.Count > 0)
                {
                    _id = int.Parse(dt.Rows[0]["id"].ToString());
                    _albumid = int.Parse(dt.Rows[0]["albumid"].ToString());
                    _userid = int.Parse(dt.Rows[0]["userid"].ToString());
                    _username = dt.Rows[0]["username"].ToString();
                    _imgtitle = dt.Rows[0]["imgtitle"].ToString();
                    _imgtext = dt.Rows[0]["imgtext"].ToString();
                    _clickcount = int.Parse(dt.Rows[0]["clickcount"].ToString());
                    _bbscount = int.Parse(dt.Rows[0]["bbscount"].ToString());
                    _favcount = int.Parse(dt.Rows[0]["favcount"].ToString());
                    _imgfile = dt.Rows[0]["imgfile"].ToString();
                    _zoomfile = dt.Rows[0]["zoomfile"].ToString();
                    _filesize = int.Parse(dt.Rows[0]["filesize"].ToString());
                    _uploaddate = dt.Rows[0]["uploaddt"].ToString();
                    // The album is loaded only after every photo field is set, because the album
                    // id comes from the row just read.
                    if (bAlbum)
                    {
                        if (_album == null)
                            _album = new ALBUM(_albumid);
                        else
                            _album.id = _albumid;
                        // The method's return value reflects only the photo row, not the result of
                        // this album query.
                        _album.QueryAlbum(conn);
                    }
                    return true;
                }
                else
                {
                    _id = 0;
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Inserts a new row from the current fields. id, the three counters and the upload date
        /// are left out of the column list, so the table supplies their values, and this instance's
        /// id does not change after the insert.
        /// </summary>
        public bool Insert(Connection conn)
        {
            string strSql = "";
            // The UbbCode instance provides FilterXSS for the text columns. Filtering runs first
            // and Text.SqlEncode runs last, so the quoting applies to the text that is actually
            // stored.
            UbbCode ubb = new UbbCode();
                switch (conn.Provider)
                {
                    case DbProviderEnum.SQLSERVER:
                    case DbProviderEnum.ACCESS:
                        // Username goes through Text.SqlEncode only; title, text and both file
                        // names go through FilterXSS and then Text.SqlEncode.
                        strSql = "INSERT INTO " + ALBUM_PHOTO.TableName
                            + "(albumid,userid,username,imgtitle,imgtext,imgfile"
                            + ",zoomfile,filesize) VALUES("
                            + _albumid.ToString() + "," + _userid.ToString() + ",'" + Text.SqlEncode(_username) + "','" + Text.SqlEncode(ubb.FilterXSS(_imgtitle)) + "','" + Text.SqlEncode(ubb.FilterXSS(_imgtext))
                            + "','" + Text.SqlEncode(ubb.FilterXSS(_imgfile)) + "','" + Text.SqlEncode(ubb.FilterXSS(_zoomfile)) + "'," + _filesize.ToString() + ")";
                        break;
                }
                try
                {
                    conn.Execute(strSql);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
        }

        /// <summary>
        /// Removes only this photo's row. Message and favourite rows that refer to it are not
        /// touched here.
        /// </summary>
        public bool Delete(Connection conn)
        {
            // An unbound instance (id 0 or below) returns false without any SQL being built.
            if (_id <= 0)
                return false;
            string strSql = "";
            switch (conn.Provider)
            {
                // Access requires the DELETE * FROM form.
                case DbProviderEnum.ACCESS:
                    strSql = "DELETE * FROM " + ALBUM_PHOTO.TableName + " WHERE id=" + _id.ToString();
                    break;
                // SQL Server accepts the table name directly after DELETE with FROM omitted.
                case DbProviderEnum.SQLSERVER:
                    strSql = "DELETE " + ALBUM_PHOTO.TableName + " WHERE id=" + _id.ToString();
                    break;
            }
            try
            {
                conn.Execute(strSql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
       

        /// <summary>
        /// 更新图片文件名
        /// </summary>
        /// <returns></returns>
        public bool UpdatePhotoFile(Connection conn)
        {
            // Writes the current imgfile, zoomfile and filesize to the row with this id. Set those
            // fields before calling, because nothing in memory changes here.
            string strSql = "";
            UbbCode ubbClass = new UbbCode();
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    strSql = "UPDATE " + ALBUM_PHOTO.TableName + " SET imgfile = '" + Text.SqlEncode(ubbClass.FilterXSS(_imgfile))
                        + "',zoomfile = '" + Text.SqlEncode(ubbClass.FilterXSS(_zoomfile)) + "',filesize=" + _filesize.ToString() + " WHERE id=" + _id.ToString();
                    break;
            }

            try
            {
                conn.Execute(strSql);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 清除图片点击数
        /// </summary>
        public bool ClearPhotoClickCount(Connection conn)
        {
            string strSql = "";
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    // Resets the stored counter to zero for the row with this id.
                    strSql = "UPDATE " + ALBUM_PHOTO.TableName + " SET clickcount=0 WHERE id=" + _id.ToString();
                    break;
            }
            try
            {
                conn.Execute(strSql);
                // The in-memory counter changes only after Execute returns without an exception,
                // so a failed update leaves both the row and the field as they were.
                _clickcount = 0;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 更新图片点击数
        /// </summary>
        public bool UpdatePhotoClickCount(Connection conn)
        {
            string strSql = "";
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    // The addition happens in SQL, so the counter is increased from the row's
                    // current value rather than from the value this instance loaded.
                    strSql = "UPDATE " + ALBUM_PHOTO.TableName + " SET clickcount=clickcount+1 WHERE id=" + _id.ToString();
                    break;
            }
            try
            {
                conn.Execute(strSql);
                // Keeps the loaded value in step with the row by adding one after a successful
                // update.
                _clickcount++;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 更新图片留言数
        /// </summary>
        public bool UpdatePhotoBbsCount(Connection conn, int offset)
        {
            string strSql = "";
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    // offset may be negative to decrement. For example, offset -1 produces
                    // "bbscount=bbscount+-1", which the database evaluates as subtracting 1.
                    strSql = "UPDATE " + ALBUM_PHOTO.TableName + " SET bbscount=bbscount+" + offset.ToString() + " WHERE id=" + _id.ToString();
                    break;
            }
            try
            {
                conn.Execute(strSql);
                // Applies the same offset in memory, only once the SQL has run.
                _bbscount += offset;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 更新图片收藏数
        /// </summary>
        public bool UpdatePhotoFavCount(Connection conn, int offset)
        {
            string strSql = "";
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    // Works like UpdatePhotoBbsCount but on favcount, with the same handling of
                    // negative offsets.
                    strSql = "UPDATE " + ALBUM_PHOTO.TableName + " SET favcount=favcount+" + offset.ToString() + " WHERE id=" + _id.ToString();
                    break;
            }
            try
            {
                conn.Execute(strSql);
                // The in-memory favcount is changed by the same offset, after success only.
                _favcount += offset;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool UpdatePhotoTitle(Connection conn, string _newTitle, string _newText)
        {
            string strSql = "";
            UbbCode ubbClass = new UbbCode();
            switch (conn.Provider)
            {
                case DbProviderEnum.SQLSERVER:
                case DbProviderEnum.ACCESS:
                    // The table name is built from Fetch.TablePrefix plus "albumimg", the same
                    // value as TableName. The stored values are passed through FilterXSS.
                    strSql = "UPDATE " + Fetch.TablePrefix + "albumimg SET imgtitle='" + Text.SqlEncode(ubbClass.FilterXSS(_newTitle)) + "',imgtext='" + Text.SqlEncode(ubbClass.FilterXSS(_newText)) + "' WHERE id=" + _id.ToString();
                    break;
            }
            try
            {
                conn.Execute(strSql);
                // The fields receive the unfiltered arguments while the database stores the
                // filtered ones, so the two may differ until Query reloads the row.
                _imgtitle = _newTitle;
                _imgtext = _newText;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// 查询相关图片的留言
        /// </summary>
        public int QueryBbs(Connection conn, int _pagenum, int _pagesize)
        {
            string strSql = "";
            // A _pagenum of 0 returns every message for this photo, with no TOP limit, newest
            // first.
            if (_pagenum == 0)
            {
                switch (conn.Provider)
                {
                    case DbProviderEnum.ACCESS:
                        strSql = "SELECT " + PHOTO_BBS.acTableFields + " FROM "
                        + PHOTO_BBS.TableName + " WHERE imgid=" + _id.ToString() + " ORDER BY createdate DESC";
                        break;
                    case DbProviderEnum.SQLSERVER:
                        strSql = "SELECT " + PHOTO_BBS.TableFields + " FROM "
                        + PHOTO_BBS.TableName + " WHERE imgid=" + _id.ToString() + " ORDER BY createdate DESC";
                        break;
                }
            }
            else
                if (_pagenum == 1)
                {
                    // Page 1 returns the newest _pagesize messages.
                    switch (conn.Provider)
                    {
                        case DbProviderEnum.ACCESS:
                            strSql = "SELECT TOP " + _pagesize.ToString() + " " + PHOTO_BBS.acTableFields + " FROM "
                            + PHOTO_BBS.TableName + " WHERE imgid=" + _id.ToString() + " ORDER BY createdate DESC";
                            break;
                        case DbProviderEnum.SQLSERVER:
                            strSql = "SELECT TOP " + _pagesize.ToString() + " " + PHOTO_BBS.TableFields + " FROM "
                            + PHOTO_BBS.TableName + " WHERE imgid=" + _id.ToString() + " ORDER BY createdate DESC";
                            break;
                    }
                }
                else
                {
                    // Later pages use the same date cutoff as the photo lists. For example,
                    // pagenum 2 with pagesize 5 takes the oldest createdate among the newest 5
                    // messages and returns up to 5 messages created before it.
                    switch (conn.Provider)
                    {
                        case DbProviderEnum.ACCESS:
                            strSql = "SELECT TOP " + _pagesize.ToString() + " " + PHOTO_BBS.acTableFields + " FROM " + PHOTO_BBS.TableName
                                + " WHERE createdate < (SELECT MIN(createdate) FROM (SELECT TOP " + ((_pagenum - 1) * _pagesize).ToString() + " createdate FROM " + PHOTO_BBS.TableName + " WHERE imgid=" + _id.ToString()
                                + " ORDER BY createdate DESC) AS di) AND imgid=" + _id.ToString() + " ORDER BY createdate DESC";
                            break;
                        case DbProviderEnum.SQLSERVER:
                            strSql = "SELECT TOP " + _pagesize.ToString() + " " + PHOTO_BBS.TableFields + " FROM " + PHOTO_BBS.TableName
                                + " WHERE createdate < (SELECT MIN(createdate) FROM (SELECT TOP " + ((_pagenum - 1) * _pagesize).ToString() + " createdate FROM " + PHOTO_BBS.TableName + " WHERE imgid=" + _id.ToString()
                                + " ORDER BY createdate DESC) AS di) AND imgid=" + _id.ToString() + " ORDER BY createdate DESC";
                            break;
                    }
                }
            try
            {
                DataTable dt = conn.GetDataTable(strSql);
                int totalRec = dt.Rows.Count;
                if (totalRec > 0)
                {
                    _bbs = new PHOTO_BBS[totalRec];
                    int i;
                    for (i = 0; i < totalRec; i++)
                    {
                        // Each row is built through the PHOTO_BBS constructor from imgid, userid,
                        // username, bbstext, newphoto and newphototitle, and then given its own
                        // id.
                        _bbs[i] = new PHOTO_BBS(int.Parse(dt.Rows[i]["imgid"].ToString()), int.Parse(dt.Rows[i]["userid"].ToString())
                            , dt.Rows[i]["username"].ToString(), dt.Rows[i]["bbstext"].ToString(), dt.Rows[i]["newphoto"].ToString()
                            , dt.Rows[i]["newphototitle"].ToString());
                        _bbs[i].id = int.Parse(dt.Rows[i]["id"].ToString());
                        // Reads a column named cdt, so the PHOTO_BBS field lists must produce that
                        // alias for both providers.
                        _bbs[i].createdate = dt.Rows[i]["cdt"].ToString();
                    }
                }
                return totalRec;
            }
            catch (Exception)
            {
                // A failed query clears the array so BbsLen reports 0. A query that returns no
                // rows instead leaves any earlier array in place.
                _bbs = null;
                return 0;
            }
        }
    }
}
