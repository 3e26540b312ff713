/*
 * Builds the data for the main group landing page, storing every result in fields that the page
 * template reads. The navigation links either to the user's own group or to the application page.
 * The page also loads a quan_items object from a binary-serialized file and the 12 newest
 * undeleted forum topics. Several group rankings, the group types and the group count come from
 * the group class, each with its own row limit.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.IO;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.UI;
using Galraria.bbs.UI.Forum;
using Galraria.bbs.Entity;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
    public class quan :Main
    {
      public  DataTable mBoardList;

        public DataTable mNewsTops;


        public DataTable mGetMaxUserNumGroup;

        public DataTable mGetHostGroup;

        public DataTable mGetUserOrderGroup;

        public DataTable mGetCreateDateGroup;

        public DataTable mGetHitsGroup;

        public DataTable mGetGroupType;

        public DataTable mGetIndexTopPost;

        public DataTable mGetNewGroupTop;



        protected uint groupcounts;

        protected quan_items quan_items_obj;

        protected string Msg = "";
        public quan()
        {

        }


        private void Page_Load(object sender,EventArgs e)
        {

            _TplNav_.Visible = false;
            // Guests, and members for whom GetUserGroupGroup returns null, get the application
            // link. Other members get a link to my_group_list.aspx carrying the returned value as
            // GroupId.
            if (!this.user.IsGuest)
            {
                object o = group.GroupInfos.GetUserGroupGroup(conn,(uint)user.UserID);
                if (o != null)
                {
                    object shtml = "my_group_list.aspx?GroupId=" + o;
                    _TplNav_.Add("我的圈子", shtml.ToString());
                }
                else
                {
                    _TplNav_.Add("申请圈子", "ad2group.aspx");
                }
            }
            else
            {
                _TplNav_.Add("申请圈子", "ad2group.aspx");
            }
            _TplNav_.Add("圈子聚合", "");
            // The file is opened read-only with FileShare.Read so that concurrent requests can
            // read it together. If the file is missing, Prompt is called and quan_items_obj stays
            // null.
            if (File.Exists(quan_main.mQuanSaveFile))
            {
                System.Runtime.Serialization.IFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                Stream stream = new FileStream(quan_main.mQuanSaveFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                quan_items_obj = (quan_items)formatter.Deserialize(stream);
                stream.Close();
            }
            else
            {
                Prompt("请到后台添加聚合首页数据。");
            }

            // isdelete=0 leaves out deleted topics, and ordering by DateAndTime desc puts the
            // newest first.
            mNewsTops = conn.GetDataTable("select top 12 title,topicid from " + Fetch.TablePrefix + "topic where isdelete=0 order by DateAndTime desc");


            group mGroup = new group();

            // Each ranking asks for 10 groups; further down, the newest groups are limited to 4
            // and the index posts to 20, with a second argument of 0.
            mGetHostGroup = mGroup.GetHostGroup(conn,10);

            mGetUserOrderGroup = mGroup.GetUserOrderGroup(conn,10);

            mGetCreateDateGroup = mGroup.GetCreateDateGroup(conn,10);

            mGetHitsGroup = mGroup.GetHitsGroup(conn,10);

            mGetGroupType = mGroup.GetGroupType(conn);

            groupcounts = group.GetGroupCounts(conn);

            mGetNewGroupTop = mGroup.GetNewGroupTop(conn,4);

            mGetIndexTopPost = mGroup.GetIndexTopPost(conn, 20,0);
        }


        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }
    }
}
