// Stand-in for SQL Server, which cannot be had here: the data is kept in SQLite
// (Mono.Data.Sqlite). This file turns the T-SQL the program sends into SQLite SQL, and the procedures of the install script
// into rows of a table of their own, whose statements it translates when the command runs one.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
	/// <summary>
	/// Turns T-SQL into SQLite SQL. Tokenize cuts the text into tokens that remember whether
	/// whitespace came before them, Split groups them into statements, and Statement, Level and
	/// Function rewrite each statement, recursing into parentheses. A create procedure is not run
	/// but kept as text in tsql_procedures; ProcedureParameters and ProcedureBody later parse that
	/// text into Steps for the command to execute. Constructs with no rule here pass through
	/// unchanged, and a few throw NotSupportedException.
	/// </summary>
	internal static class Translator
	{
		enum Kind { Word, Number, String, Quoted, Symbol }

		class Token
		{
			public Kind Kind;
			public string Text;
			public bool Space;
			public int Start;
			public string Lower { get { return Text.ToLowerInvariant(); } }
			public bool Is(string text) { return (Kind == Kind.Word || Kind == Kind.Symbol) && string.Equals(Text, text, StringComparison.OrdinalIgnoreCase); }
		}

		class Piece
		{
			public string Text;
			public bool Space;
			public bool Stringy;
			public bool Plus;
		}

		class Part
		{
			public string Text;
			public bool Stringy;
			public bool Select;
		}

		static readonly string[] Splitters = { "insert", "update", "delete", "create", "drop", "alter", "if", "declare", "use", "set" };

		// declare @v varchar(n); select @v=coalesce(@v, 'a') + expr from ...; select @v;  (string folding over rows)
		static readonly Regex FoldIdiom = new Regex(@"^\s*declare\s+(@\w+)\s+[^;]*;\s*select\s+\1\s*=\s*(?:coalesce|isnull)\s*\(\s*\1\s*,\s*('(?:[^']|'')*')\s*\)\s*\+\s*(.*?)\s+from\s+(.*?);\s*select\s+\1\s*;?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		static readonly Regex LooseDate = new Regex(@"^(\d{4}[-/]\d{1,2}[-/]\d{1,2}|\d{1,2}[-/]\d{1,2}[-/]\d{4})(\s+\d{1,2}:\d{1,2}(:\d{1,2}(\.\d+)?)?(\s*[AaPp][Mm])?)?$");
		static readonly Regex IsoDate = new Regex(@"^\d{4}-\d\d-\d\d( \d\d:\d\d:\d\d)?$");

		/// <summary>Translates a T-SQL batch into SQLite statements separated by ";".</summary>
		public static string Translate(string sql)
		{
			List<Token> head = Tokenize(sql);
			if (head.Count > 2 && head[0].Is("create") && (head[1].Is("procedure") || head[1].Is("proc")))
				return CreateProcedure(sql, head);
			Match m = FoldIdiom.Match(sql);
			if (m.Success)
				sql = "select " + m.Groups[2].Value + " + (select group_concat(v, '') from (select " + m.Groups[3].Value + " as v from " + m.Groups[4].Value + ") fold_)";
			List<Token> tokens = m.Success ? Tokenize(sql) : head;
			StringBuilder result = new StringBuilder();
			foreach (List<Token> statement in Split(tokens))
			{
				string text = Statement(statement);
				if (text.Length == 0)
					continue;
				if (result.Length > 0)
					result.Append(";\n");
				result.Append(text);
			}
			return result.ToString();
		}

		static List<Token> Tokenize(string sql)
		{
			List<Token> tokens = new List<Token>();
			int i = 0;
			bool space = false;
			while (i < sql.Length)
			{
				char c = sql[i];
				if (char.IsWhiteSpace(c)) { space = true; i++; continue; }
				if (c == '-' && i + 1 < sql.Length && sql[i + 1] == '-')
				{
					while (i < sql.Length && sql[i] != '\n') i++;
					space = true;
					continue;
				}
				if (c == '/' && i + 1 < sql.Length && sql[i + 1] == '*')
				{
					int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
					i = end < 0 ? sql.Length : end + 2;
					space = true;
					continue;
				}
				Token t = new Token();
				t.Space = space;
				t.Start = i;
				space = false;
				if ((c == 'N' || c == 'n') && i + 1 < sql.Length && sql[i + 1] == '\'')
				{
					i++;
					c = '\'';
				}
				if (c == '\'' || c == '[' || c == '"')
				{
					char close = c == '[' ? ']' : c;
					StringBuilder sb = new StringBuilder();
					i++;
					while (i < sql.Length)
					{
						if (sql[i] == close)
						{
							if (i + 1 < sql.Length && sql[i + 1] == close) { sb.Append(close); i += 2; continue; }
							i++;
							break;
						}
						sb.Append(sql[i++]);
					}
					t.Kind = c == '\'' ? Kind.String : Kind.Quoted;
					t.Text = sb.ToString();
				}
				else if (char.IsDigit(c) || (c == '.' && i + 1 < sql.Length && char.IsDigit(sql[i + 1])))
				{
					// a number ends where a word starts, as SQL Server reads it: "boardid=2order by" is 2, then order
					int start = i;
					if (c == '0' && i + 1 < sql.Length && (sql[i + 1] == 'x' || sql[i + 1] == 'X'))
						for (i += 2; i < sql.Length && Uri.IsHexDigit(sql[i]); ) i++;
					else
					{
						while (i < sql.Length && (char.IsDigit(sql[i]) || sql[i] == '.'))
							i++;
						int e = i + 1 < sql.Length && (sql[i + 1] == '+' || sql[i + 1] == '-') ? i + 2 : i + 1;
						if (i < sql.Length && (sql[i] == 'e' || sql[i] == 'E') && e < sql.Length && char.IsDigit(sql[e]))
							for (i = e; i < sql.Length && char.IsDigit(sql[i]); ) i++;
					}
					t.Kind = Kind.Number;
					t.Text = sql.Substring(start, i - start);
				}
				else if (char.IsLetter(c) || c == '_' || c == '@' || c == '#')
				{
					int start = i;
					while (i < sql.Length && (char.IsLetterOrDigit(sql[i]) || sql[i] == '_' || sql[i] == '@' || sql[i] == '#' || sql[i] == '$'))
						i++;
					t.Kind = Kind.Word;
					t.Text = sql.Substring(start, i - start);
					t.Space = t.Space || (tokens.Count > 0 && tokens[tokens.Count - 1].Kind == Kind.Number);
				}
				else
				{
					string two = i + 1 < sql.Length ? sql.Substring(i, 2) : "";
					t.Kind = Kind.Symbol;
					t.Text = (two == "<=" || two == ">=" || two == "<>" || two == "!=" || two == "!<" || two == "!>") ? two : c.ToString();
					i += t.Text.Length;
					if (t.Text == "!<") t.Text = ">=";
					if (t.Text == "!>") t.Text = "<=";
				}
				tokens.Add(t);
			}
			return tokens;
		}

		// Statements end at ";" or where T-SQL starts a new one without it.
		static List<List<Token>> Split(List<Token> tokens)
		{
			List<List<Token>> statements = new List<List<Token>>();
			List<Token> current = new List<Token>();
			int depth = 0;
			bool ifPending = false;
			foreach (Token t in tokens)
			{
				if (t.Is("(")) depth++;
				if (t.Is(")")) depth--;
				if (depth == 0 && t.Is(";"))
				{
					statements.Add(current);
					current = new List<Token>();
					continue;
				}
				// "set" of an update, "on update/delete" of a foreign key and the statement of an "if" do not start one
				bool updateSet = t.Is("set") && current.Count > 0 && current[0].Is("update") && !current.Exists(x => x.Is("set"));
				if (depth == 0 && current.Count > 0 && t.Kind == Kind.Word && Array.IndexOf(Splitters, t.Lower) >= 0 && !updateSet)
				{
					Token prev = current[current.Count - 1];
					if (ifPending)
						ifPending = false;
					else if (!((t.Is("update") || t.Is("delete")) && prev.Is("on")))
					{
						statements.Add(current);
						current = new List<Token>();
					}
				}
				if (current.Count == 0 && t.Is("if"))
					ifPending = true;
				current.Add(t);
			}
			statements.Add(current);
			return statements;
		}

		static string Statement(List<Token> s)
		{
			if (s.Count == 0)
				return "";
			string first = s[0].Lower;
			// Outside a procedure, set, use and print statements are dropped: set nocount on, set
			// dateformat and set @v = ... have no effect here, and print sends no message.
			if (first == "set" || first == "use" || first == "print")
				return "";
			if (first == "exec" || first == "execute")
				throw new NotSupportedException("The SQL Server stand-in runs a procedure only as a command of type StoredProcedure.");
			if (first == "if")
			{
				for (int i = 1; i + 1 < s.Count; i++)
				{
					if (s[i].Is("drop") && s[i + 1].Is("table"))
						return "drop table if exists " + Level(s, i + 2, s.Count).Text;
				}
				throw new NotSupportedException("The SQL Server stand-in only knows \"if exists (...) drop table\".");
			}
			if (first == "create" && s.Count > 1 && s[1].Is("table"))
				return CreateTable(s);
			if (first == "create")
			{
				// create [unique] [clustered] index name on table (columns): options after the column list are dropped
				int open = s.FindIndex(t => t.Is("("));
				if (open > 0)
					return Level(s, 0, Close(s, open, s.Count) + 1).Text;
			}
			return Level(s, 0, s.Count).Text;
		}

		// The procedures that "create procedure" makes are kept in a table of the file: name, parameter list and body as written.
		const string ProcedureTable = "create table if not exists tsql_procedures (name text primary key collate nocase, parameters text not null, body text not null)";

		/// <summary>A variable of a procedure: a parameter or a declared variable (Sql gives its default), or a statement of
		/// the body: Sql to run, or, with Variable, "set @variable = ..." as the select whose first value it takes.</summary>
		internal sealed class Step
		{
			public string Variable;
			public string Type;
			public string Sql;
		}

		// create proc[edure] [dbo.]name @p type [= default], ... as body
		static string CreateProcedure(string sql, List<Token> s)
		{
			int i = 2;
			if (i + 2 < s.Count && s[i + 1].Is("."))
				i += 2;
			int a = s.FindIndex(i + 1, t => t.Is("as"));
			if (a < 0)
				throw new NotSupportedException("The SQL Server stand-in wants \"as\" after the parameters of a procedure.");
			string parameters = a > i + 1 ? sql.Substring(s[i + 1].Start, s[a].Start - s[i + 1].Start).Trim() : "";
			string body = sql.Substring(s[a].Start + 2).Trim();
			return ProcedureTable + ";\ninsert into tsql_procedures (name, parameters, body) values ('" + s[i].Text.Replace("'", "''") + "', '" + parameters.Replace("'", "''") + "', '" + body.Replace("'", "''") + "')";
		}

		/// <summary>The parameters of a procedure, as its parameter list declares them.</summary>
		internal static List<Step> ProcedureParameters(string text)
		{
			List<Token> s = Tokenize(text);
			if (s.Count > 0 && s[0].Is("("))
				return Declarations(s, 1, Close(s, 0, s.Count));
			return Declarations(s, 0, s.Count);
		}

		// @name type [= default], ...
		static List<Step> Declarations(List<Token> s, int start, int end)
		{
			List<Step> result = new List<Step>();
			foreach (int[] r in Args(s, start, end))
			{
				int eq = s.FindIndex(r[0], r[1] - r[0], t => t.Is("="));
				result.Add(new Step { Variable = s[r[0]].Text.TrimStart('@'), Type = TypeName(s, r[0] + 1, eq < 0 ? r[1] : eq), Sql = eq < 0 ? null : "select " + Level(s, eq + 1, r[1]).Text });
			}
			return result;
		}

		/// <summary>The statements of a procedure's body, in order: declare, set @variable = ..., and the statements
		/// that the program could send itself. The procedure runs in a transaction of its own, so that
		/// "begin tran" and "commit" change nothing, nor do the options (set nocount on, set xact_abort on).</summary>
		internal static List<Step> ProcedureBody(string body)
		{
			List<Token> tokens = Tokenize(body);
			if (tokens.Count > 1 && tokens[0].Is("begin") && !tokens[1].Is("tran") && !tokens[1].Is("transaction") && tokens[tokens.Count - 1].Is("end"))
				tokens = tokens.GetRange(1, tokens.Count - 2);
			List<Step> steps = new List<Step>();
			foreach (List<Token> s in Split(tokens))
			{
				if (s.Count == 0 || s[0].Is("commit") || (s[0].Is("begin") && s.Count > 1 && (s[1].Is("tran") || s[1].Is("transaction"))))
					continue;
				bool variable = s.Count > 2 && s[1].Text.StartsWith("@") && s[2].Is("=");
				if (s[0].Is("declare"))
					steps.AddRange(Declarations(s, 1, s.Count));
				else if (s[0].Is("set") && variable)
					steps.Add(new Step { Variable = s[1].Text.TrimStart('@'), Sql = "select " + Level(s, 3, s.Count).Text });
				else
					steps.Add(new Step { Sql = Statement(s) });
			}
			return steps;
		}

		static string CreateTable(List<Token> s)
		{
			int open = s.FindIndex(t => t.Is("("));
			int close = Close(s, open, s.Count);
			List<int[]> defs = Args(s, open + 1, close);
			string identity = null;
			foreach (int[] d in defs)
			{
				for (int i = d[0]; i < d[1]; i++)
				{
					if (s[i].Is("identity"))
						identity = s[d[0]].Text.ToLowerInvariant();
				}
			}
			List<string> columns = new List<string>();
			foreach (int[] d in defs)
			{
				Token head = s[d[0]];
				if (head.Kind == Kind.Word && (head.Is("constraint") || head.Is("primary") || head.Is("unique") || head.Is("foreign") || head.Is("check")))
				{
					int k = d[0];
					if (head.Is("constraint")) k += 2;
					if (s[k].Is("primary") || s[k].Is("unique"))
					{
						int g = s.FindIndex(k, t => t.Is("("));
						int ge = Close(s, g, d[1]);
						string cols = Level(s, g + 1, ge).Text;
						if (s[k].Is("primary") && identity == null)
							columns.Add("primary key (" + cols + ")");
						else if (!(identity != null && Regex.IsMatch(cols, "^\"?" + Regex.Escape(identity) + "\"?( asc| desc)?$", RegexOptions.IgnoreCase)))
							columns.Add("unique (" + cols + ")");
						continue;
					}
					columns.Add(Level(s, d[0], d[1]).Text);
					continue;
				}
				string name = Level(s, d[0], d[0] + 1).Text;
				int j = d[0] + 1;
				string type = s[j++].Text;
				if (j < d[1] && s[j].Is("("))
				{
					int e = Close(s, j, d[1]);
					StringBuilder size = new StringBuilder();
					for (int k = j + 1; k < e; k++) size.Append(s[k].Text);
					type += "(" + size + ")";
					j = e + 1;
				}
				bool isIdentity = false, primary = false;
				List<Token> rest = new List<Token>();
				for (; j < d[1]; j++)
				{
					if (s[j].Is("identity"))
					{
						isIdentity = true;
						// The seed and increment are skipped, and SQLite's AUTOINCREMENT counts up
						// by one from 1, so a seed or step other than 1 has no effect.
						if (j + 1 < d[1] && s[j + 1].Is("(")) j = Close(s, j + 1, d[1]);
					}
					else if (s[j].Is("primary") && j + 1 < d[1] && s[j + 1].Is("key"))
					{
						j++;
						primary = true;
					}
					else if (s[j].Is("constraint") && j + 2 < d[1] && s[j + 2].Is("primary"))
						j++;
					else if (s[j].Is("collate"))
						j++;
					else if (s[j].Is("default") && j + 1 < d[1] && s[j + 1].Kind == Kind.Word && !s[j + 1].Is("null"))
					{
						// default getdate() needs parentheses in SQLite
						int e = j + 2 < d[1] && s[j + 2].Is("(") ? Close(s, j + 2, d[1]) : j + 1;
						rest.Add(s[j]);
						rest.Add(new Token { Kind = Kind.Symbol, Text = "(", Space = true });
						rest.AddRange(s.GetRange(j + 1, e - j));
						rest.Add(new Token { Kind = Kind.Symbol, Text = ")" });
						j = e;
					}
					else if (!s[j].Is("clustered") && !s[j].Is("nonclustered") && !s[j].Is("rowguidcol"))
						rest.Add(s[j]);
				}
				StringBuilder col = new StringBuilder(name);
				if (isIdentity)
					col.Append(" INTEGER PRIMARY KEY AUTOINCREMENT");
				else
				{
					col.Append(" ").Append(type);
					if (primary)
						col.Append(identity == null ? " PRIMARY KEY" : " UNIQUE");
					// Any collate clause was skipped above, and every char, varchar, nchar,
					// nvarchar, text and ntext column gets NOCASE instead. NOCASE folds only ASCII
					// letters, unlike SQL Server's case-insensitive collations, which also fold
					// other letters.
					if (Regex.IsMatch(type, @"^n?(var)?char\b|^n?text$", RegexOptions.IgnoreCase))
						col.Append(" COLLATE NOCASE");
				}
				string more = Level(rest, 0, rest.Count).Text;
				if (more.Length > 0)
					col.Append(" ").Append(more);
				columns.Add(col.ToString());
			}
			return "create table " + Level(s, 2, open).Text + " (\n\t" + string.Join(",\n\t", columns.ToArray()) + "\n)";
		}

		static int Close(List<Token> s, int open, int end)
		{
			int depth = 0;
			for (int i = open; i < end; i++)
			{
				if (s[i].Is("(")) depth++;
				else if (s[i].Is(")") && --depth == 0) return i;
			}
			return end;
		}

		// Ranges of the comma separated items between start and end.
		static List<int[]> Args(List<Token> s, int start, int end)
		{
			List<int[]> args = new List<int[]>();
			int depth = 0, from = start;
			for (int i = start; i < end; i++)
			{
				if (s[i].Is("(")) depth++;
				else if (s[i].Is(")")) depth--;
				else if (depth == 0 && s[i].Is(","))
				{
					args.Add(new int[] { from, i });
					from = i + 1;
				}
			}
			if (end > start)
				args.Add(new int[] { from, end });
			return args;
		}

		// Translates tokens start..end: one nesting level; "top n" of its select becomes "limit n" at its end.
		static Part Level(List<Token> s, int start, int end)
		{
			List<Piece> pieces = new List<Piece>();
			HashSet<int> named = new HashSet<int>();
			string limit = null;
			for (int i = start; i < end; i++)
			{
				Token t = s[i];
				Piece p = new Piece { Text = t.Text, Space = t.Space };
				if (t.Kind == Kind.Word)
				{
					string w = t.Lower;
					if (w == "select")
					{
						pieces.Add(p);
						int j = i + 1;
						if (j < end && (s[j].Is("distinct") || s[j].Is("all")))
							pieces.Add(new Piece { Text = s[j++].Text, Space = true });
						if (j < end && s[j].Is("top"))
						{
							j++;
							if (s[j].Is("("))
							{
								int e = Close(s, j, end);
								limit = Level(s, j + 1, e).Text;
								j = e + 1;
							}
							else
								limit = s[j++].Text;
							// With percent the limit is dropped, so every row comes back rather
							// than that share of them.
							if (j < end && s[j].Is("percent"))
							{
								j++;
								limit = null;
							}
						}
						i = j - 1;
						// SQLite names a plain column of the select list as its table declares it, SQL Server as the query writes it
						int listEnd = j;
						for (int depth = 0; listEnd < end && !(depth == 0 && (s[listEnd].Is("from") || s[listEnd].Is("into") || s[listEnd].Is("where") || s[listEnd].Is("union") || s[listEnd].Is("order") || s[listEnd].Is("group"))); listEnd++)
							depth += s[listEnd].Is("(") ? 1 : s[listEnd].Is(")") ? -1 : 0;
						foreach (int[] r in Args(s, j, listEnd))
						{
							int n = r[1] - r[0], last = r[1] - 1;
							if ((n == 1 || (n == 3 && s[r[0] + 1].Is("."))) && (s[last].Kind == Kind.Quoted || (s[last].Kind == Kind.Word && !s[last].Text.StartsWith("@") && !s[last].Is("null"))))
								named.Add(last);
						}
						continue;
					}
					if (w == "clustered" || w == "nonclustered")
						continue;
					// "delete t where ..." and "insert t (...)" lack the "from" and "into" that SQLite wants
					if (w == "delete" && i + 1 < end && (s[i + 1].Kind == Kind.Word || s[i + 1].Kind == Kind.Quoted) && !s[i + 1].Is("from") && !(i > 0 && s[i - 1].Is("on")))
						p.Text += " from";
					if (w == "insert" && i + 1 < end && (s[i + 1].Kind == Kind.Word || s[i + 1].Kind == Kind.Quoted) && !s[i + 1].Is("into"))
						p.Text += " into";
					if (w == "dbo" && i + 1 < end && s[i + 1].Is("."))
					{
						i++;
						continue;
					}
					if (w == "@@identity")
						p.Text = "last_insert_rowid()";
					// T-SQL's variables and parameters are case-insensitive, SQLite's are not: they are bound in lower case
					else if (w.StartsWith("@") && !w.StartsWith("@@"))
						p.Text = w;
					else if (w == "@@datefirst")
						p.Text = "7";
					else if (i + 1 < end && s[i + 1].Is("("))
					{
						int close = Close(s, i + 1, end);
						Part f = Function(w, s, i + 2, close);
						if (f != null)
						{
							p.Text = f.Text;
							p.Stringy = f.Stringy;
							pieces.Add(p);
							i = close;
							continue;
						}
					}
				}
				else if (t.Kind == Kind.Quoted)
				{
					if (t.Text.ToLowerInvariant() == "dbo" && i + 1 < end && s[i + 1].Is("."))
					{
						i++;
						continue;
					}
					p.Text = "\"" + t.Text.Replace("\"", "\"\"") + "\"";
				}
				else if (t.Kind == Kind.String)
				{
					p.Text = "'" + NormalizeDate(t.Text).Replace("'", "''") + "'";
					p.Stringy = true;
				}
				else if (t.Is("("))
				{
					int close = Close(s, i, end);
					Part inner = Level(s, i + 1, close);
					Piece prev = pieces.Count > 0 ? pieces[pieces.Count - 1] : null;
					// SQLite takes no parenthesized select as an operand of union: (select ...) union all (select ...)
					bool union = (prev == null && close + 1 < end && s[close + 1].Is("union")) || (prev != null && prev.Text.ToLowerInvariant() == "union") || (prev != null && prev.Text.ToLowerInvariant() == "all" && pieces.Count > 1 && pieces[pieces.Count - 2].Text.ToLowerInvariant() == "union");
					p.Text = (inner.Select && union ? "select * from (" : "(") + inner.Text + ")";
					p.Space = p.Space || (inner.Select && union);
					p.Stringy = inner.Stringy && !inner.Select;
					pieces.Add(p);
					i = close;
					continue;
				}
				else if (t.Is("+"))
					p.Plus = true;
				if (named.Contains(i))
					p.Text += " as \"" + t.Text.Replace("\"", "\"\"") + "\"";
				pieces.Add(p);
			}
			Part part = new Part();
			StringBuilder sb = new StringBuilder();
			for (int i = 0; i < pieces.Count; i++)
			{
				Piece p = pieces[i];
				if (i > 0 && p.Space)
					sb.Append(' ');
				if (p.Plus && ((i > 0 && pieces[i - 1].Stringy) || (i + 1 < pieces.Count && pieces[i + 1].Stringy)))
				{
					sb.Append("||");
					// a concatenation is a string for the "+" that follows it
					part.Stringy = true;
					if (i + 1 < pieces.Count) pieces[i + 1].Stringy = true;
				}
				else
					sb.Append(p.Text);
			}
			if (limit != null)
				sb.Append(" limit ").Append(limit);
			part.Text = sb.ToString();
			part.Stringy = part.Stringy || (pieces.Count == 1 && pieces[0].Stringy);
			part.Select = pieces.Count > 0 && pieces[0].Text.ToLowerInvariant() == "select";
			return part;
		}

		// T-SQL functions that SQLite lacks; null for the others, which pass as they are.
		static Part Function(string name, List<Token> s, int start, int end)
		{
			List<int[]> r = Args(s, start, end);
			Func<int, string> arg = n => Level(s, r[n][0], r[n][1]).Text;
			switch (name)
			{
				case "getdate":
					return new Part { Text = "strftime('%Y-%m-%d %H:%M:%f','now','localtime')" };
				case "scope_identity":
					return new Part { Text = "last_insert_rowid()" };
				case "isnull":
					return new Part { Text = "ifnull(" + arg(0) + ", " + arg(1) + ")", Stringy = Level(s, r[0][0], r[0][1]).Stringy || Level(s, r[1][0], r[1][1]).Stringy };
				case "len":
					return new Part { Text = "length(rtrim(" + arg(0) + "))" };
				case "left":
					return new Part { Text = "substr(" + arg(0) + ", 1, " + arg(1) + ")", Stringy = true };
				case "right":
					return new Part { Text = "substr(" + arg(0) + ", -(" + arg(1) + "))", Stringy = true };
				case "substring":
					return new Part { Text = "substr(" + arg(0) + ", " + arg(1) + ", " + arg(2) + ")", Stringy = true };
				case "datediff":
					return new Part { Text = "tsql_datediff('" + Unit(s, r[0]) + "', " + arg(1) + ", " + arg(2) + ")" };
				case "dateadd":
					return new Part { Text = "tsql_dateadd('" + Unit(s, r[0]) + "', " + arg(1) + ", " + arg(2) + ")" };
				case "datepart":
					return new Part { Text = "tsql_datepart('" + Unit(s, r[0]) + "', " + arg(1) + ")" };
				case "datename":
					return new Part { Text = "tsql_datename('" + Unit(s, r[0]) + "', " + arg(1) + ")", Stringy = true };
				case "convert":
					return Convert(TypeName(s, r[0][0], r[0][1]), arg(1), r.Count > 2 ? arg(2) : "null");
				case "cast":
					int a = s.FindIndex(start, end - start, t => t.Is("as"));
					return Convert(TypeName(s, a + 1, end), Level(s, start, a).Text, "null");
			}
			return null;
		}

		static string Unit(List<Token> s, int[] range)
		{
			return s[range[0]].Text.ToLowerInvariant();
		}

		static string TypeName(List<Token> s, int start, int end)
		{
			StringBuilder sb = new StringBuilder();
			for (int i = start; i < end; i++) sb.Append(s[i].Text);
			return sb.ToString().ToLowerInvariant();
		}

		static Part Convert(string type, string value, string style)
		{
			string kind = Regex.Replace(type, @"\(.*", "");
			switch (kind)
			{
				case "int": case "integer": case "bigint": case "smallint": case "tinyint": case "bit":
					return new Part { Text = "cast(" + value + " as integer)" };
				case "numeric": case "decimal":
					// A decimal or numeric with a nonzero scale becomes a SQLite real, a binary
					// float, so it does not keep the exact decimal value that SQL Server keeps.
					return new Part { Text = "cast(" + value + (Regex.IsMatch(type, @",\s*0\)|^\w+$|\(\d+\)") ? " as integer)" : " as real)") };
				case "money": case "float": case "real":
					return new Part { Text = "cast(" + value + " as real)" };
			}
			return new Part { Text = "tsql_convert('" + type + "', " + value + ", " + style + ")", Stringy = kind.EndsWith("char") || kind.EndsWith("text") };
		}

		// Dates written in the culture's format ('1/5/2008 2:03 PM', '2008/1/5 14:03') are kept as 'yyyy-MM-dd HH:mm:ss'.
		internal static string NormalizeDate(string text)
		{
			if (text.Length < 8 || text.Length > 30 || IsoDate.IsMatch(text) || !LooseDate.IsMatch(text))
				return text;
			DateTime? d = Dates.Parse(text);
			if (d == null)
				return text;
			return d.Value.ToString(text.IndexOf(':') < 0 ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}
	}
}
