/*
 * Streams an RSS 2.0 feed of up to 30 topics, site-wide or for one board, written straight into
 * the gb2312 response. The constructor derives the base URL and the board id. Page_Load then calls
 * RenderHeader, RenderBody and RenderFooter in that order, because each appends its own fragment
 * to the same response, and calls Finish last. Before each item is written, its content has
 * hidden-reply blocks removed, is cut to 250 characters and is text-encoded.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using Galraria.bbs.Entity;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// rss 的摘要说明。
	/// </summary>
	public class rss : Origin
	{
		private int _boardid;

		private string _url;

		public rss()
		{
			// 计算url
			string url = "http://" + Context.Request.Url.Host.ToLower() + (80 == Context.Request.Url.Port ? string.Empty : ":" + Context.Request.Url.Port.ToString()) + Fetch.webCurrentUrl.ToString();
			_url = url.Substring(0, url.LastIndexOf("/") + 1);
			// 获取版面
			if (IsNumeric(Get("boardid")))
			{
				_boardid = int.Parse(Get("boardid"));
			}
			else
			{
				// -1 selects the site-wide feed, and both RenderHeader and RenderBody test for
				// this value.
				_boardid = -1;
			}
		}

		private string RemovePartOfRequireReply(string content)
		{
			// Upper-cases both tags first, so the case-sensitive IndexOf searches below also match
			// [hide] and [Hide].
			string result = Regex.Replace(content, @"\[(\/)?hide\]", "[$1HIDE]", RegexOptions.IgnoreCase);
			int pos = 0;
			while ((pos = result.IndexOf("[HIDE]", pos)) != -1)
			{
				int end = result.IndexOf("[/HIDE]", pos);
				if (end == -1)
				{
					break;
				}
				else
				{
					// Seven is the length of "[/HIDE]", so the whole block including both tags is
					// removed. pos is not advanced because the following text shifts into that
					// position. An unclosed [HIDE] ends the loop and stays in the text.
					result = result.Remove(pos, end - pos + 7);
				}
			}
			return result;
		}

		private void RenderHeader()
		{
			string title;
			string link;
			string description;

			if (_boardid == -1)
			{
				title = Property.bbsName + "最新主题";
				link = UtilityHandler.Rewrite(_url + "index.aspx", _url + "index" + Property.Extension);
				description = Property.bbsName + "最新发表的30个主题";
			}
			else
			{
				string boardName = conn.GetScalar("select boardtype from " + Fetch.TablePrefix + "board where boardid=" + _boardid).ToString();
				title = Property.bbsName + boardName + "最新主题";
				link = UtilityHandler.Rewrite(_url + "board.aspx?boardid=" + _boardid, _url + "board-" + _boardid + Property.Extension);
				description = Property.bbsName + boardName + "版面最新发表的30个主题";
			}

			Response.ContentType = "text/xml";
			Response.ContentEncoding = Encoding.GetEncoding("gb2312");

			Response.Write("<?xml version='1.0' encoding='gb2312' ?>\r\n");
			Response.Write("<rss version='2.0'>\r\n");
			Response.Write("\t<channel>\r\n");
			Response.Write("\t\t<title>" + TextEncode(title) + "</title>\r\n");
			Response.Write("\t\t<link>" + TextEncode(link) + "</link>\r\n");
			Response.Write("\t\t<description>" + TextEncode(description) + "</description>\r\n");
			Response.Write("\t\t<language>zh-cn</language>\r\n");
		}

		private void RenderFooter()
		{
			Response.Write("\t</channel>\r\n</rss>");
		}

		private void RenderItem(string title, DateTime pubDate, string description, int topicid)
		{
			string link = string.Empty;
			// Archiver paths link to static topic_N.aspx names. Other paths pass both the
			// query-string form and the topic-N extension form to Rewrite.
			if (_url.ToLower().EndsWith("/archiver/xml/") || _url.ToLower().EndsWith("/archiver/xhtml/"))
			{
				link = _url + "topic_" + topicid + ".aspx";
            }
			else
			{
				link = UtilityHandler.Rewrite(_url + "topic.aspx?topicid=" + topicid, _url + "topic-" + topicid + Property.Extension);
			}

			Response.Write("\t\t<item>\r\n");
			Response.Write("\t\t\t<title>" + title + "</title>\r\n");
			Response.Write("\t\t\t<pubDate>" + pubDate.ToString("g") + "</pubDate>\r\n");
			Response.Write("\t\t\t<description>" + description + "</description>\r\n");
			Response.Write("\t\t\t<link>" + link + "</link>\r\n");
			Response.Write("\t\t</item>\r\n");
		}

		private void RenderBody()
		{
			User user = User.Current;

			string sql = "select top 30 t.topicid, t.title, t.DateAndTime, t.content from " + Fetch.TablePrefix + "topic t, " + Fetch.TablePrefix + "board b where t.boardid=b.boardid and t.isdelete=0";
			if(_boardid!=-1)
				sql += " and t.boardid=" + _boardid;
			// Excludes boards whose browse requirement is above the user's power. When power is 1,
			// topics must also have limitexp no higher than the user's experience, and negative
			// experience counts as 0.
			sql += " and b.browserequire <=" + user.Power;
			if(user.Power ==1)
				sql += " and t.limitexp <=" + Math.Max(user.Experience, 0);
			sql +=  " order by t.LastPostTime desc";
			System.Data.IDataReader reader = conn.GetReader(sql);
			while (reader.Read())
			{
				string content = RemovePartOfRequireReply(reader["content"].ToString());
				RenderItem(TextEncode(reader["title"]), (DateTime)reader["DateAndTime"], TextEncode(Left(content, 250, false)), (int)reader["topicid"]);
			}
			reader.Close();
		}

		private void Page_Load(object sender, EventArgs e)
		{
			// 渲染文档头
			RenderHeader();
			// 渲染文档体
			RenderBody();
			// 渲染文档尾
			RenderFooter();
			// 完成页面
			Finish();
		}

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
	}
}
