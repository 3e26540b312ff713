/*
 * Base class for forum pages. It gives derived pages short access to the current connection, forum
 * user, settings and request values, and to text helpers, most of which forward to Fetch or Text.
 * Error paths go through Alert or Throw. Both close the connection through Finish before handing
 * output to UtilityHandler or Terminator, and Terminator writes a whole prompt page and ends the
 * response. Finish runs again from OnUnload, so the connection can be closed twice in one request.
 */
using System;
using System.Web;
using Galraria.Data;
using Galraria.Web.Configuration;

namespace Galraria.Utils
{
	/// <summary>
	/// 所有页面的基类: 数据连接、请求参数、校验码和出错提示
	/// </summary>
	public class Origin : System.Web.UI.Page
	{
		/// <summary>
		/// 只显示内容的页面 (提示页) 传给 Main(int) 的值, 不做开放时间检查
		/// </summary>
		public const int TemplateContentHolder = 2;

		protected Connection conn
		{
			// The connection is not kept in a field. Each access asks Connection.Current, the same
			// source that BoardSelect and the template label conversion read, so Finish closes the
			// connection those helpers use.
			get { return Connection.Current; }
		}

		/// <summary>
		/// 当前论坛用户 (代替 Page.User)
		/// </summary>
		protected new Galraria.bbs.Entity.User User
		{
			// The 'new' modifier hides Page.User, so in derived pages User is the forum user from
			// User.Current, not the ASP.NET principal.
			get { return Galraria.bbs.Entity.User.Current; }
		}

		protected Config config
		{
			get { return Config.Settings; }
		}

		protected ForumSystemConfigInfo CurrentForumSystemConfigInfo
		{
			get { return Fetch.GetCurrentForumSystemConfigInfo(); }
		}

		protected string Get(string name)
		{
			return Fetch.Get(name);
		}

		protected string Get(string name, CheckGetEnum check)
		{
			return Fetch.Get(name, check);
		}

		protected string Post(string name)
		{
			return Fetch.Post(name);
		}

		protected string Post(string name, CheckGetEnum check)
		{
			return Fetch.Post(name, check);
		}

		protected bool IsNumeric(string text)
		{
			return Text.IsNumeric(text);
		}

		protected bool IsNumeric(object value)
		{
			return Text.IsNumeric(value);
		}

		protected string SqlEncode(string text)
		{
			return Text.SqlEncode(text);
		}

		protected bool IsDate(string text)
		{
			DateTime value;
			// TryParse follows the server's current culture, so which date formats pass depends on
			// it; null or empty text gives false.
			return DateTime.TryParse(text, out value);
		}

		protected string HtmlEncode(string text)
		{
			return Text.HtmlEncode(text);
		}

		protected string HtmlEncode(object text)
		{
			// Convert.ToString turns null and DBNull into an empty string before encoding.
			return Text.HtmlEncode(Convert.ToString(text));
		}

		protected string TextEncode(object text)
		{
			// A null value stays null here; Text.TextEncode then encodes it as an empty string.
			return Text.TextEncode(text == null ? null : text.ToString());
		}

		protected string EmailEncode(string email)
		{
			return Text.EmailEncode(email);
		}

		protected string ShitEncode(string text)
		{
			return Text.ShitEncode(text);
		}

		protected int Len(string text)
		{
			return Text.Len(text);
		}

		protected string Left(object text, int length)
		{
			return Text.Left(Convert.ToString(text), length);
		}

		protected string Left(object text, int length, bool ellipsis)
		{
			return Text.Left(Convert.ToString(text), length, ellipsis);
		}

		/// <summary>
		/// 放进 JavaScript 字符串 (单引号或双引号) 的文字
		/// </summary>
		protected string JavaScriptEncode(string text)
		{
			// Backslashes are doubled first, so the backslashes added by the later replacements
			// are not doubled again. For example, a'b becomes a\'b. The "</" to "<\/" step keeps
			// text like </script> from closing an inline script block.
			return text == null ? string.Empty : text.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"").Replace("\r", "\\r").Replace("\n", "\\n").Replace("</", "<\\/");
		}

		/// <summary>
		/// 论坛根目录的完整地址, 如 http://host/
		/// </summary>
		protected string currentPath
		{
			get
			{
				HttpRequest request = HttpContext.Current.Request;
				return request.Url.Scheme + "://" + request.Url.Authority + request.ApplicationPath.TrimEnd('/') + "/";
			}
		}

		/// <summary>
		/// 数据表名前缀
		/// </summary>
		protected string TablePrefix
		{
			get { return Fetch.TablePrefix; }
		}

		/// <summary>
		/// 弹出提示并返回上一页
		/// </summary>
		protected void Alert(string message)
		{
			// The connection is closed before the prompt is produced. Finish is virtual, so a
			// page's own override also runs here.
			Finish();
			Galraria.bbs.Handlers.UtilityHandler.UserAlert(message);
		}

		/// <summary>
		/// 弹出提示并转到 url
		/// </summary>
		protected void Alert(string message, string url)
		{
			Finish();
			// The url is escaped for a single-quoted script string, so a'b.aspx becomes
			// location.href='a\'b.aspx';.
			Galraria.bbs.Handlers.UtilityHandler.UserAlert(message, "location.href='" + JavaScriptEncode(url) + "';");
		}

		/// <summary>
		/// 重复控件当前项绑定的数据行
		/// </summary>
		protected System.Data.DataRow GetDataRowFromRepeaterItemEventArgs(System.Web.UI.WebControls.RepeaterItemEventArgs e)
		{
			object item = e.Item.DataItem;
			System.Data.DataRowView view = item as System.Data.DataRowView;
			// DataItem is a DataRowView when the repeater is bound to a DataTable or DataView, and
			// may be a DataRow when bound to rows directly. Header and footer items have no
			// DataItem, so they give null.
			return view != null ? view.Row : item as System.Data.DataRow;
		}

		/// <summary>
		/// 重复控件当前项绑定的 DataRowView (页眉页脚为 null)
		/// </summary>
		protected System.Data.DataRowView GetDataRowViewFromRepeaterItemEventArgs(System.Web.UI.WebControls.RepeaterItemEventArgs e)
		{
			return e.Item.DataItem as System.Data.DataRowView;
		}

		protected bool IsRobots
		{
			get { return Fetch.IsRobots; }
		}

		#region 校验码
		/// <summary>
		/// 是否要求输入校验码 (设置 EnableVerifyCode)
		/// </summary>
		protected bool isCheckVerifyCode
		{
			// This is an exact, case-sensitive match: only the text "true" turns checking on,
			// while "True" or "1" do not.
			get { return Config.Settings["EnableVerifyCode"] == "true"; }
		}

		/// <summary>
		/// 检查表单中的校验码 (verifycode) 与会话中的 VerifyCode 是否一致
		/// </summary>
		protected void CheckVerifyCode()
		{
			object code = SessionState.Get("VerifyCode");
			// The code is removed before it is compared, so each generated code can be checked
			// once; a second submit finds nothing in the session and fails.
			SessionState.Remove("VerifyCode");
			// A missing session code fails, and the comparison ignores case, so "AbC" matches
			// "abc".
			if (code == null || string.Compare(code.ToString(), Post("verifycode"), true) != 0)
				Throw("校验码错误, 请返回重新输入。");
		}
		#endregion

		#region Throw
		protected void Throw(string message)
		{
			// The short overloads pass null for the missing parts and always show the back link.
			Throw(message, null, null, null, true);
		}

		protected void Throw(string message, string title, string links)
		{
			Throw(message, title, links, null, true);
		}

		protected void Throw(string message, string title, string links, string autojump)
		{
			Throw(message, title, links, autojump, true);
		}

		protected void Throw(string message, string title, string links, string autojump, bool showback)
		{
			// The connection is closed before Terminator ends the response.
			Finish();
			new Terminator().Throw(message, title, links, autojump, showback);
		}
		#endregion

		/// <summary>
		/// 结束页面处理, 关闭数据连接
		/// </summary>
		protected virtual void Finish()
		{
			// This also runs from OnUnload, so an override that skips the base call leaves the
			// connection open.
			conn.Close();
		}

		protected override void OnUnload(EventArgs e)
		{
			// Closing here covers requests that finish without Alert or Throw.
			Finish();
			base.OnUnload(e);
		}
	}

	/// <summary>
	/// 直接输出出错信息并结束请求
	/// </summary>
	public class Terminator
	{
		public void Throw(string message)
		{
			Throw(message, null, null, null, true);
		}

		/// <param name="links">以 | 分隔的链接, 每个是 "文字,地址[,目标]"</param>
		public void Throw(string message, string title, string links, string autojump, bool showback)
		{
			// The prompt is built as one HTML string and replaces whatever the page had buffered
			// so far.
			HttpResponse response = HttpContext.Current.Response;
			if (title == null || title.Length == 0)
				title = "系统提示";
			System.Text.StringBuilder html = new System.Text.StringBuilder();
			html.Append("<!DOCTYPE html><html><head><meta charset=\"utf-8\" /><title>").Append(title).Append("</title>");
			if (autojump != null && autojump.Length > 0)
				html.Append("<meta http-equiv=\"refresh\" content=\"3;url=").Append(autojump).Append("\" />");
			html.Append("</head><body><div class=\"prompt\"><h3>").Append(title).Append("</h3><p>").Append(message).Append("</p><ul>");
			if (links != null)
			{
				// links is split on '|' and each entry on ','. For example,
				// "首页,index.aspx|帮助,help.aspx,_blank" gives two list items, the second opening in
				// a new window.
				foreach (string link in links.Split('|'))
				{
					string[] parts = link.Split(',');
					// An entry with no comma has no address and is skipped; a missing target
					// defaults to _self.
					if (parts.Length > 1)
						html.Append("<li><a href=\"").Append(parts[1]).Append("\" target=\"").Append(parts.Length > 2 ? parts[2] : "_self").Append("\">").Append(parts[0]).Append("</a></li>");
				}
			}
			if (showback)
				html.Append("<li><a href=\"javascript:history.back()\">返回上一页</a></li>");
			html.Append("</ul></div></body></html>");
			// Clear discards earlier buffered output, so only the prompt page is sent.
			response.Clear();
			response.ContentType = "text/html";
			response.Write(html.ToString());
			// Response.End stops the request, so code after a Throw call does not run.
			response.End();
		}
	}
}
