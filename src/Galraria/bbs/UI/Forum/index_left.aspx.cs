/*
 * Fetches the board list for board id _BoardId (0 unless changed) while the page initialises, and
 * GetBoardList hands out a copy of it.
 */
using System;
using Galraria.bbs.Entity;
using Galraria.bbs.Kernel;

namespace Galraria.bbs.UI.Forum
{
	/// <summary>
	/// Summary description for index_left.
	/// </summary>
	public class index_left : Main
	{
		private BoardList[] _BoardList;
		private uint _BoardId = 0 ;

		public index_left()
		{
		}

		protected BoardList[] GetBoardList()
		{
			if (_BoardList == null)
			{
				_BoardList = new BoardList[0];
				return _BoardList;
			}

			if (_BoardList.Length == 0)
			{
				return _BoardList;
			}

			// Handing back a copy keeps callers that write into the returned array from changing
			// the slots of _BoardList.
			BoardList[] tempBoardList = new BoardList[_BoardList.Length];
			Array.Copy(_BoardList, 0, tempBoardList, 0, tempBoardList.Length);
			return tempBoardList;
		}

		protected override void OnInit(EventArgs e)
		{
			base.OnInit (e);
            _BoardList = ForumCaching.GetBoardListArrayById(this.conn, new uint[] { _BoardId });
		}
	}
}
