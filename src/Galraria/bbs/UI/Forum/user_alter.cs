/*
 * Serves the member profile-editing page. A request without a postform field loads the signed-in
 * user's row through GetData and fills the protected fields the page shows. A posted form copies
 * the request fields into those same fields, and SavePost stores them. Before the write, CheckPost
 * checks password length, confirmation and email shape, and CheckPower applies the user's
 * pop_strategy limits to rank, face and signature. SavePost then checks the old password when a
 * new one is given, clamps the face size and runs one parameterized update. The newstyle flag
 * switches most messages from Prompt to plain text written with Response.Write and ended with
 * Response.End.
 */
using System;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;

using System.Text.RegularExpressions;



using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	///		user_alter 的摘要说明。
	/// </summary>
	public class user_alter : Main
	{
		/// <summary>
		/// These fields are shared by Page_Load, GetData, CheckPost, CheckPower and SavePost. On a
		/// post, each starts as the request value, or as an empty string when the field is missing,
		/// so the later Length and IndexOf calls never meet null.
		/// </summary>
		protected string name,oldpass,password,email,msn,qq,telephone,mobile,question,answer,truename,homepage,address,rank,face,forreferrer,pwdconfirm,signature;
		protected string sex;
		protected string rankrow;
		protected string _oldpass;
		/// <summary>
		/// Set only by Page_Load, to true when the posted form carries any newstyle field.
		/// </summary>
		protected bool newstyle=false;
		/// <summary>
		/// Kept as strings because they come straight from the request or the face value, and they
		/// are parsed with Int32.Parse only when clamped.
		/// </summary>
		protected string facewidth="0";
		protected string faceheight="0";

		/// <summary>
		/// Reads the user's non-deleted row and turns it into display values: a profile link for
		/// the name, the face path and size, contact fields split from UserInfo, and prebuilt sex
		/// radio buttons.
		/// </summary>
		private void GetData()
		{
			OnlineHandler.TraceUserStatus(user,"维护个人资料",-1,conn);
			Galraria.Data.Connection connection=conn;
			IDataReader rs = connection.GetReader("select UserPassword, UserEmail, [UserQuesion], truename, UserInfo, UserPower, UserEP, UserSign, UserFace,UserWidth,UserHeight, rank, UserSex from " + Galraria.Utils.Fetch.TablePrefix + "user where UserName ='" + Galraria.Utils.Text.SqlEncode(user.Name) + "' and isdelete = 0");
			// With no matching row, the reader is closed first. In newstyle, the alert script
			// sends the browser to user_reg.aspx and ends the response.
			if (!rs.Read())
			{
				rs.Close();
				if (newstyle)
				{
					alert("没有“"+user.Name+"“这个会员的资料，或者这个会员已被删除。","user_reg.aspx");
				}
				else
				{
					Prompt("没有“"+user.Name+"”这个会员的资料，或者这个会员已被删除。");
				}
			}

			name = user.Name;
			// The name becomes an anchor. Rewrite is given query-string, dash and path forms of
			// the profile URL, each with the user name URL-encoded.
			name="<a href=\"" + Rewrite("user_info.aspx?name=" + Server.UrlEncode(user.Name), "user_info-" + Server.UrlEncode(user.Name) + Extension, "user_info/m" + Server.UrlEncode(user.Name)) + "\"> " + this.name + "</a>";

			_oldpass = (string)rs["UserPassword"];
			email = (string)rs["UserEmail"];
			question = rs["UserQuesion"].ToString();
			truename = rs["truename"].ToString();
			signature = rs["UserSign"].ToString();
			// Drops any "0|" marker. For a local face, it then removes the upload-folder prefix.
			// Backslashes are turned into slashes only for the test, so the prefix is removed only
			// when the stored text matches Config.uploadfaces exactly.
			face = rs["userface"].ToString().Replace("0|","");
			if(face.ToString().IndexOf("http://")==-1)
			{
				face = (face.Replace("\\","/").IndexOf(Galraria.Utils.Config.uploadfaces.Replace("\\","/"))==-1?face:face.Replace(Galraria.Utils.Config.uploadfaces,""));
			}
			// The face may carry its size as "path\tW\tH". With fewer than three parts the
			// indexing throws, and the catch reloads both sizes from the UserWidth and UserHeight
			// columns. Example: "a.gif\t64" sets width 64, throws at index 2, and both sizes are
			// then read from the columns.
			string[] face_array= face.ToString().Split('\t');
			try
			{
				face=face_array[0].ToString();
				facewidth=face_array[1].ToString();
				faceheight=face_array[2].ToString();
			}
			catch
			{
				face=face_array[0].ToString();
				facewidth= rs["userwidth"].ToString();
				faceheight= rs["userheight"].ToString();
			}
			finally
			{
				// Runs on both paths: a size of "0", an empty size or a whitespace-only size
				// becomes 32.
				facewidth= ( "0"==facewidth || facewidth == null || facewidth.Trim().Length== 0 ? "32" : facewidth );
				faceheight= ( "0" == faceheight || faceheight == null || faceheight.Trim().Length == 0 ? "32" : faceheight );
	
			}
			// Caps the displayed size at 128, e.g. 200 becomes 128. A non-numeric value makes
			// Int32.Parse throw here.
			facewidth=(Int32.Parse(facewidth)> 128 ? "128" : facewidth);
			faceheight=(Int32.Parse(faceheight) > 128 ? "128" : faceheight);
			rank = rs["rank"].ToString();
			// rankrow becomes "none" only when UserPower is below 2 and UserEP is below 500;
			// otherwise it stays unset on this path.
			if ((Int32)rs["UserPower"] < 2 && (Int32)rs["UserEP"] < 500) {rankrow = "none";}
			// UserInfo holds, separated by tabs: homepage, QQ, MSN, telephone, mobile and address.
			// This is the same order SavePost passes to MakeupUserInfo. With fewer than six parts,
			// none of these fields are filled.
			string[] userInfo = rs["UserInfo"].ToString().Split('\t');
			if (userInfo.Length >= 6)
			{
				homepage = userInfo[0];
				qq = userInfo[1];
				this.msn = userInfo[2];
				telephone = userInfo[3];
				mobile = userInfo[4];
				address = userInfo[5];

			}
			// A false UserSex checks the value "0" radio and a true one checks "1". SavePost later
			// treats only "1" as true.
			if(!Boolean.Parse(rs["UserSex"].ToString()))
				sex="<input type=\"radio\" class=\"radio\" checked name=\"sex\" value=\"0\">男<input type=\"radio\" class=\"radio\" name=\"sex\" value=\"1\">女";
			else
				sex="<input type=\"radio\" class=\"radio\" name=\"sex\"   value=\"0\">男<input type=\"radio\" class=\"radio\" checked name=\"sex\" value=\"1\">女";
			forreferrer = "http://" + this.Request.Url.Host + (this.Request.Url.Port == 80 ? "" : ":" + this.Request.Url.Port.ToString())+ this.Request.RawUrl.ToString().Replace("user_alter.aspx","") + "user_reg.aspx?apply=true&ref=" + Server.UrlEncode(user.Name);
			rs.Close();
		}

		/// <summary>
		/// Writes a script that shows msg and then loads gourl. Response.End stops the page, so no
		/// code after a call to this runs.
		/// </summary>
		private void alert(string msg,string gourl)
		{
			Response.Write("<script>alert('"+msg+"');");
			Response.Write("location.href='"+gourl+"';");
			Response.Write("</script>");
			Response.End();
	
		}


		/// <summary>
		/// Runs before SavePost writes anything. An empty password means "keep the current one", so
		/// only a non-empty password outside 6–12 characters is refused. The confirmation match is
		/// checked only in newstyle. The email needs "@" and "." anywhere in it: "a@b" fails and
		/// "a.b@c" passes.
		/// </summary>
		private void CheckPost()
		{
			if (newstyle)
			{
				if (password.Length < 6 || password.Length > 12)
				{
					if (password.Length != 0)
					{
						Response.Write("你输入了一个新密码，但长度不符合要求，密码应为6-12位");
						Response.End();
					}
				}
				if (password.Trim() != pwdconfirm.Trim())
				{
					Response.Write("两次输入的密码不一致，请重新输入");
					Response.End();
				}
				if (email.IndexOf("@") == -1 || email.IndexOf(".") == -1) {
					Response.Write("请正确输入电子信箱");
					Response.End();
				}
				CheckPower();
			}
			else
			{
				if (password.Length < 6 || password.Length > 12)
				{
					if (password.Length != 0)
					{
						Prompt("你输入了一个新密码，但长度不符合要求，密码应为6-12位");
					}
				}
				if (email.IndexOf("@") == -1 || email.IndexOf(".") == -1) Prompt("请正确输入电子信箱");
				CheckPower();
			}
		}
		/// <summary>
		/// Applies the user's pop_strategy array. Power 1 or a null strategy skips every check. If
		/// indexing or parsing the array throws, the empty catch ends the method, and later steps
		/// such as the signature filter don't run.
		/// </summary>
		protected void CheckPower()
		{

			try
			{
				string[] strategy=user.GetStrategy(StrategyEnum.pop_strategy,conn);
				if(user.Power==1 || strategy==null) {return;}
				if (newstyle)
				{
					// A strategy[9] value of 0 refuses any non-empty rank.
					if (rank != "" && Int32.Parse(strategy[9])==0)
					{
						Response.Write("操作受限制，不能自定义头衔");					
						Response.End();
					}
					if (face.StartsWith("http://") || !face.StartsWith("userface/"))
					{
						if((Int32.Parse(strategy[10])&2)==0)
						{
							Response.Write("操作受限制，不能自定义输入头像");	
							Response.End();
						}
					}
					if (face.StartsWith("userface/") && (Int32.Parse(strategy[10])&1)==0)
					{
						Response.Write("操作受限制，不能使用论坛自带头像");
						Response.End();
					}

				}
				else
				{
				
					if (rank != "" && Int32.Parse(strategy[9])==0)Prompt("操作受限制，不能自定义头衔。");
					if (face.StartsWith("http://") || !face.StartsWith("userface/"))
					{
						if((Int32.Parse(strategy[10])&2)==0)Prompt("操作受限制，不能自定义输入头像。");
					}
					if (face.StartsWith("userface/") && (Int32.Parse(strategy[10])&1)==0)Prompt("操作受限制，不能使用论坛自带头像。");

				}

				// strategy[11] is a mask of allowed signature tags. Bit 8 keeps [rm]/[mp], bit 4
				// keeps [flash], and bit 2 keeps [img]/[uploadimage]. A clear bit deletes the
				// matching tag pairs together with their contents. A mask of 0 empties the
				// signature. Example: mask 6 removes only the [rm] and [mp] blocks.
				string pattern="";
				string body=this.signature;
				if((Int32.Parse(strategy[11])&8)==0)
				{
					// The .* is greedy, so within one line a match runs from the first opening tag
					// to the last closing tag and removes all the text between them.
					pattern = @"\[rm(.)*\](.*)\[\/rm\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
					pattern = @"\[mp(.)*\](.*)\[\/mp\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
				}
				if((Int32.Parse(strategy[11])&4)==0)
				{
					pattern = @"\[flash\](.[^\[]*\.swf)\[\/flash\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
					pattern = @"\[flash=(\d+),(\d+)\](.[^\[]*\.swf)\[\/flash\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
				}
				if((Int32.Parse(strategy[11])&2)==0)
				{
					// Only [img] contents of five or more characters with no "[" are matched;
					// shorter ones stay.
					pattern = @"\[img\]([^\[]{5,})\[\/img\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
					pattern = @"\[img=(left|right)\]([^\[]{5,})\[\/img\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
					pattern = @"\[uploadimage\]([\d]+),([0-9a-zA-Z_\.\/\\]+)\[\/uploadimage\]";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
					pattern = @"(\[uploadimage)(=left|=right|)(\][0-9]+,)[0-9a-zA-Z_\.\/\\]+(\[\/uploadimage\])";
					body = Regex.Replace(body, pattern, "", RegexOptions.IgnoreCase);
				}
				if(Int32.Parse(strategy[11])==0)
				{
					body="";
				}
				// strategy[12] is passed to Left as the signature's length limit.
				this.signature=Left(body,Int32.Parse(strategy[12]),false);
			}
			catch
			{}
	
		}
		/// <summary>
		/// On success it writes a message and calls Response.End, so the Finish call in Page_Load
		/// isn't reached on this path.
		/// </summary>
		private void SavePost()
		{
			CheckPost();
			bool isapi=false;
			try
			{
				// The API is used only when api/1.0/pdo.config exists and its ENABLED value parses
				// as true. Any error while reading it leaves the API off.
				if (System.IO.File.Exists(Utils.Fetch.MapPath("api/1.0/pdo.config")))
				    isapi=bool.Parse(new Config("api/1.0/pdo.config")["ENABLED"]);
			}
			catch {isapi=false;}
			IAPI.IPDOAction PDO;
			if (isapi)
			{
				try
				{
					// The PDO implementation is loaded by assembly and type name at run time.
					// checkEmail runs before the local update, and an exception's message is
					// passed to Throw.
					PDO=(IAPI.IPDOAction)Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
					PDO.checkEmail(user.Name,email);
				}
				catch (Exception err)
				{
					Throw(err.Message);
				}
			}
			
			UbbCode ubb=new UbbCode();
			string Add = string.Empty;
			// A new password requires oldpass to match the stored UserPassword under
			// ComparePassword. When no row is found, the comparison is against an empty string.
			// The new password is stored as its MD5 hash, and the "user" cookie is removed.
			if (password.Length > 0)
			{
				IDataReader prs = conn.GetReader("select UserPassword from " + Galraria.Utils.Fetch.TablePrefix + "user where UserName ='" + Galraria.Utils.Text.SqlEncode(user.Name) + "' and isdelete = 0");
				string storedpass = prs.Read() ? prs["UserPassword"].ToString() : "";
				prs.Close();
				if (!Galraria.Utils.Text.ComparePassword(storedpass, oldpass))
				{
					if (newstyle)
					{
						Response.Write("原密码不正确，请重新输入");
						Response.End();
					}
					else
					{
						Prompt("原密码不正确，请重新输入");
					}
				}
				Add = ", [UserPassword]='" + Galraria.Utils.Text.MD5(password) + "' ";
				Cookie.Remove("user");
			}
			// An empty answer keeps the stored one; otherwise its MD5 hash replaces UserAnswer.
			if (answer.Length > 0)
			{
				Add += ", UserAnswer='" + Galraria.Utils.Text.MD5(this.answer) + "' ";
			}
			string Info = UserHandler.MakeupUserInfo(ubb.FilterXSS(SqlEncode(this.homepage)), ubb.FilterXSS(SqlEncode(this.qq)), ubb.FilterXSS(SqlEncode(this.msn)), ubb.FilterXSS(SqlEncode(this.telephone)), ubb.FilterXSS(SqlEncode(this.mobile)), ubb.FilterXSS(SqlEncode(this.address)));
			string filterface=SqlEncode(this.face);			
			// Tabs are stripped so the stored face holds no "path\tW\tH" size; width and height go
			// to their own columns.
			string Face = filterface.Replace("\t".ToString(),"");
			// An empty size defaults to 32, and then each size is clamped to 20–140, e.g. 10
			// becomes 20 and 300 becomes 140. A non-numeric value makes Int32.Parse throw.
			facewidth = (facewidth==null || ""==facewidth ? "32" : facewidth );
			faceheight= (faceheight==null || ""==faceheight ? "32" : faceheight ); 
			if (Int32.Parse(facewidth)> 140) 
			{
				facewidth = "140";
			}
			else if (Int32.Parse(facewidth) < 20) 
			{
				facewidth = "20";
			}
			if (Int32.Parse(faceheight) > 140)
			{
				faceheight= "140";
			}
			else if (Int32.Parse(faceheight) < 20)
			{
				faceheight = "20";
			}
			// Add is reused. The password/answer fragment goes just before WHERE, and its leading
			// comma continues the SET list.
			Add="update " + Galraria.Utils.Fetch.TablePrefix + "user set UserEmail=@Email, UserQuesion=@Question, truename=@Truename, UserInfo=@Info, UserSign=@UserSign,UserFace=@UserFace,UserWidth=@UserWidth,UserHeight=@UserHeight,rank=@Rank, UserSex=@sex" + Add + " where UserName=@UserName";
			// Parameters are listed in the order their placeholders appear. A provider that binds
			// by position, as OLE DB does, depends on that order.
			IDbDataParameter EmailParam=conn.CreateParameter();
			EmailParam.ParameterName="@Email";
			EmailParam.DbType=DbType.AnsiString;
			EmailParam.Value=email;

			IDbDataParameter QuestionParam=conn.CreateParameter();
			QuestionParam.ParameterName="@question";
			QuestionParam.DbType=DbType.String;
			QuestionParam.Size=50;
			QuestionParam.Value=question;

			IDbDataParameter TrueNameParam=conn.CreateParameter();
			TrueNameParam.ParameterName="@Truename";
			TrueNameParam.DbType=DbType.String;
			TrueNameParam.Size=10;
			TrueNameParam.Value=ubb.FilterXSS(truename);

			IDbDataParameter InfoParam=conn.CreateParameter();
			InfoParam.ParameterName="@Info";
			InfoParam.DbType=DbType.String;
			InfoParam.Value=ubb.FilterXSS(Info);

			IDbDataParameter UserSignParam=conn.CreateParameter();
			UserSignParam.ParameterName="@UserSign";
			UserSignParam.DbType=DbType.String;
			UserSignParam.Value=ubb.FilterXSS(signature);

			IDbDataParameter UserFaceParam=conn.CreateParameter();
			UserFaceParam.ParameterName="@UserFace";
			UserFaceParam.DbType=DbType.String;
			UserFaceParam.Size=255;
			UserFaceParam.Value=Face;

			IDbDataParameter FaceWidthParam=conn.CreateParameter();
			FaceWidthParam.ParameterName="@UserWidth";
			FaceWidthParam.DbType=DbType.Int32;
			FaceWidthParam.Value=facewidth;

			IDbDataParameter FaceHeightParam=conn.CreateParameter();
			FaceHeightParam.ParameterName="@UserHeight";
			FaceHeightParam.DbType=DbType.Int32;
			FaceHeightParam.Value=faceheight;

			IDbDataParameter RankParam=conn.CreateParameter();
			RankParam.ParameterName="@Rank";
			RankParam.DbType=DbType.String;
			RankParam.Size=16;
			RankParam.Value=ubb.FilterXSS(rank);

			IDbDataParameter SexParam=conn.CreateParameter();
			SexParam.ParameterName="@Sex";
			SexParam.DbType=DbType.Boolean;
			// Sex is saved as true only when the posted radio value is exactly "1".
			SexParam.Value=(sex=="1");

			IDbDataParameter UserNameParam=conn.CreateParameter();
			UserNameParam.ParameterName="@UserName";
			UserNameParam.DbType=DbType.String;
			UserNameParam.Size=50;
			UserNameParam.Value=user.Name;

			conn.Execute(Add,new IDbDataParameter[]{EmailParam,QuestionParam,TrueNameParam,InfoParam,UserSignParam,UserFaceParam,FaceWidthParam,FaceHeightParam,RankParam,SexParam,UserNameParam});
			// The API receives the values only after the local row is updated. A failure here goes
			// to Prompt, but the row has already changed.
			if (isapi)
			{
				try
				{
					PDO=(IAPI.IPDOAction)Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
					PDO.UpdateUser(user.Name,password,answer,email,question,truename,Info,Face,sex);
				}
				catch (Exception err)
				{
					Prompt(err.Message);
				}
			}
			
			Response.Write("恭喜您，资料修改成功。");
			Response.End();

			
		}

		/// <summary>
		/// A request without postform shows the current profile through GetData. A posted form
		/// fills every shared field, with missing ones set to empty strings, and then calls
		/// SavePost.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			user.InitUserLimit(0);
			_TplNav_.Add("论坛会员登录","");
			if (Request["postform"] == null)
				{
					GetData();
				}
			else
			{
				oldpass = Request["oldpass"] == null ? "" : Request["oldpass"];
				password = Request["password"] == null ? "" : Request["password"];

				pwdconfirm = Request["pwdConfirm"] == null ? "" : Request["pwdConfirm"];
				_oldpass = Request["_oldpass"] == null ? "" : Request["_oldpass"];
				email = Request["email"] == null ? "" : Request["email"];
				answer = Request["answer"] == null ? "" : Request["answer"];
				msn = Request["msn"] == null ? "" : Request["msn"];
				qq = Request["qq"] == null ? "" : Request["qq"];
				telephone = Request["telephone"] == null ? "" : Request["telephone"];
				mobile = Request["mobile"] == null ? "" : Request["mobile"];
				question = Request["question"] == null ? "" : Request["question"];
				truename = Request["truename"] == null ? "" : Request["truename"];
				homepage = Request["homepage"] == null ? "" : Request["homepage"];
				address = Request["address"] == null ? "" : Request["address"];
				rank = Request["rank"] == null ? "" : Request["rank"];
				face = Request["face"]== null ? "" : Request["face"];
				// With no posted face, the user's name plus ".jpg" is used when that file exists
				// under Config.uploadfaces, and "userface/1.gif" otherwise. The result is then
				// HTML-encoded.
				if(string.Empty==face)
				{
					face= user.Name+".jpg";
					if(!File.Exists(Config.uploadfaces + face ) )
					{
						face="userface/1.gif";
					}
				}
				face = Galraria.Utils.Text.HtmlEncode(face);
				facewidth = Request["facewidth"]== null ? "" : Request["facewidth"];
				faceheight = Request["faceheight"]== null ? "" : Request["faceheight"];
				forreferrer = Request["forreferrer"] == null ? "" : Request["forreferrer"];
				signature = Request["signature"] == null ? "" : Request["signature"];
				rankrow = Request["rankrow"] == null ? "" : Request["rankrow"];
				sex = Request["sex"] == null ? "" : Request["sex"];
				newstyle = Request["newstyle"] == null ? false : true;
				SavePost();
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
