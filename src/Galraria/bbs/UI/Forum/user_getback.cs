/*
 * Runs a three-step password recovery wizard for guest users, and the posted nextstepmark field
 * decides which step runs. Page_Load reads and SqlEncodes every request field, runs the matching
 * ExecuteStep method, and then sets the display strings and the next step mark that the rendered
 * form posts back. The user name accepted in step 1 travels between requests as identitymark. Step
 * 2 checks the answer hash against the database. It then either mails a random password or stores
 * identitymark in Session["getback_identity"], and step 3 requires that value before it writes a
 * new hashed password.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.bbs;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.UI;

namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    ///user_getback 的摘要说明。
    /// </summary>
    public class user_getback : Main
    {
        /// <summary>
        /// The three step strings hold CSS display values, "block" or "none", so the page shows the
        /// section of one step at a time.
        /// </summary>
        protected string stepheader;
        protected string step1;
        protected string step2;
        protected string step3;
        protected string name;
        protected string answer;
        protected string newpwd;

        /// <summary>
        /// Holds the user name confirmed in step 1; steps 2 and 3 read it back from the posted
        /// form.
        /// </summary>
        protected string identitymark;
        protected string verification;

        protected string question;

        /// <summary>
        /// On input this selects the step to execute; it is then overwritten with the step number
        /// the rendered form should submit next.
        /// </summary>
        protected string nextstepmark;

        /// <summary>
        /// Each Display method marks one section "block", the other two "none", and sets the
        /// matching heading text.
        /// </summary>
        private void DisplayStep1()
        {
            step1 = "block";
            step2 = step3 = "none";
            stepheader = "第一步、输入注册名";
        }

        private void DisplayStep2()
        {
            step2 = "block";
            step1 = step3 = "none";
            stepheader = "第二步、输入提示问题的答案";
        }

        private void DisplayStep3()
        {
            step3 = "block";
            step2 = step1 = "none";
            stepheader = "第三步、验证成功，请重置密码";
        }

        /// <summary>
        /// Reads the stored question and answer for the name; both must be non-empty for recovery
        /// by question, and on success the question is kept for display in step 2.
        /// </summary>
        private void ExecuteStep1()
        {
            if (name.Trim() == "")
            {
                Alert("请输入需要找回密码的用户名");
            }
            string sql = "select UserQuesion as question, UserAnswer as answer from " + Fetch.TablePrefix + "user where UserName = '" + Text.SqlEncode(name) + "' ";
            System.Data.IDataReader dr = conn.GetReader(sql);
            if (!dr.Read())
            {
                dr.Close();
                Alert("该用户名不存在。");
            }
            question = Convert.ToString(dr["question"]);
            string answerFromDb = Convert.ToString(dr["answer"]);
            dr.Close();
            if (question == "" || answerFromDb == "")
            {
                Prompt("该用户未设置密码提示问题或答案，请直接和管理员联系，以便找回密码。");

            }

            // The name is trimmed here, so the lookups in steps 2 and 3 use it without surrounding
            // spaces.
            identitymark = name.Trim();
            return;

        }

        /// <summary>
        /// Reloads the stored answer and email by identitymark rather than trusting anything
        /// carried from step 1 except the name.
        /// </summary>
        private void ExecuteStep2()
        {
            string sql="select UserAnswer as answer, UserEmail as email from " + Fetch.TablePrefix + "user where UserName='"+Text.SqlEncode(identitymark)+"'";
            System.Data.IDataReader dr = conn.GetReader(sql);
            if (!dr.Read())
            {
                dr.Close();
                Alert("该用户名不存在。");
            }
            string answerFromDb = Convert.ToString(dr["answer"]);
            string emailFromDb = Convert.ToString(dr["email"]);			
            dr.Close();
            // The verification code is checked only when the site enables it, and only after the
            // user row has been read.
            if(isCheckVerifyCode)
            {
                CheckVerifyCode();
            }
            // The answer passes if it matches either the UTF-8 MD5 overload or the default
            // Text.MD5 overload, so stored answers hashed either way are accepted.
            if (answerFromDb != Text.MD5(answer,System.Text.Encoding.UTF8) && answerFromDb != Text.MD5(answer))
            {
                Alert("提示问题的答案不正确，请重试");
            }
            // Unless the mode is "ModifyPwdDirectly", a temporary password is mailed and the user
            // is prompted instead of being led to step 3; any exception while mailing falls to the
            // catch prompt.
            if(config["PasswordGetBackMode"] !="ModifyPwdDirectly")
            {
                try
                {
                    SendRandomPasswordToEmail(emailFromDb);
                }
                catch
                {
                    Prompt("将密码发往您的信箱时出错，请和管理员联系。<br />服务信箱: " + Text.EmailEncode(config["ServiceMail"]));
                }
                Prompt("已将密码发往您的信箱 " + emailFromDb + "，请注意查收。", null, "返回论坛首页," + Rewrite("index.aspx", "index" + Extension),Rewrite("index.aspx", "index" + Extension),false);
            }
            // This session marker is what step 3 compares against the posted identitymark.
            Session["getback_identity"] = identitymark;
        }

        private void ExecuteStep3()
        {
            // Convert.ToString turns a missing session value into "", so a user who skipped step 2
            // fails the empty check.
            string verifiedIdentity = Convert.ToString(Session["getback_identity"]);
            if (verifiedIdentity == "" || verifiedIdentity != identitymark)
            {
                Alert("请先正确回答提示问题");
            }
            // The range is inclusive, so 6 to 12 characters pass and 5 or 13 are rejected; the
            // length is measured on the value after Page_Load's SqlEncode.
            if (newpwd.Length < 6 || newpwd.Length > 12)
            {
                Alert("请填写新密码，并且长度在6-12个字符长度范围内");
            }
            // Only the MD5 of the new password is stored.
            string sql = "update " + Fetch.TablePrefix + "user set [UserPassword]='" + Text.SqlEncode(Text.MD5(newpwd)) + "' where UserName = '" + Text.SqlEncode(identitymark) + "'";
            conn.Execute(sql);
            // Removing the marker makes a second step-3 post for the same name fail the session
            // check.
            Session.Remove("getback_identity");

            Prompt("密码修改成功，您可以登录论坛了。", null, "转到论坛登录页," + Rewrite("user_login.aspx", "login" + Extension), Rewrite("user_login.aspx", "login" + Extension),false);
        }



        /// <summary>
        /// Generates a temporary password, mails it, and only then stores its hash, so a send
        /// failure throws before the database is changed.
        /// </summary>
        private void SendRandomPasswordToEmail(string emailAddress)
        {
            byte[] rndBytes = new byte[4];
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(rndBytes);
            }
            // The seed lies between 100000 and 999998; for example, a random value of 900004 gives
            // 900004 % 899999 = 5, so the seed is 100005.
            int rndSeed = 100000 + (int)(BitConverter.ToUInt32(rndBytes, 0) % 899999);
            // The password is six lowercase characters taken from position 5 of the MD5 string of
            // the seed's digits.
            string rndPassword = Text.MD5(rndSeed.ToString()).Substring(5, 6).ToLower();
            // Removing the page file name from the request URL leaves the directory URL that the
            // mail links to.
            string host = Convert.ToString(Request.Url).Replace("user_getback.aspx", "");

            System.Web.Mail.MailMessage objMail = new System.Web.Mail.MailMessage();
            objMail.From = config["ServiceMail"];
            objMail.To = emailAddress;
            objMail.Subject = "您在" + Property.bbsName + "的新密码，请查收";
            objMail.Body = "<span style='color:blue'>" + identitymark + "</span> 您好，您在 " + Property.bbsName + " <a href='" + host + "' target='_blank'>" + host + "</a> 的新密码已临时改为 <span style='color:red'>" + rndPassword + "</span>，为便于记忆，请及时修改。<br /><br /><b>该信件由" + Property.bbsName + "服务自动发送，请不要回复。</b>";
            objMail.BodyFormat = System.Web.Mail.MailFormat.Html;
            // The HTML body is sent in gb2312 encoding.
            objMail.BodyEncoding = System.Text.Encoding.GetEncoding("gb2312");
            // These CDO configuration fields turn on SMTP authentication with the service mailbox
            // name and password taken from config.
            objMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/smtpauthenticate", "1");
            objMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendusername", config["ServiceMail"]);
            objMail.Fields.Add("http://schemas.microsoft.com/cdo/configuration/sendpassword", config["PasswordOfServiceMail"]);
            System.Web.Mail.SmtpMail.SmtpServer = config["SmtpServerAddress"];
            System.Web.Mail.SmtpMail.Send(objMail);
            // A result of zero affected rows means no user row took the temporary password, and
            // the user is told to contact the administrator.
            string sql = "update " + Fetch.TablePrefix + "user set [UserPassword]='" + Text.MD5(rndPassword) + "' where UserName = '" + Text.SqlEncode(identitymark) + "' ";
            int ret = conn.Execute(sql);
            if (ret == 0)
            {
                Prompt("更新为临时密码时出错，请和管理员联系。");
            }
        }


        #region Web 窗体设计器生成代码
        protected override void OnInit(EventArgs e)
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

        /// <summary>
        /// Rejects signed-in users through Throw, so only guests reach the wizard.
        /// </summary>
        private void Page_Load(object sender, System.EventArgs e)
        {
            if (!user.IsGuest)
            {
                Throw("Need a hand?");
            }
            // Each field becomes "" when absent and is passed through SqlEncode before any step
            // uses it.
            name = SqlEncode(Request["name"] == null ? "" : Request["name"]);
            answer = SqlEncode(Request["answer"] == null ? "" : Request["answer"]);
            newpwd = SqlEncode(Request["newpwd"] == null ? "" : Request["newpwd"]);
            verification = SqlEncode(Request["verification"] == null ? "" : Request["verification"]);
            identitymark = SqlEncode(Request["identitymark"] == null ? "" : Request["identitymark"]);
            switch (nextstepmark = SqlEncode(Request["nextstepmark"] == null ? "" : Request["nextstepmark"]))
            {
                case "1":
                    ExecuteStep1();
                    nextstepmark = "2";
                    DisplayStep2();
                    break;
                case "2":
                    ExecuteStep2();
                    nextstepmark = "3";
                    DisplayStep3();
                    break;
                // Step 3 sets no display state; its result reaches the user through Prompt.
                case "3":
                    ExecuteStep3();
                    break;
                // Any other value, including a first visit with no nextstepmark, shows step 1 and
                // makes the form post "1".
                default:
                    DisplayStep1();
                    nextstepmark = "1";
                    break;
            }
            Finish();
        }
    }
}
