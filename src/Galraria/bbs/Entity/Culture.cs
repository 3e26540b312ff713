/*
 * Picks the user's language on construction. A non-empty "language" value from Fetch.Get wins and
 * is saved to the cookie; failing that the cookie's value is used; with neither, the default
 * "zh-CN" is used and saved.
 */
namespace Galraria.bbs.Entity
{
    using System;
    using Galraria.Utils;
    using System.Web;

    /// <summary>
    /// Summary description for Culture.
    /// </summary>
    public class Culture
    {
        private string _language;

        public Culture()
        {
            Read();
        }

        public string Language
        {
            get { return _language;}
        }

        private void Read()
        {
            if (Fetch.Get("language") != "")
            {
                _language = Fetch.Get("language");
                UpdateCookie();
                return;
            }
            HttpCookie cookie = Cookie.Get("language");
            if (cookie == null)
            {
                _language = "zh-CN";
                UpdateCookie();
                return;
            }
            _language = cookie.Value;
        }

        /// <summary>
        /// Rewrites the language cookie with the current value and an expiry one year from now.
        /// </summary>
        private void UpdateCookie()
        {
            HttpCookie cookie = Cookie.Set("language");
            cookie.Value = _language;
            cookie.Expires = DateTime.Now.AddYears(1);
            Cookie.Save(cookie);
            return;
        }
    }
}
