/*
 * Handles the avatar-change page, shown with its header and footer hidden. A plain request loads
 * the current face and size through GetData. A request with chgface runs SavePost and then writes
 * a script that reloads the parent window to user_edit.aspx. When canupface parses to 1, SavePost
 * stores the uploaded jpg or gif as the user's name plus ".jpg" and records its scaled size.
 * Otherwise it saves the posted face path, with width and height clamped to 20–140. In both cases
 * CheckPower first applies the same pop_strategy face bits as the profile page.
 */
using System;
using System.Data;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Web.Security;
using System.Data.OleDb;

using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs;
using Galraria.Data;
using Galraria.Utils;
using Galraria;
namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	///		user_chgface 的摘要说明。
	/// </summary>
	public class user_chgface : Main
	{
		protected string face;
		protected string facewidth="0";
		protected string faceheight="0";
		/// <summary>
		/// Set by Page_Load when canupface parses to 1; it picks the upload branch in SavePost.
		/// </summary>
		protected bool isupface=false;
		
		protected string tips="asdfas";
		public user_chgface()
		{
		}
		/// <summary>
		/// Writes an alert script that then loads gourl, and ends the response with Response.End.
		/// </summary>
		private void alert(string msg ,string gourl)
		{
			Response.Write("<script>alert('" + msg + "');");
			Response.Write("location.href='" + gourl + "';");
			Response.Write("</script>");
			Response.End();

		}
		/// <summary>
		/// Custom faces need bit 2 of strategy[10], and "userface/" faces need bit 1; a refusal
		/// alerts and goes back to user_alter.aspx. Power 1, a null strategy or an exception while
		/// parsing skips the check.
		/// </summary>
		private void CheckPower()
		{
			try
			{
				string[] strategy=user.GetStrategy(StrategyEnum.pop_strategy,conn);
				if(user.Power==1 || strategy==null) {return;}
				if (face.StartsWith("http://") || !face.StartsWith("userface/"))
				{
					if((Int32.Parse(strategy[10])&2)==0)
					{
						alert("操作受限制，不能自定义输入头像。","user_alter.aspx");
					}
				}
				if (face.StartsWith("userface/") && (Int32.Parse(strategy[10])&1)==0)
				{
					alert("操作受限制，不能使用论坛自带头像。","user_alter.aspx");
				}
			}
			catch
			{}
		}
		private void SavePost()
		{

			CheckPower();
			string Add=string.Empty;
			if (isupface)
			{
				string name=Galraria.Utils .Text .SqlEncode (user.Name);

				// Each failed check calls Prompt. The upload must be present, non-empty and at
				// most 25600 bytes, and it must end in .jpg or .gif.
				HttpPostedFile oFile = Request.Files["file"];
				if(null==oFile)
				{
					Prompt("请先选择要上传的头像图片");
				}
				if(oFile.ContentLength == 0)
				{
					Prompt("请先选择要上传的头像图片");
				}
				if(oFile.ContentLength > 25600)
				{
					Prompt("头像图片必须小于25kb");
				}
				// The extension is taken from the last dot and lowercased, so ".GIF" passes. A
				// name with no dot gives an empty extension, which fails the check.
				string tExt = oFile.FileName.LastIndexOf(".") == -1 ? "" : oFile.FileName.Substring(oFile.FileName.LastIndexOf(".")).ToLower(); //取后缀
				if( (tExt != ".jpg") && (tExt != ".gif") )
				{
					Prompt("图片类型只能是.jpg或.gif");
				}
				string filedir = "";
				string apath="";
				// Because filedir is empty, the target folder is Config.uploadfaces itself, and it
				// is created if missing.
				string physicalPath=Galraria.Utils .Fetch .MapPath(Config .uploadfaces +filedir);

				try
				{
					if(!Directory.Exists(physicalPath))
						Directory.CreateDirectory(physicalPath);
				}
				catch
				{
					Prompt("没有权限创建文件夹"+physicalPath+"，可解决的办法：<br />1、联系服务器管理员开启权限<br />2、手动创建该文件夹");

				}
			
				// Every upload, a gif included, is saved as the user's SQL-encoded name plus
				// ".jpg", so each user has one file here.
				apath=Config .uploadfaces +filedir+ name+".jpg";

                if(File.Exists(apath))
                    File.Delete(apath);
				oFile.SaveAs(Galraria.Utils.Fetch.MapPath(apath));

				//获取图片宽高
				System.Drawing.Image imgTemp=System.Drawing.Image.FromFile(Galraria.Utils.Fetch.MapPath(apath));
				int width=imgTemp.Width;
				int height=imgTemp.Height;
				// Fits the size within 140 wide and then 160 high, keeping the ratio with integer
				// division. Example: 280×400 becomes 140×200 after the width step and 112×160
				// after the height step.
				if (width>140)
				{
					height = 140 * height / width;
					width = 140;
				}
				if (height>160)
				{
					width = 160 * width / height;
					height = 160;
				}
				// Disposing the image releases the file that FromFile opened.
				imgTemp.Dispose();
				// UserFace is stored as the URL-encoded name plus ".jpg", relative to the upload
				// folder.
				filedir=filedir+ Server.UrlEncode(name)+".jpg";
				Add= "update " + Galraria.Utils.Fetch.TablePrefix + "user set [UserFace]=@PicPath,[userwidth]=@Width, [userheight]=@Height where username=@UserName";
				
				IDbDataParameter PicPathParam=conn.CreateParameter();
				PicPathParam.ParameterName="@PicPath";
				PicPathParam.DbType=DbType.AnsiString;
				PicPathParam.Value=filedir;

				IDbDataParameter WidthParam=conn.CreateParameter();
				WidthParam.ParameterName="@Width";
				WidthParam.DbType=DbType.Int32;
				WidthParam.Value=width;

				IDbDataParameter HeightParam=conn.CreateParameter();
				HeightParam.ParameterName="@Height";
				HeightParam.DbType=DbType.Int32;
				HeightParam.Value=height;
				
				IDbDataParameter UserNameParam=conn.CreateParameter();
				UserNameParam.ParameterName="@UserName";
				UserNameParam.DbType=DbType.AnsiString;
				UserNameParam.Value=name;

                conn.Execute(Add, new IDbDataParameter[] { PicPathParam, WidthParam, HeightParam, UserNameParam });
			}
			else
			{

				string Face = SqlEncode(face).Replace("\t".ToString(),"");
				// An empty size defaults to 32. Numeric sizes are clamped to 20–140, e.g. 150
				// becomes 140 and 5 becomes 20. If either size isn't numeric, UserAlert is called.
				facewidth = (facewidth==null || ""==facewidth ? "32" : facewidth );
				faceheight= (faceheight==null || ""==faceheight ? "32" : faceheight ); 
				if (Text.IsNumeric(facewidth) && Text.IsNumeric(faceheight))
				{
					if (Int32.Parse(facewidth)> 140) 
						facewidth = "140";
					else if (Int32.Parse(facewidth) < 20) 
						facewidth = "20";
				
					if (Int32.Parse(faceheight) > 140)
						faceheight= "140";
					else if (Int32.Parse(faceheight) < 20)
						faceheight = "20";
				}
				else
				{
					UtilityHandler.UserAlert("请输入限定范围内的头像宽、高!","");
				}
				
				Add= "update " + Galraria.Utils.Fetch.TablePrefix + "user set UserFace=@Face,UserWidth=@FaceWidth,UserHeight=@FaceHeight where UserName=@UserName";
				
				IDbDataParameter FaceParam=conn.CreateParameter();
				FaceParam.ParameterName="@Face";
				FaceParam.DbType=DbType.String;
				FaceParam.Size=255;
				FaceParam.Value=face;

				IDbDataParameter FaceWidthParam=conn.CreateParameter();
				FaceWidthParam.ParameterName="@FaceWidth";
				FaceWidthParam.DbType=DbType.Int32;
				FaceWidthParam.Value=facewidth;

				IDbDataParameter FaceHeightParam=conn.CreateParameter();
				FaceHeightParam.ParameterName="@FaceHeight";
				FaceHeightParam.DbType=DbType.Int32;
				FaceHeightParam.Value=faceheight;

				IDbDataParameter UserNameParam=conn.CreateParameter();
				UserNameParam.ParameterName="@UserName";
				UserNameParam.DbType=DbType.String;
				UserNameParam.Size=50;
				UserNameParam.Value=user.Name;

				conn.Execute(Add,new IDbDataParameter[]{FaceParam,FaceWidthParam,FaceHeightParam,UserNameParam});

			}
		}

		/// <summary>
		/// Reads the current face and size, capping each size at 128 for display. With no row, it
		/// writes a script that alerts and closes the window, and then ends the response.
		/// </summary>
		private void GetData()
		{
			OnlineHandler.TraceUserStatus(user,"维护个人资料",-1,conn);
			Galraria.Data.Connection connection=conn;
			string strSql = "select UserFace,UserWidth,UserHeight from " + Galraria.Utils.Fetch.TablePrefix + "user where UserName = '" + Galraria.Utils.Text.SqlEncode(user.Name) + "' and isdelete = 0";
			IDataReader rs = connection.GetReader(strSql);
			if (!rs.Read())
			{
				rs.Close();
				Response.Write("<script>alert('没有"+Galraria.Utils.Text.SqlEncode(user.Name)+"这个会员的资料！');window.close();</script>");
				Response.End();
			}
			face = rs["userface"].ToString();
			facewidth=(Int32.Parse(rs["userwidth"].ToString())> 128 ? "128" : rs["userwidth"].ToString() );
			faceheight=(Int32.Parse(rs["userheight"].ToString())> 128 ? "128" : rs["userheight"].ToString() );
			rs.Close();
		}

		private void Page_Load(object sender, System.EventArgs e)
		{
            _TplFooter_.Visible = false;
            _TplHeader_.Visible = false;
            // Any canupface value other than 1 selects the path-only branch. A non-numeric value
            // makes Int32.Parse throw.
            if (Request["canupface"] != null && Int32.Parse(SqlEncode(Request["canupface"])) == 1)
	            isupface=true;
            else
				isupface = false;	
			// The posted face values are read on every request; on a plain request GetData
			// overwrites them.
			face = Request["face"]== null ? "" : Request["face"];
			face = Galraria.Utils.Text.HtmlEncode(face);
			facewidth = Request["facewidth"]== null ? "" : Request["facewidth"];
			faceheight = Request["faceheight"]== null ? "" : Request["faceheight"];
			if (Request["chgface"] != null)
			{
				SavePost();
				Random rd=new Random();
				Response.Write("<script type=\"text/javascript\" language=\"javascript\">alert('修改头像成功');");
				// The random nocache value gives the parent a different URL on each reload.
				Response.Write("parent.document.location.href='user_edit.aspx?nocache=" + rd.NextDouble ()+ "';</script>");
				Response.End();
			}
			else
			{
				GetData();
			}
			Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// RequireLogin runs before the Load handler is attached and before base.OnInit.
		/// </summary>
		protected override void OnInit(System.EventArgs e)
		{
			UtilityHandler.RequireLogin();//验证是否已登陆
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
