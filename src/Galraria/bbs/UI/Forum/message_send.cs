/*
 * Composes and stores private messages. Page_Load picks one of two paths. If self, recipient,
 * title or content is absent from the request, it only prepares the form through BindData, which
 * prefills a quote when replying. Otherwise Save validates the input through CheckPost and inserts
 * a message row. The newstyle flag switches each error and success report from the Prompt page to
 * plain text written to the response followed by Response.End; on success that text is "0".
 * SendMsg is a public entry point that stores a message for given sender and recipient names
 * without reading the request.
 */
using System;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using Galraria.Data;
using Galraria.Utils;
using Galraria;
using Galraria.bbs.Handlers;

namespace Galraria.bbs.UI.Forum
{
    public class message_send : Galraria.bbs.Kernel.Main
    {
        protected string self;
        protected string recipient;
        protected string title;
        protected string content;
        protected string thisUrl;

        /// <summary>
        /// Plain-text reporting mode. Page_Load turns it on when the request carries
        /// newstyle=newstyle.
        /// </summary>
        protected bool newstyle = false; //新界面;

        #region message_send
        public message_send()
        {
        }
        /// <summary>
        /// Validates recipient, title, content, content length and the verify code. Request[...]
        /// searches the query string, form, cookies and server variables in turn. In newstyle mode
        /// each failure writes its text and ends the response; in the other mode it calls Prompt.
        /// </summary>
        private void CheckPost()
        {
            if (newstyle == true)  //发送新消息
            {
                if (Request["recipient"] == "")
                {
                    Response.Write("没有填写接收者的昵称");
                    Response.End();
                }
                if (Len(Request["recipient"].ToString()) > 50)
                {
                    Response.Write("接收者的昵称长度应该在2-25个汉字或3-50个字母及数字");
                    Response.End();
                }
                // The recipient is compared with the user's own name exactly, with case counted,
                // to forbid messages to oneself.
                if ((Request["recipient"] == "") || (Request["recipient"] == user.Name))
                {
                    Response.Write("不要自言自语，接收者不能是自己");
                    Response.End();
                }
                if (Request["title"] == "")
                {
                    Response.Write("没有填写短消息标题");
                    Response.End();
                }
                if (Request["content"] == "")
                {
                    Response.Write("没有填写短消息内容");
                    Response.End();
                }
            }
            else
            {
                if (Request["recipient"] == "")
                {
                    Prompt("没有填写接收者的昵称");
                }
                if (Len(Request["recipient"].ToString()) > 50)
                {
                    Prompt("接收者的昵称长度应该在2-25个汉字或3-50个字母及数字");
                }
                if ((Request["recipient"] == null) || (Request["recipient"] == user.Name))
                {
                    Prompt("不要自言自语，接收者不能是自己");
                }
                if (Request["title"] == "")
                {
                    Prompt("没有填写短消息标题");
                }
                if (Request["content"] == "")
                {
                    Prompt("没有填写短消息内容");
                }
            }
            // Index 14 of the role's strategy array holds the content limit as a number. For
            // example, with "500" stored there, content with a Len of 500 passes and content with
            // a Len of 501 is rejected.
            if (Int64.Parse(user.UserBaseStrategy.UserRole_pop_strategy[14]) < Len(Request["content"].ToString()))
            {
                if (newstyle == true)  //发送新消息
                {
                    Response.Write("短消息内容长度限制" + user.UserBaseStrategy.UserRole_pop_strategy[14] + "个字节以内，请去掉一部分再试");
                    Response.End();
                }
                else
                {
                    Prompt("短消息内容长度限制" + user.UserBaseStrategy.UserRole_pop_strategy[14] + "个字节以内，请去掉一部分再试");
                }

            }
            // The expected code is kept in the session under verification. A case-insensitive
            // match removes it, so the same code cannot pass a second request.
            if (this.isCheckVerifyCode)
            {
                string verification = Post("verification") == String.Empty ? Get("verification") : Post("verification");
                if (SessionState.Get("verification") != null
                    && SessionState.Get("verification").ToString().ToLower() == verification.ToLower())
                {
                    SessionState.Remove("verification");
                    return;
                }
                else
                {
                    if (newstyle == true)  //发送新消息
                    {
                        Response.Write("附加码不正确，请返回重试。");
                        Response.End();
                    }
                    else
                    {
                        Prompt("附加码不正确，请返回重试！");
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Checks that the recipient exists and is neither deleted nor locked by counting matching
        /// user rows. It then inserts the message with issend 0 when draft=draft was posted, or
        /// with issend 1 when no draft value was posted.
        /// </summary>
        private void Save()
        {
            CheckPost();
            UbbCode ubbc = new UbbCode();
            string statement = "select count(*) from " + Fetch.TablePrefix + "user where UserName='" + SqlEncode(Request["recipient"].ToString()) + "' and isdelete=0 and LockUser=0";
            // The cast needs the provider to return count(*) as an Int32.
            int i = (int)conn.GetScalar(statement);
            if (i == 0)
            {
                if (newstyle == false)
                {
                    Prompt("不存在“" + HtmlEncode(Request["recipient"].ToString()) + "”这个会员，或者这个会员已被锁定或删除。");
                }
                else
                {
                    Response.Write("不存在“" + HtmlEncode(Request["recipient"].ToString()) + "”这个会员，或者这个会员已被锁定或删除。");
                    Response.End();
                }

            }

            if (Post("draft") != String.Empty && Post("draft") == "draft")
            {
                // Title and content pass through ShitEncode, then SqlEncode, then FilterXSS before
                // being embedded. Sender and recipient go through SqlEncode and FilterXSS.
                statement = "insert into " + Fetch.TablePrefix + "message (title, content, sender, incept,issend) values ('" + ubbc.FilterXSS(SqlEncode(ShitEncode(Request["title"].ToString()))) + "', '" + ubbc.FilterXSS(SqlEncode(ShitEncode(Request["content"].ToString()))) + "', '" + ubbc.FilterXSS(SqlEncode(user.Name)) + "', '" + ubbc.FilterXSS(SqlEncode(Request["recipient"].ToString())) + "',0)";
            }
            if (Post("draft") == String.Empty)
            {
                statement = "insert into " + Fetch.TablePrefix + "message (title, content, sender, incept,issend) values ('" + ubbc.FilterXSS(SqlEncode(ShitEncode(Request["title"].ToString()))) + "', '" + ubbc.FilterXSS(SqlEncode(ShitEncode(Request["content"].ToString()))) + "', '" + ubbc.FilterXSS(SqlEncode(user.Name)) + "', '" + ubbc.FilterXSS(SqlEncode(Request["recipient"].ToString())) + "',1)";
            }

            conn.Execute(statement);
            // After a real send the NewMessageRecipients cache entry is dropped. style=new_style
            // takes precedence and prompts with a link back to the profile named by name.
            // Otherwise the normal mode prompts with outbox and index links, and newstyle mode
            // writes "0".
            if (Post("draft") == String.Empty)
            {
                Caching.Remove("NewMessageRecipients");
                if (Get("style") == "new_style")
                {
                    Prompt("恭喜您，短消息已经发送成功！", "发送成功", "返回个人展示," + Rewrite("user_info.aspx?name=" + Get("name"), "user_info" + Extension), null, false);
                }
                else if (newstyle == false)
                {
                    Prompt("恭喜您，短消息已经发送成功！", "发送成功", "转到自己的发件箱," + Rewrite("message_outbox.aspx", "outbox" + Extension) + "|返回论坛首页," + Rewrite("index.aspx", "index" + Extension), Rewrite("message_outbox.aspx", "outbox" + Extension), false);
                }
                else
                {
                    Response.Write("0");
                    Response.End();
                }
            }

            // Draft outcome, reported with the same three branches as a send.
            if (Post("draft") == "draft")
            {
                if (Get("style") == "new_style")
                {
                    Prompt("恭喜您，短消息已经存为草稿！", "存为草稿成功", "返回个人展示," + Rewrite("user_info.aspx?name=" + Get("name"), "user_info" + Extension), null, false);
                }
                else if (newstyle == false)
                {
                    Prompt("恭喜您，短消息已经存为草稿！", "存为草稿成功", "转到自己的发件箱," + Rewrite("message_outbox.aspx", "outbox" + Extension) + "|返回论坛首页," + Rewrite("index.aspx", "index" + Extension), Rewrite("message_outbox.aspx", "outbox" + Extension), false);
                }
                else
                {
                    Response.Write("0");
                    Response.End();
                }
            }
        }
        /// <summary>
        /// Stores a message from fromuser to touser, using the given user for the permission and
        /// length checks. It skips the verify code and self-recipient checks done by CheckPost. The
        /// limit here is compared with body.Length in characters rather than with Len. The insert
        /// names no issend column, so that column takes its default or null.
        /// </summary>
        public void SendMsg(Connection conn, Entity.User user, string touser, string fromuser, string title, string body)
        {
            //检查权限
            user.UserBaseStrategy.ShowPopMsg(new int[2] { 0, 13 });
            if (Int64.Parse(user.UserBaseStrategy.UserRole_pop_strategy[14]) < body.Length)
            {
                if (newstyle == true)  //发送新消息
                {
                    Response.Write("短消息内容长度限制" + user.UserBaseStrategy.UserRole_pop_strategy[14] + "个字节以内，请去掉一部分再试");
                    Response.End();
                }
                else
                {
                    Prompt("短消息内容长度限制" + user.UserBaseStrategy.UserRole_pop_strategy[14] + "个字节以内，请去掉一部分再试");
                }
            }
            string statement = "select count(*) from " + Fetch.TablePrefix + "user where UserName='" + SqlEncode(touser) + "' and isdelete=0 and LockUser=0";
            int i = (int)conn.GetScalar(statement);
            if (i == 0)
            {
                if (newstyle == false)
                {
                    Prompt("不存在“" + HtmlEncode(touser) + "”这个会员，或者这个会员已被锁定或删除。");
                }
                else
                {
                    Response.Write("不存在“" + HtmlEncode(touser) + "”这个会员，或者这个会员已被锁定或删除。");
                    Response.End();
                }
            }
            statement = "insert into " + Fetch.TablePrefix + "message (title, content, sender, incept) values ('" + SqlEncode(ShitEncode(title)) + "', '" + SqlEncode(ShitEncode(body)) + "', '" + SqlEncode(fromuser) + "', '" + SqlEncode(touser) + "')";
            conn.Execute(statement);
            Caching.Remove("NewMessageRecipients");
        }
        /// <summary>
        /// Prefills the form. recipient comes from Get with the Safety option, while the
        /// self-message check compares the raw request value with the user's name.
        /// </summary>
        private void BindData()
        {
            if (Request["recipient"] != null)
            {
                this.self = user.Name;
                this.recipient = Get("recipient", CheckGetEnum.Safety);
                if (self == Request["recipient"].ToString())
                {
                    if (newstyle == false)
                    {
                        Prompt("不允许给自己发送短消息，不要自言自语-。");
                    }
                    else
                    {
                        Response.Write("不允许给自己发送短消息，不要自言自语-。");
                        Response.End();
                    }

                }



                // A numeric reid that names a message received by the current user turns the form
                // into a reply. The recipient becomes that message's sender, and the title becomes
                // "re: " plus Left of the old title with 46.
                if (IsNumeric(Get("reid")))
                {

                    IDataReader dr = conn.GetReader("select sender, title, content from " + Fetch.TablePrefix + "message where id=" + SqlEncode(Get("reid")) + " and incept='" + SqlEncode(user.Name) + "'");
                    if (dr.Read())
                    {
                        this.recipient = dr.GetString(0);
                        this.title = "re: " + Left(dr["title"], 46, false);
                        // Strips existing quote blocks so replies do not nest quotes. Because the
                        // match is greedy, it removes everything from the first opening tag to the
                        // last closing tag. Text left over 200 characters is cut to 200 plus
                        // "..."; for example, 250 characters become 203.
                        Regex r = new Regex("\\[quote(title)?\\][\\s\\S ]*\\[\\/quote(title)?\\]");
                        string content = r.Replace(dr.GetString(2), "").Trim();
                        content = content.Length > 200 ? content.Substring(0, 200) + "..." : content;
                        this.content = "[quotetitle]引用[/quotetitle]\r\n[quote]" + content + "[/quote]\r\n";
                    }
                    // The reader is closed whether or not a row was read.
                    dr.Close();
                }
            }
        }
        /// <summary>
        /// Writes a script that shows msg in an alert, moves the browser to gourl, then ends the
        /// response.
        /// </summary>
        private void alert(string msg, string gourl)
        {
            Response.Write("<script>alert('" + msg + "');");
            Response.Write("location.href='" + gourl + "';");
            Response.Write("</script>");
            Response.End();
        }
        private void Page_Load(object sender, System.EventArgs e)
        {
            // Builds the base URL from http, the host, the port only when it is not 80, and the
            // raw path. It then keeps everything up to the last slash. For example,
            // /bbs/message_send.aspx?a=1 on port 8080 keeps the host, :8080 and /bbs/.
            thisUrl = "http://" + Request.Url.Host + (("80" == Request.Url.Port.ToString()) ? "" : (":" + Request.Url.Port.ToString())) + Request.RawUrl.ToString();
            thisUrl = thisUrl.Substring(0, thisUrl.LastIndexOf("/") + 1);
            user.GetUserLimit(0u, new int[2] { 0, 13 });
            _TplNav_.Add("发送新的短消息", "");
            // newstyle starts as false and only an exact "newstyle" value in the request turns it
            // on.
            if (Request.Form["newstyle"] == null)
            {
                this.newstyle = false;
            }
            if (Request["newstyle"] != null && Request["newstyle"] == "newstyle")
            {
                this.newstyle = true;
            }

            // The check uses null, so fields that are present but empty still go to Save, where
            // CheckPost rejects them.
            if (Request["self"] == null || Request["recipient"] == null || Request["title"] == null || Request["content"] == null)
            {
                BindData();
                OnlineHandler.TraceUserStatus(user, "发送邮件", -1, conn);
            }
            else
            {
                Save();
            }
            Finish();
        }
        #endregion
        #region

        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            UtilityHandler.RequireLogin();
            // RequireLogin runs before Page_Load is attached to Load.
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
