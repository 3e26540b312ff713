/*
 * Shows one page of photos from an album the current user owns, and handles three actions given by
 * request values. These are deleting one photo (delphotoid), deleting every photo (delall) and
 * setting the cover (topimgid). All the work happens in OnInit, and Page_Load is empty. The album
 * is queried once with the page number and PerOfPage, so the single-delete and cover searches look
 * only at photos on the current page. It then loads the cover title, owner, favorites and pager
 * settings for the template.
 */
namespace Galraria.bbs.UI.Forum
{
	using System;
	using System.ComponentModel;
	using System.Web;
	using System.Web.SessionState;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using System.Web.UI.HtmlControls;
	using Galraria.Data;
	using Galraria.Utils;
	using Galraria.bbs.Entity;
	using Galraria.bbs.Kernel;
	using Galraria.bbs.Handlers;
	/// <summary>
	/// 相片管理
	/// </summary>
	public class album_photoself : Main
	{
		protected int			_pagenum = 1;
		protected TempPager		_TplPager = new TempPager();
		private	string			_topimgtitle = "";
		private	ALBUM			_Album = null;
		private	User2			_owner = null;
		private	ALBUM_FAV[]		_MyFavArr = null;

		/// <summary>
		/// Page size shared by the album query and the pager.
		/// </summary>
		public static	int		PerOfPage = 12;
		protected override string NewlyAnnounce { get { return "none"; } }

		/// <summary>
		/// Shows "未设置" when no cover title was loaded.
		/// </summary>
		protected string		TopImgTitle { get { return ((_topimgtitle.Length > 0)?_topimgtitle.Trim():"未设置"); } }
		protected ALBUM			Album { get { return _Album; } }
		protected int			AlbumId { get { return (_Album == null)?0:_Album.id; } }
		public User2			Owner { get { return _owner; } }

		protected ALBUM_FAV[]	MyFavArr { get { return _MyFavArr; } }
		protected int			MyFavLen { get { return (_MyFavArr == null)?0:_MyFavArr.Length; } }

		public album_photoself() { }

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置使用代码以初始化页面
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			UtilityHandler.RequireLogin();
			if (Config.Settings["OpenAlbum"].ToLower() == "false")
			{
				Prompt("当前论坛已关闭相册功能");
			}
			OnlineHandler.TraceUserStatus(user,"浏览相册",-1,conn);
			InitializeComponent();
			base.OnInit(e);
			int op_i, op_j, op_p;
            _TplHeader_.HtmlTitle = "我的相册";
            _TplNav_.Visible = true;
            _TplNav_.Add("相册首页", "album_index.aspx");
			_TplNav_.Add("我的相册", "album_self.aspx");
            if (Request.Params["page"] != null){
				_pagenum = int.Parse(Get("page", Utils.CheckGetEnum.All));
			}else{
				_pagenum = 1;
			}
            if (Request.Params["albumid"] != null){
				_Album = new ALBUM(int.Parse(Get("albumid", Utils.CheckGetEnum.All)));
				// Loads the album together with the photos of page _pagenum, PerOfPage at a time.
				if (_Album.QueryAlbum(conn,_pagenum,PerOfPage) == false) {
					Prompt("错误信息:相册不存在！");
				}
				if (_Album.userid != user.UserID) {
					Prompt("错误信息:非法访问相册,该相册不属于您！");
				}
			}else{
				Prompt("非法操作:URL参数被非法篡改！");
			}
            if (Request.Params["delphotoid"] != null){
				op_i = int.Parse(Get("delphotoid", Utils.CheckGetEnum.All));
				op_j = -1;
				// Linear search over the loaded page only. An id from another page leaves op_j at
				// -1.
				for (op_p = 0; op_p < _Album.PhotosLen; op_p++) {
					if (op_i == _Album.photos[op_p].id) {
						op_j = op_p;
						break;
					}
				}
				if (op_j < 0) {
					Prompt("操作失败:要删除的相片不存在！");
				}
				if (_Album.photos[op_j].Delete(conn) == false) {
					Prompt("操作失败:不能删除相片！");
				}
				// After the row is deleted, the album count drops by 1 and both files are removed.
				// The photo's PHOTO_BBS entries and its type-2 ALBUM_FAV entries are also cleared.
				_Album.UpdatePhotonumCount(conn, -1);
				Album_DataLayer.DeletePhotoFile(_Album.photos[op_j].imgfile);
				Album_DataLayer.DeletePhotoFile(_Album.photos[op_j].zoomfile);
				PHOTO_BBS.DeleteAllBbs(conn, _Album.photos[op_j].id);
				ALBUM_FAV.DeleteAllFav(conn, 2, _Album.photos[op_j].id);
				Prompt("操作成功:相片已删除！", null, "返回上一页,album_photoself.aspx?page=" + _pagenum.ToString() + "&albumid=" + AlbumId.ToString(), null, false);
			}
            object delall = Request["delall"];
			// Skipped when the album already has no photos.
			if (delall != null && _Album.photonum > 0) {
				ALBUM_FAV.DeleteAllFavForAlbum(conn, _Album.id);
				_Album.DeleteBbs(conn);
				_Album.DeletePhotos(conn, true);
				_Album.ClearPhotonumCount(conn);
				// The cover is reset to 0 because no photos remain, which keeps the topimgid > 0
				// check below false.
				_Album.UpdateAlbumTopImg(conn, 0);
				// Clears the loaded page so the rest of the request sees no photos.
				_Album.photos = null;
			}
			if (_Album.topimgid > 0) {
				_topimgtitle = ALBUM_PHOTO.GetTitleById(conn, _Album.topimgid);
			}
			_owner = new User2(conn, user);
			ALBUM_FAV.QueryFav(conn, ref _MyFavArr, AlbumId, 1);
            _TplNav_.Add(Text.Left(_Album.albumtitle, 50, false), null);
			_TplNav_.Add("管理相片", null);
			_TplPager._module = 0;
			_TplPager.Per = PerOfPage;
			_TplPager.Total = _Album.photonum;
			// {p} is the placeholder for the page number in pager links.
			_TplPager.Url = "album_photoself.aspx?&page={p}&albumid=" + AlbumId.ToString();
			_TplPager.Calculate();
            if (Request.Params["topimgid"] != null){
				op_i = int.Parse(Get("topimgid", Utils.CheckGetEnum.All));
				// Choosing the current cover again makes no update.
				if (op_i != _Album.topimgid) {
					op_j = -1;
					// As with deletion, the chosen cover must be among the photos on the loaded
					// page.
					for (op_p = 0; op_p < _Album.PhotosLen; op_p++) {
						if (op_i == _Album.photos[op_p].id) {
							op_j = op_p;
							break;
						}
					}
					if (op_j < 0) {
						Prompt("操作错误:封面相片不存在！");
					}
					if (_Album.UpdateAlbumTopImg(conn, op_i) == false) {
						Prompt("操作错误:设置封面相片失败！请重试");
					} else {
						Prompt("设置相册封面成功!");
					}
				} else {
					Prompt("相片已经是相册封面,不需要重复设置!");
				}
			}
			Finish();		//制作模板
		}
		
		#region Web Form Designer generated code
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
