/*
 * Shows the logged-in user's received messages, or their recycle bin when type=recyclebin, one
 * page at a time. The delR column tracks the state: 0 is listed in the inbox, 1 is in the bin, and
 * 2 appears in neither. A posted selection either moves messages between the two views or sets
 * delR=2, then drops the cached "NewMessageRecipients" entry. This runs before counting and
 * listing. Helper methods append user, attachment, friend and count tables to the shared DataSet
 * list, which OnInit creates, and fill FormStr with profile fields. GetMessageContent renders a
 * message body and marks an unread message as read.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
    /// <summary>
    /// Summary description for message_inbox.
    /// </summary>
    public class message_inbox : Main
    {
        /// <summary>
        /// GetDetail fills slots 0 to 8 with logins, topics, replies, avatar img HTML, role name,
        /// experience, group name, money and join time.
        /// </summary>
        protected string[] FormStr = new string[30];

        #region Object Message
        protected Message[] mInboxMessage;

        protected Message[] InboxMessage
        {
            get
            {
                if( mInboxMessage == null )
                {
                    mInboxMessage = new Message[0];
                }
                return mInboxMessage;
            }
        }
        #endregion

        private string _sqlFilter;
        #region Pager

        protected new TempPager _TplPager;
        protected string PagerStr;

        #endregion
        protected DataSet list;
        /// <summary>
        /// Appends up to 20 of the user's uploads, oldest first, with their topic title. Because
        /// topic.isdelete=0 sits in the WHERE clause, uploads without a matching topic row are
        /// filtered out despite the outer join.
        /// </summary>
        public void GetAtachFile()
        {  
            string sql= "select top 20 " + Fetch.TablePrefix + "upfile.f_id, " + Fetch.TablePrefix + "upfile.topicid, " + Fetch.TablePrefix + "upfile.F_Username, F_Viewname, F_FileType, F_FileSize, F_Filename, F_DownNum, F_Addtime, "+ Fetch.TablePrefix + "topic.title, "+ Fetch.TablePrefix + "topic.isdelete from " + Fetch.TablePrefix + "upfile left outer join " + Fetch.TablePrefix + "topic on " + Fetch.TablePrefix + "upfile.topicid=" + Fetch.TablePrefix + "topic.topicid where F_Username='" + SqlEncode( user.Name ) + "' and " + Fetch.TablePrefix + "topic.isdelete=0 order by F_Addtime";
           list.Tables.Add(conn.GetDataTable(sql));
        }
        public void GetUserList()
        {
            // The left join keeps a friend who has no user row; that friend's isonline is null.
            string sql = @"
			SELECT f.F_id as id, f.F_friend as friendname, u.isonline FROM (SELECT * FROM " + Fetch.TablePrefix + "friend WHERE F_username = '" + SqlEncode( user.Name ) + "') f LEFT OUTER JOIN " + Fetch.TablePrefix + "user u ON f.F_friend = u.username";
            list.Tables.Add(conn.GetDataTable(sql));
        }
        public void GetDetail()
        {
            // This table is added to list even when it is empty. The count table at the end is
            // added only when the user exists and is not deleted.
            System.Data.DataTable rsdTmp=conn.GetDataTable("select isdelete,UserLogins as logins, UserTopic as topics, UserPost as replies, UserDel as UserDel, UserFace as face,userwidth,userheight, UserGroupID as roleid, UserEP as experience  from " + Fetch.TablePrefix + "user where UserName='" + SqlEncode( user.Name ) + "'");
            list.Tables.Add(rsdTmp);  
            DataRow userinfo = null;
            if( rsdTmp.Rows.Count < 1 )
            {
                Prompt("还没有人注册“" + user.Name + "”这个名字。");
                return;
            }
            else
            {
                userinfo = rsdTmp.Rows[0];
            }
            if( userinfo == null )
            {
                return;
            }
            if(((bool)userinfo["isdelete"]))
            {
                Prompt("“" + user.Name + "”这个会员已被删除。");
                return;
            }

            FormStr[0]=userinfo["logins"].ToString();
            FormStr[1]=userinfo["topics"].ToString();
            FormStr[2]=userinfo["replies"].ToString();
            string[]faceArrayUrl=TextEncode(userinfo["face"]).Split('\t');
            string[] faceArray;
            string face= userinfo["face"].ToString().Replace("0|","");	
            if(face.ToString().IndexOf("http://")==-1)
            {
                face= Config.uploadfaces+face;
            }
            faceArray = face.ToString().Split('\t');

            // A face value with no tab-separated size makes the index access throw, so the catch
            // keeps the width and height columns as they were.
            try
            {
                face = faceArray[0].ToString();
                userinfo["userwidth"] = faceArray[1].ToString();
                userinfo["userheight"] = faceArray[2].ToString();

            }
            catch{

                face = faceArray[0].ToString();
                userinfo["userwidth"] = userinfo["userwidth"];
                userinfo["userheight"] = userinfo["userheight"];
            }
            finally{

                // A width or height that is null, DBNull or 0 becomes "32", so 0 gives 32 and 40
                // stays 40. A non-numeric value makes int.Parse throw.
                userinfo["userwidth"] = userinfo["userwidth"] == null || userinfo["userwidth"] is DBNull || int.Parse(userinfo["userwidth"].ToString())==0 ? "32" : userinfo["userwidth"].ToString();
                userinfo["userheight"] = userinfo["userheight"] == null || userinfo["userheight"] is DBNull || int.Parse(userinfo["userheight"].ToString())==0 ? "32" : userinfo["userheight"].ToString();
            }
            FormStr[3]="<img src=\""+TextEncode(face)+"\" width=\""+userinfo["userwidth"] +"\" height=\""+userinfo["userheight"] +"\" onerror=\"this.src='templates/"+CurrentTemplateName+"/skins/"+CurrentSkinName+"/userface/noface.gif';\">";
            Role role=Handlers.UserHandler.GetRole((int)userinfo["roleid"],(int)userinfo["experience"],conn);
            if(role == null)
            {
                FormStr[4]= "未指定";
            }
            else
            {
                FormStr[4]=role.Name;
            }                    

            FormStr[5]=userinfo["experience"].ToString();
            FormStr[6]= Handlers.UserHandler.GroupName(user.Power,conn);
            FormStr[7]=user.Money.ToString();
            FormStr[8]=user.JoinTime.ToString();


            // Three rows in order: active received messages, unread received ones (flag=0), and
            // the user's sent messages still unread by their recipients.
            list.Tables.Add(conn.GetDataTable("(SELECT COUNT(1) as c FROM " + Fetch.TablePrefix + "message WHERE delS=0 and issend<>0 and delR=0 and incept='" + SqlEncode( user.Name ) + "') UNION ALL (SELECT COUNT(1) as c  FROM " + Fetch.TablePrefix + "message WHERE  delS=0 and issend<>0 and delR=0 and flag = 0 and incept='" + SqlEncode( user.Name ) + "')UNION ALL (SELECT COUNT(1) as c FROM "+Fetch.TablePrefix+"message WHERE  delS=0 and issend<>0 and delR=0 and flag = 0 and sender='" + SqlEncode( user.Name ) + "')" ));

        }
		private void SetPageIndex()
		{
			_sqlFilter = " where incept='" + SqlEncode(user.Name) + "' ";
            // SetItem carries type=recyclebin into the pager links, so later pages stay in the bin
            // view.
            if (String.Compare(Get("type"), "recyclebin") == 0)
            {
                _sqlFilter += " and delR=1 and issend<>0 ";
                _TplPager.SetItem("type", "recyclebin");
            }
            else
            {
                _sqlFilter += " and delR=0 and issend<>0 ";
            }
			if( ! _TplPager.GetTotal() )
			{
                _TplPager.Total = (int)conn.GetScalar("select count(*) from " + Fetch.TablePrefix + "message " + _sqlFilter);
			}
			_TplPager.Calculate();
		}

		private void RepeatMessages()
		{

            if (String.Compare(Get("type"), "recyclebin") == 0)
            {
                mInboxMessage = Message.GetMessages(conn, SqlEncode(user.Name), MessageStatus.RecycleBox, _TplPager.CurrentPage, _TplPager.Per);
            }
            else
            {
                mInboxMessage = Message.GetMessages(conn, SqlEncode(user.Name), MessageStatus.InBox, _TplPager.CurrentPage, _TplPager.Per);
            }
		}

		
		public void SavePostBack()
		{
            // A dodel value of "newdel" takes this branch, and a missing dodel takes the second.
            // Any other dodel value skips both, so nothing is updated.
            if (Request.Form["dodel"] != null && Request.Form["dodel"].ToString() == "newdel")
			{
				string tmpMessage="执行完毕，0条记录受影响。";
				string str = Post("selection");
				if (str == string.Empty) 
				{
					return;					
				}

				if (!Text.IsNumberList(str))
				{
					Response.Write("错误的参数：短信ID类型不正确.");
					return;
				}
                int er = 0;
                if (Post("submit") != string.Empty && Post("submit").CompareTo("彻底删除") == 0)
				{
                    er = conn.Execute("update " + Fetch.TablePrefix + "message set delR=2 where id in (" + Text.SqlEncode(str) + ") and incept='" + SqlEncode(user.Name) + "'");
				}
                else
                {
                    // Toggles location. In the bin view the selection is restored with delR=0;
                    // otherwise it is moved to the bin with delR=1.
                    er = conn.Execute("update " + Fetch.TablePrefix + "message set delR=" + (Get("type") == "recyclebin" ? "0":"1") + " where id in (" + Text.SqlEncode(str) + ") and incept='" + SqlEncode(user.Name) + "'");
 
                }
                // Unread state can change here, so the cached recipient data is dropped to be
                // rebuilt.
                Caching.Remove("NewMessageRecipients");
                tmpMessage=tmpMessage.Replace("0",er.ToString());
				Random rd=new Random();
			}

            if (Request.Form["dodel"] == null)
            {
                string str = Post("selection");
                if (str == string.Empty)
                {
                    return;
                }

                if (!Text.IsNumberList(str))
                {
                    Response.Write("错误的参数：短信ID类型不正确.");
                    return;
                }
                if (Post("submit") != string.Empty && Post("submit") == "彻底删除")
                {
                    conn.Execute("update " + Fetch.TablePrefix + "message set delR=2 where id in (" + Text.SqlEncode(str) + ") and incept='" + SqlEncode(user.Name) + "'");
                }
                else
                {
                    conn.Execute("update " + Fetch.TablePrefix + "message set delR=" + (Get("type") == "recyclebin" ? "0" : "1") + " where id in (" + Text.SqlEncode(str) + ") and incept='" + SqlEncode(user.Name) + "'");

                }
                Caching.Remove("NewMessageRecipients");
            }
            

        }
		protected string GetMessageContent( int msgid)
		{		
			// Only column 1 (content) and column 5 (flag) are read. The reader is closed before
			// the update runs on the same conn.
			string sql ="select title, content, sendtime, sender, incept, flag from " + Fetch.TablePrefix + "message where id="+ int.Parse(msgid.ToString());
			IDataReader reader = conn.GetReader(sql);

			if ( ! reader.Read() ) 
			{
				reader.Close();
				return "短消息不存在";
			}
			String content;
			UbbCode ubbParser = new UbbCode ();
			content = ubbParser.GetClientSideContent(reader.GetString(1),1,false) ;
			bool haveSeen = reader.GetBoolean(5);

			reader.Close();

			// flag=0 marks a message as unread. The first view sets it to 1, which clears it from
			// the unread counts in GetDetail.
			if ( ! haveSeen ) 

			{
                conn.Execute("update " + Fetch.TablePrefix + "message set flag=1 where id=" + msgid.ToString());
				Caching.Remove("NewMessageRecipients");
			}
			return content;
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
            _TplPager = new TempPager();
            _TplPager._module = 0;
            _TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg3');return false;\"";
            if (Galraria.Utils.Config.Settings["MessagePer"] != string.Empty)
            {
                _TplPager.Per = int.Parse(Galraria.Utils.Config.Settings["MessagePer"].ToString());
            }
            else
            {
                _TplPager.Per = 10;
            }
            _TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg3');return false;\"";
            // Example: type=recyclebin gives the URL
            // "message_inbox.aspx?&type=recyclebin&page={p}".
            string tmptype = "";
            if (Get("type") != null)
            {
                tmptype="&type=" + Get("type") + "&";
            }
			_TplPager.Url = "message_inbox.aspx?" + tmptype + "page={p}";
			// The label depends only on whether type is present, while the filters test whether
			// its value is exactly "recyclebin".
			if (Request["type"] == null) 
			{
				_TplNav_.Add("我收到的短消息", "");
			} 
			else 
			{
				_TplNav_.Add("我的废件箱", "");
			}
			OnlineHandler.TraceUserStatus(user, Request["type"] == null ? "我收到的短消息" : "我的废件箱 ", -1, conn);
			// Updates are applied before SetPageIndex counts, so moved or deleted rows are already
			// gone from the current view.
			if (Request["selection"] != null) 
			{
				SavePostBack();
			}
			SetPageIndex();
			RepeatMessages();
		}


		#region Web Form Designer generated code
		protected  override void OnInit(EventArgs e)
		{
            UtilityHandler.RequireLogin();
            //
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
            // list is created before the Load event, so the helper methods have a DataSet ready to
            // add their tables to.
            list = new DataSet();
		}
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.Load += new System.EventHandler(this.Page_Load);
		}
		#endregion
	}
}
