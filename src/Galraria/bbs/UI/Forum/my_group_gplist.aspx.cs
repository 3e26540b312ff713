/*
 * Lists the topics of groups joined to their group rows, 25 per page, and exposes them to the
 * template through the public list and grouptitle fields. Page_Load reads the group name and fills
 * the navigation. It then configures a TempPager, counts the rows when the pager reports no total,
 * and builds a top-N query. That query skips earlier pages with a NOT IN subquery that uses the
 * same join, filter and ordering.
 */
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using System;
using System.Data;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Galraria.bbs.UI.Forum
{
    public class my_group_gplist : Main
    {
        private uint _groupid;
        public DataTable list;
        public string grouptitle;
        protected TempPager _TplPager;
   
        /// <summary>
        /// Parses GroupId from the query string on first read and caches it. A parsed 0 is not
        /// cached, so it is parsed again on every access, and a non-numeric value makes
        /// UInt32.Parse throw.
        /// </summary>
        public uint groupid
        {
            get
            {
                if (_groupid == 0)
                {

                    _groupid = System.UInt32.Parse(Get("GroupId", Utils.CheckGetEnum.Num));
                }
                return _groupid;
            }

        }
        public my_group_gplist()
        {

        }


        private void Page_Load(object sender, EventArgs e)
        {
            _TplNav_.Visible = true;

            // The group name is fetched by the id from groupid, so a GroupId with no matching row
            // leaves GetScalar without a value before ToString is called.
            this.grouptitle = conn.GetScalar("select GroupName from " + Fetch.TablePrefix + "group_Name" + " where id=" + groupid).ToString();


            _TplNav_.Add("个性圈子", "quan.aspx");
            _TplNav_.Add("我的圈子", "my_group_list.aspx?GroupId=" + groupid);
            _TplNav_.Add("推荐文章列表", "");


            this._TplPager = new TempPager();
            _TplPager.Url = "my_group_gplist.aspx?action=null&page={p}&GroupId=" + groupid;
            _TplPager._module = 0;
            _TplPager.Per = 25;
            // The a.id filter is added only when Fetch.Get("groupid") is non-empty; otherwise both
            // the count and the listing cover topics from every group.
            string groupsqlfilter = "";
            if (string.Empty != Fetch.Get("groupid"))
            {
                _TplPager.Url = string.Concat(new object[] { _TplPager.Url, "&", groupid });
                groupsqlfilter = " and a.id=" + groupid.ToString();
            }




            // When GetTotal returns false, Total is taken from a count over the same join and
            // filter as the listing, and Calculate runs only after Total is set.
            if (!_TplPager.GetTotal())
            {
                _TplPager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name  as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + groupsqlfilter); ;
            }

            _TplPager.Calculate();

            var CmdText = "select top " + _TplPager.Per + " b.isgoodpost, b.Title,b.topicid, a.id,a.GroupName,a.AppUserName,AppDate,stats,TopicNum,PostUserName from " + Fetch.TablePrefix + "group_Name  as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + groupsqlfilter;

            // Paging example: with Per 25 and CurrentPage 3, the subquery picks the first 50
            // topicids in a.id, b.topicid order, and the outer top 25 takes the next rows in that
            // same order.
            if (_TplPager.CurrentPage > 1)
            {


                CmdText += " and b.topicid not in (select top " + _TplPager.Per * (_TplPager.CurrentPage - 1) + " b.topicid from " + Fetch.TablePrefix + "group_Name as a," + Fetch.TablePrefix + "group_topic as b  where a.id=b.GroupID " + groupsqlfilter + " order by a.id asc, b.topicid asc) ";
            }

            CmdText += " order by a.id, b.topicid";


            list = Galraria.Data.Connection.Current.GetDataTable(CmdText);


        }


        protected override void OnInit(EventArgs e)
        {
            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

    }
}
