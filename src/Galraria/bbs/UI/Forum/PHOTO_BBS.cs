/*
 * Maps rows of the comment table (a shared prefix plus albumbbs) to PHOTO_BBS objects and back,
 * building separate SQL text for Access and SQL Server. Instance methods work on one comment:
 * Query fills the object by its id, Insert writes the fields set by the six-argument constructor,
 * and Delete removes by id. Static methods work on sets: DeleteAllBbs clears one photo's comments,
 * and the count and page pairs select comments whose imgid belongs to photos of a given album or
 * user, newest first. Database errors are caught and reported as false or 0.
 */
namespace Galraria.bbs.UI.Forum
{
	using System;
	public class PHOTO_BBS		// 相册评论
	{
		/// <summary>
		/// Full table name, set once in the static constructor; several SQL strings below also use
		/// it without SqlEncode.
		/// </summary>
		public static string TableName;
		/// <summary>
		/// SQL Server column list; createdate is formatted with CONVERT style 120 (yyyy-mm-dd
		/// hh:mi:ss) and aliased cdt.
		/// </summary>
		public static string TableFields;
		/// <summary>
		/// Access column list; createdate comes back as stored, under the same alias cdt, so every
		/// row reader can use one column name for both providers.
		/// </summary>
		public static string acTableFields;
		private int _id = 0;
		private int _imgid = 0;
		private int _userid = 0;
		private string _username = "";
		private string _bbstext = "";
		private string _newphoto = "";
		private string _newphototitle = "";
		/// <summary>
		/// Filled from the cdt column when reading; Insert never writes it.
		/// </summary>
		private string _createdate = "";

		public int id
		{
			get { return _id; }
			set { _id = value; }
		}
		public int imgid
		{
			get { return _imgid; }
			set { _imgid = value; }
		}
		public int userid
		{
			get { return _userid; }
			set { _userid = value; }
		}
		public string username
		{
			get { return _username; }
			set { _username = value; }
		}
		public string bbstext
		{
			get { return _bbstext; }
			set { _bbstext = value; }
		}
		public string newphoto
		{
			get { return _newphoto; }
			set { _newphoto = value; }
		}
		public string newphototitle
		{
			get { return _newphototitle; }
			set { _newphototitle = value; }
		}
		public string createdate
		{
			get { return _createdate; }
			set { _createdate = value; }
		}

		/// <summary>
		/// Runs before the first use of any member of the class, so the three strings are ready
		/// before any statement is built.
		/// </summary>
		static PHOTO_BBS()
		{
			TableName = Utils.Fetch.TablePrefix + "albumbbs";
			TableFields = TableName + ".id," + TableName + ".imgid," + TableName + ".userid," + TableName + ".username," + TableName + ".bbstext," +
							TableName + ".newphoto," + TableName + ".newphototitle,CONVERT(char," + TableName + ".createdate, 120) AS cdt";
			acTableFields = TableName + ".id," + TableName + ".imgid," + TableName + ".userid," + TableName + ".username," + TableName + ".bbstext," +
							TableName + ".newphoto," + TableName + ".newphototitle," + TableName + ".createdate AS cdt";
		}

		/// <summary>
		/// Used by the page readers, which then set each property from a row; id stays 0 until
		/// Query or a reader sets it.
		/// </summary>
		public PHOTO_BBS()
		{
			_id = 0;
		}
		/// <summary>
		/// Prepares a new comment for Insert. Each string argument is trimmed, so none may be null;
		/// id and createdate keep their defaults because Insert does not write them.
		/// </summary>
		public PHOTO_BBS(int _imgid_, int _userid_, string _username_, string _bbstext_, string _newphoto_, string _newphototitle_)
		{
			_imgid = _imgid_;
			_userid = _userid_;
			_username = _username_.Trim();
			_bbstext = _bbstext_.Trim();
			_newphoto = _newphoto_.Trim();
			_newphototitle = _newphototitle_.Trim();
		}

		//在conn上只读取数据库
		public bool Query(Data.Connection conn)
		{
			string sqlText = "";
			System.Data.DataTable dt;

			// Looks up the row whose id equals _id, so id must be set before calling. Only these
			// two providers get a statement; for any other, sqlText stays empty and is still sent.
			switch (conn.Provider)
			{
				case Galraria.Utils.DbProviderEnum.ACCESS :
					sqlText = "SELECT " + acTableFields + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE id=" + _id.ToString();
					break;
				case Galraria.Utils.DbProviderEnum.SqlServer :
					sqlText = "SELECT " + TableFields + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE id=" + _id.ToString();
					break;
			}
			try
			{
				dt = conn.GetDataTable(sqlText);
				// Only the first row is read; false here means no row had this id and the fields
				// are unchanged.
				if(dt.Rows.Count > 0)
				{
					// A null column turns into an empty string and int.Parse throws; the catch
					// returns false, but fields assigned before the failing one are already
					// overwritten.
					id = int.Parse(dt.Rows[0]["id"].ToString());
					imgid = int.Parse(dt.Rows[0]["imgid"].ToString());
					userid = int.Parse(dt.Rows[0]["userid"].ToString());
					username = dt.Rows[0]["username"].ToString();
					bbstext = dt.Rows[0]["bbstext"].ToString();
					newphoto = dt.Rows[0]["newphoto"].ToString();
					newphototitle = dt.Rows[0]["newphototitle"].ToString();
					createdate = dt.Rows[0]["cdt"].ToString();
					return true;
				}
				else
				{
					return false;
				}
			}
			catch(Exception)
			{
				return false;
			}
		}
		//在conn上只往数据库中插入数据
		public bool Insert(Data.Connection conn)
		{
			string sqlText = "";
			// FilterXSS is applied to the text, photo and title fields before SqlEncode; the
			// username only goes through SqlEncode.
			Utils.UbbCode u = new Utils.UbbCode();
			bool bResult;

			Utils.DbProviderEnum db = conn.Provider;
			switch (db)
			{
				case Galraria.Utils.DbProviderEnum.SqlServer :
				case Galraria.Utils.DbProviderEnum.ACCESS :
					// Both providers share one statement. Numbers are written as plain digits and
					// strings inside single quotes; for imgid 5 and userid 7 the VALUES list
					// starts 5,7,'...
					sqlText = "INSERT INTO " + TableName + "(imgid, userid, username, bbstext, newphoto, newphototitle) VALUES(" + _imgid.ToString() + "," + _userid.ToString() + ",'" +
								Utils.Text.SqlEncode(_username) + "','" + Utils.Text.SqlEncode(u.FilterXSS(_bbstext)) + "','" + Utils.Text.SqlEncode(u.FilterXSS(_newphoto)) + "','" + Utils.Text.SqlEncode(u.FilterXSS(_newphototitle)) + "')";
					break;
			}
			try
			{
				// True means Execute returned without an exception; no affected-row count is
				// checked.
				conn.Execute(sqlText);
				bResult = true;
			}
			catch(Exception)
			{
				bResult = false;
			}
			return bResult;
		}
		//在conn上只删除数据库数据
		public bool Delete(Data.Connection conn)
		{
			string sqlText = "";

			// Access needs DELETE * FROM, SQL Server the DELETE table form; both match on _id, and
			// a call that matches no row still returns true.
			switch (conn.Provider)
			{
				case Galraria.Utils.DbProviderEnum.ACCESS :
					sqlText = "DELETE * FROM " + Utils.Text.SqlEncode(TableName) + " WHERE id=" + _id.ToString();
					break;
				case Galraria.Utils.DbProviderEnum.SqlServer :
					sqlText = "DELETE " + Utils.Text.SqlEncode(TableName) + " WHERE id=" + _id.ToString();
					break;
			}
			try
			{
				conn.Execute(sqlText);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Removes every comment whose imgid equals _photoid, with the same provider split and the
		/// same true-unless-it-throws result as Delete.
		/// </summary>
		public static bool DeleteAllBbs(Data.Connection conn, int _photoid)
		{
			string sqlText = "";

			switch (conn.Provider)
			{
				case Galraria.Utils.DbProviderEnum.ACCESS :
					sqlText = "DELETE * FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid=" + _photoid.ToString();
					break;
				case Galraria.Utils.DbProviderEnum.SqlServer :
					sqlText = "DELETE " + Utils.Text.SqlEncode(TableName) + " WHERE imgid=" + _photoid.ToString();
					break;
			}
			try
			{
				conn.Execute(sqlText);
				return true;
			}
			catch(Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Counts comments on one album's photos: the subquery collects ids from ALBUM_PHOTO's
		/// table where albumid matches, and imgid must be among them.
		/// </summary>
		public static int GetBbsTotalByAlbumId(Data.Connection conn, int _albumid_)
		{
			string sqlText = "";
			int totalrec;
			Utils.DbProviderEnum db = conn.Provider;
			switch (db)
			{
				case Galraria.Utils.DbProviderEnum.SqlServer :
				case Galraria.Utils.DbProviderEnum.ACCESS :
					sqlText = "SELECT COUNT(*) FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE albumid=" + _albumid_.ToString() + ")";
					break;
			}
			try
			{
				// Any exception, including the unboxing cast if the scalar is not exactly an int,
				// gives 0.
				totalrec = (int)conn.GetScalar(sqlText);
			}
			catch(Exception)
			{
				totalrec =0;
			}
			return totalrec;
		}

		/// <summary>
		/// Fills _bbs with one page of an album's comments, newest first, and returns how many rows
		/// came back; a _pagenum of 1 or less gives the first page.
		/// </summary>
		public static int QueryBbsByAlbumId(Data.Connection conn, ref PHOTO_BBS[] _bbs, int _albumid_, int _pagenum, int _size_)
		{
			string sqlText = "";
			System.Data.DataTable dt;
			int i, nm;
			if (_pagenum <=1)
			{
				switch (conn.Provider)
				{
					case Galraria.Utils.DbProviderEnum.ACCESS :
						sqlText = "SELECT TOP " + _size_.ToString() + " " + acTableFields + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid IN(SELECT id FROM " + ALBUM_PHOTO.TableName + " WHERE albumid=" + _albumid_.ToString() + ") ORDER BY createdate DESC";
						break;
					case Galraria.Utils.DbProviderEnum.SqlServer :
						sqlText = "SELECT TOP " + _size_.ToString() + " " + TableFields + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid IN(SELECT id FROM " + ALBUM_PHOTO.TableName + " WHERE albumid=" + _albumid_.ToString() + ") ORDER BY createdate DESC";
						break;
				}
			}
			else
			{
				switch (conn.Provider)
				{
					case Galraria.Utils.DbProviderEnum.ACCESS :
						// Skips earlier pages by date: the inner TOP (pagenum-1)*size query takes
						// the comments already shown, MIN finds the oldest of them, and the outer
						// query takes the next size comments older than that. For page 3 of size
						// 10 the inner query takes 20 rows and the result is up to 10 comments
						// older than the 20th.
						sqlText = "SELECT TOP " + _size_.ToString() + " " + acTableFields + " FROM " + TableName + " WHERE createdate < (SELECT MIN(createdate) FROM (SELECT TOP " + ((_pagenum-1)*_size_).ToString() + " createdate FROM " + TableName + " WHERE imgid in(select id from " + ALBUM_PHOTO.TableName + " WHERE albumid=" + _albumid_.ToString() + ") order by createdate DESC) AS ab1) AND imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE albumid=" + _albumid_.ToString() + ") ORDER BY createdate DESC";
						break;
					case Galraria.Utils.DbProviderEnum.SqlServer :
						sqlText = "SELECT TOP " + _size_.ToString() + " " + Utils.Text.SqlEncode(TableFields) + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE createdate < (SELECT MIN(createdate) FROM (SELECT TOP " + ((_pagenum-1)*_size_).ToString() + " createdate FROM " + TableName + " WHERE imgid in(select id from " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE albumid=" + _albumid_.ToString() + ") order by createdate DESC) AS ab1) AND imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE albumid=" + _albumid_.ToString() + ") ORDER BY createdate DESC";
						break;
				}
			}
			try
			{
				dt = conn.GetDataTable(sqlText);
				// With no rows _bbs is not reassigned, so the caller's array keeps whatever it
				// held; callers should rely on the returned count, not the array length.
				if (dt.Rows.Count > 0)
				{
					_bbs = new PHOTO_BBS[dt.Rows.Count];
					for (i =0; i < dt.Rows.Count; i++)
					{
						// Each element is built with the default constructor and filled column by
						// column, as in Query.
						_bbs[i] = new PHOTO_BBS();
						_bbs[i].id = int.Parse(dt.Rows[i]["id"].ToString());
						_bbs[i].imgid = int.Parse(dt.Rows[i]["imgid"].ToString());
						_bbs[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_bbs[i].username = dt.Rows[i]["username"].ToString();
						_bbs[i].bbstext = dt.Rows[i]["bbstext"].ToString();
						_bbs[i].newphoto = dt.Rows[i]["newphoto"].ToString();
						_bbs[i].newphototitle = dt.Rows[i]["newphototitle"].ToString();
						_bbs[i].createdate = dt.Rows[i]["cdt"].ToString();
					}
				}
				nm = dt.Rows.Count;
			}
			catch(Exception)
			{
				// On any error the caller gets a null array and 0, even if some rows were already
				// read.
				_bbs = null;
				nm = 0;
			}
			return nm;
		}

		/// <summary>
		/// Counts comments on photos whose ALBUM_PHOTO row has this userid; the comment table's own
		/// userid column is not used.
		/// </summary>
		public static int GetBbsTotalByUserId(Data.Connection conn, int _userid_)
		{
			string sqlText = "";
			int totalrec;
			Utils.DbProviderEnum db = conn.Provider;
			switch (db)
			{
				case Galraria.Utils.DbProviderEnum.SqlServer :
				case Galraria.Utils.DbProviderEnum.ACCESS :
					sqlText = "SELECT COUNT(*) FROM " + TableName + " WHERE imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ")";
					break;
			}
			try
			{
				totalrec = (int)conn.GetScalar(sqlText);
			}
			catch(Exception)
			{
				totalrec =0;
			}
			return totalrec;
		}

		/// <summary>
		/// Counterpart of QueryBbsByAlbumId filtered by the photo's userid; it leaves _bbs the same
		/// way on empty or failing results.
		/// </summary>
		public static int QueryBbsByUserId(Data.Connection conn, ref PHOTO_BBS[] _bbs, int _userid_, int _pagenum, int _size_)
		{
			string sqlText = "";
			System.Data.DataTable dt;
			int i, nm;
			if (_pagenum <=1)
			{
				switch (conn.Provider)
				{
					case Galraria.Utils.DbProviderEnum.ACCESS :
						sqlText = "SELECT TOP " + _size_.ToString() + " " + acTableFields + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ")ORDER BY createdate DESC";
						break;
					case Galraria.Utils.DbProviderEnum.SqlServer :
						sqlText = "SELECT TOP " + _size_.ToString() + " " + Utils.Text.SqlEncode(TableFields) + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ")ORDER BY createdate DESC";
						break;
				}
			}
			else
			{
				switch (conn.Provider)
				{
					case Galraria.Utils.DbProviderEnum.ACCESS :
						// Same date-cutoff paging as the album version: page 2 of size 15 skips
						// the 15 newest and returns up to 15 older ones.
						sqlText = "SELECT TOP " + _size_.ToString() + " " + Utils.Text.SqlEncode(acTableFields) + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE createdate < (SELECT MIN(createdate) FROM (SELECT TOP " + ((_pagenum-1)*_size_).ToString() + " createdate FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid in(select id from " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ") order by createdate DESC) AS ab1) AND imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ") ORDER BY createdate DESC";
						break;
					case Galraria.Utils.DbProviderEnum.SqlServer :
						sqlText = "SELECT TOP " + _size_.ToString() + " " + Utils.Text.SqlEncode(TableFields) + " FROM " + Utils.Text.SqlEncode(TableName) + " WHERE createdate < (SELECT MIN(createdate) FROM (SELECT TOP " + ((_pagenum-1)*_size_).ToString() + " createdate FROM " + Utils.Text.SqlEncode(TableName) + " WHERE imgid in(select id from " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ") order by createdate DESC) AS ab1) AND imgid IN(SELECT id FROM " + Utils.Text.SqlEncode(ALBUM_PHOTO.TableName) + " WHERE userid=" + _userid_.ToString() + ") ORDER BY createdate DESC";
						break;
				}
			}
			try
			{
				dt = conn.GetDataTable(sqlText);
				if (dt.Rows.Count > 0)
				{
					_bbs = new PHOTO_BBS[dt.Rows.Count];
					for (i =0; i < dt.Rows.Count; i++)
					{
						_bbs[i] = new PHOTO_BBS();
						_bbs[i].id = int.Parse(dt.Rows[i]["id"].ToString());
						_bbs[i].imgid = int.Parse(dt.Rows[i]["imgid"].ToString());
						_bbs[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_bbs[i].username = dt.Rows[i]["username"].ToString();
						_bbs[i].bbstext = dt.Rows[i]["bbstext"].ToString();
						_bbs[i].newphoto = dt.Rows[i]["newphoto"].ToString();
						_bbs[i].newphototitle = dt.Rows[i]["newphototitle"].ToString();
						_bbs[i].createdate = dt.Rows[i]["cdt"].ToString();
					}
				}
				// Equals the number of rows read, at most _size_.
				nm = dt.Rows.Count;
			}
			catch(Exception)
			{
				_bbs = null;
				nm = 0;
			}
			return nm;
		}
	}
}
