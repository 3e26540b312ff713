/*
 * Handles a forum page that moves amounts between the repostmoney columns of posts in a table
 * named by the pstr query value, selected by the "a" query value. With a=0 it loads every post of
 * a topic with its amount for a bare view without header or footer. With a=1 it validates a posted
 * SendMoney and shifts it from the asker's post (topreid) to a reply (repid). With a=3 it closes
 * the post: it credits any remaining amount to the author's UserMoney and writes -1 to the post
 * and the topic. initForm must fill FormData before DealData runs, because DealData checks its
 * limit against that row.
 */
using System;
using System.Data;
using System.Text.RegularExpressions;
using Galraria.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	public class vpi : Main
	{
		protected string topicid;
		protected string repid;
		/// <summary>
		/// Table name taken from the query string and later concatenated into SQL as a table name.
		/// </summary>
		protected string pstr;
		protected string topreid;
		protected string a;
		string SendMoney;
		protected int rec;
		protected DataTable FormData;
		protected DataTable CurPostData;
		protected object mready;

		private void Page_Load(object sender, EventArgs e)
		{
			#region 判断并取得参数 返回错误页
			if (Request.QueryString["pstr"]==null) Response.End();
            
			topicid=Fetch.Get("topicid");
			repid=Fetch.Get("repid");
			topreid=Fetch.Get("topreid");
			pstr=Request.QueryString["pstr"].ToString();
			// Only letters, digits and underscore pass, since pstr is used as an identifier rather
			// than a quoted value.
			if (!Regex.IsMatch(pstr, "^[A-Za-z0-9_]+$")) Response.End();
			SendMoney=Fetch.Post("SendMoney");
			a=Fetch.Get("a");
			#endregion

			_TplNav_.Add("县赏金钱", "");

			if ("1"==a)
			{
				FormData=initForm();
				// -1 in arepostmoney is the closed marker that postdealed writes.
				if ("-1"==FormData.Rows[0]["arepostmoney"].ToString())
				{
					Prompt("该主题已结帖。");
				}
				// Read before DealData runs, so it holds the reply's amount before any transfer.
				mready=conn.GetScalar("select repostmoney from "+Text.SqlEncode(pstr)+" where announceid="+int.Parse(repid)+"");
				DealData();
				return;
			}
			
			if ("0"==a)
			{
				_TplHeader_.Visible=false;
				_TplFooter_.Visible=false;

				FormData=initForm();
				CurPostData=conn.GetDataTable("select a.announceid,b.hits,a.repostmoney as arepostmoney,b.repostmoney as brepostmoney, b.repostmoney - a.repostmoney as crepostmoney, b.title,a.username,a.dateandtime from "+Text.SqlEncode(pstr)+" as a, "+Fetch.TablePrefix+"topic as b where a.rootid=b.topicid and a.rootid="+int.Parse(topicid)+" order by a.announceid asc");
				// Index of the last row; -1 when the topic has no posts.
				rec=CurPostData.Rows.Count-1;
				return;
			}

			if ("3"==a)
			{
				postdealed();
				return;
			}
			Response.End();
		}

		///贴子结帖并且返回
		private void postdealed()
		{
			// Matches only when the current user wrote the topreid post, so others cannot close
			// it.
			DataTable fs=conn.GetDataTable("select top 1 repostmoney,username from "+Text.SqlEncode(pstr)+" where announceid="+int.Parse(topreid)+" and username='"+Text.SqlEncode(user.Name)+"'");
			if (fs.Rows.Count<=0)
			{
				Response.End();
			}
			if (int.Parse(fs.Rows[0]["repostmoney"].ToString())==-1)
			{
				Response.End();
			}
			// A remaining amount of 0 credits nothing, but the post is still marked -1 below.
			if (int.Parse(fs.Rows[0]["repostmoney"].ToString())>0)
			{
				conn.Execute("update "+Fetch.TablePrefix+"user set UserMoney=UserMoney+"+int.Parse(fs.Rows[0]["repostmoney"].ToString())+" where username='"+Text.SqlEncode(fs.Rows[0]["username"].ToString())+"'");
			}
			conn.Execute("update "+Text.SqlEncode(pstr)+" set repostmoney=-1 where announceid="+int.Parse(topreid)+" and username='"+Text.SqlEncode(user.Name)+"' ");
			conn.Execute("update "+Fetch.TablePrefix+"topic set ext_info='-1' where topicid="+int.Parse(topicid.ToString()));
			Response.Write("success");
			Response.End();
		}

		///处理表单数据
		private void DealData()
		{
			// No SendMoney means the form is only being shown, not submitted.
			if (string.Empty==SendMoney || SendMoney==null) return;

			if (!RegExp.IsUnsNumeric(SendMoney))
			{
				Prompt("请输入正整数。");
			}
			if (int.Parse(SendMoney)==0)
			{
				Prompt("请输入一个大于零的数值。");
			}
			// With 50 remaining and SendMoney 60, this check is hit.
			if (int.Parse(SendMoney)>int.Parse(FormData.Rows[0]["arepostmoney"].ToString()))
			{
				Prompt("当前只剩下 "+FormData.Rows[0]["arepostmoney"].ToString()+" 金钱，请不要进行超值的悬赏。");
			}
			// The count is 0 unless topreid belongs to the current user and repid is in the same
			// thread.
			if ("0"==conn.GetScalar("select count(*) from "+Text.SqlEncode(pstr)+" as a, "+Text.SqlEncode(pstr)+" as b where a.announceid="+int.Parse(topreid)+" and a.username='"+Text.SqlEncode(user.Name)+"' and b.announceid="+int.Parse(repid)+" and b.rootid=a.rootid").ToString())
			{
				Prompt("错误的参数。");
			}
			string query;
			// Adds to the reply first, then subtracts from the asker; 50 remaining and 20 sent
			// gives reply +20 and asker 30.
			query =  "update "+Text.SqlEncode(pstr)+" set repostmoney = repostmoney + "+Text.SqlEncode(SendMoney)+" where announceid="+int.Parse(repid)+"";
			conn.Execute(query);
			query =  "update "+Text.SqlEncode(pstr)+" set repostmoney = repostmoney - "+Text.SqlEncode(SendMoney)+" where announceid="+int.Parse(topreid)+"";
			conn.Execute(query);

			Prompt("悬赏完成。");
		}
		
		///初始化表单数据
		private DataTable initForm()
		{
			// topreid is required because the query keys on it.
			if (string.Empty==topreid) Prompt("错误的参数。回复ID");

			DataTable ft=conn.GetDataTable("select top 1 a.repostmoney as arepostmoney,b.repostmoney as brepostmoney, b.repostmoney - a.repostmoney as crepostmoney, b.title from "+Text.SqlEncode(pstr)+" as a, "+Fetch.TablePrefix+"topic as b where a.rootid=b.topicid and a.announceid="+int.Parse(topreid)+"");
			// An unknown topreid ends the response with no output.
			if (ft.Rows.Count<=0)
			{
				Response.End();
			}
			return ft;
		}

		#region Web Form Designer generated code

		/// <summary>
		/// Wires Page_Load through InitializeComponent before base initialisation raises events.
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
