/*
 * Admin page that edits a small settings record of text fields, links and an uploaded picture
 * path, stored as a binary-serialized quan_items object in a cache file. Page_Load acts only when
 * the query value modle is 9. It loads the record from quan_main.mQuanSaveFile, or starts an empty
 * one if the file is absent. On a form post carrying sub_module9, it replaces the picture if one
 * was uploaded, copies the text fields from the form and writes the record back through
 * initcacheQuan. While reading, QuanItemsBinder limits deserialization to quan_items.
 */
using System;
using System.Data.SqlClient;
using System.Web;
using System.Web.SessionState;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs;
using Galraria.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using System.Reflection;


namespace Galraria.bbs.UI.Forum
{
    public class quan_admin_index : Galraria.bbs.Kernel.AdminMain
	{
        /// <summary>
        /// Holds the record loaded in Page_Load; it stays null unless modle is 9.
        /// </summary>
        public quan_items quan_items_obj;

		#region Web 窗体设计器生成的代码
		protected override void OnInit(EventArgs e)
		{
			this.Load += new System.EventHandler(this.Page_Load);
			base.OnInit(e);
		}
		#endregion
        protected string Msg = "";

        public quan_admin_index()
        {
        }

         void Page_Load(object sender, System.EventArgs e)
        {
            string tmp_modle = Fetch.Get("modle");

            if ("9" == tmp_modle)
            {
                #region _drvFile
                if (File.Exists(quan_main.mQuanSaveFile))
                {
                    Stream _cfgFile; IFormatter _cfgFormat;
                    _cfgFormat = new BinaryFormatter();
                    // The binder rejects every type except quan_items while the file is read.
                    _cfgFormat.Binder = new QuanItemsBinder();
                    using (_cfgFile = new FileStream(quan_main.mQuanSaveFile, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        quan_items_obj = (quan_items)_cfgFormat.Deserialize(_cfgFile);
                    };
                }
                else
                {
                    quan_items_obj = new quan_items();
                }
                // uppic_1 is turned into an empty string when null, so the Length check on the old
                // picture below never sees null.
                quan_items_obj.uppic_1 = quan_items_obj.uppic_1 == null ? "" : quan_items_obj.uppic_1;

                if (Request.Form["sub_module9"] != null)
                {
                    string attachsavepath = "";
                    System.Web.HttpPostedFile objFile = Request.Files["uppic_1"];
                    if (objFile != null && objFile.ContentLength > 0)
                    {
                        attachsavepath = UtilityHandler.CreateAttachFolder();
                        if (attachsavepath == string.Empty)
                        {
                            UtilityHandler.UserAlert("创建文件夹失败，请到后台将论坛设置中AttachSaveAt选用“固定位置”");
                        }
                        int _dot = objFile.FileName.LastIndexOf(".");
                        // The extension is taken from the last dot and lower-cased; a file name
                        // without a dot yields an empty string, which fails the check below.
                        string _tn = _dot >= 0 ? objFile.FileName.Substring(_dot).ToLower() : "";
                        if (_tn != ".gif" && _tn != ".jpg" && _tn != ".jpng" && _tn != ".bmp")
                        {
                            UtilityHandler.UserAlert("错误的参数：图片格式不对，只能上传 .gif , .jpg, .jpng, .bmp 类型的图片。");
                        }
                        // The stored path is the folder, the user id, a random number from 100000
                        // to 899999, and the extension, e.g. folder + 42 + 523118 + .jpg.
                        attachsavepath = attachsavepath + user.UserID + new Random().Next(100000, 900000).ToString() + _tn;
                        objFile.SaveAs(Fetch.MapPath(Galraria.Utils.Config.uploadfiles + attachsavepath));

                        // The previous picture is deleted only when its stored path is longer than
                        // 3 characters and the file exists; errors while deleting are ignored.
                        if (quan_items_obj.uppic_1.Length > 3 && File.Exists(Fetch.MapPath(Galraria.Utils.Config.uploadfiles + quan_items_obj.uppic_1)))
                        {
                            try { File.Delete(Fetch.MapPath(Galraria.Utils.Config.uploadfiles + quan_items_obj.uppic_1)); }
                            catch { }
                        }

                        #region 写入配置文件
                        quan_items_obj.uppic_1 = attachsavepath;
                        #endregion
                    }
                    // The text fields are taken from the form on every save, even when no picture
                    // is uploaded.
                    quan_items_obj.desc_top1 = Request.Form["desc_top1"];
                    quan_items_obj.links_2 = Request.Form["links_2"];
                    quan_items_obj.links_3 = Request.Form["links_3"];
                    quan_items_obj.uppic_1_link = Request.Form["uppic_1_link"];

                    initcacheQuan(quan_items_obj);
                }
                #endregion
            }
        }
        /// <summary>
        /// 功能:缓存club配置
        /// </summary>
        public void initcacheQuan(quan_items quan_items_obj)
        {
            try
            {
                IFormatter _cfgFormat;
                _cfgFormat = new BinaryFormatter();
                // FileMode.Create truncates any existing file, so the whole record is rewritten;
                // any error is swallowed and the caller gets no signal.
                using (Stream _cfgFile = new FileStream(quan_main.mQuanSaveFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    _cfgFile.Seek(0, SeekOrigin.Begin);

                    _cfgFormat.Serialize(_cfgFile, quan_items_obj);
                }
            }
            catch { }
        }

        private sealed class QuanItemsBinder : SerializationBinder
        {
            /// <summary>
            /// Only the full name of quan_items is matched, whatever the assembly name; any other
            /// type throws SerializationException and stops deserialization.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if (typeName == typeof(quan_items).FullName)
                {
                    return typeof(quan_items);
                }
                throw new SerializationException("不允许的类型：" + typeName);
            }
        }
	}

    //文件
    public class quan_main
    {
        /// <summary>
        /// Resolved through MapPath from a relative path once, when quan_main is first used.
        /// </summary>
        public static string mQuanSaveFile = Galraria.Utils.Fetch.MapPath("files\\localfiles\\hd_admin_quan.cache");

        public quan_main()
        {
        }
    }

    /// <summary>
    /// BinaryFormatter stores these fields by name, so renaming or removing one affects reading
    /// existing cache files.
    /// </summary>
    [Serializable]
    public class quan_items
    {
        //快捷导航栏
       public string desc_top1;
        public string links_2;
        public string links_3;

        //上传图片
        public string uppic_1;
        public string uppic_1_link;

        public quan_items()
        {
        }
    }
}
