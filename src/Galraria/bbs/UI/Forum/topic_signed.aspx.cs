/*
 * Shows and saves topic appraisals for a logged-in user. On load, the page reads every appraisal
 * type from the postsigned table into HTML option tags and an '&'-joined list of their pictures,
 * then normalises the upload path. If the form was submitted, it stamps the chosen type's picture
 * on each listed topic. GetSignedList runs before SaveData, so the type list is built on every
 * request.
 */
using System;
using System.Data;
using Galraria.Web;
using Galraria.Utils;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;
namespace Galraria.bbs.UI.Forum
{
	///<summary>
	/// topic_signed 的摘要说明。
	///</summary>
	public class topic_signed :Galraria.bbs.Kernel.Main
	{
		private void Page_Load(object sender, System.EventArgs e)
		{
			_TplNav_.Visible = true;
			_TplNav_.Add("帖子鉴定","");
			GetSignedList();
			// Backslashes become forward slashes so the path can be used in URLs.
			mpicPath =Galraria.Utils.Config.uploadfiles.Replace("\\", "/");
			SaveData();
			Finish();
		}

        /// <summary>
        /// Pictures joined by '&amp;' in id order. For example, pics a, b and c give
        /// "a&amp;b&amp;c", so the i-th part matches the i-th option in mSignTitle.
        /// </summary>
        protected string mSignedPic = null;
		protected string mpicPath;
		protected string[] mSignTitle = null;

		///<summary>
		///鉴定列表
		///</summary>
		public void GetSignedList()
		{
			// Sorting by id keeps the option order and the picture order aligned.
			DataTable dt=conn.GetDataTable("SELECT * from "+Galraria.Utils.Fetch.TablePrefix+"postsigned order by id asc");
			if(dt.Rows.Count<=0)
				Prompt("鉴定类型没有记录。");
			mSignTitle=new String[dt.Rows.Count];
			for(int i=0;i<dt.Rows.Count;i++)
			{
				mSignTitle[i]="<option value=\""+dt.Rows[i]["id"].ToString()+"\">"+dt.Rows[i]["title"]+"</option>";
				// Only the last row is appended without a trailing '&'.
				if(i==dt.Rows.Count-1)
				{
					mSignedPic+=dt.Rows[i]["pic"];
				}
				else
				{
					mSignedPic=mSignedPic+dt.Rows[i]["pic"]+"&";
				}
			}
		}

		/// <summary>
		/// 更新最后鉴定帖子的信息
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="topicid"></param>
		/// <param name="user"></param>
		public static void TopicSignedNew(Galraria.Data.Connection conn,uint topicid,Galraria.bbs.Entity.User user) {
			// Compares the topic's stored last user id with the current user's id as text.
			string userid=conn.GetScalar("SELECT lastsingeduserid from "+Galraria.Utils.Fetch.TablePrefix+"topic where topicid="+topicid).ToString();
			int myuserid=user.UserID;
			if(userid==myuserid.ToString())
			{
				UtilityHandler.Prompt("这个主题您已鉴定完成，不需要再次重复鉴定。");
			}
			// Records the current user and adds one to the topic's signedcount.
			conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"topic set lastsingeduserid="+user.UserID+",signedcount=signedcount+1 where TopicID="+topicid+"");
		}

		///<summary>
		///鉴定保存
		///</summary>
		private void SaveData()
		{
			if(Request.Form["submit"]!=null)
			{
				// topicid may hold several ids separated by commas.
				string topicid=Post("topicid");
				int signedtypeid=int.Parse(Post("signedtypeid"));
				if(!Galraria.Utils.Text.IsNumberList(topicid))
					Prompt("错误的参数：主题ID不正确。");
				if(!Galraria.Utils.Text.IsNumeric(signedtypeid))
					Prompt("错误的参数：鉴定类型不正确。");
				string type=conn.GetScalar("SELECT pic from "+Galraria.Utils.Fetch.TablePrefix+"postsigned where id="+signedtypeid).ToString();
				string err="";
				string[] arr=topicid.Split(new char[]{','});
				for(int i=0;i<arr.Length;i++)
				{
					string nowid=arr[i];
					// Blank entries and entries that do not parse as uint are skipped, so "3,,x,5"
					// processes only 3 and 5.
					if(nowid.Trim().Length<1)
						continue;
					uint parsedId;
					if(!uint.TryParse(nowid.Trim(),out parsedId))
						continue;
					object pic=conn.GetScalar("SELECT signedpic from "+Galraria.Utils.Fetch.TablePrefix+"topic where TopicID="+nowid);
					// A null result means no such topic, and that id is passed over without any
					// message.
					if(pic!=null)
					{
						
						// A stored picture longer than one character counts as already appraised.
						// Only a master may overwrite it; other users' ids are collected in err.
						if(pic.ToString().Length>1)
						{
							if(user.IsMaster)//是版主，强制重新更新鉴定状态
							{
								// Resets signedcount to 1 and sets both lastsingeduserid and
								// postsignedid to the user's id.
								conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"topic set signedcount=1, lastsingeduserid="+user.UserID+",postsignedid="+user.UserID+", signedpic='"+Galraria.Utils.Text.SqlEncode(type)+"' where TopicID="+nowid+"");
							}
							else
							{
								if(err.Length>0)
									err+=", ";
								err+=nowid;
							}
						}
						else
						{
							conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"topic set signedcount=1, lastsingeduserid="+user.UserID+",postsignedid="+user.UserID+", signedpic='"+Galraria.Utils.Text.SqlEncode(type)+"' where TopicID="+nowid+"");
						}
					}
				}
				string boardid=Galraria.Utils.Fetch.Get("boardid");
				if(err.Length>0)
				{
					err=" 需要管理员身份才能重新更改以下鉴定类型。Topicid => "+err;
				}
				// With several ids, the only return link is to the board. With one id, the links
				// are built from the query-string topicid, not from the posted value.
				if (arr.Length>1)
					Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，鉴定完成。"+err,"鉴定完成。","返回主题列表,"+Rewrite("board.aspx?boardid="+boardid,"board-"+boardid+Extension),
                        Rewrite("board.aspx?boardid=" + boardid, "board-" + boardid + Extension), false, "", true);
				else
					Galraria.bbs.Handlers.UtilityHandler.Prompt("恭喜，鉴定完成。"+err,"鉴定完成。","返回刚才鉴定主题,"+Rewrite("topic.aspx?topicid="+Galraria.Utils.Fetch.Get("topicid"),"topic-"+Galraria.Utils.Fetch.Get("topicid")+Extension)+"|返回主题列表,"+Rewrite("board.aspx?boardid="+boardid,"board-"+boardid+Extension),
						Rewrite("topic.aspx?topicid="+Galraria.Utils.Fetch.Get("topicid"),"topic-"+Galraria.Utils.Fetch.Get("topicid")+Extension),false,"",true);
			}
		}

		#region Web 窗体设计器生成的代码
		override protected void OnInit(EventArgs e)
		{
			// The login check runs before InitializeComponent attaches Page_Load.
			UtilityHandler.RequireLogin();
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
