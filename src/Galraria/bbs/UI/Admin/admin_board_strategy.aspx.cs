/*
 * Edits the strategy string stored on one board_role row, chosen by the roleid query value. A
 * first visit reads the row, wraps it in a Strategy and fills one form control per
 * BoardStrategyEnum member. A postback reads the same names back from Request.Form, builds a new
 * Strategy and writes its string form to the row. Enum member names serve as control IDs and form
 * field names, so the enum and the page controls must match one for one. Slot i in the Strategy is
 * the member whose numeric value is i.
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
	///		admin_board_strategy 的摘要说明。
	/// </summary>
	public class admin_board_strategy : AdminMain
	{
        public HtmlForm form;
        protected Anchor returnRoleList;


        private void Page_Load(object sender, System.EventArgs e)
        {
            // Form values exist only on a postback, so this test decides between loading and
            // saving.
            if (!IsPostBack)
                GetData();
            else
                SavePost();

            Finish();
        }

        /// <summary>
        /// 保存修改
        /// </summary>
        private void SavePost()
        {
            // Sized to StrategyLength.BoardStrategy so each enum value from 0 to that count minus
            // one has a slot.
            Strategy strategy = new Strategy(StrategyLength.BoardStrategy); //用来保存页面数据
            //遍历枚举，找到每个设置项，然后保存
            for (int i = 0; i < StrategyLength.BoardStrategy; i++)
            {
                BoardStrategyEnum enumItem = (BoardStrategyEnum)i;
                // Request.Form returns null for a field that was not posted, and that null is what
                // goes into the slot.
                strategy[i] = Request.Form[enumItem.ToString()];
            }
            // roleid is parsed as int before the update, so a non-numeric value throws and nothing
            // is written. The strategy text goes through SqlEncode before being quoted.
            conn.Execute("update " + Fetch.TablePrefix + "board_role set strategy='" + SqlEncode(strategy.ToString()) + "' where id=" + int.Parse(Get("roleid", CheckGetEnum.Safety)));
            Throw("保存修改成功。", null, "返回查看," + Fetch.CurrentUrl);
        }

        /// <summary>
        /// 页面初始化
        /// </summary>
        private void GetData()
        {
            IDataReader dataReader = conn.GetReader("select strategy from " + Fetch.TablePrefix + "board_role where id=" + int.Parse(Get("roleid", CheckGetEnum.Safety)));
            // If no row matches roleid, every control keeps its markup default and the return link
            // is not set.
            if (!dataReader.Read())
            {
                dataReader.Close();
                return;
            }

            Strategy strategy = new Strategy(dataReader["strategy"].ToString()); //从数据库获得策略
            dataReader.Close();

            //遍历枚举，找到每个设置项，然后初始化它
            for (int i = 0; i < StrategyLength.BoardStrategy; i++)
            {
                BoardStrategyEnum enumItem = (BoardStrategyEnum)i;
                // Members whose names start with Allow are shown as radio lists and all others as
                // text boxes. A new enum member must follow this naming to get the right control
                // type.
                if (enumItem.ToString().StartsWith("Allow"))
                {
                    RadioButtonList rbl = form.FindControl(enumItem.ToString()) as RadioButtonList;
                    // If the stored value matches no item, FindByValue gives null and IndexOf
                    // gives -1, which leaves no radio button selected.
                    rbl.SelectedIndex = rbl.Items.IndexOf(rbl.Items.FindByValue(strategy[i]));
                }
                else
                {
                    TextBox tb = form.FindControl(enumItem.ToString()) as TextBox;
                    tb.Text = strategy[i];
                }
            }


            // The return link passes the boardid query value unchanged to that board's role list.
            returnRoleList.Href = "admin_boardrole_list.aspx?boardid=" + Get("boardid");
        }

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent attaches Page_Load before base.OnInit runs, so the handler is in
		/// place before Load fires.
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
		}
		#endregion
	}
}
