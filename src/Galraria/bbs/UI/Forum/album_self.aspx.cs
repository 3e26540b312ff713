/*
 * Serves the logged-in user's own album area in three views chosen by pagetype: own albums (1 or
 * any other value), favourited albums (2) and favourited photos (3). OnInit requires login, sets
 * the title and navigation trail, and then handles an optional album deletion or removal of a
 * favourite album or photo, each reported through Prompt. It then counts the items in the chosen
 * view, corrects the user's stored total when the count differs, and loads one page of items for
 * the pager. Finally it loads favourites and recent comments for side panels. getface builds an
 * avatar image fragment for the template.
 */
using System;
using Galraria;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    public class album_self : Main
	{
        private int _pagenum = 1;
        protected int PageNum
        {
            get { return _pagenum; }
        }

        /// <summary>
        /// Eight items per page in every view. The value feeds both the list queries and the
        /// pager's Per.
        /// </summary>
        protected static readonly int PerOfPage = 8;//每页显示信息相册或相片数

        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }

        /// <summary>
        /// Title of the current view, URL-encoded for use inside a link. Unknown pagetype values
        /// fall back to the view-1 title.
        /// </summary>
        protected string PageTypeTitle
        {
            get
            {
                switch (_pagetype)
                {
                    case 2: return Server.UrlEncode("我收藏的相册");
                    case 3: return Server.UrlEncode("我收藏的相片");
                    case 1:
                    default: return Server.UrlEncode("我的相册");
                }
            }
        }

        private ALBUM[] _AlbumArr = null;
        protected ALBUM[] AlbumArr { get { return _AlbumArr; } }

        protected int AlbumLen
        {
            get { if (_AlbumArr == null) { return 0; } else { return _AlbumArr.Length; } }
        }

        private ALBUM_PHOTO[] _FavPhotoArr = null;
        protected ALBUM_PHOTO[] FavPhotoArr { get { return _FavPhotoArr; } }

        protected int FavPhotoLen
        {
            get { if (_FavPhotoArr == null) { return 0; } else { return _FavPhotoArr.Length; } }
        }

        private  User2 _owner = null;
        public User2 Owner
        {
            get { return _owner; }
        }

        private ALBUM_FAV[] _MyFavArr = null;
        protected ALBUM_FAV[] MyFavArr { get { return _MyFavArr; } }

        protected int MyFavLen
        {
            get { if (_MyFavArr == null) { return 0; } else { return _MyFavArr.Length; } }
        }

        private PHOTO_BBS[] _NewBbsArr = null;
        protected PHOTO_BBS[] NewBbsArr
        {
            get { return _NewBbsArr; }
        }

        protected int NewBbsLen
        {
            get { if (_NewBbsArr == null) { return 0; } else { return _NewBbsArr.Length; } }
        }

        private int _pagetype = 1;
        /// <summary>
        /// 页面状态：1、默认，相册列表页；2、项目——我收藏的相册；3、项目——我收藏的相片
        /// </summary>
        protected int PageType { get { return _pagetype; } }

        protected string UserFace = "";

        //分页区变量
        protected Galraria.bbs.Kernel.TempPager _TplPager = new Galraria.bbs.Kernel.TempPager();

        private int _delalbumid =0;

        /// <summary>
        /// Removes the current user's type-2 favourite for the photo and, if that succeeded, lowers
        /// the photo's favourite count by one. Returns false when either step fails. The user's own
        /// favourite total is left to the caller.
        /// </summary>
        public bool DeleteFavPhoto(int _photoid)
        {
            ALBUM_PHOTO photo_ = new ALBUM_PHOTO(_photoid);
            bool _yes = ALBUM_FAV.DeleteFav(conn, user.UserID, 2, _photoid);
            if (_yes)
            {
                _yes = photo_.UpdatePhotoFavCount(conn, -1);
            }
            return _yes;
        }
        /// <summary>
        /// Album counterpart of DeleteFavPhoto, using type 1. Returns true only when both the
        /// favourite delete and the album count update succeed.
        /// </summary>
        public bool DeleteFavAlbum(int _albumid)
        {
            ALBUM album_ = new ALBUM(_albumid);

            bool _yes = ALBUM_FAV.DeleteFav(conn, user.UserID, 1, _albumid);
            if (_yes)
            {
                _yes = album_.UpdateFavCount(conn, -1);
            }
            return _yes;
        }

		/// <summary>
		/// Attached to Load by InitializeComponent; all page work happens in OnInit.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
		}

        protected override void OnInit(EventArgs e)
        {
            // RequireLogin runs before base.OnInit and before any request value is read.
            UtilityHandler.RequireLogin();
            if (Galraria.Utils.Config.Settings["OpenAlbum"].ToLower() == "false") Prompt("当前论坛已关闭相册功能");
            InitializeComponent();
            base.OnInit(e);
            _TplNav_.Visible = true;
            // This switch reads the raw pagetype string only to set titles and navigation. The
            // numeric _pagetype used for the data is parsed further down, so both places must
            // treat 2 and 3 the same way.
            switch (Get("pagetype"))
            {
                case "2":
                    _TplHeader_.HtmlTitle = "收藏的相册";
                    _TplNav_.Add("我的相册", "album_self.aspx");
                    _TplNav_.Add("收藏的相册", null);
                    break;
                case "3":
                    _TplHeader_.HtmlTitle = "收藏的相片";
                    _TplNav_.Add("我的相册", "album_self.aspx");
                    _TplNav_.Add("收藏的相片", null);
                    break;
                default:
                    _TplHeader_.HtmlTitle = "我的相册";
                    _TplNav_.Add("我的相册", null);
                    break;
            }

            // _owner is built from the current user, so every view lists the requester's own data.
            _owner = new User2(conn, user);

            // Album deletion first checks that the album exists and belongs to the current user.
            // It then runs both ALBUM_FAV removals, the album's comments and its photos before
            // deleting the album row itself. The user's album total then drops by one.
            if (Request.Params["delalbumid"] != null)
            {
                //删除相册
                _delalbumid = int.Parse(Get("delalbumid", Galraria.Utils.CheckGetEnum.Int));
                ALBUM album_ = new ALBUM(_delalbumid);

                if (!album_.QueryAlbum(conn))
                {
                    Prompt("操作错误:要删除的相册不存在！");
                }
                if (album_.userid != user.UserID)
                {
                    Prompt("操作错误:没有权限删除不于您的相册！");
                }

                ALBUM_FAV.DeleteAllFav(conn, 1, _delalbumid);
                ALBUM_FAV.DeleteAllFavForAlbum(conn, _delalbumid);
                album_.DeleteBbs(conn);
                album_.DeletePhotos(conn, true);

                if (!album_.Delete(conn))
                {
                    Prompt("操作错误:删除相册操作失败！");
                }
                user.UpdateAlbumTotal(conn,-1);
                Prompt("操作成功:删除相册操作成功");
            }

            if (Request.Params["delfavalbumid"] != null)
            {
                //删除收藏的相册
                if (!DeleteFavAlbum(int.Parse(Get("delfavalbumid", Galraria.Utils.CheckGetEnum.Int))))
                {
                    Prompt("操作错误:删除收藏的相册失败！");
                }

                // The user's favourite-album total is lowered here because DeleteFavAlbum changes
                // only the album's own count.
                user.UpdateFavAlbumTotal(conn, -1);
                Prompt("操作成功:删除收藏的相册操作成功");
            }

            if (Request.Params["delfavphotoid"] != null)
            {
                //删除收藏的相片
                if (!DeleteFavPhoto(int.Parse(Get("delfavphotoid", Galraria.Utils.CheckGetEnum.Int))))
                {
                    Prompt("操作错误:删除收藏的相片失败！");
                }

                user.UpdateFavPhotoTotal(conn, -1);
                Prompt("操作成功:删除收藏的相片操作成功");
            }
            
            
            // A missing page value means page 1. A present value goes through Get's Int check
            // before parsing.
            if (Request.Params["page"] != null)
            {
                _pagenum = int.Parse(Get("page", Galraria.Utils.CheckGetEnum.Int));
            }
            else
            {
                _pagenum = 1;
            }

            if (Request.Params["pagetype"] != null)
            {
                _pagetype = int.Parse(Get("pagetype", Galraria.Utils.CheckGetEnum.Int));
            }
            else
            {
                _pagetype = 1;
            }

            _TplPager._module = 0;
            _TplPager.CurrentPage = _pagenum;
            _TplPager.Per = PerOfPage;
            // In each view the live count becomes the pager total. If it differs from the total
            // stored on _owner, the user's stored total moves by the difference: for example,
            // stored 5 and counted 3 gives -2. Then one page of that view is loaded.
            switch (_pagetype)
            {
                case 2://我的收藏相册
                    _TplPager.Total = _owner.GetFavAlbumTotal(conn);
                    if (_TplPager.Total!= _owner.FavAlbumTotal)
                        {
                            user.UpdateFavAlbumTotal(conn, _TplPager.Total-_owner.FavAlbumTotal);
                        }

                    ALBUM.QueryFavAlbumListByUserId(conn, ref _AlbumArr, _owner.UserID, _pagenum, PerOfPage);
                    break;
                case 3://我的收藏相片
                    _TplPager.Total = _owner.GetFavPhotoTotal(conn);
                    if (_TplPager.Total != _owner.FavPhotoTotal)
                        {
                            user.UpdateFavPhotoTotal(conn, _TplPager.Total-_owner.FavPhotoTotal);
                        }

                    ALBUM_PHOTO.QueryFavPhotoListByUserId(conn, ref _FavPhotoArr, user.UserID, _pagenum, PerOfPage);
                    break;
                case 1://默认，相册列表页
                default:
                    // The same visibility list "0,1,2" goes to both the count and the list query.
                    // Keeping them identical makes the pager total match the listed albums.
                    _TplPager.Total = ALBUM.AlbumTotalByUserId(conn, _owner.UserID, "0,1,2");
                    if (_TplPager.Total != _owner.AlbumTotal)
                        {
                            user.UpdateAlbumTotal(conn, _TplPager.Total - _owner.AlbumTotal);
                        }

                    ALBUM.QueryAlbumListByUserId(conn, ref _AlbumArr, _owner.UserID, _pagenum, PerOfPage, "0,1,2");
                    break;
            }

            _TplPager.Url = "album_self.aspx?page={p}&pagetype=" + _pagetype.ToString();
            // Calculate receives CurrentPage, which was set from _pagenum above.
            _TplPager.Calculate(_TplPager.CurrentPage);

			// Side panels: favourites with a limit argument of 30, and comments queried with page
			// 1 and size 10.
			ALBUM_FAV.QueryFavByUserID(conn,ref _MyFavArr,_owner.UserID,30);
            PHOTO_BBS.QueryBbsByUserId(conn, ref _NewBbsArr, _owner.UserID, 1, 10);
            Finish();
        }
        /// <summary>
        /// Looks up the non-deleted user row by name and returns an attribute fragment: the avatar
        /// path, a closing quote, then width and height attributes. A stored face may carry path,
        /// width and height separated by tabs, so face.gif, 48 and 48 on tabs yields face.gif sized
        /// 48 by 48. Returns an empty string when no row matches or the face is empty.
        /// </summary>
        public string getface(User user)
        {
            System.Data.DataTable dt = conn.GetDataTable("select userid, UserFace as face,UserWidth,UserHeight from " + Galraria.Utils.Fetch.TablePrefix + "user where 1 = 1 And UserName = '" + Galraria.Utils.Text.SqlEncode(user.Name) + "' And isdelete = 0 ");
            System.Data.DataRow row = null;
            if (dt != null && dt.Rows.Count > 0) { row = dt.Rows[0]; }
            if (row == null) { return ""; }
            string img = row["face"].ToString().Replace("0|","");
            if ((img == null) | img == string.Empty) return "";
            if (img.ToString().IndexOf("http://") == -1)
                img = Galraria.Utils.Config.uploadfaces + img;
            string[] img2 = img.ToString().Split('\t');
            // When the value has no tab parts, img2[1] throws and the catch keeps just the path,
            // leaving the row's own size columns.
            try
            {
                img = img2[0].ToString();
                row["userwidth"] = img2[1].ToString();
                row["userheight"] = img2[2].ToString();
            }
            catch
            {
                img = img2[0].ToString();
                row["userwidth"] = row["userwidth"];
                row["userheight"] = row["userheight"];
            }
            finally
            {
                // The finally block runs after either branch and turns a zero width or height into
                // 32.
                row["userwidth"] = ((row["userwidth"] == null) || (int.Parse(row["userwidth"].ToString()) == 0)) ? "32" : row["userwidth"].ToString();
                row["userheight"] = ((row["userheight"] == null) || (int.Parse(row["userheight"].ToString()) == 0)) ? "32" : row["userheight"].ToString();
            }
            // The template supplies the quote after the height value; the fragment is meant to sit
            // inside the quotes of a src attribute.
            img = Galraria.Utils.Text.TextEncode(img) + "\" width=\"" + row["userwidth"] + "\" height=\"" + row["userheight"] + "";
            return img;
        }

		#region Web 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
