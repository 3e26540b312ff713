/*
 * Base page for the XHTML archive view. OnInit sets an HTML content type, answers a "staff" query
 * with a signature message, refuses service while the ServiceDown setting is true, and then
 * records a start time. Finish reads that time back to give the footer control the elapsed
 * milliseconds and the connection's query count before the base finish runs.
 */
using System;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.UI.UserControls;

namespace Galraria.bbs.Kernel
{
	public class ArchiverXhtmlMain : Origin
	{
		private User _user;
		protected User user
		{
			get
			{
				if(_user == null)
					_user = User.Current;
				return _user;
			}
		}

		System.DateTime m_startTime;

        string _extension;
        protected string Extension
        {
			get
			{
				// Resolved once per page. A null or empty URLRewriterExtension setting falls back
				// to ".aspx".
				if (_extension == null)
				{
					_extension = CurrentForumSystemConfigInfo.URLRewriterExtension;
					if (_extension == null || _extension == string.Empty) _extension = ".aspx";
				}
				return _extension;
			}
		}

		private void CheckSpecialTerminate()
		{
			if(Fetch.Get("staff") != "")
			{
				string result;
				result = "论坛名称: " + Property.bbsName + "<br />";
				result = result + "论坛版本: " + Property.bbsVersion + "<br />";
                result += "论坛开发: 示例作者<br />";
                result += "QQ 号 码: 10000<br />";
                result += "电子信箱: author(at)mail.example<br />";
                result += "官方论坛: <a href='http://www.forum.example/' target='_blank'>http://www.forum.example/</a>";
				Throw(result, "著作签名", null, null, false);
			}

			// bool.Parse throws if ServiceDown is missing or is not "true" or "false"
			// (case-insensitive).
			if(bool.Parse(Config.Settings["ServiceDown"]))
			{
                Throw(Config.Settings["ReasonOfServiceDown"], null, null, null, false);
			}
		}
		
		protected override void OnInit( EventArgs e )
		{
			base.OnInit(e);

			Response.AddHeader("Content-Type", "text/html");
			CheckSpecialTerminate();

			// Recorded after the checks, so the reported time covers only the page work that
			// follows.
			m_startTime = System.DateTime.Now;
        }

		protected override void Finish()
		{
			ArchiverXhtmlFooter footer = Page.FindControl("footer") as ArchiverXhtmlFooter;

			// A page with no control named "footer" of this type simply skips the statistics.
			if (footer != null)
			{
				footer.ProcessedTime = System.DateTime.Now.Subtract(m_startTime).TotalMilliseconds;
				footer.Queries = conn.Queries;
			}
			
			base.Finish();
		}
	}
}
