/*
 * Builds a per-user view of one forum poll: the constructor loads the poll row and the author of
 * the topic holding it, then works out whether the given user meets the poll's thresholds, has
 * already voted or is the author. The other members split the stored strings, which use '|'
 * between entries and '$' or '@' inside them, into items, ticket counts and scores.
 */
using System;
using Galraria.Data;
using Galraria.Utils;
using Galraria.bbs.Kernel;
using Galraria.bbs.Entity;

namespace Galraria.bbs.UI.Forum
{
	public class VoteInfo
	{
		private bool		mVisible;
		private bool		mLimited;
		private bool		mVoted;
		private bool		isAuthor;

		private int			mVoteId;
		private int			mDays;
		private int			mVoteRequire;
		private int			mArticle;
		private int			mLeftDays;
		private int			mWealth;
		private int			mPower;
		private int			mType;
		private int			mLockVote;

		private string		mItems;
		private string		mTickets;
		private string		mUsers;
		private DateTime	mAddTime;
		private string		postUser;
		private Connection	mConn;
		private User		mUser;

		internal VoteInfo(Connection conn, int voteId, User user)
		{
			mConn = conn;
			mUser = user;
			mVoteId = voteId;

			Initialize(voteId);
		}

		/// <summary>
		/// A non-positive id or a missing vote row leaves the poll invisible and skips the per-user
		/// checks below.
		/// </summary>
		private void Initialize(int voteId)
		{
			if (voteId <= 0)
			{
				mVisible = false;
				mItems = mTickets = "";

				return;
			}

			string mCmd = string.Empty;
			using (System.Data.IDataReader rsko = mConn.GetReader(mCmd = "select PostUserName from " + Fetch.TablePrefix + "topic where PollID=" + voteId)) 
			{
				if (rsko.Read()) 
				{
					postUser = rsko["PostUserName"].ToString();
				}
				else 
				{
					postUser="";
				}
			}
			using (System.Data.IDataReader rs = mConn.GetReader("SELECT vote,votetype,votenum, users,addtime,days,limitexp,uarticle,uwealth,upower,lockvote from "+Fetch.TablePrefix+"vote where voteid=" + voteId))
			{
				if (rs.Read())
				{
					mItems		= rs["vote"].ToString();
					mTickets	= rs["votenum"].ToString();
					mUsers		= rs["users"].ToString();
					mType		= int.Parse(rs["votetype"].ToString());
                    mAddTime = DateTime.Parse(rs["addtime"].ToString());

					mDays		= int.Parse(rs["days"].ToString());
					mVoteRequire= int.Parse(rs["limitexp"].ToString());
					mLockVote	= int.Parse(rs["lockvote"].ToString());
					mPower		= int.Parse(rs["upower"].ToString());
					mWealth		= int.Parse(rs["uwealth"].ToString());
					mArticle	= int.Parse(rs["uarticle"].ToString());
					mVisible	= true;
				}
				else
				{
					mVisible = false;
					return;
				}
			}
			if (mItems==null || mTickets == null)
			{
				mVisible=false;
				return;
			}
			// True only when the user reaches all four thresholds at once: experience, power,
			// money and post count.
			mLimited = (mUser.Experience >= mVoteRequire && mUser.UserPower >= mPower && mUser.Money >= mWealth && mUser.UserPost >= mArticle);
			// Remaining days are the poll length minus the days already elapsed; added three days
			// ago with Days 7 gives -3 + 7 = 4.
			mLeftDays  =  mAddTime.Date.Subtract(DateTime.Today).Days + mDays;
			// The leading comma lets the first name in the list match too, e.g. ",ann,bob,"
			// contains ",bob,"; each name must be followed by a comma.
			mVoted     = (("," + mUsers).IndexOf("," + mUser.Name + ",")!=-1);
			// Trimmed and case-insensitive, so "Bob " matches "bob".
			isAuthor = (postUser.Trim().ToLower()==mUser.Name.Trim().ToLower());
		}

		public string[] GetItems()
		{
			string items = null;
			items=mItems.Replace("@@","@");
			items=items.Replace("$$","$");
			string[] re=items.Split('|');
			return re;
		}

		/// <summary>
		/// Unescapes "$$", splits the ticket string on '|' and returns entry objid split on '$'.
		/// </summary>
		public string[] GetTickets(int objid)
		{
			string tickets = mTickets.Replace("$$","$");
			string[] sa=tickets.Split('|');
			return sa[objid].Split('$');
		}

		/// <summary>
		/// Takes '@' field 2 for vote types 0 and 1 and field 3 for type 2, joining them with a
		/// trailing '|'. Other types leave every slot null, giving only separators.
		/// </summary>
		public string GetScore()
		{
			string items = mItems.Replace("@@","@");
			items=items.Replace("$$","$");
			string[] sArray=items.Split('|');
			string re="";

			string[] temp = new string[sArray.Length];
			if (this.mType==0 || this.mType==1)
			{
				for (int i=0;i<sArray.Length;i++)
				{
					temp[i]=sArray[i].Split('@')[2];
				}
			}
			if (this.mType==2)
			{
				for (int i=0;i<sArray.Length;i++)
				{
					temp[i]=sArray[i].Split('@')[3];
				}
			}

			for (int i=0;i<temp.Length;i++)
			{
				re+=temp[i]+"|";
			}
			return re;
		}

		/// <summary>
		/// Adds every '$' piece except the last; "3$5$" gives 3 + 5 = 8.
		/// </summary>
		public int GetVoteTotal(int objid)
		{
			int re=0;
			string tickets = mTickets.Replace("$$","$");
			string[] sa=tickets.Split('|');
			string[] s1=sa[objid].Split('$');
			for (int i=0;i<s1.Length-1;i++)
			{
				re+=int.Parse(s1[i]);
			}
			return re;
		}

		public bool Visible
		{
			get{ return mVisible; }
		}

		public string Tickets
		{
			get{ return mTickets.ToString().Replace("@@","@").Replace("$$","$"); }
		}

		public bool Voted
		{
			get{ return mVoted; }
		}

		public bool Limited
		{
			get{ return mLimited; }
		}

		public int VoteId
		{
			get{ return mVoteId; }
		}

		public int Days
		{
			get{ return mDays; }
		}

		public int LeftDays
		{
			get{ return mLeftDays; }
		}

		public bool IsAuthor
		{
			get{ return isAuthor; }
		}

		public int VoteRequire
		{
			get{ return mVoteRequire; }
		}

		public string Users
		{
			get{ return mUsers; }
		}

		public int VoteType
		{
			get{ return mType; }
		}

		public int Wealth
		{
			get{ return mWealth; }
		}

		public int UArticle
		{
			get{ return mArticle; }
		}

		public int Power
		{
			get{ return mPower; }
		}

		/// <summary>
		/// Voting counts as locked when lockvote is 0 or fewer than one day remains, e.g. LeftDays
		/// 0 returns true.
		/// </summary>
		public bool LockVote
		{
			get
			{
				if(mLockVote==0)
				{
					return true;
				}
				if(mLeftDays<1)
				{
					return true;
				}
				return false;
			}
		}

		public DateTime AddTime
		{
			get{ return mAddTime; }
		}
	}
}
