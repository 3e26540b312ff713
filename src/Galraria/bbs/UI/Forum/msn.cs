/*
 * A bare ASP.NET page whose only member, Finish, does nothing.
 */
using System.Web.SessionState;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Utils;


namespace Galraria.bbs.UI.Forum
{
    public class msn : System.Web.UI.Page
    {
        protected void Finish()
        {
        }
    }
}
