/*
 * Shows a generic message page whose text, title, auto-jump target, back flag and up to ten links
 * arrive in posted fields or in the query string. OnInit runs the base initialization first, then
 * Initialize reads every setting, then the title goes into the page header and navigation. Each
 * setting looks for a posted __Prompt_X__ field first and falls back to the URL-decoded Prompt_X
 * query value.
 */
using System;
using System.Data.SqlClient;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Web;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Forum
{
    public class prompt : Galraria.bbs.Kernel.Main
    {
        #region Field

        private string mMessage;

        private string mTitle;

        /// <summary>
        /// Up to ten links, one per row: column 0 is the text, 1 the href and 2 the target.
        /// </summary>
        private string[,] mLinks = new string[10, 3];

        private string mAutoJump;

        private bool mShowBack;
        #endregion Field
        public prompt() : base(TemplateContentHolder)
        {
        }
        #region Attribute
        protected string MarPic
        {
            get
            {
                return Post("__markpic__");
            }
        }
        protected string GetPdoUrl
        {
            get
            {
                return Server.UrlDecode(Fetch.Get("GetPdoUrl"));
            }
        }
        protected string Message
        {
            get
            {
                return mMessage;
            }
        }

        protected string Title
        {
            get
            {
                return mTitle;
            }
        }
        protected string[,] Links
        {
            get
            {
                return mLinks;
            }
        }
        protected string AutoJump
        {
            get
            {
                return mAutoJump;
            }
        }
        protected bool ShowBack
        {
            get
            {
                return mShowBack;
            }
        }
        #endregion Attribute

        protected override string NewlyAnnounce
        {
            get { return string.Empty; }
        }

        #region 
        private void Initialize()
        {
            mMessage = Post("__Prompt_Message__");
            if (mMessage.Length == 0)
            {
                mMessage = Server.UrlDecode(Fetch.Get("Prompt_Message"));
            }

            mTitle = Post("__Prompt_Title__");
            if (mTitle.Length == 0)
            {
                mTitle = Server.UrlDecode(Fetch.Get("Prompt_Title"));
            }
            // An empty title falls back to a fixed system-prompt heading.
            if (string.Empty == mTitle) mTitle = "系统提示";

            mAutoJump = Post("__Prompt_AutoJump__");
            if (mAutoJump.Length == 0)
            {
                mAutoJump = Server.UrlDecode(Fetch.Get("Prompt_AutoJump"));
            }
            if ("back" == mAutoJump)
            {
                // "back" becomes a script link that goes two pages back in history.
                mAutoJump = "javascript:history.go(-2)";
            }

            string _ShowBack = Post("__Prompt_IsShowBack__");
            if (_ShowBack.Length == 0)
            {
                _ShowBack = Server.UrlDecode(Fetch.Get("Prompt_IsShowBack"));
            }
            // True only for a numeric nonzero value, so "1" gives true and "0" or "yes" give
            // false.
            mShowBack = _ShowBack != null && IsNumeric(_ShowBack) && System.Convert.ToInt32(_ShowBack) != 0;

            string _links = Post("__Prompt_Links__");
            if (_links.Length == 0)
            {
                _links = Server.UrlDecode(Fetch.Get("Prompt_Links"));
            }

            // The referrer comes from the posted field, then the decoded query value, then the
            // request's own referrer; it stands in for the RefHref and RefText keywords below.
            string RefHref = string.Empty != Post("__HTTP_REFERER__") ? Post("__HTTP_REFERER__") :
                string.Empty != Fetch.Get("__HTTP_REFERER__") ? Server.UrlDecode(Fetch.Get("__HTTP_REFERER__")) : Fetch.Referrer;

            if (_links != null && string.Empty != _links)
            {
                string[] Links = _links.Split('|');
                if (Links.Length > 0)
                {
                    // Entries are pipe-separated text,href[,target]; only the first ten are read
                    // and each keeps its own row index, so a skipped entry leaves its row empty.
                    // For example Back,RefHref|Home,index.aspx,_blank fills row 0 with Back, the
                    // referrer and _self, and row 1 with Home, index.aspx and _blank.
                    for (int i = 0; i < Links.Length && i < 10; i++)
                    {
                        string[] Link = Links[i].Split(',');
                        if (Link.Length > 1)
                        {
                            if ("RefHref" == Link[1].Trim())
                            {
                                Link[1] = RefHref;
                            }

                            // Entries whose href is empty, including RefHref with an empty
                            // referrer, are dropped.
                            if (Link[1] == null || string.Empty == Link[1]) continue;
                            mLinks[i, 2] = Link.Length == 3 ? (Link[2] = Link[2].Trim()) : "_self";
                            if ("RefText" == Link[0].Trim()) Link[0] = Text.TextEncode(RefHref);
                            mLinks[i, 0] = Link[0];
                            mLinks[i, 1] = Link[1];
                        }
                    }
                }
            }
        }
        #endregion 
        protected override void OnInit(System.EventArgs e)
        {
            // Base initialization runs before Initialize and before the header and navigation
            // controls are used below.
            base.OnInit(e);

            Initialize();

            if ("" != mTitle)
            {
                _TplHeader_.HtmlTitle = mTitle;
                _TplNav_.Visible = true;
                _TplNav_.Add(mTitle, null);
            }
            else
            {
                _TplHeader_.HtmlTitle = "系统提示";
            }
        }
    }
}
