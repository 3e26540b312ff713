// Stand-in for SQL Server, which cannot be had here: the data is kept in SQLite
// (Mono.Data.Sqlite). This file gives SQLite the T-SQL date and convert functions.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
	/// <summary>Dates are kept as 'yyyy-MM-dd HH:mm:ss.fff' text, with SQL Server's milliseconds.</summary>
	internal static class Dates
	{
		public const string Format = "yyyy-MM-dd HH:mm:ss.fff";
		static readonly string[] Iso = { "yyyy-MM-dd HH:mm:ss", "yyyy-MM-dd HH:mm:ss.FFFFFFF", "yyyy-MM-dd", "yyyy-MM-ddTHH:mm:ss", "yyyy-MM-ddTHH:mm:ss.FFFFFFF", "yyyy-MM-dd HH:mm" };

		public static DateTime? Parse(object value)
		{
			if (value is DateTime)
				return (DateTime)value;
			string s = value as string;
			if (s == null)
				return null;
			s = s.Trim();
			DateTime d;
			if (DateTime.TryParseExact(s, Iso, CultureInfo.InvariantCulture, DateTimeStyles.None, out d)
				|| DateTime.TryParse(s, CultureInfo.CurrentCulture, DateTimeStyles.None, out d)
				|| DateTime.TryParse(s, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
				return d;
			return null;
		}

		public static string Unit(object unit)
		{
			switch (((string)unit).ToLowerInvariant())
			{
				case "yyyy": case "yy": case "year": return "year";
				case "q": case "qq": case "quarter": return "quarter";
				case "m": case "mm": case "month": return "month";
				case "y": case "dy": case "dayofyear": return "dayofyear";
				case "d": case "dd": case "day": return "day";
				case "ww": case "wk": case "week": return "week";
				case "w": case "dw": case "weekday": return "weekday";
				case "h": case "hh": case "hour": return "hour";
				case "n": case "mi": case "minute": return "minute";
				case "s": case "ss": case "second": return "second";
			}
			// Units that SQL Server accepts but this list lacks, such as ms or millisecond, throw
			// NotSupportedException here.
			throw new NotSupportedException("Date unit not known to the SQL Server stand-in: " + unit);
		}

		public static int Part(string unit, DateTime d)
		{
			switch (unit)
			{
				case "year": return d.Year;
				case "quarter": return (d.Month + 2) / 3;
				case "month": return d.Month;
				case "dayofyear": return d.DayOfYear;
				case "day": return d.Day;
				case "week": return (d.DayOfYear + (int)new DateTime(d.Year, 1, 1).DayOfWeek - 1) / 7 + 1;
				case "weekday": return (int)d.DayOfWeek + 1;
				case "hour": return d.Hour;
				case "minute": return d.Minute;
				default: return d.Second;
			}
		}
	}

	/// <summary>datediff(unit, start, end): the unit boundaries crossed, as SQL Server counts them.</summary>
	[SqliteFunction(Name = "tsql_datediff", Arguments = 3, FuncType = FunctionType.Scalar)]
	internal class DateDiffFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			DateTime? a = Dates.Parse(args[1]), b = Dates.Parse(args[2]);
			// In this stub, text that does not read as a date gives NULL; SQL Server instead stops
			// the statement with a conversion error.
			if (a == null || b == null)
				return null;
			DateTime x = a.Value, y = b.Value;
			switch (Dates.Unit(args[0]))
			{
				case "year": return (long)(y.Year - x.Year);
				case "quarter": return (long)(y.Year * 4 + (y.Month - 1) / 3 - x.Year * 4 - (x.Month - 1) / 3);
				case "month": return (long)(y.Year * 12 + y.Month - x.Year * 12 - x.Month);
				case "week": return (long)(y.Date.AddDays(-(int)y.DayOfWeek) - x.Date.AddDays(-(int)x.DayOfWeek)).Days / 7;
				case "hour": return Ticks(x, y, TimeSpan.TicksPerHour);
				case "minute": return Ticks(x, y, TimeSpan.TicksPerMinute);
				case "second": return Ticks(x, y, TimeSpan.TicksPerSecond);
				default: return (long)(y.Date - x.Date).Days;
			}
		}

		static long Ticks(DateTime x, DateTime y, long unit)
		{
			return y.Ticks / unit - x.Ticks / unit;
		}
	}

	/// <summary>dateadd(unit, number, date)</summary>
	[SqliteFunction(Name = "tsql_dateadd", Arguments = 3, FuncType = FunctionType.Scalar)]
	internal class DateAddFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			DateTime? d = Dates.Parse(args[2]);
			if (d == null || args[1] is DBNull)
				return null;
			int n = Convert.ToInt32(args[1], CultureInfo.InvariantCulture);
			DateTime r;
			switch (Dates.Unit(args[0]))
			{
				case "year": r = d.Value.AddYears(n); break;
				case "quarter": r = d.Value.AddMonths(3 * n); break;
				case "month": r = d.Value.AddMonths(n); break;
				case "week": r = d.Value.AddDays(7 * n); break;
				case "hour": r = d.Value.AddHours(n); break;
				case "minute": r = d.Value.AddMinutes(n); break;
				case "second": r = d.Value.AddSeconds(n); break;
				default: r = d.Value.AddDays(n); break;
			}
			return r.ToString(Dates.Format, CultureInfo.InvariantCulture);
		}
	}

	/// <summary>datepart(unit, date), with Sunday the first day of the week</summary>
	[SqliteFunction(Name = "tsql_datepart", Arguments = 2, FuncType = FunctionType.Scalar)]
	internal class DatePartFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			DateTime? d = Dates.Parse(args[1]);
			if (d == null)
				return null;
			return (long)Dates.Part(Dates.Unit(args[0]), d.Value);
		}
	}

	/// <summary>datename(unit, date) as a server set to Simplified Chinese gives it: months as '01'..'12';
	/// days are padded too ('05'), so that dates the program builds from them are kept as 'yyyy-MM-dd'</summary>
	[SqliteFunction(Name = "tsql_datename", Arguments = 2, FuncType = FunctionType.Scalar)]
	internal class DateNameFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			DateTime? d = Dates.Parse(args[1]);
			if (d == null)
				return null;
			string unit = Dates.Unit(args[0]);
			if (unit == "month" || unit == "day")
				return Dates.Part(unit, d.Value).ToString("00", CultureInfo.InvariantCulture);
			// For weekday this returns the day number (1 for Sunday), whereas SQL Server's
			// datename returns the weekday's name.
			return Dates.Part(unit, d.Value).ToString(CultureInfo.InvariantCulture);
		}
	}

	/// <summary>convert(type, value, style) and cast(value as type) to character and date types</summary>
	[SqliteFunction(Name = "tsql_convert", Arguments = 3, FuncType = FunctionType.Scalar)]
	internal class ConvertFunction : SqliteFunction
	{
		public override object Invoke(object[] args)
		{
			string type = (string)args[0];
			object value = args[1];
			if (value is DBNull)
				return null;
			if (type.StartsWith("date") || type.StartsWith("smalldate"))
			{
				DateTime? d = Dates.Parse(value);
				// In this stub, text that does not parse is returned unchanged; SQL Server raises
				// a conversion error instead.
				return d == null ? value : d.Value.ToString(type == "date" ? "yyyy-MM-dd" : Dates.Format, CultureInfo.InvariantCulture);
			}
			string s = null;
			if (!(args[2] is DBNull) && value is string)
			{
				DateTime? d = Dates.Parse(value);
				if (d != null)
				{
					switch (Convert.ToInt32(args[2]))
					{
						case 10: s = d.Value.ToString("MM-dd-yy", CultureInfo.InvariantCulture); break;
						case 23: s = d.Value.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture); break;
						// Every style other than 10 and 23 comes out as 'yyyy-MM-dd HH:mm:ss'. In
						// SQL Server that is the output of styles 20 and 120 only; style 101, for
						// example, gives month/day/year with slashes there.
						default: s = d.Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); break;
					}
				}
			}
			if (s == null)
				s = Convert.ToString(value, CultureInfo.InvariantCulture);
			// char(n) and varchar(n) keep n characters (30 when n is not given); char pads with spaces
			int open = type.IndexOf('(');
			string size = open >= 0 ? type.Substring(open + 1).TrimEnd(')') : type.EndsWith("char") ? "30" : "";
			int n;
			if (int.TryParse(size, out n))
			{
				if (s.Length > n)
					s = s.Substring(0, n);
				else if (type.StartsWith("char") || type.StartsWith("nchar"))
					s = s.PadRight(n);
			}
			return s;
		}
	}
}
