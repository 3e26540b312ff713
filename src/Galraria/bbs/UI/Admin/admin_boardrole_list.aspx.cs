/*
 * Lists the roles attached to one board, fills a drop-down with every user group, and on postback
 * either deletes checked board_role rows or attaches the chosen groups. The listed roles come from
 * board_role joined to usergroups. Page_Load picks the action from the posted submit text: the
 * exact text 提 交 means delete, and any other postback means add. Each listed row links to the
 * experience and pop strategy pages. Both write paths then update the user limit cache. Delete
 * clears it once per removed role. Add removes the boardrolelist entry and rebuilds all user
 * limits.
 */
using System;
using System.Data;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	///		admin_boardrole_list 的摘要说明。

	/// </summary>
	public class admin_boardrole_list : AdminMain
	{
        protected Repeater memberrolelist;//会员角色设置列表
        protected HtmlSelect rolelist;    //系统中用来供添加的角色列表
        protected Anchor returnAlter;   // 返回查看版面资料链接
        /// <summary>
        /// Indexed by usergroups.type, so type must be 0 to 3. Any other value throws
        /// IndexOutOfRangeException in RepeatRoles and MemberRoll.
        /// </summary>
        string[] roletype;                 // 角色类型数组


        /// <summary>
        /// 初始化
        /// </summary>
        public void initalize()
        {
            // Filled before binding, because RepeatRoles and the ItemCreated handler MemberRoll
            // both read it while DataBind runs.
            roletype = "管理角色,系统角色,特殊角色,会员角色".Split(',');
            RepeatMemberRoles();
            RepeatRoles();
            returnAlter.Href = "admin_board_alter.aspx?boardid=" + Get("boardid");
        }

        /// <summary>
        /// 绑定会员角色列表
        /// </summary>
        private void RepeatMemberRoles()
        {
            // The join is written in the where clause, so board_role rows whose roleid has no
            // usergroups row are not listed. boardid is parsed as int first, so a non-numeric
            // value throws.
            memberrolelist.DataSource = conn.GetDataTable("SELECT br.id, br.roleid, br.boardid, r.type, r.rolename, r.limexp, r.rank, r.badge, r.color FROM " + Fetch.TablePrefix + "board_role br, " + Fetch.TablePrefix + "usergroups r where r.id = br.roleid and  br.boardid = " + int.Parse(Get("boardid", CheckGetEnum.Safety)));
            memberrolelist.DataBind();
        }

        /// <summary>
        /// 绑定下拉角色列表
        /// </summary>
        private void RepeatRoles()
        {
            // Ordered by type, so the drop-down shows the groups by role category.
            DataTable dtRole = conn.GetDataTable("SELECT id, type, rolename FROM " + Fetch.TablePrefix + "usergroups order by type asc");

            //添加空角色项
            ListItem li = new ListItem();
            // The empty-valued first item is what add() treats as "nothing chosen" when the posted
            // value is empty.
            li.Text = "不选择任何角色";
            li.Value = "";
            rolelist.Items.Add(li);

            foreach (DataRow dr in dtRole.Rows)
            {
                li = new ListItem();
                // Example: a row with type 1 and rolename Foo appears as "[系统角色]  Foo".
                li.Text = "[" + roletype[(int)dr["type"]] + "]  " + dr["rolename"].ToString();
                li.Value = dr["id"].ToString();
                rolelist.Items.Add(li);

                
            }
        }

        /// <summary>
        /// 绑定每个会员角色项
        /// </summary>
        private void MemberRoll(Object sender, RepeaterItemEventArgs e)
        {
            // A null result means the item has no data row to show, and the item is left
            // unchanged.
            DataRowView drv = GetDataRowViewFromRepeaterItemEventArgs(e);
            if (drv == null)
                return;

            // These IDs must exist in the item template. The checkbox written into delete is named
            // ids and holds the board_role row id, not the group id, and delete() later receives
            // that id.
            Span delete = e.Item.FindControl("delete") as Span;                 // 复选
            Span rolename = e.Item.FindControl("rolename") as Span;             // 角色名称
            Span limexp = e.Item.FindControl("limexp") as Span;                 // 需要的经验
            Span rank = e.Item.FindControl("rank") as Span;                     // 年龄段
            Span badge = e.Item.FindControl("badge") as Span;                   // 徽章
            Anchor exp_strategy = e.Item.FindControl("exp_strategy") as Anchor; // 经验策略
            Anchor pop_strategy = e.Item.FindControl("pop_strategy") as Anchor; // 魔法策略

            //绑定所有项目
            delete.Text = "<input type='checkbox' name='ids' value='" + drv["id"].ToString() + "' class='smallbox'/>";
            rolename.Text = "[" + roletype[(int)drv["type"]] + "]" + drv["rolename"].ToString();
            limexp.Text = drv["limexp"].ToString();
            rank.Text = drv["rank"].ToString();
            rolename.Attributes.Add("style", "color:" + drv["color"].ToString());
           
            // DBNull.ToString() also gives an empty string, so a null badge column writes no
            // image.
            if (drv["badge"].ToString() != String.Empty)
                badge.Text = "<img src='" + drv["badge"].ToString() + "' alt='徽章' />";

            // Both strategy links carry the same roleid, board_roleId and boardid and differ only
            // in the target page.
            exp_strategy.Text = "查看/编辑";
            pop_strategy.Text = "查看/编辑";
            //board_roleId 参数传递的是版面角色表的关系ID
            exp_strategy.Href = "admin_exp_strategy.aspx?roleid=" + drv["roleid"].ToString() + "&board_roleId=" + drv["id"].ToString() + "&boardid=" + Get("boardid", CheckGetEnum.Safety);
            pop_strategy.Href = "admin_pop_strategy.aspx?roleid=" + drv["roleid"].ToString() + "&board_roleId=" + drv["id"].ToString() + "&boardid=" + Get("boardid", CheckGetEnum.Safety);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // The submit text must match the delete button's value exactly, including the space.
            // Any other postback, including the add button, runs add().
            if (!IsPostBack)
                initalize();
            else
                if (Post("submit") == "提 交")
                    delete();
                else
                    add();
            
            Finish();
        }

        /// <summary>
        /// 删除选中的角色
        /// </summary>
        private void delete()
        {
            // Checked boxes that share the name ids post as one comma-joined string, such as
            // "3,7".
            string _ids = Post("ids");
            if (_ids == "")
            {
                Alert("未选择任何角色");
                return;
            }
            // The id list must pass IsNumberList before it is placed in the IN clause.
            if(!Text.IsNumberList(_ids))
            {
                Alert("错误的参数：操作角色ID类型不对。");
                return;
            }
            //为了清空缓存，获取roleid
            DataTable dt=conn.GetDataTable("select roleid  from " + Fetch.TablePrefix + "board_role where id in(" + Text.SqlEncode(_ids) + ")");

            //清空缓存
            for (int i = 0;i < dt.Rows.Count; i++)
            {
                // Example: ids "3,7" whose rows hold roleids 2 and 5 give two calls, for "2" and
                // "5", both with the current boardid.
                Galraria.bbs.Entity.User.DeleteUserLimitForBoardRole(int.Parse(Get("boardid")), dt.Rows[i]["roleid"].ToString());   //清空UserLimit缓存
            }

            // Runs only after the roleid lookup above, which needs the rows to still exist.
            conn.Execute("delete from " + Fetch.TablePrefix + "board_role where id in(" + Text.SqlEncode(_ids) + ")");
            Throw("删除成功。", null, "返回查看角色列表," + Fetch.CurrentUrl);
        }

        /// <summary>
        /// 添加选中的角色
        /// </summary>
        private void add()
        {
            // An empty post means only the empty first item was chosen, or nothing at all.
            if (Post("rolelist") == "")
            {
                Alert("未选择任何角色");
                return;
            }

            //添加列表
            string[] _roleIds = Post("rolelist").Split(',');
            int _count;
            DataTable dtStrategy;

            //循环添加
            foreach (string roleid in _roleIds)
            {
                // Groups already attached to this board are skipped, so repeating an add creates
                // no duplicate rows.
                _count = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "board_role where roleid=" + int.Parse(roleid) + " and boardid=" + int.Parse(Get("boardid")));
                if (_count <= 0)
                {
                    // The new row starts with a copy of the group's pop and exp strategy strings.
                    // A group id with no usergroups row leaves this table empty, and Rows[0]
                    // throws.
                    dtStrategy = conn.GetDataTable("select top 1 pop_strategy,exp_strategy from " + Fetch.TablePrefix + "usergroups where id=" + int.Parse(roleid));
                    conn.Execute("insert into " + Fetch.TablePrefix + "board_role(pop_strategy, exp_strategy, boardid, roleid)" +
                        "values('" + SqlEncode(dtStrategy.Rows[0]["pop_strategy"].ToString()) + "', '" + SqlEncode(dtStrategy.Rows[0]["exp_strategy"].ToString()) + "', " + int.Parse(Get("boardid", CheckGetEnum.Safety)) + ", " + int.Parse(roleid) + ")");
                }
            }

            // The cache entry is removed and all user limits are rebuilt once, after the loop, not
            // once per role.
            Caching.Remove("boardrolelist");
            Galraria.bbs.Entity.User.CreateAllUserLimit();
            Throw("添加成功！", null, "返回查看角色列表," + Fetch.CurrentUrl);
        }

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent also attaches MemberRoll to ItemCreated, which fires for each
		/// repeater item during DataBind.
		/// </summary>
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
            this.memberrolelist.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.MemberRoll);
		}
		#endregion
	}
}
