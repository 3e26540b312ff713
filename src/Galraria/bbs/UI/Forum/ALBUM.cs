/*
 * Maps rows of the prefixed album table to ALBUM objects and writes changes back, building
 * separate SQL strings for SQL Server and Access and running them through the shared Connection.
 * Instance methods act on the album named by _id: QueryAlbum fills the fields from one row joined
 * to its cover photo and album type, QueryPhotos and QueryFav fill the photos and Favs arrays, and
 * the update, counter and delete methods change that row and keep the cached counters in step.
 * Static methods count albums or return one page of albums through a ref array, paging
 * newest-first by cutting below the oldest date on the earlier pages. An album is removed with
 * DeleteBbs, then DeletePhotos, then Delete, because each step finds its rows through the table
 * the next step empties. The methods that run SQL wrap the database call in try blocks and report
 * failure as false, 0 or null instead of throwing.
 */
using System;
using System.Data;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// 论坛相册
	/// </summary>
	public class ALBUM
	{
		
		#region 默认实例构造
		/// <summary>
		/// 相册表名称
		/// </summary>
		public static string TableName = Fetch.TablePrefix + "album";
		/// <summary>
		/// 相册表字段名称
		/// </summary>
		public static string TableFields = TableName+".id,"+TableName+".userid,"+TableName+".username,"+TableName+".albumtitle,"+TableName+".albumtype,"+TableName+".albumsubtype,"+TableName+".albumtext,"+TableName+".topimgid,"+TableName+".ishowdo,"+TableName+".accesspwd,"+TableName+".albumclass,"+TableName+".favcount,"+TableName+".photonum,"+TableName+".albumsize,"+TableName+".albummaxsize,CONVERT(char,"+TableName+".createdate,120) AS createdt";
		/// <summary>
		/// 相册表字段名称(Access)
		/// </summary>
		public static string acTableFields = TableName+".id,"+TableName+".userid,"+TableName+".username,"+TableName+".albumtitle,"+TableName+".albumtype,"+TableName+".albumsubtype,"+TableName+".albumtext,"+TableName+".topimgid,"+TableName+".ishowdo,"+TableName+".accesspwd,"+TableName+".albumclass,"+TableName+".favcount,"+TableName+".photonum,"+TableName+".albumsize,"+TableName+".albummaxsize,"+TableName+".createdate AS createdt";
		#endregion
		/// <summary>
		/// 初始化
		/// </summary>
		public ALBUM()
		{
			// An id of 0 marks an album that has not been loaded. QueryAlbum also resets _id to 0
			// when no row matches.
			_id = 0;
		}
		/// <summary>
		/// 初始化
		/// </summary>
		/// <param name="_id_">相册ID</param>
		public ALBUM(int _id_)
		{
			// Only the id is stored and nothing is read from the database; call QueryAlbum to fill
			// the other fields before using them.
			_id = _id_;
		}

		#region 属性设置
		/// <summary>
		/// Key of the album row. Every instance query, update and delete puts this value into its
		/// WHERE clause, so it must be set before any of them is called.
		/// </summary>
		private int _id;
		/// <summary>
		/// ID</summary>
		public int id
		{
			get { return _id; }
			set { _id = value; }
		}
		private int _userid = 0;
		/// <summary>
		/// 用户ID</summary>
		public int userid
		{
			get { return _userid; }
			set { _userid = value; }
		}
		private string _username = "";
		/// <summary>
		/// 用户名</summary>
		public string username
		{
			get { return _username; }
			set { _username = value; }
		}
		private string _albumtitle = "";
		/// <summary>
		/// 相册名称</summary>
		public string albumtitle
		{
			get { return _albumtitle; }
			set { _albumtitle = value; }
		}
		private string _albumtype = "";
		/// <summary>
		/// 相册类型</summary>
		public string albumtype
		{
			get { return _albumtype; }
			set { _albumtype = value; }
		}
		private string _albumsubtype = "";
		/// <summary>
		/// 相册子类型</summary>
		public string albumsubtype
		{
			get { return _albumsubtype; }
			set { _albumsubtype = value; }
		}
		private string _albumtext = "";
		/// <summary>
		/// 内容描述</summary>
		public string albumtext
		{
			get { return _albumtext; }
			set { _albumtext = value; }
		}
		private int _topimgid = 0;
		/// <summary>
		/// 相片封面ID</summary>
		public int topimgid
		{
			get { return _topimgid; }
			set { _topimgid = value; }
		}
		/// <summary>
		/// Read by TopZoomFile and AccessName. The public lookups (QueryNewAlbumByUserId,
		/// QueryOtherAlbum) only return rows whose value is 1 or 2, and the list methods filter on
		/// a caller-supplied IN list of these codes.
		/// </summary>
		private int _ishowdo = 0;
		/// <summary>
		/// 是否开放 0不开放1公开2保密</summary>
		public int ishowdo
		{
			get { return _ishowdo; }
			set { _ishowdo = value; }
		}
		/// <summary>
		/// Stored as "" when the column is NULL. Insert and Update pass it through FilterXSS and
		/// then SqlEncode before it is written, the same as the text fields.
		/// </summary>
		private string _accesspwd = "";
		/// <summary>
		/// 访问密码</summary>
		public string accesspwd
		{
			get { return _accesspwd; }
			set { _accesspwd = value; }
		}
		private int _albumclass = 0;
		/// <summary>
		/// 相册级别 0普通1推荐2精华</summary>
		public int albumclass
		{
			get { return _albumclass; }
			set { _albumclass = value; }
		}
		/// <summary>
		/// Cached copy of the row's counter. UpdateFavCount changes the database and this copy by
		/// the same offset, so the two match only if the object was loaded from the current row.
		/// </summary>
		private int _favcount = 0;
		/// <summary>
		/// 相册收藏</summary>
		public int favcount
		{
			get { return _favcount; }
			set { _favcount = value; }
		}
		/// <summary>
		/// Controls two things: QueryAlbum(conn, page, size) loads photos only when this is above
		/// 0, and TopZoomFile shows the empty-album image when it is 0. UpdatePhotonumCount and
		/// ClearPhotonumCount keep it in step with the database.
		/// </summary>
		private int _photonum = 0;
		/// <summary>
		/// 相片数量</summary>
		public int photonum
		{
			get { return _photonum; }
			set { _photonum = value; }
		}
		private int _albumsize = 0;
		/// <summary>
		/// 当前容量</summary>
		public int albumsize
		{
			get { return _albumsize; }
			set { _albumsize = value; }
		}
		private int _albummaxsize = 0;
		/// <summary>
		/// 最大容量</summary>
		public int albummaxsize
		{
			get { return _albummaxsize; }
			set { _albummaxsize = value; }
		}
		/// <summary>
		/// Held as text. Its format depends on the provider and on which query filled it; for
		/// example, QueryNewAlbumByUserId reformats it with "G", and QueryFavAlbumListByUserId
		/// stores the favourite's record date here instead.
		/// </summary>
		private string _createdate = "";
		/// <summary>
		/// 创建时间</summary>
		public string createdate
		{
			get { return _createdate; }
			set { _createdate = value; }
		}
		/// <summary>
		/// Filled only by queries that join or subselect the album type table (QueryAlbum,
		/// QueryNewAlbumByUserId, QueryOtherAlbum, QueryAlbumListByUserId, QueryAlbumListByTags);
		/// the other list methods leave it at 0.
		/// </summary>
		private int _albumtypeid = 0;
		/// <summary>
		/// 相册类型主ID</summary>
		public int albumtypeid
		{
			get { return _albumtypeid; }
			set { _albumtypeid = value; }
		}
		/// <summary>
		/// Path relative to the picuploadfiles setting, taken from the photo row whose id equals
		/// topimgid. It is "" when the join finds no such photo.
		/// </summary>
		private string _topimgfile = "";
		/// <summary>
		/// 相片封面原图</summary>
		public string topimgfile
		{
			get { return _topimgfile; }
			set { _topimgfile = value; }
		}
		/// <summary>
		/// Relative path of the cover thumbnail, filled the same way as topimgfile. TopZoomFile
		/// checks that this file exists before building a URL from it.
		/// </summary>
		private string _topzoomfile = "";
		/// <summary>
		/// 相片封面缩略图</summary>
		public string topzoomfile
		{
			get { return _topzoomfile; }
			set { _topzoomfile = value; }
		}

		/// <summary>
		/// 相片封面图片路径</summary>
		public string TopZoomFile 
		{
			get 
			{
				// The value is chosen in this order: an ishowdo of 2 always gives the locked
				// image, whatever the photos are. Otherwise an album with photos returns its cover
				// thumbnail if one is set and the file exists, and the no-cover image if not; an
				// album with no photos returns the empty-album image. Example: ishowdo 1, photonum
				// 3, topimgid 0 gives NoTopAlbumPhoto.
				switch (_ishowdo) 
				{
					case 2:
						return Album_DataLayer.LockAlbumPhoto();

					default:
						// photonum is the cached count and is not recounted here, so a stale count
						// can pick the wrong branch until the album is reloaded.
						if (_photonum > 0) 
						{
							if (_topimgid > 0) 
							{
                                // Checks the file on disk each time the property is read. A cover
                                // row that points to a missing thumbnail falls back to the
                                // no-cover image instead of producing a broken link.
                                if (Album_DataLayer.FileIsExist(_topzoomfile))
                                {
                                    // Returns the upload folder setting joined directly to the
                                    // relative path, with no separator added, so the stored path
                                    // must already fit the setting's form.
                                    return Config.Settings["picuploadfiles"] + _topzoomfile;
                                }
                                else 
                                {
                                    return Album_DataLayer.NoTopAlbumPhoto();
                                }
							}
							else 
							{
								return Album_DataLayer.NoTopAlbumPhoto();
							}
						}
						else 
						{
							return Album_DataLayer.EmptyAlbumPhoto();
						}
				}
			}
		}
		/// <summary>
		/// 相片原图地址</summary>
		public string TopImgFile 
		{
			get 
			{
				// Unlike TopZoomFile, this applies no ishowdo, photo-count or file-existence
				// checks. With an empty topimgfile it returns just the upload folder setting.
				return Galraria.Utils.Config.Settings["picuploadfiles"] + _topimgfile;
			}
		}
		/// <summary>
		/// Filled by QueryPhotos with one page of this album's photos, newest upload first; it
		/// stays null until QueryPhotos finds at least one row.
		/// </summary>
		private ALBUM_PHOTO[] _photos = null;
		/// <summary>
		/// 相片列表</summary>
		public ALBUM_PHOTO[] photos
		{
			get { return _photos; }
			set { _photos = value; }
		}
		/// <summary>
		/// 相片列表长度
		/// </summary>
		public int PhotosLen
		{
			get 
			{
				// Reports 0 for a null array, so callers can loop on this without checking photos
				// for null.
				return (_photos==null)?0:_photos.Length;						 
			}
		}

		/// <summary>
		/// 相册级别名称
		/// </summary>
		public string AlbumClassName 
		{
			get 
			{
				// Any value other than 1 or 2, including negative values, is shown as the ordinary
				// level.
				switch (_albumclass) 
				{
					case 1:
						return "推荐";
					case 2:
						return "精华";
					default :
						return "普通";
				}
			}
		}
		/// <summary>
		/// 相册开放情况名称
		/// </summary>
		public string AccessName 
		{
			get 
			{
				// The default branch covers 0 and also any code outside 0 to 2, which are all
				// shown as not open.
				switch (_ishowdo) 
				{
					case 1 :
						return "公开";
					case 2 :
						return "保密";
					default :
						return "不公开";
				}
			}
		}

		/// <summary>
		/// Filled by QueryFav through a ref argument. It stays null until that call assigns it.
		/// </summary>
		private ALBUM_FAV[] _Favs = null;
		/// <summary>
		/// 相册收藏
		/// </summary>
		public ALBUM_FAV[] Favs
		{
			get { return _Favs; }
			set { _Favs = value; }
		}

		/// <summary>
		/// Reports 0 when Favs is null, matching PhotosLen.
		/// </summary>
		public int FavsLen 
		{
			get 
			{
				return (_Favs==null)?0:_Favs.Length;
			}
		}

		#endregion

		#region 操作


		/// <summary>
		/// 查找当前相册收藏
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>-1未找到0初始化对象,>0找到条数</returns>
		public int QueryFav(Connection conn) 
		{
			// Hands the array, this album's id and type code 1 to ALBUM_FAV.QueryFav. Code 1 is
			// the same favtype that QueryFavAlbumListByUserId uses to join favourites to album
			// ids. The return value is passed through unchanged.
			return ALBUM_FAV.QueryFav(conn,ref _Favs,_id,1);
		}

		/// <summary>
		/// 查找当前相册照片
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_pagenum">当前页数</param>
		/// <param name="_pagesize">页面大小</param>
		/// <returns>0错误或无照片,>0找到条数</returns>
		public int QueryPhotos(Connection conn,int _pagenum,int _pagesize) 
		{
			// SQL stays empty if the provider is neither case; GetDataTable then fails, and the
			// catch turns that into 0 with photos null.
			string sql = "";
			DataTable dt = null;
			int tmpnum = 0;

			// Page 0 means no paging: every photo of the album, newest upload first. Note that the
			// list methods treat 0 as page 1.
			if (_pagenum == 0) 
			{
				switch (conn.Provider)
				{
					case DbProviderEnum.SqlServer:
						sql = "SELECT "+ALBUM_PHOTO.TableFields+" FROM "+ALBUM_PHOTO.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_PHOTO.TableName+".albumid="+TableName+".id WHERE albumid="+_id.ToString()+" ORDER BY uploaddate DESC";
						break;
					case DbProviderEnum.Access:
						sql = "SELECT "+ALBUM_PHOTO.acTableFields+" FROM "+ALBUM_PHOTO.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_PHOTO.TableName+".albumid="+TableName+".id WHERE albumid="+_id.ToString()+" ORDER BY uploaddate DESC";
						break;
				}
			} 
			else if (_pagenum == 1) 
			{
				switch (conn.Provider)
					{
					case DbProviderEnum.SqlServer:
					sql = "SELECT TOP "+_pagesize.ToString()+" "+ALBUM_PHOTO.TableFields+" FROM "+ALBUM_PHOTO.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_PHOTO.TableName+".albumid="+TableName+".id WHERE albumid="+_id.ToString()+" ORDER BY uploaddate DESC";
						break;
					case DbProviderEnum.Access:
					sql = "SELECT TOP "+_pagesize.ToString()+" "+ALBUM_PHOTO.acTableFields+" FROM "+ALBUM_PHOTO.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_PHOTO.TableName+".albumid="+TableName+".id WHERE albumid="+_id.ToString()+" ORDER BY uploaddate DESC";
						break;
				}
			} 
			else 
			{
				// For later pages, the inner query takes the first (pagenum-1)*pagesize upload
				// dates, and the outer query keeps rows strictly older than the smallest of them.
				// Example: pagenum 3, pagesize 10 gives TOP 20 inside; MIN is the 20th newest
				// date, and the outer TOP 10 returns photos 21 to 30.
				switch (conn.Provider)
				{
				case DbProviderEnum.SqlServer:
					sql = "SELECT TOP "+_pagesize.ToString()+" "+ALBUM_PHOTO.TableFields+" FROM "+ALBUM_PHOTO.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_PHOTO.TableName+".albumid="+TableName+".id WHERE uploaddate < (SELECT MIN(uploaddate) FROM (SELECT TOP "+((_pagenum-1)*_pagesize).ToString()+" uploaddate FROM "+ALBUM_PHOTO.TableName+" WHERE albumid="+_id.ToString()+" ORDER BY uploaddate DESC) AS di) AND albumid="+_id.ToString()+" ORDER BY uploaddate DESC";
					break;
				case DbProviderEnum.Access:
					sql = "SELECT TOP "+_pagesize.ToString()+" "+ALBUM_PHOTO.acTableFields+" FROM "+ALBUM_PHOTO.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_PHOTO.TableName+".albumid="+TableName+".id WHERE uploaddate < (SELECT MIN(uploaddate) FROM (SELECT TOP "+((_pagenum-1)*_pagesize).ToString()+" uploaddate FROM "+ALBUM_PHOTO.TableName+" WHERE albumid="+_id.ToString()+" ORDER BY uploaddate DESC) AS di) AND albumid="+_id.ToString()+" ORDER BY uploaddate DESC";
					break;
				}
			}
			try 
			{

				dt = conn.GetDataTable(sql);
				// With zero rows the previous photos array is kept, not cleared, so check the
				// return value rather than PhotosLen after a call.
				if (dt.Rows.Count>0) 
				{
					// Sized to the rows actually returned, which can be fewer than pagesize on the
					// last page.
					_photos = new ALBUM_PHOTO[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_photos[i] = new ALBUM_PHOTO(int.Parse(dt.Rows[i]["id"].ToString()));
						_photos[i].albumid = int.Parse(dt.Rows[i]["albumid"].ToString());
						_photos[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_photos[i].username = dt.Rows[i]["username"].ToString();
						_photos[i].imgtitle = dt.Rows[i]["imgtitle"].ToString();
						_photos[i].imgtext = dt.Rows[i]["imgtext"].ToString();
						_photos[i].clickcount = int.Parse(dt.Rows[i]["clickcount"].ToString());
						_photos[i].bbscount = int.Parse(dt.Rows[i]["bbscount"].ToString());
						_photos[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_photos[i].imgfile = dt.Rows[i]["imgfile"].ToString();
						_photos[i].zoomfile = dt.Rows[i]["zoomfile"].ToString();
						_photos[i].filesize = int.Parse(dt.Rows[i]["filesize"].ToString());
						// uploaddt is the formatted upload-date alias from ALBUM_PHOTO's column
						// list, not the raw uploaddate column used for ordering.
						_photos[i].uploaddate = dt.Rows[i]["uploaddt"].ToString();
					}
				}
				// The row count is the return value. A parse error in any row jumps to the catch,
				// so a partly filled array is never returned.
				tmpnum = dt.Rows.Count;
			} catch (Exception) 
			{
				// On any failure the array is dropped and 0 returned, so 0 cannot tell an error
				// apart from an empty page.
				_photos = null;
				tmpnum = 0;
			}
            return tmpnum;
		}
		/// <summary>
		/// 查找用户最新相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_userid_">用户ID</param>
		/// <returns>最新相册,无相册或错误时为null</returns>
		public static ALBUM QueryNewAlbumByUserId(Connection conn,int _userid_) 
		{
			// Static: returns a new ALBUM for the given user, or null. It leaves any existing
			// instance untouched.
			string sql = "";
			DataTable dt = null;

			switch (conn.Provider)
			{
				case DbProviderEnum.Access:
					// On Access the album type id comes from a correlated subquery, not a join. An
					// album whose albumtype has no type row then gets a NULL albumtypeid;
					// int.Parse of "" throws, and the method returns null.
					sql = "SELECT TOP 1 "+acTableFields+",dai.imgfile,dai.zoomfile,(SELECT "+ALBUM_TYPE.TableName+".id FROM "+ALBUM_TYPE.TableName+" WHERE "+ALBUM_TYPE.TableName+".albumtype="+TableName+".albumtype) as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id WHERE "+TableName+".userid="+_userid_.ToString()+" AND "+TableName+".photonum > 0 AND "+TableName+".ishowdo IN(1,2)  ORDER BY createdate DESC";
					break;
				case DbProviderEnum.SqlServer:
					// On SQL Server the inner join to the type table drops albums that have no
					// matching type row before TOP 1 is applied, so an older album with a type can
					// be returned instead.
					sql = "SELECT TOP 1 "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype = dat.albumtype WHERE "+TableName+".userid="+_userid_.ToString()+" AND "+TableName+".photonum > 0 AND "+TableName+".ishowdo IN(1,2)  ORDER BY createdate DESC";
					break;
			}
			try
			{
				dt = conn.GetDataTable(sql);
				// TOP 1 with createdate DESC returns the newest album that has photos and is
				// public or private; albums with ishowdo 0 or no photos are never chosen.
				if (dt.Rows.Count>0) 
				{
					ALBUM tmpAlbum = new ALBUM();
						tmpAlbum._id = int.Parse(dt.Rows[0]["id"].ToString());
						tmpAlbum._userid = int.Parse(dt.Rows[0]["userid"].ToString());
						tmpAlbum._username = dt.Rows[0]["username"].ToString();
						tmpAlbum._albumtitle = dt.Rows[0]["albumtitle"].ToString();
						tmpAlbum._albumtype = dt.Rows[0]["albumtype"].ToString();
						tmpAlbum._albumtypeid = int.Parse(dt.Rows[0]["albumtypeid"].ToString());
						tmpAlbum.albumsubtype = dt.Rows[0]["albumsubtype"].ToString();
						tmpAlbum._albumtext = dt.Rows[0]["albumtext"].ToString();
						tmpAlbum._ishowdo = int.Parse(dt.Rows[0]["ishowdo"].ToString());
						// The IsNull checks turn NULL text columns into ""; the numeric columns
						// get no such check, so a NULL in any of them fails int.Parse and the
						// method returns null.
						if (dt.Rows[0].IsNull("accesspwd")) 
						{
							tmpAlbum._accesspwd = "";
						} 
						else 
						{
							tmpAlbum._accesspwd = dt.Rows[0]["accesspwd"].ToString();
						}
						tmpAlbum._topimgid = int.Parse(dt.Rows[0]["topimgid"].ToString());
						if (dt.Rows[0].IsNull("imgfile")) 
						{
							tmpAlbum._topimgfile = "";
						} 
						else 
						{
							tmpAlbum._topimgfile = dt.Rows[0]["imgfile"].ToString();
						}
						if (dt.Rows[0].IsNull("zoomfile")) 
						{
							tmpAlbum._topzoomfile = "";
						} 
						else 
						{
							tmpAlbum._topzoomfile = dt.Rows[0]["zoomfile"].ToString();
						}
						tmpAlbum._favcount = int.Parse(dt.Rows[0]["favcount"].ToString());
						tmpAlbum._photonum = int.Parse(dt.Rows[0]["photonum"].ToString());
						tmpAlbum._albumclass = int.Parse(dt.Rows[0]["albumclass"].ToString());
						tmpAlbum._albumsize = int.Parse(dt.Rows[0]["albumsize"].ToString());
						tmpAlbum._albummaxsize = int.Parse(dt.Rows[0]["albummaxsize"].ToString());
						// Only this method reparses createdt and writes it back in the general "G"
						// date-time format of the current culture. The other readers keep the
						// provider's text as it is.
						tmpAlbum._createdate = DateTime.Parse(dt.Rows[0]["createdt"].ToString()).ToString("G");

					return tmpAlbum;
				} else 
				{
					return null;
				}
			}
			catch (Exception) 
			{
				return null;
			}
		}
		/// <summary>
		/// 查找用户其他相册(当前不包括)
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>其他相册,无相册或错误时为null</returns>
		public ALBUM QueryOtherAlbum(Connection conn) 
		{
			// Needs _userid and _id already set, usually by QueryAlbum. It returns the newest
			// album of the same owner, excluding this one, that has photos and ishowdo 1 or 2;
			// null if there is none.
			string sql = "";
			DataTable dt = null;

			switch (conn.Provider)
			{
				case DbProviderEnum.Access:
					// Both providers use the type-table inner join here, so only albums whose
					// albumtype matches a type row can be returned.
					sql = "SELECT TOP 1 "+acTableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype = dat.albumtype WHERE "+TableName+".userid="+_userid.ToString()+" AND "+TableName+".photonum > 0 AND "+TableName+".ishowdo IN(1,2) AND "+TableName+".id<>"+_id.ToString()+" ORDER BY createdate DESC";
					break;
				case DbProviderEnum.SqlServer:
					sql = "SELECT TOP 1 "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype = dat.albumtype WHERE "+TableName+".userid="+_userid.ToString()+" AND "+TableName+".photonum > 0 AND "+TableName+".ishowdo IN(1,2) AND "+TableName+".id<>"+_id.ToString()+" ORDER BY createdate DESC";
					break;
			}
			try
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					ALBUM tmpAlbum = new ALBUM();
					tmpAlbum._id = int.Parse(dt.Rows[0]["id"].ToString());
					tmpAlbum._userid = int.Parse(dt.Rows[0]["userid"].ToString());
					tmpAlbum._username = dt.Rows[0]["username"].ToString();
					tmpAlbum._albumtitle = dt.Rows[0]["albumtitle"].ToString();
					tmpAlbum._albumtype = dt.Rows[0]["albumtype"].ToString();
					tmpAlbum._albumtypeid = int.Parse(dt.Rows[0]["albumtypeid"].ToString());
					tmpAlbum.albumsubtype = dt.Rows[0]["albumsubtype"].ToString();
					tmpAlbum._albumtext = dt.Rows[0]["albumtext"].ToString();
					tmpAlbum._ishowdo = int.Parse(dt.Rows[0]["ishowdo"].ToString());

					if (dt.Rows[0].IsNull("accesspwd")) 
					{
						tmpAlbum._accesspwd = "";
					} 
					else 
					{
						tmpAlbum._accesspwd = dt.Rows[0]["accesspwd"].ToString();
					}
					tmpAlbum._topimgid = int.Parse(dt.Rows[0]["topimgid"].ToString());
					if (dt.Rows[0].IsNull("imgfile")) 
					{
						tmpAlbum._topimgfile = "";
					} 
					else 
					{
						tmpAlbum._topimgfile = dt.Rows[0]["imgfile"].ToString();
					}
					if (dt.Rows[0].IsNull("zoomfile")) 
					{
						tmpAlbum._topzoomfile = "";
					} 
					else 
					{
						tmpAlbum._topzoomfile = dt.Rows[0]["zoomfile"].ToString();
					}
					tmpAlbum._favcount = int.Parse(dt.Rows[0]["favcount"].ToString());
					tmpAlbum._photonum = int.Parse(dt.Rows[0]["photonum"].ToString());
					tmpAlbum._albumclass = int.Parse(dt.Rows[0]["albumclass"].ToString());
					tmpAlbum._albumsize = int.Parse(dt.Rows[0]["albumsize"].ToString());
					tmpAlbum._albummaxsize = int.Parse(dt.Rows[0]["albummaxsize"].ToString());
					// createdt is copied as text without the reformatting QueryNewAlbumByUserId
					// applies.
					tmpAlbum._createdate = dt.Rows[0]["createdt"].ToString();

					return tmpAlbum;
				} else 
				{
					return null;
				}
			}
			catch (Exception) 
			{
				return null;
			}
		}
		/// <summary>
		/// 查找当前相册和相片
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_pagenum">当前页数</param>
		/// <param name="_pagesize">页面大小</param>
		/// <returns>true找到相册,false无相册或错误</returns>
		public bool QueryAlbum(Connection conn,int _pagenum,int _pagesize) 
		{
			// Returns true once the album row is found, even if the photo query then fails or
			// finds nothing. Callers must check PhotosLen, not the return value, to know whether
			// photos were loaded.
			if (QueryAlbum(conn)) 
			{
				// Skipping QueryPhotos when the cached count is 0 avoids a query that cannot
				// return rows. It also leaves any earlier photos array in place.
				if (_photonum > 0)
				{
					QueryPhotos(conn,_pagenum,_pagesize);
				} 
				return true;
			} 
			else 
			{
				return false;
			}
		}

		/// <summary>
		/// 查找当前相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>true找到相册,false无相册或错误</returns>
		public bool QueryAlbum(Connection conn) 
		{
			// Reloads every field of this instance from the row whose id equals _id. Photos and
			// favourites are not loaded here.
			string sql = "";
			DataTable dt = null;

			switch (conn.Provider) 
			{
				case DbProviderEnum.Access:
					// Access uses a correlated subquery for albumtypeid and SQL Server an inner
					// join. On SQL Server an album without a matching type row is therefore not
					// found at all, which returns false and resets _id to 0.
					sql = "SELECT "+acTableFields+",dai.imgfile,dai.zoomfile,(SELECT "+ALBUM_TYPE.TableName+".id FROM "+ALBUM_TYPE.TableName+" WHERE "+ALBUM_TYPE.TableName+".albumtype="+TableName+".albumtype) as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id WHERE "+TableName+".id="+_id.ToString();
					break;
				case DbProviderEnum.SqlServer:
					sql = "SELECT "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype = dat.albumtype WHERE "+TableName+".id="+_id.ToString();
					break;
			}
			try 
			{

				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					// The id is written back from the row, so it still equals the requested id;
					// the other assignments replace whatever the caller had set.
					_id = int.Parse(dt.Rows[0]["id"].ToString());
					_userid = int.Parse(dt.Rows[0]["userid"].ToString());
					_username = dt.Rows[0]["username"].ToString();
					_albumtitle = dt.Rows[0]["albumtitle"].ToString();
					_albumtype = dt.Rows[0]["albumtype"].ToString();
					_albumtypeid = int.Parse(dt.Rows[0]["albumtypeid"].ToString());
					_albumsubtype = dt.Rows[0]["albumsubtype"].ToString();
					_albumtext = dt.Rows[0]["albumtext"].ToString();
					_ishowdo = int.Parse(dt.Rows[0]["ishowdo"].ToString());
					if (dt.Rows[0].IsNull("accesspwd")) 
					{
						_accesspwd = "";
					} 
					else 
					{
						_accesspwd = dt.Rows[0]["accesspwd"].ToString();
					}
					_topimgid = int.Parse(dt.Rows[0]["topimgid"].ToString());
					if (dt.Rows[0].IsNull("imgfile")) 
					{
						_topimgfile = "";
					} 
					else 
					{
						_topimgfile = dt.Rows[0]["imgfile"].ToString();
					}
					if (dt.Rows[0].IsNull("zoomfile")) 
					{
						_topzoomfile = "";
					} 
					else 
					{
						_topzoomfile = dt.Rows[0]["zoomfile"].ToString();
					}
					_favcount = int.Parse(dt.Rows[0]["favcount"].ToString());
					_photonum = int.Parse(dt.Rows[0]["photonum"].ToString());
					_albumclass = int.Parse(dt.Rows[0]["albumclass"].ToString());
					_albumsize = int.Parse(dt.Rows[0]["albumsize"].ToString());
					_albummaxsize = int.Parse(dt.Rows[0]["albummaxsize"].ToString());
					_createdate = dt.Rows[0]["createdt"].ToString();

					return true;
				} else 
				{
					// A missing row clears _id, so later instance calls act on id 0 rather than on
					// the id that was not found.
					_id = 0;
					return false;
				}
			}
			catch (Exception) 
			{
				// A parse failure jumps here partway through the assignments. Fields assigned
				// before the failure keep their new values, and _id is not reset in this path.
				return false;
			}
		}
		/// <summary>
		/// 创建相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>true,false</returns>
		public bool Insert(Connection conn) 
		{
			// Writes only the user-editable columns. topimgid, the counters, the sizes and
			// createdate come from column defaults, and the new row's id is not read back into
			// _id.
			string sql = "";
			Galraria.Utils.UbbCode Ubbc = new Galraria.Utils.UbbCode();
			switch (conn.Provider)
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Every text value is filtered with FilterXSS and then SqlEncode, except
					// username, which gets SqlEncode only. albumtext is trimmed here but not in
					// Update.
					sql = "INSERT INTO "+TableName+"(userid,username,albumtitle,albumtype,albumsubtype,albumtext,ishowdo,accesspwd,albumclass) VALUES("+_userid.ToString()+",'"+Text.SqlEncode(_username)+"','"+Text.SqlEncode(Ubbc.FilterXSS(_albumtitle))+"','"+Text.SqlEncode(Ubbc.FilterXSS(_albumtype))+"','"+Text.SqlEncode(Ubbc.FilterXSS(_albumsubtype))+"','"+Text.SqlEncode(Ubbc.FilterXSS(_albumtext.Trim()))+"',"+_ishowdo.ToString()+",'"+Text.SqlEncode(Ubbc.FilterXSS(_accesspwd))+"',"+_albumclass.ToString()+")";
					break;
			}

			try 
			{
				// Returns true when Execute does not throw. The number of affected rows is not
				// checked.
				conn.Execute(sql);
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}

		/// <summary>
		/// 修改相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>true,false</returns>
		public bool Update(Connection conn) 
		{
			// Rewrites the editable columns of the row with id _id. Owner, cover, counters, sizes
			// and createdate are left as stored, and an id that matches no row still returns true.
			string sql = "";
			Galraria.Utils.UbbCode Ubbc = new Galraria.Utils.UbbCode();
			switch (conn.Provider)
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Both providers share one statement because it uses only standard UPDATE
					// syntax.
					sql = "UPDATE "+TableName+" SET albumtitle='"+Text.SqlEncode(Ubbc.FilterXSS(_albumtitle))+"',albumtype='"+Text.SqlEncode(Ubbc.FilterXSS(_albumtype))+"', albumsubtype = '"+Text.SqlEncode(Ubbc.FilterXSS(_albumsubtype))+"',albumtext='"+Text.SqlEncode(Ubbc.FilterXSS(_albumtext))+"',ishowdo="+_ishowdo.ToString()+",accesspwd='"+Text.SqlEncode(Ubbc.FilterXSS(_accesspwd))+"',albumclass="+_albumclass.ToString()+" WHERE id="+_id.ToString();
					break;
			}

			try 
			{
				conn.Execute(sql);
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}

		/// <summary>
		/// 修改相册封面
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_newtopimgid">新的封面ID</param>
		/// <returns>true,false</returns>
		public bool UpdateAlbumTopImg(Connection conn,int _newtopimgid) 
		{
			string sql = "";

			// Compares with the cached cover id, so an unchanged cover returns true without
			// touching the database. The cache is accurate only if the album was loaded first.
			if (_newtopimgid == _topimgid) 
			{
				return true;
			}

			switch (conn.Provider)
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					sql = "UPDATE "+TableName+" SET topimgid="+_newtopimgid.ToString()+" WHERE id="+_id.ToString();
					break;
			}
			try 
			{
				conn.Execute(sql);
				// Only the cached id changes. topimgfile and topzoomfile keep the old cover paths,
				// so TopZoomFile and TopImgFile show the previous picture until the album is
				// queried again.
				_topimgid = _newtopimgid;
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}
		/// <summary>
		/// 更新相册收藏
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="offset">更新量</param>
		/// <returns></returns>
		public bool UpdateFavCount(Connection conn,int offset) 
		{
			string sql = "";

			switch (conn.Provider)
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// The increment is done in SQL, so counts added by other requests in between
					// are not overwritten. A negative offset works too: offset -1 gives
					// "favcount=favcount+-1", turning 5 into 4.
					sql = "UPDATE "+TableName+" SET favcount=favcount+"+offset.ToString()+" WHERE id="+_id.ToString();
					break;
			}
			try 
			{
				conn.Execute(sql);
				// The cached count moves by the same offset only after Execute succeeds, so a
				// failed update leaves the cache unchanged.
				_favcount = _favcount + offset;
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}

		/// <summary>
		/// 更新相册照片数量
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="offset">更新量</param>
		/// <returns></returns>
		public bool UpdatePhotonumCount(Connection conn,int offset) 
		{
			string sql = "";

			switch (conn.Provider)
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Same relative update as UpdateFavCount, applied to the photo count. Callers
					// adjust it by +1 or -1 (or more) as photos are added or removed.
					sql = "UPDATE "+TableName+" SET photonum=photonum+"+offset.ToString()+" WHERE id="+_id.ToString();
					break;
			}
			try 
			{
				conn.Execute(sql);
				// Keeping this in step matters because _photonum decides whether QueryAlbum loads
				// photos and which cover TopZoomFile shows.
				_photonum = _photonum + offset;
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}

		/// <summary>
		/// 清空相册照片数量
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>true,false</returns>
		public bool ClearPhotonumCount(Connection conn) 
		{
			string sql = "";

			switch (conn.Provider) 
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Sets the count to 0 outright rather than subtracting, for use after all of
					// the album's photos have been removed.
					sql = "UPDATE "+TableName+" SET photonum=0 WHERE id="+_id.ToString();
					break;
			}
			try 
			{
				conn.Execute(sql);
				_photonum = 0;
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}

		/// <summary>
		/// 删除相册(只删除相册数据)
		/// <para>请删除文件后再删除</para>
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>true,false</returns>
		public bool Delete(Connection conn) 
		{
			string sql = "";

			switch (conn.Provider) 
			{
				case DbProviderEnum.Access:
					// Access requires the DELETE * FROM form, while SQL Server accepts DELETE
					// followed by the table name, so the two providers need separate strings.
					sql = "DELETE * FROM "+TableName+" WHERE id="+_id.ToString();
					break;

				case DbProviderEnum.SqlServer:
					sql = "DELETE "+TableName+" WHERE id="+_id.ToString();
					break;
			}

			try 
			{
				// Removes only the album row; photos, their files and comments must already be
				// gone, as the summary above notes.
				conn.Execute(sql);
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}
		/// <summary>
		/// 删除相册内评论记录
		/// <para>先删除评论，然后删除照片，最后再删除相册</para>
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <returns>true,false</returns>
		public bool DeleteBbs(Connection conn) 
		{
			string sql = "";

			switch (conn.Provider) 
			{
				case DbProviderEnum.Access:
					// Finds the comments through the album's rows in the photo table, so it has to
					// run before DeletePhotos. Once the photos are deleted the subquery matches
					// nothing and the comments stay behind.
					sql = "DELETE * FROM "+PHOTO_BBS.TableName+" WHERE imgid IN(SELECT id FROM "+ALBUM_PHOTO.TableName+" WHERE albumid="+_id.ToString()+")";
					break;

				case DbProviderEnum.SqlServer:
					sql = "DELETE "+PHOTO_BBS.TableName+" WHERE imgid IN(SELECT id FROM "+ALBUM_PHOTO.TableName+" WHERE albumid="+_id.ToString()+")";
					break;
			}

			try 
			{
				conn.Execute(sql);
				return true;
			} catch (Exception) 
			{
				return false;
			}
		}
		/// <summary>
		/// 删除相册内相片记录
		/// <para>先删除评论，然后删除照片，最后再删除相册</para>
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="isDelFile">是否删除相对应的照片文件</param>
		/// <returns>true,false</returns>
		public bool DeletePhotos(Connection conn,bool isDelFile) 
		{
			bool DeleteFlag = false;

			// File paths are read from the photo rows before those rows are deleted, because after
			// the DELETE nothing is left to say which files belonged to the album.
			if (isDelFile) 
			{
				string delphotosql = "";
				switch (conn.Provider) 
				{
					case DbProviderEnum.SqlServer:
					case DbProviderEnum.Access:
						// Reads both the full-size and the thumbnail path of every photo in the
						// album, with no paging.
						delphotosql = "SELECT imgfile,zoomfile FROM "+ALBUM_PHOTO.TableName+" WHERE albumid="+id.ToString();
						break;
				}

				try 
				{
					DataTable tmpDTAble = conn.GetDataTable(delphotosql);
					foreach (DataRow dr in tmpDTAble.Rows) 
					{
						// Columns 0 and 1 are imgfile and zoomfile, in the order of the SELECT
						// above. Each photo's two files are deleted one after the other.
						Album_DataLayer.DeletePhotoFile(dr[0].ToString());
						Album_DataLayer.DeletePhotoFile(dr[1].ToString());
					}
				} 
				catch (Exception) 
				{
					// A failure while reading or deleting files returns false before any photo row
					// is touched. Files already deleted in this loop stay deleted.
					return false;
				}
			}

			string sql = "";
			switch (conn.Provider) 
			{
				case DbProviderEnum.Access:
					// Same provider-specific DELETE syntax as Delete, keyed on albumid so every
					// photo of this album is removed in one statement.
					sql = "DELETE * FROM "+ALBUM_PHOTO.TableName+" WHERE albumid="+_id.ToString();
					break;

				case DbProviderEnum.SqlServer:
					sql = "DELETE "+ALBUM_PHOTO.TableName+" WHERE albumid="+_id.ToString();
					break;
			}

			try 
			{
				// The album's cached _photonum is not changed here; call ClearPhotonumCount to
				// bring the count in line.
				conn.Execute(sql);
				DeleteFlag = true;
			} catch (Exception) 
			{
				return false;
			}
            
            return DeleteFlag;
		}

		/// <summary>
		/// 相册总数
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_userid">用户ID</param>
		/// <param name="_ishowdo">条件</param>
		/// <returns>数量,错误时为0</returns>
		public static int AlbumTotalByUserId(Connection conn,int _userid,string _ishowdo) 
		{
			// The ishowdo list is spliced into IN(...) as text, so it is checked first with
			// IsNumberList. A rejected list shows the prompt and counts as 0.
			if (!Text.IsNumberList(_ishowdo)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			string sql = "";
			int i;

			switch (conn.Provider)
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Counts every album of the user whose ishowdo is in the list, whether or not
					// it has photos.
					sql = "SELECT COUNT(*) FROM "+TableName+" WHERE userid="+_userid.ToString()+" AND ishowdo IN("+_ishowdo+")";
					break;
			}
			try 
			{
				// Any exception, including a failed cast of the scalar, returns 0, so 0 means
				// either no albums or an error.
				i = (int)conn.GetScalar(sql);
			} catch (Exception) 
			{
				return 0;
			}
			return i;
		}
		/// <summary>
		/// 相册总数
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_albumtags">标签内容</param>
		/// <param name="_ishowdo">条件</param>
		/// <returns>数量,错误时为0</returns>
		public static int AlbumTotalByAlbumTags(Connection conn,string _albumtags,string _ishowdo) 
		{
			// Same guard as AlbumTotalByUserId: the list is checked before it is placed into the
			// SQL text.
			if (!Text.IsNumberList(_ishowdo)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			string sql = "";
			int i;

			switch (conn.Provider) 
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Matches albumsubtype exactly, after SqlEncode. This is the same column that
					// QueryAlbumListByTags filters on, so the two agree on a count and a list.
					sql = "SELECT COUNT(*) FROM "+TableName+" WHERE ishowdo IN("+_ishowdo+") AND albumsubtype='"+ Text.SqlEncode(_albumtags)+"'";
					break;
			}
			try 
			{
				i = (int)conn.GetScalar(sql);
			} catch (Exception) 
			{
				return 0;
			}
			return i;
		}
		/// <summary>
		/// 相册总数
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_albumtypeid">相册类型ID</param>
		/// <param name="_ishowdo">条件</param>
		/// <returns>数量,错误时为0</returns>
		public static int AlbumTotalByAlbumTypeId(Connection conn,int _albumtypeid,string _ishowdo) 
		{
			// Same guard as the other totals.
			if (!Text.IsNumberList(_ishowdo)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			string sql = "";
			int i;

			switch (conn.Provider) 
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Joins to the type table to turn the type id into its albumtype text. An
					// album whose albumtype matches no type row is not counted.
					sql = "SELECT COUNT(*) FROM "+TableName+" INNER JOIN "+ALBUM_TYPE.TableName+" dat ON dat.albumtype="+TableName+".albumtype WHERE ishowdo IN("+_ishowdo+") AND dat.id="+_albumtypeid.ToString();
					break;
			}

			try 
			{
				i = (int)conn.GetScalar(sql);
			} catch (Exception) 
			{
				return 0;
			}

			return i;
		}
		/// <summary>
		/// 相册总数
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_ishowdo">条件</param>
		/// <returns>数量,错误时为0</returns>
		public static int AlbumTotal(Connection conn,string _ishowdo) 
		{
			// Same guard as the other totals.
			if (!Text.IsNumberList(_ishowdo)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			string sql = "";
			int i;

			switch (conn.Provider) 
			{
				case DbProviderEnum.SqlServer:
				case DbProviderEnum.Access:
					// Counts across all users, limited only by the ishowdo list.
					sql = "SELECT COUNT(*) FROM "+TableName+" WHERE ishowdo IN("+_ishowdo+")";
					break;
			}
			try 
			{
				i = (int)conn.GetScalar(sql);
			} catch (Exception) 
			{
				return 0;
			}
			return i;
		}
		/// <summary>
		/// 读取热门记录一定数量的相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_AlbumArr">返回相册数组</param>
		/// <param name="_orderfilter">排序列</param>
		/// <param name="_filter">附加条件注意格式for example="AND userid=345"</param>
		/// <param name="_ishowdo">是否公开</param>
		/// <param name="_pagesize">显示条数</param>
		/// <returns>返回相册记录数</returns>
		public static int GetAlbum(Connection conn,ref ALBUM[] _AlbumArr,string _orderfilter,string _filter,string _ishowdo,int _pagesize) 
		{
			// Only the ishowdo list is checked. _orderfilter and _filter are added to the SQL as
			// given, so _filter must start with AND and _orderfilter must be a single column name
			// of the album table.
			if (!Text.IsNumberList(_ishowdo)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			string sql = "";
			DataTable dt = null;

			switch (conn.Provider) 
			{
				case DbProviderEnum.Access:
					// The inner join to the photo table keeps only albums whose topimgid matches
					// an existing photo, and photonum > 0 further removes empty albums.
					sql = "SELECT TOP "+_pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile  FROM "+TableName+" INNER JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id WHERE ishowdo IN("+_ishowdo+") AND photonum > 0 "+_filter+" ORDER BY "+TableName+"."+_orderfilter+" DESC";
					break;

				case DbProviderEnum.SqlServer:
					sql = "SELECT TOP "+_pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile  FROM "+TableName+" INNER JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id WHERE ishowdo IN("+_ishowdo+") AND photonum > 0 "+_filter+" ORDER BY "+TableName+"."+_orderfilter+" DESC";
					break;
			}
			try 
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					// The caller's array is replaced only when rows come back. With no rows it
					// keeps its old contents and only the return value of 0 shows that nothing was
					// found.
					_AlbumArr = new ALBUM[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_AlbumArr[i] = new ALBUM(int.Parse(dt.Rows[i]["id"].ToString()));
						_AlbumArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_AlbumArr[i].username = dt.Rows[i]["username"].ToString();
						_AlbumArr[i].albumtitle = dt.Rows[i]["albumtitle"].ToString();
						_AlbumArr[i].albumtype = dt.Rows[i]["albumtype"].ToString();
						_AlbumArr[i].albumsubtype = dt.Rows[i]["albumsubtype"].ToString();
						_AlbumArr[i].albumtext = dt.Rows[i]["albumtext"].ToString();
						_AlbumArr[i].topimgid = int.Parse(dt.Rows[i]["topimgid"].ToString());
						// No IsNull check is needed here: a NULL column's ToString() is already
						// the empty string, which matches the explicit IsNull branches elsewhere.
						_AlbumArr[i].topimgfile = dt.Rows[i]["imgfile"].ToString();
						_AlbumArr[i].topzoomfile = dt.Rows[i]["zoomfile"].ToString();
						_AlbumArr[i].ishowdo = int.Parse(dt.Rows[i]["ishowdo"].ToString());
						_AlbumArr[i].accesspwd = dt.Rows[i]["accesspwd"].ToString();
						_AlbumArr[i].albumclass = int.Parse(dt.Rows[i]["albumclass"].ToString());
						_AlbumArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_AlbumArr[i].photonum = int.Parse(dt.Rows[i]["photonum"].ToString());
						_AlbumArr[i].albumsize = int.Parse(dt.Rows[i]["albumsize"].ToString());
						_AlbumArr[i].albummaxsize = int.Parse(dt.Rows[i]["albummaxsize"].ToString());
						// albumtypeid is not selected by this query, so it stays 0 on every
						// returned album.
						_AlbumArr[i].createdate = dt.Rows[i]["createdt"].ToString();
					}
				}
				// Returns the number of albums placed in the array, which is at most _pagesize.
				return dt.Rows.Count;
			} catch (Exception) 
			{
				return 0;
			}
		}
		/// <summary>
		/// 读取用户收藏的相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_AlbumArr">返回相册数组</param>
		/// <param name="_userid_">用户ID</param>
		/// <param name="pagenum">当前页面</param>
		/// <param name="pagesize">页面大小</param>
		/// <returns>0错误或无相册,>=1相册数</returns>
		public static int QueryFavAlbumListByUserId(Connection conn,ref ALBUM[] _AlbumArr,int _userid_,int pagenum,int pagesize) 
		{
			string sql = "";
			DataTable dt = null;

			// Any page of 1 or below, including 0 and negative values, returns the first page.
			if (pagenum <= 1) 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// Selects favourites of type 1 owned by the user and joins each to its
						// album. The left join to the photo table keeps albums whose cover row is
						// missing, with empty cover paths.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+","+ALBUM_PHOTO.TableName+".imgfile,"+ALBUM_PHOTO.TableName+".zoomfile, convert(char,"+ALBUM_FAV.TableName+".recdate, 120) as recdt  FROM "+ALBUM_FAV.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_FAV.TableName+".favid="+TableName+".id  LEFT JOIN "+ALBUM_PHOTO.TableName+" ON "+TableName+".topimgid="+ALBUM_PHOTO.TableName+".id  WHERE "+ALBUM_FAV.TableName+".userid="+_userid_.ToString()+" AND "+ALBUM_FAV.TableName+".favtype=1  ORDER BY "+ALBUM_FAV.TableName+".recdate DESC";					
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+","+ALBUM_PHOTO.TableName+".imgfile,"+ALBUM_PHOTO.TableName+".zoomfile, convert(char,"+ALBUM_FAV.TableName+".recdate, 120) as recdt  FROM "+ALBUM_FAV.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_FAV.TableName+".favid="+TableName+".id  LEFT JOIN "+ALBUM_PHOTO.TableName+" ON "+TableName+".topimgid="+ALBUM_PHOTO.TableName+".id  WHERE "+ALBUM_FAV.TableName+".userid="+_userid_.ToString()+" AND "+ALBUM_FAV.TableName+".favtype=1  ORDER BY "+ALBUM_FAV.TableName+".recdate DESC";					
						break;
				}
			} 
			else 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// Pages on the favourite's record date rather than the album's date.
						// Example: pagenum 2, pagesize 8 takes the user's 8 newest favourite
						// dates, then returns up to 8 favourites recorded before the oldest of
						// them.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+","+ALBUM_PHOTO.TableName+".imgfile,"+ALBUM_PHOTO.TableName+".zoomfile, convert(char,"+ALBUM_FAV.TableName+".recdate, 120) as recdt  FROM "+ALBUM_FAV.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_FAV.TableName+".favid="+TableName+".id  LEFT JOIN "+ALBUM_PHOTO.TableName+" ON "+TableName+".topimgid="+ALBUM_PHOTO.TableName+".id  WHERE "+ALBUM_FAV.TableName+".recdate < (SELECT MIN(df1.recdate) FROM (SELECT TOP "+((pagenum-1)*pagesize).ToString()+" recdate FROM "+ALBUM_FAV.TableName+" WHERE userid="+_userid_.ToString()+" AND favtype=1 ORDER BY recdate DESC) AS df1) AND "+ALBUM_FAV.TableName+".userid="+_userid_.ToString()+" AND "+ALBUM_FAV.TableName+".favtype=1  ORDER BY "+ALBUM_FAV.TableName+".recdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+","+ALBUM_PHOTO.TableName+".imgfile,"+ALBUM_PHOTO.TableName+".zoomfile, convert(char,"+ALBUM_FAV.TableName+".recdate, 120) as recdt  FROM "+ALBUM_FAV.TableName+" INNER JOIN "+TableName+" ON "+ALBUM_FAV.TableName+".favid="+TableName+".id  LEFT JOIN "+ALBUM_PHOTO.TableName+" ON "+TableName+".topimgid="+ALBUM_PHOTO.TableName+".id  WHERE "+ALBUM_FAV.TableName+".recdate < (SELECT MIN(df1.recdate) FROM (SELECT TOP "+((pagenum-1)*pagesize).ToString()+" recdate FROM "+ALBUM_FAV.TableName+" WHERE userid="+_userid_.ToString()+" AND favtype=1 ORDER BY recdate DESC) AS df1) AND "+ALBUM_FAV.TableName+".userid="+_userid_.ToString()+" AND "+ALBUM_FAV.TableName+".favtype=1  ORDER BY "+ALBUM_FAV.TableName+".recdate DESC";
						break;
				}
			}

			try 
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					// As in GetAlbum, the caller's array is left unchanged when no favourite is
					// found.
					_AlbumArr = new ALBUM[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_AlbumArr[i] = new ALBUM(int.Parse(dt.Rows[i]["id"].ToString()));
						_AlbumArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_AlbumArr[i].username = dt.Rows[i]["username"].ToString();
						_AlbumArr[i].albumtitle = dt.Rows[i]["albumtitle"].ToString();
						_AlbumArr[i].albumtype = dt.Rows[i]["albumtype"].ToString();
						_AlbumArr[i].albumsubtype = dt.Rows[i]["albumsubtype"].ToString();
						_AlbumArr[i].albumtext = dt.Rows[i]["albumtext"].ToString();
						_AlbumArr[i].topimgid = int.Parse(dt.Rows[i]["topimgid"].ToString());
						if (dt.Rows[i].IsNull("imgfile")) 
						{
							_AlbumArr[i].topimgfile = "";
						} 
						else 
						{
							_AlbumArr[i].topimgfile = dt.Rows[i]["imgfile"].ToString();
						}
						if (dt.Rows[i].IsNull("zoomfile")) 
						{
							_AlbumArr[i].topzoomfile = "";
						} 
						else 
						{
							_AlbumArr[i].topzoomfile = dt.Rows[i]["zoomfile"].ToString();
						}
						_AlbumArr[i].ishowdo = int.Parse(dt.Rows[i]["ishowdo"].ToString());
						if (dt.Rows[i].IsNull("accesspwd")) 
						{
							_AlbumArr[i].accesspwd = "";
						} 
						else 
						{
							_AlbumArr[i].accesspwd = dt.Rows[i]["accesspwd"].ToString();
						}
						_AlbumArr[i].albumclass = int.Parse(dt.Rows[i]["albumclass"].ToString());
						_AlbumArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_AlbumArr[i].photonum = int.Parse(dt.Rows[i]["photonum"].ToString());
						_AlbumArr[i].albumsize = int.Parse(dt.Rows[i]["albumsize"].ToString());
						_AlbumArr[i].albummaxsize = int.Parse(dt.Rows[i]["albummaxsize"].ToString());
						// createdate receives recdt, the time the favourite was recorded, not the
						// album's own creation time. albumtypeid is not filled.
						_AlbumArr[i].createdate = dt.Rows[i]["recdt"].ToString();
					}
				}
				return dt.Rows.Count;
			} catch (Exception) 
			{
				return 0;
			}
		}

		/// <summary>
		/// 读取用户的相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_AlbumArr">返回相册数组</param>
		/// <param name="pagenum">当前页面</param>
		/// <param name="_pagesize">页面大小</param>
		/// <param name="filter">过滤条件</param>
		/// <returns>0错误或无相册,>=1相册数</returns>
		public static int QueryAlbumList(Connection conn,ref ALBUM[] _AlbumArr,int pagenum,int _pagesize,string filter) 
		{
			string sql = "";
			// The filter is an ishowdo list placed into both the outer IN and the paging subquery,
			// so it is checked before any SQL is built.
			if (!Text.IsNumberList(filter)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			DataTable dt = null;

			// Lists albums of every user, newest first. Pages 0 and 1 both return the first page.
			if (pagenum <= 1) 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// The left join keeps albums with no cover photo, unlike GetAlbum. Their
						// cover paths become "" through the IsNull checks below.
						sql = "SELECT TOP "+_pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile  FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id WHERE "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+_pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile  FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id WHERE "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
				}
			} 
			else 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// The paging subquery uses the same ishowdo filter as the outer query, so
						// the cut falls at the right row. Example: pagenum 2, pagesize 12 takes
						// the 12 newest createdate values and returns up to 12 albums created
						// before the oldest of them.
						sql = "SELECT TOP "+_pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile  FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id WHERE "+TableName+".createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum-1)*_pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+_pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile  FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON topimgid=dai.id WHERE "+TableName+".createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum-1)*_pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
				}
			}

			try 
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					// The caller's array is replaced only when at least one album is found.
					_AlbumArr = new ALBUM[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_AlbumArr[i] = new ALBUM(int.Parse(dt.Rows[i]["id"].ToString()));
						_AlbumArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_AlbumArr[i].username = dt.Rows[i]["username"].ToString();
						_AlbumArr[i].albumtitle = dt.Rows[i]["albumtitle"].ToString();
						_AlbumArr[i].albumtype = dt.Rows[i]["albumtype"].ToString();
						_AlbumArr[i].albumsubtype = dt.Rows[i]["albumsubtype"].ToString();
						_AlbumArr[i].albumtext = dt.Rows[i]["albumtext"].ToString();
						_AlbumArr[i].topimgid = int.Parse(dt.Rows[i]["topimgid"].ToString());
						if (dt.Rows[i].IsNull("imgfile")) 
						{
							_AlbumArr[i].topimgfile = "";
						} 
						else 
						{
							_AlbumArr[i].topimgfile = dt.Rows[i]["imgfile"].ToString();
						}
						if (dt.Rows[i].IsNull("zoomfile")) 
						{
							_AlbumArr[i].topzoomfile = "";
						} 
						else 
						{
							_AlbumArr[i].topzoomfile = dt.Rows[i]["zoomfile"].ToString();
						}
						_AlbumArr[i].ishowdo = int.Parse(dt.Rows[i]["ishowdo"].ToString());
						if (dt.Rows[i].IsNull("accesspwd")) 
						{
							_AlbumArr[i].accesspwd = "";
						} 
						else 
						{
							_AlbumArr[i].accesspwd = dt.Rows[i]["accesspwd"].ToString();
						}
						_AlbumArr[i].albumclass = int.Parse(dt.Rows[i]["albumclass"].ToString());
						_AlbumArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_AlbumArr[i].photonum = int.Parse(dt.Rows[i]["photonum"].ToString());
						_AlbumArr[i].albumsize = int.Parse(dt.Rows[i]["albumsize"].ToString());
						_AlbumArr[i].albummaxsize = int.Parse(dt.Rows[i]["albummaxsize"].ToString());
						// albumtypeid is not selected here and stays 0.
						_AlbumArr[i].createdate = dt.Rows[i]["createdt"].ToString();
					}
				}
				return dt.Rows.Count;
			} catch (Exception) 
			{
				return 0;
			}
		}

		/// <summary>
		/// 读取某类型的相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_AlbumArr">返回相册数组</param>
		/// <param name="_albumtypeid">相册类型ID</param>
		/// <param name="pagenum">当前页面</param>
		/// <param name="pagesize">页面大小</param>
		/// <param name="filter">过滤条件</param>
		/// <returns>0错误或无相册,>=1相册数</returns>
		public static int QueryAlbumListByTypeId(Connection conn,ref ALBUM[] _AlbumArr,int _albumtypeid,int pagenum,int pagesize,string filter) 
		{
			string sql = "";
			// Same ishowdo list check as QueryAlbumList.
			if (!Text.IsNumberList(filter)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			DataTable dt = null;

			if (pagenum <= 1) 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// The type id selects the type row, and the inner join limits the albums
						// to those whose albumtype text matches that row.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".ishowdo IN("+filter+") AND dat.id="+_albumtypeid.ToString()+" ORDER BY "+TableName+".createdate DESC";
						break;

					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".ishowdo IN("+filter+") AND dat.id="+_albumtypeid.ToString()+" ORDER BY "+TableName+".createdate DESC";
						break;
				}
			} 
			else 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// The paging subquery is correlated on the candidate row's albumtype, so
						// the earlier pages are counted only among albums of that same type.
						// Example: pagenum 3, pagesize 5 takes the 10 newest dates of that type
						// and returns up to 5 older albums.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum-1)*pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.albumtype="+TableName+".albumtype AND da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".ishowdo IN("+filter+") AND dat.id="+_albumtypeid.ToString()+" ORDER BY "+TableName+".createdate DESC";
						break;

					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum-1)*pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.albumtype="+TableName+".albumtype AND da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".ishowdo IN("+filter+") AND dat.id="+_albumtypeid.ToString()+" ORDER BY "+TableName+".createdate DESC";
						break;
				}
			}

			try 
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					// The caller's array is left unchanged when nothing is found. albumtypeid is
					// not filled, although the query filters on it.
					_AlbumArr = new ALBUM[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_AlbumArr[i] = new ALBUM(int.Parse(dt.Rows[i]["id"].ToString()));
						_AlbumArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_AlbumArr[i].username = dt.Rows[i]["username"].ToString();
						_AlbumArr[i].albumtitle = dt.Rows[i]["albumtitle"].ToString();
						_AlbumArr[i].albumtype = dt.Rows[i]["albumtype"].ToString();
						_AlbumArr[i].albumsubtype = dt.Rows[i]["albumsubtype"].ToString();
						_AlbumArr[i].albumtext = dt.Rows[i]["albumtext"].ToString();
						_AlbumArr[i].topimgid = int.Parse(dt.Rows[i]["topimgid"].ToString());
						if (dt.Rows[i].IsNull("imgfile")) 
						{
							_AlbumArr[i].topimgfile = "";
						} 
						else 
						{
							_AlbumArr[i].topimgfile = dt.Rows[i]["imgfile"].ToString();
						}
						if (dt.Rows[i].IsNull("zoomfile")) 
						{
							_AlbumArr[i].topzoomfile = "";
						} 
						else 
						{
							_AlbumArr[i].topzoomfile = dt.Rows[i]["zoomfile"].ToString();
						}
						_AlbumArr[i].ishowdo = int.Parse(dt.Rows[i]["ishowdo"].ToString());
						if (dt.Rows[i].IsNull("accesspwd")) 
						{
							_AlbumArr[i].accesspwd = "";
						} 
						else 
						{
							_AlbumArr[i].accesspwd = dt.Rows[i]["accesspwd"].ToString();
						}
						_AlbumArr[i].albumclass = int.Parse(dt.Rows[i]["albumclass"].ToString());
						_AlbumArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_AlbumArr[i].photonum = int.Parse(dt.Rows[i]["photonum"].ToString());
						_AlbumArr[i].albumsize = int.Parse(dt.Rows[i]["albumsize"].ToString());
						_AlbumArr[i].albummaxsize = int.Parse(dt.Rows[i]["albummaxsize"].ToString());
						_AlbumArr[i].createdate = dt.Rows[i]["createdt"].ToString();
					}
				}
				return dt.Rows.Count;
			} catch (Exception) 
			{
				return 0;
			}
		}


		/// <summary>
		/// 读取某用户的相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_AlbumArr">返回相册数组</param>
		/// <param name="_userid">用户ID</param>
		/// <param name="pagenum">当前页面</param>
		/// <param name="pagesize">页面大小</param>
		/// <param name="filter">过滤条件</param>
		/// <returns>0错误或无相册,>=1相册数</returns>
		public static int QueryAlbumListByUserId(Connection conn,ref ALBUM[] _AlbumArr,int _userid,int pagenum,int pagesize,string filter) 
		{
			// Same ishowdo list check as the other list methods.
			if (!Text.IsNumberList(filter)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}

			string sql = "";
			DataTable dt = null;

			if (pagenum <= 1) 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// On Access the first page gets albumtypeid from a subquery. An album with
						// no matching type row then has a NULL albumtypeid, the parse at the end
						// of the row loop throws, and the whole call returns 0.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile,(SELECT "+ALBUM_TYPE.TableName+".id FROM "+ALBUM_TYPE.TableName+" WHERE "+ALBUM_TYPE.TableName+".albumtype="+TableName+".albumtype) as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id WHERE "+TableName+".userid="+_userid.ToString()+" AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".userid="+_userid.ToString()+" AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
				}
			} 
			else 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// Later pages on Access, and every page on SQL Server, join the type table
						// instead. Albums without a matching type row are left out of the results.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum -1)*pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.userid="+_userid.ToString()+" AND da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".userid="+_userid.ToString()+" AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						// The subquery counts only this user's albums in the allowed ishowdo
						// codes, matching the outer filter. Example: pagenum 2, pagesize 6 skips
						// the user's 6 newest albums.
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum-1)*pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.userid="+_userid.ToString()+" AND da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".userid="+_userid.ToString()+" AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
				}
			}

			try 
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					_AlbumArr = new ALBUM[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_AlbumArr[i] = new ALBUM(int.Parse(dt.Rows[i]["id"].ToString()));
						_AlbumArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_AlbumArr[i].username = dt.Rows[i]["username"].ToString();
						_AlbumArr[i].albumtitle = dt.Rows[i]["albumtitle"].ToString();
						_AlbumArr[i].albumtype = dt.Rows[i]["albumtype"].ToString();
						_AlbumArr[i].albumsubtype = dt.Rows[i]["albumsubtype"].ToString();
						_AlbumArr[i].albumtext = dt.Rows[i]["albumtext"].ToString();
						_AlbumArr[i].topimgid = int.Parse(dt.Rows[i]["topimgid"].ToString());
						if (dt.Rows[i].IsNull("imgfile")) 
						{
							_AlbumArr[i].topimgfile = "";
						} 
						else 
						{
							_AlbumArr[i].topimgfile = dt.Rows[i]["imgfile"].ToString();
						}
						if (dt.Rows[i].IsNull("zoomfile")) 
						{
							_AlbumArr[i].topzoomfile = "";
						} 
						else 
						{
							_AlbumArr[i].topzoomfile = dt.Rows[i]["zoomfile"].ToString();
						}
						_AlbumArr[i].ishowdo = int.Parse(dt.Rows[i]["ishowdo"].ToString());
						if (dt.Rows[i].IsNull("accesspwd")) 
						{
							_AlbumArr[i].accesspwd = "";
						} 
						else 
						{
							_AlbumArr[i].accesspwd = dt.Rows[i]["accesspwd"].ToString();
						}
						_AlbumArr[i].albumclass = int.Parse(dt.Rows[i]["albumclass"].ToString());
						_AlbumArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_AlbumArr[i].photonum = int.Parse(dt.Rows[i]["photonum"].ToString());
						_AlbumArr[i].albumsize = int.Parse(dt.Rows[i]["albumsize"].ToString());
						_AlbumArr[i].albummaxsize = int.Parse(dt.Rows[i]["albummaxsize"].ToString());
						_AlbumArr[i].createdate = dt.Rows[i]["createdt"].ToString();
						// Unlike QueryAlbumList and QueryAlbumListByTypeId, this method fills
						// albumtypeid, so the returned albums can link to their type.
						_AlbumArr[i].albumtypeid = int.Parse(dt.Rows[i]["albumtypeid"].ToString());
					}
				}
				return dt.Rows.Count;
			} catch (Exception) 
			{
				return 0;
			}
		}

		/// <summary>
		/// 读取某标签的相册
		/// </summary>
		/// <param name="conn">数据库连接</param>
		/// <param name="_AlbumArr">返回相册数组</param>
		/// <param name="_tags">标签内容</param>
		/// <param name="pagenum">当前页面</param>
		/// <param name="pagesize">页面大小</param>
		/// <param name="filter">过滤条件</param>
		/// <returns>0错误或无相册,>=1相册数</returns>
		public static int QueryAlbumListByTags(Connection conn,ref ALBUM[] _AlbumArr,string _tags,int pagenum,int pagesize,string filter) 
		{
			// Same ishowdo list check; _tags is escaped with SqlEncode wherever it is placed in
			// the SQL.
			if (!Text.IsNumberList(filter)) 
			{
				UtilityHandler.Prompt("对不起，地址栏参数不正确!请不要私自修改！");
				return 0;
			}
			string sql = "";
			DataTable dt = null;

			if (pagenum <= 1) 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// Tags match the albumsubtype column exactly, and the inner join leaves
						// out albums whose albumtype has no type row.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".albumsubtype='"+Text.SqlEncode(_tags)+"' AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".albumsubtype='"+Text.SqlEncode(_tags)+"' AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
				}
			} 
			else 
			{
				switch (conn.Provider) 
				{
					case DbProviderEnum.Access:
						// The paging subquery repeats the same tag and ishowdo conditions, so
						// earlier pages are counted among the same albums the outer query lists.
						sql = "SELECT TOP "+pagesize.ToString()+" "+acTableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum -1)*pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.albumsubtype='"+Galraria.Utils.Text.SqlEncode(_tags)+"' AND da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".albumsubtype='"+Galraria.Utils.Text.SqlEncode(_tags)+"' AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
					case DbProviderEnum.SqlServer:
						sql = "SELECT TOP "+pagesize.ToString()+" "+TableFields+",dai.imgfile,dai.zoomfile,dat.id as albumtypeid FROM "+TableName+" LEFT JOIN "+ALBUM_PHOTO.TableName+" dai ON "+TableName+".topimgid=dai.id INNER JOIN "+ALBUM_TYPE.TableName+" dat ON "+TableName+".albumtype=dat.albumtype WHERE "+TableName+".createdate<(SELECT MIN(createdate) FROM (SELECT TOP "+((pagenum-1)*pagesize).ToString()+" da1.createdate FROM "+TableName+" da1 WHERE da1.albumsubtype='"+Galraria.Utils.Text.SqlEncode(_tags)+"' AND da1.ishowdo IN("+filter+") ORDER BY da1.createdate DESC) AS al) AND "+TableName+".albumsubtype='"+Galraria.Utils.Text.SqlEncode(_tags)+"' AND "+TableName+".ishowdo IN("+filter+") ORDER BY "+TableName+".createdate DESC";
						break;
				}
			}

			try 
			{
				dt = conn.GetDataTable(sql);
				if (dt.Rows.Count>0) 
				{
					// The caller's array is left unchanged when no album carries the tag.
					_AlbumArr = new ALBUM[dt.Rows.Count];

					for (int i=0;i<dt.Rows.Count;i++) 
					{
						_AlbumArr[i] = new ALBUM(int.Parse(dt.Rows[i]["id"].ToString()));
						_AlbumArr[i].userid = int.Parse(dt.Rows[i]["userid"].ToString());
						_AlbumArr[i].username = dt.Rows[i]["username"].ToString();
						_AlbumArr[i].albumtitle = dt.Rows[i]["albumtitle"].ToString();
						_AlbumArr[i].albumtype = dt.Rows[i]["albumtype"].ToString();
						_AlbumArr[i].albumsubtype = dt.Rows[i]["albumsubtype"].ToString();
						_AlbumArr[i].albumtext = dt.Rows[i]["albumtext"].ToString();
						_AlbumArr[i].topimgid = int.Parse(dt.Rows[i]["topimgid"].ToString());
						if (dt.Rows[i].IsNull("imgfile")) 
						{
							_AlbumArr[i].topimgfile = "";
						} 
						else 
						{
							_AlbumArr[i].topimgfile = dt.Rows[i]["imgfile"].ToString();
						}
						if (dt.Rows[i].IsNull("zoomfile")) 
						{
							_AlbumArr[i].topzoomfile = "";
						} 
						else 
						{
							_AlbumArr[i].topzoomfile = dt.Rows[i]["zoomfile"].ToString();
						}
						_AlbumArr[i].ishowdo = int.Parse(dt.Rows[i]["ishowdo"].ToString());
						if (dt.Rows[i].IsNull("accesspwd")) 
						{
							_AlbumArr[i].accesspwd = "";
						} 
						else 
						{
							_AlbumArr[i].accesspwd = dt.Rows[i]["accesspwd"].ToString();
						}
						_AlbumArr[i].albumclass = int.Parse(dt.Rows[i]["albumclass"].ToString());
						_AlbumArr[i].favcount = int.Parse(dt.Rows[i]["favcount"].ToString());
						_AlbumArr[i].photonum = int.Parse(dt.Rows[i]["photonum"].ToString());
						_AlbumArr[i].albumsize = int.Parse(dt.Rows[i]["albumsize"].ToString());
						_AlbumArr[i].albummaxsize = int.Parse(dt.Rows[i]["albummaxsize"].ToString());
						_AlbumArr[i].createdate = dt.Rows[i]["createdt"].ToString();
						// Filled from the joined type row, so every returned album has a nonzero
						// type id when type ids start above 0.
						_AlbumArr[i].albumtypeid = int.Parse(dt.Rows[i]["albumtypeid"].ToString());
					}
				}
				return dt.Rows.Count;
			} catch (Exception) 
			{
				return 0;
			}
		}
		#endregion
	}
}
