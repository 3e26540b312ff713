/*
 * Handles writing in groups: new topics, replies, quoted replies, edits and deletes. Page_Load
 * finds the group and board from GBoardId, AnnounceID or TopicID, checks group status for
 * non-masters and works out manager rights. Action sets the editor mode and fills in title and
 * body for edits and quotes, while DelSump and GoodPost act at once. When the editor posts
 * DvHtmlEditorSubmit as "1", a GroupTopic call stores the content. The navigation trail is built
 * and Finish is called.
 */
namespace Galraria.bbs.UI.Forum
{
	using System;
    using System.ComponentModel;
    using System.Data;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    using Galraria.Data;
    using Galraria.Utils;
    using Galraria.Web;
    using Galraria.bbs.Entity;	
    using Galraria.bbs.Kernel;
	/// <summary>
	/// Summary description for my_group_post.
	/// </summary>
	public class my_group_post : my_group_base
	{
        //用于页面输出数据
        public DataTable mBoardList;
        public DataTable mTopicList;
        protected TempPager _TplPager;
        /// <summary>
        /// Created anew on every request in Page_Load and exposed to the template through
        /// _TplEditor_.
        /// </summary>
        protected Kernel.HtmlEditor editor;
        protected Kernel.HtmlEditor _TplEditor_
        {
            get
            {
                return editor;
            }
        }
        /// <summary>
        /// Read straight from the query string, without the Get check used for the ids.
        /// </summary>
        public string __HTMLAction__;
        private string mTopicID;
        private string mAnnounceID;
        private string mGBoardId;
        protected group.GroupInfos mGroupInfos;
        protected string[] mGroupManagers;
        protected bool IsUseManagerBar;
        public string TopicID
        {
            get { return mTopicID; }
            set { mTopicID = value; }
        }

        public string AnnounceID
        {
            get { return mAnnounceID; }
            set { mAnnounceID = value; }
        }

        public string GBoardId
        {
            get { return mGBoardId; }
            set { mGBoardId = value; }
        }

		private void Page_Load(object sender, System.EventArgs e)
		{
            __HTMLAction__ = Request.QueryString["Action"];
            //圈子资料
            mGroupInfos = new group.GroupInfos();
            // Only the first non-empty id is used, in the order GBoardId, AnnounceID, TopicID; a
            // request with both AnnounceID and TopicID resolves by AnnounceID.
            TopicID = Get("TopicID");
            AnnounceID = Get("AnnounceID");
            GBoardId = Get("GBoardId");
            if (GBoardId != null && "" != GBoardId)
            {
                mGroupInfos.InitGroupIdGBouardIdFromBoardId(conn, GBoardId);
            }
            else if (AnnounceID != null && "" != AnnounceID)
            {
                mGroupInfos.InitGroupIdGBouardIdFromAnnounceID(conn, AnnounceID);
            }
            else if (TopicID != null && "" != TopicID)
            {
                mGroupInfos.InitGroupIdGBouardIdFromTopicId(conn, TopicID);
            }
            else
            {
                // Response.End stops the request, so nothing below runs without an id.
                Response.End();
            }

            // Masters and super masters skip the group status check.
            if (!user.IsMaster && !user.IsSuperMaster)
            {
                mGroupInfos.ShowGroupStatMsg(mGroupInfos.GroupNameStat, 9, user.UserID.ToString(), conn, mGroupInfos.GroupId);
            }
            mGroupManagers = new group().GetGroupManagers(conn, mGroupInfos.GroupId);
            // Unlike the manage page, super masters also count as managers here.
            IsUseManagerBar = -1 != Array.IndexOf(mGroupManagers, user.Name) || user.IsMaster || user.IsSuperMaster;
            editor = new Kernel.HtmlEditor();
            // A missing Action opens the new-topic editor.
            if (__HTMLAction__ == null || "NewTo" == __HTMLAction__)
            {
                editor.Mode = EditorModeEnum.NewGroupTopic;
            }
            else if ("NewRe" == __HTMLAction__)
            {
                // Non-managers get the topic lock check. This branch parses the TopicID from the
                // query; uint.Parse throws when it is missing or not a number.
                if (!IsUseManagerBar)
                {
                    mGroupInfos.ShowIsLockStat(conn, uint.Parse(TopicID));
                }
                editor.Mode = EditorModeEnum.NewGroupReply;
            }
            else if ("EditTop" == __HTMLAction__)
            {
                if (!IsUseManagerBar)
                {
                    mGroupInfos.ShowIsLockStat(conn, uint.Parse(mGroupInfos.TopicID));
                }
                editor.Mode = EditorModeEnum.ModifyGroupTopic;

                //查出当前贴子的内容
                string[] value = mGroupInfos.GetmAnnInfo(conn, AnnounceID);
                // Index 0 of the stored post is the title and index 1 the body.
                editor.Title = value[0];
                editor.Content = value[1];
            }
            else if ("EditRe" == __HTMLAction__)
            {
                if (!IsUseManagerBar)
                {
                    mGroupInfos.ShowIsLockStat(conn, uint.Parse(mGroupInfos.TopicID));
                }
                editor.Mode = EditorModeEnum.ModifyGroupReply;

                //查出当前贴子的内容
                string[] value = mGroupInfos.GetmAnnInfo(conn, AnnounceID);
                editor.Title = value[0];
                editor.Content = value[1];
            }
            else if ("DelSump" == __HTMLAction__)
            {
                if (!IsUseManagerBar)
                {
                    mGroupInfos.ShowIsLockStat(conn, uint.Parse(mGroupInfos.TopicID));
                }
                // Without deltop the topic id passed to DeleteAnnounce is "0" instead of the
                // resolved topic.
                mGroupInfos.TopicID = (Request.QueryString["deltop"] == null) ? "0" : mGroupInfos.TopicID;
                new group.GroupTopic().DeleteAnnounce(conn, mGroupInfos.GroupId, mGroupInfos.GBoardId, mGroupInfos.TopicID, AnnounceID);

            }
            else if ("GoodPost" == __HTMLAction__)//设为精华
            {
                // Acts at once on the raw TopicID and passes the current user to SetGoodPost;
                // int.Parse throws on a non-numeric value.
                new group.GroupTopic().SetGoodPost(conn, int.Parse(Fetch.Get("TopicID")), user);
            }
            else if ("NewReAccId" == __HTMLAction__)
            {
                if (!IsUseManagerBar)
                {
                    mGroupInfos.ShowIsLockStat(conn, uint.Parse(mGroupInfos.TopicID));
                }
                editor.Mode = EditorModeEnum.ModifyReply;

                //查出当前贴子的内容
                string[] value = mGroupInfos.GetmAnnInfo(conn, AnnounceID);
                editor.Title = value[0];
                // Builds a quote: indexes 2 and 3 of the stored post go into the quote header and
                // the old body goes inside the quote tags.
                editor.Content = "[quotetitle]" + value[2] + "于" + value[3] + "在大作中提到：[/quotetitle] [quote]" + value[1] + "[/quote]";


            }

            // Saving happens only on the editor's own submit flag; the Action value, as above,
            // picks the GroupTopic call, and NewReAccId saves as an ordinary reply.
            if ("1" == Request.Form["DvHtmlEditorSubmit"])
            {
                group.GroupTopic GT = new group.GroupTopic();
                if (__HTMLAction__ == null || "NewTo" == __HTMLAction__)
                {
                    // Title, body and user name pass through Text.SqlEncode before the insert.
                    GT.NewTopic(conn, Text.SqlEncode(Post("title")), Text.SqlEncode(Post("body")), mGroupInfos.GroupId, mGroupInfos.GBoardId, Text.SqlEncode(user.Name), user.UserID.ToString());
                }
                else if ("NewRe" == __HTMLAction__ || "NewReAccId" == __HTMLAction__)
                {
                    editor.Mode = EditorModeEnum.NewGroupReply;
                    GT.NewReply(conn, Text.SqlEncode(Post("title")), Text.SqlEncode(Post("body")), mGroupInfos.GroupId, mGroupInfos.GBoardId, mGroupInfos.TopicID, user.Name, user.UserID.ToString());

                }
                else if ("EditTop" == __HTMLAction__)
                {
                    editor.Mode = EditorModeEnum.ModifyGroupTopic;
                    GT.ModefyTopic(conn, Text.SqlEncode(Post("title")), Text.SqlEncode(Post("body")), mGroupInfos.GroupId, mGroupInfos.GBoardId, mGroupInfos.TopicID, AnnounceID);
                }
                else if ("EditRe" == __HTMLAction__)
                {
                    editor.Mode = EditorModeEnum.ModifyGroupReply;
                    GT.ModefyReply(conn, Text.SqlEncode(Post("title")), Text.SqlEncode(Post("body")), mGroupInfos.GroupId, mGroupInfos.GBoardId, mGroupInfos.TopicID, AnnounceID);
                }
                else if ("del" == __HTMLAction__)
                {
                    // The "del" action is handled only together with the editor submit flag, after
                    // the same lock check for non-managers.
                    if (!IsUseManagerBar)
                    {
                        mGroupInfos.ShowIsLockStat(conn, uint.Parse(mGroupInfos.TopicID));
                    }
                    GT.DeleteAnnounce(conn, mGroupInfos.GroupId, mGroupInfos.GBoardId, mGroupInfos.TopicID, AnnounceID);
                }
            }
            // Set after all branches, so every editor mode gets the user name.
            editor.UserName = user.Name;

            //输出位置导航
            _TplNav_.Add("个性圈子", "my_group_list.aspx");
            _TplNav_.Add(mGroupInfos.GroupName, "my_group_index.aspx?GroupId=" + mGroupInfos.GroupId);
            _TplNav_.Add(mGroupInfos.BoardName, "my_group_index.aspx?GBoardId=" + mGroupInfos.GBoardId);
            // A topic crumb is added only when a topic was resolved.
            if (mGroupInfos.TopicID != null)
            {
                _TplNav_.Add(mGroupInfos.Title, "my_group_topic.aspx?TopicID=" + mGroupInfos.TopicID);
            }
            _TplNav_.Add("发表帖子", "");

            Finish();

		}

		#region Web Form Designer generated code
		override protected void OnInit(EventArgs e)
		{
			//
			// CODEGEN: This call is required by the ASP.NET Web Form Designer.
			//
			InitializeComponent();
			base.OnInit(e);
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
