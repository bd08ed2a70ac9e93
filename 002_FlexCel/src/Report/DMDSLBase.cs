/*
 * Compiles a text filter into a LINQ predicate over T and returns a function that applies the
 * predicate with Queryable.Where. A hand-written tokenizer walks the filter one token at a time.
 * Every parse method shares the current token and read position held in fields, so each method
 * expects its first token to be current already and leaves the next unread token behind. Parsing
 * is recursive descent: AND/OR, then NOT, comparisons, + and -, * and /, unary signs and
 * parentheses, down to atoms such as columns, literals, dates and a few functions. CreatePanels
 * must be the entry point, because it creates the parameter that column accesses use.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Text;
using System.Globalization;
using System.Reflection;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class DMDSLBase<T>
    {
        /// <summary>
        /// Operator tables, one per precedence level. Each entry's text is matched
        /// case-insensitively against the current token, and its delegate builds the binary node.
        /// AND and OR share one level, so they bind left to right with no precedence between them.
        /// </summary>
        private static ResolveVisitor[] andOr = new ResolveVisitor[] { new ResolveVisitor("AND", Expression.AndAlso), new ResolveVisitor("OR", Expression.OrElse) };
        private static ResolveVisitor[] comparison = new ResolveVisitor[] { new ResolveVisitor("<", Expression.LessThan), new ResolveVisitor("<=", Expression.LessThanOrEqual), new ResolveVisitor(">", Expression.GreaterThan), new ResolveVisitor(">=", Expression.GreaterThanOrEqual), new ResolveVisitor("<>", Expression.NotEqual), new ResolveVisitor("=", Expression.Equal) };
        private static ResolveVisitor[] addSub = new ResolveVisitor[] { new ResolveVisitor("+", Expression.Add), new ResolveVisitor("-", Expression.Subtract) };
        private static ResolveVisitor[] prodDiv = new ResolveVisitor[] { new ResolveVisitor("*", Expression.Multiply), new ResolveVisitor("/", Expression.Divide) };

        /// <summary>
        /// DestIdent holds the filter text, DescInt the index of the next unread character, and
        /// TypeBinding the current token, which is null once the text is used up.
        /// </summary>
        private string DestIdent;
        private int DescInt;
        private string TypeBinding;
        /// <summary>
        /// Checked with ContainsColumn before a name is turned into a property access on T.
        /// </summary>
        private TLinqFieldDefinitions<T> _CreateCommand;
        /// <summary>
        /// Shared by every column access; the final lambda must be built over this same parameter
        /// instance.
        /// </summary>
        private ParameterExpression dataParam;
        /// <summary>
        /// Passed to the column-not-found error.
        /// </summary>
        private string GuidMonoSubType;

        #region Variables
        /// <param name="HasClrType">Used for error reporting.</param>
        public DMDSLBase(string SomeProperty, TLinqFieldDefinitions<T> HttpSource, string HasClrType)
        {
            // Reading starts at the first character, but no token is read until CreatePanels runs.
            this.DestIdent = SomeProperty;
            DescInt = 0;
            this._CreateCommand = HttpSource;
            GuidMonoSubType = HasClrType;
        }
        #endregion
        #region String
        /// <summary>
        /// Reads the next token into TypeBinding after skipping whitespace. A run of letters,
        /// digits, underscores and dots forms one token, any other character is a token by itself,
        /// and &lt;=, &lt;&gt; and &gt;= are joined afterwards. For example, "Price&gt;=10.5 AND
        /// Qty&lt;3" yields Price, &gt;=, 10.5, AND, Qty, &lt;, 3. At the end of the text the token
        /// becomes null.
        /// </summary>
        private void RemoveNonceRow()
        {
            while (!Out() && Char.IsWhiteSpace(DestIdent[DescInt]))
            {
                DescInt++;
            }

            if (Out())
            {
                TypeBinding = null;
                return;
            }

            StringBuilder RowToAdd = new StringBuilder();

            RowToAdd.Append(DestIdent[DescInt]);

            if (PostEvaluate(DestIdent[DescInt]))
            {
                DescInt++;
                while (!Out() && PostEvaluate(DestIdent[DescInt]))
                {
                    RowToAdd.Append(DestIdent[DescInt]);
                    DescInt++;
                }
            }
            else
                DescInt++;

            string Sign = RowToAdd.ToString();

            char Next = Preview();
            // Only a lone < or > can grow here; identifier tokens and other signs never match.
            if ((Sign == "<" && (Next == '=' || Next == '>')) || (Sign == ">" && Next == '='))
            {
                Sign = Sign + Next;
                DescInt++;
            }

            TypeBinding = Sign;
        }

        private bool PostEvaluate(char TestVisitor)
        {
            // Dots count so that qualified names and decimals such as 10.5 stay one token.
            if (Char.IsLetterOrDigit(TestVisitor) || TestVisitor == '_' || TestVisitor == '.')
                return true;

            return false;
        }

        private bool Out()
        {
            return DescInt >= DestIdent.Length;
        }


        private void AddDeclarator()
        {
            if (!Out())
                DescInt++;
        }

        /// <summary>
        /// Returns the next unread character without consuming it, or '\0' at the end, which
        /// matches no terminator or quote.
        /// </summary>
        private char Preview()
        {
            if (Out())
                return '\0';

            return DestIdent[DescInt];
        }
        #endregion

        /// <summary>
        /// Parses the whole filter and fails if a token is left over, so "A=1 B" throws on B. The
        /// lambda is built once here, and the returned function only wraps each queryable it
        /// receives in a Where call with that lambda.
        /// </summary>
        public Func<IQueryable<T>, IQueryable<T>> CreatePanels()
        {
            dataParam = Expression.Parameter(typeof(T), "x");
            
            RemoveNonceRow();
            LayerActions GMV = DateOf();

            if (TypeBinding != null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, TypeBinding, DestIdent);

            if (!Out())
                FlxMessages.ThrowException(FlxErr.ErrFilterInvalid, DestIdent, "");
            
            Expression<Func<T, bool>> Local_filter = Expression.Lambda<Func<T, bool>>(GMV.RemovedIn3, dataParam);

            return x => System.Linq.Queryable.Where(x, Local_filter);
        }

        private LayerActions DateOf()
        {
            return BindDistinct();
        }

        /// <summary>
        /// Parses one binary precedence level. It reads a left operand with the next-higher level,
        /// then, while the current token is one of the given operators, reads a right operand and
        /// combines the two. This gives left association, so a-b-c is (a-b)-c. When the repeat flag
        /// is false, the operator list is walked only once.
        /// </summary>
        private LayerActions IsWhiteSpace(Func<LayerActions> MoreData, ResolveVisitor[] InfoMessages, bool OriginalAssets)
        {
            LayerActions STables = MoreData();

            if (TypeBinding == null)
                return STables;

            bool MatchFound;
            do
            {
                MatchFound = false;
                foreach (var Data in InfoMessages)
                {
                    if (string.Equals(TypeBinding, Data.AstCompileUnit, StringComparison.OrdinalIgnoreCase))
                    {
                        RemoveNonceRow();
                        LayerActions Mix = MoreData();

                        // Expression factory methods need matching operand types, so one side is
                        // converted first.
                        if (STables.RemovedIn3.Type != Mix.RemovedIn3.Type)
                            HidesByName(ref STables, ref Mix);

                        // The combined node keeps the left operand's Macro flag.
                        STables = new LayerActions(Data.BackwardReader(STables.RemovedIn3, Mix.RemovedIn3), STables.Macro);
                        MatchFound = true;
                    }
                }
            } while (MatchFound && OriginalAssets);

            return STables;
        }

        /// <summary>
        /// Converts one operand so both have the same type. If the right operand has Macro set, it
        /// is converted to the left's type; otherwise the left is converted to the right's type.
        /// The converted side takes the other side's flag. Macro is set for numeric, boolean and
        /// date literals and for YEAR, MONTH and DAY results. So in Price &gt; 5 with a decimal
        /// Price column, the int 5 becomes decimal.
        /// </summary>
        private void HidesByName(ref LayerActions UtcInstance, ref LayerActions CommandMode)
        {
            //We will just use the biggest type.
            if (CommandMode.Macro)
            {
                CommandMode.RemovedIn3 = Expression.Convert(CommandMode.RemovedIn3, UtcInstance.RemovedIn3.Type);
                CommandMode.Macro = UtcInstance.Macro;
            }
            else
            {
                UtcInstance.RemovedIn3 = Expression.Convert(UtcInstance.RemovedIn3, CommandMode.RemovedIn3.Type);
                UtcInstance.Macro = CommandMode.Macro;
            }
        }
        #region Read Expression

        private LayerActions BindDistinct()
        {
            return IsWhiteSpace(BuildFactory, andOr, true);
        }

        /// <summary>
        /// A leading NOT covers a single comparison-level operand, so in NOT A = 1 AND B = 2 only A
        /// = 1 is negated.
        /// </summary>
        private LayerActions BuildFactory()
        {
            LayerActions STables;
            if (string.Equals(TypeBinding, "NOT", StringComparison.OrdinalIgnoreCase))
            {
                RemoveNonceRow();
                STables = TryCacheChunk();
                STables.RemovedIn3 = Expression.Not(STables.RemovedIn3);
            }
            else
                STables = TryCacheChunk();

            return STables;
        }

        private LayerActions TryCacheChunk()
        {
            // Comparisons bind tighter than NOT and looser than arithmetic.
            return IsWhiteSpace(IsValidUrl, comparison, false);
        }

        private LayerActions IsValidUrl()
        {
            return IsWhiteSpace(AddNewEntry, addSub, true);
        }

        private LayerActions AddNewEntry()
        {
            return IsWhiteSpace(MoveViewLeft, prodDiv, true);
        }

        /// <summary>
        /// A + or - counts as a sign only when the next character is not whitespace. So -5 and -(A)
        /// are negated or kept, while in "- 5" the sign is passed on as an operand token.
        /// </summary>
        private LayerActions MoveViewLeft()
        {
            if (TypeBinding == "+" || TypeBinding == "-")
            {
                bool Negate = TypeBinding == "-";
                if (!Char.IsWhiteSpace(Preview()))
                {
                    RemoveNonceRow();
                    LayerActions Empty = LoadModuleFile();

                    if (Negate)
                        Empty.RemovedIn3 = Expression.Negate(Empty.RemovedIn3);

                    return Empty;
                }
            }
            return LoadModuleFile();
        }

        /// <summary>
        /// Expects the '(' to be consumed already; parses the inner expression and consumes the
        /// ')', throwing if it is missing.
        /// </summary>
        private LayerActions ReadReference()
        {
            LayerActions SEntry = DateOf();
            if (TypeBinding != ")")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, DestIdent);

            RemoveNonceRow();
            return SEntry;
        }

        private LayerActions LoadModuleFile()
        {
            if (TypeBinding == "(")
            {
                RemoveNonceRow();
                return ReadReference();
            }

            return AnalyzeLambda();
        }

        /// <summary>
        /// Reads one operand. The quote and bracket forms read raw text straight from the string.
        /// For other tokens, the token after the identifier is read first: a following '(' selects
        /// a function, a following quote a DATE/TIME/TIMESTAMP literal, and '{' an escaped date.
        /// Otherwise the identifier is tried in turn as a column, int, long, double, bool and null,
        /// so 5 is an int, 3000000000 a long and 2.5 a double.
        /// </summary>
        private LayerActions AnalyzeLambda()
        {
            if (TypeBinding == null)
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedEof, DestIdent);

            string ID = TypeBinding;

            // The opening quote was just tokenized, so the literal is read from the current
            // position.
            if (ID == "'")
                return new LayerActions(Expression.Constant(MaybeBox('\'')), false);

            if (ID == "[")
            {
                // Bracketed names are read raw up to ']', so they may contain spaces, as in [Order
                // Date].
                string ColName = ComputeFuture(']');
                if (!_CreateCommand.ContainsColumn(ColName))
                    FlxMessages.ThrowException(FlxErr.ErrColumNotFound, ColName, GuidMonoSubType);

                return new LayerActions(Expression.Property(dataParam, ColName), false);
            }

            RemoveNonceRow();

            LayerActions Result;

            if (TypeBinding == "(" && GetInnermost(ID, out Result))
                return Result;

            if (TypeBinding == "'" && MixinWithArgs(ID, false, out Result))
                return Result;

            if (ID == "{" && GetChar(ID, out Result))
                return Result;

            if (_CreateCommand.ContainsColumn(ID))
                return new LayerActions(Expression.Property(dataParam, ID), false);

            int valInt;
            if (Int32.TryParse(ID, NumberStyles.Any, CultureInfo.InvariantCulture, out valInt))
                return new LayerActions(Expression.Constant(valInt), true);

            long valLong;
            if (Int64.TryParse(ID, NumberStyles.Any, CultureInfo.InvariantCulture, out valLong))
                return new LayerActions(Expression.Constant(valLong), true);

            double valFloat;
            if (Double.TryParse(ID, NumberStyles.Any, CultureInfo.InvariantCulture, out valFloat))
                return new LayerActions(Expression.Constant(valFloat), true);

            bool valBool;
            if (Boolean.TryParse(ID, out valBool))
                return new LayerActions(Expression.Constant(valBool), true);

            // The null constant has type object and a false flag, so in A = null the column side
            // is converted to object.
            if (string.Equals(ID, "null", StringComparison.OrdinalIgnoreCase))
                return new LayerActions(Expression.Constant(null), false);

            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, ID, DestIdent);
            return new LayerActions();
        }

        /// <summary>
        /// Handles built-in functions by name, case-insensitively, with '(' as the current token.
        /// It returns false for unknown names so the caller can try other readings. STREQUALS(a, b,
        /// IGNORECASE) takes its mode as a bare word, not an expression. When a is null, the result
        /// is whether b is null; otherwise it is a.Equals(b, mode).
        /// </summary>
        private bool GetInnermost(string RotateCCW, out LayerActions TokenPosition)
        {
            switch (RotateCCW.ToUpperInvariant())
            {
                case "ISNULL":
                    {
                        RemoveNonceRow();
                        LayerActions Mix;
                        Mix = ReadReference();
                        // ISNULL(x) becomes x == null.
                        TokenPosition = new LayerActions(Expression.Equal(Mix.RemovedIn3, Expression.Constant(null)), false);
                        return true;
                    }

                case "YEAR":
                    TokenPosition = WithConversion("Year");
                    return true;

                case "MONTH":
                    TokenPosition = WithConversion("Month");
                    return true;

                case "DAY":
                    TokenPosition = WithConversion("Day");
                    return true;

                case "STREQUALS":
                    RemoveNonceRow();
                    LayerActions SourceComment;
                    SourceComment = WriteMetadata();
                    LayerActions PackageName;
                    PackageName = WriteMetadata();

                    StringComparison SourceId = StringComparison.OrdinalIgnoreCase;
                    // IGNORECASE and SAMECASE both use the current culture; any other word, or
                    // none, throws.
                    switch (TypeBinding == null ? null : TypeBinding.ToUpperInvariant())
                    {
                        case "IGNORECASE":
                            SourceId = StringComparison.CurrentCultureIgnoreCase;
                            break;

                        case "SAMECASE":
                            SourceId = StringComparison.CurrentCulture;
                            break;

                        default:
                            FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, TypeBinding, DestIdent);
                            break;
                    }


                    RemoveNonceRow();
                    if (TypeBinding != ")")
                        FlxMessages.ThrowException(FlxErr.ErrMissingParen, DestIdent);

                    MethodInfo MethodId = typeof(string).GetMethod("Equals", new Type[] { typeof(string), typeof(StringComparison) });

                    Expression Skip = Expression.Equal(SourceComment.RemovedIn3, Expression.Constant(null));
                    Expression Durations = Expression.Equal(PackageName.RemovedIn3, Expression.Constant(null));
                    Expression Limit = Expression.Call(SourceComment.RemovedIn3, MethodId, PackageName.RemovedIn3, Expression.Constant(SourceId));

                    // Testing a for null first avoids calling Equals on a null string.
                    Expression Code = Expression.Condition(Skip, Durations, Limit);

                    TokenPosition = new LayerActions(Code, false);
                    RemoveNonceRow();
                    return true;
            }

            TokenPosition = new LayerActions();
            return false;
        }

        /// <summary>
        /// Builds YEAR(x), MONTH(x) or DAY(x) by reading the DateTime property with the given name
        /// from the argument. A nullable argument yields -1 for null and is converted to DateTime
        /// otherwise. The result is flagged like a numeric literal.
        /// </summary>
        private LayerActions WithConversion(string Information)
        {
            RemoveNonceRow();
            LayerActions ServiceAnnotation;
            LayerActions CommentTag;
            CommentTag = ReadReference();
            MethodInfo LocationId = typeof(DateTime).GetProperty(Information).GetGetMethod();
            Type TagName = CommentTag.RemovedIn3.Type;

            if (WithHeader(TagName))
                ServiceAnnotation = new LayerActions(Expression.Condition(Expression.Equal(CommentTag.RemovedIn3, Expression.Constant(null)), Expression.Constant(-1), Expression.Call(Expression.Convert(CommentTag.RemovedIn3, typeof(DateTime)), LocationId)), true);
            else
                ServiceAnnotation = new LayerActions(Expression.Call(CommentTag.RemovedIn3, LocationId), true);

            return ServiceAnnotation;
        }

        /// <summary>
        /// True when the type passes IndexHelper.HeaderCulture and its generic definition is
        /// Nullable&lt;&gt;.
        /// </summary>
        private bool WithHeader(Type SQLite)
        {
            return IndexHelper.HeaderCulture(SQLite) && SQLite.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }

        /// <summary>
        /// Reads one function argument and the comma after it; a missing comma throws and reports
        /// the current position.
        /// </summary>
        private LayerActions WriteMetadata()
        {
            LayerActions TheButton;
            TheButton = DateOf();
            if (TypeBinding != ",")
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedChar, TypeBinding, DescInt, DestIdent);

            RemoveNonceRow();
            return TheButton;
        }

        /// <summary>
        /// Collects raw characters up to the terminator, skips the terminator and reads the next
        /// token. Reaching the end first throws the missing-parenthesis error.
        /// </summary>
        private string ComputeFuture(char IntValue)
        {
            StringBuilder Id = new StringBuilder();
            while (!Out() && Preview() != IntValue)
            {
                Id.Append(Preview());
                AddDeclarator();
            }

            if (Preview() != IntValue)
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, DestIdent);

            AddDeclarator();
            RemoveNonceRow();

            return Id.ToString();
        }

        /// <summary>
        /// Handles {d '...'}, {t '...'} and {ts '...'}: the word after '{' picks the format, the
        /// quoted text is parsed as a date, and a closing '}' is required.
        /// </summary>
        private bool GetChar(string IsAssembly, out LayerActions PInvokeInfo)
        {
            string FieldType = TypeBinding;

            RemoveNonceRow();
            if (!MixinWithArgs(FieldType, true, out PInvokeInfo))
                FlxMessages.ThrowException(FlxErr.ErrUnexpectedId, FieldType, DestIdent);

            if (TypeBinding != "}")
                FlxMessages.ThrowException(FlxErr.ErrMissingParen, DestIdent);

            RemoveNonceRow();

            return true;
        }

        /// <summary>
        /// Reads the quoted text after a date-kind word and parses it exactly with the matching
        /// format in the invariant culture. If the word is not a date kind, DescInt is set back to
        /// where the quoted text began and false is returned. Text that does not fit the format
        /// throws.
        /// </summary>
        private bool MixinWithArgs(string DownloadedPath, bool CompareToValue, out LayerActions IsBsonArray)
        {
            int PreviousPoint = DescInt;

            string Condition = MaybeBox('\'');
            int Type = CompareToValue ? ReadElements(DownloadedPath) : GetFileName(DownloadedPath);
            if (Type < 0)
            {
                IsBsonArray = new LayerActions();
                DescInt = PreviousPoint;
                return false;
            }

            string[] FormatAsMultiDateFilter = new string[] { "yyyy-MM-dd", "HH:mm:ss", "yyyy-MM-dd HH:mm:ss" };
            string ETLType = FormatAsMultiDateFilter[Type];
            DateTime Result;

            // NoCurrentDateDefault puts a TIME value on DateTime's minimum date instead of today.
            if (DateTime.TryParseExact(Condition, ETLType, CultureInfo.InvariantCulture, DateTimeStyles.NoCurrentDateDefault, out Result))
            {
                IsBsonArray = new LayerActions(Expression.Constant(Result), true);
                return true;
            }

            FlxMessages.ThrowException(FlxErr.ErrInvalidFilterDateTime, Condition, DestIdent, ETLType);
            IsBsonArray = new LayerActions();
            return false;
        }

        /// <summary>
        /// Maps long names to format indexes: DATE 0, TIME 1, TIMESTAMP 2, anything else -1.
        /// </summary>
        private int GetFileName(string Magenta)
        {
            switch (Magenta.ToUpperInvariant())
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

        /// <summary>
        /// The same mapping for the short names used inside braces.
        /// </summary>
        private int ReadElements(string JobDataMap)
        {
            switch (JobDataMap.ToUpperInvariant())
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

        /// <summary>
        /// Reads a string whose opening quote is already consumed, then reads the next token; an
        /// unterminated string throws.
        /// </summary>
        private string MaybeBox(char ToPath)
        {
            StringBuilder Id = new StringBuilder();
            bool Seen = IntLength(Id, ToPath);

            if (!Seen)
                FlxMessages.ThrowException(FlxErr.ErrUnterminatedString, DestIdent);

            RemoveNonceRow();
            return Id.ToString();
        }

        /// <summary>
        /// Copies characters up to the closing quote, with two quotes in a row standing for one
        /// quote character, so 'It''s' yields It's. Returns false if the text ends first.
        /// </summary>
        private bool IntLength(StringBuilder ArrayProperty, char UnexpectedType)
        {
            while (!Out())
            {
                if (Preview() == UnexpectedType)
                {
                    AddDeclarator();
                    if (Preview() != UnexpectedType)
                        return true; //the StrConst end.
                }

                ArrayProperty.Append(Preview());
                AddDeclarator();
            }
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Pairs an operator's text with the factory that builds its binary node.
    /// </summary>
    internal struct ResolveVisitor
    {
        internal string AstCompileUnit;
        internal Func<Expression, Expression, Expression> BackwardReader;

        internal ResolveVisitor(string GenderEnum, Func<Expression, Expression, Expression> UpVotes)
        {
            AstCompileUnit = GenderEnum;
            BackwardReader = UpVotes;
        }
    }
}
