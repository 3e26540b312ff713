/*
 * Shows one private message to its sender or recipient and lets the sender resend or rewrite a
 * draft. The constructor reads the message id from the query string, or from the form if the query
 * has none. Page_Load loads the row and fills the protected fields that the page template renders.
 * It marks the message read for the recipient and handles the draft send and save buttons.
 * init_prev_nextmsgid then looks up the neighbouring inbox messages by send time, and
 * SendDraftMessage and UpdateDraftMessage change the stored row in place. OnInit calls
 * RequireLogin before it attaches Page_Load to Load.
 */
using System;
using System.Data;
using System.Security.Cryptography;
using Galraria.Data;
using Galraria.Utils;
using Galraria;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
    public class message_read : Galraria.bbs.Kernel.Main
    {
        #region message_read
        public message_read()
        {
            // The query string wins over the form. If both are empty, messageid keeps its default
            // of 0, and the lookup in Page_Load then matches no row.
            if (Get("messageid") != String.Empty)
            {
                messageid = int.Parse(Get("messageid", CheckGetEnum.Int));
            }
            else if (Post("messageid") != String.Empty)
            {
                messageid = int.Parse(Post("messageid"));
            }
        }

        /// <summary>
        /// Display values read by the page template. name holds a profile link, while name_nohref
        /// keeps the bare user name.
        /// </summary>
        protected string direction;
        protected string sendtime;
        protected string title;
        protected string content;
        protected string prev_messageid;
        protected string next_messageid;
        protected string name;
        protected string reply;
        protected string name_nohref;

        protected int messageid;

        private void Page_Load(object sender, System.EventArgs e)
        {
            OnlineHandler.TraceUserStatus(user, "查看邮件", -1, conn);
            // A non-empty draft parameter switches the breadcrumb to the edit wording. Further
            // down it also stops the recipient branch from marking the message read.
            if (Get("draft") == String.Empty)
            {
                _TplNav_.Add("阅读短消息", "");
            }
            else
            {
                _TplNav_.Add("修改短消息", "");
            }
            // The flag column is selected so the recipient branch can tell whether the message
            // still has to be marked read.
            string statement = "select title, content, sendtime, sender, incept, flag from " + Fetch.TablePrefix + "message where id=" + messageid.ToString();
            DataTable dt = conn.GetDataTable(statement);

            if (dt.Rows.Count == 0)
            {
                dt = null;
                Prompt("短消息不存在");
            }

            // Default reply label. The recipient branch wraps it in a link and the sender branch
            // clears it, so the sender gets no reply link.
            this.reply = "[回复这条短消息]";
            bool isSender = false;
            // Each row is matched against the current user's name without regard to case, first as
            // sender and then as recipient. A row where the user is neither leads to the ownership
            // prompt.
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // Sender side: the other party shown is the recipient. isSender is set here and
                // gates the draft send and save handling after the loop.
                if (dt.Rows[i]["sender"].ToString().Trim().ToLower() == user.Name.ToLower())
                {
                    this.title = HtmlEncode(dt.Rows[i]["title"].ToString());
                    this.content = new UbbCode().GetClientSideContent(dt.Rows[i]["content"].ToString(), 1, false);
                    this.sendtime = DateTime.Parse(dt.Rows[i]["sendtime"].ToString()).ToString("F");
                    this.direction = "<span class='t1'>发送至</span>";
                    this.name = dt.Rows[i]["incept"].ToString();
                    this.name_nohref = this.name;
                    this.name = "<a href=\"user_info.aspx?name=" + Server.UrlEncode(this.name) + "\">" + HtmlEncode(this.name) + "</a>";
                    this.reply = "";
                    isSender = true;
                    // A message the user sent to themselves is marked read in this branch, because
                    // the recipient branch is never reached for such a row. The cached
                    // NewMessageRecipients entry is dropped whenever a read flag is written.
                    if (dt.Rows[i]["incept"].ToString().ToLower() == user.Name.ToLower())
                    {
                        conn.Execute("update " + Fetch.TablePrefix + "message set flag=1 where id=" + messageid.ToString());
                        Caching.Remove("NewMessageRecipients");
                    }
                }
                else if (dt.Rows[i]["incept"].ToString().Trim().ToLower() == user.Name.ToLower())
                {
                    // Recipient side: the other party shown is the sender, and the reply label
                    // becomes a link.
                    this.title = HtmlEncode(dt.Rows[i]["title"]);
                    this.content = new UbbCode().GetClientSideContent(dt.Rows[i]["content"].ToString(), 1, false);
                    this.sendtime = DateTime.Parse(dt.Rows[i]["sendtime"].ToString()).ToString("F");
                    this.direction = "<span class='t1'>来自</span>";
                    this.name = dt.Rows[i]["sender"].ToString();
                    this.name_nohref = this.name;
                    this.name = "<a href=\"user_info.aspx?name=" + Server.UrlEncode(this.name) + "\">" + this.name + "</a>";
                    // Without a style parameter the reply is a plain link to message_send. With
                    // one, the link gets the thickbox class and TB_iframe sizes (height 335, width
                    // 530) so it opens as an iframe dialog. In both cases reid carries this id, so
                    // message_send can quote the original.
                    if (Get("style") == String.Empty)
                    {
                        this.reply = "<a href=\"message_send.aspx?reid=" + messageid + "&recipient=" + Server.UrlEncode(dt.Rows[i]["sender"].ToString()) + "\">" + this.reply + "</a>";
                    }
                    else
                    {
                        this.reply = "<a id=\"messrely\" title=\"回复短消息\" class=\"thickbox\"  href=\"message_send.aspx?reid=" + messageid + "&TB_iframe=true&height=335&width=530&recipient=" + Server.UrlEncode(dt.Rows[i]["sender"].ToString()) + "\">" + this.reply + "</a>";
                    }
                    // Boolean.Parse accepts only the texts True or False (case-insensitive), so
                    // the flag column's string form must be one of them.
                    Boolean flag = Boolean.Parse(dt.Rows[i]["flag"].ToString());


                    // Only an unread message opened outside draft mode is written back as read, so
                    // repeat views cause no update.
                    if (flag == false && Get("draft") == String.Empty)
                    {
                        conn.Execute("update " + Fetch.TablePrefix + "message set flag=1 where id=" + messageid.ToString());
                        Caching.Remove("NewMessageRecipients");
                    }
                }
                else
                {
                    dt = null;
                    Prompt("这条信息不属于你");
                }
            }
            // Button values are read from the query string first, then from the form, and compared
            // with the exact button captions.
            string send = Get("send") == String.Empty ? Post("send") : Get("send");
            string draft2 = Get("draft2") == String.Empty ? Post("draft2") : Get("draft2");
            // Send without save: only possible for the sender of the row. The verify code is
            // checked first when that check is enabled.
            if (isSender && send == "发 送" && draft2 != "存为草稿")
            {
                if (this.isCheckVerifyCode)
                {
                    CheckVerifyCode();
                }

                SendDraftMessage(messageid);
            }
            // Both captions present means save: the draft is rewritten instead of being sent.
            if (isSender && draft2 == "存为草稿" && send == "发 送")
            {
                if (this.isCheckVerifyCode)
                {
                    CheckVerifyCode();
                }

                UpdateDraftMessage(messageid);
            }

            init_prev_nextmsgid();

            Finish();
        }

        /// <summary>
        /// Finds adjacent messages in the current user's inbox by send time. prev is the oldest
        /// message sent after this one, and next is the newest sent before it. For example, with
        /// inbox messages sent at 09:00, 10:00 and 11:00 and the 10:00 one open, prev is the 11:00
        /// message and next is the 09:00 one.
        /// </summary>
        private void init_prev_nextmsgid()
        {
            object prevmsgid = null;
            object nextmsgid = null; ;

            object o = conn.GetScalar("select top 1 sendtime from " + Fetch.TablePrefix + "message where id=" + messageid.ToString());

            if (o != null)
            {
                // This replaces the formatted time set in Page_Load with the raw database value as
                // text, and the same text is embedded as the date literal below.
                this.sendtime = o.ToString();

                // Date literal syntax differs by provider: CDate for Access and CONVERT(datetime,
                // ...) for SQL Server. Any other provider leaves both ids null.
                if (conn.Provider == DbProviderEnum.Access)
                {
                    prevmsgid = conn.GetScalar("select top 1 id from " + Fetch.TablePrefix + "message where incept='" + Text.SqlEncode(user.Name) + "' and sendtime>CDate('" + this.sendtime + "') and id <>" + messageid.ToString() + " order by sendtime asc");
                    nextmsgid = conn.GetScalar("select top 1 id from " + Fetch.TablePrefix + "message where incept='" + Text.SqlEncode(user.Name) + "' and sendtime<CDate('" + this.sendtime + "') order by sendtime desc");
                }
                else if (conn.Provider == DbProviderEnum.Sqlserver)
                {
                    prevmsgid = conn.GetScalar("select top 1 id from " + Fetch.TablePrefix + "message where incept='" + Text.SqlEncode(user.Name) + "' and sendtime>CONVERT(datetime, '" + this.sendtime + "') and id <>" + messageid.ToString() + " order by sendtime asc");
                    nextmsgid = conn.GetScalar("select top 1 id from " + Fetch.TablePrefix + "message where incept='" + Text.SqlEncode(user.Name) + "' and sendtime<CONVERT(datetime, '" + this.sendtime + "') order by sendtime desc");
                }


            }

            // A null result leaves the matching field unset.
            if (prevmsgid != null) this.prev_messageid = prevmsgid.ToString();
            if (nextmsgid != null) this.next_messageid = nextmsgid.ToString();

        }
        #endregion

        /// <summary>
        /// Marks a draft as sent by setting issend to 10. message_send itself stores 1 for sent
        /// messages and 0 for drafts.
        /// </summary>
        protected void SendDraftMessage(int msgid)
        {
            conn.Execute("update " + Fetch.TablePrefix + "message set issend=10 where id =" + msgid.ToString());
            UtilityHandler.Prompt("短消息发送成功！");
        }
        /// <summary>
        /// Rewrites the draft's recipient, title and content from form values, falling back to the
        /// query string. issend is reset to 0 so the row stays a draft. Each value goes through
        /// SqlEncode before being embedded.
        /// </summary>
        protected void UpdateDraftMessage(int msgid)
        {
            string reicept = Post("recipient") == String.Empty ? Get("recipient") : Post("recipient");
            string title = Post("title") == String.Empty ? Get("title") : Post("title");
            string content = Post("content") == String.Empty ? Get("content") : Post("content");
            conn.Execute("update " + Fetch.TablePrefix + "message set incept='" + SqlEncode(reicept) + "',title='" + SqlEncode(title) + "',content='" + SqlEncode(content) + "',issend=0 where id=" + msgid.ToString());
            UtilityHandler.Prompt("短消息保存成功！");
        }


        /// <summary>
        /// RequireLogin runs before InitializeComponent attaches Page_Load to Load.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            UtilityHandler.RequireLogin();
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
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
    }
}
