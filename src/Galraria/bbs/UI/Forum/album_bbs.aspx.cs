/*
 * Lists photo comments for the logged-in user, 20 per page: either every comment tied to the
 * user's own id or only those on one album the user owns. OnInit first checks login and the
 * "OpenAlbum" setting, records the user's online status and sets the page title and navigation. It
 * then handles an optional "delbbs" deletion, reads the "page" and "albumid" parameters, and fills
 * BbsArr and the pager from whichever query pair matches. getface builds an avatar image fragment
 * for the templates.
 */
using System;
using Galraria;
using Galraria.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    public class album_bbs : Main
	{
        /// <summary>
        /// Page number, 1 by default; OnInit overwrites it from the "page" parameter.
        /// </summary>
        private int _pagenum = 1;
        protected int PageNum
        {
            get { return _pagenum; }
        }

        /// <summary>
        /// Passed both to the query and to the pager, so the rows shown and the page links use the
        /// same page size.
        /// </summary>
        protected static readonly int PerOfPage = 20;//每页显示评论数

        protected override string NewlyAnnounce
        {
            get { return "none"; }
        }

        private ALBUM _Album = null;
        protected ALBUM Album { get { return _Album; } }

        private  User2 _owner = null;
        public User2 Owner
        {
            get { return _owner; }
        }

        private PHOTO_BBS[] _BbsArr = null;
        protected PHOTO_BBS[] BbsArr { get { return _BbsArr; } }

        /// <summary>
        /// Returns 0 while no query has filled the array, so templates can loop without a null
        /// check.
        /// </summary>
        protected int BbsLen
        {
            get { if (_BbsArr == null) { return 0; } else { return _BbsArr.Length; } }
        }

        protected string UserFace = "";

        //分页区变量
        protected Galraria.bbs.Kernel.TempPager _TplPager = new Galraria.bbs.Kernel.TempPager();

        private void Page_Load(object sender, System.EventArgs e)
        {
        }

        protected override void OnInit(EventArgs e)
        {
            UtilityHandler.RequireLogin();
            if (Galraria.Utils.Config.Settings["OpenAlbum"].ToLower() == "false") Prompt("当前论坛已关闭相册功能");
            OnlineHandler.TraceUserStatus(user, "浏览相册", -1, conn);

            InitializeComponent();
            base.OnInit(e);
            _TplHeader_.HtmlTitle = "我的评论";
            _TplNav_.Visible = true;
            _TplNav_.Add("我的评论", null);

            // Owner's UserID selects the rows when no album is given.
            _owner = new User2(conn, user);
            // The comment is loaded first to find its photo, and the photo's userid is compared
            // with the current user; the photo's comment count is lowered only after Delete
            // reports success.
            if (Request.Params["delbbs"] != null)
            {
                int id_ = int.Parse(Get("delbbs", Galraria.Utils.CheckGetEnum.Int));
                PHOTO_BBS photo_bbs_ = new PHOTO_BBS();
                photo_bbs_.id = id_;

                if (!photo_bbs_.Query(conn))
                {
                    Prompt("操作失败:评论不存在！");
                }
                ALBUM_PHOTO photo_ = new ALBUM_PHOTO(photo_bbs_.imgid);
                photo_.Query(conn, false);

                if (photo_.userid != user.UserID)
                {
                    Prompt("操作失败:没有权限删除评论！");
                }

                if (!photo_bbs_.Delete(conn))
                {
                    Prompt("操作失败:不能删除评论！");
                }

                // Keeps the photo's stored comment count equal to its remaining comments.
                photo_.UpdatePhotoBbsCount(conn, -1);
                Prompt("操作成功:评论已删除！");
            }

            if (Request.Params["page"] != null)
            {
                _pagenum = int.Parse(Get("page", Galraria.Utils.CheckGetEnum.Int));
            }
            else
            {
                _pagenum = 1;
            }

            // With albumid, the album must exist and belong to the current user; without it _Album
            // stays null, which selects the per-user queries below.
            if (Request.Params["albumid"] != null)
            {
                _Album = new ALBUM(int.Parse(Get("albumid", Galraria.Utils.CheckGetEnum.Int)));
                if (!_Album.QueryAlbum(conn))
                {
                    Prompt("错误信息:相册不存在！");
                }
                if (_Album.userid != user.UserID)
                {
                    Prompt("错误信息:非法访问,该相册不属于您,因些无法访问相关评论信息！");
                }
            }
            else
            {
                _Album = null;
            }

            // CurrentPage, Per and Total are all set before Calculate runs; each Url template
            // carries "{p}" for the page number, and in album mode also the albumid so paging
            // stays inside that album.
            _TplPager._module = 0;
            _TplPager.CurrentPage = _pagenum;
            _TplPager.Per = PerOfPage;
            if (_Album == null)
            {
                PHOTO_BBS.QueryBbsByUserId(conn, ref _BbsArr, _owner.UserID, _pagenum, PerOfPage);
                _TplPager.Total = PHOTO_BBS.GetBbsTotalByUserId(conn, _owner.UserID);
                _TplPager.Url = "album_bbs.aspx?page={p}";
            }
            else
            {
                PHOTO_BBS.QueryBbsByAlbumId(conn, ref _BbsArr, _Album.id, _pagenum, PerOfPage);
                _TplPager.Total = PHOTO_BBS.GetBbsTotalByAlbumId(conn, _Album.id);
                _TplPager.Url = "album_bbs.aspx?page={p}&albumid=" + _Album.id.ToString();
            }
            _TplPager.Calculate(_TplPager.CurrentPage);

            Finish();
        }

        public string getface(User user)
        {
            // Matches the user by name among rows whose isdelete is 0 and reads the face path
            // together with the stored width and height columns.
            System.Data.DataTable dt = conn.GetDataTable("select userid, UserFace as face,UserWidth,UserHeight from " + Galraria.Utils.Fetch.TablePrefix + "user where 1 = 1 And UserName = '" + Galraria.Utils.Text.SqlEncode(user.Name) + "' And isdelete = 0 ");
            System.Data.DataRow row = null;
            if (dt != null && dt.Rows.Count > 0) { row = dt.Rows[0]; }
            if (row == null) { return ""; }
            string img = row["face"].ToString().Replace("0|", "");
            if ((img == null) | img == string.Empty) return "";
            if (img.ToString().IndexOf("http://") == -1)
                img = Galraria.Utils.Config.uploadfaces + img;
            // Face text may hold path, width and height separated by tabs; when the sizes are
            // absent, indexing img2[1] throws and the catch keeps the row's own width and height.
            string[] img2 = img.ToString().Split('\t');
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
                // A width or height of 0 becomes 32; for example a face of "a.gif\t0\t48" yields
                // width "32" and height "48".
                row["userwidth"] = ((row["userwidth"] == null) || (int.Parse(row["userwidth"].ToString()) == 0)) ? "32" : row["userwidth"].ToString();
                row["userheight"] = ((row["userheight"] == null) || (int.Parse(row["userheight"].ToString()) == 0)) ? "32" : row["userheight"].ToString();
            }
            // Meant for use inside src="...": it closes the src quote and adds width and height
            // attributes, leaving the final quote to the caller.
            img = Galraria.Utils.Text.TextEncode(img) + "\" width=\"" + row["userwidth"] + "\" height=\"" + row["userheight"] + "";
            return img;
        }
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Attaches Page_Load to the Load event; OnInit calls this before base.OnInit.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
