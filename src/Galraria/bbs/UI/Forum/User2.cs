/*
 * Wraps a User entity for the forum album pages and adds the role name and group picture, which
 * UserHandler resolves once at construction. Most properties read straight through to the wrapped
 * User, while UserFace and JoinTime reformat its values. The static UpdateAlbumTotal shifts a
 * user's stored album counter. The two Get methods count rows directly in the ALBUM_FAV table
 * instead of reading the counters held on the User.
 */
namespace Galraria.bbs.UI.Forum
{
    using Galraria;
    using Galraria.bbs.Entity;
    using Galraria.bbs.Handlers;
    using Galraria.Data;
    using Galraria.Utils;
    using System;

    public class User2
    {
        /// <summary>
        /// Set by either constructor; every pass-through property reads from it.
        /// </summary>
        private User _user = null;
        private string _grouppic = "";
        /// <summary>
        /// Stays empty when GetRole yields null.
        /// </summary>
        private string _rolename = "";
        public int UserID
        {
            get
            {
                return this._user.UserID;
            }
        }
        public string UserName
        {
            get
            {
                return this._user.Name;
            }
        }
        public string GroupPic
        {
            get
            {
                return this._grouppic;
            }
        }
        public string RoleName
        {
            get
            {
                return this._rolename;
            }
        }
        public string UserFace
        {
            get
            {
                return Album_DataLayer.MakeUserFace(this._user.Face);
            }
        }
        public int UserPost
        {
            get
            {
                return this._user.UserPost;
            }
        }
        public int Experience
        {
            get
            {
                return this._user.Experience;
            }
        }
        public int Money
        {
            get
            {
                return this._user.Money;
            }
        }
        public string JoinTime
        {
            get
            {
                // ToLongDateString follows the current thread culture, so the text varies with
                // locale.
                return this._user.JoinTime.ToLongDateString();
            }
        }
        public bool IsFade
        {
            get
            {
                return this._user.IsFade;
            }
        }
        public int AlbumTotal
        {
            get
            {
                return this._user.AlbumTotal;
            }
        }
        public int FavAlbumTotal
        {
            get
            {
                return this._user.FavAlbumTotal;
            }
        }
        public int FavPhotoTotal
        {
            get
            {
                return this._user.FavPhotoTotal;
            }
        }
  

        /// <summary>
        /// Role and group picture are looked up here rather than on each property read, so the
        /// connection is used only during construction. The role depends on both RoleId and
        /// Experience.
        /// </summary>
        public User2(Galraria.Data.Connection conn,User _user_)
        {
            this._user = _user_;
            Role role = UserHandler.GetRole(this._user.RoleId, this._user.Experience, conn);
            if(role != null)
            {
                this._rolename = role.Name;
            }
            this._grouppic =UserHandler.GroupPic(this._user.Power, conn);

        }
        /// <summary>
        /// Works like the other constructor, but first loads the User by id through the given
        /// connection.
        /// </summary>
        public User2(Galraria.Data.Connection conn,int _userid_)
        {
            this._user = new User(_userid_,conn);
            Role role = UserHandler.GetRole(this._user.RoleId, this._user.Experience, conn);
            if(role != null)
            {
                this._rolename = role.Name;
            }
            this._grouppic = UserHandler.GroupPic(this._user.Power, conn);
        }
        #region UpdateAlbumTotal

        /// <summary>
        /// total ends up equal to offset in either branch, so the column is shifted by offset. For
        /// example, offset -1 yields "albumtotal=albumtotal+-1", a decrement. Returns true whatever
        /// the update does.
        /// </summary>
        public static bool UpdateAlbumTotal(Galraria.Data.Connection conn,int _userid_,int offset)
        {
            int total=0;
            if (offset==0)
            {
                total=0;
            }
            else
            {
                total+=offset;
            }      
            conn.Execute("update "+Galraria.Utils.Fetch.TablePrefix+"user set albumtotal=albumtotal+"+total.ToString()+" where UserID="+_userid_.ToString());
            return true;
        }
        #endregion 
#region GetFavAlbumTotal
public int GetFavAlbumTotal (Galraria.Data.Connection conn)
{
    string strSql = "";

    switch(conn.Provider)
    {
        case DbProviderEnum.Access:
        	// Counts rows with favtype=1; GetFavPhotoTotal uses favtype=2 on the same table and
        	// user.
        	strSql = "SELECT COUNT(*) FROM " + ALBUM_FAV.TableName + " WHERE userid=" + this.UserID.ToString() + " AND favtype=1";
        	break;
        case DbProviderEnum.SQLServer:
        	strSql = "SELECT COUNT(*) FROM " + ALBUM_FAV.TableName + " WHERE userid=" + this.UserID.ToString() + " AND favtype=1";
        	break;
    }
    try
    {
        // The cast unboxes, so the scalar must be a boxed int. Any other type throws
        // InvalidCastException, and the catch returns 0.
        return (int) conn.GetScalar(strSql);
    }catch(Exception ex)
    {
        return 0;
    }
}
#endregion 
#region GetFavPhotoTotal
public int GetFavPhotoTotal (Galraria.Data.Connection conn)
{
    string strSql = "";

    switch(conn.Provider)
    {
        case DbProviderEnum.Access:
        	strSql = "SELECT COUNT(*) FROM " + ALBUM_FAV.TableName + " WHERE userid=" + this.UserID.ToString() + " AND favtype=2";
        	break;
        case DbProviderEnum.SQLServer:
        	strSql = "SELECT COUNT(*) FROM " + ALBUM_FAV.TableName + " WHERE userid=" + this.UserID.ToString() + " AND favtype=2";
        	break;
    }
    try
    {
        // Same unboxing rule as GetFavAlbumTotal: a non-int scalar or a failed query gives 0.
        return (int) conn.GetScalar(strSql);
    }catch(Exception ex)
    {
        return 0;
    }
}
        #endregion 
    }
}
