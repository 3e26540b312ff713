/*
 * Bubble-sorts the array in place by ascending Depth and moves null entries to the end. For
 * example, depths 2, null, 0 become 0, 2, null.
 */
using System;
using Galraria.bbs.Entity;

namespace Galraria.bbs.Kernel
{
	/// <summary>
	/// 把导航中的上级版面按深度排序 (根在前)
	/// </summary>
	public class bubblesorter
	{
		public static void sort(BoardJumpList.BoardInfo[] boards)
		{
			for (int i = 0; i < boards.Length - 1; i++)
			{
				for (int j = 0; j < boards.Length - 1 - i; j++)
				{
					if (boards[j] == null || (boards[j + 1] != null && boards[j].Depth > boards[j + 1].Depth))
					{
						BoardJumpList.BoardInfo t = boards[j];
						boards[j] = boards[j + 1];
						boards[j + 1] = t;
					}
				}
			}
		}
	}
}
