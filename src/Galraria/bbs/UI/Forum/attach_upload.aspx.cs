/*
 * Serves the upload frame inside the post editor. Without a posted file, it reports the user's
 * remaining upload allowance and the allowed types. With a file, it saves the upload and writes a
 * small page whose script adds the new id to the parent form and inserts a bracketed tag into the
 * editor. The constructor reads boardid and builds the user's group strategy for that board, which
 * GetCanUpload and Attach.Save both use. Die writes a complete HTML page and ends the response, so
 * every upload attempt, failed or successful, finishes through it.
 */
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.Utils;
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace Galraria.bbs.UI.Forum
{
    public class attach_upload : Origin
    {
        /// <summary>
        /// Cleared when the remaining allowance is below 1. The template reads it through
        /// DisplayUploadForm.
        /// </summary>
        private bool mDisplayUploadForm = true;
        private User _user = null;
        protected HtmlInputFile upfile;
        protected HtmlForm uploadform;

        protected groupstrategy UserBaseStrategy = new groupstrategy();


        private string mOutputText;

        private string mAllowTypes;
        private uint _boardid;

        /// <summary>
        /// Runs as the page object is created, before OnInit's RequireLogin. An empty boardid means
        /// 0, and any other value that is not a number makes uint.Parse throw. If either strategy
        /// table stays null, the user is sent to UtilityHandler.Prompt.
        /// </summary>
        public attach_upload()
        {
            _boardid = string.Empty == Get("boardid") ? 0 : uint.Parse(Get("boardid"));
            UserBaseStrategy.InitUserRole(conn, Boardid, (uint)user.RoleId, (uint)user.UserID, user.Experience);
            if (UserBaseStrategy.UserRole_exp_strategy == null || UserBaseStrategy.UserRole_pop_strategy == null)
            {
                UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");
            }
        }

        public uint Boardid
        {
            get { return _boardid; }
            set { _boardid = value; }
        }

        protected string OutputText
        {
            get { return mOutputText; }
        }

        protected string AllowTypes
        {
            get { return mAllowTypes; }
        }

        protected bool DisplayUploadForm
        {
            get { return mDisplayUploadForm; }
        }

        /// <summary>
        /// 当前模板名称
        /// </summary>
        protected string CurrentTemplateName
        {
            get { return Galraria.Utils.Fetch.CurrentTemplateName; }
        }
        /// <summary>
        /// 当前皮肤名称
        /// </summary>
        protected string CurrentSkinName
        {
            get { return Galraria.Utils.Fetch.CurrentSkinName; }
        }

        /// <summary>
        /// 当前用户。
        /// </summary>
        protected User user
        {
            // Loads User.Current on first use and keeps it for the rest of this page instance.
            get
            {
                if (_user == null)
                {
                    _user = Galraria.bbs.Entity.User.Current;
                }
                return _user;
            }
        }

        /// <summary>
        /// The stylesheet link follows the current template and skin, and scriptBlock is written
        /// into the head unchanged. showback adds a retry link for the same board. Response.End
        /// stops the request, so nothing after a Die call runs.
        /// </summary>
        private void Die(string info, string scriptBlock, bool showback)
        {
            Response.Write("<html>\r\n");
            Response.Write("<head>\r\n");
            Response.Write("<title>上传文件</title>\r\n");
            Response.Write("<link href=\"templates/" + CurrentTemplateName + "/skins/" + CurrentSkinName + "/module/style.css\" rel=\"stylesheet\" type=\"text/css\" />\r\n");
            Response.Write(scriptBlock);
            Response.Write("</head>\r\n");
            Response.Write("<body style=\"margin:0px;text-align:left;overflow:hidden;\">\r\n");
            Response.Write("<table cellpadding=\"0\" cellspacing=\"0\" class=\"toptable\" style=\"width:100%;height:100%\">\r\n");
            Response.Write("\t<tr>\r\n\t\t<td>");
            Response.Write("<span class=\"t2\">" + info + "</span>");
            if (showback)
            {
                Response.Write(" &nbsp; <a href=\"attach_upload.aspx?boardid=" + Boardid + "\">[重新上传]</a>\r\n");
            }
            Response.Write("</td>\r\n\t</tr>\r\n</table>\r\n");
            Response.Write("</body>\r\n");
            Response.Write("</html>");
            Response.End();
        }

        private string ReplaceDisabledChars(string s)
        {
            // Swaps square brackets and commas for full-width forms, so "a[1],b" becomes "a【1】，b".
            // These are the same characters the bracket tags below use as delimiters.
            return s.Replace("[", "【").Replace("]", "】").Replace(",", "，");
        }

        private void InitializePanel()
        {
            // A request without a referrer, or a GET from another domain, goes to
            // UtilityHandler.Prompt.
            if (Fetch.Referrer == string.Empty || Fetch.IsGetFromAnotherDomain)
            {
                UtilityHandler.Prompt("本页无法直接访问。");
            }

            int exp; int times;
            // Fills exp and times from the user's group strategy. The text below shows exp in KB
            // and times as a count of uploads.
            UserHandler.GetCanUpload(UserBaseStrategy, user, base.config, conn, out exp, out times);//根据用户组获取还可上传的数据, UserBaseStrategy主要是校验用户组附件权限相关参数

            conn.Close();
            // The AllowAttachSize setting is in KB. For power 1 it is raised to at least 2048, so
            // 500 becomes 2048 and 4096 stays 4096. The value appears only in the message text.
            int size = int.Parse(config["AllowAttachSize"]);
            if (user.Power == 1)
            {
                size = Math.Max(size, 2048);
            }
            // Two exact exp values choose fixed messages instead of the allowance line. The
            // negative one names the UploadRequireExp setting.
            switch (exp)
            {
                case -10240000:
                    mOutputText = "积分达到<span class='t2'>" + config["UploadRequireExp"] + "</span>分的注册会员才能上传附件";
                    break;
                case 10240000:
                    mOutputText = "&nbsp; &nbsp; ";//无限制，不提示余量
                    break;
                default:
                    mOutputText = "&nbsp; 今日还可上传<span class='t2'>" + exp + "KB</span>,而且只能上传<span class='t2'>" + times + "次</span>, 每次最大<span class='t2'>" + size + "KB</span>";
                    break;
            }
            // An allowance below 1, the negative fixed value included, hides the form and skips
            // the allowed-types link.
            if (exp < 1)
            {
                mDisplayUploadForm = false;
                return;
            }
            else
            {
                // The group's AttachType entry is used, and an empty entry falls back to the
                // AllowAttachType setting. The "|" separators are shown as spaces in the popup, so
                // "jpg|gif" becomes "jpg gif".
                mAllowTypes = UserBaseStrategy == null ? config["AllowAttachType"] : UserBaseStrategy.UserRole_pop_strategy[Galraria.bbs.Kernel.PopStrategyEnum.AttachType];
                mAllowTypes = mAllowTypes == string.Empty ? config["AllowAttachType"] : mAllowTypes;
                mOutputText = mOutputText + "&nbsp;[<a href='javascript:void(0)' onclick=\"javascript:popAllowmentInfo('" + mAllowTypes.Replace("|", " ") + "')\">允许类型</a>]";
            }
        }

        private void SaveUploadFile()
        {
            Attach attachment = new Attach();
            attachment.Uploader = Galraria.bbs.Entity.User.Current;
            attachment.PostedFile = Request.Files["upfile"];
            // Save returns an empty string on success. Any other text is shown through Die with a
            // retry link, which ends the request.
            string msg = attachment.Save(UserBaseStrategy, conn);
            conn.Close();
            if (msg != string.Empty)
            {
                Die(msg, null, true);
            }

            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.Append("<script language='javascript'>\r\n");
            sb.Append("<!--\r\n");
            // The script tries four form names on the parent page and uses the first one found.
            // The new id is appended to its attachids field with a trailing comma, for example
            // "12," and then "12,15,".
            sb.Append("var f = parent.document.forms['editor_form'];\r\n");
            sb.Append("if (!f) f = parent.document.forms['__aspnetForm'];\r\n");
            sb.Append("if (!f) f = parent.document.forms['aspnetForm'];\r\n");
            sb.Append("if (!f) f = parent.document.forms['Dvform'];\r\n");
            sb.Append("if(!parent.Galraria_Composition.document.body.focus()) {parent.Galraria_Composition.document.body.focus();}\r\n");
            sb.AppendFormat("\tf.attachids.value += '{0},';\r\n", attachment.AttachId);
            // Pictures tick hasimg and insert an [uploadimage]id,path[/uploadimage] tag. The
            // script uses document.selection when the browser has it, and execCommand insertHTML
            // otherwise.
            if (attachment.AttachType == FileType.Picture)
            {
                sb.Append(" if (f.hasimg) f.hasimg.checked = true;\r\n");
                #region 
                sb.Append(" if (parent.Galraria_Composition.document.selection)\r\n");
                sb.AppendFormat("parent.Galraria_Composition.document.selection.createRange().pasteHTML('<br />[uploadimage]{0},{1}[/uploadimage]<br />');", attachment.AttachId, JavaScriptEncode(attachment.AttachPath));
                sb.Append(" else if(parent.Galraria_Composition.window.getSelection)\r\n");
                sb.AppendFormat("parent.Galraria_Composition.document.execCommand('insertHTML', false, '<br />[uploadimage]{0},{1}[/uploadimage]<br />');", attachment.AttachId, JavaScriptEncode(attachment.AttachPath));
                #endregion
            }
            else
            {
                // default shares the RAR branch, so any type other than ZIP, Office or Flash ticks
                // hasrar.
                switch (attachment.AttachType)
                {
                    case FileType.ARJ:
                    case FileType.RAR:
                    default:
                        sb.Append("\r\n if (f.hasrar) f.hasrar.checked = true;");
                        break;
                    case FileType.ZIP:
                        sb.Append("\r\n if (f.haszip) f.haszip.checked = true;");
                        break;
                    case FileType.Office:
                        sb.Append("\r\n if (f.hasdoc) f.hasdoc.checked = true;");
                        break;
                    case FileType.Flash:
                        sb.Append(" if (f.hasswf) f.hasswf.checked = true;\r\n");
                        #region flash 插入dvbbscode
                        sb.Append(" if (parent.Galraria_Composition.document.selection)\r\n");
                        // The selection form of the Flash tag uses only the id, pointing at
                        // attach.aspx at 150 by 150. The execCommand form inserts
                        // [flash]id,path[/flash] instead.
                        sb.AppendFormat("parent.Galraria_Composition.document.selection.createRange().pasteHTML('<br />[flash=150,150]attach.aspx?attachid={0}[/flash]<br />');", attachment.AttachId, attachment.AttachPath);
                        sb.Append(" else if(parent.Galraria_Composition.window.getSelection)\r\n");
                        sb.AppendFormat("parent.Galraria_Composition.document.execCommand('insertHTML', false, '<br />[flash]{0},{1}[/flash]<br />');", attachment.AttachId, JavaScriptEncode(attachment.AttachPath));
                        #endregion
                        break;
                }
                #region uploadfile  插入dvbbscode，无类型判断
                // Every non-picture, Flash included, also gets an [uploadfile] tag with the id,
                // name and size in KB to one decimal. For example, 3,584 bytes shows as "3.5kb".
                sb.Append(" if (parent.Galraria_Composition.document.selection)\r\n");
                sb.AppendFormat("parent.Galraria_Composition.document.selection.createRange().pasteHTML('<br />[uploadfile]{0},{1},{2}kb[/uploadfile]<br />');", attachment.AttachId, JavaScriptEncode(attachment.AttachName), (attachment.AttachSize / 1024d).ToString("f1"));
                sb.Append(" else if(parent.Galraria_Composition.window.getSelection)\r\n");
                sb.AppendFormat("parent.Galraria_Composition.document.execCommand('insertHTML', false, '<br />[uploadfile]{0},{1},{2}kb[/uploadfile]<br />');", attachment.AttachId, JavaScriptEncode(attachment.AttachName), (attachment.AttachSize / 1024d).ToString("f1"));
                #endregion
            }
            sb.Append("\r\n//-->\r\n");
            sb.Append("</script>\r\n");

            // Success also ends through Die, with no retry link but a link to continue uploading
            // to the same board.
            Die("恭喜，上传附件成功！ \u3000 <a href=\"attach_upload.aspx?boardid=" + Boardid + "\">继续上传</a>", sb.ToString(), false);
        }

        private void Page_Load(object sender, System.EventArgs e)
        {
            // Any request that carries a file is treated as an upload. All other requests get the
            // allowance panel.
            if (Request.Files.Count > 0)
            {
                SaveUploadFile();
            }
            else
            {
                InitializePanel();
            }

        }

		#region Web Form 设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			//
			UtilityHandler.RequireLogin();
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
