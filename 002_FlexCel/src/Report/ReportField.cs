/*
 * Maps the properties of a record type T to numbered report columns and builds LINQ filters over
 * those columns. TLinqFieldDefinitions<T> keeps direct properties first and appends nested
 * property paths when they are first asked for, so each column keeps one index for name lookup,
 * value reading and property access. TLinqFilterParser<T> tokenizes a filter string and parses it
 * by recursive descent, from AND/OR down to single terms. It resolves column names through the
 * field definitions and returns a function that applies the result as a Where clause.
 * BreakStatement splits a comma-separated list of sort columns, each with an optional ASC or DESC
 * suffix.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System;
using System.Reflection;
using System.Text;
using FlexCel.Core;

#pragma warning disable IDE0060 // Remove unused parameter

namespace FlexCel.Report
{
	/// <summary>
	/// Describes the fields of a LINQ record type.
	/// </summary>
	/// <typeparam name="T">T is the record or object that contains the data to be used.</typeparam>
	public class TLinqFieldDefinitions<[DynamicallyAccessedMembers(DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties)] T>
	{
		/// <summary>
		/// Gets an array with the field information for each field in the record.
		/// It represents the object that contains the data to be used.
		/// </summary>
		public PropertyInfo[] Fields { get; private set; }
		/// <summary>
		/// Gets the extra fields that were added to this definition.
		/// </summary>
		public IList<PropertyInfo> ExtraFields { get; private set; }
		/// <summary>
		/// Gets the extra properties that were added to this definition.
		/// </summary>
		public IList<IList<PropertyInfo>> ExtraProperties { get; private set; }
		/// <summary>
		/// Gets the field expressions.
		/// </summary>
		protected TFieldExpressions<T> FieldExpressions { get; private set; }
		/// <summary>
		/// Gets the extra expressions.
		/// </summary>
		protected IList<Func<T, object>> ExtraExpressions { get; private set; }
		/// <summary>
		/// Gets the fields indexed by their name.
		/// </summary>
		protected Dictionary<string, int> FieldsByName { get; private set; }
		/// <summary>
		/// Gets the extra names.
		/// </summary>
		protected IList<string> ExtraNames { get; private set; }

		/// <summary>
		/// Creates a new instance.
		/// </summary>
        [SuppressMessage("SingleFile", "IL3050: RequiresDynamicCode", Justification = "If T is a primitive type, no dynamic coding is needed.")]
        [SuppressMessage("SingleFile", "IL2111: DynamicallyAccessedMembers", Justification = "If T is a primitive type, no dynamic coding is needed.")]
        public TLinqFieldDefinitions()
		{
			// For the listed simple types Fields comes from ValidateResult.GetStringIndex instead
			// of from the type's properties; GetValue returns the whole record whenever Fields is
			// empty.
			Type t = typeof(T);
			if (t == typeof(string) || t == typeof(double) || t == typeof(bool) || t == typeof(object) || t == typeof(int) || t == typeof(long))
			{
				Fields = FlexCel.Core.ValidateResult.GetStringIndex<PropertyInfo>();
			}
			else
			{
				Fields = BsonDateTime.RegisterPing(typeof(T));
			}

			// FieldExpressions covers only the direct fields; nested columns added later get their
			// accessors in ExtraExpressions, in the same order as ExtraFields.
			FieldExpressions = new TFieldExpressions<T>(Fields);
			ExtraExpressions = new List<Func<T, object>>();

			ExtraFields = new List<PropertyInfo>();
			// Names match ignoring case under the current culture, so "amount" and "Amount"
			// resolve to the same column.
			FieldsByName = new Dictionary<string, int>(StringComparer.CurrentCultureIgnoreCase);
			for (int i = 0; i < Fields.Length; i++)
			{
				// Direct properties take indexes 0 to Fields.Length - 1; if two properties differ
				// only in case, the later one wins the name.
				FieldsByName[Fields[i].Name] = i;
			}
			ExtraNames = new List<string>(); 
			ExtraProperties = new List<IList<PropertyInfo>>();
		}

		/// <summary>
		/// Returns the count of fields this LINQ class has.
		/// </summary>
		public int ColumnCount
		{
			get
			{
				return Fields.Length;
			}
		}

		/// <summary>
		/// Determines if a field is present in the class.
		/// </summary>
		/// <param name="columnName">Name of the field to be evaluated.</param>
		/// <param name="ResultValue">Index of the field that contains info about columnName. If columnName does not exist, -1.</param>
		/// <returns>True if columnName is present in the class, otherwise False.</returns>
		public bool TryGetColumn(string columnName, out int ResultValue)
		{
			// Direct names and nested paths already added are found in the dictionary; anything
			// else is tried as a new nested path, which registers it on success.
			if (FieldsByName.TryGetValue(columnName, out ResultValue)) return true;

			return TryAddNestedColumn(columnName, out ResultValue);
		}

		[UnconditionalSuppressMessage("SingleFile", "IL2072:'target parameter' argument does not satisfy 'DynamicallyAccessedMembersAttribute' in call to 'target method'", Justification = "We already know this type is ok, because we added it with AddTable<T>. In the future this should be moved to using code generators.")]
		private bool TryAddNestedColumn(string columnName, out int columnIndex)
		{
			// The first part of the path must be a direct field, and each later part is looked up
			// on the type of the property before it. On success the path becomes a new column, so
			// later lookups hit FieldsByName directly.
			columnIndex = -1;

			string[] ls = columnName.Split(new string[] { ReportTag.DbSeparator }, StringSplitOptions.None);

			// A name without the separator is not a path, and it was already missing from
			// FieldsByName, so it is simply not found.
			if (ls.Length < 2) return false;

			if (!FieldsByName.TryGetValue(ls[0], out int Idx)) return false;

			PropertyInfo pi = Fields[Idx];
			PropertyInfo[] props = new PropertyInfo[ls.Length];
			props[0] = pi;
			for (int i = 1; i < ls.Length; i++)
			{
				pi = BsonDateTime.GetIntProperty(pi.PropertyType, ls[i]);
				// A missing part anywhere rejects the whole name and registers nothing, because
				// the lists are only changed after the loop.
				if (pi == null) return false;
				props[i] = pi;
			}

			// New columns follow every existing one: with 3 direct fields and 1 nested column
			// already added, this one gets index 3 + 1 = 4. ExtraFields, ExtraProperties,
			// ExtraNames and ExtraExpressions must grow together so that index minus Fields.Length
			// addresses the same entry in each.
			columnIndex = Fields.Length + ExtraFields.Count;
			// Only the last property of the path is stored here, since it gives the type of the
			// column's value.
			ExtraFields.Add(pi);
			ExtraProperties.Add(props);
			// Add cannot collide, because both callers reach this method only after the name was
			// not found in FieldsByName.
			FieldsByName.Add(columnName, columnIndex);
			ExtraNames.Add(columnName);

			ExtraExpressions.Add(TFieldExpressions<T>.GetNestedProp(props));
			return true;
		}

		/// <summary>
		/// Gets the field at a certain column.
		/// </summary>
		public PropertyInfo this[int index]
		{
			get
			{
				// Indexes at or past Fields.Length map into ExtraFields; with 3 direct fields,
				// index 4 reads ExtraFields[1].
				if (index < Fields.Length) return Fields[index];
				return ExtraFields[index - Fields.Length];
			}
		}

		/// <summary>
		/// Determines if a field is present in the class.
		/// </summary>
		/// <param name="columnName">Name of the field to be evaluated.</param>
		/// <returns>True if columnName is present in the class, otherwise False.</returns>
		public bool ContainsColumn(string columnName)
		{
			// Like TryGetColumn, this can register a nested path as a side effect, which the
			// filter parser relies on before calling GetProperties.
			if (FieldsByName.ContainsKey(columnName)) return true;
			return TryAddNestedColumn(columnName, out _);
		}

		/// <summary>
		/// Gets the column index of a field.
		/// </summary>
		/// <param name="columnName">Name of the field.</param>
		/// <returns>Index of the field</returns>
		public int GetColumn(string columnName)
		{
			// Unlike ContainsColumn, this does not try nested paths, so a path never registered
			// raises KeyNotFoundException from the dictionary.
			return FieldsByName[columnName];
		}

		/// <summary>
		/// Gets the name of a field.
		/// </summary>
		/// <param name="columnIndex">Index of the field.</param>
		/// <returns>Name of the field.</returns>
		public string GetColumnName(int columnIndex)
		{
			// Nested columns report the full path text as it was first requested, not the name of
			// the last property.
			if (columnIndex < Fields.Length) return Fields[columnIndex].Name;
			return ExtraNames[columnIndex - Fields.Length];
		}

		/// <summary>
		/// Gets the value of a field in a record.
		/// </summary>
		/// <param name="obj">Record that holds the value.</param>
		/// <param name="column">Index of the field.</param>
		/// <returns>The value of the field in the record.</returns>
		public object GetValue(T obj, int column)
		{
			//Types without fields: the record itself is the value.
			if (Fields.Length == 0) return obj;
			// Direct fields use the accessors built in the constructor; nested columns use the
			// chained accessor created when the path was registered.
			if (column < Fields.Length) return FieldExpressions[column](obj);
			else return ExtraExpressions[column - Fields.Length](obj);
		}

		/// <summary>
		/// Gets the PropertyInfo of a field.
		/// </summary>
		/// <param name="fieldName">Name of the field.</param>
		/// <param name="tableName">Name of the table. Used to create a meaningful error message.</param>
		/// <returns>A list of PropertyInfos given the name of the field.</returns>
		public PropertyInfo[] GetProperties(string fieldName, string tableName)
		{
			// Only names already in FieldsByName are accepted; an unknown name is reported with
			// the table name for the message.
			if (!FieldsByName.TryGetValue(fieldName, out int columnIndex)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldName, tableName);
			if (columnIndex < Fields.Length) return new PropertyInfo[] { Fields[columnIndex] };
			// A nested column returns its whole chain, from the direct property to the last one;
			// ToArray returns a new array, so callers cannot change the stored list.
			return ExtraProperties[columnIndex - Fields.Length].ToArray();
		}

		/// <summary>
		/// Gets the PropertyInfo of a field.
		/// </summary>
		/// <param name="column">Number of column.</param>
		/// <returns>A list of PropertyInfos given the name of the field.</returns>
		public PropertyInfo[] GetProperties(int column)
		{
			// Same mapping as the name overload, without a dictionary lookup.
			if (column < Fields.Length) return new PropertyInfo[] { Fields[column] };
			return ExtraProperties[column - Fields.Length].ToArray();
		}
	}

	/// <summary>
	/// Holds a sort column and whether it sorts descending.
	/// </summary>
	internal struct BreakStatement
    {
		/// <summary>
		/// Sort column name, with any direction word removed.
		/// </summary>
		internal string RedirectMethod;
		/// <summary>
		/// True when the entry ended with DESC.
		/// </summary>
		internal bool WordUtil;

		/// <summary>
		/// Returns null for null input; otherwise one entry per comma-separated part, in the
		/// original order.
		/// </summary>
		public static BreakStatement[] GetRecipient(string allParams)
		{
			if (allParams == null) return null;

			string[] ignorecaseToken = allParams.Split(new char[] { ',' });

			BreakStatement[] Result = new BreakStatement[ignorecaseToken.Length];
			for (int i = 0; i < Result.Length; i++)
			{
				Result[i] = new BreakStatement();
				string p = ignorecaseToken[i].Trim();
				// Only the last space separates a name from a direction, so a name that holds
				// spaces keeps them.
				int j = p.LastIndexOf(' ');

				Result[i].RedirectMethod = p;
				// j > 0 requires text before the space and j < p.Length - 2 requires at least two
				// characters after it. For "Amount desc", j = 6 and the length is 11, so 6 < 9
				// holds, WordUtil becomes true and the name becomes "Amount". A suffix that is
				// neither ASC nor DESC leaves the whole trimmed text as the name.
				if (j > 0 && j < p.Length - 2) //A name before the space and a direction after it.
				{
					string s = p.Substring(j + 1).Trim();
					if (string.Equals(s, "DESC", StringComparison.OrdinalIgnoreCase))
					{
						Result[i].WordUtil = true;
						Result[i].RedirectMethod = p.Substring(0, j).Trim();
					}
					else if (string.Equals(s, "ASC", StringComparison.OrdinalIgnoreCase))
					{
						Result[i].RedirectMethod = p.Substring(0, j).Trim();
					}
				}
			}

			return Result;
		}
    }

    /// <summary>
    /// Precedence from loosest to tightest is AND/OR, NOT, comparison, + and -, * and /, unary
    /// sign, parentheses, then single terms. Parse does not reset the position, so one instance
    /// serves a single Parse call.
    /// </summary>
    internal class TLinqFilterParser<T>
	{
		private readonly string input;
		/// <summary>
		/// Character position in input, not a line number; every reader method moves it forward.
		/// </summary>
		private int line;
		/// <summary>
		/// The single token of lookahead; null once the input is exhausted.
		/// </summary>
		private string currentToken;
		private readonly TLinqFieldDefinitions<T> fields;
		/// <summary>
		/// Lambda parameter for the record, created in Parse before any term is built; column terms
		/// read their properties from it.
		/// </summary>
		private ParameterExpression parameter;
		private readonly string tableName;

        /// <summary>
        /// AND and OR share one precedence level and group left to right, so "a OR b AND c" is
        /// parsed as (a OR b) AND c.
        /// </summary>
        private static readonly TFilterOperator[] LogicalOperators = new TFilterOperator[]
		{
			new TFilterOperator("AND", Expression.AndAlso),
			new TFilterOperator("OR", Expression.OrElse)
		};
		/// <summary>
		/// Two-character operators arrive as one token because NextToken merges &lt;=, &gt;= and
		/// &lt;&gt;, so "&lt;" never matches the start of "&lt;=" here.
		/// </summary>
		private static readonly TFilterOperator[] ComparisonOperators = new TFilterOperator[]
		{
			new TFilterOperator("<", Expression.LessThan),
			new TFilterOperator("<=", Expression.LessThanOrEqual),
			new TFilterOperator(">", Expression.GreaterThan),
			new TFilterOperator(">=", Expression.GreaterThanOrEqual),
			new TFilterOperator("<>", Expression.NotEqual),
			new TFilterOperator("=", Expression.Equal)
		};

		private static readonly TFilterOperator[] AdditiveOperators = new TFilterOperator[]
		{
			new TFilterOperator("+", Expression.Add),
			new TFilterOperator("-", Expression.Subtract)
		};

		private static readonly TFilterOperator[] MultiplicativeOperators = new TFilterOperator[]
		{
			new TFilterOperator("*", Expression.Multiply),
			new TFilterOperator("/", Expression.Divide),
		};

		#region Constructor
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public TLinqFilterParser(string input, TLinqFieldDefinitions<T> fields, string tableName)
		{
			this.input = input;
			line = 0;
			this.fields = fields;
			this.tableName = tableName;
		}
        #endregion

        #region Tools
        /// <summary>
        /// Skips whitespace, then reads either a run of identifier characters or one other
        /// character. Since '.' counts as an identifier character, "1.5" and dotted names come out
        /// as single tokens.
        /// </summary>
        private void NextToken()
		{
			while (!IsEnd() && char.IsWhiteSpace(input[line])) line++;
			if (IsEnd())
			{
				currentToken = null;
				return;
			}

			StringBuilder sb = new StringBuilder();
			sb.Append(input[line]);
			if (IsIdChar(input[line]))
			{
				for (line++; !IsEnd() && IsIdChar(input[line]); line++)
				{
					sb.Append(input[line]);
				}
			}
			else line++; //Not an id, move current char.

			string tag = sb.ToString();

			char vn = PeekChar();
			// For "a<=b" the first pass yields "<", the peek sees '=', and the token becomes "<="
			// with the position moved past it.
			if (tag == "<" && (vn == '=' || vn == '>') || tag == ">" && vn == '=') //Check for <=, >=, <>.
			{
				tag += vn;
				line++;
			}

			currentToken = tag;
		}

		private static bool IsIdChar(char c)
		{
			// Letters, digits, underscore and dot build names and numbers; quotes, brackets and
			// operators end them.
			if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
			return false;
		}

		private bool IsEnd()
		{
			return line >= input.Length;
		}

		private void Advance()
		{
			if (!IsEnd()) line++;
		}

		private char PeekChar()
		{
			// Returns '\0' at the end so the callers' terminator checks fail there without reading
			// past the input.
			if (IsEnd()) return '\0';
			return input[line];
		}

		/// <summary>
		/// Gets an Expression from a filter.
		/// </summary>
		/// <returns>A function that applies the filter to a query.</returns>
		public Func<IQueryable<T>, IQueryable<T>> Parse()
		{
			// The parameter must exist before parsing, because column terms are built against it.
			parameter = Expression.Parameter(typeof(T), "x");

			// Loads the first token; every parse method expects currentToken to hold the token it
			// is about to consume.
			NextToken();

			TFilterExpression result = ParseExpression();
			// A leftover token means the expression ended early, such as a stray ')' or two
			// operands without an operator.
			if (currentToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, currentToken, input);
			if (!IsEnd()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, input, "");

			// Expression.Lambda requires the body to be bool, so a filter like "1 + 2" is rejected
			// here.
			Expression<Func<T, bool>> Local_filter = Expression.Lambda<Func<T, bool>>(result.Expr, parameter);

			// Nothing runs until the returned function is applied; it then adds a Where over the
			// expression tree to the given query.
			return q => q.Where(Local_filter);
		}
		#endregion Tools

		#region Parser
		private TFilterExpression ParseExpression()
		{
			return ParseLogical();
		}

		/// <summary>
		/// Parses one operand with f, then, while the current token names an operator of this
		/// level, consumes it, parses another operand and folds both into a left-deep node. With
		/// repeat false only one pass over the operator list is made, so comparisons do not chain
		/// the way arithmetic does.
		/// </summary>
		private TFilterExpression ParseBinary(Func<TFilterExpression> f, TFilterOperator[] operators, bool repeat)
		{
			TFilterExpression result = f();
			// End of input right after the operand returns it unchanged.
			if (currentToken == null) return result;

			bool Found;
			do
			{
				Found = false;
				foreach (TFilterOperator s in operators)
				{
					if (string.Equals(currentToken, s.Name, StringComparison.OrdinalIgnoreCase))
					{
						NextToken();
						TFilterExpression right = f();
						// Operands of different types get a shared type first, since the
						// Expression binary factories need matching operand types.
						if (result.Expr.Type != right.Expr.Type)
						{
							UnifyTypes(ref result, ref right);
						}
						result = new TFilterExpression(s.Build(result.Expr, right.Expr));
						Found = true;
					}
				}
			} while (Found && repeat);
			return result;
		}

		private static void UnifyTypes(ref TFilterExpression left, ref TFilterExpression right)
		{
			// The side with the lower rank decides the type and the other side is converted to it:
			// for int (30) against double (0), the int side becomes double. Equal ranks keep the
			// left type.
			int leftRank = TypeRank(left.Expr.Type);
			int rightRank = TypeRank(right.Expr.Type);

			if (leftRank <= rightRank)
				right.Expr = Expression.Convert(right.Expr, left.Expr.Type);
			else
				left.Expr = Expression.Convert(left.Expr, right.Expr.Type);
		}

		private static int TypeRank(Type type)
		{
			if (type == typeof(double)) return 0;
			if (type == typeof(string)) return 5;

			if (type == typeof(long)) return 10;
			if (type == typeof(ulong)) return 20;

			if (type == typeof(int)) return 30;
			if (type == typeof(uint)) return 40;

			if (type == typeof(short)) return 50;
			if (type == typeof(ushort)) return 60;

			if (type == typeof(sbyte)) return 70;
			if (type == typeof(byte)) return 80;

			if (type == typeof(DateTime)) return 90;

			// Unlisted types rank -1, below double, so the other operand is converted to that
			// type.
			return -1;
		}

		private TFilterExpression ParseLogical()
		{
			return ParseBinary(ParseNot, LogicalOperators, true);
		}

		private TFilterExpression ParseNot()
		{
			TFilterExpression result;
			// NOT binds looser than comparisons, so "NOT a = b" negates the whole comparison.
			if (string.Equals(currentToken, "NOT", StringComparison.OrdinalIgnoreCase))
			{
				NextToken();
				result = ParseComparison();
				result.Expr = Expression.Not(result.Expr);
			}
			else result = ParseComparison();
			return result;
		}

		private TFilterExpression ParseComparison()
		{
			return ParseBinary(ParseAdditive, ComparisonOperators, false);
		}

		private TFilterExpression ParseAdditive()
		{
			return ParseBinary(ParseMultiplicative, AdditiveOperators, true);
		}

		private TFilterExpression ParseMultiplicative()
		{
			return ParseBinary(ParseUnary, MultiplicativeOperators, true);
		}

		private TFilterExpression ParseUnary()
		{
			if (currentToken == "+" || currentToken == "-")
			{
				bool isNegative = currentToken == "-";
				// A sign counts as unary only when the next character is not whitespace: "-5"
				// becomes Negate(5), while "- 5" leaves "-" as the current token for
				// ParseParenthesized. A leading "+" is consumed and has no other effect.
				if (!char.IsWhiteSpace(PeekChar()))
				{
					NextToken();
					TFilterExpression Result = ParseParenthesized();
					if (isNegative) Result.Expr = Expression.Negate(Result.Expr);
					return Result;
				}
			}

			return ParseParenthesized();
		}

		private TFilterExpression ParseClosingParen()
		{
			// The caller has already consumed '('; a full expression must be followed by ')'.
			TFilterExpression result = ParseExpression();
			if (currentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, input);

			NextToken();
			return result;
		}

		private TFilterExpression ParseParenthesized()
		{
			if (currentToken == "(")
			{
				NextToken();
				return ParseClosingParen();
			}

			return ParseTerm();
		}

		private TFilterExpression ParseTerm()
		{
			// Running out of tokens where a value is needed is reported as an unexpected end.
			if (currentToken == null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, input);
			string tag = currentToken;
			// With a quote as the token the position is just past it, so ReadString reads the text
			// up to the closing quote.
			if (tag == "'")
			{
				return new TFilterExpression(Expression.Constant(ReadString('\'')));
			}

			if (tag == "[")
			{
				// Bracketed names are read raw up to ']', so they may contain spaces or operator
				// characters.
				string Value = ReadUntil(']');
				if (!fields.ContainsColumn(Value)) FlxMessages.ThrowException(FlxErr.ErrColumNotFound, Value, tableName);
				return new TFilterExpression(TFieldExpressions<T>.GetNestedPropExpression<object>(fields.GetProperties(Value, tableName), parameter));
			}

			// One token of lookahead classifies the identifier by what follows: '(' for a
			// function, a quote for a typed date literal.
			NextToken();
			if (currentToken == "(")
			{
				if (TryParseFunction(tag, out TFilterExpression result)) return result; //If not a function, continue with the expression as a normal identifier.
			}

			if (currentToken == "'")
			{
				if (TryParseDateLiteral(tag, false, out TFilterExpression result3)) return result3;
			}

			// An opening brace starts the short date form: a kind letter, a quoted value and a
			// closing brace.
			if (tag == "{")
			{
				if (ParseEscapedDate(tag, out TFilterExpression result4)) return result4;
			}

			// ContainsColumn also registers nested paths, which GetProperties below depends on.
			if (fields.ContainsColumn(tag))
			{
				return new TFilterExpression(TFieldExpressions<T>.GetNestedPropExpression<object>(fields.GetProperties(tag, tableName), parameter));
			}

			// Integers are tried from narrow to wide: "42" becomes int, "3000000000" overflows int
			// and becomes long, "1.5" becomes double. The invariant culture keeps '.' as the
			// decimal separator on any machine.
			if (int.TryParse(tag, NumberStyles.Any, CultureInfo.InvariantCulture, out int Integer)) return new TFilterExpression(Expression.Constant(Integer));
			if (long.TryParse(tag, NumberStyles.Any, CultureInfo.InvariantCulture, out long LongValue)) return new TFilterExpression(Expression.Constant(LongValue));
			if (double.TryParse(tag, NumberStyles.Any, CultureInfo.InvariantCulture, out double DoubleValue)) return new TFilterExpression(Expression.Constant(DoubleValue));
			if (bool.TryParse(tag, out bool BoolValue)) return new TFilterExpression(Expression.Constant(BoolValue));

			// null matches ignoring case and yields an untyped null constant.
			if (string.Equals(tag, "null", StringComparison.OrdinalIgnoreCase))
				return new TFilterExpression(Expression.Constant(null));

			FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tag, input);
			return default;
		}

		/// <summary>
		/// Called with '(' as the current token; unknown names return false so the identifier is
		/// tried as a column or literal.
		/// </summary>
		private bool TryParseFunction(string name, out TFilterExpression result)
		{
			switch (name.ToUpperInvariant())
			{
				case "ISNULL":
					NextToken();
					// ISNULL(x) becomes x == null; ParseClosingParen consumes the closing ')'.
					TFilterExpression ss = ParseClosingParen();
					result = new TFilterExpression(Expression.Equal(ss.Expr, Expression.Constant(null)));
					return true;

				case "YEAR":
					result = ParseDatePart("Year");
					return true;

				case "MONTH":
					result = ParseDatePart("Month");
					return true;

				case "DAY":
					result = ParseDatePart("Day");
					return true;

				case "STREQUALS":
					{
						NextToken();
						TFilterExpression first = ParseArgument();
						// Each argument must end with a comma, so the form is STREQUALS(a, b,
						// mode) with the mode word last.
						TFilterExpression second = ParseArgument();

						StringComparison sc = StringComparison.OrdinalIgnoreCase;
						// Only IGNORECASE and SAMECASE are accepted, ignoring case; any other word
						// is reported.
						switch (currentToken.ToUpperInvariant())
						{
							case "IGNORECASE":
								sc = StringComparison.OrdinalIgnoreCase;
								break;
							case "SAMECASE":
								sc = StringComparison.Ordinal;
								break;
							default:
								FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, currentToken, input);
								break;
						}
						NextToken();
						if (currentToken != ")") FlxMessages.ThrowException(FlxErr.ErrMissingParen, input);

						MethodInfo method = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });

						Expression firstIsNull = Expression.Equal(first.Expr, Expression.Constant(null));
						Expression secondIsNull = Expression.Equal(second.Expr, Expression.Constant(null));
						Expression comparisonExpression = Expression.Call(first.Expr, method, second.Expr, Expression.Constant(sc));

						// When the first value is null the result is whether the second is null
						// too; otherwise string.Equals runs with the chosen comparison.
						Expression condition = Expression.Condition(firstIsNull, secondIsNull, comparisonExpression);
						result = new TFilterExpression(condition);

						// Consumes the ')' checked above.
						NextToken();
						return true;
					}

				default:
					result = default;
					return false;
			}
		}

		private TFilterExpression ParseDatePart(string propertyName)
		{
			NextToken();
			TFilterExpression ss = ParseClosingParen();
			MethodInfo getProp = typeof(DateTime).GetProperty(propertyName).GetGetMethod();
			TFilterExpression result;

			// When the argument's type is Nullable<>, a null value yields -1, and a present value
			// is converted to DateTime before the property is read.
			if (IsNullableType(ss.Expr.Type))
			{
				result = new TFilterExpression(Expression.Condition(Expression.Equal(ss.Expr, Expression.Constant(null)),
					Expression.Constant(-1),
					Expression.Call(Expression.Convert(ss.Expr, typeof(DateTime)), getProp)));
			}
			else
				result = new TFilterExpression(Expression.Call(ss.Expr, getProp));

			return result;
		}

		static private bool IsNullableType(Type t)
		{
			return (BsonDateTime.OnHelp(t) && t.GetGenericTypeDefinition().Equals(typeof(Nullable<>)));
		}

		private TFilterExpression ParseArgument()
		{
			TFilterExpression result = ParseExpression();

			// Reports the unexpected token together with the current character position.
			if (currentToken != ",") FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, currentToken, line, input);

			NextToken();
			return result;
		}

		/// <summary>
		/// Copies raw characters up to ch without tokenizing them, then steps past ch and loads the
		/// next token. Reaching the end without ch is reported as a missing bracket.
		/// </summary>
		private string ReadUntil(char ch)
		{
			StringBuilder sb = new StringBuilder();
			while (!IsEnd() && PeekChar() != ch)
			{
				sb.Append(PeekChar());
				Advance();
			}

			if (PeekChar() != ch)
			{
				FlxMessages.ThrowException(FlxErr.ErrMissingParen, input);
			}
			Advance();
			NextToken();

			return sb.ToString();

		}

		private bool ParseEscapedDate(string stype, out TFilterExpression result)
		{
			// The brace was consumed in ParseTerm, so currentToken here is the kind letter such as
			// d, t or ts.
			string tag = currentToken;
			NextToken();
			if (!TryParseDateLiteral(tag, true, out result)) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, tag, input);
			if (currentToken != "}") FlxMessages.ThrowException(FlxErr.ErrMissingParen, input);
			NextToken();

			return true;
		}

		private bool TryParseDateLiteral(string prefix, bool shortForm, out TFilterExpression result)
		{
			// The quoted text is read first; if the prefix is not a date kind the position is set
			// back to just after the opening quote and false is returned.
			int oldPos = line;
			string param = ReadString('\'');
			int kind = (shortForm) ? GetShortDateKind(prefix) : GetDateKind(prefix);
			if (kind < 0)
			{
				result = default;
				line = oldPos;
				return false;
			}

			// The kind indexes these formats: 0 for date, 1 for time, 2 for both.
			// NoCurrentDateDefault puts a time-only value on the default date instead of today.
			string[] formats = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
			if (DateTime.TryParseExact(param, formats[kind], CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out DateTime Value))
			{
				result = new TFilterExpression(Expression.Constant(Value));
				return true;
			}

			// A known prefix with text in the wrong format is reported together with the expected
			// pattern.
			FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, param, input, formats[kind]);
			result = default;
			return false;
		}

		private static int GetDateKind(string name)
		{
			// Long prefixes for the quoted form, matched ignoring case; -1 means not a date
			// prefix.
			switch (name.ToUpperInvariant())
			{
				case "DATE":
					return 0;

				case "TIME":
					return 1;

				case "TIMESTAMP":
					return 2;
			}

			return -1;
		}

		private static int GetShortDateKind(string name)
		{
			// Short kind letters used inside braces, matched ignoring case.
			switch (name.ToUpperInvariant())
			{
				case "D":
					return 0;

				case "T":
					return 1;

				case "TS":
					return 2;
			}

			return -1;
		}

		private string ReadString(char endString)
		{
			StringBuilder sb = new StringBuilder();

			// Expects the position just after the opening quote; input that ends before the
			// closing quote is reported as unterminated.
			if (!ReadStringChars(sb, endString)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, input);
			NextToken();

			return sb.ToString();
		}

		private bool ReadStringChars(StringBuilder sb, char endString)
		{
			while (!IsEnd())
			{
				// A doubled terminator stands for one literal character, so 'it''s' yields it's; a
				// single terminator ends the string with the position past it.
				if (PeekChar() == endString)
				{
					Advance();
					if (PeekChar() != endString) return true;
				}
				sb.Append(PeekChar());
				Advance();
			}
			return false;
		}
		#endregion
	}
}
