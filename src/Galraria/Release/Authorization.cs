/*
 * Holds the notice text shown for features that need a registered forum.
 */
using System;

namespace Galraria.Release
{
	/// <summary>
	/// 授权信息
	/// </summary>
	public class Authorization
	{
		public const string Bulletin = "本功能仅对已注册授权的论坛开放。您的论坛尚未注册授权, 请与论坛开发商联系。";
	}
}
