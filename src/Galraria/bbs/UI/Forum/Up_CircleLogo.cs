/*
 * Handles a group cover-image upload in two steps. Page_Load reads an integer GroupID and lets the
 * request go on only for a listed group manager or a master user. With no posted file it only
 * records the user's online status; with one it calls SavePost. SavePost checks the file, saves it
 * under Config.uploadfaces, scales its size to fit 128x128 and writes the name and size to the
 * user table. It then returns a script that fills the opener's CircleLogo field.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Data;
using System.Drawing;
using System.Web;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	public class Up_CircleLogo : Main
	{
		protected HttpPostedFile file;
		protected string[] mUserInfo;		  // 用户详细信息
		protected string[] mGroupInfo;
		protected string[] mGroupManagers;
		/// <summary>
		/// Set in Page_Load: true when the user may manage the group identified by GroupId.
		/// </summary>
		protected bool IsUseManagerBar;
		private string GroupId;

		#region 在会员上传图片
		private void SavePost()
		{
			HttpPostedFile upfile=Request.Files["file"];
			// The file name key is UserID + "_" + GroupId, so each upload by one user to one group
			// reuses the same name.
			string getpost=Galraria.Utils.Text.SqlEncode(user.UserID+"_"+GroupId);
			if(upfile==null)					{Prompt("请先选择要上传的圈子封面图片");}
			if(upfile.ContentLength==0)			{Prompt("请先选择要上传的圈子封面图片");} 
			if(upfile.ContentLength>25600)		{Prompt("圈子封面图片必须小于25kb"); } 
			// The extension is taken from the last dot and lowercased, so "A.JPG" passes as
			// ".jpg".
			string filext=upfile.FileName.Substring(upfile.FileName.LastIndexOf(".")).ToLower();
			if(filext!= ".jpg"&&filext!= ".gif")	{ Prompt("图片类型只能是.jpg或.gif"); }
			string dir="";
			string path=Config.uploadfaces+dir;
			string mappath=Fetch.MapPath(path);
			try
			{
				if(!System.IO.Directory.Exists(mappath))
					System.IO.Directory.CreateDirectory(mappath);
			}
			catch
			{
				Prompt("没有权限创建文件夹"+mappath+"，可解决的办法：<br />1、联系服务器管理员开启权限<br />2、手动创建该文件夹");
			}

			// The file is always stored with a .jpg name, even when a .gif was uploaded.
			string fullName=path+getpost+".jpg";
			if(System.IO.File.Exists(fullName))
				System.IO.File.Delete(fullName);
			upfile.SaveAs(Fetch.MapPath(fullName));
			Response.Write(Fetch.MapPath(fullName));
			System.Drawing.Image image=System.Drawing.Image.FromFile(Fetch.MapPath(fullName));
			int width=image.Width,height=image.Height;
			// Scales to fit a 128x128 box with integer math: 256x192 becomes 128x96, and 100x300
			// skips this step, then becomes 42x128 below.
			if (width > 128)
			{
				height=128*height/width;
				width=128;
			}
			if(height>128)
			{
				width=128*width/height;
				height=128;
			}
			
			// The image is opened only to read its size; disposing it releases the file handle.
			image.Dispose();
			// UserFace stores the URL-encoded file name relative to the upload folder.
			dir=dir+Server.UrlEncode(getpost)+".jpg";
			conn.ExecuteNonQuery("update "+Galraria.Utils.Fetch.TablePrefix+"user set [UserFace]=@UserFace,[userwidth]="+width+", [userheight]="+height+" where username=@username",
				new IDbDataParameter[] { MakeParameter("@UserFace", dir), MakeParameter("@username", getpost) });
			Response.Write("<script>alert('恭喜，圈子封面已上传成功。');");
			// The script sets the opener's CircleLogo field to the file name and closes the popup
			// only when that field exists.
			Response.Write("var obj = window.opener.document.getElementById('CircleLogo');if(null!=obj){obj.value='"+getpost+".jpg';window.close();}");
			Response.Write("</script>");
			Response.End();
		}
		#endregion

		private IDbDataParameter MakeParameter(string name, object value)
		{
			IDbDataParameter par = conn.CreateParameter();
			par.ParameterName = name;
			// A null value becomes an empty string, so every parameter carries a value.
			par.Value = null == value ? (object)string.Empty : value;
			return par;
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
			_TplNav_.Add("上传圈子封面", "");
			GroupId = Get("GroupID",CheckGetEnum.Int);
			if ( GroupId == null || string.Empty == GroupId )
			{
				Prompt("错误的参数。");
			}
			mGroupManagers = new Galraria.bbs.Entity.group().GetGroupManagers(conn, GroupId);
			// True when the user's name is in the manager list or the user is a master; both
			// conditions false gives false.
			IsUseManagerBar = !( -1 == Array.IndexOf(mGroupManagers, user.Name) && !user.IsMaster );
			if ( ! IsUseManagerBar )
			{
				Prompt("非圈子管理员,创建人,论坛管理员没有圈子管理权限。");
			}
			if(Request.Files["file"]==null)
			{
				OnlineHandler.TraceUserStatus(user, "上传圈子封面", -1,conn);
			}
			else
			{
				getOpenStat(DateTime.Now.Hour.ToString());
				SavePost();
			}
			this.Finish();		
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		protected override void OnInit(EventArgs e)
		{
			// Login is enforced before Page_Load is wired and run.
			UtilityHandler.RequireLogin();
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			InitializeComponent();
			base.OnInit(e);
		}
		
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
