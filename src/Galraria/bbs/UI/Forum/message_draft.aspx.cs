/*
 * Shows the logged-in user's draft messages, which are rows they sent that are neither discarded
 * (delS=0) nor sent (issend=0), one page at a time, and applies the discard or send action first
 * if the request posts a selection. OnInit requires a login. Page_Load then sets up the pager and
 * runs SavePostBack, SetPageIndex and RepeatMessages in that order, so the count and the listed
 * page already reflect the update. The loaded drafts are exposed through OutboxMessage.
 */
using System;
using System.Data;
using Galraria.bbs.Handlers;
using Galraria.bbs.Kernel;
using Galraria.Controls;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for message_draft
	/// </summary>
    public class message_draft : Main
	{
        protected DataSet list;
        protected Galraria.Controls.Span result;
        protected Message[] mOutboxMessage;

        /// <summary>
        /// Returns an empty array instead of null before RepeatMessages has filled the field, so
        /// callers can iterate it without a null check.
        /// </summary>
        protected Message[] OutboxMessage
		{
            get
            {
                if( mOutboxMessage == null )
                {
                    mOutboxMessage = new Message[0];
                }
                return mOutboxMessage;
            }
		}
		#region Pager
        protected new TempPager _TplPager;
		#endregion

		private void SetPageIndex()
		{
			// The count query runs only when GetTotal returns false. It uses the same draft filter
			// as the listing, so the page count matches the rows shown.
			if( ! _TplPager.GetTotal() )
			{
				string sql ="select count(*) from " + Fetch.TablePrefix + "message where sender='" + SqlEncode(user.Name) + "' and delS=0 and issend=0";
                _TplPager.Total = (int)conn.GetScalar(sql);
			}
			_TplPager.Calculate();
		}

		private void RepeatMessages()
		{
            mOutboxMessage = Message.GetMessages(conn, SqlEncode(user.Name), MessageStatus.Draft, _TplPager.CurrentPage, _TplPager.Per); 
		}

		private void SavePostBack()
		{
			string str = Post("selection");
			if (str == "") 
			{
				return;
			}
			// The selection is inserted unquoted into the IN (...) list below, so only a value
			// that passes IsNumberList reaches either update.
			if (!Galraria.Utils.Text.IsNumberList(str)) 
			{
				Prompt("参数错误!");
				return;
			}
			// The action is chosen by matching the submit caption exactly, including its
			// full-width space. A caption that matches neither literal changes nothing. The sender
			// condition limits both updates to the user's own rows.
			if (Post("submit") != string.Empty && Post("submit") == "丢　弃")
			{
				conn.Execute("update " + Fetch.TablePrefix + "message set delS=1 where id in ("+ str+") and sender='" + SqlEncode(user.Name) + "'");
			}
			if (Post("submit") == "发　送"&&string.Empty!=Post("submit"))
			{
				conn.Execute("update " + Fetch.TablePrefix + "message set issend=1 where id in ("+ str+") and sender='" + SqlEncode(user.Name) + "'");
			}
		}
		private void Page_Load(object sender, System.EventArgs e)
		{
            
            OnlineHandler.TraceUserStatus(user, "我的草稿箱", -1, conn);
			_TplPager = new TempPager();
            list = new DataSet();
			// A non-numeric MessagePer makes int.Parse throw. An empty setting falls back to 10
			// per page.
			if (Galraria.Utils.Config.Settings["MessagePer"] != string.Empty)
			{
				_TplPager.Per = int.Parse(Galraria.Utils.Config.Settings["MessagePer"].ToString());
			}
			else
			{
				_TplPager.Per = 10;
			}
			_TplPager._module = 0;
            _TplPager.Url = Rewrite("message_draft.aspx?page={p}", "message_draft-{p}" + Extension);
			_TplPager.jsfuncs = " onclick=\"ajaxpage(this, 'msgdlg3');return false;\"";
			_TplNav_.Add("我的草稿箱", "");
			// SavePostBack runs before SetPageIndex, so rows it just discarded or sent are already
			// left out of the total.
			if (Request["selection"] != null) 
			{
				SavePostBack();
			}
			SetPageIndex();
			RepeatMessages();

			Finish();
		}
		
		#region Web Form Designer generated code
		protected override void OnInit(EventArgs e)
		{
            UtilityHandler.RequireLogin();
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
