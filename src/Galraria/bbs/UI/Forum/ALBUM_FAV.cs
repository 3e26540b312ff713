/*
 * Stores and queries favourites in the albumfav table, where each row links a user (id and name)
 * to a target given by favtype and favid. An instance holds one row's values: Insert writes it,
 * and the static methods delete rows by target, by album or by user, or read rows back into
 * arrays. Each method builds its SQL per connection provider (Access or SQL Server), runs it on
 * the given Connection, and turns any exception into false or 0. The static constructor builds the
 * table name and column lists once from the configured table prefix.
 */
namespace Galraria.bbs.UI.Forum
{
    using Galraria.Utils;
    using System;
    using Galraria.Data;
    using System.Data;

    public class ALBUM_FAV
    {
        public static string TableName;
        /// <summary>
        /// SQL Server column list: recdate is converted with style 120 to a char string and aliased
        /// recdt.
        /// </summary>
        public static string TableFields;
        /// <summary>
        /// Access column list: recdate is selected as is but still aliased recdt, so QueryFav can
        /// read one column name for either provider.
        /// </summary>
        public static string acTableFields;
        private int _userid = 0;
        private string _username = "";
        private int _favtype = 0;
        private int _favid = 0;
        /// <summary>
        /// Filled only when rows are read back; Insert never writes recdate, so a value set here is
        /// not stored.
        /// </summary>
        private string _recdate = "";
        public int userid
        {
            get
            {
                return _userid;
            }
            set
            {
                _userid = value;
            }
        }
        public string username
        {
            get
            {
                return _username;
            }
            set
            {
                _username = value;
            }
        }
        public int favtype
        {
            get
            {
                return _favtype;
            }
            set
            {
                _favtype = value;
            }
        }
        public int favid
        {
            get
            {
                return _favid;
            }
            set
            {
                _favid = value;
            }
        }
        public string recdate
        {
            get
            {
                return _recdate;
            }
            set
            {
                _recdate = value;
            }
        }
        public ALBUM_FAV()
        {
        }
        /// <summary>
        /// Leaves recdate empty, which does not matter because Insert does not send it.
        /// </summary>
        public ALBUM_FAV(int _userid_,string _username_,int _favtype_,int _favid_)
        {
            _userid = _userid_;
            _username = _username_;
            _favtype = _favtype_;
            _favid = _favid_;
        }
        /// <summary>
        /// Runs once, before the class is first used, so TablePrefix is read only at that moment
        /// and later changes to it are not picked up.
        /// </summary>
        static ALBUM_FAV()
        {
            TableName = Galraria.Utils.Fetch.TablePrefix + "albumfav";
            TableFields = ALBUM_FAV.TableName + ".userid," + ALBUM_FAV.TableName + ".username," + ALBUM_FAV.TableName + ".favtype," + ALBUM_FAV.TableName + ".favid,CONVERT(char," + ALBUM_FAV.TableName + ".recdate,120) AS recdt";
            acTableFields = ALBUM_FAV.TableName + ".userid," + ALBUM_FAV.TableName + ".username," + ALBUM_FAV.TableName + ".favtype," + ALBUM_FAV.TableName + ".favid," + ALBUM_FAV.TableName + ".recdate AS recdt";
        }
        #region Insert
        /// <summary>
        /// Returns true when Execute does not throw. The username goes through Text.SqlEncode
        /// inside quotes, while the numbers are written as plain integers.
        /// </summary>
        public bool Insert (Galraria.Data.Connection conn)
        {
            string strSql = "";
            UbbCode ubbcode = new UbbCode();
            // Both providers get the same INSERT text; any other provider leaves strSql empty, and
            // that empty string is still passed to Execute.
            switch(conn.Provider)
            {
                case DbProviderEnum.Access:
                	strSql = "INSERT INTO " + TableName + "(userid, username, favtype, favid)" + " VALUES(" + _userid.ToString() + ",'" + Text.SqlEncode(_username) + "'," + _favtype.ToString() + "," + _favid.ToString() + ")";
                	break;
                case DbProviderEnum.SQLServer:
                	strSql = "INSERT INTO " + TableName + "(userid, username, favtype, favid)" + " VALUES(" + _userid.ToString() + ",'" + Text.SqlEncode(_username) + "'," + _favtype.ToString() + "," + _favid.ToString() + ")";
                	break;
            }
            try
            {
                conn.Execute(strSql);
                return true;
            }catch(Exception ex)
            {
                return false;
            }
        }
        #endregion 
        #region DeleteAllFavForAlbum
        /// <summary>
        /// Removes every favtype 2 favourite whose favid is the id of a photo in the given album.
        /// The photo ids are looked up in ALBUM_PHOTO, so call this before that album's photo rows
        /// are deleted, or the subquery finds nothing and the favourites stay.
        /// </summary>
        public static bool DeleteAllFavForAlbum (Galraria.Data.Connection conn,int _albumid_)
        {
            string strSql = "";
            switch(conn.Provider)
            {
                case DbProviderEnum.Access:
                	// Access needs the DELETE * FROM form, while SQL Server uses DELETE followed
                	// by the table name.
                	strSql = "DELETE * FROM " + TableName + " WHERE favtype=2 AND favid IN(SELECT id FROM " + ALBUM_PHOTO.TableName + " WHERE albumid=" + _albumid_.ToString() + ")";
                	break;
                case DbProviderEnum.SQLServer:
                	strSql = "DELETE " + TableName + " WHERE favtype=2 AND favid IN(SELECT id FROM " + ALBUM_PHOTO.TableName + " WHERE albumid=" + _albumid_.ToString() + ")";
                	break;
            }
            try
            {
                conn.Execute(strSql);
                return true;
            }catch(Exception ex)
            {
                return false;
            }
        }
        #endregion 
        #region DeleteAllFav
        /// <summary>
        /// Removes every user's favourite of one target, such as when that target itself is
        /// removed.
        /// </summary>
        public static bool DeleteAllFav (Galraria.Data.Connection conn,int _favtype_,int _favid_)
        {
            string strSql = "";
            switch(conn.Provider)
            {
                case DbProviderEnum.Access:
                	strSql = "DELETE * FROM " + TableName + " WHERE favtype=" + _favtype_.ToString() + " AND favid=" + _favid_.ToString();
                	break;
                case DbProviderEnum.SQLServer:
                	strSql = "DELETE " + TableName + " WHERE favtype=" + _favtype_.ToString() + " AND favid=" + _favid_.ToString();
                	break;
            }
            try
            {
                conn.Execute(strSql);
                return true;
            }catch(Exception ex)
            {
                return false;
            }
        }
        #endregion 
        #region QueryFav
        /// <summary>
        /// Note the argument order, favid then favtype, which is the reverse of DeleteAllFav.
        /// Returns the number of rows found. _favs is replaced only when there is at least one row,
        /// so with zero rows the caller's array is left as it was.
        /// </summary>
        public static int QueryFav (Galraria.Data.Connection conn,ref ALBUM_FAV[] _favs,int _favid_,int _favtype_)
        {
            string strSql = "";
            switch(conn.Provider)
            {
                case DbProviderEnum.Access:
                	// Rows come back newest first.
                	strSql = "SELECT " + acTableFields + " FROM " + TableName + " WHERE favid=" + _favid_.ToString() + " AND favtype=" + _favtype_.ToString() + " ORDER BY recdate DESC";
                	break;
                case DbProviderEnum.SQLServer:
                	strSql = "SELECT " + TableFields + " FROM " + TableName + " WHERE favid=" + _favid_.ToString() + " AND favtype=" + _favtype_.ToString() + " ORDER BY recdate DESC";
                	break;
            }
            try
            {
                // If parsing fails partway through, the method returns 0, yet _favs may already
                // point to a new array that is only partly filled.
                DataTable tempDataTable = conn.GetDataTable(strSql);
                if(tempDataTable.Rows.Count > 0)
                {
                    _favs = new ALBUM_FAV[tempDataTable.Rows.Count];

                    for(int i=0;i<tempDataTable.Rows.Count;i++)
                    {
                        _favs[i] = new ALBUM_FAV();
                        _favs[i].userid = Int32.Parse(tempDataTable.Rows[i]["userid"].ToString());
                        _favs[i].username = tempDataTable.Rows[i]["username"].ToString();
                        _favs[i].favtype = Int32.Parse(tempDataTable.Rows[i]["favtype"].ToString());
                        _favs[i].favid = Int32.Parse(tempDataTable.Rows[i]["favid"].ToString());
                        // With SQL Server this is the style 120 text, for example 2000-01-31
                        // 13:05:00; with Access it is the raw date value's ToString, whose format
                        // follows the current culture.
                        _favs[i].recdate = tempDataTable.Rows[i]["recdt"].ToString();
                    }
                }
                return tempDataTable.Rows.Count;
            }catch(Exception ex)
            {
                return 0;
            }
        }
        #endregion 
        #region QueryFavByUserID
        /// <summary>
        /// Lists the users who favourited anything owned by _userid_: photos, matched as favtype 2
        /// favids against ALBUM_PHOTO ids, or albums, matched as any other favtype against ALBUM
        /// ids. UNION drops duplicate (userid, username) pairs, so a user who favourited two of the
        /// owner's photos and one album appears once.
        /// </summary>
        public static int QueryFavByUserID (Galraria.Data.Connection conn,ref ALBUM_FAV[] _favs,int _userid_,int _size_)
        {
            string strSql = "";
            switch(conn.Provider)
            {
                case DbProviderEnum.Access:
                // Both providers share a single query because it uses only syntax they both
                // accept.
                case DbProviderEnum.SQLServer:
                	strSql = "SELECT " + ALBUM_FAV.TableName + ".userid," + ALBUM_FAV.TableName + ".username FROM " + ALBUM_FAV.TableName + " WHERE " + ALBUM_FAV.TableName + ".favtype=2 AND " + ALBUM_FAV.TableName + ".favid IN(SELECT " + ALBUM_PHOTO.TableName + ".id FROM " + ALBUM_PHOTO.TableName + " WHERE " + ALBUM_PHOTO.TableName + ".userid=" + _userid_.ToString() + ")" + " UNION SELECT " + ALBUM_FAV.TableName + ".userid," + ALBUM_FAV.TableName + ".username FROM " + ALBUM_FAV.TableName + " WHERE " + ALBUM_FAV.TableName + ".favtype<>2 AND " + ALBUM_FAV.TableName + ".favid IN(SELECT " + ALBUM.TableName + ".id FROM " + ALBUM.TableName + " WHERE " + ALBUM.TableName + ".userid=" + _userid_.ToString() + ")";
                	break;
            }
            try
            {
                DataTable tempDataTable = conn.GetDataTable(strSql);
                if(tempDataTable.Rows.Count > 0)
                {
                    // Only userid and username are filled; favtype and favid stay 0 and recdate
                    // stays empty.
                    _favs = new ALBUM_FAV[tempDataTable.Rows.Count];

                    for(int i=0;i<tempDataTable.Rows.Count;i++)
                    {
                        _favs[i] = new ALBUM_FAV();
                        _favs[i].userid = Int32.Parse(tempDataTable.Rows[i]["userid"].ToString());
                        _favs[i].username = tempDataTable.Rows[i]["username"].ToString();
                    }
                }
                return tempDataTable.Rows.Count;
            }catch(Exception ex)
            {
                return 0;
            }
        }
        #endregion 
        #region DeleteFav
        /// <summary>
        /// Removes one user's favourite of one target. It returns true even when no row matched,
        /// since only an exception produces false.
        /// </summary>
        public static bool DeleteFav (Galraria.Data.Connection conn,int _userid_,int _favtype_,int _favid_)
        {
            string strSql = "";
            switch(conn.Provider)
            {
                case DbProviderEnum.Access:
                	strSql = "DELETE * FROM " + TableName + " WHERE userid = " + _userid_.ToString() + " AND favtype=" + _favtype_.ToString() + " AND favid=" + _favid_.ToString();
                	break;
                case DbProviderEnum.SQLServer:
                	strSql = "DELETE " + TableName + " WHERE userid = " + _userid_.ToString() + " AND favtype=" + _favtype_.ToString() + " AND favid=" + _favid_.ToString();
                	break;
            }
            try
            {
                conn.Execute(strSql);
                return true;
            }catch(Exception ex)
            {
                return false;
            }
        }
        #endregion 
    }
}
