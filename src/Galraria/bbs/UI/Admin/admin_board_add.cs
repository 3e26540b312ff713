/*
 * Handles the admin form that creates a forum board. Every request refills the ad, board-setting
 * and audit-setting drop-downs from the fsetting table (s_class 2, 1 and 3). A first visit then
 * builds the parent-board list, while a postback runs SavePost. SavePost validates the input and
 * works out the new board's id, order, depth, parent chain and root. It creates accounts for named
 * moderators who have none and moves existing ones into group 3, inserts the board row, renumbers
 * the whole tree through the recursive FixBoard, rebuilds the caches, and for a non-empty alias
 * appends two URL rewrite rules to the rewrite config file.
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Galraria;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using URLRewriter;

namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 本类主要功能 添加论坛版面  
	/// </summary>
	public class admin_board_add : AdminMain
	{
		/// <summary>
		/// Board name; CheckPost alerts when it is blank or when a board with this name already
		/// exists under the same parent.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox boardtype;
        /// <summary>
        /// Board description; CheckPost alerts when its string length is above 250.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox readme;
        /// <summary>
        /// Comma-separated moderator user names; SavePost splits them on ',' and also stores the
        /// raw text in the board's boardmaster column.
        /// </summary>
        protected System.Web.UI.WebControls.TextBox boardmaster;
		protected System.Web.UI.WebControls.TextBox indeximg;
		protected System.Web.UI.WebControls.TextBox rules;
		/// <summary>
		/// Optional alias; when it is non-empty, SavePost strips punctuation from it and writes
		/// rewrite rules keyed on the result.
		/// </summary>
		protected System.Web.UI.WebControls.TextBox aliasname;
		/// <summary>
		/// Filled by Initialize; the posted value becomes parentid, where 0 means a top-level board
		/// and any other value is the parent's boardid.
		/// </summary>
		protected System.Web.UI.WebControls.DropDownList parentboard;
		/// <summary>
		/// 版面广告列表DropDownList控件
		/// </summary>
        protected System.Web.UI.WebControls.DropDownList adsList;
		/// <summary>
		/// 版面属性列表DropDownList控件
		/// </summary>
        protected System.Web.UI.WebControls.DropDownList BoardSettingIdList;
        /// <summary>
        /// Audit-setting list; value 0 means no audit setting, and other values are ids of fsetting
        /// rows with s_class=3.
        /// </summary>
        protected System.Web.UI.WebControls.DropDownList boardckeck;
		/// <summary>
		/// 是否在列表显示此版面的CheckBox控件
		/// </summary>
        protected System.Web.UI.HtmlControls.HtmlInputCheckBox IsHidden;
        /// <summary>
        /// These three fields hold the password, hint question and answer last generated for a new
        /// moderator account; each new account overwrites them, and the plain values are added to
        /// the result links.
        /// </summary>
        protected string pwd;
        protected string userQ;
        protected string userA;

		/// <summary>
		/// 初始化版面广告列表菜单模块 模块 InitAds
		/// </summary>
		void InitAds()
		{
			//清空版面广告列表
			adsList.Items.Clear();
			DataTable dt = new DataTable();
			//从数据库中取出版面广告列表
			dt = conn.GetDataTable("Select id,type from " + Fetch.TablePrefix + "fsetting where s_class=2");
			//版面列表的第一项设为默认项
			adsList.Items.Add(new ListItem("论坛默认", "0"));
			//遍历所有版面广告
			for (int i = 0;i<dt.Rows.Count;i++)
			{
				// The fixed first item with value 0 stands for the forum default, and each
				// s_class=2 row follows with its type as text and its id as value.
				adsList.Items.Add(new ListItem(dt.Rows[i]["type"].ToString(), dt.Rows[i]["id"].ToString()));
			}
			
		}
		/// <summary>
		/// 初始化版面属性菜单模块 
		/// </summary>
		void InitBoard()
		{
			//清空版面属性列表
			BoardSettingIdList.Items.Clear();
			DataTable dt = new DataTable();
			//从数据库中取出所有版面属性
			dt = conn.GetDataTable("Select id,type from " + Fetch.TablePrefix + "fsetting where s_class=1");

			// No default item is added here, so when there are no s_class=1 rows the list stays
			// empty.
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				BoardSettingIdList.Items.Add(new ListItem(dt.Rows[i]["type"].ToString(), dt.Rows[i]["id"].ToString()));
			}

		}

        /// <summary>
        /// 初始化版面审核设定
        /// </summary>
        void InitBoardCheck()
        {
            // This clears and refills the same board-setting list, so when both run from
            // Page_Load, the list this method builds is the one that remains.
            BoardSettingIdList.Items.Clear();

            if (boardckeck.Items.Count > 0)
                boardckeck.Items.Clear();


            DataTable dt = new DataTable();
            //从数据库中取出所有版面属性
            dt = conn.GetDataTable("Select id,type from " + Fetch.TablePrefix + "fsetting where s_class=1");
            int k = 0;
            for (int i = 0; i < dt.Rows.Count; i++)
            {

                string id = dt.Rows[i]["id"].ToString();
                BoardSettingIdList.Items.Add(new ListItem(dt.Rows[i]["type"].ToString(), id.ToString()));
            }

            // k stays 0, so the first setting is selected; with no s_class=1 rows the list is
            // empty and reading item 0 throws ArgumentOutOfRangeException.
            BoardSettingIdList.Items[k].Selected = true;




            //初始化 版面审核设定            

            DataTable dt2 =   conn.GetDataTable("Select id,type from " + Fetch.TablePrefix + "fsetting where s_class=3");
            int k2 = 0;
            //容错处理
            boardckeck.Items.Add(new ListItem("不用审核设置", "0"));

           

            // The loop runs from 1 to Count and reads row i-1, so list item i holds row i-1 after
            // the fixed "no audit" item.
            for (int i = 1; i <= dt2.Rows.Count; i++)
            {            
              
                string id = dt2.Rows[i-1]["id"].ToString();

                boardckeck.Items.Add(new ListItem(dt2.Rows[i-1]["type"].ToString(), id.ToString()));
            }

            if (dt2.Rows.Count > 0)
            {
                // k2 stays 0, so this marks the fixed "no audit" item as selected.
                boardckeck.Items[k2].Selected = true;
            }


        }
		/// <summary>
		/// 检验提交的版面表单内容 
		/// </summary>
		void CheckPost()
		{
			//检查版面名称
			if (boardtype.Text.Trim() == "") 
			{
				Alert("请输入版面名称");
			}
			//检查版面说明长度是否超过250字节
			if (readme.Text.Length > 250)
			{
				Alert("版面说明的长度不能超过250字节，请截去一部分再试");
			}

            // The parent id for the duplicate check comes from Get, and an empty or non-numeric
            // value becomes 0, the top level.
            string PatentId = Get("parentboardid");


			//如果父分类未选定就设置为0
            if (string.Empty == PatentId ||
                !IsNumeric(PatentId)
                )
			{
                PatentId = "0";
			}


			// The count is limited to the chosen parent, so the same name is accepted under
			// different parents.
			string sql = "select count(*) from " + Fetch.TablePrefix + "board where boardtype = '" +
						 SqlEncode(boardtype.Text) + "' AND parentid = " +
						 PatentId;



			
			int existsbards = (int)conn.GetScalar(sql);

			if (existsbards !=0)
			{
                Alert("这个版面名称已经存在。");

			}

		}

		/// <summary>
		/// 初始化论坛版面 模块 Initialize
		/// </summary>
		void Initialize()
		{

			// 取得修改记录的ParentID
            string tempparentboardid = Get("parentboardid") != null && Get("parentboardid") != string.Empty ? Get("parentboardid") : "0";
			//取得目前论坛所有版面。

			//遍历版面列表
			IDataReader reader = conn.GetReader("select boardid, BoardType,depth from " + Fetch.TablePrefix + "board order by rootid, Orders asc");
			// The list is rebuilt on each call, and value 0 is the top-level choice.
			parentboard.Items.Clear();
			parentboard.Items.Add(new ListItem("作为论坛一级分类版面...", "0"));
			// FixBoard numbers orders depth-first, so sorting by rootid and then orders puts each
			// board right after its parent, ahead of the parent's later siblings.
			while (reader.Read()) 
			{
				String depthStr = "";
				// For example, depth 2 gives two full-width spaces followed by '|－', while depth 0
				// gives just '|－'.
				for (int i = 0;i< (int)reader["depth"];i++)
					depthStr += "　";
				depthStr += "|－";
				parentboard.Items.Add(new ListItem(depthStr + reader["boardtype"].ToString(), reader["boardid"].ToString()));
			}
			reader.Close();


			//设置下拉菜单中的默认选项.

			for	(int i = 0; i < parentboard.Items.Count; i++)
			{
				// Selects the item whose value equals the parentboardid request value; when
				// nothing matches, the first item stays selected.
				if (tempparentboardid == parentboard.Items[i].Value.ToString()) 
				{
					parentboard.SelectedIndex = i;
				}

			}

		}

/// <summary>
/// Running order counter shared by the recursive FixBoard calls; the top-level call resets it to 1,
/// and it grows by one for each board visited.
/// </summary>
private int _NewOrders = 1;
		/// <summary>
		/// 用以保存用户提交上来的版面信息
		/// </summary>
		void SavePost()
		{
			// Validation runs before any value is computed or written.
			CheckPost();
			int parentid = int.Parse(Post("parentboard"));
			int orders = 0;
			int depth = 0;
			int rootid = 1;

			//新的BoardID
			int newboardid = 1;
			string parentstr = "0";



            // The ad and board-setting selections are read from the request values and parsed as
            // ints only when the board row is inserted.
            string adsListSelectValue = Request["adsList"].ToString();

            string BoardSettingIdListSelectValue = Request["BoardSettingIdList"].ToString();
			
			//子版面?
			if (parentid>0) 
			{	
				//取得论坛ID
				object temp = conn.GetScalar("select max(boardid) as newboardid from " + Fetch.TablePrefix + "board");
				
				// The new id is one past the current maximum boardid, or 1 when that maximum is
				// not numeric.
				newboardid = IsNumeric(temp.ToString())? (int)temp + 1 : 1;
				
				// The child goes right after the highest order among the parent and its children,
				// and every board at or past that position moves down one. For example, a parent
				// at 5 with children at 6 and 7 gives 8, and boards at 8 or above shift up by one.
				temp = conn.GetScalar("select max(orders) from " + Fetch.TablePrefix + "board where parentid=" + parentid + " or boardid=" + parentid);
				orders = IsNumeric(temp.ToString())? (int)temp + 1 : 1;

				conn.Execute("update " + Fetch.TablePrefix + "board set orders=orders+1 where orders>=" + orders);
				
				
				// The child is one level deeper than its parent and takes the parent's rootid.
				IDataReader reader = conn.GetReader("select depth,parentstr,rootid from " + Fetch.TablePrefix + "board where boardid = " +parentid);
				while (reader.Read()) 
				{

					depth = IsNumeric(reader["depth"].ToString())? (int)reader["depth"] + 1 : 1;

					parentstr = reader["parentstr"].ToString();
					rootid = IsNumeric(reader["rootid"].ToString())? (int)reader["rootid"]: 1;
					
				}
				reader.Close();
				
				// depth is still 0 only when no parent row was read, and then the chain is just
				// the parent id. A parent chain of '0' also gives just the parent id; otherwise
				// the id is appended, so parent 12 with chain '3' gives '3,12'.
				if (depth<1) 
				{ 
					parentstr = parentid.ToString(); 
				}
				else
				{ 
					if (IsNumeric(parentstr) && parentstr=="0")
					{ 
						parentstr = parentid.ToString(); 
					}
					else 
					{
						parentstr = parentstr + "," + parentid.ToString();  
					} 
				} 

			}
			else
			{
                

				//一级分类

				IDataReader reader =
					conn.GetReader("select max(rootid) as rootid, max(boardid) as newboardid from " + Fetch.TablePrefix + "board ");
				try
				{
					if (reader.Read())
					{
						// For a top-level board, rootid and boardid are each one past the current
						// maxima, and orders starts equal to the new boardid.
						rootid = IsNumeric(reader["rootid"].ToString())? (int)reader["rootid"] + 1 : 1;
						
						// A non-numeric maximum gives 0 here, and the check after the reader is
						// disposed turns that into 1.
						newboardid = IsNumeric(reader["newboardid"].ToString())? (int)reader["newboardid"] + 1 : 0;
						

					    orders = newboardid;


					}
				}
				finally
				{
					if (reader != null)
						reader.Dispose();
				}
				if (newboardid <= 0)
				{
					newboardid = 1;
				}
			}



			//指定版主
			//处理用户组权限
			string username = boardmaster.Text;
			
			//分拆写入的版主
            string[] arrUsername;
			// Split always returns at least one element, so an empty box yields one empty name and
			// the Length > 0 branch always runs.
			arrUsername = username.Split(',');
            string[] resultUsername = new String[arrUsername.Length];
            string[] usergroupid = new String[arrUsername.Length];

            StringBuilder QueryStr = new StringBuilder();
			StringBuilder OutPut = new StringBuilder();
			
			//拆分数组
			if (arrUsername.Length > 0)
			{
				// Builds a quoted IN list from the names, each passed through SqlEncode; for
				// example, "a,b" becomes 'a','b'.
				for(int i = 0; i<arrUsername.Length; i++)
				{
					if (i == arrUsername.Length -1)
					{
						QueryStr.Append(Utils.Text.JoinString("'", Utils.Text.SqlEncode(arrUsername[i].ToString()), "'"));
					}
					else
					{
						QueryStr.Append(Utils.Text.JoinString("'", Utils.Text.SqlEncode(arrUsername[i].ToString()), "',"));
					}
				}

				
				//找出要指定为版主的用户组。
				DataTable Usergroupdr = conn.GetDataTable(Utils.Text.JoinString("select usergroupid, userpower, username from ", Fetch.TablePrefix, "user Where UserName in(", QueryStr.ToString(), ")"));
				// Among the existing users found, those with a group id above 3 are moved to group
				// 3, and those at 3 or below keep their group.
				int x = Usergroupdr.Rows.Count;
				for (int i = 0; i< x; i++)
				{
					usergroupid[i] = Usergroupdr.Rows[i]["usergroupid"].ToString().Trim();
					resultUsername[i] = Usergroupdr.Rows[i]["username"].ToString().Trim();
					
					if (uint.Parse(usergroupid[i]) > 3)
					{
						conn.Execute(Utils.Text.JoinString("Update ", Fetch.TablePrefix, "user set usergroupid = 3 where UserName = '", Utils.Text.SqlEncode(resultUsername[i].Trim()), "'"));
					}
				}



				// Blanks each requested name that matches an existing user, trimmed and compared
				// case-insensitively, so only names without an account are left.
				for (int i =  0; i < resultUsername.Length; i++)
				{


					if ((resultUsername[i] != null) && (resultUsername[i].ToString().Trim() != ""))
					{

                        for (int j = 0; j<arrUsername.Length; j++)
						{


                            if (resultUsername[i].ToString().Trim().ToLower() == arrUsername[j].ToString().Trim().ToLower())
							{
								arrUsername[j] = "";
							}



						}
					}
				}

			    // Each remaining non-blank name gets a new group-3 account with a random
			    // 6-character password, an 8-character hint and a 6-character answer. The password
			    // and the answer go through Utils.Text.MD5, while the hint is stored as generated.
			    for (int i = 0; i < arrUsername.Length; i++)
				{
					if (arrUsername[i].Trim() != "")
					{
						pwd = genPwd(6);
						userQ = genQ(8);
						userA = genA(6);

						string pass = Utils.Text.MD5(pwd).ToString();

						//添加到管理员数据表中
						conn.Execute("insert into " + Fetch.TablePrefix + "user(UserName,UserPassword,UserQuesion,UserAnswer,UserEmail,usergroupid) values('" + Utils.Text.SqlEncode(arrUsername[i].ToString()) +
							"','" + Utils.Text.SqlEncode(pass.ToString()) + "','" + Utils.Text.SqlEncode(userQ.ToString()) + "','" + Utils.Text.MD5(userA.ToString()).ToString() + "','',3)");
						// OutPut gathers '|label,link' entries for the result page, and each
						// credential entry uses javascript:void(0) as its link so that it only
						// displays.
						OutPut.Append(Utils.Text.JoinString("|设定版主:", arrUsername[i], "成功!"));
						OutPut.Append(Utils.Text.JoinString("|用户名:", arrUsername[i], ",javascript:void(0)|密码:" , pwd, ",javascript:void(0)|密码提示问题:" , userQ, ",javascript:void(0)|密码答案:" , userA, ",javascript:void(0)"));
					}
				}
			}

			// Inserts the board with zero topic, post and today counters, child 0, and an empty
			// last-topic record stamped with the current time. The audit id comes from the posted
			// boardckeck value, and ishidden is 1 when the checkbox is ticked.
			conn.Execute("insert into " + Fetch.TablePrefix + "board(setting_id, ads_id, boardid,boardtype,parentid,parentstr,depth,orders,rootid,readme,boardmaster,indeximg,rules,topicnum,lasttopicid,lasttopictitle,lasttopictime,lasttopicuser,child,postnum,todaynum,aliasname,audit_settings_id, ishidden)\tvalues (" 
				+ int.Parse(BoardSettingIdListSelectValue) + ", " + int.Parse(adsListSelectValue) +", " + newboardid.ToString() + ",'" 
				+ SqlEncode(boardtype.Text) + "'," 
				+ parentid.ToString() + ",'"
				+ SqlEncode(parentstr) + "',"
				+ depth.ToString() +"," 
				+ orders.ToString() +"," 
				+ rootid.ToString() +",'" 
				+ SqlEncode(readme.Text) + "','" 
				+ SqlEncode(boardmaster.Text) + "','"
				+ SqlEncode(indeximg.Text) + "','"
				+ SqlEncode(rules.Text) + "',0,0,'','" 
                + DateTime.Now.ToString() + "','',0,0,0,'" + SqlEncode(aliasname.Text.ToString()) + "'," + int.Parse(Post("boardckeck")) + ", " + (IsHidden.Checked?1:0)
                + ")");

            //更新父分类下面的子版面数。
            if (parentid > 0) conn.Execute("update " + Fetch.TablePrefix + "board set child=child+1 where boardid = " + parentid);


            // Walks the whole tree from the top level and rewrites the depth, parentstr, rootid,
            // child count and orders of the boards it reaches, so these values are normalized
            // after the insert.
            FixBoard(0);

            // The rewrite rules and the board and board-setting cache files are rebuilt after the
            // tree is fixed, so they reflect the final rows.
            URLRewriter.RegularConfig.UpdateRegular();
            Galraria.bbs.Entity.ForumCaching.RebuildBoardCacheFile(conn);
            Galraria.bbs.Entity.ForumCaching.RebuildBoardSettingCacheFile(conn);
			
			//更新别名

			if (aliasname.Text.Length>0)
			{
				// Removes dots, backslashes, regex metacharacters and some other punctuation, then
				// HTML-encodes the result, because the alias is placed both in a regex pattern and
				// in XML text.
				string AliasStr = aliasname.Text;
				AliasStr = AliasStr.Replace(".", "");
				AliasStr = AliasStr.Replace("\\", "");
				AliasStr = AliasStr.Replace("-", "");
				AliasStr = AliasStr.Replace("+", "");
				AliasStr = AliasStr.Replace("*", "");
				AliasStr = AliasStr.Replace("^", "");
				AliasStr = AliasStr.Replace("$", "");
				AliasStr = AliasStr.Replace("^", "");
				AliasStr = AliasStr.Replace("!", "");
				AliasStr = AliasStr.Replace("(", "");
				AliasStr = AliasStr.Replace(")", "");
				AliasStr = AliasStr.Replace("[", "");
				AliasStr = AliasStr.Replace("]", "");
				AliasStr = AliasStr.Replace("|", "");
				AliasStr = AliasStr.Replace("<", "");
				AliasStr = AliasStr.Replace(">", "");
                AliasStr = AliasStr.Replace("?", "");
				AliasStr = AliasStr.Replace("?", "");
				AliasStr = AliasStr.Replace("'", "");
				AliasStr = AliasStr.Replace(";", "");
				AliasStr = AliasStr.Replace(":", "");
				AliasStr = Server.HtmlEncode(AliasStr);
				// Adds two rules: '<anything>/alias/t<digits>' goes to topic.aspx with the digits
				// as topicid, and '<anything>/alias' with an optional trailing slash goes to the
				// new board. For example, with alias news, a path ending in /news/t42 maps to
				// topic.aspx?topicid=42.
				string RewriteStr = "<Rule><LookFor>(.*)\\/" + AliasStr + "\\/t([0-9]+)</LookFor><SendTo>topic.aspx?topicid=$2</SendTo><BoardID>" +
					newboardid.ToString() + "</BoardID><Name>" + AliasStr + "</Name></Rule>";
				string RewriteFile = "files/localfiles/RewriteRegular.config";
				string rfile = Fetch.MapPath(RewriteFile);
				System.IO.StreamReader rsr = System.IO.File.OpenText(rfile);
				string temprs = rsr.ReadToEnd();
				rsr.Close();
				// The rules are inserted by replacing the closing </Rules> tag; if the file lacks
				// that tag, the same text is written back unchanged.
				temprs = temprs.Replace("</Rules>", RewriteStr + "\r\n<Rule><LookFor>(.*)\\/" + AliasStr + "/?</LookFor><SendTo>board.aspx?boardid=" + newboardid.ToString()
					+ "</SendTo><BoardID>" + newboardid.ToString() + "</BoardID><Name>" + AliasStr + "</Name></Rule>\t\r</Rules>");
				// append is false, so the whole file is overwritten with the edited text.
				System.IO.StreamWriter wrs = new System.IO.StreamWriter(rfile, false);
				wrs.Write(temprs);
				wrs.Close();
			}

			// The link list is made of 'label,url' entries separated by '|', and OutPut's
			// credential entries are appended after the two fixed links.
			Throw("添加成功", null, "返回版面总览,admin_board_list.aspx|继续添加新版面,admin_board_add.aspx" + OutPut, null, false);
		}

		/// <summary>
		/// Depth-first pass over the boards whose parent is Parentid. For each board, it sets its
		/// children's depth to its own plus one, their parentstr to its chain plus its id, and
		/// their rootid to its own, then stores its child count and the next order and recurses.
		/// Because the parent's pass has already updated a board's row, changes cascade down: root
		/// 1 with child 5 gives the child parentstr '1', and a grandchild under 5 gets '1,5'.
		/// </summary>
		void FixBoard(int Parentid)
		{
			if (Parentid == 0) 
			{
				_NewOrders = 1;
				// The top-level call resets the counter and puts every top-level board at depth 0
				// with chain '0'.
				conn.Execute("update " + Fetch.TablePrefix + "board set depth=0,parentstr='0' where parentid=0");
			}
			DataTable dt = conn.GetDataTable("select boardid,rootid,parentstr,depth,child,boardtype from " + Fetch.TablePrefix + "board where parentid = " + Parentid + " order by rootid,orders asc");
			if (dt!=null) 
			{
				string tmpparentstr="";
				int tmpdepth =0, tmprootid = 0, tmpid = 0, child=0;
				for(int i=0; i<dt.Rows.Count; i++) 
				{
					// A chain of '0' marks a top-level board, so its children's chain is just its
					// id.
					if (dt.Rows[i][2].ToString() != "0") 
					{
						tmpparentstr = dt.Rows[i][2] + "," + dt.Rows[i][0];
					}
					else 
					{
						tmpparentstr = dt.Rows[i][0].ToString();
					}
					tmpdepth =(int)dt.Rows[i][3];
					tmprootid =(int)dt.Rows[i][1];
					tmpid =(int) dt.Rows[i][0];
					tmpdepth++;
					conn.Execute("update " + Fetch.TablePrefix + "board set depth=" + tmpdepth.ToString() + ",parentstr = '" + Utils.Text.SqlEncode(tmpparentstr) + "',rootid=" + tmprootid + " where parentid = " + tmpid);
					//修正子分类	

					child = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "board where parentid=" + tmpid);
					conn.Execute("update " +  Fetch.TablePrefix + "board set child=" + child + ",orders=" + _NewOrders + " where boardid=" + tmpid);
					// The counter advances before the recursive call, so a board's order comes
					// before the orders of all its descendants.
					_NewOrders++;
					FixBoard(tmpid);

				}
			}
	
		}

		//生成随机的密码
		string genPwd(uint Len)
		{
			string retStr = "";
			// Each character is chosen by a cryptographic random 32-bit value modulo the alphabet
			// length, until Len characters are gathered; Len 0 returns an empty string.
			string Alpha = "0123456789!@#$%^&*()_+abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			using (System.Security.Cryptography.RandomNumberGenerator rand = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] buf = new byte[4];
				while (retStr.Length < Len)
				{
					rand.GetBytes(buf);
					retStr += Alpha.Substring((int)(BitConverter.ToUInt32(buf, 0) % (uint)Alpha.Length), 1);
				}
			}
			return retStr;
		}
		//生成随机的密码提示
		string genQ(uint Len)
		{
			string retStr = "";
			// Works like genPwd, but the alphabet is only digits and letters.
			string Alpha = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			using (System.Security.Cryptography.RandomNumberGenerator rand = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] buf = new byte[4];
				while (retStr.Length < Len)
				{
					rand.GetBytes(buf);
					retStr += Alpha.Substring((int)(BitConverter.ToUInt32(buf, 0) % (uint)Alpha.Length), 1);
				}
			}
			return retStr;
		}
		//生成随机的密码回答
		string genA(uint Len)
		{
			string retStr = "";
			// Works like genQ and uses the same digit and letter alphabet.
			string Alpha = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";
			using (System.Security.Cryptography.RandomNumberGenerator rand = System.Security.Cryptography.RandomNumberGenerator.Create())
			{
				byte[] buf = new byte[4];
				while (retStr.Length < Len)
				{
					rand.GetBytes(buf);
					retStr += Alpha.Substring((int)(BitConverter.ToUInt32(buf, 0) % (uint)Alpha.Length), 1);
				}
			}
			return retStr;
		}

		/// <summary>
		/// The three setting lists are rebuilt on every request before SavePost runs, and SavePost
		/// reads their posted selections from the request values.
		/// </summary>
		void Page_Load(object sender, System.EventArgs e)
		{
			InitAds();
			InitBoard();
            InitBoardCheck();

			// Initialize fills the parent list only on the first load, while a postback goes
			// straight to SavePost, which reads the parent id from the posted form.
			if (IsPostBack)
			{
				SavePost();

			}
			else
			{
				Initialize();
			}
			Finish();
		}
       
		#region Web 窗体设计器生成的代码
		/// <summary>
		/// InitializeComponent attaches Page_Load before base.OnInit runs.
		/// </summary>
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
	}
}
