/*
 * Admin page that lists every category in ascending sortid order, each row showing a text box
 * holding the category's current sortid. On postback it writes each numeric box value back as that
 * category's sortid, rebuilds the board structure cache and reports how many boxes were left
 * unchanged. Page_Load saves first and then rebinds, so the redisplayed list already reflects the
 * new order. Roll and SavePost share _namePrefix: Roll names each box with it, and SavePost strips
 * it to recover the category id.
 */
using System;
using System.Data;
using System.Web.UI.WebControls;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Controls;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
    public class admin_category_sort : AdminMain
    {
        /// <summary>
        /// A form key such as "_CategoryItem_12" maps to category id 12.
        /// </summary>
        private string _namePrefix;

        public admin_category_sort()
        {
            _namePrefix = "_CategoryItem_";
        }

        protected Repeater list;
        protected Span result;

        private void SavePost()
        {
            // Counts boxes with non-numeric values; those categories keep their old sortid.
            int j = 0;
            foreach (string i in Request.Form.AllKeys)
            {
                // Only form keys whose remainder after the prefix is numeric are treated as
                // category boxes; other posted fields are ignored.
                if (i.IndexOf(_namePrefix) != -1 && IsNumeric(i.Remove(0, _namePrefix.Length)))
                {
                    if (IsNumeric(Post(i)))
                    {
                        int id = int.Parse(i.Remove(0, _namePrefix.Length));
                        conn.Execute("update " + Fetch.TablePrefix + "category set sortid=" + Utils.Text.SqlEncode(Post(i)) + " where id=" + id);
                    }
                    else
                    {
                        j++;
                    }
                }
            }
            // The cache is rebuilt even when no sortid changed.
            UtilityHandler.RewriteBoardStructureCacheFile(conn);
            if (j != 0)
            {
                result.Text = "保存成功，分类已按新规则排序，有" + j + "个分类排序号未被修改，因为不是数字。";
            }
            else
            {
                result.Text = "保存成功，分类已按新规则排序。";
            }
        }

        private void Roll(object sender, RepeaterItemEventArgs e)
        {
            DataRowView d = GetDataRowViewFromRepeaterItemEventArgs(e);
            // Repeater items without a data row are skipped.
            if (d == null)
            {
                return;
            }
            Span nameSpan = (Span) e.Item.FindControl("name");
            Span sortid = (Span) e.Item.FindControl("sortid");

            nameSpan.Text = TextEncode(d["categoryname"]);
            // The box name and id are built from the prefix plus the category id, so SavePost can
            // map a posted value back to its row.
            sortid.Text = "<input type='text' maxlength='3' size='4' name='" + _namePrefix + d["id"] + "' id='" + _namePrefix + d["id"] + "' value='" + d["sortid"] + "' />";
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Saving happens before the select, so the rebound list shows the updated order.
            if (IsPostBack)
            {
                SavePost();
            }
            string t = "select categoryname, id, sortid from " + Fetch.TablePrefix + "category order by sortid asc";
            list.DataSource = conn.GetDataTable(t);
            list.DataBind();
            Finish();
        }

        #region 通用事件方法
		
        override protected void OnInit(System.EventArgs e)
        {
            InitializeComponent();
            base.OnInit(e);
        }
			
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(Page_Load);
            list.ItemCreated += new RepeaterItemEventHandler(Roll);

        }		
		#endregion

    }
}
