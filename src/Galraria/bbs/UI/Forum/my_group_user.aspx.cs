/*
 * Lists the members of one group. The group id comes from the query string and is used to look up
 * the group's name and to build the navigation trail. The page then loads a table of member
 * statistics by joining the group-user and user tables, with the earliest joiners first.
 */
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Utils;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Forum
{
	public class my_group_user : Main
	{
        private uint _groupid;
        public DataTable list;
        public string grouptitle;


        public uint groupid
        {
            get
            {
                // Zero doubles as "not yet read", so the query value is parsed on first use and
                // then cached. A GroupId of 0 is re-read on every access, and text that is not a
                // number makes Parse throw.
                if (_groupid == 0)
                {

                    _groupid = System.UInt32.Parse(Get("GroupId", Utils.CheckGetEnum.Num));
                }
                return _groupid;
            }

        }
        public my_group_user()
		{
			
		}


        private void Page_Load(object sender, EventArgs e)
        {
            _TplNav_.Visible = true;

            this.grouptitle = conn.GetScalar("select GroupName from " + Fetch.TablePrefix + "group_Name" + " where id=" + groupid).ToString();


            _TplNav_.Add("个性圈子", "quan.aspx");
            _TplNav_.Add("我的圈子", "my_group_list.aspx?GroupId=" + groupid);
            _TplNav_.Add("圈子成员", "");


            // Only users with a group_user row for this group are returned, and the column aliases
            // give the names by which callers of list read each field.
            list = conn.GetDataTable("select b.UserSign, b.username as  name,UserPost as post,b.UserEP as experience,UserMoney as moneys,UserLogins as logins,dateandtime as jointime from " + Fetch.TablePrefix + "group_user as a, " + Fetch.TablePrefix + "user as b where a.UserID=b.UserID and  a.GroupID=" + groupid + " order by dateandtime asc");

        }


        protected override void OnInit(EventArgs e)
		{
			Load += new EventHandler(Page_Load);
			base.OnInit(e);
		}
		
	}
}
