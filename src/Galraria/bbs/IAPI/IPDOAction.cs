/*
 * Declares the calls the forum makes to pass member account events to a plug-in: name and email
 * checks, registration, login, logout, profile changes, deletion and locking. Every member returns
 * void, so results come back only through the ref parameters.
 */
using System;

namespace Galraria.bbs.IAPI
{
	/// <summary>
	/// 整合接口 (PDO) 的通知插件: 论坛的会员在本站注册、登录、修改、退出时,
	/// 由插件程序集 Galraria.bbs.API.PDO 通知整合的其他网站。
	/// api/1.0/pdo.config 的 ENABLED 为 true 时才载入插件。
	/// </summary>
	public interface IPDOAction
	{
		void CheckName(string name, string email);

		void RegUser(string name, string password, int experience, int money, string sex, string email, string face, string question, string answer, string truename, string info, string signature, string regIp, string lastIp, int isActivated, bool activated, string referrer);

		/// <summary>
		/// retValue is passed by ref so the plug-in can hand a string back to the caller; the
		/// overload below has no way to return anything.
		/// </summary>
		void Login(string name, string password, int expires, ref string retValue);

		void Login(string name, string password, int expires);

		void Logout(string name, ref string retValue);

		void checkEmail(string name, string email);

		void UpdateUser(string name, string password, string answer, string email, string question, string truename, string info, string face, string sex);

		void DeleteUsers(string users);

		void LockUser(string name, int locked);
	}
}
