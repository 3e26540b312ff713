/*
 * Serves the page for one album. OnInit loads the album from the albumid value, picks a page size
 * from demo, and handles the optional fav and delete actions. It then enforces privacy (ishowdo 0
 * admits only the owner, matched by name) and the access password (ishowdo 2). Next it loads the
 * four most-clicked photos, the current page of photos, the favourites, the owner, another album
 * and the owner's recent comments, and sets the title, navigation and pager. VerifyAccessPwd takes
 * an accpwd request value first and falls back to the cookie.
 */
using System;
using Galraria;
using Galraria.Data;
using Galraria.bbs.Kernel;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{ 
    public class album_show : Main
	{
        public static int PerOfPage=12;
        public int Demo
        {
            get { return _demo; }
        }

        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }

        protected ALBUM_PHOTO[] HotPhotoArr { get { return _HotPhotoArr; } }

        protected int HotPhotoCount
        {
            get { if (_HotPhotoArr == null) { return 0; } else { return _HotPhotoArr.Length; } }
        }

        protected ALBUM Album { get { return _Album; } }

        protected ALBUM OtherAlbum { get { return _otherAlbum; } }

        public User2 AlbumOwner
        {
            get { return _albumOwner; }
        }

        protected PHOTO_BBS[] NewBbsArr
        {
            get { return _NewBbsArr; }
        }

        protected int NewBbsLen
        {
            get { if (_NewBbsArr == null) { return 0; } else { return _NewBbsArr.Length; } }
        }

        //分页区变量
        protected Galraria.bbs.Kernel.TempPager _TplPager = new Galraria.bbs.Kernel.TempPager() ;

        private int _pagenum =1;
        private int _albumid = 0;
        private int _demo = 0;
        /// <summary>
        /// The page size starts at PerOfPage (12). A demo value of 2 raises it to 16, and demo 1
        /// sets 12 explicitly.
        /// </summary>
        private int _perOfPage = PerOfPage;
        private ALBUM_PHOTO[] _HotPhotoArr = null;
        private ALBUM _Album = null;
        private ALBUM _otherAlbum = null;
        private User2 _albumOwner = null;
        private PHOTO_BBS[] _NewBbsArr = null;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Galraria.Utils.Config.Settings["OpenAlbum"].ToLower() == "false") Prompt("当前论坛已关闭相册功能");

            // Without an albumid value, _albumid stays 0 and the album lookup uses 0.
            if (Request.Params["albumid"] != null)
            {
                _albumid = int.Parse(Request.Params["albumid"]);
            }

            _Album = new ALBUM(_albumid);
            if (!_Album.QueryAlbum(conn))
            {
                Prompt("相册不存在！");
            }

            // An empty demo value means 0, which keeps the default size.
            _demo = (string.Empty == Get("demo")) ? 0 : int.Parse(Get("demo"));
            if (1 == _demo) { _perOfPage = 12; }
            else if (2 == _demo) { _perOfPage = 16; }

            if (Request.Params["fav"] != null)
            {
                //收藏相册
                if (user.IsGuest == true) { Prompt("你还没有登录，不能进行该操作，请先登录；若还未注册，建议先注册成为论坛会员。", null, "转到论坛登录页,user_login.aspx|注册新会员,user_reg.aspx", "user_login.aspx", true, ""); }
                if (user.UserID == _Album.userid)
                {
                    Prompt("操作失败:用户不允许收藏自己的相册！");
                }
                // Type code 1 marks an album favourite.
                ALBUM_FAV fav_ = new ALBUM_FAV(user.UserID, user.Name, 1, _albumid);
                if (!fav_.Insert(conn))
                {
                    Prompt("操作失败:要收藏的相册已存在，不能重复收藏！");
                }
                _Album.UpdateFavCount(conn, 1);
                user.UpdateFavAlbumTotal(conn, 1);
                Prompt("操作成功:相册已收藏！");
            }

            if (Request.Params["delete"] != null)
            {
                if (user.Power != 2 && user.Power != 1)
                {
                    Prompt("操作失败:没有权限删除相册！");
                }

                // Favourites, comments and photos are removed before the album row. The owner's
                // total is then lowered through the static update keyed by _Album.userid, because
                // the deleting user (Power 1 or 2) need not be the owner.
                ALBUM_FAV.DeleteAllFav(conn, 1, _albumid);
                ALBUM_FAV.DeleteAllFavForAlbum(conn, _albumid);
                _Album.DeleteBbs(conn);
                _Album.DeletePhotos(conn, true);

                if (!_Album.Delete(conn))
                {
                    Prompt("操作失败:不能删除相册！");
                }
                User2.UpdateAlbumTotal(conn, _Album.userid, -1);
                Prompt("操作成功:相册已删除！", null, "返回上一页," + Galraria.Utils.Fetch.PathUpSeek + "/album_list.aspx", Galraria.Utils.Fetch.PathUpSeek + "/album_list.aspx", false);
            }

            // The owner match compares names in lower case.
            if ((_Album.ishowdo == 0) && (user.Name.ToLower() != _Album.username.ToLower()))
            {
                Prompt("不能访问相册:该相册为私人相册！");
            }

            if ((_Album.ishowdo == 2) && (_Album.accesspwd.Length > 0) && (!VerifyAccessPwd(_Album.accesspwd)))
            {
                Response.Redirect(Galraria.Utils.Fetch.PathUpSeek + "/album_prompt.aspx?albumid=" + _albumid.ToString(), true);
            }

            if (Request.Params["page"] != null)
            {
                _pagenum = int.Parse(Request.Params["page"]);
            }
            // Loads four of this album's photos, ordered by clickcount.
            ALBUM_PHOTO.GetPhoto(conn, ref _HotPhotoArr, "clickcount", " WHERE albumid=" + _albumid.ToString(), 4);
            _Album.QueryPhotos(conn, _pagenum, _perOfPage);
            _Album.QueryFav(conn);
            _albumOwner = new User2(conn, _Album.userid);
            _otherAlbum = _Album.QueryOtherAlbum(conn);
            PHOTO_BBS.QueryBbsByUserId(conn, ref _NewBbsArr, _albumOwner.UserID, 1, 10);

            _TplHeader_.HtmlTitle = Album.albumtitle;
            /*导航*/

            _TplNav_.Visible = true;
            _TplNav_.Add("相册分类", "album_list.aspx");
            _TplNav_.Add(Galraria.Utils.Text.Left(Album.albumtitle, 50, false), null);

            //分页区
            _TplPager._module = 0;
            _TplPager.Per = _perOfPage;
            // The pager total uses the stored photonum, whereas album_photo recounts the photos
            // and corrects this value.
            _TplPager.Total = _Album.photonum;
            _TplPager.Url = "album_show.aspx?albumid=" + _albumid.ToString() + "&page={p}";
            _TplPager.Calculate();

            Finish();
        }

        /// <summary>
        /// A request value accpwd takes priority over the cookie. A typed value is hashed with MD5
        /// before comparing, while the cookie value is compared as read. On a match,
        /// SetCookieAccPwd is called again.
        /// </summary>
        private bool VerifyAccessPwd(string _accesspwd)
        {
            bool _yes = false;
            string accpwd = "";
            if (Request.Params["accpwd"] != null)
            {
                accpwd = Galraria.Utils.Text.MD5(Get("accpwd").Trim());
            }
            else
            {
                accpwd = Galraria.bbs.UI.Forum.Album_DataLayer.GetCookieAccPwd();
            }
            if (accpwd == Galraria.Utils.Text.MD5(_accesspwd.Trim()))
            {
                _yes = true;
                Galraria.bbs.UI.Forum.Album_DataLayer.SetCookieAccPwd(_accesspwd);//再次设置Cookies以保证时效
            }
            return _yes;
        }
	}
}
