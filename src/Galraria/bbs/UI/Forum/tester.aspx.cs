/*
 * Runs the forum's installation checks when the page loads. Page_Load first builds paths and
 * message texts from the request, then runs four checks in order: required assemblies in the
 * runtime bin directory, write access to files/, write access to the configured Access database,
 * and the running CLR version. Each check returns an HTML message, which is stored in a gv field
 * for the page to render. Every failing check except the database one sets the shared result field
 * to the exception text. So result keeps its all-passed text only if those checks succeed.
 */
using System;
using System.IO;
using System.Data.OleDb;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Galraria.Utils;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Forum {
	public class tester : Main {
		protected string[] assemblies = { "Galraria.bbs.dll","Galraria.Web.dll" };
		protected string binPath = System.Web.HttpRuntime.BinDirectory;
		protected string[] machineCfgPathArr = System.Web.HttpRuntime.MachineConfigurationDirectory.Split('\\');
		protected string testFile = "directory_accessibility_test.txt";

		protected string appName = "论坛";
		protected string notExists;

		protected string testPath;

		protected string testWord;

		protected string CLRVersion;
		protected string CLRIsOK = ".NET Framework版本为{0}，检测通过。";
		protected string CLRNotOK;
		protected string binIsOK = "IIS设置与bin目录放置正确，检测通过。";
		protected string filePath;
		protected string moveBin;
		protected string canWrite = "存放数据的目录已具有权限，检测通过。";
		protected string cannotWrite;
		protected string result = "所有检测项均已通过。";
		protected string exception = "请按上述红色字的说明进行操作，再重新检测。";
		protected string testUrl;

		protected string gv;
		protected string gv1;
		protected string gv2;

		protected string gv3;
		protected void Page_Load(object k, System.EventArgs e) {
			testUrl = Request.Url.ToString();
			// Keeps everything up to and including the last slash, so "a/b/tester.aspx" becomes
			// "a/b/".
			testUrl = testUrl.Substring(0, testUrl.LastIndexOf("/") + 1);
			// Does the same trim with a backslash, giving the page's folder with a trailing
			// separator; moveBin builds on it.
			filePath = Request.PhysicalPath.Substring(0, Request.PhysicalPath.LastIndexOf("\\") + 1);
			// ToString(3) gives major.minor.build, so runtime 1.1.4322 becomes "v1.1.4322", the
			// form getvale3 compares against.
			CLRVersion = "v" + Environment.Version.ToString(3);
			testPath = Server.MapPath("files/");
			testWord = "'" + testPath + "' was successfully accessed.\r\n\r\nat " + DateTime.Now.ToString("g");
			CLRNotOK = appName + "要求.NET Framework版本为v1.1.4322，您所安装的版本为{0}，可能无法正常运行。<br /><span style='color:red'>请下载并安装</span> <a href='http://www.microsoft.com/downloads/info.aspx?na=90&p=&SrcDisplayLang=zh-cn&SrcCategoryId=&SrcFamilyId=262D25E3-F589-4842-8157-034D1E7CF3A3&u=http%3a%2f%2fdownload.microsoft.com%2fdownload%2f7%2fb%2f9%2f7b90644d-1af0-42b9-b76d-a2770319a568%2fdotnetfx.exe'>dotnetfx1.1</a>(23M)。";
			moveBin = "该检测未通过。<br /><span style='color:red'>请将 " + filePath + "bin\\ 中所有dll文件剪切并移到目录 " + binPath + " 中(若不存在则先创建)。</span>";
			cannotWrite = "该检测未通过，<span style='color:red'>" + testPath + "</span>的权限不足。需要<span style='color:red'>在该目录属性的安全选项卡中，添加.NET进程用户(默认地，Win2K为ASPNET用户，Win2003为IIS_WPG用户组)，并允许其对该目录及所有子目录和文件完全控制。</span>";

			// The checks run only after every message field above is set, because they return or
			// copy those fields.
			gv = getvale();
			gv1 = getvale1();
			gv2 = getvale2();

			gv3 = getvale3();
		}

		protected string getvale() {
			try {
				bool allExists = true;
				notExists = string.Empty;
				foreach (string assemblyName in assemblies) {
					// binPath is joined without a separator, so this relies on BinDirectory
					// already ending in one.
					if (!File.Exists(binPath + assemblyName)) {
						allExists = false;
						notExists += "文件 " + binPath + assemblyName + " 未找到<br />";
					}
				}
				if (allExists) {
					return (binIsOK);
				}
				// When any assembly is missing, each missing path is listed before the move
				// instructions.
				result = exception;
				return (notExists + moveBin);
			} catch {
				result = exception;
				return (moveBin);
			}
		}

		protected string getvale1() {
			try {
				// Passing false overwrites the test file on each load; any exception here, such as
				// denied access, counts as a failed check.
				using (StreamWriter sw = new StreamWriter(testPath + testFile, false, Encoding.GetEncoding("gb2312"))) {
					sw.Write(testWord);
				}
				return (canWrite);
			} catch {
				result = exception;
				return (cannotWrite);
			}
		}

		protected string getvale2() {
			string connectionString = CurrentForumSystemConfigInfo.DbLink;
				
			// A link with four or more parts split on ';' or '=' is treated as a full connection
			// string, and the check is skipped with an empty message; for example, "a;b;c;d" gives
			// four parts.
			if (connectionString.Split(';').Length >= 4 || connectionString.Split('=').Length >= 4) {
				return "";
			}

			// A link that doesn't start with 1–10 letters and a colon, as "C:" does, is taken as
			// site-relative and mapped to a physical path.
			if (!Regex.IsMatch(connectionString, @"^\s*[a-zA-Z]{1,10}:.*$")) {
				connectionString = Server.MapPath(connectionString);
			}
			if (!File.Exists(connectionString)) {
				return ("<br /><span style='color:red'>Access数据库 " + connectionString + " 不存在</span><br />");
			}

			OleDbConnection conn = new OleDbConnection();
			conn.ConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0; Data Source=" + connectionString;
			// Inserting a row into the prefixed log table proves write access. Only OleDbException
			// is reported, and an empty return means the check passed.
			string strSql = "insert into " + Fetch.TablePrefix + "log (name, [action] ,ip) values ('tester', 'database accessibility test.', 'unknown')";

			try {
				conn.Open();
				OleDbCommand objCmd = new OleDbCommand(strSql, conn);
				objCmd.ExecuteNonQuery();
			} catch (OleDbException oe) {
				return ("<br /><span style='color:red'>向access数据库插入测试数据时失败，请检查数据库文件权限。<br />" + oe.Message);
			} finally {
				conn.Close();
			}

			return "";
		}

		protected string getvale3() {
			// Only an exact match passes; any other version, newer ones included, fails and sets
			// result.
			if (string.Compare(CLRVersion, "v1.1.4322") == 0) {
				return (string.Format(CLRIsOK, CLRVersion));
			}
			result = exception;
			return (string.Format(CLRNotOK, CLRVersion));
		}
	}
}
