/*
 * Adds a photo to an album (type 0) or edits an existing photo (type 1), where editing changes the
 * title and text and can also replace the image file. OnInit validates the query values and builds
 * _AlbumPhoto. When adding, it also builds the photo's album and checks that the user owns it.
 * Page_Load calls SaveAlbumPhoto when a "save" value is present. SaveAlbumPhoto checks the upload
 * with ChkUploadFile and builds the stored file names. It then writes the image and a 120x120
 * thumbnail through SavePhotoFile before recording the change in the database.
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
	/// 保存相片
	/// </summary>
	public class album_photoedit : Main
	{
		private int		_type = 0;
		private	ALBUM_PHOTO	_AlbumPhoto = null;
		protected override string	NewlyAnnounce { get { return "none"; } }
		protected int				ModeType { get { return _type; } }
		protected ALBUM_PHOTO	AlbumPhoto { get { return _AlbumPhoto; } }
		/// <summary>
		/// Yields 0 while _AlbumPhoto is null, that is, before OnInit has built it.
		/// </summary>
		protected int			AlbumId { get { return (_AlbumPhoto == null)?0:_AlbumPhoto.albumid; } }
		protected int			PhotoId { get { return (_AlbumPhoto == null)?0:_AlbumPhoto.id; } }

		public album_photoedit() { }

		/// <summary>
		/// Returns false only for a null or zero-length file. A wrong extension or an oversized
		/// file calls Prompt, and after those calls the method still ends by returning true.
		/// </summary>
		private bool ChkUploadFile(HttpPostedFile _imgFile)
		{
			if (_imgFile == null) {
				return false;
			}
			//检查文件类型
			string ok_Extend = ".gif|.jpg|.jpeg";
			if (Album_DataLayer.CheckUploadPhotoFileType(_imgFile.FileName.Trim(), ok_Extend)==false){
				Prompt("相片上传失败！允许上传的文件类型为: '" + ok_Extend.Replace("|", "    ")  + ";！'" );
			}
			//检查文件大小
			if (_imgFile.ContentLength <= 0) {
				return false;
			}
			// 2097152 is 2 × 1024 × 1024 bytes, the 2M named in the message.
			if (_imgFile.ContentLength > 2097152) {
				Prompt("相片上传失败！上传的相片大小超过 2M 字节！");
			}
			return true;
		}

		/// <summary>
		/// First deletes any files already at the target names. It then saves the upload and builds
		/// the thumbnail from that saved copy, cropped to 120x120 in "CUT" mode. Any exception
		/// makes it return false.
		/// </summary>
		private bool SavePhotoFile(HttpPostedFile _imgStream, string _userName, string _imgFile, string _zoomFile)
		{
			try {
				Album_DataLayer.DeletePhotoFile(_imgFile);
				Album_DataLayer.DeletePhotoFile(_zoomFile);
                // Stored names are relative to the picuploadfiles setting, and Fetch.MapPath turns
                // them into physical paths.
                _imgStream.SaveAs(Fetch.MapPath(Config.Settings["picuploadfiles"] + _imgFile));
                Album_DataLayer.MakeThumbnail(Fetch.MapPath(Config.Settings["picuploadfiles"] + _imgFile), Fetch.MapPath(Config.Settings["picuploadfiles"] + _zoomFile), 120, 120, "CUT");
				return true;
			} catch  {
				return false;
			}
		}

		private bool SaveAlbumPhoto()
		{
			bool op_ok = false;
			HttpPostedFile op_tplfile = null;
			// One random value is shared by the image name and the thumbnail name. With value R,
			// the image is folder + R + the CutFileExt suffix, and the thumbnail is folder + "zm"
			// + R + the same suffix.
			string op_randPic = Album_DataLayer.MakeDateAndRandom();
			string op_p = this.SqlEncode(Post("PhotoTitle"));
			string op_x = this.SqlEncode(Post("PhotoText"));
			// When no file is posted, op_tplfile stays null. ChkUploadFile then rejects an add,
			// and the edit branch skips replacing the file.
			if (Request.Files.Count > 0) {
				op_tplfile = Request.Files["PhotoFile"];
			}
			switch (this._type) {
				case 0 :
					op_ok = this.ChkUploadFile(op_tplfile);
					if (op_ok == false) {
						return op_ok;
					}
					_AlbumPhoto.userid			= user.UserID;
					_AlbumPhoto.username		= user.Name;
					_AlbumPhoto.imgtitle		= op_p;
					_AlbumPhoto.imgtext			= op_x;
					// CreatePicAttachFolder is given the user id, so the folder is chosen per
					// user.
					_AlbumPhoto.imgfile			= UtilityHandler.CreatePicAttachFolder(_AlbumPhoto.userid.ToString()) + op_randPic + Album_DataLayer.CutFileExt(op_tplfile.FileName);
					_AlbumPhoto.zoomfile		= UtilityHandler.CreatePicAttachFolder(_AlbumPhoto.userid.ToString()) + "zm" + op_randPic + Album_DataLayer.CutFileExt(op_tplfile.FileName);
					_AlbumPhoto.filesize			= op_tplfile.ContentLength;
					op_ok						= this.SavePhotoFile(op_tplfile, _AlbumPhoto.username, _AlbumPhoto.imgfile, _AlbumPhoto.zoomfile);
					if (op_ok == false) {
						Prompt("操作失败:相片上传失败！");
					}
					// Runs in this order: file write, then photo row insert, then album photo
					// count. The op_ok returned comes from the last of these steps, the counter
					// update.
					op_ok						= _AlbumPhoto.Insert(conn);
					if (op_ok == false) {
						Prompt("操作失败:检查相片标题是否重复！");
					}
					op_ok						= _AlbumPhoto.album.UpdatePhotonumCount(conn, 1);
					break;
				// Covers every type except 0. OnInit builds _AlbumPhoto only for types 0 and 1.
				default :
					//通用修改信息
					op_ok						= _AlbumPhoto.UpdatePhotoTitle(conn, op_p, op_x);
					if (op_ok == false) {
						Prompt("操作失败:检查相片标题是否重复！");
					}
					//是否上传图片
					if (op_tplfile != null) {
						if (op_tplfile.ContentLength > 0) {
							op_ok					= this.ChkUploadFile(op_tplfile);
							if (op_ok == false) {
								return op_ok;
							}
							//处理相片更换存放问题
							string op_pimg = _AlbumPhoto.imgfile, op_pzoom = _AlbumPhoto.zoomfile;
							_AlbumPhoto.imgfile		= UtilityHandler.CreatePicAttachFolder(user.UserID.ToString()) + op_randPic + Album_DataLayer.CutFileExt(op_tplfile.FileName);
							_AlbumPhoto.zoomfile	= UtilityHandler.CreatePicAttachFolder(user.UserID.ToString()) + "zm" + op_randPic + Album_DataLayer.CutFileExt(op_tplfile.FileName);
							// The database row is switched to the new names before the new file is
							// written to disk.
							op_ok					= _AlbumPhoto.UpdatePhotoFile(conn);
							if (op_ok == false) {
								return op_ok;
							}
							//上传新图片
							op_ok						= this.SavePhotoFile(op_tplfile, _AlbumPhoto.username, _AlbumPhoto.imgfile, _AlbumPhoto.zoomfile);
							if (op_ok == false) {
								Prompt("操作失败:相片上传失败！");
							} else {
								Album_DataLayer.DeletePhotoFile(op_pimg);
								Album_DataLayer.DeletePhotoFile(op_pzoom);
							}
							// The click count is reset whenever a non-empty file went through this
							// branch.
							_AlbumPhoto.ClearPhotoClickCount(conn);
						}
					}
					break;
			}
			// The success prompt links back to this album's photo list using AlbumId.
			if (op_ok) {
                Prompt("操作成功！", "管理相片", "返回上一页,album_photoself.aspx?albumid=" + AlbumId.ToString() + "|返回我的相册,album_self.aspx", "album_photoself.aspx?albumid=" + AlbumId.ToString(), false);
			}
			return op_ok;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置使用代码以初始化页面
			object op_x = Request["save"];
			if (op_x != null) {
				this.SaveAlbumPhoto();
			}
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
            _TplHeader_.HtmlTitle = "我的相册";
            _TplNav_.Visible = true;
            _TplNav_.Add("相册首页", "album_index.aspx");
			_TplNav_.Add("我的相册", "album_self.aspx");
            if (Request.Params["type"] == null){
				Prompt("非法操作:URL参数被非法篡改！");
			}
			// int.Parse throws if the type value is not numeric.
			_type = int.Parse(Get("type", Utils.CheckGetEnum.All));
			switch (_type) {
				case 0 :
					_TplNav_.Add("管理相片[添加]", null);
					if (Request.Params["albumid"] == null){
						Prompt("非法操作:URL参数被非法篡改！");
					}
					_AlbumPhoto = new ALBUM_PHOTO();
					_AlbumPhoto.albumid = int.Parse(Get("albumid", Utils.CheckGetEnum.All)); 
					// The album is loaded so ownership can be checked here, and so its title can
					// be shown in the navigation at the end.
					_AlbumPhoto.album = new ALBUM(_AlbumPhoto.albumid);
					if (_AlbumPhoto.album.QueryAlbum(conn) == false) {
						Prompt("操作错误:URL参数错误,相册不存在");
					}
					if (_AlbumPhoto.album.userid != user.UserID) {
						Prompt("操作错误:URL参数错误,没有权限添加相片到不属于你的相册！");
					}
					break;
				case 1 :
					_TplNav_.Add("管理相片[编辑]", null);
					if (Request.Params["photoid"] == null){
						Prompt("非法操作:URL参数被非法篡改！");
					}
					_AlbumPhoto = new ALBUM_PHOTO(int.Parse(Get("photoid", Utils.CheckGetEnum.All)));
					if (_AlbumPhoto.Query(conn,true) == false) {
						Prompt("操作错误:编辑的相片不存在！");
					}
					if (_AlbumPhoto.userid != user.UserID) {
						Prompt("操作错误:没有权限编辑不属于你的相片！");
					}
					if (Request.Params["albumid"] == null){
						Prompt("非法操作:URL参数被非法篡改！");
					}
					// The albumid in the URL must match the album the stored photo belongs to.
					if (AlbumPhoto.albumid != int.Parse(Get("albumid", Utils.CheckGetEnum.All))) {
						Prompt("操作错误:URL参数错误,相册不合法！");
					}
					break;
			}
            _TplNav_.Add(Text.Left(_AlbumPhoto.album.albumtitle, 50, false), "album_photoself.aspx?albumid=" + AlbumId.ToString());
			Finish();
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
