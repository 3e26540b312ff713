/*
 * Forum index page: the constructor reads a board id from the request, and OnInit uses it to build
 * the index helper, then loads the current user's new inbox messages, the online list and the
 * sorted user groups for the template through protected members. Finish runs after this loading
 * even when a step throws, because it sits in the finally block.
 */
using System;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using Galraria.bbs.Entity;

    public class index : Main
    {
        private  IndexModuleHelper _ModuleHelper;
        private uint _BoardId;
        protected IndexModuleHelper ModuleHelper
        {
            get { return _ModuleHelper; }
        }
        public index()
        {
            string tmpBoardId = Galraria.Utils.Fetch.Get("boardid");
            // An empty or non-numeric value selects board 0, so "12" gives 12 and "abc" gives 0.
            if (tmpBoardId.Length > 0 && Text.IsNumeric(tmpBoardId))
                _BoardId = uint.Parse(tmpBoardId);
            else
                _BoardId = 0;

        }
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            try
            {
                _ModuleHelper = IndexModuleHelper.CreateInstance(conn,_BoardId);
                mInMessage = Kernel.Message.GetNewMessages(conn, Text.SqlEncode(user.Name), MessageStatus.InBox, 0, 0);
                // Each later non-empty nav title overwrites the earlier one, so the last entry
                // that has a title becomes the page title.
                for (int i = 0; i < _TplNav_.Count; i++)
                {
                    if (_TplNav_.GetTitleByIndex(i) != string.Empty)
                    {
                        _TplHeader_.HtmlTitle = _TplNav_.GetTitleByIndex(i);
                    }
                }
                _Online=new Online(conn);
                mUserGroupList = UserGroupInfo.Sort(UserHandler.GetUserGroups(conn), "UserGroupID", false);

            }
            finally
            {
                Finish();
            }
        }

        protected Online Online
        {
            get
            {
                return _Online;
            }
        }

        protected bool IsShowVerifyCode
        {
            // The code is shown when the check flag is set or after three or more login tries; two
            // tries alone hide it.
            get { return (isCheckVerifyCode || (UserHandler.GetTryLogins() >= 3))? true:false; }
        }

       


        protected Kernel.Message[] mInMessage;
        
        private Online _Online;

        protected Entity.UserGroupInfo[] UserGroupList
        {
            get
            {
                // Never returns null: if OnInit left the list unset, an empty array is cached and
                // returned.
                if (this.mUserGroupList == null)
                {
                    this.mUserGroupList = new UserGroupInfo[0];
                }
                return this.mUserGroupList;
            }
        }
   
        private UserGroupInfo[] mUserGroupList;

        /// <summary>
        /// This page supplies no announcement text and turns ad text off.
        /// </summary>
        protected override string NewlyAnnounce
        {
            get { return string.Empty; }
        }

        protected override bool IsEnableAdsText
        {
            get
            {
                return false;
            }
        }
    }
}
