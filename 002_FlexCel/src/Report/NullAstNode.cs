/*
 * Turns a textual filter such as [Amount] > 10 AND NOT ISNULL(Name) into a LINQ expression
 * predicate over T, and returns a function that applies it with Where. A hand-written tokenizer,
 * GetBlobRequest, keeps the current token in FirstPrepareId and the scan index in RefFinder. Each
 * parse method expects the current token to be the first one it consumes, and leaves the token
 * after its construct current. Precedence comes from nesting FindPreferred calls with operator
 * tables: AND/OR (lowest), then NOT, comparisons, + and -, * and /, unary signs, and finally
 * parentheses, literals, columns and functions. EndOfLine3 does not reset RefFinder, so a second
 * call starts at the end of the text.
 */
using System;
using System.Data;
using FlexCel.Core;
using System.Text;
using System.Linq;
using System.Linq.Expressions;

namespace FlexCel.Report
{
    /// <summary>
    /// T is the element type of the queried sequence, and the lambda parameter x created in
    /// EndOfLine3 has this type.
    /// </summary>
    internal class NullAstNode<T>{ //Class implements a recursive descent parser.

        /// <summary>
        /// AND and OR share one precedence level and combine left to right, so a OR b AND c parses
        /// as (a OR b) AND c. After building a OR b, the repeating scan in FindPreferred matches
        /// AND on its next pass.
        /// </summary>
        private static readonly NumberState[] Collapsed = new NumberState[] 
        { new NumberState("AND", Expression.AndAlso),
          new NumberState("OR", Expression.OrElse)
        };

        /// <summary>
        /// Comparison operators. The tokenizer has already merged &lt;=, &lt;&gt; and &gt;= into
        /// single tokens, so each string here is matched whole against FirstPrepareId.
        /// </summary>
        private static readonly NumberState[] VimRaw = new NumberState[] 
        { new NumberState("<", Expression.LessThan),
          new NumberState("<=", Expression.LessThanOrEqual),
          new NumberState(">", Expression.GreaterThan),
          new NumberState(">=", Expression.GreaterThanOrEqual),
          new NumberState("<>", Expression.NotEqual),
          new NumberState("=", Expression.Equal)
        };

        /// <summary>
        /// + and - bind tighter than comparisons and looser than * and /, because OnInlineType
        /// parses its operands through ContainsValue.
        /// </summary>
        private static readonly NumberState[] FnDo14 = new NumberState[] 
        { new NumberState("+", Expression.Add),
          new NumberState("-", Expression.Subtract)
        };

        /// <summary>
        /// Multiplication and division form the tightest binary level; their operands come from
        /// CompareBinding, which handles unary signs.
        /// </summary>
        private static readonly NumberState[] USHORT = new NumberState[] 
        { new NumberState("*", Expression.Multiply),
          new NumberState("/", Expression.Divide)
        };

        /// <summary>
        /// The filter text being parsed, which is also passed to the error reports.
        /// </summary>
        private readonly string TheHttpMethod;
        /// <summary>
        /// Index of the next unread character in TheHttpMethod. It only moves forward, except where
        /// AddBehavior puts it back.
        /// </summary>
        private int RefFinder;
        /// <summary>
        /// The current token, or null once the text is exhausted; the parse methods test it to
        /// decide which construct follows.
        /// </summary>
        private string FirstPrepareId;
        /// <summary>
        /// Column definitions, used to check names and to build property-access expressions on the
        /// lambda parameter.
        /// </summary>
        private readonly TLinqFieldDefinitions<T> EnvVar1Key;
        /// <summary>
        /// The lambda parameter, created in EndOfLine3 before parsing so that column references can
        /// bind to it.
        /// </summary>
        private ParameterExpression TokenCache;
        /// <summary>
        /// Passed together with column names to GetProperties and to the column-not-found error.
        /// </summary>
        private readonly string Profile;
        public NullAstNode(string TheGuid1, TLinqFieldDefinitions<T> ReplaceBanner, string RawDocuments)
        {
            TheHttpMethod = TheGuid1;
            RefFinder = 0;
            EnvVar1Key = ReplaceBanner;
            Profile = RawDocuments;
        }

        /// <summary>
        /// Reads the next token into FirstPrepareId. Whitespace is skipped, then either a run of
        /// identifier characters (letters, digits, '_' and '.') or one other character is taken.
        /// Numbers such as 1.5 and dotted names therefore arrive as one token. At the end of the
        /// text the token becomes null.
        /// </summary>
        private void GetBlobRequest()
        {
            while(!GetFieldProps() && Char.IsWhiteSpace(TheHttpMethod[RefFinder]))
                RefFinder++;

            if (GetFieldProps())
                FirstPrepareId = null;
            else
            {
                StringBuilder s = new StringBuilder();
                s.Append(TheHttpMethod[RefFinder]);
                if (HashAssemblies(TheHttpMethod[RefFinder]))
                {
                    RefFinder++;
                    while(!GetFieldProps() && HashAssemblies(TheHttpMethod[RefFinder]))
                    {
                        s.Append(TheHttpMethod[RefFinder]);
                        RefFinder++;
                    }
                }
                else
                    RefFinder++;

                string sv = s.ToString();

                // Two-character operators are built from a one-character token and the next raw
                // character; for "a<>b", the token "<" sees '>' and becomes "<>". DoInsert returns
                // '\0' at the end of the text, which matches none of these.
                char newC = DoInsert();
                if (sv == "<" && (newC == '=' || newC == '>') || sv == ">" && newC == '=')
                {
                    sv += newC;
                    RefFinder++;
                }

                FirstPrepareId = sv;
            }
        }

        /// <summary>
        /// Characters that continue an identifier token; any other character forms a
        /// single-character token.
        /// </summary>
        private bool HashAssemblies(char ToolTip)
        {
            if (Char.IsLetterOrDigit(ToolTip) || ToolTip == '_' || ToolTip == '.')
                return true;

            return false;
        }

        private bool GetFieldProps()
        {
            return RefFinder >= TheHttpMethod.Length;
        }

        private void SetContentType()
        {
            if (!GetFieldProps())
                RefFinder++;
        }


        /// <summary>
        /// Peeks at the character at RefFinder without consuming it. It returns '\0' past the end,
        /// so callers need no separate bounds check.
        /// </summary>
        private char DoInsert()
        {
            if (GetFieldProps())
                return '\0';

            return TheHttpMethod[RefFinder];
        }
        /// <summary>
        /// Primes the first token, parses the whole expression and requires that nothing remains,
        /// then wraps the result as a Func&lt;T, bool&gt; lambda. Because filter is an expression
        /// tree, Queryable.Where receives the tree rather than a compiled delegate. The parsed body
        /// must have type bool, or Expression.Lambda rejects it.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> EndOfLine3()
        {
            TokenCache = Expression.Parameter(typeof(T), "x");
            GetBlobRequest();
            var column = VisitField();
            // A leftover token means more text followed a complete expression; for example, "a = b
            // c" stops with c still current.
            if (FirstPrepareId != null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, FirstPrepareId, TheHttpMethod);

            if (!GetFieldProps())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, TheHttpMethod, "");

            var filter = Expression.Lambda<Func<T, bool>>(column.FOREACH, TokenCache);
            return x => x.Where(filter);
        }

        private ContentTypes VisitField()
        {
            return AutoFormatter();
        }

        /// <summary>
        /// Shared engine for each binary level. It parses a left operand with Attendance; then,
        /// while the current token matches an operator in WideSpaceWidth, it consumes the operator,
        /// parses a right operand with the same function and folds the two with the operator's
        /// factory. Chains are therefore left-associative: a - b - c is (a - b) - c. With
        /// QnAServices false the table is scanned once; with true the scan repeats as long as the
        /// previous pass matched something.
        /// </summary>
        private ContentTypes FindPreferred(Func<ContentTypes> Attendance, NumberState[] WideSpaceWidth, bool QnAServices)
        {
            ContentTypes Temp1 = Attendance();

            if (FirstPrepareId == null)
                return Temp1;

            bool modified;

            do
            {
                modified = false;

                foreach(NumberState os in WideSpaceWidth)
                {
                    if (String.Equals(FirstPrepareId, os.GossipTimeout, StringComparison.OrdinalIgnoreCase))
                    {
                        GetBlobRequest();
                        var Temp2 = Attendance();
                        // Operands of different CLR types are converted to a common type first,
                        // since Expression factories such as Add or Equal need matching operand
                        // types.
                        if (Temp1.FOREACH.Type != Temp2.FOREACH.Type)
                            WriteDelete(ref Temp1, ref Temp2);

                        Temp1 = new ContentTypes(os.Machine(Temp1.FOREACH, Temp2.FOREACH));
                        modified = true;
                    }
                }
            } while (modified & QnAServices);

            return Temp1;
        }

        /// <summary>
        /// Converts the operand whose type has the larger Forward4 rank to the other operand's
        /// type, and converts the right operand on a tie. For example, int (30) + double (0)
        /// converts the int side to double, and long (10) compared with int (30) converts the int
        /// side to long.
        /// </summary>
        private void WriteDelete(ref ContentTypes OperationType, ref ContentTypes RParToken)
        {
            int prior1 = Forward4(OperationType.FOREACH.Type);
            int prior2 = Forward4(RParToken.FOREACH.Type);

            if (prior1 <= prior2)
                RParToken.FOREACH = Expression.Convert(RParToken.FOREACH, OperationType.FOREACH.Type);
            else
                OperationType.FOREACH = Expression.Convert(OperationType.FOREACH, RParToken.FOREACH.Type);
        }

        /// <summary>
        /// Rank used to pick the conversion target, where lower numbers win: double beats every
        /// integer type, and string sits between double and the integers. Types not listed get -1
        /// and so win over every listed type.
        /// </summary>
        private int Forward4(Type AddComments)
        {
            if (AddComments == typeof(double))
                return 0;

            if (AddComments == typeof(string))
                return 5;

            if (AddComments == typeof(long))
                return 10;

            if (AddComments == typeof(UInt64))
                return 20;

            if (AddComments == typeof(int))
                return 30;

            if (AddComments == typeof(UInt32))
                return 40;

            if (AddComments == typeof(short))
                return 50;

            if (AddComments == typeof(UInt16))
                return 60;

            if (AddComments == typeof(SByte))
                return 70;

            if (AddComments == typeof(Byte))
                return 80;

            if (AddComments == typeof(DateTime))
                return 90;

            return -1;
        }

        private ContentTypes AutoFormatter()
        {
            return FindPreferred(this.SplitFullName, Collapsed, true);
        }

        /// <summary>
        /// NOT applies to a whole comparison because its operand comes from RenameProject, so NOT a
        /// = b becomes Not(a = b).
        /// </summary>
        private ContentTypes SplitFullName()
        {
            ContentTypes windowToLines;
            if (string.Equals(FirstPrepareId, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                GetBlobRequest();
                windowToLines = RenameProject();
                windowToLines.FOREACH = Expression.Not(windowToLines.FOREACH);
            }
            else
                windowToLines = RenameProject();

            return windowToLines;
        }


        /// <summary>
        /// Comparison level; with QnAServices false, the comparison table is scanned a single time.
        /// </summary>
        private ContentTypes RenameProject()
        {
            return FindPreferred(this.OnInlineType, VimRaw, false);
        }

        private ContentTypes OnInlineType()
        {
            return FindPreferred(this.ContainsValue, FnDo14, true);
        }

        private ContentTypes ContainsValue()
        {
            return FindPreferred(this.CompareBinding, USHORT, true);
        }

        /// <summary>
        /// A leading + or - counts as a sign only when the next raw character is not whitespace. So
        /// -5 and -[Qty] are negated, while "- 5" is left for ApplyAttribute. A + sign parses the
        /// operand without changing it.
        /// </summary>
        private ContentTypes CompareBinding()
        {
            if (FirstPrepareId == "+" || FirstPrepareId == "-")
            {
                bool isMinus = FirstPrepareId == "-";

                if (!Char.IsWhiteSpace(DoInsert()))
                {
                    GetBlobRequest();
                    ContentTypes ret = ApplyAttribute();
                    if (isMinus)
                        ret.FOREACH = Expression.Negate(ret.FOREACH);

                    return ret;
                }
            }
            return ApplyAttribute();
        }
        /// <summary>
        /// Parses a full expression inside parentheses. The caller has already consumed the opening
        /// (, and this method requires and consumes the closing ).
        /// </summary>
        private ContentTypes GetLines2()
        {
            var line = VisitField();
            if (FirstPrepareId != ")")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, TheHttpMethod);

            GetBlobRequest();
            return line;
        }

        /// <summary>
        /// A ( here starts a sub-expression, which restarts parsing at the lowest precedence level
        /// through VisitField.
        /// </summary>
        private ContentTypes ApplyAttribute()
        {
            if (FirstPrepareId == "(")
            {
                GetBlobRequest();
                return GetLines2();
            }

            return Unprotect();
        }


        /// <summary>
        /// Parses a primary value. A quote starts a string literal, and [ starts a bracketed column
        /// name. Any other token is an identifier, and the token after it decides its meaning: (
        /// makes it a function call, and a quote makes it a DATE, TIME or TIMESTAMP literal. An
        /// identifier of { starts an escaped date literal.
        /// </summary>
        private ContentTypes Unprotect()
        {
            if (FirstPrepareId == null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, TheHttpMethod);

            switch (FirstPrepareId)
            {
                // The tokenizer has already stepped past the opening quote, so ReadNonFlushed
                // starts on the literal's first character.
                case "'":
                    return new ContentTypes(Expression.Constant(ReadNonFlushed('\'')));

                case "[":
                    // UpsertData reads raw characters up to ], so [Order Date] keeps its space;
                    // the name must exist among the column definitions.
                    string colName = UpsertData(']');
                    if (!EnvVar1Key.ContainsColumn(colName))
                        FlxMessages.ThrowException(FlxErr.ErrColumNotFound, colName, Profile);

                    return new ContentTypes(TFieldExpressions<T>.GetNestedPropExpression<object>(EnvVar1Key.GetProperties(colName, Profile), TokenCache));
            }

            string id = FirstPrepareId;

            // Consumes the identifier so that the following token can be inspected for (, a quote
            // or a date keyword.
            GetBlobRequest();

            ContentTypes ret;

            if (FirstPrepareId == "(" && MaskChanged(id, out ret))
                return ret;

            if (FirstPrepareId == "'" && AddBehavior(id, false, out ret))
                return ret;

            if (id == "{" && AddSemantic(id, out ret))
                return ret;


            // Column names are tried before numeric, boolean and null literals, so a column whose
            // name parses as a number is read as that column.
            if (EnvVar1Key.ContainsColumn(id))
                return new ContentTypes(TFieldExpressions<T>.GetNestedPropExpression<object>(EnvVar1Key.GetProperties(id, Profile), TokenCache));

            int intVal;
            // Numbers try int, then long, then double: 42 becomes an int constant, 3000000000
            // overflows int and becomes a long, and 1.5 becomes a double. Parsing uses the
            // invariant culture, so the decimal separator is a period.
            if (Int32.TryParse(id, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out intVal))
                return new ContentTypes(Expression.Constant(intVal));

            long longVal;
            if (Int64.TryParse(id, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out longVal))
                return new ContentTypes(Expression.Constant(longVal));

            Double dblVal;
            if (Double.TryParse(id, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dblVal))
                return new ContentTypes(Expression.Constant(dblVal));

            Boolean boolVal;
            // Boolean.TryParse accepts true and false in any letter case.
            if (Boolean.TryParse(id, out boolVal))
                return new ContentTypes(Expression.Constant(boolVal));

            // null yields a constant of type object.
            if (string.Equals(id, "null", StringComparison.OrdinalIgnoreCase))
                return new ContentTypes(Expression.Constant(null));

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, id, TheHttpMethod);
            return new ContentTypes();
        }

        /// <summary>
        /// Handles a function call named Behavior; on entry the current token is the opening (. For
        /// unknown names it returns false with an empty result, and Unprotect goes on to try the
        /// identifier as a column or literal.
        /// </summary>
        private bool MaskChanged(string Behavior, out ContentTypes IgnoreProxy)
        {
            switch (Behavior.ToUpperInvariant())
            {
                case "ISNULL":
                    GetBlobRequest();
                    var date = GetLines2();
                    // ISNULL(expr) becomes expr == null.
                    IgnoreProxy = new ContentTypes(Expression.Equal(date.FOREACH, Expression.Constant(null)));
                    return true;

                case "YEAR":
                    IgnoreProxy = BindSelect("Year");
                    return true;

                case "MONTH":
                    IgnoreProxy = BindSelect("Month");
                    return true;

                case "DAY":
                    IgnoreProxy = BindSelect("Day");
                    return true;

                // STREQUALS(a, b, IGNORECASE|SAMECASE). NotifyHit parses each of the first two
                // arguments and consumes its comma, leaving the mode word as the current token.
                case "STREQUALS":
                    GetBlobRequest();
                    var param1 = NotifyHit();
                    var param2 = NotifyHit();
                    StringComparison sc = StringComparison.OrdinalIgnoreCase;
                    switch (FirstPrepareId.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            sc = StringComparison.OrdinalIgnoreCase;
                            break;

                        case "SAMECASE":
                            sc = StringComparison.Ordinal;
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, FirstPrepareId, TheHttpMethod);
                            break;
                    }

                    GetBlobRequest();
                    if (FirstPrepareId != ")")
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, TheHttpMethod);

                    var strEqualsMethod = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });

                    var exp1IsNull = Expression.Equal(param1.FOREACH, Expression.Constant(null));
                    var exp2IsNull = Expression.Equal(param2.FOREACH, Expression.Constant(null));
                    var exprEq = Expression.Call(param1.FOREACH, strEqualsMethod, param2.FOREACH, Expression.Constant(sc));
                    // The result is: if a is null, then (b is null), else a.Equals(b, mode). So
                    // two nulls compare equal, and Equals is never called on a null.
                    var notNull = Expression.Condition(exp1IsNull, exp2IsNull, exprEq);

                    IgnoreProxy = new ContentTypes(notNull);

                    // Steps past the closing ) so the caller sees the token after the call.
                    GetBlobRequest();
                    return true;

                default:
                    IgnoreProxy = new ContentTypes();
                    return false;
            }
        }

        /// <summary>
        /// Builds YEAR, MONTH or DAY by parsing the parenthesized argument and calling the DateTime
        /// property named SpeechKey on it. A Nullable argument is null-checked and converted to
        /// DateTime first, giving -1 for null; any other argument type is called directly.
        /// </summary>
        private ContentTypes BindSelect(string SpeechKey)
        {
            GetBlobRequest();
            ContentTypes ret;

            var date = GetLines2();
            var prop = typeof(DateTime).GetProperty(SpeechKey).GetGetMethod();
            var type = date.FOREACH.Type;

            if (EvaluateImage(type))
                ret = new ContentTypes(Expression.Condition(Expression.Equal(date.FOREACH, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(date.FOREACH, typeof(DateTime)), prop)));
            else
                ret = new ContentTypes(Expression.Call(date.FOREACH, prop));

            return ret;
        }

        /// <summary>
        /// True when ActionEndpoint.GetArguments returns true for the type and the type's generic
        /// definition is Nullable&lt;&gt;.
        /// </summary>
        private bool EvaluateImage(Type HasVariables)
        {
            return ActionEndpoint.GetArguments(HasVariables) && HasVariables.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Parses one function argument that must be followed by a comma, then consumes the comma.
        /// </summary>
        private ContentTypes NotifyHit()
        {
            var expr1 = VisitField();
            if (FirstPrepareId != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, FirstPrepareId, RefFinder, TheHttpMethod);

            GetBlobRequest();
            return expr1;
        }

        /// <summary>
        /// Collects raw characters up to Producttitle without tokenizing them, and reports a
        /// missing terminator. It then skips the terminator and reads the next token.
        /// </summary>
        private string UpsertData(char Producttitle)
        {
            StringBuilder ret = new StringBuilder();
            while (!GetFieldProps() && DoInsert() != Producttitle)
            {
                ret.Append(DoInsert());
                SetContentType();
            }

            if (DoInsert() != Producttitle)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, TheHttpMethod);

            SetContentType();

            GetBlobRequest();
            return ret.ToString();
        }

        /// <summary>
        /// Handles an escaped date literal: {d '...'}, {t '...'} or {ts '...'}. On entry the
        /// current token is the d, t or ts keyword; after the quoted value, the closing } is
        /// required and consumed.
        /// </summary>
        private bool AddSemantic(string SelectionLayer, out ContentTypes ParentProperty)
        {
            string dataKind = FirstPrepareId;
            GetBlobRequest();

            if (!AddBehavior(dataKind, true, out ParentProperty))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, dataKind, TheHttpMethod);

            if (FirstPrepareId != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, TheHttpMethod);

            GetBlobRequest();
            return true;
        }

        /// <summary>
        /// Reads a quoted literal and parses it with the format chosen by its keyword: the short
        /// d/t/ts forms when LockOnInsert is true, and DATE/TIME/TIMESTAMP otherwise. For an
        /// unknown keyword, RefFinder is put back to where the literal began and false is returned.
        /// A known keyword whose text doesn't match the format is reported as an invalid date.
        /// </summary>
        private bool AddBehavior(string RoutePrefixUrl, bool LockOnInsert, out ContentTypes TimesTriggered)
        {
            int savedIndex = RefFinder;
            string dtString = ReadNonFlushed('\'');

            int formatIndex = LockOnInsert ? AtomDollar2(RoutePrefixUrl) : SetOffset(RoutePrefixUrl);

            if (formatIndex < 0)
            {
                TimesTriggered = new ContentTypes();
                RefFinder = savedIndex;
                return false;
            }

            // Indexes 0, 1 and 2 select date only, time only, and date with time; for example,
            // TIME maps to 1 and so to HH:mm:ss.
            string dtFormat = ("yyyy-MM-dd|HH:mm:ss|yyyy-MM-dd HH:mm:ss").Split('|')[formatIndex];
            DateTime dt;
            // NoCurrentDateDefault makes a time-only value fall on the minimum date instead of
            // today's date.
            if (DateTime.TryParseExact(dtString, dtFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.NoCurrentDateDefault, out dt))
            {
                TimesTriggered = new ContentTypes(Expression.Constant(dt));
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, dtString, TheHttpMethod, dtFormat);
            TimesTriggered = new ContentTypes();
            return false;
        }

        private int SetOffset(string IsEventBus)
        {
            switch (IsEventBus.ToUpperInvariant())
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

        private int AtomDollar2(string ContainerType)
        {
            switch (ContainerType.ToUpperInvariant())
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
        /// Reads a literal closed by Timezone, starting at RefFinder, and reports an unterminated
        /// literal. It then reads the next token.
        /// </summary>
        private string ReadNonFlushed(char Timezone)
        {
            StringBuilder newTokenBuilder = new StringBuilder();
            if (!StressTest(newTokenBuilder, Timezone))
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, TheHttpMethod);

            GetBlobRequest();
            return newTokenBuilder.ToString();
        }

        /// <summary>
        /// Copies characters until a lone closing quote, where two quotes in a row stand for one
        /// quote character. For example, the text it''s' yields it's and stops after the final
        /// quote. Returns false if the text ends before a closing quote.
        /// </summary>
        private bool StressTest(StringBuilder DbMetadata, char ProjectContent)
        {
            while (!GetFieldProps())
            {
                if (DoInsert() == ProjectContent)
                {
                    SetContentType();
                    if (DoInsert() != ProjectContent)
                        return true;
                }

                DbMetadata.Append(DoInsert());
                SetContentType();
            }
            return false;
        }

    }
}
