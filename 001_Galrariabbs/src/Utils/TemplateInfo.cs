/*
 * Gives the current template and skin names by forwarding to Fetch, which reads the tplskin
 * cookie.
 */
using System;

namespace Galraria.Utils
{
	/// <summary>
	/// 模板与风格
	/// </summary>
	public class TemplateInfo
	{
		public static string CurrentTemplateName
		{
			get { return Fetch.CurrentTemplateName; }
		}

		public static string CurrentSkinName
		{
			get { return Fetch.CurrentSkinName; }
		}
	}
}
