/*
 * Loads the recommended topics for one board and exposes them, with the SQL-encoded action query
 * value, to the page template through read-only properties. Page_Load reads the query values,
 * defaults an empty boardid to "0", parses it and passes the number to ReadCommend, which fills
 * the table from TopicCommend over the shared connection.
 */
using System;
using System.Data;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Recommendtopic 的摘要说明。
	/// </summary>
	public class Recommendtopic : Main
	{
		private string action = "";
		private DataTable dtCommendTopic = null;
		private string boardid = "0";
		public Recommendtopic()
		{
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

		public string Action 
		{
			get { return action; }
		}

		public DataTable CommendTopic
		{
			get
			{
				// Falls back to a new empty table when ReadCommend has not filled the field, so
				// callers can bind or loop without a null check.
				if (dtCommendTopic != null) return dtCommendTopic ;
				return new DataTable();
			}
		}


		private void Page_Load(object sender, EventArgs e)
		{
			action = Text.SqlEncode(Get("action", CheckGetEnum.Safety));
			boardid = Text.SqlEncode(Get("boardid", CheckGetEnum.Safety));
			boardid = boardid.Length==0?"0":boardid;
			int bid = int.Parse(boardid);
			ReadCommend(bid);
		}

		public void ReadCommend(int Boardid)
		{
			TopicCommend oTopicCommend  = new TopicCommend();

			dtCommendTopic = oTopicCommend.ReadRecommendation(Boardid,conn) ;
		}

	}
}
