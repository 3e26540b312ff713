/*
 * Runs the forum's new-member registration page. A request without a posted name, password or
 * email shows the page: Page_Load checks that registration is enabled and that the visitor is a
 * guest, sets the display state of the rules table and form, and writes the name length limit into
 * client script. A request that posts those fields must also accept the agreement; Page_Load then
 * encodes every field, checks the invite code when invites are on, and calls SavePost. SavePost
 * validates through CheckPost, rejects a taken name or email, inserts the user row, updates
 * statistics, grants invite rewards, seeds the extra-experience row, and then logs the user in or
 * reports that activation is pending. The protected fields carry posted values and invite amounts
 * between these steps, so Page_Load must fill them before SavePost, and SetCodeData must run
 * before the reward updates.
 */
using System;
using System.Data;
using System.Drawing;
using System.Web;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Galraria.bbs.Handlers;
using Galraria.bbs.IAPI;

namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// Userreg 的摘要说明。
    /// </summary>
    public class user_reg : Galraria.bbs.Kernel.Main
    {
        public user_reg()
        {
            // Reads the name length limit from the LengthOfName setting; int.Parse throws if the
            // setting is not an integer.
            this.limit = int.Parse(config["LengthOfName"]);
            // Caps the limit at 50, the same size SavePost gives the @name parameter. For example,
            // a setting of 80 becomes 50, while 16 stays 16.
            this.limit = this.limit > 50 ? 50 : limit;
        }
        protected string name;
        protected string name1;
        protected string password;
        protected string email;
        protected string question;
        protected string answer;
        protected string truename;
        protected string homepage;
        protected string qq;
        protected string msn;
        protected string telephone;
        protected string mobile;
        protected string address;
        /// <summary>
        /// Avatar path as posted. SavePost strips tab characters from it before storing it as
        /// UserFace.
        /// </summary>
        protected string face;

        /// <summary>
        /// Raw avatar size strings. SavePost turns "0", null or blank into "32" and caps values
        /// above 128 at "128" before parsing them as integers.
        /// </summary>
        protected string facewidth;
        protected string faceheight;

        /// <summary>
        /// On a page view InitStatus fills this from the "ref" query value; on submit Page_Load
        /// fills it from the posted "referrer" field.
        /// </summary>
        protected string referrer;
        protected string sex;
        protected string code;

        /// <summary>
        /// The RegKeyWordFilter setting, a '|'-separated word list that isRefuse compares against
        /// the name.
        /// </summary>
        protected string RegKeyWord;
        protected string signature;
        /// <summary>
        /// Inviter rewards, filled by SetCodeData from the invite settings of the inviter's group.
        /// </summary>
        protected int intmoney;
        protected int intUserEP;

        /// <summary>
        /// Rewards for the newly invited member, filled by SetCodeData together with the inviter's
        /// amounts.
        /// </summary>
        protected int intmoney1;
        protected int intUserEP1;
        /// <summary>
        /// Holds the inviter's user id as read by SetCodeData, not the new member's id.
        /// </summary>
        protected int userid;
        /// <summary>
        /// Set by IsApplyRules to "block" or "none", so the rules table and the form are shown or
        /// hidden together.
        /// </summary>
        protected string ruletable;
        protected string regform;
        protected string type;
        /// <summary>
        /// Maximum name length, set in the constructor and pushed to client script by InitStatus.
        /// </summary>
        protected int limit;
        /// <summary>
        /// Runs only for guests on a page view. When the query has apply=true, it checks the
        /// visitor's IP with IsDeniedIp and logs a refusal if the IP is banned, then shows both the
        /// rules and the form; any other value hides both.
        /// </summary>
        private void IsApplyRules()
        {
            if (Get("apply") == "true")
            {
                #region 检查是否允许该IP注册

                if (UserHandler.IsDeniedIp(conn))
                {
                    UtilityHandler.InsertLog("注册新会员时因IP被封而被拒绝","游客",6,conn,"password",0,0);
                    Prompt("对不起，你所在的IP段已被拒绝注册或登录本论坛。");
                }

                #endregion
                ruletable = "block";
                regform = "block";
            }
            else
            {
                regform = "none";
                ruletable = "none";
            }
        }
        /// <summary>
        /// Scans the name for each character of the list in turn and returns true at the first one
        /// found. For example, "tom.lee" hits '.' and returns true. Underscore, hyphen and space
        /// are not in the list, so they pass.
        /// </summary>
        private bool HasSpecialChars(string str)
        {
            string check = "!@#$%^&*()+=|\\/?<>,.:;'\"`[]{}";
            for (int i = 0; i < check.Length; i++)
            {
                if (str.IndexOf(check[i]) != -1)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// 不合法的注册名
        /// </summary>
        private bool isRefuse(string refuseString)
        {
            // The loop below overwrites this starting value, because Split always returns at least
            // one element.
            bool sign = true;
            if (refuseString.IndexOf("|") == -1)
            {
                sign = false;
            }
            string[] str1 = refuseString.Split('|');
            for (int i = 0; i < str1.Length; i++)
            {
                // A match needs the lowercased name to contain the entry and to be the same
                // length, so it matches only when the lowercased name equals the entry. With
                // "admin|root", the name "Admin" matches, but "admin1" does not. Only the name is
                // lowercased, so list entries are compared exactly as written.
                if (name.ToLower().IndexOf(str1[i]) != -1 && (name.Length == str1[i].Length))
                {
                    sign = true;
                    break;
                }
                else
                {
                    sign = false;
                }
            }
            return sign;
        }
        /// <summary>
        /// Runs the posted-field checks in order, each reporting through Prompt: Chinese-only
        /// names, the banned word list, length, special characters, password length, email shape,
        /// and then the verify code if isCheckVerifyCode is set.
        /// </summary>
        private void CheckPost()
        {
            // The ChineseNameOnly setting is compared case-insensitively, so "True" and "true"
            // both turn the check on.
            if (Galraria.Utils.Config.Settings["ChineseNameOnly"].ToString().ToLower() == "true")
                if (!Galraria.Utils.RegExp.isChinese(name))
                {
                    Prompt("对不起，注册名只能是2-" + (limit / 2) + "个汉字，不能包含字母或数字！");
                }
            if (isRefuse(RegKeyWord) == true)
            {
                Prompt("对不起！以下词汇不允许当注册名:" + RegKeyWord);
            }
            // Len measures the trimmed name against 3..limit. The message pairs limit letters with
            // limit/2 Chinese characters, so a limit of 16 reads as 3-16 letters or 2-8
            // characters.
            if (Len(name.Trim()) < 3 || Len(name.Trim()) > limit)
            {
                Prompt("请填写注册名，长度为3-" + limit + "个字母及数字或者2-" + (limit / 2) + "个汉字");
            }
            if (HasSpecialChars(name))
            {
                Prompt("注册名只能是字母、数字或中文，不允许包含特殊字符");
            }
            // Measures the password after SqlEncode in Page_Load, so encoding can change its
            // length before this check.
            if (password.Length < 6 || password.Length > 20)
            {
                Prompt("密码应为6-20位");
            }
            // Only requires that an '@' and a '.' appear somewhere, so "a.b@c" passes.
            if (email.IndexOf("@") == -1 || email.IndexOf(".") == -1)
            {
                Prompt("请正确输入电子信箱");
            }
            if (isCheckVerifyCode)
            {
                CheckVerifyCode();
            }
        }

        private IDbDataParameter CreateNameParameter(string value)
        {
            IDbDataParameter p = conn.CreateParameter();
            p.ParameterName = "@name";
            p.DbType = DbType.String;
            p.Value = value;
            return p;
        }

        //此方法用来判断添 加的用户名 或 邮箱等是否已经已经被注册被禁止
        private void SavePost()
        {
            // Validation runs before any database lookup or write.
            CheckPost();
            // A name is refused if any row already has the same UserName; the (int) cast expects
            // the provider to return the count as an int.
            string sql = "select count(*) from " + Galraria.Utils.Fetch.TablePrefix + "user where UserName=@name";
            IDbDataParameter p1 = conn.CreateParameter();
            p1.ParameterName = "@name";
            p1.DbType = DbType.String;
            p1.Value = name;
            int userIsExist = (int)conn.GetScalar(sql, new IDbDataParameter[] { p1 });
            if (userIsExist != 0)
            {
                Prompt("你输入的会员名已经被占用或禁用，请换一个");
            }

            // Applies the same uniqueness rule to UserEmail.
            sql = "select count(*) from " + Galraria.Utils.Fetch.TablePrefix + "user where UserEmail=@email";
            IDbDataParameter p2 = conn.CreateParameter();
            p2.ParameterName = "@email";
            p2.DbType = DbType.String;
            p2.Value = email;
            int emailIsExist = (int)conn.GetScalar(sql, new IDbDataParameter[] { p2 });
            if (emailIsExist != 0)
            {
                Prompt("你输入的电子邮件已经被占用或禁用，请换一个");
            }

            // The ENABLED flag comes from api/1.0/pdo.config when that file exists. A missing
            // file, a read error or a value that is not a bool all leave the flag false.
            bool EnableBlogWhyName = false;
            try
            {
                if (System.IO.File.Exists(Galraria.Utils.Fetch.MapPath("api/1.0/pdo.config")))
                {
                    EnableBlogWhyName = bool.Parse(new Galraria.Utils.Config("api/1.0/pdo.config")["ENABLED"]);
                }
            }
            catch
            {
                EnableBlogWhyName = false;
            }

            if (EnableBlogWhyName)
            {
                try
                {
                    // Loads PDOAction by reflection and asks it to vet the name and email before
                    // the local insert; any exception message is passed to Throw.
                    IPDOAction blog = (IPDOAction)System.Reflection.Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
                    blog.CheckName(name, email);
                }
                catch (System.Exception ee)
                {
                    Throw(ee.Message);
                }
            }

            string info = UserHandler.MakeupUserInfo(homepage, qq, msn, telephone, mobile, address);
            // Removes tab characters (char 9) from the avatar value before it is stored.
            string fav = SqlEncode(face).Replace(((char)9).ToString(), "");

            // For example, "" becomes "32", "200" becomes "128", and "64" stays "64". A
            // non-numeric value makes int.Parse throw here, outside the insert's try block.
            facewidth = ("0" == facewidth || facewidth == null || facewidth.Trim().Length == 0 ? "32" : facewidth);
            faceheight = ("0" == faceheight || faceheight == null || faceheight.Trim().Length == 0 ? "32" : faceheight);
            facewidth = int.Parse(facewidth) > 128 ? "128" : facewidth;
            faceheight = int.Parse(faceheight) > 128 ? "128" : faceheight;

            // New accounts are stored as inactive (0) when RequireActivateForNewbie is true, and
            // active (1) otherwise.
            int isActivated = (bool.Parse(config["RequireActivateForNewbie"]) ? 0 : 1);
            int _defaultExp = (int.Parse(config["ExperienceForNewRegister"]));
            int _defaultMny = (int.Parse(config["MoneyForNewRegister"]));
            bool calculate = false;
            // When a referrer was given, loads that user, reads their role settings, and credits
            // them through CalculateExtExperience with the Regist action. The calculate flag then
            // records that the referrer name should be stored.
            if (referrer != "")
            {
                Galraria.bbs.Entity.User user = new Galraria.bbs.Entity.User(referrer, conn);
                groupstrategy g = new groupstrategy();
                g.InitUserRole(conn, 0, (uint)user.RoleId, (uint)user.UserID, user.Experience);

                // An empty experience strategy for the referrer's role means user groups have not
                // been configured.
                if (g.UserRole_exp_strategy == null || g.UserRole_exp_strategy.Length == 0)
                    UtilityHandler.Prompt("无法读取用户角色设置，请登录后台用户组管理设置。");

                UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.Regist, user, conn, base.user.UserBaseStrategy);
                calculate = true;
            }
            try
            {

                string strsql = string.Empty;
                // This comparison is case-sensitive and needs exactly "True", unlike the
                // ChineseNameOnly check. When it matches, the insert also writes the invite code
                // column.
                if (Galraria.Utils.Config.Settings["EnableUsedInvite"].ToString() == "True")
                {
                    // Columns and placeholders pair by position: UserLogins gets the integer
                    // @isActivated1, isactivated gets the boolean @isActivated2, and both
                    // UserLastIP and firstip get the current IP.
                    strsql = "insert into " + Galraria.Utils.Fetch.TablePrefix + "user (referrer,[UserLastIP], [UserLogins], [isactivated],[UserInfo], [UserSign], [firstip],[UserQuesion], [UserAnswer], [truename],[UserFace],[UserWidth],[UserHeight],[UserMoney],UserSex,UserEmail,[UserPassword],UserEP,[UserGroupID], UserName,[code]) values " +
                        "(@referrer,@UserIp2,@isActivated1,@isActivated2,@info,@signature,@UserIp1,@question,@answer,@truename,@userface,@facewidth,@faceheight,@defaultMny,@sex,@email,@password,@defaultExp,@UserGroupID, @name,@code)";
                }
                else
                {
                    strsql = "insert into " + Galraria.Utils.Fetch.TablePrefix + "user (referrer,[UserLastIP], [UserLogins], [isactivated],[UserInfo], [UserSign], [firstip],[UserQuesion], [UserAnswer], [truename],[UserFace],[UserWidth],[UserHeight],[UserMoney],UserSex,UserEmail,[UserPassword],UserEP,[UserGroupID], UserName) values " +
                         "(@referrer,@UserIp2,@isActivated1,@isActivated2,@info,@signature,@UserIp1,@question,@answer,@truename,@userface,@facewidth,@faceheight,@defaultMny,@sex,@email,@password,@defaultExp,@UserGroupID, @name)";
                }

                IDbDataParameter p = conn.CreateParameter();
                p.ParameterName = "@name";
                p.DbType = DbType.String;
                p.Size = 50;
                p.Value = name;

                IDbDataParameter p3 = conn.CreateParameter();
                p3.ParameterName = "@password";
                p3.DbType = DbType.String;
                p3.Size = 50;
                // Stores the MD5 hash of the SqlEncoded password, not the password itself; the
                // security answer at p13 is hashed the same way.
                p3.Value = Galraria.Utils.Text.MD5(password);

                IDbDataParameter p4 = conn.CreateParameter();
                p4.ParameterName = "@defaultExp";
                p4.DbType = DbType.Int32;
                p4.Size = 4;
                p4.Value = _defaultExp;

                IDbDataParameter p5 = conn.CreateParameter();
                p5.ParameterName = "@defaultMny";
                p5.DbType = DbType.Int32;
                p5.Size = 4;
                p5.Value = _defaultMny;

                IDbDataParameter p6 = conn.CreateParameter();
                p6.ParameterName = "@sex";
                p6.DbType = DbType.Boolean;
                // Only "1" maps to true; any other posted value maps to false.
                p6.Value = ((sex == "1") ? true : false);

                IDbDataParameter p7 = conn.CreateParameter(); //E-mail
                p7.ParameterName = "@email";
                p7.DbType = DbType.String;
                p7.Size = 255;
                p7.Value = email;

                IDbDataParameter p8 = conn.CreateParameter(); //userface
                p8.ParameterName = "@userface";
                p8.DbType = DbType.String;
                p8.Size = 255;
                p8.Value = fav;

                IDbDataParameter p9 = conn.CreateParameter();
                p9.ParameterName = "@facewidth";
                p9.DbType = DbType.Int32;
                p9.Size = 4;
                p9.Value = int.Parse(facewidth);

                IDbDataParameter p10 = conn.CreateParameter();
                p10.ParameterName = "@faceheight";
                p10.DbType = DbType.Int32;
                p10.Size = 4;
                p10.Value = int.Parse(faceheight);

                IDbDataParameter p12 = conn.CreateParameter();
                p12.ParameterName = "@question";
                p12.DbType = DbType.String;
                p12.Size = 50;
                p12.Value = question;

                IDbDataParameter p13 = conn.CreateParameter();
                p13.ParameterName = "@answer";
                p13.DbType = DbType.String;
                p13.Size = 50;
                p13.Value = Galraria.Utils.Text.MD5(answer);

                IDbDataParameter p15 = conn.CreateParameter();
                p15.ParameterName = "@truename";
                p15.DbType = DbType.String;
                p15.Size = 10;
                p15.Value = truename;

                IDbDataParameter p18 = conn.CreateParameter();
                p18.ParameterName = "@info";
                p18.DbType = DbType.String;
                p18.Value = info;

                IDbDataParameter p19 = conn.CreateParameter();
                p19.ParameterName = "@signature";
                p19.DbType = DbType.String;
                p19.Value = signature;

                IDbDataParameter p21 = conn.CreateParameter();
                p21.ParameterName = "@UserIp1";
                p21.DbType = DbType.String;
                p21.Size = 15;
                p21.Value = Galraria.Utils.Fetch.UserIp;

                IDbDataParameter p22 = conn.CreateParameter();
                p22.ParameterName = "@UserIp2";
                p22.DbType = DbType.String;
                p22.Size = 15;
                p22.Value = Galraria.Utils.Fetch.UserIp;

                IDbDataParameter p23 = conn.CreateParameter();
                p23.ParameterName = "@isActivated1";
                p23.DbType = DbType.Int32;
                p23.Size = 4;
                p23.Value = isActivated;

                IDbDataParameter p24 = conn.CreateParameter();
                p24.ParameterName = "@isActivated2";
                p24.DbType = DbType.Boolean;
                p24.Value = ((isActivated == 1) ? true : false);

                // Its value is assigned below, once calculate is known.
                IDbDataParameter p25 = conn.CreateParameter();
                p25.ParameterName = "@referrer";
                p25.DbType = DbType.String;
                p25.Size = 50;

                IDbDataParameter p26 = conn.CreateParameter();
                p26.ParameterName = "@UserGroupID";
                p26.DbType = DbType.Int32;
                p26.Size = 4;
                // Every new member starts in user group 9; SaveLogin below also receives 9.
                p26.Value = int.Parse("9");

                IDbDataParameter p27 = conn.CreateParameter();
                p27.ParameterName = "@code";
                p27.DbType = DbType.String;
                p27.Value = code;

                // The referrer name is stored only when the referrer branch above ran; otherwise
                // an empty string is stored.
                if (calculate)
                    p25.Value = referrer;
                else
                    p25.Value = "";

                // Both arrays list the parameters in the same order as the placeholders in VALUES,
                // which matters for providers that bind by position. The invite variant adds p27
                // for @code at the end.
                if (Galraria.Utils.Config.Settings["EnableUsedInvite"].ToString() == "True")
                {
                    conn.ExecuteNonQuery(strsql, new IDbDataParameter[] { p25, p22, p23, p24, p18, p19, p21, p12, p13, p15, p8, p9, p10, p5, p6, p7, p3, p4, p26, p, p27 });
                }
                else
                {
                    conn.ExecuteNonQuery(strsql, new IDbDataParameter[] { p25, p22, p23, p24, p18, p19, p21, p12, p13, p15, p8, p9, p10, p5, p6, p7, p3, p4, p26, p });
                }

            }
            catch (System.Exception ex)
            {
                // A failed insert reports the exception message and leaves SavePost before
                // statistics or rewards are touched.
                Throw(ex.Message);
                return;
            }
            // The new id is read back by user name after the insert.
            int newUserId = 0;
            if (newUserId == 0)
            {
                newUserId = (int)conn.GetScalar("select userid from " + Galraria.Utils.Fetch.TablePrefix + "user where username=@name", new IDbDataParameter[] { CreateNameParameter(name) });
            }
            // An id of zero or less means the row just inserted could not be found by name.
            if (newUserId <= 0)
            {
                new Galraria.Utils.Terminator().Throw("注册失败——无法获取新注册用户的ID，可能用户表的结构已被更改！");
                return;
            }

            // Reads the two site statistics, records this name as the newest user, and increments
            // the user count; for example, "120" becomes "121".
            string[] keys = new string[]{"NewUserName","Users"};
            string[] values = StatisticHandler.GetValues(keys);
            values[0] = name;
            values[1] = (int.Parse(values[1]) + 1).ToString();
            StatisticHandler.SetValues(keys,values);
            
            string retValue = "";
            // Registers the same data with PDOAction, passing the SqlEncoded password rather than
            // its hash, then logs in there. retValue from that login is passed on to the final
            // prompt.
            if (EnableBlogWhyName)
            {
                try
                {
                    IPDOAction blog = (IPDOAction)System.Reflection.Assembly.Load("Galraria.bbs.API.PDO").CreateInstance("Galraria.bbs.API.PDO.PDOAction");
                    blog.RegUser(name, password, _defaultExp, _defaultMny, sex, email, fav, question, answer, truename, info, signature, Galraria.Utils.Fetch.UserIp, Galraria.Utils.Fetch.UserIp, isActivated, isActivated == 1, calculate ? referrer : "");
                    blog.Login(name, password, 0, ref retValue);
                }
                catch (System.Exception ex)
                {
                    Prompt(ex.Message);
                }
            }
            // SetCodeData must run first to fill the amounts. The inviter is then credited by id,
            // the new member by name, and the code is marked with the new member's id.
            if (Galraria.Utils.Config.Settings["EnableUsedInvite"].ToString() == "True")
            {
                SetCodeData(code);
                UserHandler.UpdateMoneyAndEP(conn, userid, intmoney, intUserEP);
                int invitedId = (int)conn.GetScalar("select userid from " + Galraria.Utils.Fetch.TablePrefix + "user where username=@name", new IDbDataParameter[] { CreateNameParameter(name) });
                UserHandler.UpdateMoneyAndEP(conn, name, intmoney1, intUserEP1);
                Galraria.bbs.Entity.InviteCode.updateState(conn, invitedId, name, code);
            }

            //添加经验基础值
            conn.ExecuteNonQuery("insert into " + Galraria.Utils.Fetch.TablePrefix + "exexp(username) values(@name)", new IDbDataParameter[] { CreateNameParameter(name) });

            // Builds a SET list from exexp.xml: each Item with a non-empty Name adds
            // "Field=Initialization", with the initial value parsed as an integer. For example,
            // two items give "a=0,b=10", which then updates the row just inserted for this name.
            string path = Galraria.Utils.Fetch.MapPath("files/localfiles/exexp.xml");
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(path);

            string kk = "";

            foreach (System.Xml.XmlElement ele in doc.GetElementsByTagName("Item"))
            {
                if (ele.SelectSingleNode("Name").InnerText != null && ele.SelectSingleNode("Name").InnerText != string.Empty)
                {
                    string setsql = ele.SelectSingleNode("Field").InnerText + "=" + int.Parse(ele.SelectSingleNode("Initialization").InnerText);
                    if (kk == "")
                    {
                        kk = kk + setsql;
                    }
                    else
                    {
                        kk = kk + "," + setsql;
                    }
                }
            }
            conn.ExecuteNonQuery("update " + Galraria.Utils.Fetch.TablePrefix + "exexp set " + kk + " where username=@name", new IDbDataParameter[] { CreateNameParameter(name) });

            // Inactive accounts get only a pending-approval message and are not logged in.
            if (isActivated == 0)
            {
                UtilityHandler.Prompt(
                    "您已经顺利通过注册。<span style='color:red'>论坛目前设置新注册会员需要审核通过才能使用，请牢记注册信息，待管理员审核激活后才可登录。</span>",
                    "注册成功",
                    "返回首页," + Rewrite("index.aspx", "index" + Extension),
                    Rewrite("index.aspx", "index" + Extension), false, "", false, retValue
                );
            }
            else
            {
                // Active accounts are logged in at once with the new id, group 9, the starting
                // experience and money, the hashed password, a value from GetRanPas and the
                // current IP.
                UserHandler.SaveLogin("0", "0", "0", "0", "0", "", name, newUserId, 9, 9, _defaultExp, _defaultMny, Galraria.Utils.Text.MD5(password), DateTime.Now, -1, "", "", "", 0, 0, 0, UserHandler.GetRanPas(), Galraria.Utils.Fetch.UserIp, conn);

                // When WaitMinutesToPostAfterReg is 0 the member is told they can post now;
                // otherwise the message states the wait in minutes.
                if (int.Parse(config["WaitMinutesToPostAfterReg"]) == 0)
                {
                    UtilityHandler.Prompt(
                        "恭喜您已经顺利通过注册，您现在就可以发帖了。注册成功",
                        "注册成功",
                        "返回首页," + Rewrite("index.aspx", "index" + Extension),
                        Rewrite("index.aspx", "index" + Extension), false, "", false, retValue);
                }
                else
                {
                    UtilityHandler.Prompt(
                        "恭喜您已经顺利通过注册，您现在可以参与到本论坛了。<br /><span class='t2'>但论坛规定新会员必须注册" + config["WaitMinutesToPostAfterReg"] + "分钟后才能发帖。</span>",
                        "注册成功",
                        "返回首页," + Rewrite("index.aspx", "index" + Extension),
                        Rewrite("index.aspx", "index" + Extension), false, "", false, retValue);
                }
            }
        }

        /// <summary>
        /// Looks up the invite code's owner and the reward amounts configured for that owner's user
        /// group. SQL Server and other providers get different join syntax, the latter nesting the
        /// inner join in parentheses. The code is SqlEncoded and placed in the SQL text. If several
        /// rows match, the last row's values remain; if none match, the fields keep their earlier
        /// values.
        /// </summary>
        private void SetCodeData(string strCode)
        {
            string sql = string.Empty;
            if (conn.Provider == Galraria.Utils.DbProviderEnum.SqlServer)
            {
                sql = "select I.InvitorAddMoney,C.userid,I.InvitorAddEP,I.InvitedAddMoney,I.InvitedAddEP from " + Galraria.Utils.Fetch.TablePrefix + "inviteCode as C Inner Join ";
                sql += Galraria.Utils.Fetch.TablePrefix + "user as U on U.userid=C.userid Join " + Galraria.Utils.Fetch.TablePrefix + "inviteRegsetting I on I.usergroupid=U.usergroupid where C.code='" + Galraria.Utils.Text.SqlEncode(strCode) + "'";
            }
            else
            {
                sql = "select I.InvitorAddMoney,C.userid,I.InvitorAddEP,I.InvitedAddMoney,I.InvitedAddEP from " + Galraria.Utils.Fetch.TablePrefix + "inviteCode as C Inner Join (";
                sql += Galraria.Utils.Fetch.TablePrefix + "user as U Inner Join " + Galraria.Utils.Fetch.TablePrefix + "inviteRegsetting I on I.usergroupid=U.usergroupid) on U.userid=C.userid  where C.code='" + Galraria.Utils.Text.SqlEncode(strCode) + "'";
            }
            IDataReader reader = conn.GetReader(sql);
            using (reader)
            {
                while (reader.Read())
                {
                    userid = int.Parse(reader["userid"].ToString());
                    intmoney = int.Parse(reader["InvitorAddMoney"].ToString());
                    intUserEP = int.Parse(reader["InvitorAddEP"].ToString());
                    intmoney1 = int.Parse(reader["InvitedAddMoney"].ToString());
                    intUserEP1 = int.Parse(reader["InvitedAddEP"].ToString());
                }
            }
        }

        /// <summary>
        /// Writes the name limit into a script block so the page's client-side checks can use it,
        /// and takes the referrer from the "ref" query value.
        /// </summary>
        private void InitStatus()
        {
            string init = "<script language='javascript'>";
            init += "var limit = " + limit;
            init += ";</script>";
            this.Page.RegisterClientScriptBlock("javascript", init);

            referrer = Get("ref");
        }

        protected override void OnInit(EventArgs e)
        {
            // CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
            InitializeComponent();
            // InitializeComponent attaches Page_Load before the base initialization runs.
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

        // 是否匹配要求
        public bool RegChnOnly
        {
            get
            {
                // The ChineseNameOnly setting is compared case-insensitively, as in CheckPost.
                if (Galraria.Utils.Config.Settings["ChineseNameOnly"].ToString().ToLower() == "true")
                    return true;
                return false;
            }
        }

        private void Page_Load(object sender, System.EventArgs e)
        {

            // Loads the banned-name list on every request, ahead of CheckPost.
            RegKeyWord = Galraria.Utils.Config.Settings["RegKeyWordFilter"];

            #region 检查是否允许该IP注册

            // The registration IP ban is checked on every request, for both page views and
            // submissions.
            if (UserHandler.IsDeniedRegIp(conn))
            {
                UtilityHandler.InsertLog("注册论坛时因IP被封而被拒绝", "", 6, conn, "", 0, 0);
                UtilityHandler.Prompt("对不起，你所在的IP段已被拒绝注册本论坛。");
            }

            #endregion



            // Any one of the three required fields being empty is treated as a page view, not as a
            // submission.
            if (Post("name") == "" || Post("password") == "" || Post("email") == "")
            {
                if (!bool.Parse(config["EnableUserRegistration"]))
                {
                    Prompt("论坛暂时不允许注册新会员，请返回。", null, "论坛首页," + Rewrite("index.aspx", "index" + Extension), Rewrite("index.aspx", "index" + Extension), true);
                }
                // Only guests see the form and are traced as viewing the registration page;
                // logged-in users are told they need not register.
                if (user.IsGuest)
                {
                    IsApplyRules();
                    OnlineHandler.TraceUserStatus(user, @"<a href=""user_reg"">注册新会员</a>", -1, conn);
                }
                else
                {
                    Prompt("这里是论坛会员注册页面，您已经登录，不必再注册了", null, "论坛首页," + Rewrite("index.aspx", "index" + Extension), Rewrite("index.aspx", "index" + Extension), true);
                }
                // InitStatus runs in every page-view branch, so the client limit and the referrer
                // are always set.
                InitStatus();
            }
            else
            {
                // The agreement box must post exactly "1".
                if (Post("IsAllow") == "" ||
                    Post("IsAllow") != "1")
                {
                    Prompt("对不起，您只有同意并接受论坛注册协议才能注册！", null, "论坛首页," + Rewrite("index.aspx", "index" + Extension) + "|返回注册页,user_reg.aspx", Rewrite("index.aspx", "index" + Extension), true);
                }

                // Text fields are trimmed where shown, SqlEncoded, and then HtmlEncoded. The
                // password and answer get only SqlEncode because they are hashed, and the avatar
                // sizes get only SqlEncode because they are parsed as integers.
                name = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("name").Trim()));//名字
                password = SqlEncode(Post("password"));
                email = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("email")));
                question = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("question")));
                answer = SqlEncode(Post("answer"));
                truename = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("truename")));
                homepage = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("homepage")));
                qq = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("qq")));
                msn = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("msn")));
                telephone = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("telephone")));
                mobile = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("mobile")));
                address = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("address")));
                face = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("face")));

                facewidth = (SqlEncode(Post("facewidth")));
                faceheight = (SqlEncode(Post("faceheight")));


                referrer = SqlEncode(Post("referrer"));
                sex = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("sex")));
                signature = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("signature")));
                code = Galraria.Utils.Text.HtmlEncode(SqlEncode(Post("InviteCode")));

                // When invites are enabled, the code must pass IsValidCode before SavePost runs.
                if (Galraria.Utils.Config.Settings["EnableUsedInvite"].ToString() == "True")
                {
                    if (UserHandler.IsValidCode(conn, code))
                    {
                        SavePost();
                    }
                    else
                    {
                        Prompt("该邀请码不存在或已被使用!");
                    }
                }
                else
                {
                    SavePost();
                }
            }
            // The title and navigation are set after either branch, and Finish then completes the
            // page.
            _TplHeader_.HtmlTitle = "注册新会员";
            _TplNav_.Add("注册新会员", "");
            Finish();
        }
    }
}
