/*
 * Builds the album list page in OnInit. It reads the optional userid, albumtypeid, albumtag, page
 * and tagspage query parameters and loads the cached album types. It then picks one listing: by
 * type id, by user, by tag, or all albums. Each branch sets the page title and the pager URL,
 * loads up to 10 recommended albums ordered by favcount, and loads one page of albums and the
 * total count. Afterwards the title is added to the navigation and header, the pager is
 * calculated, and base.Finish ends the setup.
 */
namespace Galraria.bbs.UI.Forum
{
    public class album_list : Galraria.bbs.Kernel.Main
    {
        /// <summary>
        /// These static fields are shared by every request. PerOfPage is used both as the pager
        /// size and as the query page size, so the two always match.
        /// </summary>
        public static int PerOfTags=20;
        public static int PerOfPage=12;
        private int _tagspagenum = 1;
        protected int TagsPageNum {
            get { return _tagspagenum; }
        }
        protected int _userid=0;
        protected string _albumtag="";
        protected int _pagenum=1;
        protected Galraria.bbs.Kernel.TempPager _TplPager = new Galraria.bbs.Kernel.TempPager();

        #region 未公告列表
        protected override string NewlyAnnounce {
            get { return "none"; }
        }
        #endregion

        #region 相册分类ID
        private int _albumtypeid = 0;
        protected int AlbumTypeId {
            get { return _albumtypeid; }
        }
        #endregion

        #region 相册分类表
        private ALBUM_TYPE _AlbumType = null;
        protected ALBUM_TYPE AlbumType {
            get {return _AlbumType; }
        }
        #endregion

        #region 当前页面标题
        protected string _pagetitle = "";
        protected string PageTitle {
            get { return _pagetitle; }
        }
        #endregion

        #region 相册分类表
        private ALBUM_TYPE[] _AlbumTypeArr = null;

        protected ALBUM_TYPE[] AlbumTypeArr {
            get { return _AlbumTypeArr; }
        }

        /// <summary>
        /// This returns 0 while the array is null, so templates can loop over the count without
        /// their own null check.
        /// </summary>
        protected int AlbumTypeCount {
            get
            {
                if (_AlbumTypeArr==null) return 0;
                else return _AlbumTypeArr.Length;
            }
        }
        #endregion

        #region 相册列表
        private ALBUM[] _AlbumArr = null;
        protected ALBUM[] AlbumArr {
            get { return _AlbumArr; }
        }

        protected int AlbumCount {
            get {
                if (_AlbumArr==null) return 0;
                else return _AlbumArr.Length;
            }
        }
        #endregion

        #region 推荐相册列表
        private ALBUM[] _CommendAlbumArr = null;
        protected ALBUM[] CommendAlbumArr {
            get { return _CommendAlbumArr; }
        }

        protected int CommendAlbumCount {
            get {
                if (_CommendAlbumArr==null) return 0;
                else return _CommendAlbumArr.Length;
            }
        }
        #endregion

        #region 获取当前查看相册的推荐档案
        private ALBUM _otherAlbum = null;
        protected ALBUM OtherAlbum {
            get { return _otherAlbum; }
        }
        #endregion

        #region 当前用户的档案
        private User2 _albumOwner = null;
        public User2 AlbumOwner {
            get { return _albumOwner; }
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
            this._TplNav_.Visible = true;

            _TplPager._module = (int)Galraria.Utils.CheckModuleEnum.Module_Album;
            _TplPager.Url = "";
            _TplPager.Per = album_list.PerOfPage;

            if(base.Request.Params["userid"]!=null)
            {
                // Each parameter is read only when present. Otherwise the defaults stay: 0 for
                // ids, "" for the tag and 1 for the pages.
                _userid = int.Parse(Get("userid",Galraria.Utils.CheckGetEnum.Int));
            }

            if(base.Request.Params["albumtypeid"]!=null)
            {
                _albumtypeid = int.Parse(Get("albumtypeid",Galraria.Utils.CheckGetEnum.Int));
            }

            if(base.Request.Params["albumtag"]!=null)
            {
                _albumtag = Get("albumtag");
            }

            if(base.Request.Params["page"]!=null)
            {
                _pagenum = int.Parse(Get("page",Galraria.Utils.CheckGetEnum.Int));
            }

            if(base.Request.Params["tagspage"]!=null)
            {
                _tagspagenum = int.Parse(Get("tagspage",Galraria.Utils.CheckGetEnum.Int));
            }
            else
            {
                _tagspagenum = 1;
            }

            this._AlbumTypeArr = Album_DataLayer.GetAlbumTypeTags();

            // The order of these branches sets the precedence: type id, then user id, then tag,
            // then all. A request with albumtypeid=3 and userid=5 lists type 3.
            if(_albumtypeid>0)
            {
                _TplNav_.Add("相册分类","album_list.aspx");
                _pagetitle = ALBUM_TYPE.QueryAlbumTypeById(conn,_albumtypeid);
                // QueryAlbumTypeById returns an empty title for an unknown type id, which is
                // reported through Prompt.
                if(_pagetitle.Length<=0)
                {
                    Prompt("页面禁止访问,URL参数无效：相册分类不存在!");
                }
                // The pager substitutes the page number for {p}.
                _TplPager.Url = "album_list.aspx?page={p}&albumtypeid="+_albumtypeid;

                ALBUM.GetAlbum(conn,ref this._CommendAlbumArr,"favcount","AND "+ALBUM.TableName+".albumtype='"+Galraria.Utils.Text.SqlEncode(PageTitle)+"'","1",10);

                // The type listing passes "1,2" as its status list, while the other listings pass
                // "0,1,2".
                ALBUM.QueryAlbumListByTypeId(conn,ref _AlbumArr,_albumtypeid,_pagenum,album_list.PerOfPage,"1,2");

                this._AlbumType = new ALBUM_TYPE(_albumtypeid,_pagetitle);

                // The type's subtags are paged separately from the albums, using tagspage and
                // PerOfTags.
                this._AlbumType.QueryTags(conn, _tagspagenum, album_list.PerOfTags);      
                _TplPager.Total = ALBUM.AlbumTotalByAlbumTypeId(conn,_albumtypeid,"1,2");
            }
            else if(_userid > 0)
            {
                _TplNav_.Add("相册分类","album_list.aspx");
                _albumOwner = new User2(conn,_userid);
                // A UserID of 0 means no user was loaded for the requested id.
                if(_albumOwner.UserID==0)
                {
                    Prompt("页面禁止访问,URL参数无效：‘"+_userid+"’用户ID不存在!");
                }
                _otherAlbum = ALBUM.QueryNewAlbumByUserId(conn,_userid);
                _pagetitle = _albumOwner.UserName;
                _TplPager._url = "album_list.aspx?page={p}&userid="+_userid;

                ALBUM.GetAlbum(conn,ref this._CommendAlbumArr,"favcount","AND "+ALBUM.TableName+".userid="+_userid,"1",10);
                ALBUM.QueryAlbumListByUserId(conn,ref _AlbumArr,_userid,_pagenum,album_list.PerOfPage,"0,1,2");
                _TplPager.Total = ALBUM.AlbumTotalByUserId(conn,_userid,"0,1,2");
            }
            else if(_albumtag.Length>0)
            {
                _TplNav_.Add("相册分类","album_list.aspx");
                _pagetitle = Galraria.Utils.Text.TextEncode(_albumtag);
                // The tag is URL-encoded with the request encoding for the pager link,
                // HTML-encoded through TextEncode for the title, and passed through SqlEncode in
                // the query.
                _TplPager._url = "album_list.aspx?page={p}&albumtag="+System.Web.HttpUtility.UrlEncode(_albumtag, base.Request.ContentEncoding);
                ALBUM.GetAlbum(conn,ref this._CommendAlbumArr,"favcount","AND "+ALBUM.TableName+".albumsubtype='"+Galraria.Utils.Text.SqlEncode(_albumtag)+"'","1",10);

                ALBUM.QueryAlbumListByTags(conn,ref _AlbumArr,_albumtag,_pagenum,album_list.PerOfPage,"0,1,2");
                _TplPager.Total = ALBUM.AlbumTotalByAlbumTags(conn,_albumtag,"0,1,2");
            }
            else
            {
                _pagetitle = "相册分类";
                _TplPager.Url = "album_list.aspx?page={p}";
                ALBUM.GetAlbum(conn,ref this._CommendAlbumArr,"favcount","","1",10);
                ALBUM.QueryAlbumList(conn,ref _AlbumArr,_pagenum,album_list.PerOfPage,"0,1,2");
                _TplPager.Total = ALBUM.AlbumTotal(conn,"0,1,2");
            }

            // The title becomes the last navigation entry, with no link.
            if(this.PageTitle!=null && this.PageTitle.Length>0)
            {
                this._TplNav_.Add(this.PageTitle,null);
            }
            this._TplHeader_.HtmlTitle = this.PageTitle;

            // Calculate runs after Total, Url and Per are set, which it depends on.
            _TplPager.Calculate();

            base.Finish();
        }
        #endregion

    }
}
