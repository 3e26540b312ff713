/*
 * Keeps one role's display settings and loads its permission and extended-points strategies,
 * either from the usergroups table or from per-board and per-role files under files/localfiles.
 * Each strategy is a semicolon-separated string with one entry per index, and an entry of "0"
 * means the action is denied. One of InitPop_strategy, InitExp_Pop_strategy or InitUserRole fills
 * UserRole_pop_strategy, and GetLimitValue and ShowPopMsg then read it by index. Every loader
 * skips its work when its cached fields are already set, so an instance keeps the data of the
 * first role it loaded. That holds even if a later call passes a different roleid.
 */
using System;
using System.Data;
using System.Web;
using System.IO;
using System.Text.RegularExpressions;
using Galraria;
using Galraria.Utils;
using Galraria.Data;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;



namespace Galraria.bbs.Handlers
{
    /// <summary>
    /// 角色基本设置类
    /// </summary>
    public class groupstrategy
    {


        /// <summary>
        /// 角色的类型
        /// </summary>
        private uint mType;

        /// <summary>
        /// 角色的类型
        /// </summary>
        public uint Type
        {
            get { return mType; }
            set { mType = value; }
        }

        /// <summary>
        /// 权限设置方式，0：系统设置；1：按角色设置；2：按版面设置
        /// </summary>
        private uint mUseStrag;
        /// <summary>
        /// 权限设置方式，0：系统设置；1：按角色设置；2：按版面设置
        /// </summary>
        public uint UseStrag
        {
            // InitUserRole sets this to 2 when a board-specific file exists and to 1 when only the
            // role file exists. When neither file exists, the value is left as it was.
            get { return mUseStrag; }
            set { mUseStrag = value; }
        }


        /// <summary>
        /// 角色名
        /// </summary>
        private string mRoleName;
        /// <summary>
        /// 角色名
        /// </summary>
        public string RoleName
        {
            get { return mRoleName; }
            set { mRoleName = value; }
        }

        /// <summary>
        /// 角色头衔
        /// </summary>
        private string mTitle;
        /// <summary>
        /// 角色头衔
        /// </summary>
        public string Title
        {
            get { return mTitle; }
            set { mTitle = value; }
        }

        /// <summary>
        /// 该角色所需最低积分数量
        /// </summary>
        private int mLimexp;
        /// <summary>
        /// 该角色所需最低积分数量
        /// </summary>
        public int Limexp
        {
            get { return mLimexp; }
            set { mLimexp = value; }
        }

        /// <summary>
        /// 角色等级
        /// </summary>
        private int mRank;
        /// <summary>
        /// 角色等级
        /// </summary>
        public int Rank
        {
            get { return mRank; }
            set { mRank = value; }
        }

        /// <summary>
        /// 头衔颜色代码，如："#FF0000"
        /// </summary>
        private string mColor;
        /// <summary>
        /// 头衔颜色代码，如："#FF0000"
        /// </summary>
        public string Color
        {
            get { return mColor; }
            set { mColor = value; }
        }


        /// <summary>
        /// 荣誉 勋章
        /// </summary>
        private string mBadge;
        /// <summary>
        /// 荣誉 勋章
        /// </summary>
        public string Badge
        {
            get { return mBadge; }
            set { mBadge = value; }
        }

        /// <summary>
        /// 角色特殊头衔图片
        /// </summary>
        private string mTitlePic;
        /// <summary>
        /// 角色特殊头衔图片
        /// </summary>
        public string TtitlePic
        {
            get { return mTitlePic; }
            set { mTitlePic = value; }
        }

        /// <summary>
        /// 角色图章图片
        /// </summary>
        private string mGroupPic;
        /// <summary>
        /// 角色图章图片
        /// </summary>
        public string GroupPic
        {
            get { return mGroupPic; }
            set { mGroupPic = value; }
        }

        /// <summary>
        /// Cached split of the exp_strategy column, filled by InitExp_strategy or
        /// InitExp_Pop_strategy. Null means it has not been loaded yet, and it is separate from
        /// UserRole_exp_strategy, which comes from a file.
        /// </summary>
        private string[] Exp_strategy;
        /// <summary>
        /// 获取指定用户组的经验值扩展信息
        /// </summary>
        /// <param name="roleid"></param>
        /// <returns></returns>
        public string[] InitExp_strategy(Connection conn, uint roleid)
        {
            // The query runs only while the cache is null. A second call on the same instance
            // returns the first result even when roleid differs.
            if (Exp_strategy == null)
            {
                // roleid is a uint, so the text appended to the query is only decimal digits. The
                // query reads the one column for the row whose id equals roleid.
                IDataReader reader = conn.GetReader("select exp_strategy from " + Fetch.TablePrefix + "usergroups where id = " + roleid.ToString());
                // When no row matches, the reader is closed before the message is shown, so the
                // connection is not left holding an open reader.
                if (!reader.Read())
                {
                    reader.Close();
                    UtilityHandler.Prompt("没有读取到扩展积分配置信息。");
                }
                // Splitting on ';' gives one element per entry, so "1;0;5" becomes ["1","0","5"].
                // An empty column gives a one-element array holding an empty string, not an empty
                // array.
                this.Exp_strategy = reader["exp_strategy"].ToString().Split(new char[]{';'});
                reader.Close();
            }
            return this.Exp_strategy;
        }

        private DataTable mRoleUser;
        /// <summary>
        /// 获取指定用户组的用户
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="roleid"></param>
        /// <returns></returns>
        public DataTable RoleUser(Connection conn, uint roleid)
        {
            // The table is fetched once per instance and reused afterwards, whatever roleid later
            // calls pass.
            if (mRoleUser == null)
            {
                // Only the username column is returned, one row per user whose UserGroupID equals
                // roleid. A role with no users gives an empty table, not null.
                mRoleUser = conn.GetDataTable("select username from " + Fetch.TablePrefix + "user where UserGroupID=" + roleid.ToString());
            }
            return mRoleUser;
        }

        /// <summary>
        /// Extended-points entries taken from the third line of the strategy file read by
        /// InitUserRole. No other method here sets it, and it stays null until that file is read.
        /// </summary>
        public string[] UserRole_exp_strategy;

        /// <summary>
        /// Raw split of the second line of the strategy file. InitUserRole copies its first
        /// StrategyLength.PopStrategy entries into UserRole_pop_strategy.
        /// </summary>
        public string[] mUserRole_pop_strategy;
        /// <summary>
        /// Permission entries of length StrategyLength.PopStrategy, indexed like the cases in
        /// GetLimitValue. It stays null until one of the three loaders runs.
        /// </summary>
        public Strategy UserRole_pop_strategy;
        /// <summary>
        /// Loads only the permission strategy of roleid from the database, skipping the query when
        /// UserRole_pop_strategy is already set.
        /// </summary>
        public void InitPop_strategy(Connection conn, uint roleid)
        {
            if (this.UserRole_pop_strategy == null)
            {
                IDataReader reader = conn.GetReader("select pop_strategy from " + Fetch.TablePrefix + "usergroups where id = " + roleid.ToString());
                if (!reader.Read())
                {
                    reader.Close();
                    UtilityHandler.Prompt("没有读取到扩展积分配置信息。");
                }
                // The split array can be longer than the Strategy. Only its first
                // StrategyLength.PopStrategy entries are copied below, and the rest are dropped.
                string[] arrTemp = reader["pop_strategy"].ToString().Split(new char[]{';'});
                reader.Close();
                // The column must hold at least StrategyLength.PopStrategy entries. Otherwise
                // arrTemp[i] throws IndexOutOfRangeException partway through the copy, leaving a
                // Strategy with only some entries set.
                this.UserRole_pop_strategy = new Galraria.bbs.Entity.Strategy(StrategyLength.PopStrategy);
                for (int i = 0; i < StrategyLength.PopStrategy; i++)
                {
                    this.UserRole_pop_strategy[i] = arrTemp[i];
                }
            }
        }
        /// <summary>
        /// Loads both strategies of roleid with one query. It runs when either cache is null and
        /// then overwrites both, so an Exp_strategy already loaded for another role is replaced.
        /// </summary>
        public void InitExp_Pop_strategy(Connection conn, uint roleid)
        {
            if (Exp_strategy == null || UserRole_pop_strategy == null)
            {
                // Both columns come from the same row, so the two strategies always describe the
                // same role.
                IDataReader reader = conn.GetReader("select pop_strategy, exp_strategy from " + Fetch.TablePrefix + "usergroups where id = " + roleid.ToString());
                if (!reader.Read())
                {
                    reader.Close();
                    UtilityHandler.Prompt("没有读取到扩展积分配置信息。");
                }
                this.Exp_strategy = reader["exp_strategy"].ToString().Split(new char[]{';'});
                // The permission string is split before the reader is closed, because the reader's
                // columns can no longer be read after Close.
                string[] arrTemp = reader["pop_strategy"].ToString().Split(new char[]{';'});
                reader.Close();
                // As in InitPop_strategy, the copy needs at least StrategyLength.PopStrategy
                // entries, and any extra entries are ignored.
                this.UserRole_pop_strategy=new Galraria.bbs.Entity.Strategy (StrategyLength.PopStrategy);
                for (int i = 0; i < StrategyLength.PopStrategy; i++)
                {
                    this.UserRole_pop_strategy[i] = arrTemp[i];
                }
            }
        }


        /// <summary>
        /// 初始化用户角色的扩展积分配置
        /// </summary>
        /// <param name="conn">数据库链接</param>
        /// <param name="boardid">版面id</param>
        /// <param name="roleid">角色id</param>
        /// <param name="userid">用户id</param>
        /// <param name="userep">用户经验值</param>
        public void InitUserRole(Connection conn, uint boardid, uint roleid, uint userid, int userep)
        {
            // The guard checks UserRole_exp_strategy, which only this method fills. So the files
            // are still checked even when UserRole_pop_strategy was already loaded from the
            // database.
            if(this.UserRole_exp_strategy == null || this.UserRole_pop_strategy == null)
            {
                //检查 角色权限设置存储文件是否存在
                string filepath;
                // The board-and-role file name is built from both ids and passed through
                // Fetch.MapPath twice. For board 5 and role 7 the relative name is
                // "files/localfiles/board_id-5-usergroups_id-7.xml".
                filepath = Fetch.MapPath(Fetch.MapPath("files/localfiles/board_id-" + boardid.ToString() + "-usergroups_id-" + roleid.ToString() + ".xml"));
                // The board-specific file is checked first, so it takes precedence over the
                // role-wide file whenever both exist.
                if (System.IO.File.Exists(filepath))
                {
                    this.UseStrag = 2;
                }
                else
                {
                    // Fallback name depends only on the role; for role 7 it is
                    // "files/localfiles/usergroups_pop_7.xml".
                    filepath = Fetch.MapPath(Fetch.MapPath("files/localfiles/usergroups_pop_" + roleid.ToString() + ".xml"));
                    if (System.IO.File.Exists(filepath))
                    {
                        this.UseStrag = 1;
                    }
                    else
                    {
                        // With neither file present, nothing is loaded and UserRole_pop_strategy
                        // keeps its previous value. If it was null, GetLimitValue will find it
                        // null unless another loader fills it.
                        return;
                    }
                }

                //读取 角色权限设置存储文件
                string _fileContent = "";
                // The whole file is read as plain text, and the using block disposes the reader
                // before parsing starts. Despite the .xml extension, the content is treated as
                // lines, not parsed as XML.
                using (StreamReader sr = new StreamReader(filepath))
                {
                    _fileContent = sr.ReadToEnd();
                }
                // Lines are split on "\r\n" only. The file needs CRLF line endings and at least
                // four lines: [0] a number, [1] the permission string, [2] the extended-points
                // string, [3] a number. With bare "\n" endings, everything lands in arrText[0] and
                // reading arrText[1] throws IndexOutOfRangeException.
                string[] arrText = Regex.Split(_fileContent, "\r\n");


                uint dboardid = roleid;
                uint duserRole = uint.Parse(arrText[3]);
                uint duseStrag = uint.Parse(arrText[0]);
                this.UserRole_exp_strategy = arrText[2].Split(new char[] { ';' });
                this.mUserRole_pop_strategy = arrText[1].Split(new char[] { ';' });

                // A short permission line shows this message, pointing the administrator to the
                // back-end settings. The copy at the end of this method still needs
                // StrategyLength.PopStrategy entries.
                if (this.mUserRole_pop_strategy.Length < StrategyLength.PopStrategy)
                {
                    UtilityHandler.Prompt("权限设置项异常，您可以进入后台，在版面角色和用户组基本权限查看哪一项未设置。");
                }

                if (userid != 0 && dboardid == roleid && userep > duserRole && duseStrag == 3)
                {
                    // 更新用户的角色设置
                    conn.Execute("update " + Fetch.TablePrefix + "user set UserGroupID=" + "" + conn.GetScalar("SELECT TOP 1 id FROM " + Fetch.TablePrefix + "usergroups where type=3 and limexp <" + userep.ToString() + " ORDER BY limexp DESC") + " where userid=" + userid.ToString() + " AND usergroupid>3");

                    // The update's subquery picks the usergroups row with type 3 and the highest
                    // limexp strictly below userep. The update changes only users whose
                    // usergroupid is above 3. The cookie is then refreshed from the database, so
                    // it carries whatever group the user ends up in, even when the update changed
                    // nothing.
                    HttpCookie ck_user = Cookie.Get("user");
                    if (ck_user != null)
                    {
                        // The roleid value in the "user" cookie is overwritten with the stored
                        // usergroupid as text. Cookie.Save then sends the changed cookie back, so
                        // later requests see the new group.
                        ck_user.Values["roleid"] = conn.GetScalar("select top 1 usergroupid from " + Fetch.TablePrefix + "user where userid=" + userid.ToString()).ToString();

                        Cookie.Save(ck_user);
                    }
                }

                // A new Strategy replaces any earlier one, and it is filled from the file's
                // permission line. If that line has fewer than StrategyLength.PopStrategy entries,
                // the loop throws IndexOutOfRangeException.
                this.UserRole_pop_strategy = new Strategy(StrategyLength.PopStrategy);
                for (int i = 0; i < StrategyLength.PopStrategy; i++)
                {
                    this.UserRole_pop_strategy[i] = this.mUserRole_pop_strategy[i];
                }
            }
        }

        /// <summary>
        /// Static check on a raw semicolon-separated string, with no use of instance state. Only an
        /// entry exactly equal to "0" counts as denied; "", "00" or " 0" all return true.
        /// </summary>
        public static bool GetUserPopStrategy(string popstr, int index)
        {
            string[] arrStrategy = popstr.Split(new char[]{';'});
            // Only indices past the end are caught here. A negative index is not checked and makes
            // arrStrategy[index] throw IndexOutOfRangeException.
            if (index >= arrStrategy.Length)
            {
                UtilityHandler.Prompt("角色权限初始化出错,权限数组下标越界.");
            }
            if ("0" != arrStrategy[index])
            {
                return true;
            }
            else 
            {
                return false;
            }
        }

        /// <summary>
        /// 获取一个扩展积分权限的值
        /// </summary>
        /// <param name="IsGetValue">返回值是否为数值</param>
        /// <param name="AccessIndex">权限数组下标</param>
        /// <returns>权限值</returns>
        public string GetLimitValue(bool IsGetValue, params int[] AccessIndex)
        {
            // Every branch below reads UserRole_pop_strategy, so one of the loaders must have run
            // first. Otherwise indexing the null field throws NullReferenceException.
            if (UserRole_pop_strategy == null)
            {
                UtilityHandler.Prompt("变量UserRole_pop_strategy尚未初始化。");
            }

            // The indices are handled in the order given. With IsGetValue true, the value of the
            // first index that has a case is returned, and indices without a case are skipped. For
            // example, (true, 99, 23) skips 99 and returns entry 23. With IsGetValue false, each
            // listed index whose entry is "0" shows its own message, and the loop goes on to the
            // next index.
            for (int i = 0; i < AccessIndex.Length; i++)
            {
                switch (AccessIndex[i])
                {
                    case 0://0浏览权限
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            // In check mode only an entry of exactly "0" counts as denied. Any
                            // other text, including an empty entry, lets the loop continue
                            // silently.
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt( "对不起,您当前没有访问论坛的权限。");
                            }
                        }
                        break;
                    case 23://23发表新主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有发表新主题的权限。");
                            }
                        }
                        break;
                    case 21://21发表新投票
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt( "对不起,您当前没有发表投票的权限。");
                            }
                        }
                        break;

                    case 22://参与投票
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt( "对不起,您当前没有参与投票的权限。");
                            }
                        }

                        break;
                    case 24://参与主题回复
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt( "对不起,您当前没有回复主题的权限。");
                            }
                        }
                        break;
                    case 33://引用回帖
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt( "对不起,您当前没有引用回帖的权限。");
                            }
                        }
                        break;
                    case 1://查看用户资料
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt( "对不起,您当前没有查看用户资料的权限。");
                            }
                        }
                        break;

                    case 4://切换风格
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有切换风格的权限。");
                            }
                        }
                        break;

                    case 5://在线统计
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                // This case uses UtilityHandler.UserAlert instead of Prompt,
                                // unlike every other case, so a denial of index 5 is reported
                                // through a different call.
                                UtilityHandler.UserAlert("对不起,您当前没有查看在线名单的权限。");
                            }
                        }
                        break;

                    case 6://在线列表
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有查看在线列表的权限。");
                            }
                        }
                        break;

                    case 13://发送短消息
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有发送短消息的权限。");
                            }
                        }
                        break;

                    case 32://浏览精华
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有查看精华帖的权限。");
                            }
                        }
                        break;
                    case 34://编辑主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有编辑主题的权限。");
                            }
                        }
                        break;
                    case 35://编辑回帖
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有编辑回帖的权限。");
                            }
                        }
                        break;
                    case 36://删除主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有删除主题的权限。");
                            }
                        }
                        break;

                    case 37://删除回帖
                        if (IsGetValue)
                        {
                            // Every case has this same shape: return the raw entry in value mode,
                            // or show a denial message when the entry is "0" in check mode. A new
                            // index needs its own case, or it is skipped in both modes.
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有删除回帖的权限。");
                            }
                        }
                        break;

                    case 38://转移主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有转移主题的权限。");
                            }
                        }
                        break;
                    case 39://锁定主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有锁定主题的权限。");
                            }
                        }
                        break;
                    case 40://置顶主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有置顶主题的权限。");
                            }
                        }
                        break;

                    case 41://精华主题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有设置主题精华的权限。");
                            }
                        }
                        break;

                    case 42://取消锁定
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有取消主题锁定的权限。");
                            }
                        }
                        break;

                    case 43://取消置顶
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {

                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有取消主题置顶的权限。");
                            }
                        }
                        break;

                    case 44://取消精华
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有取消精华主题的权限。");
                            }
                        }
                        break;


                    // Index 58 is handled like the others even though it sits after 44 in the
                    // list. The order of the cases does not matter, because each index matches
                    // only its own case.
                    case 58://修饰字体主题标题
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有修饰主题标题的权限。");
                            }
                        }
                        break;


                    case 46://总置顶
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有总置顶主题的权限。");
                            }
                        }
                        break;

                    case 47://取消总置顶
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有取消总置顶主题的权限。");
                            }
                        }
                        break;
                    case 18://发表投票
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                // This message has the same wording as case 21. Both indices give
                                // the same text when denied, so only the index passed in tells
                                // them apart.
                                UtilityHandler.Prompt("对不起,您当前没有发表投票的权限。");
                            }
                        }
                        break;

                    case 19://发表PK
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有发表PK的权限。");
                            }
                        }
                        break;
                    case 20://发表交易
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有发表交易的权限。");
                            }
                        }
                        break;

                    case 51://查看隐藏版面
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有查看隐藏版面的权限。");
                            }
                        }
                        break;
                    case 54://下载附件
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有下载附件的权限。");
                            }
                        }
                        break;

                    case 55://单帖屏蔽
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有单帖屏蔽的权限。");
                            }
                        }
                        break;
                    case 56://解除屏蔽
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有解除主题屏蔽的权限。");
                            }
                        }
                        break;
                    case 57://推荐帖子
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有推荐主题帖子的权限。");
                            }
                        }
                        break;
                    // This case has no inline label; its message refers to creating a circle.
                    case 53:
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有创建圈子的权限。");
                            }
                        }
                        break;
                    // This case has no inline label; its message refers to raising a post.
                    case 59:
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有提升帖子的权限。");
                            }
                        }
                        break;

                    case 60://查看flash
                        if (IsGetValue)
                        {
                            return UserRole_pop_strategy[AccessIndex[i]];
                        }
                        else
                        {
                            if (UserRole_pop_strategy[AccessIndex[i]] == "0")
                            {
                                UtilityHandler.Prompt("对不起,您当前没有查看flash的权限。");
                            }
                        }
                        break;
                }

            }

            // "0" is returned when value mode finds no index with a case, and in check mode it is
            // the return value every time. So the return value of a check-mode call carries no
            // information.
            return "0";
        }

        /// <summary>
        /// Runs GetLimitValue in check mode and discards the result. It exists only to show a
        /// denial message for any listed index whose entry is "0".
        /// </summary>
        public void ShowPopMsg(params int[] AccessIndex)
        {
            this.GetLimitValue(false, AccessIndex);
        }
    }
}
