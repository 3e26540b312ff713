/*
 * Serves the page for one album photo. OnInit loads the photo from the photoid value and then
 * handles the optional fav, delete, delbbs and submitbbs actions, each reported through Prompt.
 * Next comes the password gate for albums with ishowdo 2. After that it recounts the album's
 * photos, raises the click count, loads one page of comments and the favourites, and fills the
 * header, the navigation trail and the comment pager. CurrPhotoIdx, NextPhotoId and PrevPhotoId
 * scan _photo.album.photos, so they need _photo to have been set by OnInit.
 */
using System;
using Galraria;
using Galraria.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    public class album_photo : Galraria.bbs.Kernel.Main
	{
        /// <summary>
        /// Comments per page. It is passed both to QueryBbs and to the pager's Per, so the comment
        /// list and the page links stay in step. Being public static, a change applies to every
        /// instance.
        /// </summary>
        public static int BbsOfPerPage = 5;

        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }

        /// <summary>
        /// 1-based position of the current photo in the album's photo array, found by matching ids.
        /// A photo at index 2 gives 3. Returns 0 when the array is empty or the id is not in it.
        /// </summary>
        protected int CurrPhotoIdx
        {
            get
            {
                if (_photo.album.PhotosLen > 0)
                {
                    for (int i = 0; i < _photo.album.PhotosLen; i++)
                    {
                        if (_photo.id == _photo.album.photos[i].id)
                        {
                            return i + 1;
                        }
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Id of the photo after the current one in array order. With ids 7, 9, 12: current 9
        /// returns 12, and current 12 falls through the loop and returns 0. An empty album also
        /// gives 0.
        /// </summary>
        protected int NextPhotoId
        {
            get
            {
                if (_photo.album.PhotosLen > 0)
                {
                    for (int i = 0; i < _photo.album.PhotosLen; i++)
                    {
                        if (_photo.id == _photo.album.photos[i].id)
                        {
                            if (i < _photo.album.PhotosLen - 1) { return _photo.album.photos[i + 1].id; }
                        }
                    }
                }
                return 0;
            }
        }

        /// <summary>
        /// Mirror of NextPhotoId. With ids 7, 9, 12: current 9 returns 7, and the first photo (7)
        /// gives 0 because i is not above 0.
        /// </summary>
        protected int PrevPhotoId
        {
            get
            {
                if (_photo.album.PhotosLen > 0)
                {
                    for (int i = 0; i < _photo.album.PhotosLen; i++)
                    {
                        if (_photo.id == _photo.album.photos[i].id)
                        {
                            if (i > 0) { return _photo.album.photos[i - 1].id; }
                        }
                    }
                }
                return 0;
            }
        }

        protected int BbsPageNum
        {
            get { return _bbspagenum; }
        }

        /// <summary>
        /// AlbumId and CurPhotoId both return 0 while _photo is still null.
        /// </summary>
        protected int AlbumId
        {
            get { if (_photo == null) { return 0; } else { return _photo.albumid; } }
        }

        protected int CurPhotoId
        {
            get { if (_photo == null) { return 0; } else { return _photo.id; } }
        }

        protected ALBUM_PHOTO photo { get { return _photo; } }

        public User2 AlbumOwner
        {
            get { return _albumOwner; }
        }

        protected ALBUM_TYPE[] AlbumTypeArr { get { return _AlbumTypeArr; } }

        protected int AlbumTypeCount
        {
            get { if (_AlbumTypeArr == null) { return 0; } else { return _AlbumTypeArr.Length; } }
        }

        //分页区变量
        protected Galraria.bbs.Kernel.TempPager _TplPager = new Galraria.bbs.Kernel.TempPager();

        /// <summary>
        /// 1-based comment page. It stays 1 unless a page value is present in the request.
        /// </summary>
        private int _bbspagenum =1;
        private ALBUM_PHOTO _photo = null;
        private User2 _albumOwner = null;
        private ALBUM_TYPE[] _AlbumTypeArr = null;

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The setting is compared in lower case, so only a value spelled false in any case
            // turns the album feature off.
            if (Galraria.Utils.Config.Settings["OpenAlbum"].ToLower() == "false") Prompt("当前论坛已关闭相册功能");
            Galraria.bbs.Handlers.OnlineHandler.TraceUserStatus(user, "浏览相册", -1, conn);
            // The photoid value passes Get's Int check before parsing. Every step below reads
            // _photo or _photo.album, so this load has to come first.
            _photo = new ALBUM_PHOTO(int.Parse(Get("photoid", Utils.CheckGetEnum.Int)));
            if (!_photo.Query(conn, true))
            {
                Prompt("相片不存在！");
            }

            if (Request.Params["page"] != null)
            {
                _bbspagenum = int.Parse(Get("page", Utils.CheckGetEnum.Int));
            }
            // Favouriting a photo. Guests get the login prompt, owners may not favourite their own
            // photo, and a failed insert is reported as a duplicate. After the insert, the photo's
            // favourite count and the user's favourite-photo total each rise by one.
            if (Request.Params["fav"] != null)
            {
                //收藏相片
                if (user.IsGuest == true) { Prompt("你还没有登录，不能进行该操作，请先登录；若还未注册，建议先注册成为论坛会员。", null, "转到论坛登录页,user_login.aspx|注册新会员,user_reg.aspx", "user_login.aspx", true, ""); }
                if (user.UserID == _photo.userid)
                {
                    Prompt("操作失败:用户不允许收藏自己的相片！");
                }
                // Type code 2 marks a photo favourite; album favourites in this document use 1.
                ALBUM_FAV fav_ = new ALBUM_FAV(user.UserID, user.Name, 2, _photo.id);
                if (!fav_.Insert(conn))
                {
                    Prompt("操作失败:要收藏的相片已存在，不能重复收藏！");
                }
                _photo.UpdatePhotoFavCount(conn, 1);
                user.UpdateFavPhotoTotal(conn, 1);
                Prompt("操作成功:相片已收藏！");
            }

            // Only users whose Power is 1 or 2 pass the delete check.
            if (Request.Params["delete"] != null)
            {
                //删除相片
                if (user.Power != 2 && user.Power != 1)
                {
                    Prompt("操作失败:没有权限删除相片！");
                }
                if (!_photo.Delete(conn))
                {
                    Prompt("操作失败:不能删除相片！");
                }

                // After the row is deleted, the album's photo count drops by one and both image
                // files are removed. The photo's comments and its type-2 favourites are then
                // cleared, so no rows are left pointing at the removed id.
                _photo.album.UpdatePhotonumCount(conn, -1);
                Galraria.bbs.UI.Forum.Album_DataLayer.DeletePhotoFile(_photo.imgfile);
                Galraria.bbs.UI.Forum.Album_DataLayer.DeletePhotoFile(_photo.zoomfile);
                PHOTO_BBS.DeleteAllBbs(conn, _photo.id);
                ALBUM_FAV.DeleteAllFav(conn, 2, _photo.id);
                Prompt("操作成功:相片已删除！", null, "返回上一页," + Galraria.Utils.Fetch.PathUpSeek + "/album_list.aspx", Galraria.Utils.Fetch.PathUpSeek + "/album_list.aspx", false);
            }

            //相片的评论的删除
            if (Request.Params["delbbs"] != null)
            {
                // Power 1 or 2, or the photo's own uploader, may remove a comment.
                if (user.Power != 2 && user.Power != 1 && user.UserID != _photo.userid)
                {
                    Prompt("操作失败:没有权限删除评论！");
                }

                PHOTO_BBS objbbs = new PHOTO_BBS();
                objbbs.id = int.Parse(Get("delbbs", Utils.CheckGetEnum.Int));

                // The order of these short-circuit checks matters. The comment must load first,
                // then its imgid must equal this photo's id, and only then is Delete called. A
                // comment id belonging to another photo is therefore refused before anything is
                // deleted.
                if (!objbbs.Query(conn) || objbbs.imgid != _photo.id || !objbbs.Delete(conn))
                {
                    Prompt("操作失败:不能删除评论！");
                }

                _photo.UpdatePhotoBbsCount(conn, -1);
                Prompt("操作成功:评论已删除！", null, "返回上一页,album_photo.aspx?photoid=" + _photo.id.ToString(), "album_photo.aspx?photoid=" + _photo.id.ToString(), false);
            }

            // The gate applies only when ishowdo is 2 and the password is non-empty. A failed
            // check redirects to album_prompt.aspx with the photo id, and the true argument ends
            // the response.
            if ((_photo.album.ishowdo == 2) && (_photo.album.accesspwd.Length > 0) && (!VerifyAccessPwd(_photo.album.accesspwd)))
            {
                Response.Redirect(Galraria.Utils.Fetch.PathUpSeek + "/album_prompt.aspx?photoid=" + _photo.id.ToString(), true);
            }

            if (Request["submitbbs"] != null)
            {
                if (user.IsGuest == true) { Prompt("你还没有登录，不能进行该操作，请先登录；若还未注册，建议先注册成为论坛会员。", null, "转到论坛登录页,user_login.aspx|注册新会员,user_reg.aspx", "user_login.aspx", true, ""); }
                ALBUM_PHOTO objphotoinfo = new ALBUM_PHOTO();
                string photoinfo_="", photoinfo_title="";
                // The commenter's newest photo, if one exists, is attached to the comment as a
                // link and a title. Otherwise both values stay empty strings.
                if (objphotoinfo.QueryNewByUserId(conn, user.UserID))
                {
                    photoinfo_ = "album_photo.aspx?photoid=" + objphotoinfo.id.ToString();
                    photoinfo_title = objphotoinfo.imgtitle;
                }
                // The posted text goes through SqlEncode, then ShitEncode, then HtmlEncode,
                // innermost call first.
                PHOTO_BBS objbbs_ = new PHOTO_BBS(_photo.id, user.UserID, user.Name, HtmlEncode(ShitEncode(SqlEncode(Post("bbstext")))), photoinfo_, photoinfo_title);
                if (!objbbs_.Insert(conn))
                {
                    Prompt("操作失败:不能发表评论！");
                }

                _photo.UpdatePhotoBbsCount(conn, 1);
                Prompt("操作成功:评论已发表！", null, "返回上一页,album_photo.aspx?photoid=" + _photo.id.ToString(), "album_photo.aspx?photoid=" + _photo.id.ToString(), false);
            }

            _AlbumTypeArr = Galraria.bbs.UI.Forum.Album_DataLayer.GetAlbumTypeTags();

            // QueryPhotos with 0 and 0 returns the album's live photo count. When that count
            // differs from the stored photonum, the difference is applied: for example, stored 10
            // and counted 8 gives an update of -2.
            int photocount = _photo.album.QueryPhotos(conn, 0, 0);
            if (photocount != _photo.album.photonum)
            {
                _photo.album.UpdatePhotonumCount(conn, photocount - _photo.album.photonum);
            }
            _photo.UpdatePhotoClickCount(conn);
            // Comments are fetched only when bbscount is positive, and only the page held in
            // _bbspagenum.
            if (_photo.bbscount > 0)
            {
                _photo.QueryBbs(conn, _bbspagenum, BbsOfPerPage);
            }
            _photo.QueryFav(conn);
            _albumOwner = new User2(conn, _photo.userid);

            _TplHeader_.HtmlTitle = _photo.imgtitle;
            /*导航*/
            _TplNav_.Visible = true;
            _TplNav_.Add("相册分类", "album_list.aspx");
            _TplNav_.Add(Galraria.Utils.Text.Left(_photo.album.albumtitle, 50, false), "album_show.aspx?albumid=" + _photo.album.id.ToString());
            _TplNav_.Add(Galraria.Utils.Text.Left(_photo.imgtitle, 50, false), null);

            //分页区
            _TplPager._module = 0;
            // The pager's total is the stored bbscount, and {p} in the Url marks where the page
            // number goes.
            _TplPager.Per = BbsOfPerPage;
            _TplPager.Total = _photo.bbscount;
            _TplPager.Url = "album_photo.aspx?photoid=" + _photo.id.ToString() + "&page={p}";
            _TplPager.Calculate();

            Finish();
        }

        /// <summary>
        /// Compares the cookie value from GetCookieAccPwd with the MD5 of the trimmed album
        /// password. Unlike the album_show version, it reads no accpwd request value and does not
        /// rewrite the cookie.
        /// </summary>
        private bool VerifyAccessPwd(string _accesspwd)
        {
            bool _yes = false;//验证成功？
            if (Galraria.bbs.UI.Forum.Album_DataLayer.GetCookieAccPwd() == Galraria.Utils.Text.MD5(_accesspwd.Trim()))
            {
                _yes = true;
            }
            return _yes;
        }
	}
}
