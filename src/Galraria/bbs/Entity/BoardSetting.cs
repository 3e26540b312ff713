/*
 * Holds a board's settings as a list of text values, filled by splitting one stored string and
 * read back by position through the indexer.
 */
using System;
using Galraria.Data;

using Galraria.Utils;

namespace Galraria.bbs.Entity
{
	public sealed class BoardSetting
	{
		#region Properties
		internal uint mSettingId;
		internal string mName;
		internal string mDescription;
		internal string[] mSettings;

		#endregion

		internal BoardSetting()
		{
		}

		internal static void SetBoardSetting(BoardSetting bs, string setting)
		{
			if (bs == null || setting == null || string.Empty == setting) 
			{
				return;
			}

			// "<" and ">" are not special in a regular expression, so this splits on the literal
			// two-character separator.
			string[] setting_array= System.Text.RegularExpressions.Regex.Split(setting, "<>");

			if(setting_array == null || setting_array.Length <= 0)
			{
				bs.mSettings = new string[0];
				return;
			}

			bs.mSettings = setting_array;
		}

		/// <summary>
		/// The index must fall within the parts produced by the last SetBoardSetting call.
		/// </summary>
		public string this[ushort index]
		{
			get
			{
				return mSettings[index];
			}
		}

		static BoardSetting()
		{
		}
	}


}
