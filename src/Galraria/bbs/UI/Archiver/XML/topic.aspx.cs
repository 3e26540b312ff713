/*
 * Serves one topic as a paged archive page. Page_Load first runs GetLocationInfo, which reads the
 * topic id, loads the topic and its board, sizes the pager, enforces access rules and charges any
 * read fee. Only then does it run RenderTopicList, which needs that id and pager to fetch one page
 * of posts. Roll fills each repeater item: it numbers floors, expands quotes through
 * GetQuoteReplies and hides marked sections of the opening post.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using Galraria.Controls;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Archiver.XML
{
	/// <summary>
	/// Topic 的摘要说明。
	/// </summary>
	
	public class topic : ArchiverXmlMain
	{
		#region # 变量定义
		protected Span boardid;
		protected Span boardname;
		protected Span topicid;
		protected Span topictitle;
		protected Repeater list;
		protected Pager pager;
		private bool _isAdmin;
		/// <summary>
		/// _floor counts the items filled during this request, starting at 0; Roll adds it to the
		/// pager's earlier-record count, so with 20 earlier records the first item here is floor
		/// 21.
		/// </summary>
		private int _floor;
		private int _readMoney;
		private int _readExperience;
		private int _browseRequire;
		private string _topicAuthor;

		#endregion

		#region # 构造函数
		public topic()
		{
			this._floor = 0;
		}
		#endregion

		#region # 私有方法
		/// <summary>
		/// 判断当前用户是否回复过本主题
		/// </summary>
		private bool IsReplied()
		{
			string strSql = "select count(*) from "+ Galraria.bbs.Kernel.Property.CurrentPostTable +" where RootID=" + int.Parse(topicid.Text) + " and UserName='" + SqlEncode(user.Name) + "' and LockTopic=0";
			return ((int)conn.GetScalar(strSql)) > 0;
		}

		/// <summary>
		/// 隐藏部分回复，需要回复才可见
		/// </summary>
		private string HidePartOfRequireReply(string content)
		{
			// Robots, users who have replied and board masters get the content with hide tags
			// removed; the reply lookup runs only when the caller is not a robot.
			if(Fetch.IsRobots || IsReplied() || this._isAdmin) 
			{
				return Regex.Replace(content , "\\[\\/?hide\\]" , "" , RegexOptions.IgnoreCase);
			}

			// 隐藏部分内容需回复后才可见
			string OfSee = "-------  此处隐藏部分内容须回复后才可见  -------";

			// Tags are first normalised to upper case so the case-sensitive IndexOf searches below
			// find them however they were written.
			string result = Regex.Replace(content , "\\[(\\/)?hide\\]" , "[$1HIDE]" , RegexOptions.IgnoreCase);
			int start = 0 , end;
			while((start = result.IndexOf("[HIDE]" , start)) != -1) 
			{
				if((end = result.IndexOf("[/HIDE]" , start)) == -1) 
				{
					break;
				}
				// Each opening tag, its next closing tag and everything between them become the
				// notice; 7 is the length of the closing tag. Example: "a[HIDE]x[/HIDE]b" becomes
				// a, the notice, then b. An opening tag with no closing tag ends the loop and
				// stays in the text.
				result = result.Substring(0 , start) + OfSee + result.Substring(end + 7);
			}
			return result;
		}

		private void GetLocationInfo()
		{
			topicid.Text = Get("topicid" , CheckGetEnum.Int);
			string strSql = "select t.title, t.PostUserName, t.limitexp, t.money, t.boardid, t.Child, b.BoardType, b.browserequire, b.BoardMaster from "+ Fetch.TablePrefix +"topic t, "+ Fetch.TablePrefix +"board b where t.boardid=b.boardid and t.topicid=" + int.Parse(topicid.Text) + " and isdelete=0";
			IDataReader reader = conn.GetReader(strSql);

			if(!reader.Read()) 
			{
				reader.Close();
				this.Throw("主题不存在或已被删除，请不要手动修改地址栏进行访问。");
			}
			
			_isAdmin = user.TheUserIsBoardMaster(reader["BoardMaster"].ToString());
			_topicAuthor = (string)reader["PostUserName"];
			_readMoney = (int)reader["money"];
			_readExperience = (int)reader["limitexp"];
			_browseRequire = (int)reader["browserequire"];

			boardid.Text = reader["boardid"].ToString();
			boardname.Text = TextEncode(reader["BoardType"]);
			topictitle.Text = TextEncode(reader["title"]);
			// Child counts replies, so the total adds one for the opening post; Child 24 gives 25
			// records.
			pager.Total = (int)reader["Child"] + 1;
			pager.Calculate();
			reader.Close();

			// Robots and board masters skip every check and are never charged; the experience and
			// money thresholds apply only when positive, and the author is exempt from the money
			// check.
			if(!IsRobots && !_isAdmin) 
			{
				if(user.Power < _browseRequire) 
				{
					this.Throw("你没有权限进入该版面的主题。");
				}
				if(user.Experience < _readExperience && _readExperience > 0) 
				{
					this.Throw("你的积分不够，不能进入该主题。");
				}
				if(user.Money < _readMoney && _readMoney > 0 && _topicAuthor != user.Name) 
				{
					this.Throw("你的社区币不够，不能进入该主题。");
					return;
				}

				if(_readMoney > 0 && _topicAuthor != user.Name && !_isAdmin) 
				{
					// For a qualifying reader, each load of the page takes the fee from the
					// reader, adds it to the author and logs it in the consume table.
					user.CalculateMoney(-_readMoney);
					user.Update(conn);

					conn.Execute("update "+ Fetch.TablePrefix +"user set [UserMoney] = [UserMoney] + " + _readMoney + " where UserName ='" + SqlEncode(_topicAuthor) + "'");

					conn.Execute("insert into "+ Fetch.TablePrefix +"consume([username], productid, [money], ip) values('" + SqlEncode(user.Name) + "'," + int.Parse(topicid.Text) + "," + _readMoney + ",'" + SqlEncode(Fetch.UserIp) + "')");
				}
			}
		}

		private void RenderTopicList() 
		{
			string q = " where RootID="+ int.Parse(topicid.Text) +" and LockTopic=0";
			string strSql = "select top "+ pager.Per +" UserName, Body, DateAndTime from "+ Galraria.bbs.Kernel.Property.CurrentPostTable + " " + q;
			if(this.pager.CurrentPage > 1) 
			{
				// Pages after the first skip earlier rows by ID: the subquery takes the highest
				// AnnounceID among the first PreviousRecords posts, and this page starts above it.
				// With 20 earlier records, only rows whose ID is greater than the 20th lowest ID
				// are taken.
				strSql += " and AnnounceID  > (select max(AnnounceID) from (select top " + this.pager.PreviousRecords + " AnnounceID from "+ Galraria.bbs.Kernel.Property.CurrentPostTable + " " + q  + " order by AnnounceID asc) as Previous ) ";
			}
			strSql += " order by AnnounceID asc";

			this.list.DataSource = conn.GetDataTable(strSql);
			this.list.DataBind();
		}

		private string ContentEncode(string content) 
		{
			RegexOptions options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
			string pattern = @"(\[uploadimage)(=left|=right|)(\][0-9]+,)[0-9a-zA-Z_\.\/\\]+(\[\/uploadimage\])";
			// Replaces the file path of an uploaded image with Protected and keeps the alignment
			// and the number, so [uploadimage=left]12,a/b.jpg[/uploadimage] becomes
			// [uploadimage=left]12,Protected[/uploadimage]. The result is then text-encoded.
			string result = Regex.Replace(content , pattern , "$1$2$3Protected$4", options);
			return TextEncode(result);
		}
		#endregion

		#region # 事件
		
		private void Roll(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e) 
		{
			DataRowView dr = GetDataRowViewFromRepeaterItemEventArgs(e);
			if(null == dr)
			{
				return;
			}

			Span floor    = (Span)e.Item.FindControl("floor");		//楼层
			Span author   = (Span)e.Item.FindControl("author");		//发贴者
			Span content  = (Span)e.Item.FindControl("content");	//贴子内容
			Span posttime = (Span)e.Item.FindControl("posttime");	//发帖时间
			
			floor.Text    = (this.pager.PreviousRecords + (++_floor)).ToString();
			author.Text   = (string)dr["UserName"];
			posttime.Text = ((DateTime)dr["DateAndTime"]).ToString("g");
			//这里还要判断是否有引用帖子，要取出
			string body = dr["Body"].ToString();
			body = GetQuoteReplies(body);

			if(IsRobots) 
			{
				content.Text  = ContentEncode(body);
			}
			else 
			{
				string onlyReadForMe = body;
				// Only the first item of page one, the opening post, goes through hide processing;
				// robots, handled above, see it whole.
				if(this.pager.CurrentPage == 1 && e.Item.ItemIndex == 0) 
				{
					// 隐藏部分内容需回复后才可见
					onlyReadForMe = HidePartOfRequireReply(onlyReadForMe);
				}
				content.Text = ContentEncode(onlyReadForMe);
			}

			// 清理控件的默认补充属性
			floor.Attributes.Clear();
			author.Attributes.Clear();
			content.Attributes.Clear();
			posttime.Attributes.Clear();
		}

		/// <summary>
		/// 得到帖子的引用回复
		/// </summary>
		/// <param name="content"></param>
		/// <returns></returns>
		private string GetQuoteReplies(string content)
		{
			RegexOptions options = RegexOptions.Singleline | RegexOptions.IgnoreCase;
			string pattern = @"\[quoteid\]([0-9]{1,9})\[\/quoteid\]";
			Match m = Regex.Match(content , pattern , options);
			// Only the first quote tag's id is used, and a non-numeric result gives 0, which means
			// no quote.
			string myquoteid = Regex.Replace(m.Value , pattern , "$1" , options);  
			int quoteid = IsNumeric(myquoteid) ? int.Parse(myquoteid) : 0;//被引用回复id
			
			// Every quote tag is stripped from the reply, so [quoteid]42[/quoteid]hello leaves
			// hello and quotes post 42.
			string resultWithoutTag = Regex.Replace(content , pattern , "" , RegexOptions.IgnoreCase); //真实回复内容

			if(quoteid == 0) //没有引用帖子
			{
				return resultWithoutTag;
			}

			string quoteHeader = "";
			string sql = "select r.UserName, r.DateAndTime, r.Body, u.UserHidden from "+ Galraria.bbs.Kernel.Property.CurrentPostTable +" r inner join "+ Fetch.TablePrefix +"user u on r.UserName=u.UserName where r.LockTopic=0 and r.AnnounceID="+ quoteid +"";
			IDataReader quote = conn.GetReader(sql);
			if(!quote.Read()) 
			{//原帖不见了
				quote.Close();
				quoteHeader = "[quote] ----- 引用内容已经不存在 ----- [/quote]";
				return quoteHeader + resultWithoutTag;
			}
			else if(!(bool)quote["UserHidden"] || this._isAdmin) 
			{
				// A shown quote has its own quote tags and edit notices removed, is trimmed and is
				// passed to Left with 200, then gets a heading with its author and time. A post by
				// a hidden user is shown only to board masters.
				string quoteContent = (string)quote["Body"]; //被引用回复内容，过滤掉引用标签
				quoteContent = Regex.Replace(quoteContent , pattern , "" , RegexOptions.IgnoreCase); 
				pattern = @"\[该帖子由.*最后编辑\]" ; //修改过的帖子信息过滤
				quoteContent = Regex.Replace(quoteContent , pattern , "").Trim();
				quoteContent = Left(quoteContent , 200 , false); //截断过长引用
				quoteHeader = "[quotetitle]"+ quote["UserName"] +"于"+ quote["DateAndTime"] +"在大作中提到：[/quotetitle]\r\n[quote]" + quoteContent + "[/quote]\n";
			}
			else 
			{
				quoteHeader = "[quote] ----- 内容已被屏蔽 ----- [/quote]";
			}
			quote.Close();
			return quoteHeader + resultWithoutTag;
		}
		
		private void Page_Load(object sender, System.EventArgs e)
		{
			this.GetLocationInfo();
			this.RenderTopicList();
					
			if(IsRobots) {
				UtilityHandler.CatchRobotsAdvent("[XML] " + topictitle.Text, conn);
			}

			base.Finish();
		}
		#endregion

		#region Web 窗体设计器生成的代码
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
			this.list.ItemCreated += new System.Web.UI.WebControls.RepeaterItemEventHandler(this.Roll);

			boardid.Attributes.Clear();
			boardname.Attributes.Clear();
			topicid.Attributes.Clear();
			topictitle.Attributes.Clear();
			list.Visible = true;
			pager.Visible = true;
		}
		#endregion
	}
}
