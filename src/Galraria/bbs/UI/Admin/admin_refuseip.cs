/*
 * Admin page for blocked IP ranges in the refuseip table, where each range is stored as start and
 * end numbers plus a denyrange flag of 0 or 1. A first visit can delete a range given by
 * ?rangeid=, prefills the form from ?ip= and binds the range lists for both flag values to two
 * repeaters. A postback validates the typed range, skips ranges already covered by an existing row
 * with the same flag, and inserts the rest. Ip2Int and Int2Ip convert between dotted text and the
 * stored numbers.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.Security;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Configuration;
using System.Web.UI;
using Galraria;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Model;
using Galraria.Web;

using Galraria.Controls;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
    public class admin_refuseip : Galraria.bbs.Kernel.AdminMain
    {
        protected System.Web.UI.WebControls.Repeater loglist;
        protected System.Web.UI.WebControls.Repeater reglist;
        protected System.Web.UI.WebControls.TextBox startip;
        protected System.Web.UI.WebControls.TextBox endip;
        protected System.Web.UI.WebControls.DropDownList DenyRange;
 
        private long Ip2Int(string ip)
        {
            string[] ipArr;
            ipArr = ip.Split('.');
            long p = 0;
            p = (long.Parse(ipArr[0]) * 256 * 256 * 256);
            p = p + (int.Parse(ipArr[1]) * 256 * 256);
            p = p + (int.Parse(ipArr[2]) * 256);
            p = p + (int.Parse(ipArr[3]));
            return p;
        }

        /// <summary>
        /// Reverses Ip2Int by dividing by 256^3, 256^2 and 256 and keeping the remainders:
        /// 3232235786 gives 192, then 11010314 / 65536 = 168, then 266 / 256 = 1, then 10, so
        /// 192.168.1.10.
        /// </summary>
        private string Int2Ip(long numeric)
        {
            string ip = string.Empty;
            long tnumeric = numeric;
            ip = ip + (numeric / (256 * 256 * 256)) + ".";
            tnumeric = tnumeric % (256*256*256);
            ip = ip + (tnumeric / (256 * 256)) + ".";
            tnumeric = tnumeric % (256*256);
            ip = ip + (tnumeric / (256)) + ".";
            tnumeric = tnumeric  % (256);
            ip = ip + (tnumeric);
            return ip;
        }

        private void LogRoll(Object sender, RepeaterItemEventArgs e)
        {
            DataRowView rowv = (DataRowView)GetDataRowViewFromRepeaterItemEventArgs(e);
            if (rowv == null)
                return;

            Span lcategoryname = (Span)e.Item.FindControl("logiprange");
            Anchor lremove = (Anchor)e.Item.FindControl("logremove");

            lcategoryname.Text = Int2Ip(Convert.ToInt64(rowv["startip"]));
            lcategoryname.Text += "&nbsp; — &nbsp;";
            lcategoryname.Text += Int2Ip(Convert.ToInt64(rowv["endip"]));
            // Both lists link back to this page with rangeid, so a delete from either list goes
            // through the same step in GetData.
            lremove.Href = "admin_refuseip.aspx?rangeid=" + rowv["id"];
        }

        private void RegRoll(Object sender, RepeaterItemEventArgs e)
        {
            DataRowView rowv = (DataRowView)GetDataRowViewFromRepeaterItemEventArgs(e);
            if (rowv == null)
                return;

            Span lcategoryname = (Span)e.Item.FindControl("regiprange");
            Anchor lremove = (Anchor)e.Item.FindControl("regremove");

            lcategoryname.Text = Int2Ip(Convert.ToInt64(rowv["startip"]));
            lcategoryname.Text += "&nbsp; — &nbsp;";
            lcategoryname.Text += Int2Ip(Convert.ToInt64(rowv["endip"]));
            lremove.Href = "admin_refuseip.aspx?rangeid=" + rowv["id"];
        }

        private void GetData()
        {
            string rangeid = Get("rangeid");
            if (IsNumeric(rangeid))
            {
                // rangeid is parsed as an int before it is placed in the SQL, and the delete runs
                // before the lists are read so they no longer show the removed range.
                conn.Execute("delete from " + Fetch.TablePrefix + "refuseip where id=" + int.Parse(rangeid));
            }
            string vCIp = string.Empty;
            string vCIpC =Get("ip");
            try
            {
                vCIp = vCIpC.Substring(0, vCIpC.LastIndexOf(".")+1);
            }
            catch
            {
                // Any exception while slicing is treated like a value with no dot.
                vCIp = string.Empty;
            }
            if (vCIp == string.Empty)
            {
                // With no dot, LastIndexOf returns -1, the slice is empty and both boxes receive
                // the raw ip value.
                startip.Text = endip.Text = vCIpC;
            }
            else
            {
                startip.Text = vCIp + "0";
                endip.Text = vCIp + "255";
            }

            string SqlString = string.Empty;
            // denyrange 0 feeds loglist and denyrange 1 feeds reglist.
            SqlString = "select  id, startip, endip from " + Fetch.TablePrefix + "refuseip where denyrange=0";
            loglist.DataSource = conn.GetDataTable(SqlString);
            loglist.DataBind();

            SqlString = "select  id, startip, endip from " + Fetch.TablePrefix + "refuseip where denyrange=1";
            reglist.DataSource = conn.GetDataTable(SqlString);
            reglist.DataBind();
        }

        private void Save()
        {
            if (!RegExp.IsIp(startip.Text))
                Alert("请正确填写起始IP");
            if (!RegExp.IsIp(endip.Text))
                Alert("请正确填写结束IP");
            long startip_num = Ip2Int(startip.Text);
            long endip_num = Ip2Int(endip.Text);
            // The selected value of DenyRange decides which list the new range joins.
            int denyrange_num=int.Parse(DenyRange.SelectedValue);
            if (startip_num > endip_num)
            {
                Alert("起始IP比结束IP还大，请检查后再重新提交");
            }
            
            string SqlString;
            //检查ip范围是否在refuseip表中已有现成记录范围里
            if (denyrange_num == 0)
            {
                SqlString = "select count(*) from " + Fetch.TablePrefix + "refuseip where startip<=" + startip_num + " and endip>=" + endip_num + " and denyrange=0";
                if ((int)conn.GetScalar(SqlString) != 0)
                {
                    Alert("你要添加的IP范围被[登陆限制]的IP中某条记录所包含，不需要再添加");
                }
            }
            else
            {
                SqlString = "select count(*) from " + Fetch.TablePrefix + "refuseip where startip<=" + startip_num + " and endip>=" + endip_num + " and denyrange=1";
                if ((int)conn.GetScalar(SqlString) != 0)
                {
                    Alert("你要添加的IP范围被[注册限制]的IP中某条记录所包含，不需要再添加");
                }
            }

            //保存数据
            conn.Execute("insert into " + Fetch.TablePrefix + "refuseip (startip, endip,denyrange) values (" + startip_num + "," + endip_num +  "," + denyrange_num + ")");
            Throw("已成功添加新IP段", null, "返回查看,admin_refuseip.aspx", "admin_refuseip.aspx");
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // A first visit lists the ranges and prefills the form; a postback saves.
            if (!IsPostBack)
            {
                GetData();
            }
            else
            {
                Save();
            }
            Finish();

        }

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent hooks up Page_Load and one ItemCreated handler per repeater.
        /// </summary>
        override protected void OnInit(EventArgs e)
        {
            //
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            // 
            InitializeComponent();
            base.OnInit(e);
        }

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.Load += new System.EventHandler(this.Page_Load);
            loglist.ItemCreated += new RepeaterItemEventHandler(LogRoll);
            reglist.ItemCreated += new RepeaterItemEventHandler(RegRoll);
        }
        #endregion
    }
}
