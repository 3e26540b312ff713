using System;

namespace Galraria.Utils
{
	/// <summary>
	/// 数据库类型; 各种写法指向同一个值
	/// </summary>
	public enum DbProviderEnum
	{
		SqlServer = 0,
		SQLServer = SqlServer,
		SQLSERVER = SqlServer,
		Sqlserver = SqlServer,
		MSSQL = SqlServer,
		MsSql = SqlServer,
		Mssql = SqlServer,
		Access = 1,
		ACCESS = Access,
		MSAccess = Access,
		MsAccess = Access,
		OleDb = Access
	}

	/// <summary>
	/// 取得请求参数时的检查方式
	/// </summary>
	public enum CheckGetEnum
	{
		None = 0,
		Nothing = None,
		String = None,
		Post = None,
		decode = None,
		/// <summary>必须是整数, 否则提示参数错误</summary>
		Int = 1,
		IsInt = Int,
		Number = Int,
		Num = Int,
		Numeric = Int,
		All = Int,
		/// <summary>去掉单引号等 SQL 危险字符</summary>
		Safety = 2,
		/// <summary>HTML 编码</summary>
		NoHTML = 3,
		/// <summary>只留下字母、数字、下划线、空格和逗号</summary>
		RegExp = 4,
		Regex = RegExp,
		/// <summary>只含字母、数字、下划线与逗号 (操作名, 编号列表)</summary>
		SuperNumberList = 5,
		/// <summary>以逗号分隔的整数列表, 否则提示参数错误</summary>
		UnInt = 6
	}

	/// <summary>
	/// 翻页的模块 (TempPager._module)
	/// </summary>
	public enum CheckModuleEnum
	{
		Module_Album = 2
	}
}
