namespace Galraria.bbs.Entity
{
    /// <summary>
    /// Board tree structure; its root node has board id 0 and depth -1.
    /// </summary>
    public sealed class BoardTreeView
    {
        internal BoardTreeNode root;
        internal BoardTreeNodeCollection nodes;

        internal BoardTreeView()
        {
            root = new BoardTreeNode(this);
            root.mBoardId = 0;
            root.mBoardType = string.Empty;
            root.depth = -1;
            nodes = root.Nodes;
        }

        #region METHODS

        /// <summary>
        /// Gets the number of tree nodes.
        /// </summary>
        /// <param name="isIncludeSubTrees">True to count all the nodes; false to count only child nodes.</param>
        /// <returns>The number of tree nodes.</returns>
        public int GetNodeCount(bool isIncludeSubTrees)
        {
            return root.GetNodeCount(isIncludeSubTrees);
        }

        /// <summary>
        /// Gets the max depth of the tree node in the <see cref="BoardTreeView"></see> control.
        /// </summary>
        public int GetMaxDepth()
        {
            int num = -1;
			BoardTreeNode node = root;
			num = GetDeepest(node, -1);
			return ( - 1 == num ? 0 : num );
		}

        private static int GetDeepest(BoardTreeNode node, int depth)
        {
            int max = depth;
            for (int i = 0; i < node.Nodes.Count; i++)
            {
                int d = GetDeepest(node.Nodes[i], depth + 1);
                if (d > max)
                    max = d;
            }
            return max;
        }
        #endregion // METHODS        

        #region PROPERTYS
		/// <summary>
		/// Gets all nodes board
		/// </summary>
        public BoardTreeNodeCollection Nodes
        {
            get {return nodes; }

        }
        #endregion  //PROPERTYS
    }
}
