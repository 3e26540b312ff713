/*
 * Manages template directories under /templates/. It lists, creates and deletes templates and
 * skins, reads and writes their html files and style.css, and records which custom labels each
 * saved file uses. Names from outside are checked by IsSafeName before any path is built from
 * them. SimpleAspNetTemplateConvert then builds page files from the html files by putting label
 * content in place of {$name} markers read from custom_tpl_label.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Galraria.Data;

namespace Galraria.Utils
{
	/// <summary>
	/// 模板与风格。模板是 templates/ 下的一个目录: html/ 放模板文件, aspx/ 放由它们生成的页面,
	/// skins/ 下每个目录是一种风格 (style.css)
	/// </summary>
	public class TemplateInfo
	{
		public const string TemplateSourceDirectory = "/templates/";

		private string _name;

		/// <summary>
		/// The constructor is private, so instances come from CreateInstance, which has already
		/// checked the name and that the directory exists.
		/// </summary>
		private TemplateInfo(string name)
		{
			_name = name;
		}

		public static string CurrentTemplateName
		{
			get { return Fetch.CurrentTemplateName; }
		}

		public static string CurrentSkinName
		{
			get { return Fetch.CurrentSkinName; }
		}

		public string Name
		{
			get { return _name; }
		}

		/// <summary>
		/// 模板或风格、文件的名字只能是字母、数字、下划线、减号和点 (不能是 ..)
		/// </summary>
		internal static bool IsSafeName(string name)
		{
			// The first character must be a word character or '-', later ones may also be '.', and
			// ".." is rejected anywhere. So "default" and "a.b.html" pass, while ".x", "a..b" and
			// "a/b" fail. \w also accepts Unicode letters, so Chinese names pass.
			return name != null && Regex.IsMatch(name, @"^[\w\-][\w\-\.]*$") && name.IndexOf("..") == -1;
		}

		private static string Root
		{
			get { return Fetch.MapPath(TemplateSourceDirectory); }
		}

		/// <summary>
		/// 名为 name 的模板, 没有时为 null
		/// </summary>
		public static TemplateInfo CreateInstance(string name)
		{
			// Returns null both for a name that fails IsSafeName and for a missing directory.
			return IsSafeName(name) && Directory.Exists(Path.Combine(Root, name)) ? new TemplateInfo(name) : null;
		}

		/// <summary>
		/// 所有模板的名字
		/// </summary>
		public static string[] GetTemplateNames()
		{
			return Names(Root);
		}

		public static int GetTemplateInfoCount()
		{
			return GetTemplateNames().Length;
		}

		/// <summary>
		/// 删除模板目录; 不能把模板全部删除
		/// </summary>
		public static bool BatchRemoveTemplateInfo(string[] names)
		{
			return RemoveFolders(Root, names);
		}

		internal static string[] Names(string folder)
		{
			// A missing folder gives an empty array instead of an exception.
			if (!Directory.Exists(folder))
				return new string[0];
			string[] dirs = Directory.GetDirectories(folder);
			for (int i = 0; i < dirs.Length; i++)
				dirs[i] = Path.GetFileName(dirs[i]);
			// Full paths are cut to bare folder names and sorted, so callers get a stable
			// alphabetical list.
			Array.Sort(dirs);
			return dirs;
		}

		internal static bool RemoveFolders(string folder, string[] names)
		{
			// Deletion is refused when the request names as many folders as exist. With 3
			// templates, removing 3 returns false, so at least one is kept.
			if (names.Length >= Names(folder).Length)
				return false;
			foreach (string name in names)
			{
				// Every name is checked before any folder is deleted, so one bad or missing name
				// leaves all folders untouched.
				if (!IsSafeName(name) || !Directory.Exists(Path.Combine(folder, name)))
					return false;
			}
			foreach (string name in names)
				Directory.Delete(Path.Combine(folder, name), true);
			return true;
		}

		private string HtmlFolder
		{
			get { return Fetch.MapPath(TemplateSourceDirectory + _name + "/html/"); }
		}

		/// <summary>
		/// 模板文件 (html/ 下), 每行第 0 列为文件名
		/// </summary>
		public string[,] GetFiles()
		{
			string[] files = Directory.Exists(HtmlFolder) ? Directory.GetFiles(HtmlFolder, "*.html") : new string[0];
			Array.Sort(files);
			// The result is a two-dimensional array with one column, column 0 holding the file
			// name. Files are sorted by full path before the names are taken.
			string[,] result = new string[files.Length, 1];
			for (int i = 0; i < files.Length; i++)
				result[i, 0] = Path.GetFileName(files[i]);
			return result;
		}

		/// <summary>
		/// 模板文件的内容, 没有这个文件时为空
		/// </summary>
		public string GetTemplateFileContent(string fileName, Encoding encoding)
		{
			// An unsafe name is swapped for "-", so the path cannot leave the html folder; a
			// missing file reads as an empty string.
			string path = Path.Combine(HtmlFolder, IsSafeName(fileName) ? fileName : "-");
			return File.Exists(path) ? File.ReadAllText(path, encoding) : string.Empty;
		}

		/// <summary>
		/// 保存模板文件, 并记下它引用的自定义标签 ({$标签名}, custom_tpl_label_files 表)
		/// </summary>
		public bool SaveTemplateFile(Connection conn, string fileName, string content, Encoding encoding)
		{
			// Only safe names ending in .html can be saved.
			if (!IsSafeName(fileName) || !fileName.EndsWith(".html"))
				return false;
			Directory.CreateDirectory(HtmlFolder);
			File.WriteAllText(Path.Combine(HtmlFolder, fileName), content, encoding);

			// Links for this template and file are deleted first and then rebuilt. A label removed
			// from the content loses its row, and saving twice creates no duplicates.
			string where = " WHERE tpl_name='" + Text.SqlEncode(_name) + "' AND file_name='" + Text.SqlEncode(fileName) + "'";
			conn.Execute("DELETE FROM " + Fetch.TablePrefix + "custom_tpl_label_files" + where);
			System.Data.DataTable labels = conn.GetDataTable("SELECT label_id, label_name FROM " + Fetch.TablePrefix + "custom_tpl_label");
			foreach (System.Data.DataRow row in labels.Rows)
			{
				// A label is linked when its marker appears anywhere in the content. For example,
				// content with {$ad1}, checked against labels ad1 and ad2, inserts one row for
				// ad1.
				if (content.IndexOf("{$" + row["label_name"] + "}") != -1)
					conn.Execute("INSERT INTO " + Fetch.TablePrefix + "custom_tpl_label_files(label_id, tpl_name, file_name) VALUES(" + row["label_id"] + ", '" + Text.SqlEncode(_name) + "', '" + Text.SqlEncode(fileName) + "')");
			}
			return true;
		}

		private string SkinFolder
		{
			get { return Fetch.MapPath(TemplateSourceDirectory + _name + "/skins/"); }
		}

		public string[] GetSkinNames()
		{
			return Names(SkinFolder);
		}

		public int GetSkinInfoCount()
		{
			return GetSkinNames().Length;
		}

		/// <summary>
		/// 模板的风格, 没有时为 null
		/// </summary>
		public TemplateSkinInfo GetTemplateSkinInfo(string skinName)
		{
			// Like CreateInstance, this returns null for an unsafe or missing skin name.
			return IsSafeName(skinName) && Directory.Exists(Path.Combine(SkinFolder, skinName)) ? new TemplateSkinInfo(Path.Combine(SkinFolder, skinName)) : null;
		}

		public bool BatchRemoveSkinInfo(string[] skins)
		{
			return RemoveFolders(SkinFolder, skins);
		}
	}

	/// <summary>
	/// 模板的一种风格, 内容为它的 style.css
	/// </summary>
	public class TemplateSkinInfo
	{
		private string _file;

		internal TemplateSkinInfo(string folder)
		{
			// Only style.css in the skin folder is read or written.
			_file = Path.Combine(folder, "style.css");
		}

		public string GetSkinFileContent(Encoding encoding)
		{
			// A skin folder without style.css reads as an empty string.
			return File.Exists(_file) ? File.ReadAllText(_file, encoding) : string.Empty;
		}

		public void SaveSkinFileContent(string content, Encoding encoding)
		{
			File.WriteAllText(_file, content, encoding);
		}
	}

	/// <summary>
	/// 由模板文件生成页面: 模板文件本身就是 ASP.NET 页面的写法, 自定义标签 {$标签名} 换成标签的内容
	/// </summary>
	public class SimpleAspNetTemplateConvert
	{
		public static void ToCSharp(string htmlPath, string aspxPath, Encoding encoding)
		{
			string content = File.ReadAllText(htmlPath, encoding);
			// Labels are replaced in table row order. If a label's content contains another label
			// marker, it is replaced only when that label comes later in the table.
			System.Data.DataTable labels = Connection.Current.GetDataTable("SELECT label_name, content FROM " + Fetch.TablePrefix + "custom_tpl_label");
			foreach (System.Data.DataRow row in labels.Rows)
				content = content.Replace("{$" + row["label_name"] + "}", row["content"].ToString());
			// The output folder is created if needed before the page file is written.
			Directory.CreateDirectory(Path.GetDirectoryName(aspxPath));
			File.WriteAllText(aspxPath, content, encoding);
		}
	}
}
