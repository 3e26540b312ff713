/*
 * Abstract base holding a board's id and type; the id stays writable, but the type is set only
 * through the protected constructor or by subclasses.
 */
namespace Galraria.bbs.Entity
{
    /// <summary>
    /// Summary description for BoardInfoBase.
    /// </summary>
    public abstract class BoardInfoBase
    {
        protected uint mBoardId;
        protected string mBoardType;

        /// <summary>
        /// Leaves the id at zero and the type null.
        /// </summary>
        public BoardInfoBase() { }

        protected BoardInfoBase(uint boardId, string boardType)
        {
            mBoardId = boardId;
            mBoardType = boardType;
        }
        public uint BoardId
        {
            get { return mBoardId; }
            set { mBoardId = value; }
        }
        public string BoardType
        {
            get { return mBoardType; }
        }
    }
}
