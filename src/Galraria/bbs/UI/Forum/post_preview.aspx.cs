/*
 * Preview page that only exposes the current template and skin names to its markup; both are read
 * in OnInit.
 */
using System;
namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// post_preview 的摘要说明。
	/// </summary>
	public class post_preview:System.Web.UI.Page
	{
		protected string CurrentTemplateName;
		protected string CurrentSkinName;

        protected override void OnInit(EventArgs e)
        {
            CurrentTemplateName = Galraria.Utils.Fetch.CurrentTemplateName;
            CurrentSkinName = Galraria.Utils.Fetch.CurrentSkinName;
        }

		public post_preview()
		{
		}
    }
}
