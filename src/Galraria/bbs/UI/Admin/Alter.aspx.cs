/*
 * Lets an administrator edit one forum board, picked by the boardid query value. On a first
 * request Page_Load calls GetData, then InitAds, then InitBoard. GetData must run first because it
 * sets ads_id, board_id and ckeck_id, which the two list builders use to choose their selected
 * items. On postback SavePost checks the input, matches the posted moderator list against user
 * accounts (regrouping or creating users), updates the board row, renumbers the whole board tree
 * with FixBoard, rebuilds caches and edits the URL rewrite rules file. Finish runs after either
 * path.
 */
using System;
using System.Data;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Security.Cryptography;
using Galraria.Utils;
using Galraria.Data;
using Galraria.Controls;
using Galraria.Model;
using System.IO;
using Galraria.bbs.Kernel;
namespace Galraria.bbs.UI.Admin
{
	/// <summary>
	/// 后台修改版面设置页面。
	/// </summary>
	public class admin_board_alter : AdminMain
	{
		/// <summary>
		/// Running counter for the orders column that FixBoard hands out during its depth-first
		/// walk. It is reset to 1 at each top-level call, so boards are numbered 1, 2, 3 … in tree
		/// order.
		/// </summary>
		private int _NewOrders=1;

		#region 页面变量
		/// <summary>
		/// Filled once in the constructor, so every query, link and rewrite rule on the page uses
		/// the same board id.
		/// </summary>
		protected int _boardid=0;
		protected Anchor boardlink;
		protected Anchor addclass;
		protected Anchor rolerequire;	//套红
		protected Anchor boardclass;	//板块分类
		protected TextBox boardtype;
		protected TextBox readme;
		protected TextBox boardmaster;
		protected TextBox indeximg;
		protected TextBox aliasname;
		protected DropDownList category;
		protected DropDownList parentboard;
		protected DropDownList adsList;
		protected DropDownList BoardList;
		protected DropDownList boardckeck;
		protected HtmlInputCheckBox IsHidden;
		protected TextBox rules;
		#endregion

		/// <summary>
		/// These three hold the board row's ads_id, setting_id and audit_settings_id as strings.
		/// InitAds and InitBoard compare them with list item values to decide which option starts
		/// out selected.
		/// </summary>
		protected string ads_id;
		protected string board_id;
		protected string ckeck_id;

		/// <summary>
		/// Plain values generated for the most recently created moderator account in SavePost. They
		/// are overwritten for each new user.
		/// </summary>
		protected string pwd;
		protected string userQ;
		protected string userA;
		protected string boardmaster1;

		public admin_board_alter()
		{
			// Parsed with int.Parse from the value Get returns for the Int check, before any page
			// event runs.
			_boardid=int.Parse(Get("boardid", CheckGetEnum.Int));
		}
		void GetData()
		{
			int parentid;
			int rootid;
			int child;

			string sql="select ads_id, audit_settings_id, setting_id, BoardType, readme, RootID, parentid, child, BoardMaster, indeximg, browserequire, topicrequire, replyrequire, Rules, aliasname, ishidden from "
                + Fetch.TablePrefix + "board where boardid = " + _boardid;
			// Reads the single row for this board; the reader is closed before Throw so it is not
			// left open on the missing-row path.
			IDataReader dr=conn.GetReader( sql );
			if ( !dr.Read() )
			{
				dr.Close();
				Throw("没有读取到版面数据");
			}
				
            boardlink.Href = "admin_board_alter.aspx?boardid=" + _boardid;
            boardtype.Text = boardlink.Text = (string)dr["BoardType"];
			readme.Text = dr["readme"].ToString();
			aliasname.Text = dr["aliasname"].ToString();
			rootid=(int)dr["RootID"];
			parentid=(int)dr["parentid"];			
			boardmaster.Text=dr["BoardMaster"].ToString();
			// The column is turned into text and then parsed with bool.Parse, so it must render as
			// "True" or "False"; a text of "1" or "0" would make bool.Parse throw a
			// FormatException.
			IsHidden.Checked=bool.Parse(dr["ishidden"].ToString());	
			indeximg.Text=dr["indeximg"].ToString();
			child=(int)dr["child"];
			rules.Text=dr["Rules"].ToString();
            ads_id=dr["ads_id"].ToString();
            board_id = dr["setting_id"].ToString();
            ckeck_id = dr["audit_settings_id"].ToString();
			dr.Close();
			rolerequire.Href="admin_boardrole_list.aspx?boardid=" + _boardid;
			boardclass.Href="admin_class_add.aspx?boardid=" + _boardid;
			parentboard.Items.Clear();
            // All boards are read ordered by rootid and then Orders, which FixBoard keeps as a
            // depth-first sequence. Each child therefore appears right after its parent in the
            // dropdown.
            dr = conn.GetReader("select boardid,parentid, boardtype,depth from " + Fetch.TablePrefix + "board order by rootid, Orders asc");
			parentboard.Items.Clear();
			// The item with value 0 lets the board become top-level; it sits at index 0 and stays
			// selected when no board matches the current parent.
			parentboard.Items.Add(new ListItem("作为论坛一级分类版面...","0"));
			while (dr.Read())
			{
	     		string depthStr="";
	     		// Indents with one full-width space per depth level and then adds the "|－" marker;
	     		// for example, a board at depth 2 is shown as two spaces, the marker and its name.
	     		for (int i=0;i<(int)dr["depth"];i++)
	     		{
	     			depthStr+="　";
				}
	     		depthStr+="|－";
				parentboard.Items.Add(new ListItem(depthStr + dr["boardtype"].ToString(),dr["boardid"].ToString()));
					
				// The item just added becomes the selection when its id equals the board's stored
				// parentid.
				if (parentboard.Items[parentboard.Items.Count-1].Value==parentid.ToString())
					parentboard.SelectedIndex=parentboard.Items.Count-1;
			}
			dr.Close();
		}

		#region 版面广告方案
		/// <summary>
		/// 版面广告方案
		/// </summary>
		private void InitAds()
		{
			adsList.Items.Clear();
			System.Data.DataTable dt=new DataTable();
			// Rows with s_class=2 are the advert schemes.
			dt = conn.GetDataTable("Select id,type from "+Fetch.TablePrefix+"fsetting where s_class=2");
			int sel=0;
			
			//如果Setting.Ads参数为true并且所对应的广告方案不为空的话才可以adsList.Items.Add进去
			if (Config.Settings["DefaultForumAds"]!=string.Empty)
			{
				// When the DefaultForumAds setting is not empty, the fixed default entry carries
				// that setting as its value; otherwise it carries "0".
				adsList.Items.Add(new ListItem("论坛默认",Config.Settings["DefaultForumAds"]));
			}
			else
			{
				adsList.Items.Add(new ListItem("论坛默认","0"));
			}
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				string tempID=dt.Rows[i]["id"].ToString();
				adsList.Items.Add ( new ListItem( dt.Rows[i]["type"].ToString(),tempID ) );
				// Uses i+1 because the default entry takes index 0. For example, if ads_id matches
				// the third row (i=2), item 3 is selected; with no match sel stays 0 and the
				// default is chosen.
				if(ads_id == tempID) sel=i+1;
			}
			//于加载时选择广告属性
            if (adsList.Items[sel].Selected == false)
            {
                adsList.Items[sel].Selected = true;
            }
		}
		//当前版面是否存在广告方案文件
		protected bool IsAlterAds
		{
			get
			{
				// Looks for a per-board file named after the id, e.g.
				// files/localfiles/forum_ads_12.xml for board 12.
				if(System.IO.File.Exists(Fetch.MapPath("files/localfiles/forum_ads_"+_boardid.ToString()+".xml")))
					return true;
				return false;
			}
		}
		#endregion
		#region 版面显示方案
		private void InitBoard()
		{
			BoardList.Items.Clear();
			if(boardckeck.Items.Count>0)
			{
				boardckeck.Items.Clear();
			}
			System.Data.DataTable dt=new DataTable();
			// Rows with s_class=1 are display schemes. This list has no fixed leading item, so
			// sel=i and index 0 is the fallback.
			dt = conn.GetDataTable("Select id,type from "+Fetch.TablePrefix+"fsetting where s_class=1");
			int sel=0;
			for (int i = 0; i < dt.Rows.Count; i++)
			{
				string tempID=dt.Rows[i]["id"].ToString();
				BoardList.Items.Add ( new ListItem( dt.Rows[i]["type"].ToString(),tempID ) );
				if(board_id == tempID) sel=i;
			}
			// Requires at least one s_class=1 row; with an empty table there is no item 0 to
			// select.
			BoardList.Items[sel].Selected = true;
			// Rows with s_class=3 are audit schemes. They follow a fixed item with value "0", and
			// the loop counts i from 1 so that i equals the list index: a match on the second row
			// gives sel2=2.
			dt = conn.GetDataTable("Select id,type from "+Fetch.TablePrefix+"fsetting where s_class=3");
			int sel2=0;
			boardckeck.Items.Add ( new ListItem("不用审核设置","0") );
			for (int i = 1; i <= dt.Rows.Count; i++)
			{
				string tempID=dt.Rows[i-1]["id"].ToString();
				boardckeck.Items.Add ( new ListItem( dt.Rows[i-1]["type"].ToString(),tempID ) );
				if(ckeck_id == tempID) sel2=i;
			}
			// With no audit rows nothing is set explicitly, and the fixed "0" item is the only
			// entry.
			if(dt.Rows.Count>0)
			{
				boardckeck.Items[sel2].Selected = true;
			}
		}
		#endregion


		/// <summary>
		/// Runs before any write in SavePost. It checks that both scheme lists were posted, that
		/// the name is not blank and that readme is at most 250 characters by Length, and then
		/// checks for a name clash.
		/// </summary>
		void CheckPost()
		{
			if(Request["adsList"]==string.Empty)								Alert("请选择广告方案");
			if(Request["BoardList"]==string.Empty)								Alert("请选择版面设置方案");
			if (boardtype.Text.Trim()==string.Empty) 							Alert("请输入版面名称");
			if (readme.Text.Length>250)											Alert("版面说明的长度不能超过250字节，请截去一部分再试");
			string sqlstring;
			// A clash means another board (boardid<> this one) with the same BoardType under the
			// chosen parent. The posted parent goes through int.Parse, so a non-numeric value
			// throws here.
			sqlstring = "select count(*) from " + Fetch.TablePrefix + "board where boardid<>"+_boardid+" and BoardType = '" + SqlEncode(boardtype.Text) + "' AND parentid=" + int.Parse(Post("parentboard"));
			if ((int)conn.GetScalar(sqlstring)!=0)								Alert("这个版面名称已经存在，请换一个名称");
		}


		void SavePost()
		{
			CheckPost();
			int newParentid=0;
			string parentStr="";
			Connection conn1=conn;
			// Reads the current parent before anything is updated, so the move branch below can
			// tell whether the parent changed.
			int oldParentid=(int)conn.GetScalar("select parentid from "+ Fetch.TablePrefix + "board where boardid=" +_boardid +"");
			int NewParent = int.Parse(Post("parentboard"));
            int new_audit_settings_id = int.Parse(Post("boardckeck"));
            string new_ads_id = Request["adsList"].ToString();
            string new_setting_id = Request["BoardList"].ToString();
            //*****************************************
            //更多板块设置
            //*****************************************

			string oldboardtype=""; 
			// Reads the board's stored aliasname before the update overwrites it. It is used later
			// to find this board's existing rules in the rewrite file.
			oldboardtype= conn1.GetScalar("select top 1 aliasname from "+Fetch.TablePrefix+"board where boardid=" + _boardid + "").ToString();

            string newmaster = Post("boardmaster").ToString();
            // The new moderator list is split on commas without trimming, so "a, b" yields "a" and
            // " b".
            string[] master_array = newmaster.Split(',');

            string BoardMaster = string.Empty;
            string sqlMaster = "select BoardMaster from " + Fetch.TablePrefix + "board where boardid=" + _boardid + "";
            IDataReader dr = conn.GetReader(sqlMaster);
            if (dr.Read())
            {
                BoardMaster = dr["BoardMaster"].ToString();
            }
            dr.Close();

            // Splits the stored moderator list the same way, to compare old entries with new ones.
            string[] array_BoardMaster = BoardMaster.Split(',');
            string[] remark = new string[array_BoardMaster.Length];
            string[] string_username = new string[array_BoardMaster.Length];
            string[] string_usergroupid = new string[array_BoardMaster.Length];
            // Starts the IN list with an empty-string literal so the SQL stays valid even when no
            // names are appended, e.g. "''" or "'','b'".
            StringBuilder sqlstr = new StringBuilder("\'\'");
            // An old name is copied into remark when at least one new entry differs from it. For
            // example, old "a,b" and new "a" give remark = [null, "b"].
            for (int i = 0; i < array_BoardMaster.Length; i++)
            {
                for (int j = 0; j < master_array.Length; j++)
                {
                    if (master_array[j] != array_BoardMaster[i])
                    {
                        remark[i] = array_BoardMaster[i];
                    }
                }
            }
            // Moderator lists of all boards whose name differs from the posted one, used to see
            // whether a name in remark still moderates elsewhere.
            DataTable checkBoardMaster = conn.GetDataTable("select BoardMaster from " + Fetch.TablePrefix + "board Where BoardType<>'" + Galraria.Utils.Text.SqlEncode(boardtype.Text) + "'");
            if(remark.Length>0)
            {
                for (int i = 0; i < remark.Length; i++)
                {
                    if(remark[i]!=null)
                    {
                        sqlstr.Append(",'" + SqlEncode(remark[i]) + "'");
                    }
                }

                if(sqlstr.ToString().Trim()!=""||sqlstr.ToString().Trim()!="''")
                {
                    DataTable dt = conn.GetDataTable("select usergroupid,userpower, username from " + Fetch.TablePrefix + "user Where UserName in(" + sqlstr.ToString() + ")");

                    string_username = new string[dt.Rows.Count];
                    string_usergroupid = new string[dt.Rows.Count];
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string_usergroupid[i] = dt.Rows[i]["usergroupid"].ToString().Trim();
                        string_username[i] = dt.Rows[i]["username"].ToString().Trim();
                        // A user found in any other board's moderator list is blanked, so the
                        // demotion below skips them.
                        for (int j = 0; j < checkBoardMaster.Rows.Count; j++)
                        {
                            string[] BMSplit = checkBoardMaster.Rows[j]["BoardMaster"].ToString().Split(',');
                            for (int j1 = 0; j1 < BMSplit.Length; j1++)
                            {
                                if (string_username[i].ToString().Trim() == BMSplit[j1].ToString().Trim())
                                {
                                    string_username[i] = "";
                                    break;
                                }
                            }

                        }
                        // A user still in group 3 who moderates no other listed board is moved to
                        // group 9.
                        if (uint.Parse(string_usergroupid[i]) == 3 && string_username[i].ToString() != "")
                        {
                            conn.Execute("Update " + Fetch.TablePrefix.ToString() + "user set usergroupid=9 where UserName = '" + Galraria.Utils.Text.SqlEncode(string_username[i].Trim()) + "' ");
                        }
                    }
                }
            }
            // Resized to the new list length. Rows from the lookup are stored by row index, and
            // entries beyond the row count stay null.
            string_username = new string[master_array.Length];
            string_usergroupid = new string[master_array.Length];
            StringBuilder UserNames = new StringBuilder();
            StringBuilder Growup=new StringBuilder();

            // String.Split never returns an empty array, so this block always runs; an empty field
            // enters as one empty name.
            if (master_array.Length != 0)
            {
                for (int i = 0; i < master_array.Length; i++)
                {
                    // Builds a quoted, comma-separated IN list such as 'a','b', with no trailing
                    // comma.
                    if(i==master_array.Length -1)
                    {
                        UserNames.Append("'" + SqlEncode(master_array[i].ToString()) + "'" );
                    }
                    else
                    {
                        UserNames.Append("'" + SqlEncode(master_array[i].ToString()) + "'," );
                    }
                }
                DataTable dt = conn.GetDataTable("select usergroupid,userpower, username from " + Fetch.TablePrefix + "user Where UserName in(" + UserNames.ToString() + ")");
                for (int i = 0; i < dt.Rows.Count; i++)
                {
                    string_usergroupid[i] = dt.Rows[i]["usergroupid"].ToString().Trim();
                    string_username[i] = dt.Rows[i]["username"].ToString().Trim();
                    // Any named user with a group number above 3 is set to group 3, the group that
                    // new moderator accounts receive below; users at 3 or lower keep their group.
                    if (uint.Parse(string_usergroupid[i]) > 3)
                    {
                        conn.Execute("Update " + Fetch.TablePrefix.ToString() + "user set usergroupid=3 where UserName = '" + Galraria.Utils.Text.SqlEncode(string_username[i].Trim()) + "' ");
                    }
                }

                // Each name that exists as a user is blanked in master_array, comparing trimmed
                // and lower-cased. Afterwards only names without an account stay non-empty.
                for (int i = 0; i < string_username.Length; i++)
                {
                    if (string_username[i] != null && string_username[i].ToString() != "")
                    {
                        for (int j = 0; j < master_array.Length; j++)
                        {
                            if (string_username[i].ToString().Trim().ToLower() == master_array[j].ToString().Trim().ToLower())
                            {
                                master_array[j] = "";
                            }
                        }
                    }
                }

                // Creates an account in group 3 for each remaining name. It gets a 6-character
                // password and answer and an 8-character question; the password and answer are
                // stored as MD5 hashes and the question as text.
                for (int i = 0; i < master_array.Length; i++)
                {
                    if (master_array[i].Trim() != "")
                    {
                        pwd = genPwd(6);
                        userQ = genQ(8);
                        userA = genA(6);
                        string EncodeuserPassword = Galraria.Utils.Text.MD5(pwd).ToString();
                        conn.Execute("insert into " + Fetch.TablePrefix.ToString() + "user(UserName,UserPassword,UserQuesion,UserAnswer,UserEmail,usergroupid) values('" + Galraria.Utils.Text.SqlEncode(master_array[i].ToString()) + "','" +
                            EncodeuserPassword.ToString() + "','" + SqlEncode(userQ.ToString()) + "','" + Galraria.Utils.Text.MD5(userA.ToString()).ToString() + "', '', 3)");
                        // Growup collects "label,link" pieces separated by "|" that include the
                        // plain password, question and answer. The text is appended to the link
                        // list of the closing Throw message.
                        Growup.Append("|设定版主:" + master_array[i] + "成功!");
                        Growup.Append("|用户名:" + master_array[i] + ",javascript:void(0)|密码:" + pwd + ",javascript:void(0)|密码提示问题:" + userQ + ",javascript:void(0)|密码答案:" + userA + ",javascript:void(0)");
                    }
                }
            
            }

            //*****************************************
            //更改板块信息
            //*****************************************
            conn.Execute("update "+ Fetch.TablePrefix + "board set ads_id=" + int.Parse(new_ads_id) + " where boardid=" + _boardid);
            // The full update, which also writes rootid, parentid and depth, runs only when the
            // parent changed. Otherwise the update at the else branch leaves those columns and the
            // require columns as they are.
            if(oldParentid!=NewParent)
            {
                #region 版面移动处理
				
                //首先更新此版面以及所有子版面的深度depth以及父版块列表
                if(NewParent==int.Parse(_boardid.ToString()))
                {
                    Throw("所属论坛不能指定自己。",null,"返回版面总览,admin_board_list.aspx|查询会员并设版主,admin_user_search.aspx",null,false);
                    return;
                }

                if(NewParent>0)
                {
                    // Checks that the target board exists before the move.
                    newParentid=(int)conn.GetScalar("select boardid from " + Fetch.TablePrefix + "board where boardid = "+NewParent);
                    if(newParentid==0)
                    {
                        Throw("将要移动到的目标版面是不存在。",null,"返回版面总览,admin_board_list.aspx|查询会员并设版主,admin_user_search.aspx",null,false);
                        return;
                    }

                    // The target's parentstr lists its ancestor ids, so finding this board there
                    // means the target is a descendant. For example, target parentstr "3,7" while
                    // editing board 7 is refused.
                    parentStr=(string)conn.GetScalar("select parentstr from " + Fetch.TablePrefix + "board where boardid = "+ NewParent);
                    if(parentStr.IndexOf(",")>0)
                    {
                        string[] arr_boardid=parentStr.Split(',');
                        for(int j=0;j<arr_boardid.Length;j++)
                        {
                            if(_boardid.ToString()==arr_boardid[j])
                            {
                                Throw("不能将父版块移动其子版面1。",null,"返回版面总览,admin_board_list.aspx|查询会员并设版主,admin_user_search.aspx",null,false);
                                return;
                            }
                        }
                    }
                    else
                    {
                        // Handles a parentstr holding a single id with no comma.
                        if(IsNumeric(parentStr))
                        {
                            if(_boardid.ToString()==parentStr)
                            {
                                Throw("不能将父版块移动其子版面2。",null,"返回版面总览,admin_board_list.aspx|查询会员并设版主,admin_user_search.aspx",null,false);
                                return;
                            }
                        }
                    }
                }

                int rootid=1;
                int depth=0;

                // Reads this board's current rootid and depth; the depth written below is this old
                // value, and FixBoard(0) recomputes it afterwards.
                DataTable dt=conn.GetDataTable("select rootid,orders,depth from " + Fetch.TablePrefix + "board where boardid = " + _boardid);
                if(dt!=null)
                {
                    if(dt.Rows.Count>0)
                    {
                        rootid=int.Parse(dt.Rows[0][0].ToString());
                        int order =(int)dt.Rows[0][1];
                        depth =(int)dt.Rows[0][2];
                    }
                }
                Object obj=conn.GetScalar("select rootid from " + Fetch.TablePrefix + "board where boardid = " + NewParent);
                // Takes the new parent's rootid. When NewParent is 0 there is no row, so rootid
                // becomes 1.
                rootid=(obj!=null && obj.ToString()!="" && IsNumeric(obj))?(int)obj:1;
                obj=conn.GetScalar("select max(orders) from " + Fetch.TablePrefix + "board where parentid = " + NewParent);
                int order2=(obj!=null && obj.ToString()!="" && IsNumeric(obj))?(int)obj:1;
                // With Access the three require columns are reset to '0'.
                if(conn.Provider == Galraria.Utils.DbProviderEnum.Access)
                {
                    conn.Execute("update "+Fetch.TablePrefix+"board set audit_settings_id="+new_audit_settings_id.ToString()+",setting_id="+int.Parse(new_setting_id) +
                        ", ads_id="+int.Parse(new_ads_id) +
                        ", BoardType='" + Galraria.Utils.Text.SqlEncode(boardtype.Text) + "', readme='" + Galraria.Utils.Text.SqlEncode(readme.Text) + "',rootid=" +
                        rootid + ",parentid=" + NewParent + ", depth=" + depth + ", BoardMaster='" + Galraria.Utils.Text.SqlEncode(boardmaster.Text) +
                        "', indeximg='" + Galraria.Utils.Text.SqlEncode(indeximg.Text) + "', browserequire='0', topicrequire='0', replyrequire='0', Rules='" +
                        Galraria.Utils.Text.SqlEncode(rules.Text) +
                        "', aliasname='" + Galraria.Utils.Text.SqlEncode(aliasname.Text.ToString()) + "', ishidden=" + ((IsHidden.Checked)?1:0) +
                        " where boardid = " + _boardid);
                }
                else
                {
                    string browserequire=string.Empty;
                    string topicrequire=string.Empty;
                    string replyrequire=string.Empty;
                    // Each require field is used only when posted and non-empty, and then parsed
                    // as an int.
                    if(Post("browserequire")!=null && !("".Equals(Post("browserequire")))) 
                        browserequire = Post("browserequire");
                    if(Post("topicrequire")!=null && !("".Equals(Post("topicrequire"))))
                        topicrequire=Post("topicrequire");
                    if(Post("replyrequire")!=null && !("".Equals(Post("replyrequire"))))
                        replyrequire = Post("replyrequire");
                    // An empty require field makes the SQL assign the column to itself, leaving it
                    // unchanged. For example, posting only topicrequire=5 gives
                    // "browserequire=browserequire, topicrequire=5, replyrequire=replyrequire".
                    conn.Execute("update "+Fetch.TablePrefix+"board set audit_settings_id="+new_audit_settings_id.ToString()+",setting_id="+int.Parse(new_setting_id) +
                        ", ads_id="+int.Parse(new_ads_id) +
                        ", BoardType='" + Galraria.Utils.Text.SqlEncode(boardtype.Text) + "', readme='" + Galraria.Utils.Text.SqlEncode(readme.Text) + "',rootid=" +
                        rootid + ",parentid=" + NewParent + ", depth=" + depth + ", BoardMaster='" + Galraria.Utils.Text.SqlEncode(boardmaster.Text) +
                        "', indeximg='" + Galraria.Utils.Text.SqlEncode(indeximg.Text) + "', browserequire=" + (browserequire == string.Empty ? "browserequire" : int.Parse(browserequire).ToString()) + ", topicrequire=" + (topicrequire == string.Empty ? "topicrequire" : int.Parse(topicrequire).ToString()) +
                        ", replyrequire=" + (replyrequire == string.Empty ? "replyrequire" : int.Parse(replyrequire).ToString()) + ", Rules='" + Galraria.Utils.Text.SqlEncode(rules.Text) +
                        "', aliasname='" + Galraria.Utils.Text.SqlEncode(aliasname.Text.ToString()) + "', ishidden=" + ((IsHidden.Checked)?1:0) +
                        " where boardid=" + _boardid );					
                }
                #endregion
            }
            else
            {
               // Same fields as the move update, minus rootid, parentid, depth and the require
               // columns.
               conn.Execute("update "+Fetch.TablePrefix+"board set audit_settings_id="+new_audit_settings_id.ToString()+",setting_id="+int.Parse(new_setting_id)+
                   ", ads_id="+int.Parse(new_ads_id) + ", BoardType='" + Galraria.Utils.Text.SqlEncode(boardtype.Text) + "', readme='" +
                   Galraria.Utils.Text.SqlEncode(readme.Text) + "', BoardMaster='" + Galraria.Utils.Text.SqlEncode(boardmaster.Text) +
                   "', indeximg='" + Galraria.Utils.Text.SqlEncode(indeximg.Text) +
                   "', Rules='" + Galraria.Utils.Text.SqlEncode(rules.Text) +
                   "', aliasname='" + Galraria.Utils.Text.SqlEncode(aliasname.Text.ToString()) + "', ishidden=" + ((IsHidden.Checked)?1:0) + 
                   " where boardid=" + _boardid);
            }
            // Runs after every row update so that orders, depth, parentstr, child and rootid match
            // the tree as it now stands.
            FixBoard(0);

            //重新更新版面的URL生成正则
			URLRewriter.RegularConfig.UpdateRegular();
            //修改缓存中的版面值
			Galraria.bbs.Entity.ForumCaching.RebuildBoardCacheFile(conn);
            // Caches are rebuilt from the database only after FixBoard, so they hold the
            // renumbered tree.
            Galraria.bbs.Entity.ForumCaching.RebuildBoardSettingCacheFile(conn);

            // Rewrite rules are touched only when an alias is set.
            if (aliasname.Text.Length > 0)
            {
                string newBoardtype = aliasname.Text;
                // Removes regex and punctuation characters and then HTML-encodes what is left, so
                // the alias can be placed inside a LookFor pattern and the XML text.
                newBoardtype = newBoardtype.Replace(".", "");
                newBoardtype = newBoardtype.Replace("\\", "");
                newBoardtype = newBoardtype.Replace("-", "");
                newBoardtype = newBoardtype.Replace("+", "");
                newBoardtype = newBoardtype.Replace("*", "");
                newBoardtype = newBoardtype.Replace("^", "");
                newBoardtype = newBoardtype.Replace("$", "");
                newBoardtype = newBoardtype.Replace("^", "");
                newBoardtype = newBoardtype.Replace("!", "");
                newBoardtype = newBoardtype.Replace("(", "");
                newBoardtype = newBoardtype.Replace(")", "");
                newBoardtype = newBoardtype.Replace("[", "");
                newBoardtype = newBoardtype.Replace("]", "");
                newBoardtype = newBoardtype.Replace("|", "");
                newBoardtype = newBoardtype.Replace("<", "");
                newBoardtype = newBoardtype.Replace(">", "");
                newBoardtype = newBoardtype.Replace("?", "");
                newBoardtype = newBoardtype.Replace("?", "");
                newBoardtype = newBoardtype.Replace("'", "");
                newBoardtype = newBoardtype.Replace(";", "");
                newBoardtype = newBoardtype.Replace(":", "");
                newBoardtype = Server.HtmlEncode(newBoardtype);


                // oldRule is the topic rule built from the new alias, and newRule is the same rule
                // built from the stored alias; both point /alias/tNNN at topic.aspx.
                string oldRule = "<Rule><LookFor>(.*)\\/" + newBoardtype + "\\/t([0-9]+)</LookFor><SendTo>topic.aspx?topicid=$2</SendTo><BoardID>" +
                    _boardid + "</BoardID><Name>" + newBoardtype + "</Name></Rule>";
                string newRule = "<Rule><LookFor>(.*)\\/" + oldboardtype + "\\/t([0-9]+)</LookFor><SendTo>topic.aspx?topicid=$2</SendTo><BoardID>" +
                    _boardid + "</BoardID><Name>" + oldboardtype + "</Name></Rule>";



                string filepath = "files/localfiles/RewriteRegular.config";
                string readpath = Fetch.MapPath(filepath);
                StreamReader objreader = File.OpenText(readpath);
                string RegularContent = objreader.ReadToEnd();
                objreader.Close();
                // If the stored alias's topic rule exists, it is replaced by the new one, and the
                // board rule is swapped the same way. For example, renaming "pc" to "game" on
                // board 5 turns \/pc\/t([0-9]+) into \/game\/t([0-9]+).
                if (RegularContent.IndexOf(newRule) != -1)
                {
                    RegularContent = RegularContent.Replace(newRule, oldRule);
                    string strOldRule = "<Rule><LookFor>(.*)\\/" + oldboardtype + "/?</LookFor><SendTo>board.aspx?boardid=" +
                        _boardid + "</SendTo><BoardID>" + _boardid + "</BoardID><Name>" + oldboardtype + "</Name></Rule>";
                    string strNewRule = "<Rule><LookFor>(.*)\\/" + newBoardtype + "/?</LookFor><SendTo>board.aspx?boardid=" +
                        _boardid + "</SendTo><BoardID>" + _boardid + "</BoardID><Name>" + newBoardtype + "</Name></Rule>";
                    RegularContent = RegularContent.Replace(strOldRule, strNewRule);

                }
                else
                {
                    // If it is not found, a new topic rule and a new board rule are inserted just
                    // before the closing </Rules> tag.
                    RegularContent = RegularContent.Replace("</Rules>", oldRule + "\r\n<Rule><LookFor>(.*)\\/" + newBoardtype +
                        "/?</LookFor><SendTo>board.aspx?boardid=" + _boardid + "</SendTo><BoardID>" + _boardid + "</BoardID><Name>" + newBoardtype + "</Name></Rule>\t\r</Rules>");

                }
                // Writes the whole edited text back, replacing the file (append is false).
                StreamWriter objWriter = new StreamWriter(readpath, false);
                objWriter.Write(RegularContent);
                objWriter.Close();
            }
            //****************

            Throw("修改成功，如果变更了版主，则需要手动设置新添或卸职版主的会员等级属性。",null,
                "返回版面总览,admin_board_list.aspx|查询会员并设版主,admin_user_search.aspx" + Growup,null,false);
            
		}


		/// <summary>
		/// Walks the tree depth-first from Parentid, recursing into each child right after
		/// numbering it. Boards therefore get preorder orders values, and every board under
		/// Parentid gets its depth, parentstr, rootid and child count rewritten.
		/// </summary>
		private void FixBoard(int Parentid)
		{
			if(Parentid==0)
			{
				_NewOrders =1; //递归累加的初始值
				// Only the top-level call resets the counter and fixes top-level boards at depth 0
				// with parentstr '0'.
				conn.Execute("update " + Fetch.TablePrefix + "board set depth=0,parentstr='0' where parentid=0");
			}

			DataTable dt=conn.GetDataTable("select boardid,rootid,parentstr,depth,child,boardtype from " + Fetch.TablePrefix + "board where parentid="+Parentid+" order by rootid,orders asc");
			if(dt!=null)
			{
				string parentstr="";
				int depth=0;
				int rootid=0;
				int boardid =0;
				int child = 0;
				for(int i=0;i<dt.Rows.Count;i++)
				{
					// Builds the parentstr for this board's children. A top board 3 (parentstr
					// "0") gives its children "3"; its child 7 (parentstr "3") gives its own
					// children "3,7".
					if(dt.Rows[i][2].ToString()!="0")
						parentstr=dt.Rows[i][2]+","+dt.Rows[i][0];
					else
						parentstr=dt.Rows[i][0].ToString();
					depth=(int)dt.Rows[i][3];
					rootid=(int)dt.Rows[i][1];
					boardid=(int)dt.Rows[i][0];
					depth=depth+1;
					// Children take depth+1 and this board's rootid, and they are read with those
					// values when the recursion reaches them.
					conn.Execute("update " + Fetch.TablePrefix + "board set depth="+int.Parse(depth.ToString())+",parentstr='"+SqlEncode(parentstr)+"',rootid="+(rootid)+" where parentid="+boardid);
					child =(int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "board where parentid="+boardid);
					// Stores the child count and the next order number, then moves the counter on
					// before descending, so a parent always numbers lower than its children.
					conn.Execute("update " + Fetch.TablePrefix + "board set child="+child+",orders="+_NewOrders+" where boardid="+boardid);
					_NewOrders ++;
					FixBoard(boardid);
				}
			}
		}

		/// <summary>
		/// Draws 4 bytes from a cryptographic generator for each character and takes the unsigned
		/// value modulo the alphabet length. The alphabet has 74 characters, digits, 12 symbols and
		/// both letter cases, so a draw of 100 picks index 26.
		/// </summary>
		private string genPwd(uint Len)
		{
			string s = "";

            string str = "0123456789!@#$%^&*()_+abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

			RandomNumberGenerator r = RandomNumberGenerator.Create();
			byte[] b = new byte[4];

			while (s.Length < Len)
			{
				r.GetBytes(b);
				s += str.Substring((int)(BitConverter.ToUInt32(b, 0) % (uint)str.Length), 1);
			}
            return s;
		}

        /// <summary>
        /// Same method over a 62-character alphanumeric alphabet; a draw of 100 gives index 38,
        /// 'C'.
        /// </summary>
        private string genQ(uint Len)
        {
            string s = "";

            string str = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

            RandomNumberGenerator r = RandomNumberGenerator.Create();
            byte[] b = new byte[4];

            while (s.Length < Len)
            {
                r.GetBytes(b);
                s += str.Substring((int)(BitConverter.ToUInt32(b, 0) % (uint)str.Length), 1);
            }
            return s;
        }

        /// <summary>
        /// Same as genQ; the result becomes the security answer, which is stored only as an MD5
        /// hash.
        /// </summary>
        private string genA(uint Len)
        {
            string s = "";

            string str = "0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ";

            RandomNumberGenerator r = RandomNumberGenerator.Create();
            byte[] b = new byte[4];

            while (s.Length < Len)
            {
                r.GetBytes(b);
                s += str.Substring((int)(BitConverter.ToUInt32(b, 0) % (uint)str.Length), 1);
            }
            return s;
        }

		/// <summary>
		/// The first request fills the form in the order GetData, InitAds, InitBoard; a postback
		/// only saves.
		/// </summary>
		private void Page_Load(object sender, System.EventArgs e)
		{
			if (!IsPostBack) 
			{
				GetData();
				InitAds();
				InitBoard();
			}
			else
			{
				SavePost();
			}
			Finish();
		}

		#region Web 窗体设计器生成的代码
		/// <summary>
		/// Runs InitializeComponent, which attaches Page_Load to Load, before base.OnInit.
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
