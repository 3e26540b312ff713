/*
 * Streams one forum attachment, chosen by the attachid query value, after checking where the
 * request came from, the topic's experience and board view limits, and the reader's group download
 * permission. Page_Load calls atachfuns and sends the images/worn.gif picture in its place
 * whenever that returns false. atachfuns reads the upfile row, then the joined topic and board
 * row, and sets isfelf and isboardmast, which the permission checks further down read. It then
 * counts the download, picks a content type from the extension and writes the file, charging the
 * Download action through a strategy built for the topic's author.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Text;

using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
namespace Galraria.bbs.UI.Forum
{
	public class attach : Galraria.Utils.Origin
	{
		/// <summary>
		/// Set when a signed-in user's name equals the topic's poster name, ignoring case; the
		/// author skips the group download permission checks.
		/// </summary>
		bool isfelf=false;
		/// <summary>
		/// Holds user.TheUserIsBoardMaster for the poster's name, for signed-in users only; when
		/// true the group download checks are skipped.
		/// </summary>
		bool isboardmast=false;
		private void Page_Load(object sender, System.EventArgs e)
		{
	
			if(!atachfuns())
			{
				// The picture is sent as a download named worn.gif with an image/gif type.
				Response.AddHeader("Content-Disposition","attachment; filename=" + HttpUtility.UrlEncode("worn.gif", System.Text.Encoding.UTF8));
				Response.ContentType="image/gif";
				Response.WriteFile(Fetch.MapPath("images/worn.gif"));
			}
		}
        bool atachfuns()
        {
            // Boolean.Parse throws if the setting is not "true" or "false". When the setting is
            // on, a GET or POST from another domain gets the fallback picture.
            if (Boolean.Parse(config["ProtectAttachLinks"]))
            {
                if (Fetch.IsGetFromAnotherDomain || Fetch.IsPostFromAnotherDomain)
                {
                    return false;
                }
            }

            // Int32.Parse throws if Get returns text that is not a whole number.
            int aid = Int32.Parse(Get("attachid", CheckGetEnum.Int));

            string sql = "select topicid, F_Filename, F_FileType, F_Viewname, F_BoardID from " + Fetch.TablePrefix + "upfile where f_id=" + aid;
            IDataReader dr = conn.GetReader(sql);
            // An id with no upload row ends with the fallback picture, and the reader is closed
            // first.
            if (!dr.Read())
            {
                dr.Close();
                return false;
            }
            int tid = (int)dr["topicid"];
            string filepath = Fetch.PathUpSeek + "/" + Config.uploadfiles + dr["F_Filename"];
            string filename = dr["F_Viewname"].ToString();
            string filetype = dr["F_FileType"].ToString();
            // The upload row's board, not the topic's board, selects the current user's role
            // strategy below.
            uint attachBoardid = uint.Parse(dr["F_BoardID"].ToString());
            dr.Close();

            #region  核查下载权限
            User user = Galraria.bbs.Entity.User.Current;

            groupstrategy strategy = new groupstrategy();
            strategy.InitUserRole(conn, attachBoardid, (uint)user.RoleId, (uint)user.UserID, user.Experience);
            if (strategy.UserRole_exp_strategy == null || strategy.UserRole_pop_strategy == null)
            {
                return false;
            }

            // These stay empty if the topic join finds no row. An empty authorboard later becomes
            // board "0" for the author's strategy.
            string authorname = "", authorboard = "";
            //所有用户（含游客）均需核查主题经验与版块查看权限
            {
                //取得帖子发表的版块ID，以提取版块管理员权限
                sql = "select " + Fetch.TablePrefix + "topic.boardid as bboardid," + Fetch.TablePrefix + "topic.PostUserName, " + Fetch.TablePrefix + "topic.limitexp, " + Fetch.TablePrefix + "board.browserequire from " + Fetch.TablePrefix + "topic, " + Fetch.TablePrefix + "board where " + Fetch.TablePrefix + "topic.topicid=" + tid + " and " + Fetch.TablePrefix + "topic.boardid=" + Fetch.TablePrefix + "board.boardid";

                dr = conn.GetReader(sql);
                // With no topic row, the experience and view checks are skipped, and isfelf and
                // isboardmast stay false.
                if (dr.Read())
                {
                    authorname = dr["PostUserName"].ToString();
                    // A guest, UserID 0, never counts as the author.
                    if (user.UserID != 0 && user.Name.ToLower() == authorname.ToLower())
                    {
                        isfelf = true;
                    }
                    authorboard = dr["bboardid"].ToString();

                    // 判断是否是有管理权限可以直接下载.
                    isboardmast = user.UserID != 0 && user.TheUserIsBoardMaster(authorname);
                    #region 
                    int l = Math.Max(0, user.Experience); //用户经验

                    // Negative values on either side count as 0. With limitexp 0, a user at -5
                    // passes because 0 < 0 is false. With limitexp 10, a user at 8 is refused.
                    if (Math.Max(0, l) < Math.Max(0, (int)dr["limitexp"]))
                    {
                        return false; //本主题低于最小论坛经验要求
                    }
                    else if (user.Power < (int)dr["browserequire"])
                    {
                        return false; //本版已设置查看权限
                    }
                    #endregion
                }
                dr.Close();

            }
            #endregion
            // Files of type "1" are not counted. The counter rises before the file's existence on
            // disk is checked.
            if (filetype != "1")
            {
                conn.Execute("update " + Fetch.TablePrefix + "upfile set F_DownNum=F_DownNum+1 where f_id=" + aid);
            }
            conn.Close();
            if (!System.IO.File.Exists(Server.MapPath(filepath)))
            {
                return false;
            }

            bool isImage = false;
            // Everything from the last dot on, with its case kept. "a.JPG" gives ".JPG", which
            // falls to the octet-stream default.
            string ext = filepath.Remove(0, filepath.LastIndexOf("."));
            string viewType = string.Empty;
            switch (ext)
            {
                case ".gif":
                    viewType = "image/gif";
                    isImage = true;
                    break;
                case ".png":
                    viewType = "image/png";
                    isImage = true;
                    break;
                case ".bmp":
                    viewType = "image/bmp";
                    isImage = true;
                    break;
                case ".jpg":
                case ".jpe":
                case ".jpeg":
                    viewType = "image/jpeg";
                    isImage = true;
                    break;
                case ".swf":
                    viewType = "application/x-shockwave-flash";
                    break;
                default:
                    viewType = "APPLICATION/OCTET-STREAM";
                    break;
            }

            // 只要不是图片文档，非作者，非管理员，没权限的下载在/bbs(tryWithoutGalraria)下下载附件情况.
            if (!isImage && !isfelf
                 && !user.IsMaster && !user.IsSuperMaster && !isboardmast)
            {
                strategy.ShowPopMsg(new int[] { 0, (int)PopStrategyEnum.AllowDownloadFiles });
            }
            else if (!isfelf && !user.IsMaster && !user.IsSuperMaster && !isboardmast && strategy.UserRole_pop_strategy[PopStrategyEnum.AllowDownloadFiles] != "1")
            {
                return false;
            }
            #region end
            Response.ContentType = viewType;
            // Type "1" files and .swf files get no Content-Disposition header, so browsers show
            // them inline. Others get an attachment header carrying the UTF-8 URL-encoded view
            // name.
            if (filetype != "1" && ext != ".swf")
            {
                Response.AddHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(filename, System.Text.Encoding.UTF8)); //保证较常用格式文件可以右键/另存为下载
            }
            // A second strategy is built for the author on the topic's board. Any exception while
            // loading the author is swallowed, and the new strategy goes on to the experience call
            // as it stands.
            strategy = new groupstrategy();
            try
            {
                User authorInfo = new User(authorname, conn);
                strategy.InitUserRole(conn, uint.Parse(authorboard == "" ? "0" : authorboard), (uint)authorInfo.RoleId, (uint)authorInfo.UserID, authorInfo.Experience);
                if (strategy.UserRole_exp_strategy == null || strategy.UserRole_exp_strategy == null)
                {
                    return false;
                }
            }
            catch
            {
            }
            // Applies the Download action's experience change to the current user, passing the
            // author's strategy.
            UserHandler.CalculateExtExperience(Galraria.bbs.Kernel.Action.Download, user, conn, strategy);
            Response.WriteFile(Server.MapPath(filepath));
            return true;
            #endregion
        }

		#region Web Form 设计器生成的代码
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
