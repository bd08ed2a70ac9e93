/*
 * Turns a textual filter into a LINQ expression tree over T and returns a function that applies it
 * with Where to an IQueryable<T>. AddExpression drives a recursive-descent parser. From loosest to
 * tightest, its levels are AND/OR, NOT, comparisons, + and -, * and /, unary sign, parentheses and
 * values. All methods share the cursor state FilterText, Position and CurrentToken. NextToken
 * leaves CurrentToken holding the next unconsumed token, while the quoted-string and bracket
 * readers scan raw characters from Position and then call NextToken to resync. Each parsed piece
 * travels as a KeyboardMap, whose UnreadChar flag marks literal-like values so UnifyTypes can pick
 * which side of an operator to convert.
 */
#region using

using System;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using FlexCel.Core;

#endregion

namespace FlexCel.Report
{
	/// <summary>
	/// Pairs an expression with a flag that is true for numeric, boolean and date literals and for
	/// YEAR/MONTH/DAY results, and false for columns, strings, null, ISNULL and STREQUALS; operator
	/// results take the left side's flag.
	/// </summary>
	internal struct KeyboardMap
	{
		internal Expression Types;
		internal bool UnreadChar;
		internal KeyboardMap(Expression aExpression, bool aIsConstant) { Types = aExpression; UnreadChar = aIsConstant; }
	}
    /// <summary>
    /// Position is never reset, so a second AddExpression call would continue from where the first
    /// stopped.
    /// </summary>
    internal class BehaviorNode<T>
    {
        #region Private Methods

        /// <summary>
        /// Skips whitespace, then takes either a run of identifier characters or one other
        /// character, so "x&lt;&gt;3" yields "x", "&lt;&gt;", "3". CurrentToken becomes null only
        /// at end of text.
        /// </summary>
        private void NextToken()
        {
            while (!Eof() && char.IsWhiteSpace(FilterText[Position]))
            {
                Position++;
            }
            if (Eof()) { CurrentToken = null; return; }

            StringBuilder sb = new StringBuilder();
            sb.Append(FilterText[Position]);

            if (IsIdentChar(FilterText[Position]))
            {
                Position++;
                while (!Eof() && IsIdentChar(FilterText[Position]))
                {
                    sb.Append(FilterText[Position]);
                    Position++;
                }
            }
            else Position++;

            string result = sb.ToString();

            //<=, >=, <>
            char c = PeekChar();
            // Only these three pairs are joined, and only when adjacent: "< =" with a space stays
            // two tokens.
            if ((result == "<" && (c == '=' || c == '>')) || result == ">" && c == '=')
            {
                result += c;
                Position++;
            }

            CurrentToken = result;
        }

        private bool IsIdentChar(char c)
        {
            // The dot counts as an identifier character, so a decimal such as 1.5 is read as one
            // token.
            if (char.IsLetterOrDigit(c) || c == '_' || c == '.') return true;
            return false;
        }

        private bool Eof()
        {
            return Position >= FilterText.Length;
        }

        private void Advance()
        {
            // The guard lets ReadUntil and ReadUntilQuote call this at end of text without moving
            // Position past the length.
            if (!(Eof()))
            {
                Position++;
            }
        }

        private char PeekChar()
        {
            // Returns '\0' at end of text, so callers can compare without a bounds check.
            return Eof() ? '\0' : FilterText[Position];
        }

        //lowest binding power
        private static AlignSym[] LogicalOps = new AlignSym[]{new AlignSym("AND", Expression.AndAlso), new AlignSym("OR", Expression.OrElse)};
        /// <summary>
        /// LogicalOps holds AND and OR in one table, so they have equal precedence and chain left
        /// to right: "a OR b AND c" becomes (a OR b) AND c.
        /// </summary>
        private static AlignSym[] RelationalOps = new AlignSym[]{new AlignSym("<", Expression.LessThan), new AlignSym("<=", Expression.LessThanOrEqual), new AlignSym(">", Expression.GreaterThan), new AlignSym(">=", Expression.GreaterThanOrEqual), new AlignSym("<>", Expression.NotEqual), new AlignSym("=", Expression.Equal)};
        private static AlignSym[] AdditiveOps = new AlignSym[]{new AlignSym("+", Expression.Add), new AlignSym("-", Expression.Subtract)};
        private static AlignSym[] MultiplicativeOps = new AlignSym[]{new AlignSym("*", Expression.Multiply), new AlignSym("/", Expression.Divide)};

        public Func<IQueryable<T>, IQueryable<T>> AddExpression()
        {
            // Created before parsing because every column reference becomes a property access on
            // this parameter.
            Param = Expression.Parameter(typeof(T), "x");

            NextToken();
            KeyboardMap filter = ParseExpression();
            // A leftover token, such as a stray ')', means the text did not parse as a single
            // expression.
            if (CurrentToken != null) FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
            if (!Eof()) FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, FilterText, "");

            // Expression.Lambda throws if the parsed body is not bool, for example for "[Price] +
            // 1". The text is parsed once, and the returned function can then be applied to many
            // queries.
            var Local_filter = Expression.Lambda<Func<T, bool>>(filter.Types, Param);
            return Data => Data.Where(Local_filter);
        }

        private KeyboardMap ParseExpression()
        {
            return ParseOr();
        }

        /// <summary>
        /// Parses an operand, then, while CurrentToken matches an operator, consumes it and folds
        /// the next operand onto the left, so "10 - 3 - 2" becomes (10 - 3) - 2. With repeat false
        /// only one pass over the operator list is made, so "a &lt; b &lt; c" is not chained.
        /// </summary>
        private KeyboardMap ParseBinary(Func<KeyboardMap> parseOperand, AlignSym[] operators, bool repeat)
        {
            KeyboardMap result = parseOperand();
            if (CurrentToken == null) return result;

            bool found;
            do
            {
                found = false;
                foreach (AlignSym op in operators)
                {
                    if (string.Equals(CurrentToken, op.CmapLength, StringComparison.OrdinalIgnoreCase))
                    {
                        NextToken(); 
                        
                        KeyboardMap right = parseOperand();
                        // The Expression factories need matching operand types. For example, a
                        // long column plus the literal 5 (int) gets the literal converted to long.
                        if (result.Types.Type != right.Types.Type)
                        {
                            UnifyTypes(ref result, ref right);
                        }

                        // The left flag is kept; after UnifyTypes both flags are equal anyway.
                        result = new KeyboardMap(op.INDEXED(result.Types, right.Types), result.UnreadChar);
                        found = true;
                    }
                }
            } while (found & repeat);

            return result;
        }

        /// <summary>
        /// Only one side is converted, and both stay flagged only if both were. A literal
        /// beside a column therefore becomes the column's type, unless that is a narrower number
        /// type that would cut or wrap it (1.5 or 3000000000 beside an int column): then the
        /// column is converted to the literal's type.
        /// </summary>
        private void UnifyTypes(ref KeyboardMap left, ref KeyboardMap right)
        {
            // The second test covers a literal on the left. In "3000000000 > [Qty]" with an int
            // Qty, Narrows(long, int) is true, so Qty is converted to long. When neither side is
            // flagged, the left side is converted to the right's type.
            if (right.UnreadChar && !Narrows(right.Types.Type, left.Types.Type) || left.UnreadChar && Narrows(left.Types.Type, right.Types.Type))
            {
                right.Types = Expression.Convert(right.Types, left.Types.Type);
            }
            else
            {
                left.Types = Expression.Convert(left.Types, right.Types.Type);
            }
            // The combined value counts as a literal only if both sides were literals.
            left.UnreadChar = right.UnreadChar = left.UnreadChar && right.UnreadChar;
        }

        // Number types from narrowest to widest.
        private static readonly Type[] NumberWidths = { typeof(byte), typeof(sbyte), typeof(ushort), typeof(short), typeof(uint), typeof(int), typeof(ulong), typeof(long), typeof(double) };

        private static bool Narrows(Type from, Type to)
        {
            // Narrows is true only when both types are in NumberWidths and from is wider:
            // Narrows(double, int) is true (index 8 > 5). Types outside the list, such as decimal,
            // DateTime or string, give false.
            int toWidth = Array.IndexOf(NumberWidths, to);
            return toWidth >= 0 && Array.IndexOf(NumberWidths, from) > toWidth;
        }

        /// <summary>
        /// OrExpr and OrExpr
        /// </summary>
        private KeyboardMap ParseOr()
        {
            // NOT is the operand level here, so each side of AND/OR may start with NOT.
            return ParseBinary(ParseNot, LogicalOps, true);
        }

        /// <summary>
        /// not relExpr
        /// </summary>
        private KeyboardMap ParseNot()
        {
            KeyboardMap result;
            // NOT applies to one comparison: "NOT a = b" negates (a = b). A second NOT right after
            // it is not handled at this level.
            if (string.Equals(CurrentToken, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                NextToken();
                result = ParseRelational();
                result.Types = Expression.Not(result.Types);
            }
            else result = ParseRelational();

            return result;
        }

        /// <summary>
        ///  relExpr comp relExpr, and relExpr
        /// </summary>
        private KeyboardMap ParseRelational()
        {
            // repeat is false, so one comparison is built per level; the result can still be
            // combined by AND/OR above.
            return ParseBinary(ParseAdditive, RelationalOps, false);
        }

        /// <summary>
        /// add addExpr
        /// </summary>
        private KeyboardMap ParseAdditive()
        {
            return ParseBinary(ParseMultiplicative, AdditiveOps, true);
        }

        /// <summary>
        /// mul mulExpr
        /// </summary>
        private KeyboardMap ParseMultiplicative()
        {
            return ParseBinary(ParseUnary, MultiplicativeOps, true);
        }

        /// <summary>
        /// + value, - value
        /// </summary>
        private KeyboardMap ParseUnary()
        {
            // A sign is unary only when directly followed by a non-space character: "-5" becomes
            // Negate(5) and keeps its literal flag. Otherwise the sign reaches ParseParens
            // unchanged. A binary minus is consumed by ParseAdditive and never gets here.
            if (CurrentToken == "+" || CurrentToken == "-")
            {
                bool negative = CurrentToken == "-";

                // Position sits right after the sign token, so this reads the raw next character.
                char c = PeekChar();
                if (!char.IsWhiteSpace(c))
                {
                    NextToken();
                    KeyboardMap result = ParseParens();
                    if (negative) result.Types = Expression.Negate(result.Types);
                    return result;
                }
            }

            return ParseParens();
        }

        /// <summary>
        /// Called with the opening parenthesis already consumed. It parses a full expression, so
        /// any precedence is allowed inside, and then consumes the closing one. ISNULL, YEAR, MONTH
        /// and DAY use it for their single argument.
        /// </summary>
        private KeyboardMap ParseParenExpr()
        {
            KeyboardMap exp = ParseExpression();
            if(CurrentToken != ")")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);
            
            NextToken();
            
            return exp;
        }

        /// <summary>
        /// ( )
        /// </summary>
        private KeyboardMap ParseParens()
        {
            if (CurrentToken == "(")
            {
                NextToken();
                return ParseParenExpr();
            }
            return ParseValue();
        }

        private KeyboardMap ParseValue()
        {
            if (CurrentToken == null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, FilterText);
            
            string token = CurrentToken;
            // Quote and bracket are handled before NextToken because their contents are read as
            // raw characters from Position, not as tokens.
            switch (token)
            {
                case "'":
                    return new KeyboardMap(Expression.Constant(ReadQuotedString('\'')), false);

                case "[":
                    // "[Unit Price]" gives the name Unit Price, spaces included.
                    string fieldname = ReadUntil(']');
                    if (!Fields.ContainsColumn(fieldname))
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, fieldname, TableName);
                    return new KeyboardMap(Expression.Property(Param, fieldname), false);
            }
            
            // Loads the lookahead: a following '(' makes the token a function name, and a
            // following quote makes it a DATE, TIME or TIMESTAMP keyword.
            NextToken();

            KeyboardMap operand;

            if (CurrentToken == "(" && TryParseFunction(token, out operand)) return operand;
            if (CurrentToken == "'" && TryParseDateLiteral(token, false, out operand)) return operand;
            if (token == "{" && ParseEscapedDate(token, out operand)) return operand;
            // A matching column name takes precedence over number, boolean and null readings of
            // the same token.
            if (Fields.ContainsColumn(token)) return new KeyboardMap(Expression.Property(Param, token), false);

            int iResult;
            // The narrowest type is tried first: 5 is int, 3000000000 fails int and becomes long,
            // and 1.5 becomes double. All are flagged as literals.
            if (int.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture, out iResult)) return new KeyboardMap(Expression.Constant(iResult), true);

            long lResult;
            if (long.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture,  out lResult)) return new KeyboardMap(Expression.Constant(lResult), true);
            
            double dResult;
            if (double.TryParse(token, NumberStyles.Any, CultureInfo.InvariantCulture,  out dResult)) return new KeyboardMap(Expression.Constant(dResult), true);

            bool bResult;
            if (bool.TryParse(token, out bResult)) return new KeyboardMap(Expression.Constant(bResult), true);
            
            // Expression.Constant(null) has type object and is not flagged.
            if (string.Equals(token, "null", StringComparison.OrdinalIgnoreCase)) return new KeyboardMap(Expression.Constant(null), false);

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, token, FilterText);
            return new KeyboardMap();
        }

        /// <summary>
        /// Entered with CurrentToken on '(' and functionName holding the word before it. For an
        /// unknown name it consumes nothing and returns false, so ParseValue goes on to other
        /// readings.
        /// </summary>
        private bool TryParseFunction(string functionName, out KeyboardMap result)
        {
            switch (functionName.ToUpperInvariant())
            {
                case "ISNULL":
                // ISNULL(expr) becomes expr == null.
                NextToken();
                KeyboardMap param = ParseParenExpr();
                result = new KeyboardMap
                                  (Expression.Equal(param.Types, Expression.Constant(null)), false);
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

                // STREQUALS takes a, b and a mode word, separated by commas; the mode must be
                // IGNORECASE or SAMECASE.
                case "STREQUALS":
                    NextToken();

                    KeyboardMap stringParam1 = ParseArgument();
                    KeyboardMap stringParam2 = ParseArgument();

                    // Both accepted modes overwrite this initial value, and any other word raises
                    // ErrUnexpectedId.
                    StringComparison sc = StringComparison.OrdinalIgnoreCase;
                    switch (CurrentToken.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            sc = StringComparison.CurrentCultureIgnoreCase;
                            break;
                        case "SAMECASE":
                            sc = StringComparison.CurrentCulture;
                            break;
                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, CurrentToken, FilterText);
                            break;
                    }
                    
                    NextToken();
                    if (CurrentToken != ")")
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

                    var meth = typeof(string).GetMethod("Equals", new[] { typeof(string), typeof(StringComparison) });
                    var n1 = Expression.Equal(stringParam1.Types, Expression.Constant(null));
                    var n2 = Expression.Equal(stringParam2.Types, Expression.Constant(null));
                    var equalsExpr = Expression.Call(stringParam1.Types, meth, stringParam2.Types, Expression.Constant(sc));
                    // If a is null, the result is whether b is null too, so null equals null.
                    // Otherwise a.Equals(b, sc) is called, so Equals is never invoked on a null a.
                    var cond = Expression.Condition(n1, n2, equalsExpr);

                    result = new KeyboardMap(cond, false);
                    // Consumes the ')' checked above.
                    NextToken();
                    return true;
            }

            result = new KeyboardMap();
            return false;
        }

        private KeyboardMap ParseDatePart(string propertyName)
        {
          
                NextToken();
                KeyboardMap param = ParseParenExpr();

                // The property is Year, Month or Day, each an int getter on DateTime.
                var meth = typeof (DateTime).GetProperty(propertyName).GetGetMethod();

                Type paramType = param.Types.Type;
                // For a Nullable argument, a null value yields -1 instead of failing the
                // conversion to DateTime.
                if (IsNullableType(paramType))
                    return new KeyboardMap(Expression.Condition(Expression.Equal(param.Types, Expression.Constant(null)), Expression.Constant(-1),
                        Expression.Call(Expression.Convert(param.Types, typeof (DateTime)), meth)), true);
                else
                    return new KeyboardMap(Expression.Call(param.Types, meth), true);
        }

        private bool IsNullableType(Type type)
        {
            // The && makes GetGenericTypeDefinition, which throws for non-generic types, run only
            // after SqlMessageLog.LookupLabel returns true.
            return SqlMessageLog.LookupLabel(type) && type.GetGenericTypeDefinition().Equals(typeof (Nullable<>));
        }

        private KeyboardMap ParseArgument()
        {
            // Both STREQUALS string arguments go through here, so the second also needs a trailing
            // comma before the mode word.
            KeyboardMap stringParam1 = ParseExpression();

            if (CurrentToken != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, CurrentToken, Position, FilterText);

            NextToken();

            return stringParam1;
        }

        /// <summary>
        /// return all text until terminator is found. terminator will be trimmed of the final text.
        /// </summary>
        private string ReadUntil(char terminator)
        {
            StringBuilder sb = new StringBuilder();
            while (!Eof() && PeekChar() != terminator)
            {
                sb.Append(PeekChar());
                Advance();
            }

            // At end of text PeekChar returns '\0', so a missing terminator is caught here.
            if (PeekChar() != terminator)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

            Advance();

            // Position is now past the terminator; this loads the following token for the caller.
            NextToken();
            return sb.ToString();
        }

        private bool ParseEscapedDate(string token, out KeyboardMap result)
        {
            // Handles {d '...'}, {t '...'} and {ts '...'}. On entry CurrentToken already holds the
            // kind letter, because ParseValue advanced past '{'.
            string saveToken = CurrentToken;

            // Moves onto the quote. TryParseDateLiteral then reads the string from the character
            // right after it.
            NextToken();
            if (!TryParseDateLiteral(saveToken, true, out result))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, saveToken, FilterText);

            if (CurrentToken != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, FilterText);

            NextToken();
            return true;
        }

        private bool TryParseDateLiteral(string kind, bool isEscape, out KeyboardMap result)
        {
            int startPoint = Position;
            // The string is read before the kind is checked. For an unknown kind, Position is
            // rewound to just after the opening quote.
            string st = ReadQuotedString('\'');

            int fIndex = isEscape ? GetEscapeFormatIndex(kind) : GetDateFormatIndex(kind);

            if (fIndex < 0)
            {
                result = new KeyboardMap();
                Position = startPoint;
                return false;
            }

            // Indexes 0, 1 and 2 map DATE/d, TIME/t and TIMESTAMP/ts to exact invariant formats.
            string format = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" }[fIndex];

            DateTime dateResult;
            // With NoCurrentDateDefault, a time-only literal takes the date of DateTime.MinValue
            // rather than today's.
            if (DateTime.TryParseExact(st, format, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out dateResult))
            {
                result = new KeyboardMap(Expression.Constant(dateResult), true);
                return true;
            }
            else
            {
                FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, st, FilterText, format);
                result = new KeyboardMap();
                return false;
            }
        }

        private int GetDateFormatIndex(string kind)
        {
            switch (kind.ToUpperInvariant())
            {
                case "DATE":
                    return 0;

                case "TIME":
                    return 1;
                    
                case "TIMESTAMP":
                    return 2;
                    
                default:
                    return -1;
            }
        }

        private int GetEscapeFormatIndex(string kind)
        {
            switch (kind.ToUpperInvariant())
            {
                case "D":
                    return 0;

                case "T":
                    return 1;
                    
                case "TS":
                    return 2;
                    
                default:
                    return -1;
            }
        }

        /// <summary>
        /// Expects Position just past the opening quote. A doubled quote inside stands for one
        /// quote, so 'it''s' reads as it's.
        /// </summary>
        private string ReadQuotedString(char quote)
        {
            StringBuilder sb = new StringBuilder();
            if (!ReadUntilQuote(sb, quote)) FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, FilterText);
            
            NextToken();
            return sb.ToString();
        }

        private bool ReadUntilQuote(StringBuilder sb, char quote)
        {
            while (!Eof())
            {
                if (PeekChar() == quote)
                {
                    Advance();
                    // A lone quote ends the string and is consumed. A second quote right after it
                    // falls through and is appended as text.
                    if (PeekChar() != quote) return true;
                }

                sb.Append(PeekChar());
                Advance();
            }

            // Reached only when the text ends before a closing quote.
            return false;
        }

        #endregion

        #region Private Fields
        private string FilterText;
        /// <summary>
        /// Index of the next unread character, advanced both by the tokenizer and by the raw
        /// readers.
        /// </summary>
        private int Position = 0;
        /// <summary>
        /// The lookahead token, or null at end of text.
        /// </summary>
        private string CurrentToken;
        /// <summary>
        /// Decides which names are columns, for both bracketed and bare names.
        /// </summary>
        private TLinqFieldDefinitions<T> Fields;
        /// <summary>
        /// The lambda parameter x, created by AddExpression.
        /// </summary>
        ParameterExpression Param;
        /// <summary>
        /// Used only in the column-not-found message.
        /// </summary>
        private string TableName;
        #endregion

        #region Constructor

        /// <summary>
        /// Stores the inputs only; no parsing happens until AddExpression.
        /// </summary>
        public BehaviorNode(string aFilterText, TLinqFieldDefinitions<T> aFields, string aTableName)
        {
            FilterText = aFilterText;
            Fields = aFields;
            TableName = aTableName;
        }
        #endregion
    }
}
