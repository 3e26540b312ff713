/*
 * Base page for the XML archive view. OnInit sets an XML content type, answers a "staff" query
 * with a signature message, refuses service while ServiceDown is true, and records a start time.
 * Finish hands the elapsed milliseconds and the connection's query count to the page's app-info
 * node.
 */
using System;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Controls;

namespace Galraria.bbs.Kernel
{
	public class ArchiverXmlMain : Origin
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
		
		/// <summary>
		/// Assigned only in Finish, so it is null before then and also when the page has no
		/// matching control.
		/// </summary>
		protected ArchiverXmlAppInfoNode appInfoNode;

		private void CheckSpecialTerminate()
		{
			if(Fetch.Get("staff") != "")
			{
				string result;
				result = "论坛名称: " + Property.bbsName + "<br />";
				result = result + "论坛版本: " + Property.bbsVersion + "<br />";
				result = result + "论坛开发: 示例网络科技有限公司<br />";
                result += "电子信箱: webmaster(at)forum.example<br />";
                result += "官方论坛: <a href='http://www.forum.example/' target='_blank'>http://www.forum.example/</a>";
				Throw(result, "著作签名", null, null, false);
			}

			// Same parse rule as the XHTML archive: a missing or non-boolean setting makes
			// bool.Parse throw.
			if(bool.Parse(Config.Settings["ServiceDown"]))
			{
				Throw(Config.Settings["ReasonOfServiceDown"], null, null, null, false);
			}
		}
		
		protected override void OnInit( EventArgs e )
		{
			base.OnInit(e);

			Response.AddHeader("Content-Type", "text/xml");
			CheckSpecialTerminate();

			m_startTime = System.DateTime.Now;
        }

		protected override void Finish()
		{
			appInfoNode = Page.FindControl("appInfoNode") as ArchiverXmlAppInfoNode;

			if (appInfoNode != null)
			{
				// Elapsed time is measured from the start time recorded at the end of OnInit.
				appInfoNode.ProcessedTime = System.DateTime.Now.Subtract(m_startTime).TotalMilliseconds;
				appInfoNode.Queries = conn.Queries;
			}

			base.Finish();
		}
	}
}
