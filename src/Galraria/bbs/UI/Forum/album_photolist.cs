/*
 * Shows one page of photos beside a 10-photo side list chosen by the pagetype request value.
 * OnInit reads pagetype and page, loads the album type tags, and picks the side list's title and
 * sort column from pagetype. It then loads the requested page of photos and configures the pager
 * from the total count. The page query and the total both use the album filter "1,2", so the
 * pager's page count matches the list it pages.
 */
namespace Galraria.bbs.UI.Forum
{
    public class album_photolist : Galraria.bbs.Kernel.Main
    {
        /// <summary>
        /// Static and public, so one value is shared across all requests. It sets both the pager's
        /// page size and the page query's row count.
        /// </summary>
        public static int PerOfPage = 12;

        protected Galraria.bbs.Kernel.TempPager _TplPager = new Galraria.bbs.Kernel.TempPager();
        /// <summary>
        /// Stays 1 when the request has no page parameter, so the first page is shown.
        /// </summary>
        private int _pagenum = 1;
        private int _pagetype = 0;
        protected int PageType
        {
            get { return _pagetype; }
        }

        #region 未公告列表
        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }
        #endregion

        #region 当前页面标题
        private string _pagetitle = "";
        protected string PageTitle {
            get { return _pagetitle; }
        }
        #endregion

        #region 相册分类表
        private ALBUM_TYPE[] _AlbumTypeArr = null;

        protected ALBUM_TYPE[] AlbumTypeArr {
            get { return _AlbumTypeArr; }
        }
        protected int AlbumTypeCount {
            get
            {
                if (_AlbumTypeArr == null) return 0;
                else return _AlbumTypeArr.Length;
            }
        }
        #endregion


        #region 相册图片列表
        private ALBUM_PHOTO[] _PhotoArr = null;
        protected ALBUM_PHOTO[] PhotoArr {
            get { return _PhotoArr; }
        }

        protected int PhotoCount {
            get {
                if (_PhotoArr==null) return 0;
                else return _PhotoArr.Length;
            }
        }
        #endregion

        #region 推荐图片列表
        private ALBUM_PHOTO[] _CommendPhotoArr = null;
        protected ALBUM_PHOTO[] CommendPhotoArr {
            get { return _CommendPhotoArr; }
        }

        protected int CommendPhotoCount {
            get {
                if (_CommendPhotoArr==null) return 0;
                else return _CommendPhotoArr.Length;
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
                Prompt("当前论坛已关闭相册功能");
            }
            Galraria.bbs.Handlers.OnlineHandler.TraceUserStatus(this.user, "浏览相册", -1, conn); 
            this._TplHeader_.HtmlTitle = "相册首页";
            this._TplNav_.Visible = true;
            // Unlike the index page, this crumb links back to album_index.aspx. The page-title
            // crumb is added later, once the switch has set the title.
            this._TplNav_.Add(this._TplHeader_.HtmlTitle,"album_index.aspx");

            _TplPager._module = (int)Galraria.Utils.CheckModuleEnum.Module_Album;
            // This empty Url is replaced further down, once pagetype is known and before Calculate
            // runs.
            _TplPager.Url = "";
            _TplPager.Per = album_photolist.PerOfPage;

            if(base.Request.Params["pagetype"]!=null)
            {
                _pagetype = int.Parse(Get("pagetype",Galraria.Utils.CheckGetEnum.Int));
            }
            else
            {
                _pagetype = 0;
            }
            if(base.Request.Params["page"]!=null)
            {
                _pagenum = int.Parse(Get("page",Galraria.Utils.CheckGetEnum.Int));
            }

            _AlbumTypeArr = Album_DataLayer.GetAlbumTypeTags();

            string str_sqlquery;
            str_sqlquery = "INNER JOIN " + ALBUM.TableName + " ON " + ALBUM.TableName + ".id=" + ALBUM_PHOTO.TableName + ".albumid WHERE " + ALBUM.TableName + ".ishowdo IN(1,2)";
            switch(_pagetype)
            {

                // Example: pagetype=3 sets the title to 收藏相片 and fills the side list by photo
                // favcount. Any value other than 1 to 3, including the 0 used when pagetype is
                // absent, falls to the uploaddate default.
                case 1:
                    this._pagetitle = "热门相片";
                    ALBUM_PHOTO.GetPhoto(conn,ref this._CommendPhotoArr,"clickcount",str_sqlquery,10);
                    break;
                case 2:
                    this._pagetitle = "推荐相片";
                    ALBUM_PHOTO.GetPhoto(conn,ref this._CommendPhotoArr,"bbscount",str_sqlquery,10);
                    break;
                case 3:
                    this._pagetitle = "收藏相片";
                    ALBUM_PHOTO.GetPhoto(conn,ref this._CommendPhotoArr,ALBUM_PHOTO.TableName+".favcount",str_sqlquery,10);
                    break;
                default:
                    this._pagetitle = "最新相片";
                    ALBUM_PHOTO.GetPhoto(conn,ref this._CommendPhotoArr,"uploaddate",str_sqlquery,10);
                    break;
            }
            // The main list does not depend on pagetype: it takes page _pagenum with PerOfPage
            // rows, so page=3 asks for the third block of 12.
            ALBUM_PHOTO.QueryPhotoByUploaddate(conn,ref _PhotoArr,"1,2",_pagenum,album_photolist.PerOfPage);
            // Added only here because PageTitle is assigned inside the switch above.
            this._TplNav_.Add(this.PageTitle,null);
            _TplPager.Total = ALBUM_PHOTO.GetPhotoTotal(conn,"1,2");

            // The {p} token is left in the Url for the pager, and pagetype is appended so page
            // links keep the current side list, e.g. album_photolist.aspx?page={p}&pagetype=2.
            _TplPager.Url = "album_photolist.aspx?page={p}&pagetype="+_pagetype;
            // Called last, after Per, Total and Url have all been set.
            _TplPager.Calculate();
            base.Finish();
        }
        #endregion
    }
}
