/*
 * Takes an access password for a protected album or photo, stores it with
 * Album_DataLayer.SetCookieAccPwd, and sends the visitor back to the album page or photo page.
 * OnInit reads albumid and photoid, each defaulting to 0, before Page_Load handles the posted "ok"
 * value.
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
	/// 相片查看时的密码验证
	/// </summary>
	public class album_prompt : Main
	{
		private	int		_albumid = 0, _photoid = 0;

		protected override string	NewlyAnnounce { get { return "none"; } }

		public album_prompt() { }

		private void Page_Load(object sender, System.EventArgs e)
		{
			if (Config.Settings["OpenAlbum"].ToLower() == "false")
			{
				Prompt("当前论坛已关闭相册功能");
			}
			// 在此处放置使用代码以初始化页面
			object op_x = Request["ok"];
			if (op_x != null) {
				string op_p = SqlEncode(Post("txtAccPwd"));
				Album_DataLayer.SetCookieAccPwd(op_p);
				// Response.Redirect with true ends the response, so when both ids are given only
				// the album redirect happens.
				if (_albumid != 0) {
					Response.Redirect(Fetch.PathUpSeek + "/album_show.aspx?albumid="+_albumid.ToString(), true);
				}
				if (_photoid != 0) {
					Response.Redirect(Fetch.PathUpSeek + "/album_photo.aspx?photoid="+_photoid.ToString(), true);
				}
			}
		}

		protected override void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			// A missing id is stored as 0, and Page_Load treats 0 as "no target".
			if (Request.Params["albumid"] == null){
				_albumid = 0;
			}else{
				_albumid = int.Parse(Get("albumid", Utils.CheckGetEnum.All));
			}
			if (Request.Params["photoid"] == null){
				_photoid = 0; //没有获得图象ID
			}else{
				_photoid = int.Parse(Get("photoid", Utils.CheckGetEnum.All));
			}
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
