/*
 * TopicBase declares the read-only id, board, type, poster and title that every topic
 * implementation must supply.
 */
using System;

namespace Galraria.Model
{
	/// <summary>
	/// 主题的基本信息
	/// </summary>
	public abstract class TopicBase
	{
		public abstract uint Id { get; }
		public abstract ushort BoardId { get; }
		public abstract ushort TopicType { get; }
		public abstract uint PostUserId { get; }
		public abstract string Title { get; }
	}
}
