/*
 * Admin page for the list of signed-post pictures, where each record pairs a title with an
 * uploaded picture path in the postsigned table. Page_Load reads the action query value and the
 * SubSigned form field to choose between creating a record, saving an edit or loading a record for
 * editing. After that it always runs the checkbox delete and rebinds the repeater, whose
 * ItemCreated handler Roll fills each row. SaveData and SaveEdit share the same upload steps: they
 * check the file, store it under Config.uploadfiles and pass the relative path to a parameterised
 * INSERT or UPDATE. The shared post field carries the title and picture for the edit form.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Galraria;
using Galraria.Data;
using Galraria.Utils;
using Galraria.Controls;
using Galraria.Web;
using Galraria.Model;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Admin
{
    public class admin_postsigned : Galraria.bbs.Kernel.AdminMain
    {
        /// <summary>
        /// Cache for action; null means the query string has not been read yet in this request.
        /// </summary>
        private string _action=null;

        public  string action
        {
            get
            {
                // A missing action parameter becomes an empty string, so the comparisons in
                // Page_Load never meet null.
                if (_action == null) _action = (Request.QueryString["action"] == null ? "" : Request.QueryString["action"].ToString());
                return _action;
            }
        }

        protected System.Web.UI.WebControls.Repeater list;

        /// <summary>
        /// Plain holder for one record's title and picture path, filled by GetEditData for the edit
        /// form and by the save methods before validation.
        /// </summary>
        public class postsigned
        {
            private string _title;
            public string Title
            {
                get { return _title; }
                set { _title = value; }
            }
            private string _pic;
            public string Pic
            {
                get { return _pic; }
                set { _pic = value; }
            }
        }

        /// <summary>
        /// Stays null unless an edit load or a save has run in this request; it is public so it can
        /// be read from outside the class.
        /// </summary>
        public  postsigned post;

        private void Page_Load(object sender, System.EventArgs e)
        {
            // A new record is saved only when the form was submitted with SubSigned; action=new
            // without it just shows the list.
            if (action == "new" && Request.Form["SubSigned"] != null)
                SaveData();
            else if (action == "edit")
            {
                // For edit, a submit saves the changes and a plain visit loads the record so the
                // form can be prefilled.
                if (Request.Form["SubSigned"] != null)
                    SaveEdit();
                else
                    GetEditData();
            }
            // Runs on every request after the branch above; it acts only when the posted delete
            // field is a number list, so ordinary visits pass through it.
            DeleteItem();
            GetDataList();
        }

        private void DeleteItem()
        {
            // The delete field collects the values of every checked checkbox rendered by Roll, one
            // record id each, for example 3,7.
            string delList = Post("delete");
            // Only a comma-separated list of numbers is put into the IN clause; anything else,
            // including an empty field, leaves the table untouched.
            if (!Utils.Text.IsNumberList(delList))
                return;
            conn.Execute(" delete from " + Fetch.TablePrefix + "postsigned where id in(" + delList + ")");
            Throw("删除成功。", null, "返回管理列表,admin_postsigned.aspx");
        }

        private void GetEditData()
        {
            // The id is read as numeric before it is placed in the query text.
            string id = Get("id", Galraria.Utils.CheckGetEnum.Numeric);
            DataTable dt = conn.GetDataTable("select * from " + Fetch.TablePrefix + "postsigned where id=" + id.ToString());
            // An id with no matching row raises the not-found message with a link back to the list
            // page.
            if (dt.Rows.Count <= 0)
            {
                Throw("没有找到要修改的记录。", null, "返回管理列表,admin_postsigned.aspx");
            }
            post = new postsigned();
            post.Title = dt.Rows[0]["title"].ToString();
            post.Pic = dt.Rows[0]["pic"].ToString();
        }

        private void SaveEdit()
        {
            System.Web.HttpPostedFile Pic_File = Request.Files["pic_up"];
            post = new postsigned();
            post.Title = Post("title");
            // Starts from the picture already stored for this id, so an edit without a new upload
            // keeps the old picture.
            post.Pic = conn.GetScalar("select pic from " + Fetch.TablePrefix + "postsigned where id=" + Get("id", Galraria.Utils.CheckGetEnum.Numeric)).ToString();
            string PicUrl = "";

            // A file counts as uploaded only when its size exceeds one byte; an empty file input
            // is treated as no upload.
            if (Pic_File != null && Pic_File.ContentLength > 1)
            {
                PicUrl = Galraria.bbs.Handlers.UtilityHandler.CreateAttachFolder();
                if (PicUrl == string.Empty)
                {
                    Throw("创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”", null, "返回管理列表,admin_postsigned.aspx");
                }

                // 256000 bytes is the upper limit; a file of exactly 256000 bytes still passes.
                if (Pic_File.ContentLength > 256000)
                {
                    Throw("错误的参数：圈子图标不能大于 250 K 。", null, "返回管理列表,admin_postsigned.aspx");
                }

                // The extension is taken from the last dot and lowercased, so photo.JPG yields
                // .jpg and passes the check below.
                string fileExt = Pic_File.FileName.Substring(Pic_File.FileName.LastIndexOf(".")).ToLower();
                if (fileExt != ".gif" && fileExt != ".jpg" && fileExt != ".jpng" && fileExt != ".bmp")
                {
                    Throw("错误的参数：图片格式不对，只能上传 .gif , .jpg, .jpng, .bmp 类型的图片。", null, "返回管理列表,admin_postsigned.aspx");
                }

                // The stored path is the folder prefix, then the user id, then a random number
                // from 100000 to 899999, then the extension; with prefix x/, user 7 and random
                // 123456, a .gif becomes x/7123456.gif.
                PicUrl = PicUrl + user.UserID + (new Random()).Next(100000, 900000) + fileExt;
                // Saves under the physical folder of Config.uploadfiles; only the part after that
                // folder goes into the database.
                Pic_File.SaveAs(Fetch.MapPath(Config.uploadfiles + PicUrl));
            }

            // Replaces the stored picture only when a new path was built; an empty PicUrl keeps
            // the value read above.
            post.Pic = PicUrl.Length > 1 ? PicUrl : post.Pic;

            // Both title and picture are required; for an edit, the old picture satisfies this.
            if (post.Title == "" || post.Pic == "")
            {
                Throw("请输入标题和鉴定标图。", null, "返回管理列表,admin_postsigned.aspx");
            }

            IDbDataParameter param_Title = conn.CreateParameter();
            param_Title.ParameterName = "@title";
            param_Title.DbType = System.Data.DbType.String;
            param_Title.Value = post.Title;

            IDbDataParameter param_Pic = conn.CreateParameter();
            param_Pic.ParameterName = "@pic";
            param_Pic.DbType = System.Data.DbType.String;
            param_Pic.Value = post.Pic;

            IDbDataParameter param_Id = conn.CreateParameter();
            param_Id.ParameterName = "@id";
            param_Id.DbType = System.Data.DbType.Int32;
            // The id comes from the query string, not the form, so the edit URL must keep its id
            // parameter on submit.
            param_Id.Value = Get("id", Galraria.Utils.CheckGetEnum.Numeric);

            // Title, picture and id are bound as parameters, so the posted title is never spliced
            // into the SQL text.
            conn.Execute("UPDATE " + Fetch.TablePrefix + "postsigned SET title=@title, pic=@pic where id=@id", param_Title, param_Pic, param_Id);

            Throw("修改完成。", null, "返回管理列表,admin_postsigned.aspx");
        }

        private void SaveData()
        {
            System.Web.HttpPostedFile Pic_File = Request.Files["pic_up"];
            post = new postsigned();
            post.Title = Post("title");
            string PicUrl="";

            if (Pic_File != null && Pic_File.ContentLength > 1)
            {
                PicUrl = Galraria.bbs.Handlers.UtilityHandler.CreateAttachFolder();
                if (PicUrl == string.Empty)
                {
                    Throw("创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”", null, "返回管理列表,admin_postsigned.aspx");
                }

                if (Pic_File.ContentLength > 256000)
                {
                    Throw("错误的参数：圈子图标不能大于 250 K 。", null, "返回管理列表,admin_postsigned.aspx");
                }

                string fileExt = Pic_File.FileName.Substring(Pic_File.FileName.LastIndexOf(".")).ToLower();
                if (fileExt != ".gif" && fileExt != ".jpg" && fileExt != ".jpng" && fileExt != ".bmp")
                {
                    Throw("错误的参数：图片格式不对，只能上传 .gif , .jpg, .jpng, .bmp 类型的图片。", null, "返回管理列表,admin_postsigned.aspx");
                }

                PicUrl = PicUrl + user.UserID + (new Random()).Next(100000, 900000) + fileExt;
                Pic_File.SaveAs(Fetch.MapPath(Config.uploadfiles + PicUrl));
            }

            // Unlike SaveEdit, there is no earlier picture to fall back to, so creating a record
            // requires an upload.
            post.Pic = PicUrl;

            if (post.Title == "" || post.Pic == "")
            {
                Throw("请输入标题和鉴定标图。", null, "返回管理列表,admin_postsigned.aspx");
            }

            IDbDataParameter param_Title = conn.CreateParameter();
            param_Title.ParameterName = "@title";
            param_Title.DbType = System.Data.DbType.String;
            param_Title.Value = post.Title;

            IDbDataParameter param_Pic = conn.CreateParameter();
            param_Pic.ParameterName = "@pic";
            param_Pic.DbType = System.Data.DbType.String;
            param_Pic.Value = post.Pic;

            // Uses the same parameter binding as the update; the id column is not supplied here.
            conn.Execute("INSERT INTO " + Fetch.TablePrefix + "postsigned(title, pic)values(@title,@pic)", param_Title, param_Pic);

            Throw("创建成功。", null, "返回管理列表,admin_postsigned.aspx");
        }

        private void GetDataList()
        {
            // usecount counts topics whose signedpic equals this record's pic, ignoring empty or
            // null values; rows come newest id first.
            list.DataSource = conn.GetDataTable("select a.*,(select count(*) from " + Fetch.TablePrefix + "topic as b where b.signedpic=a.pic and (b.signedpic <> '' and b.signedpic is not null) ) as usecount  from " + Fetch.TablePrefix + "postsigned as a order by a.id desc");
            list.DataBind();
        }

        private void Roll(Object sender, RepeaterItemEventArgs e)
        {
            // Returns early when the item has no data row, so only bound rows are filled.
            DataRowView rowv = (DataRowView)GetDataRowViewFromRepeaterItemEventArgs(e);
            if (rowv == null)
                return;

            Anchor title = e.Item.FindControl("title") as Anchor;
            Span delete = e.Item.FindControl("delete") as Span;
            Span id = e.Item.FindControl("id") as Span;
            Span pic = e.Item.FindControl("pic") as Span;
            Span usecount = e.Item.FindControl("usecount") as Span;


            id.Text = rowv["id"].ToString();
            // The checkbox value is the record id, which feeds the delete field that DeleteItem
            // reads; the hidden ads_name_ field carries the HTML-encoded title alongside it.
            delete.Text = "<input type='checkbox' name='delete' value='" + rowv["id"].ToString() + "' class='smallbox'/>" + "<input type=\"hidden\" name=\"ads_name_" + rowv["id"] + "\" value=\"" + Server.HtmlEncode(rowv["title"].ToString()) + "\" />";
            title.Text = Server.HtmlEncode(rowv["title"].ToString());
            // The title link reopens this page in edit mode for the row's id, which GetEditData
            // and SaveEdit both read.
            title.Href = "admin_postsigned.aspx?action=edit&id=" + rowv["id"].ToString();
            // Paths are prefixed with ../ and Config.uploadfiles, so the stored relative path
            // resolves from one folder above this page; the image is shown as a 15x15 thumbnail
            // linked to the full file.
            pic.Text = "<a href=\"../" + Config.uploadfiles + rowv["pic"].ToString() + "\" target=\"_blank\"><img width=15 height=15 border=0 src=\"../" + Config.uploadfiles + rowv["pic"].ToString() + " \"></a>";
            usecount.Text = rowv["usecount"].ToString();
		}

        #region Web 窗体设计器生成的代码
        /// <summary>
        /// InitializeComponent wires up Page_Load and Roll before the base Init runs, so both
        /// handlers are attached before Load and data binding.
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

            list.ItemCreated += new RepeaterItemEventHandler(Roll);
        }
        #endregion
    }
}
