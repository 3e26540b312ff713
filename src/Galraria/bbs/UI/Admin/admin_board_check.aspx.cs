/*
 * An admin page that lists, creates, edits and deletes audit settings, which are rows of the
 * fsetting table with s_class 3 whose setting column holds an XML document. Every request first
 * runs SavePost, which deletes any checked settings that no board uses. A form submit then builds
 * the XML from the posted fields, inserts or updates the row, and writes the same XML to
 * checksetting_<id>.xml. Other requests copy the stored XML for the given Id into that file. They
 * then either bind the list through GetDataList and Roll or load cheBoar for editing. GetData
 * builds the user-group choices from a table cached in mGroupUsers.
 */
using System;
using System.Text;
using Galraria.Data;
using System.Data;
using Galraria.Web;
using Galraria;
using System.IO;

namespace Galraria.bbs.UI.Admin {
    public class admin_board_check : Galraria.bbs.Kernel.AdminMain {
        /// <summary>
        /// Page_Load treats an Id of -1 as a new setting, and any other value as the id of an
        /// existing fsetting row.
        /// </summary>
        protected Galraria.bbs.Entity.CheckBoard cheBoar = new Galraria.bbs.Entity.CheckBoard();

        protected System.Web.UI.WebControls.Repeater list;
        protected System.Web.UI.WebControls.DropDownList groupid;
        /// <summary>
        /// Filled by the first GetData call in a request; later calls reuse it instead of querying
        /// again.
        /// </summary>
        private DataTable mGroupUsers = null;
        public string _action = null;

        /// <summary>
        /// Read once from the "action" request value, with an empty value giving "list". Page_Load
        /// binds the repeater for "list" and loads cheBoar for any other value.
        /// </summary>
        public string action {
            get {

                if (_action == null) {
                    _action = (string.Empty == Get("action") ? "list" : Get("action"));
                }
                return _action;
            }
            set { _action = value; }
        }
        /// <summary>
        /// 0表示填充下拉框，其他值返回select的HTML
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public String GetData(int type) {
            // With type 0 this stays empty, because the items go straight into the groupid
            // control.
            string str = "";
            if (mGroupUsers == null) {
                // Ordered by id descending, so the newest groups come first in both the dropdown
                // and the HTML.
                mGroupUsers = conn.GetDataTable("select * from " + Galraria.Utils.Fetch.TablePrefix + "usergroups order by id desc");
            }
            if (type == 0) {
                for (int i = 0; i < mGroupUsers.Rows.Count; i++) {
                    // Each row adds rolename as the visible text and id as the value; the items
                    // already in the list are not cleared first.
                    groupid.Items.Add(new System.Web.UI.WebControls.ListItem(mGroupUsers.Rows[i]["rolename"].ToString(), mGroupUsers.Rows[i]["id"].ToString()));
                }
            } else {
                str = "<select name=\"groupid\" id=\"groupid\" style=\"width:25%\">";
                for (int i = 0; i < mGroupUsers.Rows.Count; i++) {
                    // A nonzero type is also matched as a group id, so GetData(5) marks the option
                    // whose id is "5" as selected.
                    str += "<option value=\"" + mGroupUsers.Rows[i]["id"].ToString() + "\" "
                        + (type.ToString() == mGroupUsers.Rows[i]["id"].ToString() ? "selected=\"selected\"" : "")
                        + ">" + mGroupUsers.Rows[i]["rolename"].ToString() + "</option>";
                }
                str += "</select>";
            }
            return str;
        }

        private void Page_Load(object sender, System.EventArgs e) {
            // int.Parse throws on a non-numeric Id, so the request fails before any other work.
            if (string.Empty != Get("Id"))
                cheBoar.Id = int.Parse(Get("Id"));
            // Runs before the submit branch, so a post carrying "delete" is handled on any
            // request.
            SavePost();
            if (Request.Form["Submit"] != null) {
                // Browsers do not post unchecked checkboxes, so a missing field is stored as "0".
                string visenable = Request.Form["visenable"] == null ? "0" : Request.Form["visenable"];
                string settings_name = Request.Form["settings_name"];
                string newtopic = Request.Form["newtopic"] == null ? "0" : Request.Form["newtopic"];
                string newreply = Request.Form["newreply"] == null ? "0" : Request.Form["newreply"];
                string reedit = Request.Form["reedit"] == null ? "0" : Request.Form["reedit"];
                string view = Request.Form["view"] == null ? "0" : Request.Form["view"];

                string link_audit = Request.Form["link_audit"] == null ? "0" : Request.Form["link_audit"];
                string flash_audit = Request.Form["flash_audit"] == null ? "0" : Request.Form["flash_audit"];
                string media_audit = Request.Form["media_audit"] == null ? "0" : Request.Form["media_audit"];
                string realplayer_audit = Request.Form["realplayer_audit"] == null ? "0" : Request.Form["realplayer_audit"];

                string sensitive_character_list = Request.Form["sensitive_character_list"] == null ? "0" : Request.Form["sensitive_character_list"];
                string exempt_user_list = Request.Form["exempt_user_list"] == null ? "0" : Request.Form["exempt_user_list"];
                string register_lessthan = Request.Form["register_lessthan"] == null ? "0" : Request.Form["register_lessthan"].ToString();
                string delete_morethan = Request.Form["delete_morethan"] == null ? "0" : Request.Form["delete_morethan"].ToString();
                // An empty text box is posted as "" rather than left out, so it also becomes "0".
                register_lessthan = (string.Empty == register_lessthan ? "0" : register_lessthan);
                delete_morethan = (string.Empty == delete_morethan ? "0" : delete_morethan);
                if (Request.Form["settings_name"] == null || string.Empty == Request.Form["settings_name"]) {
                    Throw("请输入审核名称。", null, "返回查看,admin_board_check.aspx?Id=" + cheBoar.Id + "&action=list", "admin_board_check.aspx?Id=" + cheBoar.Id + "&action=list", false);
                }

                // The declaration names gb2312 to match the encoding the file is written with
                // further down.
                string str = "<?xml version=\"1.0\" encoding=\"gb2312\" ?>\r\n";
                str += "<settings>\r\n";

                str += "<visenable>";
                str += visenable.ToString();
                str += "</visenable>\r\n";

                str += "<settings_name>";
                // Only the XML copy is lowercased; the type and description columns keep the name
                // as typed.
                str += settings_name.ToLower();
                str += "</settings_name>\r\n";

                str += "<scope>\r\n";
                str += "<newtopic>";
                str += newtopic.ToString();
                str += "</newtopic>\r\n";

                str += "<newtopic>";
                str += newtopic.ToString();
                str += "</newtopic>\r\n";

                str += "<newreply>";
                str += newreply.ToString();
                str += "</newreply>\r\n";

                str += "<reedit>";
                str += reedit.ToString();
                str += "</reedit>\r\n";
                str += "</scope>\r\n";

                str += "<check_content_misc>\r\n";
                str += "<pic_audit>";
                // pic_audit takes its value from the form field named "view".
                str += view.ToString();
                str += "</pic_audit>\r\n";
                str += "<link_audit>";
                str += link_audit.ToString();
                str += "</link_audit>\r\n";
                str += "<flash_audit>";
                str += flash_audit.ToString();
                str += "</flash_audit>\r\n";
                str += "<media_audit>";
                str += media_audit.ToString();
                str += "</media_audit>\r\n";
                str += "<realplayer_audit>";
                str += realplayer_audit.ToString();
                str += "</realplayer_audit>\r\n";
                str += "</check_content_misc>\r\n";

                str += "<sensitive_character_list>";
                // The free-text lists go inside CDATA so that characters such as < and & need no
                // escaping.
                str += "<![CDATA[" + sensitive_character_list.ToString() + "]]>";
                str += "</sensitive_character_list>\r\n";
                str += "<exempt_user_list>";
                str += "<![CDATA[" + exempt_user_list.ToString() + "]]>";
                str += "</exempt_user_list>\r\n";
                str += "<filtertime><![CDATA[";
                string str2 = "";
                // Builds 24 comma-separated flags, where slot i is 1 when FilterWords(i) was
                // posted. With only slots 0 and 23 checked, the result is "1,0,…,0,1", with 24
                // values and 23 commas.
                for (int i = 0; i < 24; i++) {
                    // Adds a comma before every value except the first.
                    if ("" != str2) {
                        str2 += ",";
                    }
                    if (Request.Form["FilterWords(" + i.ToString() + ")"] != null) {
                        str2 += "1";
                    } else {
                        str2 += "0";
                    }
                }
                str += str2;
                str += "]]></filtertime>\r\n";
                str += "<checkaney>";
                // Only the presence of the field counts here; its posted value is ignored.
                str += Request.Form["checkaney"] == null ? "0" : "1";
                str += "</checkaney>\r\n";
                str += "<delete_morethan>";
                str += delete_morethan;
                str += "</delete_morethan>\r\n";

                str += "<register_lessthan>";
                str += register_lessthan;
                str += "</register_lessthan>\r\n";
                str += "</settings>\r\n";
                try {
                    // For a new setting the row is inserted first, and its id is then read back as
                    // the largest id in fsetting. The file name below uses that id.
                    if (-1 == cheBoar.Id) {
                        conn.Execute("insert into " + Utils.Fetch.TablePrefix + "fsetting(type,setting,description,s_class)values('" + Utils.Text.SqlEncode(settings_name) + "', '" + Utils.Text.SqlEncode(str) + "', '" + Utils.Text.SqlEncode(settings_name) + "', 3)");
                        cheBoar.Id = int.Parse(conn.GetScalar("select max(id) from " + Utils.Fetch.TablePrefix + "fsetting").ToString());
                    } else {
                        conn.Execute("update " + Utils.Fetch.TablePrefix + "fsetting set type='" + Utils.Text.SqlEncode(settings_name) + "',setting='" + Utils.Text.SqlEncode(str) + "',description='" + Utils.Text.SqlEncode(settings_name) + "' where id=" + cheBoar.Id);
                    }

                    // SavePost and the non-submit branch build the same checksetting_<id>.xml
                    // path, so each setting has one file.
                    string gfilename2 = Utils.Fetch.MapPath(Utils.Fetch.MapPath("files/localfiles/checksetting_" + cheBoar.Id + ".xml"));
                    if (File.Exists(gfilename2)) {
                        File.Delete(gfilename2);
                    }

                    using (StreamWriter sw = new StreamWriter(gfilename2, false, Encoding.GetEncoding("gb2312"))) {
                        sw.Write(str);
                    }
                } catch {
                    Throw("写入审核文件出错。", null, "返回查看,admin_board_check.aspx?Id=" + cheBoar.Id + "&action=list", "admin_board_check.aspx?Id=" + cheBoar.Id + "&action=list", false);
                }
                Throw("操作成功，请返回。", null, "返回查看,admin_board_check.aspx?Id=" + cheBoar.Id + "&action=list", "admin_board_check.aspx?Id=" + cheBoar.Id + "&action=list", false);
            } else {
                // On a non-submit request with an Id, the file is rewritten from the database copy
                // before the page is built.
                if (-1 != cheBoar.Id) {
                    object obj = conn.GetScalar("select setting from " + Utils.Fetch.TablePrefix + "fsetting where id=" + cheBoar.Id.ToString());
                    // A null result is taken to mean no such row. The method then returns without
                    // calling Finish.
                    if (null == obj) {
                        Throw("审核设置不存在。");
                        return;
                    }

                    string gfilename = Utils.Fetch.MapPath(Utils.Fetch.MapPath("files/localfiles/checksetting_" + cheBoar.Id + ".xml"));
                    if (File.Exists(gfilename)) {
                        File.Delete(gfilename);
                    }

                    using (StreamWriter sw = new StreamWriter(gfilename, false, Encoding.GetEncoding("gb2312"))) {
                        sw.Write(obj.ToString());
                    }
                }
                // "list" binds the table of settings; any other action loads the setting for
                // editing.
                if (action == "list") {
                    GetDataList();
                } else {
                    cheBoar.InitXlmData(0);
                }
                Finish();
            }
        }
        /// <summary>
        /// 删除选中的审核设置
        /// </summary>
        private void SavePost() {
            // The posted "delete" value is the comma-joined values of the checkboxes Roll renders,
            // one id per checked row.
            if (Post("delete") != string.Empty) {
                string toDelList = Post("delete");
                string[] arrayDelId = toDelList.Split(',');
                for (int i = 0; i < arrayDelId.Length; i++) {
                    if (string.Empty != arrayDelId[i].Trim()) {
                        // If any board still has audit_settings_id equal to this id, the delete is
                        // refused. int.Parse here throws on a non-numeric entry.
                        object obj = conn.GetScalar("select top 1 setting_id from " + Utils.Fetch.TablePrefix + "board where audit_settings_id=" + int.Parse(arrayDelId[i].Trim()));
                        if (null != obj) {
                            Throw("只能删除没有被使用中的审核设置方案", null, "返回版面方案管理列表," + Utils.Fetch.Referrer, null, false);
                        }
                        // The s_class=3 condition restricts the delete to audit-setting rows, even
                        // when the id belongs to another kind of fsetting row.
                        conn.Execute("delete from " + Utils.Fetch.TablePrefix + "fsetting where id=" + arrayDelId[i].Trim() + " AND s_class=3");
                        // The row's XML file is removed along with the row, so no file is left for
                        // a deleted setting.
                        string gfilename = Utils.Fetch.MapPath(Utils.Fetch.MapPath("files/localfiles/checksetting_" + arrayDelId[i].Trim() + ".xml"));
                        if (File.Exists(gfilename)) {
                            File.Delete(gfilename);
                        }
                    }
                }
                this.Throw("已经成功更新", null, "返回审核设置管理列表," + Utils.Fetch.Referrer, null, false);
            }
        }
        /// <summary>
        /// GetData
        /// </summary>
        private void GetDataList() {
            // Every audit-setting row is listed; nothing is paged or sorted here.
            this.list.DataSource = conn.GetDataTable("select * from " + Utils.Fetch.TablePrefix + "fsetting where s_class=3");
            this.list.DataBind();
        }
        /// <summary>
        ///  Roll
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Roll(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e) {
            // Items without a data row are skipped, because the controls below are filled only
            // from drv.
            DataRowView drv = base.GetDataRowViewFromRepeaterItemEventArgs(e);
            if (null == drv)
                return;

            Galraria.Controls.Anchor type = e.Item.FindControl("type") as Galraria.Controls.Anchor;
            Galraria.Controls.Span delete = e.Item.FindControl("delete") as Galraria.Controls.Span;
            Galraria.Controls.Span uid = e.Item.FindControl("uid") as Galraria.Controls.Span;
            Galraria.Controls.Anchor use = e.Item.FindControl("use") as Galraria.Controls.Anchor;
            uid.Text = drv["id"].ToString();

            // The checkbox value is the row id that SavePost reads back from "delete". The hidden
            // field carries the HTML-encoded name.
            delete.Text = "<input type='checkbox' name='delete' value='" + drv["id"].ToString() + "' class='smallbox'/><input type=\"hidden\" name=\"ads_name_" + drv["id"] + "\" value=\"" + Server.HtmlEncode(drv["type"].ToString()) + "\" />";
            type.Text = drv["type"].ToString();
            // The action=new link, together with this row's Id, makes Page_Load refresh the file
            // and call InitXlmData instead of binding the list.
            type.Href = "admin_board_check.aspx?Id=" + drv["id"].ToString() + "&amp;action=new";
            use.Text = "应用到版面";
            // Passes the setting id as aid to the board settings list.
            use.Href = "board_setting_list.aspx?aid=" + drv["id"].ToString();
        }
        override protected void OnInit(EventArgs e) {
            // Page_Load and Roll are attached before base.OnInit runs, so both handlers are in
            // place for this request.
            InitializeComponent();
            base.OnInit(e);
        }
        private void InitializeComponent() {
            base.Load += new System.EventHandler(Page_Load);
            this.list.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(Roll);
        }
    }
}
