/*
 * Returns the current skin name, read from Fetch on each access.
 */
using System;

namespace Galraria.Utils
{
	/// <summary>
	/// 当前风格
	/// </summary>
	public class Skin
	{
		public string SkinName
		{
			get { return Fetch.CurrentSkinName; }
		}
	}
}
