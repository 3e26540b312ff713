/*
 * Creates a new photo album for the logged-in user, or edits one of the user's existing albums,
 * depending on the "type" query value (0 creates, 1 edits). OnInit runs first. It requires login,
 * stops when the OpenAlbum setting is "false", and reads type and albumid. In edit mode it loads
 * the album and checks ownership, and in both modes it loads the album type list for the form.
 * Page_Load acts only when a "save" value arrives, and then SaveAlbum fills the same ALBUM object
 * from the posted form and inserts or updates it.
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
	/// 创建修改相册
	/// </summary>
	public class album_edit : Main
	{
		protected int		_albumid = 0;
		/// <summary>
		/// Mode taken from the "type" query value: 0 means create and 1 means edit. Any other value
		/// reaches the default branch in OnInit, and SaveAlbum saves nothing for it.
		/// </summary>
		protected int		_type = 0;
		private	ALBUM_TYPE[]	_AlbumTypeArr = null;
		private	ALBUM		_Album = null;

		protected override string	NewlyAnnounce { get { return "none"; } }

        protected int ModeType { get { return _type; } }

		protected ALBUM_TYPE[]	AlbumTypeArr { get { return _AlbumTypeArr; } }
		/// <summary>
		/// Yields 0 until QueryAlbumType has filled the array, so the template can loop over
		/// AlbumTypeLen without checking for null.
		/// </summary>
		protected int		AlbumTypeLen { get { return (_AlbumTypeArr == null)?0:_AlbumTypeArr.Length; } }
		protected ALBUM		Album { get { return _Album; } }

		public album_edit()	{ }

		private bool SaveAlbum()
		{
			bool op_ok = false;
			_Album.albumtitle		= this.SqlEncode(Post("AlbumTitle"));
			_Album.albumtype		= this.SqlEncode(Post("AlbumType"));
			_Album.albumsubtype		= this.SqlEncode(Post("AlbumSubType"));
			_Album.albumtext		= this.SqlEncode(Post("AlbumText"));
			// int.Parse throws when the radio field is missing or not numeric, and there is no
			// fallback value.
			_Album.ishowdo			= int.Parse(Post("RadioGroupIsHowDo"));
			_Album.accesspwd		= this.SqlEncode(Post("AlbumPwd"));
			_Album.albumclass		= int.Parse(Post("RadioGroupAlbumClass"));
			if (_type == 0) {
				// Owner fields are set only when inserting. On update they keep the values
				// QueryAlbum loaded, which OnInit already matched against the current user.
				_Album.userid		= user.UserID;
				_Album.username		= user.Name;
				op_ok = _Album.Insert(conn);
			} else if (_type == 1) {
				op_ok = _Album.Update(conn);
			}
			return op_ok;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置使用代码以初始化页面
			object op_x = Request["save"];
			if (op_x != null) {
				if (this.SaveAlbum() == true) {
					UtilityHandler.Prompt(
						"操作成功:相册信息已保存",
						"相册提示",
						"album_self.aspx,album_self.aspx|返回我的相册,album_self.aspx",
						"album_self.aspx",
						false,
						"dook.gif");
					// Runs after any successful save, in create mode and in edit mode alike.
					user.UpdateAlbumTotal(conn, 1);
				} else {
					this.Prompt("操作失败:请检查相册标题是否重复！");
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			UtilityHandler.RequireLogin();
			// ToLower makes the check case-insensitive, so "False" also closes albums.
			if (Config.Settings["OpenAlbum"].ToLower() == "false")
			{
				Prompt("当前论坛已关闭相册功能");
			}
			OnlineHandler.TraceUserStatus(user,"浏览相册",-1,conn);
			InitializeComponent();
			base.OnInit(e);
			_TplHeader_.HtmlTitle = "创建相册";
			_TplNav_.Visible = true;
			_TplNav_.Add("相册首页", "album_index.aspx");
            if (Request.Params["type"] != null){
				_type = int.Parse(Get("type", Utils.CheckGetEnum.All));
			}else{
				Prompt("非法操作:URL参数被非法篡改！");
			}
			_Album = new ALBUM();
			if (Request.Params["albumid"] != null) {
				_Album.id = int.Parse(Get("albumid", Utils.CheckGetEnum.All));
			} else {
				_Album.id = 0;
			}
			_TplNav_.Add(user.Name + "的相册", "album_self.aspx");
			switch (_type) {
				case 0 :
					_TplNav_.Add("创建相册", null);
					// Create mode resets the id to 0, so an albumid passed in the URL is ignored.
					_Album.id = 0;
					break;
				case 1 :
					_TplNav_.Add("编辑相册", null);
					// Edit mode fills _Album from the database, so the ownership check below
					// compares the stored userid.
					if (_Album.QueryAlbum(conn) == false) {
						Prompt("错误信息:相册不存在！");
					}
					if (_Album.userid != user.UserID)	{
						Prompt("错误信息:没有权限编辑不属于您的相册！");
					}
					break;
				default :
					Prompt("操作非法:URL参数被非法篡改！");
					break;
			}
			ALBUM_TYPE.QueryAlbumType(conn, ref _AlbumTypeArr);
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
