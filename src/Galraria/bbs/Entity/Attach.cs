/*
 * Checks an uploaded HTTP file against login, allowed extensions, a size limit and the uploader's
 * remaining daily quota, then stores it and records it in the upfile table. Uploader and
 * PostedFile must be set before Save is called. Save returns an error message, or an empty string
 * once the file is written, and only then do AttachId, AttachPath and AttachType hold the stored
 * values. After the insert it adds the upload to the user's daily counters in the user table, and
 * in the per-user upload cookie when that cookie exists.
 */
using System;
using System.IO;
using System.Web;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.Entity
{
	/// <summary>
	/// 上传的附件 (upfile 表, 文件存在 uploadfiles/ 下按月的目录中)
	/// </summary>
	public class Attach
	{
		public User Uploader;
		public HttpPostedFile PostedFile;

		private int mAttachId;
		private FileType mAttachType = FileType.Other;
		private string mAttachPath;
		private string mAttachName;
		private int mAttachSize;

		public int AttachId { get { return mAttachId; } }
		public FileType AttachType { get { return mAttachType; } }
		/// <summary>uploadfiles/ 下的相对路径</summary>
		public string AttachPath { get { return mAttachPath; } }
		/// <summary>上传时的文件名</summary>
		public string AttachName { get { return mAttachName; } }
		/// <summary>字节数</summary>
		public int AttachSize { get { return mAttachSize; } }

		/// <summary>
		/// 由扩展名得出附件的类型
		/// </summary>
		public static FileType GetFileType(string ext)
		{
			// ext must be lowercase with no leading dot, as Save passes it, so "JPG" or ".jpg"
			// would fall through to Other.
			switch (ext)
			{
				case "gif": case "jpg": case "jpeg": case "jpe": case "png": case "bmp":
					return FileType.Picture;
				case "swf":
					return FileType.Flash;
				case "doc": case "docx": case "xls": case "xlsx": case "ppt": case "pptx":
					return FileType.Office;
				case "rar":
					return FileType.RAR;
				case "zip":
					return FileType.ZIP;
				case "arj":
					return FileType.ARJ;
				default:
					return FileType.Other;
			}
		}

		/// <summary>
		/// 检查并保存附件; 返回出错信息, 成功时为空串
		/// </summary>
		public string Save(groupstrategy UserBaseStrategy, Connection conn)
		{
			if (Uploader == null || Uploader.IsGuest)
				return "请先登录论坛。";
			if (PostedFile == null || PostedFile.ContentLength == 0 || PostedFile.FileName.Length == 0)
				return "请先选择要上传的文件。";
			mAttachName = Path.GetFileName(PostedFile.FileName);
			mAttachSize = PostedFile.ContentLength;
			string ext = Path.GetExtension(mAttachName).TrimStart('.').ToLower();

			// The role strategy's list of types wins; with no strategy, or an empty list, the
			// site-wide AllowAttachType setting is used. Both lists are '|' separated and compared
			// in lowercase.
			string allowTypes = UserBaseStrategy == null ? string.Empty : UserBaseStrategy.UserRole_pop_strategy[Galraria.bbs.Kernel.PopStrategyEnum.AttachType];
			if (allowTypes.Length == 0)
				allowTypes = Config.Settings["AllowAttachType"];
			// A file with no extension, such as "README", is always rejected.
			if (ext.Length == 0 || Array.IndexOf(allowTypes.ToLower().Split('|'), ext) < 0)
				return "不允许上传该类型的文件，允许的类型为：" + allowTypes.Replace("|", " ");

			int maxSize = int.Parse(Config.Settings["AllowAttachSize"]);
			// Power 1 users get at least 2048 KB, and a larger configured limit still applies to
			// them.
			if (Uploader.Power == 1)
				maxSize = Math.Max(maxSize, 2048);
			// Rounds bytes up to whole KB: 1 byte gives 1, 1024 gives 1 and 1025 gives 2. The same
			// sizeKB is checked against the daily quota and added to the counters.
			int sizeKB = (mAttachSize + 1023) / 1024;
			if (sizeKB > maxSize)
				return "附件大小不能超过" + maxSize + "KB。";

			int leftLength, leftCount;
			// Returns the KB and the number of uploads the user still has left today.
			UserHandler.GetCanUpload(UserBaseStrategy, Uploader, Config.Settings, conn, out leftLength, out leftCount);
			if (leftCount < 1)
				return "您今天的上传次数已经用完。";
			if (sizeKB > leftLength)
				return "您今天还可以上传" + Math.Max(0, leftLength) + "KB，这个附件太大了。";

			string folder = UtilityHandler.CreateAttachFolder();
			if (folder.Length == 0)
				return "创建附件目录失败。";
			// The stored name is the folder, a timestamp down to milliseconds, a random number
			// from 1000 to 9998 and the original extension; the user's file name is kept only in
			// F_Viewname.
			mAttachPath = folder + DateTime.Now.ToString("yyyyMMddHHmmssfff") + new Random().Next(1000, 9999) + "." + ext;
			PostedFile.SaveAs(Fetch.MapPath(Config.uploadfiles + mAttachPath));
			mAttachType = GetFileType(ext);

			int boardid;
			// A missing or non-numeric boardid leaves boardid at 0.
			int.TryParse(HttpContext.Current.Request.QueryString["boardid"], out boardid);
			conn.Execute("insert into " + Fetch.TablePrefix + "upfile (F_BoardID, F_Username, F_Filename, F_Viewname, F_FileType, F_FileSize, F_Addtime) values (" + boardid + ", '"
				+ Text.SqlEncode(Uploader.Name) + "', '" + Text.SqlEncode(mAttachPath) + "', '" + Text.SqlEncode(mAttachName) + "', " + (int)mAttachType + ", " + mAttachSize + ", " + conn.DbDateFunc + ")");
			// The new id is taken as the largest F_ID for this user name, read right after the
			// insert.
			mAttachId = (int)conn.GetScalar("select max(F_ID) from " + Fetch.TablePrefix + "upfile where F_Username='" + Text.SqlEncode(Uploader.Name) + "'");

			// 记下今天的上传量
			conn.Execute("update " + Fetch.TablePrefix + "user set todayuploads=todayuploads+" + sizeKB + ", todayuploadcount=todayuploadcount+1 where userid=" + Uploader.UserID);
			HttpCookie cookie = Cookie.Get("upload::userid::" + Uploader.UserID);
			if (cookie != null)
			{
				// Both cookie values must parse as integers; the new total is written back with
				// Cookie.Save.
				cookie.Values["length"] = (int.Parse(cookie.Values["length"]) + sizeKB).ToString();
				cookie.Values["count"] = (int.Parse(cookie.Values["count"]) + 1).ToString();
				Cookie.Save(cookie);
			}
			return string.Empty;
		}
	}
}
