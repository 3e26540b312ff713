/*
 * Static helpers for the forum album: they scale photos into JPEG thumbnails, build
 * template-relative cover image paths, find, check and delete uploaded photo files, check file
 * extensions against an allow list, build time-plus-random strings, and look up user names, face
 * URLs and the album password cookie. They also keep an XML cache of album types and their
 * subtags. RebuildAlbumTypeTagsCacheFile writes that file and GetAlbumTypeTags reads it into an
 * ALBUM_TYPE array. That array is held in Caching with a dependency on the file, so rewriting the
 * file evicts it. Both methods locate the file through _albumtagsMapPath, which needs
 * Stats.CfgInfo to be loaded.
 */
using System;
using System.Data;
using System.Xml;
using System.Text;
using Galraria.Data;
using Galraria.Utils;
using System.Web;
using Galraria.Web.Configuration;
using System.IO;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// 相册数据访问层。
	/// </summary>
	public class Album_DataLayer
	{
		/// <summary>
		/// 根据原始大小生成缩微照片
		/// </summary>
		/// <param name="originalImagePath">原始照片绝对路径</param>
		/// <param name="thumbnailPath">缩微照片路径</param>
		/// <param name="width">缩微照片宽度</param>
		/// <param name="height">缩微照片宽度</param>
		/// <param name="mode">生成方式： HW 指定高宽 W 按宽度 H 按高度 CUT 裁剪 </param>
		public static void MakeThumbnail(string originalImagePath, string thumbnailPath,int width,int height,string mode)
		{
	
			// The source image stays open until the finally block below disposes it together with
			// the thumbnail and its graphics.
			System.Drawing.Image sourceImage=System.Drawing.Image.FromFile(originalImagePath);

			// The target size starts as the requested size. "HW" keeps it, so the picture is
			// stretched to exactly width x height whatever its aspect.
			int tmpWidth=width;
			int tmpHeight=height;

			int sourceWidth=sourceImage.Width;
			int sourceHeight=sourceImage.Height;

			// The source rectangle covers the whole image in every mode, so the picture is always
			// scaled, never cropped.
			int ax=0;
			int ay=0;
			int bx=sourceImage.Width;
			int by=sourceImage.Height;

	
			System.Drawing.Image thumbImg;
			System.Drawing.Graphics thumbGraphic;

			// There is no default case: a mode string matching none of these keeps the requested
			// size, like "HW".
			switch (mode)
			{
					//分别表示 高宽指定、按宽度指定、按高度指定、裁剪生成
				case "HW":				
					break;
				case "W":
					// The height follows the source aspect, multiplying before dividing in
					// integers: an 800x600 source at width 200 gives 600*200/800 = 150.
					tmpHeight=sourceImage.Height*width/sourceImage.Width;
					break;
				case "H":
					// Example: an 800x600 source at height 150 gives a width of 800*150/600 = 200.
					tmpWidth=sourceImage.Width*height/sourceImage.Height;
					break;
				case "CUT":
					// When both sides exceed the target, the longer side is set to the target and
					// the shorter side is scaled by min/max. For 800x600 into 200x200, bl = 0.75,
					// giving 200x150.
					if((sourceWidth>width)&&(sourceHeight>height))
					{
						//如果原始图片高大于指定高 而且 原始图片的要大于指定的宽 则裁剪
						double bl=(double)(Math.Min(sourceWidth,sourceHeight))/(double)(Math.Max(sourceWidth,sourceHeight));
						if(sourceWidth<sourceHeight)
						{
							tmpHeight=height;
							tmpWidth=(int)(tmpHeight*bl);
						}
						else if(sourceWidth>sourceHeight)
						{
							tmpWidth=width;
							tmpHeight=(int)(tmpWidth*bl);
						}
						else
						{
							tmpWidth=width;
							tmpHeight=height;
						}
					}
					else
					{
						// Otherwise the image is fitted inside the box without enlarging, since
						// scale is capped at 1, and each side is at least 1 pixel. For 100x50 into
						// 200x40, scale = min(1, 2, 0.8) = 0.8, giving 80x40.
						double scale=Math.Min(1.0,Math.Min(width/(double)sourceWidth,height/(double)sourceHeight));
						tmpWidth=Math.Max(1,(int)(sourceWidth*scale));
						tmpHeight=Math.Max(1,(int)(sourceHeight*scale));
					}
		   
					ax = 0;
					ay = 0;
					bx = sourceImage.Width;
					by = sourceImage.Height;
					break;
			}

			thumbImg=new System.Drawing.Bitmap(tmpWidth,tmpHeight);
			thumbGraphic = System.Drawing.Graphics.FromImage(thumbImg);
			thumbGraphic.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
			thumbGraphic.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			thumbGraphic.Clear(System.Drawing.Color.Transparent);
			// The whole source rectangle is drawn into the full target rectangle, so the scaling
			// happens here with high-quality interpolation.
			thumbGraphic.DrawImage(sourceImage, new System.Drawing.Rectangle(0, 0, tmpWidth, tmpHeight), new System.Drawing.Rectangle(ax, ay, bx, by), System.Drawing.GraphicsUnit.Pixel);
			try
			{
				// 以jpg格式保存缩略图

				thumbImg.Save(thumbnailPath, System.Drawing.Imaging.ImageFormat.Jpeg);
			}
			catch(Exception ex)
			{
				throw ex;
			}
			finally
			{
				// These run whether or not the save succeeds, releasing the file handle on the
				// source and the GDI objects.
				sourceImage.Dispose();
				thumbImg.Dispose();
				thumbGraphic.Dispose();
			}
		}
	
	
		/// <summary>
		/// 解析数据库表名（增加表前缀）
		/// </summary>
		/// <param name="tablename">表名称，不带表前缀</param>
		/// <returns>返回带表前缀的表名称</returns>
		public static string MakeSqlTable(string tablename)
		{
			// The prefix is joined with no separator, for example the prefix followed by "user".
			return Fetch.TablePrefix + tablename;
		}

		/// <summary>
		/// 相册中锁定档案的默认封面
		/// </summary>
		/// <returns></returns>
		public static string LockAlbumPhoto()
		{
			// Like the three cover helpers below, this returns a path relative to the current
			// template's images/album folder.
			return "templates/"+Fetch.CurrentTemplateName+"/images/album/lock_bk.gif";
		}

		/// <summary>
		/// 相片已经不存在时的封面
		/// </summary>
		/// <returns></returns>
		public static string NoExistPhoto()
		{
			return "templates/"+Fetch.CurrentTemplateName+"/images/album/noexist.gif";
		}

		/// <summary>
		/// 相册为空时的对面
		/// </summary>
		/// <returns></returns>
		public static string EmptyAlbumPhoto()
		{
			return "templates/"+Fetch.CurrentTemplateName+"/images/album/empty_bk.gif";
		}


		/// <summary>
		/// 没有首候相片时的相册封面
		/// </summary>
		/// <returns></returns>
		public static string NoTopAlbumPhoto()
		{
			return "templates/"+Fetch.CurrentTemplateName+"/images/album/nophoto_bk.gif";
		}

		/// <summary>
		/// 删除文件
		/// </summary>
		/// <param name="photofile">相对论坛根目录的相片文件相地址</param>
		public static void DeletePhotoFile(string photofile)
		{
			// The relative name is appended to the picuploadfiles setting and mapped to a physical
			// path. A file that is missing is silently skipped.
			string photofilepath = Fetch.MapPath(Config.Settings["picuploadfiles"] + photofile);
			if(System.IO.File.Exists(photofilepath))
			{
				System.IO.File.Delete(photofilepath);
			}
		}

		/// <summary>
		/// 检查上传相片文件是否存在
		/// </summary>
		public static bool FileIsExist(string photofile)
		{
			string photofilepath = "";
			// MapPath needs a request. Outside one, the physical root comes from the current forum
			// config, or from Stats.CfgInfo when that is null.
			if (System.Web.HttpContext.Current != null)
			{
				photofilepath = Fetch.MapPath(Config.Settings["picuploadfiles"] + photofile);
				return System.IO.File.Exists(photofilepath);
		}
			else
			{
				ForumSystemConfigInfo forumSystemConfigInfo = Galraria.Utils.Fetch.GetCurrentForumSystemConfigInfo();
				if (forumSystemConfigInfo == null)
				{
					forumSystemConfigInfo = Galraria.bbs.Entity.Stats.CfgInfo;
				}
				return System.IO.File.Exists(forumSystemConfigInfo.GetForumPhysicalRootPath() + Config.Settings["picuploadfiles"] + photofile);
			}
		}

		/// <summary>
		/// 截取文件扩展名
		/// </summary>
		/// <param name="filename">文件名</param>
		/// <returns>文件扩展名</returns>
		public static string CutFileExt(string filename)
		{
            // The result keeps the dot and is lower-cased, so "a.B.JPG" gives ".jpg". A name with
            // no dot, or whose only dot is the first character, gives "".
            int lastposition = filename.LastIndexOf(".");
            string fileext = "";
			if(lastposition>0)
			{
				fileext = filename.Substring(lastposition,filename.Length-lastposition).ToLower();
			}
			return fileext;
		}

		/// <summary>
		/// 检查上传主题的类型
		/// </summary>
		/// <param name="filename">文件全路径名</param>
		/// <param name="allowTypes">允许的文件类型</param>
		/// <returns>如果是允许类型则返回真，否则返回假</returns>
		public static bool CheckUploadPhotoFileType(string filename,string allowTypes)
		{
			// Entries are compared case-insensitively with the dotted extension, so the list must
			// be like ".jpg|.gif". An empty filename is rejected.
			string[] allowarr = allowTypes.Split('|');
			if(filename=="")
				return false;
			string fileext = Album_DataLayer.CutFileExt(filename);
			//以下检查文件的类型
			bool allow = false;
			for(int i=0;i<allowarr.Length;i++)
			{
				if(fileext.ToLower()==allowarr[i].ToLower())
				{
					allow = true;
					break;
				}
			} // for 判断文件类型
			return allow;
		}

		/// <summary>
		/// 得到一个日期+随机数字串
		/// </summary>
		/// <returns>得到一个日期+随机数字串</returns>
		public static string MakeDateAndRandom()
		{
			string dateRandom = "{0}{1}{2}{3}{4}{5}{6}{7}";
			// The fields are concatenated without zero padding or separators, so the length
			// varies. The Random instance is seeded from the current tick count.
			string tString = string.Format(dateRandom,System.DateTime.Now.Year,System.DateTime.Now.Month,System.DateTime.Now.Day,System.DateTime.Now.Hour,System.DateTime.Now.Minute,System.DateTime.Now.Second,System.DateTime.Now.Millisecond,new Random((int)System.DateTime.Now.Ticks).Next());
			return tString;
		}

		/// <summary>
		/// 得到用户名
		/// </summary>
		/// <param name="conn">连接对象</param>
		/// <param name="_userid">用户ID</param>
		/// <returns>用户的昵称</returns>
		public static string GetUserNameById(Connection conn,int _userid)
		{
			string sqlString="";
			// A query is built only for the SQLServer and Access providers.
			switch(conn.Provider)
			{
				case DbProviderEnum.SQLServer:
				case DbProviderEnum.Access:
					sqlString = "SELECT UserName FROM " + Fetch.TablePrefix + "user WHERE userid=" + _userid;
					break;
			}
			DataTable dt;
			try
			{
				dt = conn.GetDataTable(sqlString);
				if(dt.Rows.Count>0)
				{
					return dt.Rows[0]["UserName"].ToString();
				}
				else
				{
					return "";
				}
			}
			catch(Exception)
			{
				// Any query error returns "", the same result as an unknown user id.
				return "";
			}
		}

		/// <summary>
		/// 转换用户头像真实地址
		/// </summary>
		/// <param name="_face">用户头像串</param>
		/// <returns>用户头像的真实地址</returns>
		public static string MakeUserFace(string _face)
		{
			if(_face==null || _face==string.Empty)
			{
				return "";
			}
			//必须替换 防止用户的 0|头像被屏蔽
			string tempFace = _face.Replace("0|","");
			if(tempFace.ToString().IndexOf("http://") == -1 )
			{
				tempFace = Config.uploadfaces+tempFace;
			}
			string unParseFace = tempFace.ToString();
			// Only the text before the first tab is kept. Split always returns at least one
			// element, so parseFace[0] exists.
			string[] parseFace = unParseFace.Split('\t');
			try
			{
				tempFace = parseFace[0].ToString();
			}
			catch{}
			return Text.TextEncode(tempFace);
		}

		/// <summary>
		/// 得到Cookie中的相册管理密码
		/// </summary>
		/// <returns>相册管理密码</returns>
		public static string GetCookieAccPwd()
		{
			HttpCookie accpwd=Cookie.Get("accpwd");
			// A missing cookie is created and saved empty, so later reads find it. An empty value
			// returns "".
			if(accpwd==null)
			{
				accpwd=Cookie.Set("accpwd");
				Cookie.Save(accpwd);
			}
			if(Cookie.Get("accpwd").Value!=string.Empty)
			{
				return Cookie.Get("accpwd").Value;
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// 更新Cookie中的相册管理密码
		/// </summary>
		/// <param name="_value">相册管理密码</param>
		public static void SetCookieAccPwd(string _value)
		{
			HttpCookie accpwd=Cookie.Get("accpwd");
			if(accpwd==null)
			{
				accpwd=Cookie.Set("accpwd");
			}
			// The cookie stores the Text.MD5 hash of the given password, not the text itself.
			accpwd.Value = Text.MD5(_value);
			Cookie.Save(accpwd);
		}

		/// <summary>
		/// This path is relative to the forum's physical root and is used both to write and to read
		/// the tag cache.
		/// </summary>
		private static readonly string _albumtagsFilePath = "files/localfiles/albumtags.xml";

		private static string _albumtagsMapPath
		{
			get
			{
				// This is null when Stats.CfgInfo is not loaded.
				return Galraria.bbs.Entity.Stats.CfgInfo == null ? null : Galraria.bbs.Entity.Stats.CfgInfo.GetForumPhysicalRootPath() + _albumtagsFilePath;
			}
		}
		/// <summary>
		/// 刷新相册分类缓存文件
		/// </summary>
		/// <returns>成功返回True,失败返回False</returns>
		public static bool RebuildAlbumTypeTagsCacheFile(Connection conn,string TablePrefix)
		{
			// With no connection, the message goes to Terminator().Throw and no file is written.
			if(conn==null)
			{
				new Terminator().Throw("数据库已关闭，不需更新缓存文件 " + _albumtagsFilePath + "！");
				return false;
			}

			// Types are written in ascending id order, and the reader fills its array in that
			// order.
			DataTable dt = conn.GetDataTable("Select id, albumtype FROM " + TablePrefix + "AlbumType ORDER BY id ASC");
			int RowTypes = dt.Rows.Count;

			XmlTextWriter xmlout = null;
			try
			{
				xmlout = new XmlTextWriter(_albumtagsMapPath, Encoding.UTF8);
				xmlout.Formatting=Formatting.Indented;

				xmlout.WriteStartDocument();
				xmlout.WriteStartElement("AlbumType");
				// The root's Rows attribute holds the type count, which the reader uses to size
				// its array.
				xmlout.WriteAttributeString("Rows",RowTypes.ToString());

				if(dt!=null)
				{
                    for (int h = 0; h < RowTypes; h++)
                    {
                        // For each type, this collects the distinct non-empty albumsubtype values
                        // of its albums, in descending order, with the type name passed through
                        // SqlEncode.
                        DataTable dt2 = conn.GetDataTable(
                            "Select DISTINCT albumsubtype FROM "
                            +TablePrefix+"album WHERE LEN(albumsubtype)>0 AND albumtype='"+Text.SqlEncode(dt.Rows[h]["albumtype"].ToString().Trim())+"' ORDER BY albumsubtype DESC");
                        int RowTags = dt2.Rows.Count;
						xmlout.WriteStartElement("Item");
						xmlout.WriteAttributeString("Id",dt.Rows[h]["id"].ToString());
						xmlout.WriteAttributeString("Type",dt.Rows[h]["albumtype"].ToString().Trim());
						xmlout.WriteAttributeString("Rows",RowTags.ToString());
						for(int i=0;i<RowTags;i++)
						{
							xmlout.WriteElementString("Tags",dt2.Rows[i]["albumsubtype"].ToString().Trim());
						}
						xmlout.WriteEndElement();
					}
				}
				xmlout.WriteEndElement();
				xmlout.WriteEndDocument();
			}
			finally
			{
				// The writer is closed even when an exception escapes. True is returned only after
				// the whole document is written.
				if(xmlout!=null)
				{
					xmlout.Close();
					xmlout=null;
				}
			}
			return true;
		}

		/// <summary>
		/// 读取相册分类
		/// </summary>
		/// <returns>相册分类表</returns>
		public static ALBUM_TYPE[] GetAlbumTypeTags()
		{
			string key = "AlbumTypeTags";
			// A cache hit returns the shared cached array without touching the file.
			object retObject = Caching.Get(key);
			if(retObject !=null && retObject is ALBUM_TYPE[])
			{
				return retObject as ALBUM_TYPE[];
			}
			else
			{
                ALBUM_TYPE[] type = null;

				XmlTextReader reader = null;
				try
				{
					reader= new XmlTextReader(_albumtagsMapPath);
					// A null XmlResolver keeps the reader from resolving external resources.
					reader.XmlResolver = null;
					reader.WhitespaceHandling=WhitespaceHandling.None; 
						
					int Rows1 = 0;
					int Rows2 = 0;
					int RowsLoop = 0;
					while(reader.Read())
					{
						if(reader.NodeType==XmlNodeType.Element)
						{
							if(reader.LocalName.CompareTo("AlbumType")==0)
							{
								// 当前元素节点 有几个子节点
								if(reader.GetAttribute("Rows")==null || reader.GetAttribute("Rows").Length==0)
								{
									Rows1=0;
								}
								else
								{
									// A missing or non-numeric Rows leaves type null, so Item
									// elements are skipped and null is returned.
									Rows1 = Text.IsNumeric( reader.GetAttribute("Rows") ) ? int.Parse(reader.GetAttribute("Rows")) : 0;
								}

                                if (Rows1 > 0)
                                {
                                    type = new ALBUM_TYPE[Rows1];
                                }
							}
                            else if (reader.LocalName.CompareTo("Item") == 0)
                            {
                                // int.Parse throws on a missing or non-numeric Id or Rows. The
                                // catch below then turns the whole result into null.
                                int id = int.Parse(reader.GetAttribute("Id"));
                                string albumtype = reader.GetAttribute("Type");
                                int rowstags = int.Parse(reader.GetAttribute("Rows"));
                                if (type != null)
                                {
                                    // Rows2 places items in file order. More Item elements than
                                    // the root's Rows overflows the array and also ends in null.
                                    type[Rows2] = new ALBUM_TYPE(id, albumtype);

                                    if (rowstags > 0)
                                    {
                                        type[Rows2].tags = new string[rowstags];
                                        RowsLoop = 0;
                                        // The reader moves forward collecting Tags text until
                                        // rowstags values are stored or the file ends.
                                        while (reader.Read() && RowsLoop < rowstags)
                                        {
                                            if (reader.NodeType == XmlNodeType.Element && reader.LocalName.CompareTo("Tags") == 0)
                                            {
                                                type[Rows2].tags[RowsLoop++] = reader.ReadString();
                                            }
                                        }
                                    }
                                    Rows2++;
                                }
							}
						}
					}
					if(type!=null && type.Length>0)
					{
						// Only a non-empty array is cached. The file dependency drops it when
						// RebuildAlbumTypeTagsCacheFile rewrites the file.
						Caching.Set(key, type,new System.Web.Caching.CacheDependency(_albumtagsMapPath));
					}
				}
				catch(System.Exception)
				{
					// Errors are not cached, so the next call reads the file again.
					type = null;
				}
				finally
				{
					if(reader!=null)
					{
						reader.Close();
						reader=null;
					}
				}
				return type;
			}
		}
	
	}
}
