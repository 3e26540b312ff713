/*
 * Represents one album category row from the album-type table and reads category data from the
 * database. Static methods list every type, map a name to its id and map an id back to its name.
 * The instance method QueryTags pages through the distinct non-empty albumsubtype values that the
 * album table holds for this type's name, and stores them in tags. The query text is built the
 * same way for Access and SQL Server, and each query method turns an exception into a zero or
 * empty result.
 */
namespace Galraria.bbs.UI.Forum
{
    using Galraria.Data;
    using Galraria.Utils;
    using System;
    using System.Data;

    public class ALBUM_TYPE
    {
        private int _id = 0;
        private string _albumtype = "";
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }
        public string albumtype
        {
            get
            {
                return _albumtype;
            }
            set
            {
                _albumtype = value;
            }
        }
        /// <summary>
        /// Filled only by QueryTags, and stays null until a query returns rows; tagcount counts
        /// null as zero tags.
        /// </summary>
        private string[] _tags = null;
        public string[] tags
        {
            get
            {
                return _tags;
            }
            set
            {
                _tags = value;
            }
        }
        public int tagcount
        {
            get
            {
                if(_tags != null)
                {
                    return _tags.Length;
                }
                else
                {
                    return 0;
                }
            }
        }
        public ALBUM_TYPE()
        {
            _id = 0;
        }
        /// <summary>
        /// Leading and trailing spaces are removed from the name before it is stored.
        /// </summary>
        public ALBUM_TYPE(int _id_,string _albumtype_)
        {
            _id = _id_;

            _albumtype = _albumtype_.Trim();
        }
        /// <summary>
        /// Evaluated once, at type initialization, from the prefix current at that moment.
        /// </summary>
        public static string TableName = Galraria.Utils.Fetch.TablePrefix + "albumtype";
        /// <summary>
        /// Columns are qualified with the table name, giving
        /// "&lt;prefix&gt;albumtype.id,&lt;prefix&gt;albumtype.albumtype".
        /// </summary>
        public static string TableFields = ALBUM_TYPE.TableName + ".id," + ALBUM_TYPE.TableName + ".albumtype";
#region QueryTags
/// <summary>
/// Subtypes are ordered by albumsubtype descending. A page number of zero or less returns all of
/// them, page 1 takes the first pagesize, and later pages use the minimum of all preceding pages as
/// a cut-off. Returns the number of rows read.
/// </summary>
public int QueryTags (Galraria.Data.Connection conn,int _pagenum_,int _pagesize_)
{
    string strSql = "";
    if(_pagenum_ <= 0)
    {
        switch(conn.Provider)
        {
            case DbProviderEnum.Access:
            	strSql = "SELECT DISTINCT albumsubtype FROM " + ALBUM.TableName + " WHERE LEN(albumsubtype)>0" + " AND albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'" + " ORDER BY albumsubtype DESC";
            	break;
            case DbProviderEnum.SQLServer:
            	strSql = "SELECT DISTINCT albumsubtype FROM " + ALBUM.TableName + " WHERE LEN(albumsubtype)>0" + " AND albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'" + " ORDER BY albumsubtype DESC";
            	break;
        }
    }else if(_pagenum_ == 1)
    {
        switch(conn.Provider)
        {
            case DbProviderEnum.Access:
            	strSql = "SELECT DISTINCT TOP " + _pagesize_.ToString() + " albumsubtype FROM " + ALBUM.TableName + " WHERE LEN(albumsubtype)>0" + " AND albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'" + " ORDER BY albumsubtype DESC";
            	break;
            case DbProviderEnum.SQLServer:
            	strSql = "SELECT DISTINCT TOP " + _pagesize_.ToString() + " albumsubtype FROM " + ALBUM.TableName + " WHERE LEN(albumsubtype)>0" + " AND albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'" + " ORDER BY albumsubtype DESC";
            	break;
        }
    }else if(_pagenum_ > 1)
    {
        switch(conn.Provider)
        {
            case DbProviderEnum.Access:
            case DbProviderEnum.SQLServer:
            	// For pagesize 10 and page 3, the inner query takes the top 20 subtypes in
            	// descending order and MIN gives the 20th. The outer query then returns up to 10
            	// subtypes below it, ranks 21 to 30.
            	strSql = "SELECT DISTINCT TOP " + _pagesize_.ToString() + " albumsubtype FROM " + ALBUM.TableName + " WHERE LEN(albumsubtype)>0" + " AND albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'" + " AND albumsubtype < (SELECT MIN(albumsubtype) FROM (SELECT DISTINCT TOP " + ((_pagenum_ - 1) * _pagesize_).ToString() + " albumsubtype FROM " + ALBUM.TableName + " WHERE  LEN(albumsubtype)>0" + " AND albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'" + " ORDER BY albumsubtype DESC) AS da) " + " ORDER BY albumsubtype DESC";
            	break;
        }
    }
    try
    {
        DataTable tempDataTable = conn.GetDataTable(strSql);
        // With no rows, _tags keeps whatever it held before, while the method returns 0.
        if(tempDataTable.Rows.Count > 0)
        {
            _tags = new string[tempDataTable.Rows.Count];

            for(int i=0;i<tempDataTable.Rows.Count;i++)
            {
                _tags[i] = tempDataTable.Rows[i]["albumsubtype"].ToString();
            }
        }
        return tempDataTable.Rows.Count;
    }catch(Exception ex)
    {
        return 0;
    }
}
#endregion 
#region QueryAlbumType
/// <summary>
/// Fills the caller's array with every type ordered by id and returns the row count. With no rows
/// the array argument is left as passed in.
/// </summary>
public static int QueryAlbumType (Galraria.Data.Connection conn,ref ALBUM_TYPE[] _AlbumTypeArr)
{
    string strSql = "";
    switch(conn.Provider)
    {
        case DbProviderEnum.Access:
        	strSql = "SELECT " + TableFields + " FROM " + TableName + " ORDER BY id ASC";
        	break;
        case DbProviderEnum.SQLServer:
        	strSql = "SELECT " + TableFields + " FROM " + TableName + " ORDER BY id ASC";
        	break;
    }
    try
    {
        DataTable tempDataTable = conn.GetDataTable(strSql);
        if(tempDataTable.Rows.Count > 0)
        {
            _AlbumTypeArr = new ALBUM_TYPE[tempDataTable.Rows.Count];

            for(int i=0;i<tempDataTable.Rows.Count;i++)
            {
                // A non-numeric id makes Int32.Parse throw. The catch then returns 0, even though
                // earlier entries of the newly assigned array may already be filled.
                _AlbumTypeArr[i] = new ALBUM_TYPE(Int32.Parse(tempDataTable.Rows[i]["id"].ToString()),tempDataTable.Rows[i]["albumtype"].ToString());
            }
        }
        return tempDataTable.Rows.Count;
    }catch(Exception ex)
    {
        return 0;
    }
}
#endregion 
#region QueryIdByAlbumType
/// <summary>
/// Returns the id of the first row whose name matches the trimmed argument. It returns 0 when
/// nothing matches or the query fails, so 0 cannot tell these cases apart.
/// </summary>
public static int QueryIdByAlbumType (Galraria.Data.Connection conn,string _albumtype)
{
    string strSql = "";
    switch(conn.Provider)
    {
        case DbProviderEnum.Access:
        	strSql = "SELECT id FROM " + TableName + " WHERE albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'";
        	break;
        case DbProviderEnum.SQLServer:
        	strSql = "SELECT id FROM " + TableName + " WHERE albumtype='" + Text.SqlEncode(_albumtype.Trim()) + "'";
        	break;
    }
    try
    {
        DataTable tempDataTable = conn.GetDataTable(strSql);
        if(tempDataTable.Rows.Count > 0)
        {
            return Int32.Parse(tempDataTable.Rows[0]["id"].ToString());
        }else
        {
            return 0;
        }
    }catch(Exception ex)
    {
        return 0;
    }
}
#endregion 
#region QueryAlbumTypeById
/// <summary>
/// Reverse of QueryIdByAlbumType: yields the name for an id, or an empty string when there is no
/// match or any error.
/// </summary>
public static string QueryAlbumTypeById (Galraria.Data.Connection conn,int _albumtypeid)
{
    string strSql = "";
    switch(conn.Provider)
    {
        case DbProviderEnum.Access:
        	strSql = "SELECT albumtype FROM " + TableName + " WHERE id=" + _albumtypeid.ToString();
        	break;
        case DbProviderEnum.SQLServer:
        	strSql = "SELECT albumtype FROM " + TableName + " WHERE id=" + _albumtypeid.ToString();
        	break;
    }
    try
    {
        DataTable tempDataTable = conn.GetDataTable(strSql);
        if(tempDataTable.Rows.Count > 0)
        {
            return tempDataTable.Rows[0]["albumtype"].ToString();
        }else
        {
            return "";
        }
    }catch(Exception ex)
    {
        return "";
    }
}
#endregion 
    }
}
