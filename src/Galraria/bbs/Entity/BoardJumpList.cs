/*
 * Holds a flat, fixed-size array of board entries and lets each entry find its parent and children
 * by scanning that array. Each entry keeps a reference back to the owning list, so GetParent and
 * GetChildren only work once the list's slots are filled. SetValue fills an entry's parent id,
 * child count, board type and hidden flag from name/value string pairs. Tree links are not stored
 * as references: a parent is found by IndexOf on the parent id, and children are found by matching
 * each entry's parent id against this board's id.
 */
namespace Galraria.bbs.Entity
{
	using System;
	using System.Collections;

	/// <summary>
	/// Summary description for BoardJumpList.
	/// </summary>
	public sealed class BoardJumpList : IEnumerable
	{
		/// <summary>
		/// One board in the jump list. Its depth is fixed at construction, and the other fields
		/// arrive later through SetValue.
		/// </summary>
		public class BoardInfo : BoardInfoBase
		{
            internal  bool _IsHidden;
			private ushort mDepth;
			private ushort mChildNum;
			internal uint mParentId;

			private BoardJumpList mBoardJumpList;

			internal BoardInfo(BoardJumpList bjl, ushort depth, uint boardId)
			{
				mBoardJumpList = bjl;
				mDepth = depth;
				mBoardId = boardId;
			}

			/// <summary>
			/// Names match without regard to case, and unknown names are ignored. A null value is
			/// treated as empty, and an empty parentid or child becomes 0.
			/// </summary>
			internal void SetValue(string name, string value)
			{
				if (value == null)
				{
					value = string.Empty;
				}
				if (name != null) {
						name = name.ToLower();
				}
                if ("boardtype" == name)
                {
                    mBoardType = value;
                }else if ("parentid" == name)
                {
					mParentId = string.Empty == value ? (uint)0 : uint.Parse(value);
                }else if ("child" == name)
                {
					mChildNum = string.Empty == value ? (ushort)0 : ushort.Parse(value);
                }else if("ishidden" == name)
                    {
						// When Text.IsNumeric accepts the value, "0" gives false and any other
						// numeric text gives true, e.g. "1" gives true. Other text goes to
						// bool.Parse, so it must read True or False in any case.
						if(Galraria.Utils.Text.IsNumeric(value))
                        {
                            _IsHidden = "0" == value ? false : true;
							return;
                        }
                        _IsHidden = bool.Parse(value);
                    }
                
			}

			public BoardJumpList.BoardInfo GetParent()
			{
				// A parent id of 0 means no parent. Null is also returned for an empty list or a
				// parent id that is not found.
				if (mParentId <= 0 || mBoardJumpList.Count == 0)
				{
					return null;
				}
				int index = mBoardJumpList.IndexOf(mParentId);
				if (-1 == index)
				{
					return null;
				}
				return mBoardJumpList[index];
			}

			public BoardJumpList.BoardInfo[] GetChildren()
			{
				// This check relies on the recorded child count: when it is 0 no scan is done,
				// even if other entries name this board as their parent.
				if (mChildNum == 0 || mBoardJumpList.Count == 0)
				{
					return new BoardJumpList.BoardInfo[0];
				}
				// The buffer starts at 10 and doubles when full, e.g. 25 children grow it
				// 10→20→40, and then the first 25 are copied into a result of exact size.
				BoardJumpList.BoardInfo[] tmpArray = new BoardJumpList.BoardInfo[10];
				int count = 0;
				for (int i = 0; i < mBoardJumpList.Count; i++) {
					if (mBoardJumpList[i].mParentId == mBoardId) 
					{
						if (count == tmpArray.Length)
						{
							BoardJumpList.BoardInfo[] tmpArray2 = new BoardJumpList.BoardInfo[count * 2];
							Array.Copy(tmpArray, 0, tmpArray2, 0, count);
							tmpArray = tmpArray2;
							tmpArray2 = null;
						}
						tmpArray[count++] = mBoardJumpList[i];
					}
				}
				if (count == 0)
				{
					return new BoardJumpList.BoardInfo[0];
				}
				// A buffer that is exactly full is returned as it is, without a copy.
				if (count == tmpArray.Length)
				{
					return tmpArray;
				}

                Galraria.bbs.Entity.BoardJumpList.BoardInfo[] result = new Galraria.bbs.Entity.BoardJumpList.BoardInfo[count];
				Array.Copy(tmpArray, 0, result, 0, count);
				tmpArray = null;
				return result;
			}

			public bool HasChild 
			{
				get{
					return mChildNum > 0;
				}
			}

            public bool IsHidden
            {
                get{
                    return _IsHidden;
                }
            }

			public ushort ChildNum 
			{
				get
				{
					return this.mChildNum;
				}
			}

			public ushort Depth 
			{
				get
				{
					return this.mDepth;
				}
			}

            public uint ParentId 
            {
                get
                {
                    return this.mParentId ;
                }
            }
        }

		internal BoardJumpList.BoardInfo[] mList;
		private int mSelectedBoardId;

		/// <summary>
		/// Slots start null, and Count reports the array length, not how many slots have been
		/// filled.
		/// </summary>
		internal BoardJumpList(ushort length) {
			this.mList = new BoardJumpList.BoardInfo[length];
		}

		public IEnumerator GetEnumerator()
		{
			return mList.GetEnumerator();
		}

		/// <summary>
		/// Linear search by board id. An id of 0, an empty list or no match gives -1, and when ids
		/// repeat the first match wins.
		/// </summary>
		public int IndexOf(uint boardId) {
			if (boardId == 0 || this.Count == 0) {
				return -1;
			}
			for (int i = 0; i < this.mList.Length; i++) {
				if (boardId == this.mList[i].BoardId) {
					return i;
				}
			}
			return -1;
		}

		public BoardJumpList.BoardInfo this[int index] 
		{
			get
			{
				return mList[index];
			}
		}

		public int Count 
		{
			get
			{
				return this.mList.Length;
			}
		}

		public int SelectedBoardId 
		{
			get
			{
				return this.mSelectedBoardId;
			}
			set
			{
				this.mSelectedBoardId = value;
			}
		}
	}
}
