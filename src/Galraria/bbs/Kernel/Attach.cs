/*
 * Loads pages of upload records joined to their topics and turns each result row into a read-only
 * attachment object. GetAttachList builds one SQL string from three parts (the SELECT body, the
 * filter clauses and the ORDER BY tail), runs it through the given connection and passes each row
 * to the reader constructor. The column list differs by database provider, and the constructor
 * depends on its column names and aliases. Paging uses TOP with a NOT IN subquery, so the subquery
 * has to repeat the filters and order of the outer query.
 */
using System;
using System.Data;
using System.Text;
using Galraria.Data;
using Galraria.Utils;

namespace Galraria.bbs.Kernel
{
	//附件
	public abstract class Attach_listBase
	{
		#region Abstract Members

		public abstract uint f_id{get;}
		#endregion
	}

	public class Attach_list:Galraria.bbs.Kernel.Attach_listBase
	{
		
		private uint _attachid;					//附件id
		private uint _attachSize;				//附件大小
		private uint _attachType;				//附件类型
		private uint _DownNum;					//附件下载次数
		private string _Viewname;				//附件的显示名字
		
		private string _topictitle;				//主题标题
		private string _uploader;				//上传
		private DateTime _Addtime;				//上传时间
		private bool _isdelete;					//是否已删除
		private uint _topicid;					//主题ID
		private uint _boardid;					//主题的版面ID
		private uint _uploaderid;				//上传文件的用户ID

		public Attach_list() {}
		public override uint f_id
		{
			get
			{
				return _attachid;
			}
		}
		public uint F_FileSize
		{
			get
			{
				return _attachSize;
			}
		}
		public uint F_FileType
		{
			get
			{
				return _attachType;
			}
		}
		public string F_Viewname
		{
			get
			{
				return _Viewname;
			}
		}
		public string title
		{
			get
			{
				return _topictitle;
			}
		}
		public string F_Username
		{
			get
			{
				return _uploader;
			}	
		}
		public uint uploaderid
		{
			get
			{
				return _uploaderid;
			}
		}
		public uint F_DownNum
		{
			get
			{
				return _DownNum;
			}		
		}
		public DateTime F_Addtime
		{
			get
			{
				return _Addtime;
			}		
		}
		public bool isdelete
		{
			get
			{
				return _isdelete;
			}	
		}
		public uint topicid
		{
			get
			{
				return _topicid;
			}	
		}
		public uint boardid
		{
			get
			{
				return _boardid;
			}
		}

        /// <summary>
        /// Builds an entry from the current row, so the reader must already be positioned by Read
        /// and must carry every column named below, as selected by GetAttachList. Numbers and dates
        /// go through ToString and then Parse, so a numeric column holding DBNull (an empty string
        /// after ToString) throws here. Only boardid and PostUserid are guarded against that.
        /// </summary>
        internal Attach_list(System.Data.IDataReader reader)
		{
			this._attachid = uint.Parse(reader["f_id"].ToString());					//附件id
			this._attachSize = uint.Parse(reader["F_FileSize"].ToString());			//附件大小
			this._attachType = uint.Parse(reader["F_FileType"].ToString());			//附件类型
			this._DownNum = uint.Parse(reader["F_DownNum"].ToString());				//附件下载次数
			this._Viewname  = reader["F_Viewname"].ToString();						//附件的显示名字
			if (reader["title"] != null)
				this._topictitle = reader["title"].ToString();						//附件标题
			else
				this._topictitle = "";
			this._uploader = reader["F_Username"].ToString();						//上传者
			this._Addtime = DateTime.Parse(reader["F_Addtime"].ToString());			//上传时间
			// isdelete arrives as the text 'true' or 'false' from the IIF or CASE expression in
			// GetAttachList, which is the form bool.Parse expects.
			this._isdelete = bool.Parse(reader["isdelete"].ToString());				//判断附件是否已删除
			this._topicid = uint.Parse(reader["topicid"].ToString());				//附件所在主题的id
			// boardid comes from the left-joined topic table, so an upload with no matching topic
			// gives DBNull, which becomes an empty string. The parse then fails and the board id
			// falls back to 0.
			try
			{
				this._boardid = uint.Parse(reader["boardid"].ToString());				//附件所在的版面ID
			}
			catch
			{
				this._boardid = 0;
			}
			// PostUserid also comes from the joined topic; an empty value maps to 0 instead of
			// reaching uint.Parse.
			if (reader["PostUserid"].ToString()!=string.Empty)
			{
				this._uploaderid = uint.Parse(reader["PostUserid"].ToString());			//上传文件的用户ID
			}
			else
			{
				this._uploaderid=0;
			}
        }

		/// <summary>
		/// 查找指定条件的附件列表
		/// </summary>
		/// <param name="conn"></param>
		/// <param name="fid">附件id</param>
		/// <param name="uploader">上传者</param>
		/// <param name="boardId">版面id</param>
		/// <param name="filter">是否仅查图片文件</param>
		/// <param name="_column">排序按哪一列</param>
		/// <param name="_sort">升序还是降序</param>
		/// <param name="absolutePage">第几页</param>
		/// <param name="perPage">每页显示几条附件</param>
		/// <returns></returns>
        public static Attach_list[] GetAttachList(Data.Connection conn, string fid, string uploader, ushort boardId, FileType filter, ColumnType _column, SortType _sort, int absolutePage, int perPage)
        {
            #region Where部分
            // Every filter clause starts with ' And ' so it can follow the body's 'Where 1 = 1'.
            // The uploader name is passed through Text.SqlEncode before it is quoted into the SQL.
            StringBuilder sbWhere = new StringBuilder();

            if (uploader != string.Empty)
            {
                sbWhere.Append(
                    " And f.F_Username = '" + Text.SqlEncode(uploader) + "'"
                );
            }
            // A given fid narrows the result to one attachment and takes the place of the board
            // filter. int.Parse throws FormatException on non-numeric text.
            if (fid != null && fid != string.Empty)
            {
                sbWhere.Append(
                    " And F_ID=" + int.Parse(fid)
                );
            }
            else
            {
                // Board 0 means all boards; any other id goes into an IN list, e.g. boardId 7
                // gives ' And f.F_BoardID in (7) '.
                if (boardId.ToString() == string.Empty || boardId.ToString() == "0")
                {
                    sbWhere.Append(
                        " And 1 = 1 "
                    );
                }
                else
                {
                if (!Text.IsNumberList(boardId.ToString()))
                {
                    throw new ArgumentException("参数不正确" + boardId.ToString());
                }
                sbWhere.Append(
                    " And f.F_BoardID in (" + boardId.ToString() + ") "
                );
                }
            }
            // File type 1 counts as a picture: Pic keeps only F_FileType = 1, All adds no
            // condition, and any other filter value keeps the files that are not pictures.
            if (filter == FileType.All)
            {
                sbWhere.Append(
                    " And 1 = 1 "
                );
            }
            else if (filter == FileType.Pic)
            {
                sbWhere.Append(
                    " And F_FileType = 1 "
                );
            }
            else
            {
                sbWhere.Append(
                    " And F_FileType <> 1 "
                );
            }

            #endregion


            #region Order By部分
            // The tail holds a $sort placeholder that is replaced by the direction below. If the
            // column matches no branch, the tail stays empty and no ORDER BY is sent. The second
            // key, F_ID desc, gives tied rows a fixed order.
            StringBuilder sbTail = new StringBuilder();
            if (_column == ColumnType.ID)
            {
                sbTail.Append(
                    " Order By f.F_ID $sort"
                );
            }
            else if (_column == ColumnType.downs)
            {
                sbTail.Append(
                    " Order By f.F_DownNum $sort, f.F_ID desc"
                );
            }
            else if (_column == ColumnType.attachsize)
            {
                sbTail.Append(
                    " Order By f.F_FileSize $sort, f.F_ID desc"
                );
            }
            //升序还是降序
            if (_sort == SortType.ASC)
            {
                sbTail.Replace("$sort", "asc");
            }
            if (_sort.ToString() == "" || _sort.ToString() == "desc")
            {
                sbTail.Replace("$sort", "desc");
            }
            #endregion

            #region 主体部分
            StringBuilder sbBody = new StringBuilder();
            string F_names = string.Empty;					//定义字符串来存储查询的列名

            // Both provider branches select the same columns and aliases and differ only in their
            // conditional syntax. title is empty for uploads with topicid 0, and isdelete is the
            // text 'false' when topicid is 0 or the topic's isdelete is 0, otherwise 'true'.
            if (conn.Provider == DbProviderEnum.Access)
            {
                //access数据库用iif函数
                F_names =			
                    " f.f_id" +
                    ", f.topicid" +
                    ", t.boardid" +
                    ", t.PostUserid" +
                    ", f.f_username" +
                    ", f.f_viewname" +
                    ", f.F_FileType" +
                    ", f.F_FileSize" +
                    ", f.F_Filename" +
                    ", f.F_DownNum" +
                    ", f.F_Addtime" +
                    ", IIF(f.topicid=0, '', t.title) AS title" + 
                    ", IIF(f.topicid=0 OR t.isdelete=0, 'false', 'true') AS isdelete " ;
            }
            else
            {
                //sql数据库用case when
                F_names =			
                    " f.f_id" +
                    ", f.topicid" +
                    ", t.boardid" +
                    ", t.PostUserid" +
                    ", f.f_username" +
                    ", f.f_viewname" +
                    ", f.F_FileType" +
                    ", f.F_FileSize" +
                    ", f.F_Filename" +
                    ", f.F_DownNum" +
                    ", f.F_Addtime" +
                    ", (CASE WHEN f.topicid=0 THEN '' ELSE t.title END) AS title" +
                    ", (CASE WHEN f.topicid=0 OR t.isdelete=0 THEN 'false' ELSE 'true' END) AS isdelete " ;
            }
            // Pages after the first skip the earlier rows: the subquery takes the ids of the first
            // m rows under the same filters and order, and the outer TOP excludes them. Example:
            // absolutePage 3 with perPage 20 gives m = 40, so the outer query returns rows 41 to
            // 60.
            if (absolutePage > 1)
            {
                int m = (absolutePage-1) * perPage;

                #region Where部分
                // These clauses repeat the outer filters against alias f2, so the subquery ranks
                // the same set of rows as the outer query.
                StringBuilder sbWhere2 = new StringBuilder();

                if (uploader != string.Empty)
                {
                    sbWhere2.Append(
                        " And f2.F_Username = '" + Text.SqlEncode(uploader) + "'"
                        );
                }
                if (boardId.ToString() == string.Empty || boardId.ToString() == "0")
                {
                    sbWhere2.Append(
                        " And 1 = 1 "
                        );
                }
                else
                {
                    sbWhere2.Append(
                        " And f2.F_BoardID in (" + boardId.ToString() + ") "
                        );
                }
                if (filter == FileType.All)
                {
                    sbWhere2.Append(
                        " And 1 = 1 "
                        );
                }
                else if (filter == FileType.Pic)
                {
                    sbWhere2.Append(
                        " And f2.F_FileType = 1 "
                        );
                }
                else
                {
                    sbWhere2.Append(
                        " And f2.F_FileType <> 1 "
                        );
                }

                #endregion


                #region Order By部分

                // Here ASC gives asc and every other sort value gives desc.
                string currentSort = (_sort == SortType.ASC) ? "asc" : "desc";
				
				if (_column == ColumnType.ID)
				{
					sbWhere2.Append(
						" Order By f2.F_ID " + currentSort
						);
				}
				else if (_column == ColumnType.downs)
				{
					sbWhere2.Append(
						" Order By f2.F_DownNum " + currentSort + ", f2.F_ID desc"
						);
				}
				else if (_column == ColumnType.attachsize)
				{
					sbWhere2.Append(
						" Order By f2.F_FileSize " + currentSort + ", f2.F_ID desc"
						);
				}
				#endregion

				// The subquery's own filters and ORDER BY sit after its 'Where 1 = 1', inside the
				// parentheses of NOT IN.
				string sbWhere22 = " Where 1 = 1 " + sbWhere2.ToString();

				// The outer filters and ORDER BY are not part of this text; they are appended
				// after the closing parenthesis when sqlStr is assembled below.
				sbBody.Append(
    					" Select Top " + perPage +
					F_names +
					" From " + Utils.Fetch.TablePrefix + "upfile AS f " +
					" Left Join " + Utils.Fetch.TablePrefix + "topic AS t " +
					"   On f.topicid = t.topicid " +
					" Where 1 = 1 " +
					"   And f.f_id NOT In (Select Top " + m + 
                        " f_id From " + Utils.Fetch.TablePrefix + "upfile AS f2 " +
                        " Left Join " + Utils.Fetch.TablePrefix + "topic AS t2 " +
                        "   On f2.topicid = t2.topicid " +
					            sbWhere22 +
                    			")"
				);
			}
			else
			{
				#region Common without "Not In"
				// The first page needs no exclusion, so the body ends at 'Where 1 = 1' and the
				// filters follow directly.
				sbBody.Append(
                    "Select Top " + perPage +
                    F_names + 
					" From " + Utils.Fetch.TablePrefix + "upfile AS f " +
					"Left Join " + Utils.Fetch.TablePrefix + "topic AS t " +
					" On f.topicid = t.topicid " +
					" Where 1 = 1 " 
					);
				#endregion
			}
			#endregion


			#region 构造数组
			// Rows go into a buffer that starts with 10 slots and doubles each time it fills (10,
			// then 20, then 40), so the row count does not have to be known in advance.
			Attach_list[] aryattachs = new Attach_list[10];
			int counter = 0;
            // The order of assembly matters: body, then filters, then ORDER BY. Each filter begins
            // with And, so it must follow the body's Where.
            string sqlStr = sbBody.Append(sbWhere.ToString()).Append(sbTail.ToString()).ToString();
            using ( System.Data.IDataReader reader = conn.GetReader(sqlStr)) 
			{
				while(reader.Read()) 
				{
					if(counter == aryattachs.Length) //count为当前的数组长度
					{
						Attach_list[] targetAtts = new Attach_list[aryattachs.Length*2];
						Array.Copy(aryattachs, 0, targetAtts, 0, aryattachs.Length);	//将原来的数组拷贝到targetArray里去
						aryattachs = targetAtts;
					}
					Attach_list news = new Attach_list(reader);
					aryattachs[counter++] = news;
				}
			}//保证reader在任何情况下最后都会关闭。 			

			#region 处理Array
			// The buffer is copied into an array of the exact row count; when there are no rows
			// the result is an empty array, not null.
			if (counter == 0) return new Attach_list[0];
			Attach_list[] returnAtts = new Attach_list[counter];
			Array.Copy(aryattachs, 0, returnAtts, 0, counter);
			#endregion
			
			return returnAtts;
			#endregion
		}


	}
}
