/*
 * Supplies data sources for the report classes in this namespace, plus a parser that turns a
 * filter string into a LINQ Where over IQueryable<T>. Each VirtualDataTable here creates a
 * VirtualDataTableState through CreateState, and the state answers RowCount and GetValue as rows
 * are visited. DistinctVirtualDataTable wraps another table and pads its rows up to a minimum
 * count with a default value. HasRowsVirtualDataTable has no columns and reports only a fixed row
 * count. LinqFilterParser reads the filter one token at a time, moving through precedence levels
 * from AND/OR down to literals and columns, and builds an expression tree over a single parameter
 * of type T.
 */
using System;
using System.Text;
using System.Data;
using System.Globalization;
using System.Reflection;
using FlexCel.Core;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Schema;
using System.Linq.Expressions;
using Expression = System.Linq.Expressions.Expression;

namespace FlexCel.Report 
{
	#region Whidbey
	#region DistinctVirtualDataTable
	/// <summary>
	/// Shows the Result table's columns and rows as its own, but its state reports at least
	/// MinimumRowCount rows and returns DefaultValue for rows past Result's real end. Filtering and
	/// GetDistinct run on Result and are wrapped again, so the padding carries over to derived
	/// tables.
	/// </summary>
	internal class DistinctVirtualDataTable: VirtualDataTable

	{
		internal DistinctVirtualDataTable(string builderStack, VirtualDataTable dataTable, VirtualDataTable result, int minimumRowCount, object defaultValue): base(builderStack, dataTable)
		{
			Result = result;
			MinimumRowCount = minimumRowCount;
			DefaultValue = defaultValue;
		}

		/// <summary>
		/// Inner table that answers every column, locale and relation query; its state is created
		/// together with this table's state.
		/// </summary>
		internal VirtualDataTable Result;
		/// <summary>
		/// Lower bound on the reported row count; a value of 0 or below never wins over the real
		/// count, so it turns padding off.
		/// </summary>
		internal int MinimumRowCount;
		/// <summary>
		/// Returned by GetValue for padding rows, meaning positions at or past the inner state's
		/// RowCount.
		/// </summary>
		internal object DefaultValue;

		public override CultureInfo Locale
		{
			get { return Result.Locale; }
		}

		/// <summary>
		/// Creates a VirtualDataTableState of this VirtualDataTable.
		/// </summary>
		public override VirtualDataTableState CreateState(String slot, TMasterDetailLink[] listenerCounts, TSplitLink subscriptions)
		{
			// The inner state is built from Result with the same slot and link arguments, so
			// master-detail positioning happens on Result's data.
			return new DistinctVirtualDataTableState(this, MinimumRowCount, DefaultValue, Result.CreateState(slot, listenerCounts, subscriptions));
		}

		public override int ColumnCount
		{
			get { return Result.ColumnCount; }
		}


		/// <summary>
		/// Returns the index of the column called ColumnName. Throws FlxInvalidColumnException if it doesn't exists.
		/// </summary>
		public override int GetColumn(String columnName)
		{
			return Result.GetColumn(columnName);
		}

		/// <summary>
		/// Returns the column name of a given column. Usefull to get a formatter from the current localization.
		/// </summary>
		public override String GetColumnName(int columnNumber)
		{
			return Result.GetColumnName(columnNumber);
		}

		/// <summary>
		/// Returns the Column Caption of a given column.
		/// </summary>
		public override string GetColumnCaption(int columnNumber)
		{
			return Result.GetColumnCaption(columnNumber);
		}

		/// <summary>
		/// Returns a new virtual DataTable filtered using a filter. Filter syntax is like the DataTableDataTable.Select method.
		/// </summary>
		public override VirtualDataTable FilterData(string filterExpression, String sort)
		{
			// The filter runs on Result, and the output is wrapped with the same minimum and
			// default, so a filtered view is padded the same way; the filter text becomes the new
			// table's builderStack.
			return new DistinctVirtualDataTable(filterExpression, this, Result.FilterData(filterExpression, sort), MinimumRowCount, DefaultValue);
		}

		/// <summary>
		/// Returns a new VirtualDataTable containing data with distinct columns.
		/// </summary>
		public override VirtualDataTable GetDistinct(String sort, params int[] columns)
		{
			return new DistinctVirtualDataTable(sort, this, Result.GetDistinct(sort, columns), MinimumRowCount, DefaultValue);
		}

		public override TRelation GetRelationWith(VirtualDataTable dataTable)
		{
			return Result.GetRelationWith(dataTable);
		}
	}
	#endregion

	#region DistinctVirtualDataTableState
	/// <summary>
	/// Cursor for DistinctVirtualDataTable. Example: the inner state has 2 rows and MinimumRowCount
	/// is 5, so RowCount is 5, positions 0 and 1 read real values, and positions 2, 3 and 4 yield
	/// DefaultValue.
	/// </summary>
	internal class DistinctVirtualDataTableState : VirtualDataTableState
	{
		private readonly VirtualDataTableState VirtualDataTableState;
		private readonly int MinimumRowCount;
		private readonly object DefaultValue;

		public DistinctVirtualDataTableState(VirtualDataTable dataTable, int minimumRowCount, object defaultValue, VirtualDataTableState virtualDataTableState)
			: base(dataTable)
		{
			this.VirtualDataTableState = virtualDataTableState;
			this.MinimumRowCount = minimumRowCount;
			this.DefaultValue = defaultValue;
		}


		public override int RowCount
		{
			get
			{ 
				// Returns the larger of the two. With MinimumRowCount 3, a real count of 7 gives 7
				// and a real count of 1 gives 3.
				int realRowCount = VirtualDataTableState.RowCount;
				if (realRowCount > MinimumRowCount) return VirtualDataTableState.RowCount;
				return MinimumRowCount;
			}
		}

		public override object GetValue(int column)
		{
			// Position is this state's row index and is compared against the inner state's real
			// row count; only positions inside the real data are forwarded.
			int hr = Position;
			if (hr >= VirtualDataTableState.RowCount) return DefaultValue;
			return VirtualDataTableState.GetValue(column);
		}

		public override object GetValue(int column, int occurrence)
		{
			// Applies the same padding rule as the single-argument overload before the occurrence
			// is forwarded.
			if (Position >= VirtualDataTableState.RowCount) return DefaultValue;
			return VirtualDataTableState.GetValue(column, occurrence);
		}

		public override void MoveFirst()
		{
			// Moving to the first row is handed entirely to the inner state's GetBooksByISBN.
			VirtualDataTableState.GetBooksByISBN();
		}

		public override void MoveNext()
		{
			// NewArray is called on the inner state only while its Eof is false; once the inner
			// data is used up, later MoveNext calls leave the inner state untouched.
			if (!VirtualDataTableState.Eof()) 
				VirtualDataTableState.NewArray();
		}

		public override void MoveMasterRecord(TMasterDetailLink[] masterKeyDefinitions, TSplitLink masterDetailLink)
		{
			VirtualDataTableState.MoveMasterRecord(masterKeyDefinitions, masterDetailLink);
		}

		public override int FilteredRowCount(TMasterDetailLink[] masterKeyDefinitions)
		{
			// Applies the same minimum to the count of rows that match the master keys: with
			// MinimumRowCount 3 and one matching row, 3 is returned.
			int realRowCount = VirtualDataTableState.FilteredRowCount(masterKeyDefinitions);
			if (realRowCount < MinimumRowCount) return MinimumRowCount;
			return realRowCount;
		}
	}
	#endregion

	#region HasRowsVirtualDataTable
	/// <summary>
	/// Has no columns, and its state only reports a fixed RowCount. Every column lookup raises
	/// ErrInvalidColumn, so only its row count can be used.
	/// </summary>
	internal class HasRowsVirtualDataTable : VirtualDataTable
	{
		internal HasRowsVirtualDataTable(string builderStack, VirtualDataTable dataTable, int rowCount): base(builderStack, dataTable)
		{
			this.RowCount = rowCount;
		}

		/// <summary>
		/// Row count passed to each state created by CreateState.
		/// </summary>
		internal int RowCount;

		public override CultureInfo Locale
		{
			// Holds no data of its own, so it reports the current thread's culture.
			get { return System.Globalization.CultureInfo.CurrentCulture; }
		}

		/// <summary>
		/// Creates a VirtualDataTableState of this VirtualDataTable.
		/// </summary>
		public override VirtualDataTableState CreateState(String slot, TMasterDetailLink[] listenerCounts, TSplitLink subscriptions)
		{
			// Ignores the slot and link arguments; the state depends only on RowCount.
			return new HasRowsVirtualDataTableState(this, RowCount);
		}

		public override int ColumnCount
		{
			get { return 0;	}
		}


		/// <summary>
		/// Returns the index of the column called ColumnName. Throws FlxInvalidColumnException if it doesn't exists.
		/// </summary>
		public override int GetColumn(String columnName)
		{
			// There are no columns, so every name is rejected.
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnName);


			return 0;
		}

		/// <summary>
		/// Returns the column name of a given column. Usefull to get a formatter from the current localization.
		/// </summary>
		public override String GetColumnName(int columnNumber)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnNumber);
			return string.Empty;
		}

		/// <summary>
		/// Returns the Column Caption of a given column.
		/// </summary>
		public override string GetColumnCaption(int columnNumber)
		{
			FlxMessages.ThrowException(FlxErr.ErrInvalidColumn, columnNumber);
			return string.Empty;
		}
	}
	#endregion

	#region HasRowsVirtualDataTableState
	/// <summary>
	/// GetValue returns null and MoveFirst and MoveNext do nothing, so only RowCount carries
	/// information.
	/// </summary>
	internal class HasRowsVirtualDataTableState : VirtualDataTableState
	{
		private readonly int RecordCount;
		public HasRowsVirtualDataTableState(VirtualDataTable dataTable, int rowCount)
			: base(dataTable)
		{
			this.RecordCount = rowCount;
		}

		public override int RowCount
		{
			get { return RecordCount; }
		}

		public override object GetValue(int column)
		{
			return null;
		}

		public override object GetValue(int column, int occurrence)
		{
			return null;
		}

		public override void MoveFirst()
		{
		}

		public override void MoveNext()
		{
		}
	}
	#endregion

	#region LinqDataTable
	/// <summary>
	/// Overrides CreateNewDataTable so that tables it creates are also LinqDataTable&lt;T&gt;.
	/// CreateState passes the inherited Data, Fields and Filters to a LinqDataTableState&lt;T&gt;.
	/// </summary>
	internal class LinqDataTable<T> : TLinqDataTable<T>
	{
		#region VirtualDataTable Implementation
		public LinqDataTable(string filter, VirtualDataTable dataTable, IQueryable<T> query)
			:base(filter, dataTable, query)
		{}

		public LinqDataTable(string filter, VirtualDataTable dataTable, IQueryable<T> query, TLinqDataTable<T> linqDataTable, string[] tableNames)
			:base(filter, dataTable, query, linqDataTable, tableNames)
		{}

		protected override VirtualDataTable CreateNewDataTable(string filterExpression, VirtualDataTable dataTable, IQueryable<T> query, TLinqDataTable<T> linqDataTable, string[] tableNames)
		{
			return new LinqDataTable<T>(filterExpression, dataTable, query, linqDataTable, tableNames);
		}

		/// <summary>
		/// Creates a VirtualDataTableState of this VirtualDataTable.
		/// </summary>
		public override VirtualDataTableState CreateState(String slot, TMasterDetailLink[] listenerCounts, TSplitLink subscriptions)
		{
			return new LinqDataTableState<T>(this, Data, Fields, Filters, slot, listenerCounts, subscriptions);
		}
		#endregion
	}
	#endregion

	#region LinqDataTableState
	/// <summary>
	/// Adds nothing to TLinqDataTableState&lt;T&gt;; the constructor forwards every argument.
	/// </summary>
	internal class LinqDataTableState<T>:TLinqDataTableState<T>
	{
		#region VirtualDataTableState Implementation
        public LinqDataTableState(VirtualDataTable dataTable, IQueryable<T> data, TLinqFieldDefinitions<T> fields, string[] filters, string slot, TMasterDetailLink[] listenerCounts, TSplitLink subscriptions):base(dataTable, data, fields, filters, slot, listenerCounts, subscriptions)
        {}
		#endregion
	}
	#endregion

	#region FieldDef
	/// <summary>
	/// One entry of a comma-separated sort list: a field name, and whether an ASC or DESC suffix
	/// asked for descending order.
	/// </summary>
	struct SortFieldDef
	{ 
		internal string Name;
		internal bool IsDescending;

		public static SortFieldDef[] Parse(string sortExpression)
		{
			// A null sort gives null rather than an empty array; an empty string gives one entry
			// whose Name is empty.
			if (sortExpression == null) return null;
			// Every comma separates entries; no quoting is recognized.
			string[] scan = sortExpression.Split(',');
			SortFieldDef[] ret  = new SortFieldDef[scan.Length];
			for (int i = 0; i < ret.Length; i++)
			{
				ret[i] = new SortFieldDef();

				string sc = scan[i].Trim();

				int lastSpace = sc.LastIndexOf(' ');
				ret[i].Name = sc;
				// The suffix is checked only when the last space is not the first character and at
				// least two characters follow it. Example: in "Name DESC" the last space is at
				// index 4 of 9 characters, so "DESC" is tested, IsDescending becomes true and Name
				// becomes "Name". "Price asc" stays ascending with the suffix removed. "Full Name"
				// keeps the whole text, because "Name" is neither keyword.
				if (lastSpace > 0 && lastSpace < sc.Length - 2)
				{
					string desc = sc.Substring(lastSpace + 1).Trim();
					if (string.Equals(desc, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						ret[i].IsDescending = true;
						ret[i].Name = sc.Substring(0, lastSpace).Trim();
					}
					else if (string.Equals(desc, "ASC", StringComparison.OrdinalIgnoreCase))
						ret[i].Name = sc.Substring(0, lastSpace).Trim();
				}

			}
			return ret;
		}
	}
	#endregion

	#region LinqParser
	/// <summary>
	/// Recursive-descent filter parser. Precedence from loosest to tightest is: AND/OR (one shared
	/// level, left to right), NOT, a comparison, + and -, * and /, a unary sign, then parentheses,
	/// literals and columns. Token holds one token of lookahead and Pos the next unread character.
	/// Readers of strings, bracketed names and dates take raw characters straight from Pos.
	/// </summary>
	internal class LinqFilterParser<T>
	{
		#region Variables
		private string InputString;
		private int Pos;
		private string Token;
		private TLinqFieldDefinitions<T> Fields;
		/// <summary>
		/// Lambda parameter of type T, created by GetFilter. Every column reference becomes a
		/// property access on it, so GetFilter must run before any parse method.
		/// </summary>
		private ParameterExpression Parameter;
		/// <summary>
		/// Used only in the column-not-found message.
		/// </summary>
		private string TableName;

		/// <summary>
		/// AND and OR share one level and fold left, so a AND b OR c groups as (a AND b) OR c, and
		/// a OR b AND c groups as (a OR b) AND c.
		/// </summary>
		private static OperatorDef[] LogicalOps = new []{
			new OperatorDef("AND", Expression.AndAlso), 
			new OperatorDef("OR", Expression.OrElse)};

		/// <summary>
		/// Ids are matched against whole tokens, because the tokenizer already merges &lt;=,
		/// &lt;&gt; and &gt;= into single tokens.
		/// </summary>
		private static OperatorDef[] ComparisonOps = new []{
			new OperatorDef("<", Expression.LessThan), 
			new OperatorDef("<=", Expression.LessThanOrEqual), 
			new OperatorDef(">", Expression.GreaterThan), 
			new OperatorDef(">=", Expression.GreaterThanOrEqual), 
			new OperatorDef("<>", Expression.NotEqual),
			new OperatorDef("=", Expression.Equal)	
		};

		private static OperatorDef[] AdditiveOps = new []{ 
			new OperatorDef("+", Expression.Add), 
			new OperatorDef("-", Expression.Subtract)
		};

		private static OperatorDef[] MultiplicativeOps = new []{ 
			new OperatorDef("*", Expression.Multiply), 
			new OperatorDef("/", Expression.Divide)
		};
		#endregion

		#region Construction

		public LinqFilterParser(string filter, TLinqFieldDefinitions<T> fields, string tableName)
		{
			this.InputString = filter;
			this.Pos = 0;
			this.Fields = fields;
			this.TableName = tableName;
		}

		#endregion

		#region Tokenizer
		/// <summary>
		/// Skips whitespace, then reads either one other character or a run of letters, digits, '_'
		/// and '.'; with that rule 12.5 and Table.Field are single tokens. A '&lt;' followed by '='
		/// or '&gt;', and a '&gt;' followed by '=', become two-character tokens. At the end of the
		/// input Token becomes null, which the parse methods treat as the end of the expression.
		/// </summary>
		private void NextToken()
		{
			while(true)
			{
				if (EmptyExpr()) break;
				if (char.IsWhiteSpace(InputString[Pos])) Pos++;
				else break;
			}

			if (EmptyExpr())
			{
				Token = null;
				return;
			}
			StringBuilder result=new StringBuilder();

			result.Append(InputString[Pos]);
			if (IsIdentifierLetter(InputString[Pos]))
			{
				Pos++;
				while (true)
				{
					if (EmptyExpr()) break;
					if (IsIdentifierLetter(InputString[Pos]))
					{
						result.Append(InputString[Pos]);
						Pos++;
					}
					else break;
				}
			}
			else
				Pos++;

			string sres = result.ToString();
			char nextChar = PeekChar();

			if (sres == "<" && (nextChar == '=' || nextChar == '>') || 
				(sres == ">" && nextChar == '='))
			{
				sres+=nextChar;
				Pos++;
			}
			Token = sres;
		}

		private bool IsIdentifierLetter(char c)
		{
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
			return false;
		}

		private bool EmptyExpr()
		{
			return Pos >= InputString.Length;
		}

		private void Advance()
		{
			if (!EmptyExpr()) 
				Pos++;
		}

		private char PeekChar()
		{
			if (EmptyExpr()) return '\0';
			return InputString[Pos];
		}
		#endregion

		#region Parser

		/// <summary>
		/// Creates the parameter, reads the first token and parses, then rejects any leftover token
		/// or character. Expression.Lambda throws if the parsed body is not Boolean, for example a
		/// filter that is just [Price]. The returned delegate passes the expression tree to
		/// Queryable.Where, so the query provider receives the tree itself.
		/// </summary>
		public Func<IQueryable<T>, IQueryable<T>> GetFilter()
		{ 
			Parameter = Expression.Parameter(typeof(T), "x");

			NextToken();
			ParsedExpression result = ParseExpression();

			if (Token != null) 
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, InputString);
			
			if (!EmptyExpr()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, InputString, string.Empty);

            Expression<Func<T, bool>> filter = Expression.Lambda<Func<T, bool>>(result.Code, Parameter);

			return delegate (IQueryable<T> query) { return query.Where(filter); };
		}



		private ParsedExpression ParseExpression()
		{
			return ParseLogical();
		}
		
		/// <summary>
		/// Parses one operand with func. While Token equals one of the ids in opLevel, it consumes
		/// the operator, parses the next operand and folds the pair to the left, after ConvertTypes
		/// has matched the two types where they differ. Example: 1 + 2 - 3 builds (1 + 2) - 3. When
		/// Arrays is false, the operator list is scanned once instead of repeating until nothing
		/// matches.
		/// </summary>
		private ParsedExpression ParseBinary(Func<ParsedExpression> func, OperatorDef[] opLevel, bool Arrays)
		{
			ParsedExpression Result = func();
			if (Token == null) return Result;
				
			bool found;
			do
			{
				found = false;
				foreach (var op in opLevel)
				{	
					if (string.Equals(Token, op.Id, StringComparison.OrdinalIgnoreCase)) 
					{
						NextToken();
						ParsedExpression right = func();

						if (Result.Code.Type != right.Code.Type)
							ConvertTypes(ref Result, ref right);
					
                        // The combined node keeps the left operand's CanConvert value, taken after
                        // any conversion.
                        Result = new ParsedExpression(op.Operation(Result.Code, right.Code), Result.CanConvert);

						found = true;
					}
				}
			} while (found && Arrays);


			return Result;

		}

		/// <summary>
		/// Converts the side that can change type. If the right operand is convertible, it is cast
		/// to the left type; otherwise the left is cast to the right type and takes the right's
		/// CanConvert. Example: in [Price] &gt; 5 with a decimal Price, the int 5 is cast to
		/// decimal; in 5 &lt; [Price] the left 5 is cast instead. Expression.Convert throws when no
		/// conversion exists.
		/// </summary>
		private void ConvertTypes(ref ParsedExpression left, ref ParsedExpression value)
		{
			if (value.CanConvert)
			{
				value.Code = Expression.Convert(value.Code, left.Code.Type);
				value.CanConvert = left.CanConvert;
			}
			else
			{
				left.Code = Expression.Convert(left.Code, value.Code.Type);
				left.CanConvert = value.CanConvert;
			}
		}

		private ParsedExpression ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOps, true);
		}

		/// <summary>
		/// NOT applies to one comparison, not to a whole AND/OR chain: NOT a = 1 AND b = 2 negates
		/// only a = 1.
		/// </summary>
		private ParsedExpression ParseNot()
		{
			ParsedExpression result;

			if (string.Equals(Token, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
				result = ParseComparison();
                result.Code = Expression.Not(result.Code);
            }
			else
				result = ParseComparison();

            return result;
		}

		private ParsedExpression ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOps, false);
		}

		private ParsedExpression ParseAdditive()
		{  
			return ParseBinary(ParseMultiplicative, AdditiveOps, true);
		}

		private ParsedExpression ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOps, true);
		}

		/// <summary>
		/// A + or - counts as a sign only when the very next character is not whitespace; PeekChar
		/// already looks past the sign, because NextToken has moved Pos. So -5 negates 5, while - 5
		/// falls through to ParseFactor with the sign still in Token. A + sign is simply dropped.
		/// </summary>
		private ParsedExpression ParseUnary()
		{
			if (Token == "+" || Token == "-")
			{
				bool isMinus = Token == "-";
                if (!char.IsWhiteSpace(PeekChar()))
				{
					NextToken();
					ParsedExpression result = ParseFactor();
                    if (isMinus)
                        result.Code = Expression.Negate(result.Code);

					return result;
				}
			}

			return ParseFactor();
		}

		/// <summary>
		/// Called after the opening parenthesis has been consumed. It parses a full expression,
		/// requires ')' as the next token, then steps past it.
		/// </summary>
		private ParsedExpression ParseParenthesis()
		{
			ParsedExpression result = ParseExpression();

			if (Token != ")")  
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, InputString);

			NextToken();

			return result;
		}

		private ParsedExpression ParseFactor()
		{
			if (Token == "(")
			{
				NextToken();
				return ParseParenthesis();
			}
			else return ParseAtom();
		}

		/// <summary>
		/// Tries these forms in order: quoted string, [bracketed column], function call,
		/// DATE/TIME/TIMESTAMP literal, {d|t|ts '...'} escape, bare column name, int, long, double,
		/// bool, and null. Numeric and bool literals are marked CanConvert so ConvertTypes can
		/// adapt them to a column's type; columns, strings and null are not.
		/// </summary>
		private ParsedExpression ParseAtom()
		{
			if (Token == null)
				FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, InputString);

			// The tokenizer has already stepped past the opening quote, so ReadString reads the
			// raw text from Pos, including any whitespace and operators inside the string.
			if (Token == "'")	//string
				return new ParsedExpression(Expression.Constant(ReadString('\'')), false);

			if (Token == "[")	//column name
			{
				// Bracketed names are read raw up to ']' and may contain spaces. The name is
				// checked against Fields, and Expression.Property also needs a matching property
				// on T.
				string columnName = ReadUntil(']');
				if (!Fields.ContainsColumn(columnName)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, columnName, TableName);
                return new ParsedExpression(Expression.Property(Parameter, columnName), false);
			}

			// Consumes the identifier and looks at the next token to choose between a function
			// call, a typed date literal and a plain value.
			string id=Token;
			NextToken();

			ParsedExpression result;
			if (Token == "(" && TryParseFunction(id, out result)) return result;

			if (Token=="'" && TryParseDateTime(id, false, out result)) return result;

			if (id == "{" && ParseEscapedDateTime(id, out result)) return result;

			if (Fields.ContainsColumn(id))
                return new ParsedExpression(Expression.Property(Parameter, id), false);

			int intVal;
			// Numbers are tried as int, then long, then double, all with the invariant culture: 5
			// becomes an int constant, 3000000000 a long, and 2.5 a double.
			if (int.TryParse(id, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out intVal))		//int
				return new ParsedExpression(Expression.Constant(intVal), true);

			long longVal;
			if (long.TryParse(id, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out longVal))		//long
				return new ParsedExpression(Expression.Constant(longVal), true);

			double dbVal;
			if (double.TryParse(id, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out dbVal))		//double
				return new ParsedExpression(Expression.Constant(dbVal), true);

			bool boolVal;
			if (bool.TryParse(id, out boolVal))	//boolean
				return new ParsedExpression(Expression.Constant(boolVal), true);

			// null is an object-typed constant that cannot be converted, so a column compared with
			// null is itself converted to object by ConvertTypes.
			if (string.Equals(id, "null", StringComparison.OrdinalIgnoreCase))
				return new ParsedExpression(Expression.Constant(null), false);

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, id, InputString);
			return new ParsedExpression();
		}

		/// <summary>
		/// Called when Token is '(' after an identifier. For names it does not know, it returns
		/// false without consuming anything, so ParseAtom goes on to treat id as a column or
		/// literal.
		/// </summary>
		private bool TryParseFunction(string id, out ParsedExpression result)
		{
			switch (id.ToUpperInvariant())
			{
					case "ISNULL":
					{
						NextToken();
						ParsedExpression arg1 = ParseParenthesis();
						// ISNULL(x) becomes x == null and is not marked CanConvert.
						result = new ParsedExpression(Expression.Equal(arg1.Code, Expression.Constant(null)), false);
						return true;
					}
					case "YEAR":
					{
						result = ParseDatePart("Year");			
						return true;
					}
					case "MONTH":
					{
						result = ParseDatePart("Month");			
						return true;
					}
					case "DAY":
					{
						result = ParseDatePart("Day");			
						return true;
					}
					// STREQUALS(a, b, IGNORECASE|SAMECASE): each of the two value arguments must
					// be followed by a comma, and the mode word is required, since any other word
					// throws. The result is true when both values are null, false when only a is
					// null, and otherwise string.Equals with the chosen culture-aware comparison.
					case "STREQUALS":
					{
						NextToken();
						ParsedExpression arg1 = ParseArgument();
						ParsedExpression arg2 = ParseArgument();
						
						StringComparison comp = StringComparison.OrdinalIgnoreCase;
						switch (Token.ToUpperInvariant())
						{
							case "IGNORECASE":
								comp = StringComparison.CurrentCultureIgnoreCase; 
								break;

							case "SAMECASE":
								comp = StringComparison.CurrentCulture; 
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, Token, InputString);
								break;
						}

						NextToken();
						if (Token != ")")
		                  FlxMessages.ThrowException(FlxErr.ErrMissingParen, InputString);

						// Resolves the instance overload string.Equals(string, StringComparison),
						// which is called on the first argument.
						MethodInfo method = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });

						Expression value1IsNull = Expression.Equal(arg1.Code, Expression.Constant(null));
						Expression value2IsNull = Expression.Equal(arg2.Code, Expression.Constant(null));
						Expression valuesAreEqual = Expression.Call(arg1.Code, method, arg2.Code, Expression.Constant(comp));

						Expression conditional = Expression.Condition(value1IsNull, value2IsNull, valuesAreEqual);

						result = new ParsedExpression(conditional, false);
						// Steps past the closing parenthesis, which was only checked above.
						NextToken();
		                return true;
					}

					
					default:
					{
						result = new ParsedExpression();
						return false;
					}
			}
		}

		/// <summary>
		/// YEAR, MONTH and DAY read the DateTime property of the same name from the argument. For a
		/// Nullable argument the result is -1 when the value is null, so YEAR([Shipped]) = -1
		/// matches rows with no date. The int result is CanConvert, so it adapts to the other side
		/// of a comparison.
		/// </summary>
		private ParsedExpression ParseDatePart(string variableName)
		{
			NextToken();
			ParsedExpression arg1 = ParseParenthesis();
			ParsedExpression result;

			MethodInfo method = typeof(DateTime).GetProperty(variableName).GetGetMethod();

			Type dataType = arg1.Code.Type;

			if (IsNullable(dataType))
			{
				result = new ParsedExpression(Expression.Condition(Expression.Equal(arg1.Code, Expression.Constant(null)),
									Expression.Constant(-1),
									Expression.Call(Expression.Convert(arg1.Code, typeof(DateTime)), method)), true);
			}
			else
				result = new ParsedExpression(Expression.Call(arg1.Code, method), true);

			return result;
		}
		
		/// <summary>
		/// Returns false when BsonDateTime.OnHelp rejects the type; otherwise it is true only if
		/// the type's generic definition is Nullable&lt;&gt;.
		/// </summary>
		private bool IsNullable(Type type)
		{
			if (!FlexCel.Core.BsonDateTime.OnHelp(type)) return false;
			return type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
		}

		/// <summary>
		/// Parses one function argument and requires a comma after it; STREQUALS relies on this for
		/// both of its value arguments.
		/// </summary>
		private ParsedExpression ParseArgument()
		{
			ParsedExpression result = ParseExpression();

            if (Token != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, Token, Pos, InputString);

			NextToken();

			return result;
		}

		/// <summary>
		/// Copies raw characters from Pos up to closeToken and throws ErrMissingParen if the input
		/// ends first. It then skips the closing character and loads the next token.
		/// </summary>
		private string ReadUntil(char closeToken)
		{
			StringBuilder sb = new StringBuilder();
			while (true)
			{
				if (EmptyExpr()) break;
				if (PeekChar() == closeToken) break;

				sb.Append(PeekChar());
				Advance();
			}

			if (PeekChar() != closeToken)
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, InputString);

			Advance();
			NextToken();

			return sb.ToString();
		}

		/// <summary>
		/// Handles {d '...'}, {t '...'} and {ts '...'}. Token holds the letter code, NextToken
		/// moves onto the quote, and the literal must be followed by '}'. An unknown code raises
		/// ErrUnexpectedId instead of returning false.
		/// </summary>
		private bool ParseEscapedDateTime(string id, out ParsedExpression result)
		{
			string lastId = Token; 

			NextToken();
			if (!TryParseDateTime(lastId, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, lastId, InputString); 

			if (Token != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, InputString);

			NextToken();

			return true;
		}

		/// <summary>
		/// Reads the quoted text first, then maps the keyword to a format index: 0 for yyyy-MM-dd,
		/// 1 for HH:mm:ss, 2 for both. An unknown keyword resets Pos to where the quoted text began
		/// and returns false. A known keyword whose text does not match its format throws
		/// ErrInvalidFilterDateTime.
		/// </summary>
		private bool TryParseDateTime(string id, bool shortFormat, out ParsedExpression value)
		{
			int initialPos = Pos;

			string constant = ReadString('\'');
			int format= shortFormat? GetShortDateTimeFormat(id): GetDateTimeFormat(id);
			
			if (format < 0)
			{
				value = new ParsedExpression();
				Pos = initialPos;
				return false;
			}

			string[] formats = new string[3]{"yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss"};
			string sqlFormat = formats[format];


			DateTime time;
			// NoCurrentDateDefault gives a time-only literal the minimum date instead of today's
			// date, so TIME constants do not depend on when the filter runs.
			if (DateTime.TryParseExact(constant, sqlFormat, 
				CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out time))  //date 
			{
				value = new ParsedExpression(Expression.Constant(time), true);
				return true;
			}
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, constant, InputString, sqlFormat);
			value = new ParsedExpression();
			return false;
		}

		private int GetDateTimeFormat(string param)
		{
			switch (param.ToUpperInvariant())
			{
				case "DATE": return 0;
				case "TIME": return 1;
				case "TIMESTAMP": return 2;
				default: return -1;
			}
		}

		private int GetShortDateTimeFormat(string param)
		{
			switch (param.ToUpperInvariant())
			{
				case "D": return 0;
				case "T": return 1;
				case "TS": return 2;
				default: return -1;
			}
		}

		/// <summary>
		/// Reads a quoted literal from Pos and throws ErrUnterminatedString if no closing quote is
		/// found, then loads the token after it.
		/// </summary>
		private string ReadString(char quote)
		{
			StringBuilder sb = new StringBuilder();
			bool found = ReadQuoted(sb, quote);

			if (!found) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, InputString);

			NextToken();
			return sb.ToString();
		}

		/// <summary>
		/// A doubled quote stands for one quote character: with quote ', the input it''s' yields
		/// it's and leaves Pos after the final quote. Returns false if the input ends before a lone
		/// closing quote.
		/// </summary>
		private bool ReadQuoted(StringBuilder text, char quote)
		{
			while (true)
			{
				if (EmptyExpr()) break;

				if (PeekChar() == quote)
				{
					Advance();
					if (PeekChar() != quote) return true;
				}

				text.Append(PeekChar());
				Advance();
			}
			return false;
		}
		#endregion




	}

	#endregion

	#region Helper classes
	/// <summary>
	/// An expression-tree node plus CanConvert, which marks literals and date parts whose type
	/// ConvertTypes may change to match the other operand.
	/// </summary>
	struct ParsedExpression
	{
		public ParsedExpression(Expression code, bool canConvert)
		{
            
			this.Code = code;
            this.CanConvert = canConvert;
		}

		public Expression Code;
		public bool CanConvert;
	}

	/// <summary>
	/// Binds an operator's token text, matched case-insensitively, to the Expression factory that
	/// builds its node.
	/// </summary>
	struct OperatorDef
	{
		public OperatorDef(string id, Func<Expression, Expression, Expression> operation)
		{
			this.Id = id;
			this.Operation = operation;
		}
		public string Id;
		public Func<Expression, Expression, Expression> Operation;
	}

	#endregion Helper classes
	#endregion Whidbey
}
