/*
 * Lists the application's cache entries as checkboxes and removes the ones posted back. On a first
 * visit with a non-empty cache, the user limit, board, board setting and announcement caches are
 * rebuilt first. Then every cache key that starts with Property.AppPrefix is listed with the
 * prefix cut off and a label taken from CacheItemHint. On postback the checked keys arrive as one
 * comma-joined senditems value, and each key is passed to Caching.Remove.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Galraria.Controls;
using Galraria.Utils;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	///		admin_cache_remove 的摘要说明。
	/// </summary>
	public class admin_cache_remove : AdminMain
	{
		/// <summary>
		/// Built on first read by CacheItemHint and kept for the life of this page instance.
		/// </summary>
		private System.Collections.Hashtable _cacheItemHint;
        protected Span cacheditems;


        /// <summary>
        /// Maps a cache key, without the application prefix, to its display label. Keys that start
        /// with Skin_ all use the Skin label.
        /// </summary>
        private System.Collections.Hashtable CacheItemHint
        {
            get
            {
                if (_cacheItemHint == null)
                {
                    _cacheItemHint = new System.Collections.Hashtable();
                    _cacheItemHint.Add("Index_BoardList", "首页版面列表");
                    _cacheItemHint.Add("BoardDropList", "版面结构下拉框");
                    _cacheItemHint.Add("OnlineList", "在线状态");
                    _cacheItemHint.Add("usergroup", "用户组设置");
                    _cacheItemHint.Add("GalrariaConfig", "论坛配置");
                    _cacheItemHint.Add("ToppedTopics", "被置顶的话题");
                    _cacheItemHint.Add("Archiver_ToppedTopics", "用于无图版的置顶话题");
                    _cacheItemHint.Add("NewMessageRecipients", "有未读短消息的注册会员");
                    _cacheItemHint.Add("Skin", "论坛风格");
                    _cacheItemHint.Add("ExtExps", "扩展积分信息");
                    _cacheItemHint.Add("userrole", "用户角色信息");
                    _cacheItemHint.Add("statistic", "论坛统计信息");
                    _cacheItemHint.Add("usermedal", "用户勋章");
                    _cacheItemHint.Add("boardrolelist", "版面角色列表");
                    _cacheItemHint.Add("friendlink", "友情连接");
                    _cacheItemHint.Add("BoardInfoCollection","版面总缓存");
                }
                return _cacheItemHint;
            }
        }


        private void Page_Load(object sender, System.EventArgs e)
        {
            if (IsPostBack)
            {
                //ASP.NET 1.1不能将cache项值设定为null，而必须用Cache.Remove，此时要删除的项被放在数组senditems
                string senditems = Post("senditems");
                // When no box is checked, senditems is not posted and reads as empty.
                if (senditems == string.Empty)
                    Throw("操作完成，没有缓存项被删除。", null, "返回查看,admin_cache_remove.aspx", "admin_cache_remove.aspx"); //仅作大略判断
                string[] allitems = senditems.Split(',');
                int allcount = 0;
                // allcount counts the posted keys, whether or not each one was still in the cache.
                // Example: "Skin_Blue,statistic" reports 2.
                foreach (string s in allitems)
                {
                    Caching.Remove(s);
                    allcount++;
                }
                Throw("操作完成，选定的" + allcount + "个缓存项已被删除，下一次触发时会自动重新创建。", null, "返回查看,admin_cache_remove.aspx", "admin_cache_remove.aspx");
            }
            else
            {
                // With an empty cache the page shows 无 and returns without reaching Finish.
                if (!(Cache.Count > 0))
                {
                    cacheditems.Text = "无";
                    return;
                }
                else
                {
                    //重建前端最大缓存
                    Galraria.bbs.Entity.User.CreateAllUserLimit();//因为角色的模块代码牵涉了重建实体数据
                    // Announcement caches are rebuilt once for the index and then once per board
                    // in the jump list. A null jump list skips the per-board step.
                    ForumCaching.RebuildBoardCacheFile(conn);
                    ForumCaching.RebuildBoardSettingCacheFile(conn);
                    ForumCaching.RebuildIndexAnnouncementCacheFile(conn);
                    BoardJumpList jumpList = ForumCaching.GetBoardJumpList();
                    if (jumpList != null)
                    {
                        foreach (BoardJumpList.BoardInfo jumpItem in jumpList)
                        {
                            ForumCaching.RebuildAnnouncementCacheFile(conn, jumpItem.BoardId);
                        }
                    }
                }

                //取出所有有关项
                System.Collections.IDictionaryEnumerator keys = Cache.GetEnumerator();
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                sb.Append("<table cellpadding='4' cellspacing='0' border='0'>\r\n");
                while (keys.MoveNext())
                {
                    // Only keys with this application's prefix are listed; other entries in the
                    // shared Cache are ignored.
                    if (keys.Key.ToString().StartsWith(Property.AppPrefix))
                    {
                        //去掉AppStartPath
                        string cacheItem = keys.Key.ToString().Remove(0, Property.AppPrefix.Length), remarksOfItem = string.Empty;
                        // Example: the key Skin_Blue shows the Skin label followed by Blue,
                        // because Remove(0, 5) drops "Skin_".
                        if (cacheItem.StartsWith("Skin_"))
                            remarksOfItem = CacheItemHint["Skin"].ToString() + " " + cacheItem.Remove(0, 5);
                        else
                        {
                            if (CacheItemHint.ContainsKey(cacheItem))
                                remarksOfItem = CacheItemHint[cacheItem].ToString();
                            else
                                remarksOfItem = "<span class='t3'>未注解</span>"; //未定义的缓存项
                        }

                        sb.Append("\t<tr>\r\n");
                        // The key serves as the checkbox id, value and label text. Every box
                        // starts checked, so submitting without unchecking anything removes every
                        // listed entry.
                        sb.AppendFormat("\t\t<td><input type='checkbox' id='{0}' name='senditems' value='{0}' class='smallbox' align='absmiddle' checked='checked' /> <label for='{0}'>{0} ({1})</label></td>\r\n", cacheItem, remarksOfItem);
                        sb.Append("\t</tr>\r\n");
                    }
                }
                sb.Append("</table>");
                cacheditems.Text = sb.ToString().Trim();
            }

            Finish();
        }

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// CODEGEN: 该调用是 ASP.NET Web 窗体设计器所必需的。
			InitializeComponent();
			base.OnInit(e);
		}
		
		/// <summary>
		///		设计器支持所需的方法 - 不要使用代码编辑器修改
		///		此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{    
            this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
