/*
 * Builds the group board listing page, optionally narrowed by a keyword. It also loads the same
 * side-panel data as the landing page: newest topics, group rankings, group types and the group
 * count. The navigation trail ends with the title of the group type selected by typeid. A fresh
 * TempPager is handed to the board-list calls together with the SqlEncoded user name and the user
 * object.
 */
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Galraria.bbs.UI.Forum
{
	public class quan_1 : Main
	{
        protected TempPager _TplPager;

        public DataTable mBoardList;

        public DataTable mNewsTops;


        public DataTable mGetMaxUserNumGroup;

        public DataTable mGetHostGroup;

        public DataTable mGetUserOrderGroup;

        public DataTable mGetCreateDateGroup;

        public DataTable mGetHitsGroup;

        public DataTable mGetGroupType;

        protected object mGroupTypeName;

        protected uint groupcounts;

        protected string Msg = "";

        public quan_1()
		{
			
		}

        private void Page_Load(object sender, EventArgs e)
        {
            _TplPager = new TempPager();
            _TplPager._module = 0;

            // The full list is loaded first. When a non-empty keyword is present, mBoardList is
            // replaced by GetListBoardListByName, which receives the same pager and user arguments
            // plus the keyword.
            mBoardList = (new group.GroupBoard()).GetListBoardList(conn,_TplPager, Galraria.Utils.Text.SqlEncode(base.user.Name),user);


            if (this.Get("keyword") != string.Empty && this.Get("keyword") != null)
            {
                mBoardList = (new group.GroupBoard()).GetListBoardListByName(conn, _TplPager, Galraria.Utils.Text.SqlEncode(base.user.Name), user, this.Get("keyword"));
            }

            mNewsTops = conn.GetDataTable("select top 12 title,topicid from " + Fetch.TablePrefix + "topic where isdelete=0 order by DateAndTime desc");

            group mGroup = new group();

            mGetHostGroup = mGroup.GetHostGroup(conn,10);

            mGetUserOrderGroup = mGroup.GetUserOrderGroup(conn,10);

            mGetCreateDateGroup = mGroup.GetCreateDateGroup(conn,10);

            mGetHitsGroup = mGroup.GetHitsGroup(conn,10);

            mGetGroupType = mGroup.GetGroupType(conn);

            groupcounts = group.GetGroupCounts(conn);



            // typeid stays 0 when the query value is empty. A non-numeric value makes uint.Parse
            // throw.
            uint typeid = 0;

            if ("" != Fetch.Get("typeid"))
            {
                typeid = uint.Parse(Fetch.Get("typeid"));
            }

            this.mGroupTypeName = conn.GetScalar("select top 1 title from " + Fetch.TablePrefix + "group_type where id=" + typeid);


            _TplNav_.Add("个性圈子", "quan.aspx");

            // Unlike the landing page, guests and members without a group get no extra link here;
            // only members with a group gain the my-group crumb.
            if (!user.IsGuest)
            {
                object o = group.GroupInfos.GetUserGroupGroup(conn,(uint)user.UserID);
                if (o != null)
                {
                    object shtml = "my_group_list.aspx?GroupId=" + o;
                    _TplNav_.Add("我的圈子", shtml.ToString());
                }
            }


            // The final crumb is the group type title and is added only when the lookup returned a
            // value, so a typeid with no matching group_type row adds nothing.
            if (mGroupTypeName != null)
                _TplNav_.Add(mGroupTypeName.ToString(), "");

        }


        protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}

    }
}
