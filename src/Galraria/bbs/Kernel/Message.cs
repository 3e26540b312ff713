/*
 * Loads private messages from the prefixed message table into Message objects. Both static methods
 * build a WHERE fragment from the mailbox status and the SQL-encoded user name, run one query
 * through the connection, and turn each row into a Message with the internal constructor. Rows are
 * gathered in a doubling buffer that is then copied to an exactly sized array. GetMessages returns
 * one page; GetNewMessages returns all rows, or a capped number of rows, that match a flag value.
 */
using System;
using System.Text;
using Galraria;
using Galraria.Utils;
using Galraria.Data;
using System.Data;
namespace Galraria.bbs.Kernel
{
    /// <summary>
    /// Read-only view of one message, where Incept holds the recipient's name.
    /// </summary>
    public abstract class MessageBase
	{
		public abstract uint ID { get; }
		public abstract string Sender { get; }
		public abstract string Incept { get; }

		public abstract string Title { get; }
		public abstract string Content { get; }
	}
    public class Message : MessageBase
	{
		private uint _id;
		private string _sender;
		private string _incept;
		private string _content;
		private string _title;
		private bool _flag;
		private DateTime _sendtime;

		/// <summary>
		/// Reads columns by name. The id is parsed from its text form, and sendtime is parsed with
		/// DateTime.Parse under the current culture. The flag column is cast straight to bool, so
		/// the provider must return a boolean there.
		/// </summary>
		internal Message(IDataReader reader)
		{
			_id = uint.Parse(reader["id"].ToString());
			_sender = reader["sender"].ToString();
			_incept = reader["incept"].ToString();
			_content = reader["content"].ToString();
			_title = reader["title"].ToString();
			_flag = (bool) reader["flag"];
			_sendtime = DateTime.Parse(reader["sendtime"].ToString());
		}
		public static Message[] GetMessages(Data.Connection conn,string userName,MessageStatus status,int absolutePage,int perPage)
		{
			StringBuilder searchString=new StringBuilder();
			// A status that matches no branch leaves the fragment empty, so the query then has no
			// user condition.
			if(status==MessageStatus.InBox)
			{
				searchString.Append(Text.JoinString(" AND incept='",Text.SqlEncode(userName),"' And delR=0 And issend<>0"));
			}
			else if(status==MessageStatus.OutBox)
			{
				searchString.Append(Text.JoinString(" AND sender='",Text.SqlEncode(userName),"' And delS=0 And issend<>0"));
			}
			else if(status==MessageStatus.RecycleBox)
			{
				// The recycle box holds received messages that the recipient marked deleted
				// (delR=1).
				searchString.Append(Text.JoinString(" AND (incept='",Text.SqlEncode(userName),"' And delR=1 And issend<>0)"));
			}
			else if(status==MessageStatus.Draft)
			{
				// Drafts are the unsent messages (issend=0) that the sender has not deleted.
				searchString.Append(Text.JoinString(" AND sender='",Text.SqlEncode(userName),"' And delS=0 And issend=0"));
			}
			Message[] result= new Message[10];
			int resultCount=0;
			StringBuilder sbSql=new StringBuilder();
			// Top perPage caps the page size. For example, page 3 with perPage 20 gives an offset
			// of 40, so the first 40 ids are excluded and the next 20 are taken.
			sbSql.Append(Text.JoinString("select Top ",perPage.ToString()," * from ",Fetch.TablePrefix.ToString(),"message Where 1=1",searchString.ToString()));
			if(absolutePage>1)
			{
				int offset = (absolutePage - 1) * perPage;
				// The subquery repeats the outer filter and sort order so that it skips exactly
				// the rows of the earlier pages.
				sbSql.Append(Text.JoinString(" and id not in (select top ",offset.ToString()," id from ",Fetch.TablePrefix,"message where 1=1 ",searchString.ToString()," order by abs(flag) asc, id desc)"));
			}
			// abs(flag) ascending puts flag 0 rows first, and within each flag value the highest
			// id comes first.
			sbSql.Append(" order by abs(flag) asc, id desc");
			using(IDataReader reader=conn.GetReader(sbSql.ToString()))
			{
				while(reader.Read())
				{
					// The buffer grows 10, 20, 40 and so on, so the copying cost is spread across
					// the rows read.
					if(resultCount==result.Length)
					{
						Message[] newArray = new Message[result.Length * 2];
						Array.Copy(result,0,newArray,0,result.Length);
						result=newArray;
					}
					Message msg=new Message(reader);
					result[resultCount++] = msg;
				}

			}
			// When no rows match, the method returns an empty array instead of null.
			if(resultCount==0)
			{
				return new Message[0];
			}
			Message[] final=new Message[resultCount];
			Array.Copy(result, 0, final, 0, resultCount);
			return final;

		}

		//得到新消息
		//userName 用户名
		//status	根据status判断用户查看的是收件箱还是发件箱
		//topmessage 最多取出的消息条数，0为全部
		//filter 按flag值筛选
		public static Message[] GetNewMessages(Data.Connection conn,string userName,MessageStatus status,int topmessage,int filter)
		{
			// Every box except Draft also requires flag to equal filter. Drafts ignore filter.
			StringBuilder searchString=new StringBuilder();
			if(status==MessageStatus.InBox)
			{
				searchString.Append(Text.JoinString(" AND incept='",Text.SqlEncode(userName),"' And delR=0 And issend<>0 and flag=",filter.ToString()));
			}
			else if(status==MessageStatus.OutBox)
			{
				searchString.Append(Text.JoinString(" AND sender='",Text.SqlEncode(userName),"' And delS=0 And issend<>0 and flag=",filter.ToString()));
			}
			else if(status==MessageStatus.RecycleBox)
			{
				searchString.Append(Text.JoinString(" AND incept='",Text.SqlEncode(userName),"' And delR=1 And issend<>0 and flag=",filter.ToString()));
			}
			else if(status==MessageStatus.Draft)
			{
				searchString.Append(Text.JoinString(" AND sender='",Text.SqlEncode(userName),"' And delS=0 And issend=0" ));
			}
			Message[] result= new Message[10];
			int resultCount=0;
			StringBuilder sbSql=new StringBuilder();
			// A topmessage of 0 omits Top and returns every matching row. This method never pages.
			if(topmessage==0)
			{
				sbSql.Append(Text.JoinString("select * from ",Fetch.TablePrefix.ToString(),"message Where 1=1",searchString.ToString()));
			}
			else
			{
				sbSql.Append(Text.JoinString("select Top ",topmessage.ToString()," * from ",Fetch.TablePrefix.ToString(),"message Where 1=1",searchString.ToString()));
			}
			sbSql.Append(" order by abs(flag) asc, id desc");
			using(IDataReader reader=conn.GetReader(sbSql.ToString()))
			{
				while(reader.Read())
				{
					if(resultCount==result.Length)
					{
						Message[] newArray = new Message[result.Length * 2];
						Array.Copy(result,0,newArray,0,result.Length);
						result=newArray;
					}
					Message msg=new Message(reader);
					result[resultCount++] = msg;
				}

			}
			if(resultCount==0)
			{
				return new Message[0];
			}
			Message[] final=new Message[resultCount];
			Array.Copy(result, 0, final, 0, resultCount);
			return final;
		}
		public override uint ID 
		{
			get { return _id; }
		}

		public override string Sender 
		{
			get{return _sender;}
		}

		public override string Incept 
		{
			get{return _incept;}
		}

		public override string Title
		{
			get{return _title;}
		}

		public override string Content 
		{
			get{return _content;}
		}

		public bool Flag 
		{
			get{return _flag;}
		}

		public DateTime Sendtime 
		{
			get{return _sendtime;}
		}
	}
}
