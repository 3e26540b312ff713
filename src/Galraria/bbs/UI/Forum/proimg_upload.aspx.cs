/*
 * Declares an empty class with only a parameterless constructor; unlike the other pages here it
 * has no base page class and no behaviour.
 */
using System.Data.SqlClient;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Web;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// proimg_upload 的摘要说明。
	/// </summary>
    public class proimg_upload
	{
		public proimg_upload()
		{

		}

	}
}
