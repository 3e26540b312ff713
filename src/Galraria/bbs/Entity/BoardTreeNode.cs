namespace Galraria.bbs.Entity
{
    using System;

    using Galraria.bbs;

    /// <summary>
    /// One board node in a <see cref="BoardTreeView"></see>.
    /// </summary>
    public sealed class BoardTreeNode: BoardInfoBase
    {
        #region constructor
        internal BoardTreeNode(BoardTreeView treeView)
        {
            this.treeView = treeView;
        }
        #endregion  //constructor

        #region
        /// <summary>
        /// Gets the number of tree nodes.
        /// </summary>
        /// <param name="isIncludeSubTrees">True to count all the nodes; false to count only child nodes.</param>
        /// <returns>The number of tree nodes.</returns>
        public int GetNodeCount(bool isIncludeSubTrees)
        {
            int num = childCount;
            if (isIncludeSubTrees)
            {
                for (int num2 = 0; num2 < childCount; num2++)
                {
                    num += children[num2].GetNodeCount(true);
                }
            }
            return num;
        }

        #endregion // METHODS   

        #region internal methods
        internal void EnsureCapacity()
        {
            if(null == children)
            {
                children = new BoardTreeNode[4];
            }
            else if(children.Length == childCount)
            {
                BoardTreeNode[] items = new BoardTreeNode[childCount*2];
                Array.Copy(children,0,items,0,childCount);
                children = items;
            }
        }

        internal BoardTreeView FindTreeView()
        {
            BoardTreeNode node=this;
            while(node.parent != null)
            {
                node=node.parent;
            }
            return node.treeView;
        }
        #endregion
        #region public properties
        /// <summary>
        /// Gets the zero-based depth of the tree node in the <see cref="BoardTreeView"></see> control.
        /// </summary>
        public int Depth
        {
            get {  return depth; }
        }
        /// <summary>
        /// Gets the zero-based index of this tree node.
        /// </summary>
        public int Index
        {
            get { return index; }
        }
        /// <summary>
        /// Gets or sets board id.
        /// </summary>
        public uint BoardId
        {
            get{return mBoardId;}
            set{mBoardId=value;}
        }
        /// <summary>
        /// Gets or sets board type.
        /// </summary>
        public string BoardType
        {
            get{return mBoardType;}
            set{mBoardType=value;}
        }
        /// <summary>
        /// Gets the parent <see cref="BoardTreeNode"></see> of this tree node.
        /// </summary>
        public BoardTreeNode Parent
        {
            get
            {
                BoardTreeView tree = TreeView;
                if (tree != null && parent == tree.root)
                {
                    return null;
                }
                return parent;
            }
        }
        /// <summary>
        /// Get the next sibling <see cref="BoardTreeNode"></see>.
        /// </summary>
        /// <returns>The next sibling <see cref="BoardTreeNode"></see>. </returns>
        public BoardTreeNode NextNode
        {
            get
            {
                if(parent != null && index + 1 < parent.Nodes.Count)
                {
                    return parent.Nodes[index+1];
                }
                else
				    return null;
            }
        }
        /// <summary>
        /// Gets a collection of child tree node objects.
        /// </summary>
        public BoardTreeNodeCollection Nodes
        {
            get
            {
                if (nodes == null)
                {
                    nodes = new BoardTreeNodeCollection(this);
                }
                return nodes;
            }

        }
        /// <summary>
        /// Gets the <see cref="BoardTreeView"></see> that the tree node is assigned to.
        /// </summary>
        public BoardTreeView TreeView
        {
            get
            {
                if (treeView == null)
                {
                    treeView = FindTreeView();
                }
                return treeView;
            }
        }
        #endregion
        #region internal vars
		/// <summary>
		/// subnode count.
		/// </summary>
        internal ushort childCount;
		/// <summary>
		/// node index in the parent node.
		/// </summary>
        internal int index;
		/// <summary>
		/// node board id.
		/// </summary>
        internal uint mBoardId;
		/// <summary>
		/// board type code.
		/// </summary>
        internal string mBoardType;
		/// <summary>
		/// node depth.
		/// </summary>
        internal int depth;
		/// <summary>
		/// parent node.
		/// </summary>
        internal BoardTreeNode parent;
		/// <summary>
		/// children node.
		/// </summary>
        internal BoardTreeNode[] children;
		/// <summary>
		/// BoardTreeView instance.
		/// </summary>
        internal BoardTreeView treeView;
		/// <summary>
		/// subnodes collection.
		/// </summary>
        internal BoardTreeNodeCollection nodes;
        #endregion
    }
}
