/*
 * Builds the album home page. After the base page initialises, it checks the album setting,
 * records the visitor's status, and sets the title and breadcrumb. It then fills seven arrays that
 * the template reads through read-only properties. The four photo lists share one join fragment
 * and differ only in their sort column; the two album lists also differ only in theirs. Each array
 * stays null until OnInit assigns it, so callers should use the matching Count property, which
 * turns null into 0.
 */
namespace Galraria.bbs.UI.Forum
{
    public class album_index : Galraria.bbs.Kernel.Main
    {
        #region 未公告列表
        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }
        #endregion

        #region 相册分类表
        private ALBUM_TYPE[] _AlbumTypeArr = null;
        protected ALBUM_TYPE[] AlbumTypeArr {
            get { return _AlbumTypeArr; }
        }
        /// <summary>
        /// Returns 0 when the tag lookup left the array null, so a template loop bounded by this
        /// count runs zero times instead of dereferencing null.
        /// </summary>
        protected int AlbumTypeCount {
            get
            {
                if (_AlbumTypeArr != null)
                {
                    return _AlbumTypeArr.Length;
                }
                else
                {
                    return 0;
                }
            }          
        }
        #endregion

        #region 最受欢迎的档案
        private ALBUM[] _FavAlbumArr = null;
        protected ALBUM[] FavAlbumArr {
            get { return _FavAlbumArr; }
        }
        protected int FavAlbumCount {
            get
            {
                if (_FavAlbumArr != null)
                {
                    return _FavAlbumArr.Length;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region 最新档案
        private ALBUM[] _NewAlbumArr = null;
        protected ALBUM[] NewAlbumArr {
            get { return _NewAlbumArr; }
        }
        protected int NewAlbumCount {
            get
            {
                if (_NewAlbumArr != null)
                {
                    return _NewAlbumArr.Length;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region 广播台
        private ALBUM_PHOTO[] _BbsPhotoArr = null;
        protected ALBUM_PHOTO[] BbsPhotoArr {
            get { return _BbsPhotoArr; }
        }
        protected int BbsPhotoCount {
            get
            {
                if (_BbsPhotoArr != null)
                {
                    return _BbsPhotoArr.Length;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region 最新图片
        private ALBUM_PHOTO[] _NewPhotoArr = null;
        protected ALBUM_PHOTO[] NewPhotoArr {
            get { return _NewPhotoArr; }
        }
        protected int NewPhotoCount {
            get
            {
                if (_NewPhotoArr != null)
                {
                    return _NewPhotoArr.Length;
                }
                else
                {
                    return 0;
                }
            }  
        }
        #endregion

        #region 热门图片
        private ALBUM_PHOTO[] _HotPhotoArr = null;
        protected ALBUM_PHOTO[] HotPhotoArr {
            get { return _HotPhotoArr; }
        }
        protected int HotPhotoCount {
            get
            {
                if (_HotPhotoArr != null)
                {
                    return _HotPhotoArr.Length;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region 最受欢迎图片
        private ALBUM_PHOTO[] _FavPhotoArr = null;
        protected ALBUM_PHOTO[] FavPhotoArr {
            get { return _FavPhotoArr; }
        }
        protected int FavPhotoCount {
            get
            {
                if (_FavPhotoArr != null)
                {
                    return _FavPhotoArr.Length;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion

        #region 页面初始化

        /// <summary>
        /// 模板初始化. Template初始化需手工调用.
        /// </summary>
        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            //如果没有打开论坛，提示原因。
            if(Galraria.Utils.Config.Settings["OpenAlbum"].ToLower()=="false")
            {
                // The setting is lower-cased before the comparison, so "False" or "FALSE" also
                // reach this prompt; any other value leaves the album section open.
                Prompt("当前论坛已关闭相册功能");
            }
            Galraria.bbs.Handlers.OnlineHandler.TraceUserStatus(this.user, "浏览相册", -1, conn); 
            // The title is set first because the breadcrumb call below reads it as the crumb text;
            // that crumb is added with no link.
            this._TplHeader_.HtmlTitle = "相册首页";
            this._TplNav_.Visible = true;
            this._TplNav_.Add(this._TplHeader_.HtmlTitle,null);

            _AlbumTypeArr = Album_DataLayer.GetAlbumTypeTags();
            string str_sqlquery;
            // Shared tail for the four photo queries. It joins each photo to its album through
            // albumid and keeps only photos whose album has ishowdo equal to 1, whereas the photo
            // list page allows 1 or 2.
            str_sqlquery = "INNER JOIN " + ALBUM.TableName + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid WHERE " + ALBUM.TableName + ".ishowdo IN(1)";
            // Each call fills its array by ref and requests 10 photos, ordered by bbscount here,
            // then clickcount, uploaddate and favcount on the following lines.
            ALBUM_PHOTO.GetPhoto(this.conn,ref this._BbsPhotoArr,"bbscount",str_sqlquery,10);
            ALBUM_PHOTO.GetPhoto(this.conn,ref this._HotPhotoArr,"clickcount",str_sqlquery,10);
            ALBUM_PHOTO.GetPhoto(this.conn,ref this._NewPhotoArr,"uploaddate",str_sqlquery,10);
            // Only favcount is qualified with the photo table name: the album queries below also
            // sort by a favcount column, so after the join an unqualified name could match either
            // table.
            ALBUM_PHOTO.GetPhoto(this.conn,ref this._FavPhotoArr,ALBUM_PHOTO.TableName +".favcount",str_sqlquery,10);

            // The album lists pass an empty fragment, so no join or extra filter applies. Both
            // pass the same "1" and 10, and differ only in sorting by createdate for newest and
            // favcount for most favoured.
            ALBUM.GetAlbum(this.conn, ref this._NewAlbumArr, "createdate", "", "1", 10);
            ALBUM.GetAlbum(this.conn, ref this._FavAlbumArr, "favcount", "", "1", 10);

            // Called after every query has assigned its array, so the page data is complete when
            // the base page finishes.
            base.Finish();
        }
        #endregion
    }

}
