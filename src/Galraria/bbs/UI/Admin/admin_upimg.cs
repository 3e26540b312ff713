/*
 * Admin page that receives an image upload and writes it to disk. Page_Load calls SaveFile when
 * the request carries any file. SaveFile checks the extension, resolves and checks the target
 * path, then writes the file. Ties writes a small HTML result page with a link back to the form
 * and ends the response.
 */
using System;
using Galraria.Utils;

namespace Galraria.bbs.UI.Admin
{
    /// <summary>
    /// admin_upimg 图片管理的摘要说明。
    /// </summary>
    public class admin_upimg : Kernel.AdminMain
    {
        #region 页面Load

        private void Page_Load(object sender, System.EventArgs e)
        {
            //分析是否要保存上传图片
            if (Request.Files.Count > 0) SaveFile();


        }

        protected void SaveFile()
        {
            string savepath = "";
            System.Web.HttpFileCollection uploadFiles = Request.Files;
            // Only the first uploaded file is handled.
            System.Web.HttpPostedFile postedFile = uploadFiles[0];
            string fullname, name, ex;
            fullname = postedFile.FileName;
            // Keeps the text after the last backslash, so a full client path such as
            // "C:\pics\a.JPG" becomes "a.JPG"; its lowercased extension ".jpg" passes the check
            // below.
            name = fullname.Substring(fullname.LastIndexOf("\\") + 1);
            ex = name.Substring(name.LastIndexOf(".")).ToLower();
            if (ex != ".jpg" && ex != ".gif") Throw("图片类型只能是.jpg或.gif");
            // A posted savepath overrides the default upload folder. It is joined to the name by
            // plain concatenation, so it needs a trailing separator.
            if (!string.IsNullOrEmpty(Request.Form["savepath"]))
            {
                savepath = Request.Form["savepath"];
            }
            else
            {
                savepath = Server.MapPath("../files/uploadfiles/");
            }
            // GetFullPath resolves ".." segments before the check, so the resolved target must lie
            // under the site root.
            savepath = System.IO.Path.GetFullPath(savepath + name);
            if (!savepath.StartsWith(Server.MapPath("~/"), StringComparison.OrdinalIgnoreCase))
            {
                Throw("保存路径无效");
                return;
            }
            // An existing file with the same name is replaced.
            if (System.IO.File.Exists(savepath))
            {
                System.IO.File.Delete(savepath);
            }
            postedFile.SaveAs(savepath);
            Ties("图片上传成功!");
        }
        #endregion


        #region 反馈信息

        private void Ties(string info)
        {
            // Writes a complete small HTML page around info, with a history.back link for another
            // upload, then ends the response.
            Response.Write("<html>\r\n");
            Response.Write("<head>\r\n");
            Response.Write("<title>上传文件</title>\r\n");
            Response.Write("</head>\r\n");
            Response.Write("<body style=\"margin:0px;text-align:left;overflow:hidden;\">\r\n");
            Response.Write("<table cellpadding=\"0\" cellspacing=\"0\" class=\"toptable\" style=\"width:100%;height:100%\" ID=\"Table1\">\r\n");
            Response.Write("<tr>\r\n<td>");
            Response.Write("<span class=\"t2\">" + info + "</span>");
            Response.Write(" &nbsp; <a href=\"javascript:history.back()\">[继续上传]</a>\r\n");
            Response.Write("</td>\r\n\t</tr>\r\n</table>\r\n");
            Response.Write("</body>\r\n");
            Response.Write("</html>");
            Response.End();
        }
        #endregion

        #region Web 窗体设计器生成的代码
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
        }
        #endregion
    }
}
