/*
 * Admin page for group categories. The query's action, id and delete_id, together with the posted
 * type_title, choose between deleting, adding, editing and listing. A delete takes precedence and
 * is followed by reloading the list. addnew inserts a title only when no row already has it. edit
 * with an id shows the row, or, once a title is posted, renames the category after checking that
 * no other row uses that title. Outcomes are reported in Msg, and rows are placed in GroupType.
 */
using Galraria.bbs.Kernel;
using Galraria.Utils;
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Galraria.bbs.UI.Forum
{
	public class quan_admin_type : Main
	{

        protected string TypeId;

        protected string type_title;

        protected DataTable GroupType = null;

        protected string delete_id;

        protected string Msg = "";

        protected string action = "ShowList";

        public quan_admin_type()
		{
			
		}


        private void Page_Load(object sender, EventArgs e)
        {


            action = Fetch.Get("action");
            // An empty action falls back to ShowList, which reaches the final else and loads the
            // list.
            action = action.Length == 0 ? "ShowList" : action;
            TypeId = Fetch.Get("id");
            type_title = Fetch.Post("type_title");
            delete_id = Fetch.Get("delete_id");


            // Delete is checked first, so a delete_id wins over any action value.
            if (delete_id.Length != 0)
            {
                DeleteItem();
                InitList();
                return;
            }

            if ("addnew".Equals(action))
            {
                // With no posted title, addnew returns without filling GroupType, leaving it null.
                if (type_title.Length != 0)
                {
                    type_title = Text.SqlEncode(type_title);
                    AddNew();
                }
                return;
            }

            if ("edit".Equals(action) && TypeId.Length > 0)
            {
                if (type_title.Length == 0)
                {
                    InitEdit();
                    return;
                }
                type_title = Text.SqlEncode(type_title);

                // Counts other rows with this title. Excluding the current id lets a category be
                // saved under its own name. int.Parse throws on a non-numeric id.
                int TheNo = int.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_type where title='" + type_title + "' and id<>" + int.Parse(TypeId)).ToString());


                if (TheNo > 0)
                {
                    Msg = "此分类名已存在，请使用一个新的分类名。";
                    InitEdit();
                    return;
                }



                conn.Execute("update " + Fetch.TablePrefix + "group_type set title='" + type_title + "' where id=" + int.Parse(TypeId));

                // Reloads the row so the edit view shows the updated title.
                InitEdit();
                Msg = "分类修改成功。";
            }
            else
            {
                InitList();
            }

        }

        private void AddNew()
        {

            int TheNo = int.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_type where title='" + type_title + "'").ToString());


            if (TheNo > 0)
            {
                Msg = "此分类名已存在，请使用一个新的分类名。";

                return;
            }


            conn.Execute("insert into " + Fetch.TablePrefix + "group_type(title)values('" + type_title + "') ");
            Msg = "添加成功。";
        }

        private void DeleteItem()
        {
            // Deletion is refused while any group_Name row still references this category id.
            int TheNo = int.Parse(conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "group_Name where group_typeid=" + int.Parse(delete_id)).ToString());


            if (TheNo > 0)
            {
                Msg = "目前已有圈子使用此分类，无法删除。";

                return;
            }
            conn.Execute("delete from " + Fetch.TablePrefix + "group_type where id=" + int.Parse(delete_id));
            Msg = "删除成功。";
        }

        private void InitEdit()
        {

            GroupType = conn.GetDataTable("select top 1 * from " + Fetch.TablePrefix + "group_type where id=" + int.Parse(TypeId));


        }

        private void InitList()
        {

            GroupType = conn.GetDataTable("select * from " + Fetch.TablePrefix + "group_type order by createdate desc");

        }
		
        

        protected override void OnInit(EventArgs e)
        {

            Load += new EventHandler(Page_Load);
            base.OnInit(e);
        }

    }
}
