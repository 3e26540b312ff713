/*
 * Builds the left-hand board menu from the cached jump list when the page loads. Repeat reads an
 * optional comma-separated "boards" value. Without it, every entry of depth 1 or less is taken in
 * list order. With it, only listed ids that exist and have depth 1 or less are taken, in the order
 * given. The matches land in mBoardInfoArray, which BoardInfoArray exposes as an empty array
 * rather than null.
 */
using System;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for leftbar.
	/// </summary>
	public class leftbar : Galraria.bbs.Kernel.Main
	{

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
		
		/// <summary>
		/// Stays null if Repeat returns early, so the getter below supplies an empty array instead.
		/// </summary>
		private BoardJumpList.BoardInfo[] mBoardInfoArray;
		protected BoardJumpList.BoardInfo[] BoardInfoArray
		{
			get
			{
				if( mBoardInfoArray == null )
				{
					mBoardInfoArray = new BoardJumpList.BoardInfo[0];
				}
				return mBoardInfoArray;
			}
			set
			{
				mBoardInfoArray = value;
			}
		}
		/// <summary>
		/// 构造论坛版块左侧菜单
		/// </summary>
		private void Repeat()
		{
			string tmp=Get("boards",Galraria.Utils.CheckGetEnum.UnInt);
			string[] SubGeneralId=null;
			if(tmp != string.Empty){
				SubGeneralId=tmp.Split(',');
			}
			BoardJumpList	tJumpList=ForumCaching.GetBoardJumpList();
			if(tJumpList == null)
				return; 

			// Starts with 10 slots and doubles when full, so the 11th match copies everything into
			// 20 slots.
			BoardJumpList.BoardInfo[] tmpArray =new BoardJumpList.BoardInfo[10];
			int nct=0;
			//取全部
			if(SubGeneralId == null||SubGeneralId.Length==0)
			{
				for(int i=0;i<tJumpList.Count;i++)
				{
					BoardJumpList.BoardInfo tmpInfo=tJumpList[i];
					if(tmpInfo.Depth <= 1)
					{
						if( nct == tmpArray.Length )
						{
							BoardJumpList.BoardInfo[] tmp3 = new BoardJumpList.BoardInfo[tmpArray.Length*2];
							Array.Copy( tmpArray , 0 , tmp3 , 0 , tmpArray.Length );
							tmpArray = tmp3;
							tmp3 = null;
						}
						tmpArray[nct++] = tmpInfo;
					}
				}
			}
			//取指定
			else
			{
				for(int i=0;i<SubGeneralId.Length;i++)
				{
					try
					{
						// A part that uint.Parse rejects, such as the empty part in "3,,5", ends
						// the whole build through the catch, leaving the menu empty.
						int index=tJumpList.IndexOf(uint.Parse(SubGeneralId[i]));
						if(-1==index)
							continue;
						BoardJumpList.BoardInfo tmpInfo=tJumpList[index];
						if(tmpInfo.Depth>1)
							continue;
					
						if( nct == tmpArray.Length )
						{
							BoardJumpList.BoardInfo[] tmp3 = new BoardJumpList.BoardInfo[tmpArray.Length*2];
							Array.Copy( tmpArray , 0 , tmp3 , 0 , tmpArray.Length );
							tmpArray = tmp3;
							tmp3 = null;
						}
						tmpArray[nct++] = tmpInfo;
					}
					catch
					{
						tJumpList=null;
						return;
					}
				}
			}


			// Trims to the match count; the buffer is kept as is only when exactly full, e.g. 20
			// matches in 20 slots.
			if(nct == 0)
			{
				mBoardInfoArray = new BoardJumpList.BoardInfo[0];
			}
			else if (nct == tmpArray.Length)
			{
				mBoardInfoArray = tmpArray;
			}
			else
			{
				mBoardInfoArray = new BoardJumpList.BoardInfo[nct];
				Array.Copy( tmpArray , 0 , mBoardInfoArray , 0 , nct);
			}
			tmpArray=null;
		}


		private void Page_Load(object sender, System.EventArgs e)
		{
			Repeat();
			Finish();
		}
	}
}
