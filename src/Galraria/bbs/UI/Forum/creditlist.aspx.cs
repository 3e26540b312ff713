/*
 * Shows credit evaluations for the user named in the name query parameter, with the a parameter
 * choosing which view to load. Page_Load sends an a of 0 to 3 to different product queries that
 * fill GetMyCrede. A value of 4, the default, fills GetCreditList and prompts when it is empty,
 * and any other value loads nothing. GeCtradData, buycredit and sellcredit are loaded on first
 * read and cached for the rest of the request.
 */
using System;
using System.Data;
using Galraria.bbs.UI;
using Galraria.bbs.Kernel;
using Galraria.bbs.Handlers;
using Galraria.bbs.Entity;
using Galraria.Utils;
using Galraria.Data;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for creditlist.
	/// </summary>
	public class creditlist : Galraria.bbs.Kernel.Main
	{
		public creditlist()
		{}
		protected Galraria.bbs.Entity.Article.product mproduct=new Galraria.bbs.Entity.Article.product();
		private string[] mGeCtradData;
		/// <summary>
		/// Fetched once per request; buycredit and sellcredit read its elements 1 and 2.
		/// </summary>
		protected string[] GeCtradData
		{
			get
			{
				if(this.mGeCtradData==null)
				{
					mGeCtradData=mproduct.GeCtradData(conn,Name);
				}
				return this.mGeCtradData;
			}
		}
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
		}
		#endregion
		
		private string mbuycredit;
		public string buycredit
		{
			get
			{
				if(mbuycredit ==null)
					mbuycredit=mproduct.GetCredePic(GeCtradData[1]);
				return mbuycredit;
			}
		}
		private string msellcredit;
		public string sellcredit
		{
			get
			{
				if(msellcredit==null)
					msellcredit=mproduct.GetCredePic(GeCtradData[2]);
				return msellcredit;
			}
		}
		private System.Data.DataTable mGetCreditList;
		protected System.Data.DataTable GetCreditList
		{
			get
			{
				return this.mGetCreditList;
			}
		}
		private string _mA_;
		public string _A_
		{
			get
			{
				if(this._mA_==null)
					this._mA_=Request.QueryString["a"]==null?"4":Request.QueryString["a"].ToString();
				return this._mA_;
			}
		}
		public System.Data.DataTable GetMyCrede ;
		private string mName;
		public string Name
		{
			get
			{
				if (this.mName==null)
				{
					this.mName=Request.QueryString["name"]==null?string.Empty:Request.QueryString["name"].ToString();
				}
				return mName;
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
			// A random nocache value from 0 to 4999 makes the link URL vary between renders.
			_TplNav_.Add("商品管理","user_edit.aspx?flag=6&mya=cred&event=mytopic&nocache="+new Random().Next(0,5000));
			_TplNav_.Add("信用评价","");
			if("0"==_A_)
			{
				GetMyCrede=new Galraria.bbs.Entity.Article.product().GetMyCrede(conn, SqlEncode(Name));
			}
			else if("1"==_A_)
			{
				GetMyCrede=new Galraria.bbs.Entity.Article.product().GetMyCredeF(conn, SqlEncode(Name));
			}
			else if("2"==_A_)
			{
				GetMyCrede=new Galraria.bbs.Entity.Article.product().GetMyCredeS(conn, SqlEncode(Name));
			}
			else if("3"==_A_)
			{
				GetMyCrede=new Galraria.bbs.Entity.Article.product().GetMyCredeT(conn, SqlEncode(Name));
			}
			else if("4"==_A_)
			{
				this.mGetCreditList=new Galraria.bbs.Entity.Article.product().GetCredeAcount(conn, SqlEncode(Name));
				if(this.mGetCreditList.Rows.Count<=0)
				{
					this.Prompt("该用户还没有信用评价。");
				}
			}
		}
	}
}
