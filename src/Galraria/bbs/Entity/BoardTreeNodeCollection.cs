namespace Galraria.bbs.Entity
{
    using System;
    using System.Collections;
    /// <summary>
    /// Contains a collection of BoardTreeNode objects.
    /// </summary>
    public sealed class BoardTreeNodeCollection:ICollection
    {
		#region CTOR and Destructor

        internal BoardTreeNodeCollection(BoardTreeNode owner)
        {
            mOwner = owner;
        }

        #endregion //CTOR

        #region METHODS


        /// <summary>
        /// Copies <see cref="BoardTreeNodeCollection"></see> elements to an array, starting at a particular array index.
        /// </summary>
        /// <param name="array"> One-dimensional array that is the destination of the elements copied from BoardTreeNodeCollection. The array must have zero-based indexing. </param>
        /// <param name="index"> Zero-based index in array at which copying begins. </param>
        public void CopyTo(Array array, int index)
        {
            if (mOwner.childCount > 0)
            {
                Array.Copy(mOwner.children, 0, array, index, mOwner.childCount);
            }
        }
        /// <summary>
        ///  Returns an enumerator that can iterate through a collection.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            BoardTreeNode[] items=null;
            if (mOwner.childCount == 0)
            {
                items = new BoardTreeNode[0];
            }
            else if (mOwner.children.Length == mOwner.childCount)
            {
                items = mOwner.children;
            }
            else
            {
                items = new BoardTreeNode[mOwner.childCount];
                Array.Copy(mOwner.children,0,items,0,mOwner.childCount);
            }
            return items.GetEnumerator();
        }

        internal int Add(BoardTreeNode node)
		{
			if(node == null)
			{
				throw new ArgumentNullException("node");
			}
            mOwner.EnsureCapacity();
			node.parent=mOwner;
			node.index=mOwner.childCount++;
			mOwner.children[node.index]=node;
			return node.index;
		}
        #endregion //METHODS   
        #region PROPERTYS

        /// <summary>
		/// Gets the tree node at the specified index.
		/// </summary>
        public BoardTreeNode this[int index]
		{
			get
			{
				if(index <0 || index >=mOwner.childCount)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return mOwner.children[index];
			}
		}
        /// <summary>
        /// Gets a value indicating whether access to the <see cref="BoardTreeNodeCollection"></see> is synchronized (thread-safe).
        /// </summary>
        public bool IsSynchronized
        {
            get { return mOwner.children.IsSynchronized; }
        }

        /// <summary>
        /// Gets the number of elements contained in the <see cref="BoardTreeNodeCollection"></see>.
        /// </summary>
        public int Count
        {
            get { return mOwner.childCount; }
        }

        /// <summary>
        /// Gets an object that can be used to synchronize access to the collection.
        /// </summary>
        public object SyncRoot
        {
            get{ return mOwner.children.SyncRoot; }
        }

        #endregion  //PROPERTYS

		#region private vars
        private BoardTreeNode mOwner;
		#endregion
    }
}
