/*
 * Defines formula parse tokens: numeric constants, one- and two-operand arithmetic operators, a
 * two-argument text join, two EndpointModel comparison variants, and single-cell and area
 * references relative to the sheet being evaluated. Every Evaluate override gets the operand list,
 * cell context, range aggregator, eval state and evaluation id. Operators pull their operands from
 * the list with EvaluateNext, and reference tokens resolve their stored coordinates against
 * offsets carried by the cell context. Reference tokens keep a mutable token kind in
 * RenderStatus.AllLower, which DeleteAsync shifts to mark a reference as removed and which
 * Evaluate checks through GetRowType before touching any cell. TestNoLock yields the copy used
 * when duplicating a token: a new object for tokens with state, the same instance for stateless
 * ones.
 */
using System;
using System.Runtime.InteropServices;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Core
{
    /// <summary>
    /// Base for stateless tokens: TestNoLock hands back this instance, so a copied token list
    /// shares the one object held in each subclass's static field.
    /// </summary>
    internal abstract class PoiInfo : TParsedToken
    {
        protected PoiInfo(int untreatedElements) : base(untreatedElements)
        {
        }

        internal override TParsedToken TestNoLock()
		{
            return this;
        }
    }
    /// <summary>
    /// Numeric constant that keeps its value already boxed as a double, so Evaluate returns the
    /// same boxed object on every call.
    /// </summary>
    internal sealed class HasUnits : PowFixture
    {
        private readonly object myObject;

        internal HasUnits(int n)
        {
            myObject = (double)n;
        }

        /// <summary>
        /// n must be a boxed double; unboxing a boxed int or any other type with (double)n throws
        /// InvalidCastException.
        /// </summary>
        internal HasUnits(object n)
        {
            myObject = (double)n;
        }

        internal override object Evaluate(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TRangeAggregator useField, TEvalState packageFormat, TEvaluationId handleMap)
        {
            return myObject;
        }

        /// <summary>
        /// Two constants are equal only if the base check passes, the other token is also a
        /// HasUnits and both unbox to the same double.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken proxyHost)
        {
            if (!base.GetCursorPos(proxyHost)) return false;
            HasUnits xFuncFormulaConst = proxyHost as HasUnits;
            if (xFuncFormulaConst == null) return false;
            return (double)xFuncFormulaConst.myObject == (double)myObject;
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.LineKey;
            }
        }

        internal double TestSetTwice()
        {
            return (double)myObject;
        }

        /// <summary>
        /// The copy unboxes myObject through the object constructor and re-boxes it, so the copy
        /// never shares its box with the original.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
            return new HasUnits(myObject);
        }
    }

    /// <summary>
    /// Numeric constant stored as a plain double; each Evaluate boxes it anew and equality compares
    /// the raw doubles.
    /// </summary>
    internal sealed class ParserContext : PowFixture
    {
        readonly double myDouble;

        internal ParserContext(double d)
        {
            myDouble = d;
        }

        internal override object Evaluate(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TRangeAggregator useField, TEvalState packageFormat, TEvaluationId handleMap)
        {
            return myDouble;
        }

        internal override bool GetCursorPos(TParsedToken proxyHost)
        {
            if (!base.GetCursorPos(proxyHost)) return false;
            ParserContext xFuncFormulaConst = proxyHost as ParserContext;
            if (xFuncFormulaConst == null) return false;
            return xFuncFormulaConst.myDouble == myDouble;
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.CompleteOnEOF;
            }
        }

        internal double EnqueueTask()
        {
            return myDouble;
        }

        internal override TParsedToken TestNoLock()
		{
            return new ParserContext(myDouble);
        }
    }

    /// <summary>
    /// Arithmetic operator base: Evaluate handles scalars, errors and arrays, and each subclass
    /// supplies only the per-number operation in OnEnter.
    /// </summary>
    internal abstract class TokenRole : PoiInfo
    {
        protected TokenRole(int untreatedElements) : base (untreatedElements)
        {
        }

        /// <summary>
        /// sub receives the first value popped by Evaluate and first the second one; for a
        /// one-operand token both are the same value.
        /// </summary>
        protected abstract object OnEnter(double sub, double first);
        /// <summary>
        /// Applies OnEnter element by element over two arrays and returns either arr1 modified in
        /// place or a new broadcast array. Errors propagate per element, and a value Whitespace
        /// cannot turn into a double yields #VALUE!.
        /// </summary>
        private object Transport(object[,] arr1, object[,] arr2, bool ignoreEmptyText)
        {
            int rows1 = arr1.GetLength(0);
            int rows2 = arr2.GetLength(0);
            int cols1 = arr1.GetLength(1);
            int cols2 = arr2.GetLength(1);

            // When GetRefreshUri accepts the pair, both arrays are indexed over arr1's rows1 x
            // cols1 and results overwrite arr1, so the caller's array is changed.
            if (GetRefreshUri(arr1, arr2))
            {
                for (int r = 0; r < rows1; r++)
                    for (int c = 0; c < cols1; c++)
                    {
                        // An error in arr2 wins; an error already in arr1 is left in place because
                        // the else-if below skips it.
                        if (arr2[r, c] is TFlxFormulaErrorValue)
                        {
                            arr1[r, c] = arr2[r, c];
                        }
                        else
                        {
                            double d2;
                            if (!Whitespace(arr2[r, c], out d2, ignoreEmptyText))
                                arr1[r, c] = TFlxFormulaErrorValue.ErrValue;
                            else if (!(arr1[r, c] is TFlxFormulaErrorValue))
                            {
                                double d1;
                                if (!Whitespace(arr1[r, c], out d1, ignoreEmptyText))
                                    arr1[r, c] = TFlxFormulaErrorValue.ErrValue;
                                else
                                    arr1[r, c] = OnEnter(d1, d2);
                            }
                        }
                    }
                return arr1;
            }

            // Broadcast case: the result takes the larger row count and the larger column count of
            // the two inputs.
            int maxCol = Math.Max(cols1, cols2);
            int maxRows = Math.Max(rows1, rows2);

            object[,] ret = new object[maxRows, maxCol];

            for (int r = 0; r < maxRows; r++)
            {
                // An operand with a single row or column repeats it across the result. Example:
                // arr1 3x1 with arr2 1x2 gives a 3x2 result pairing every arr1 row with every arr2
                // column.
                int rr1 = (rows1 > 1) ? r : 0;
                int rr2 = (rows2 > 1) ? r : 0;
                for (int c = 0; c < maxCol; c++)
                {
                    int cc1 = (cols1 > 1) ? c : 0;
                    int cc2 = (cols2 > 1) ? c : 0;

                    // Two sizes above one that differ run off the shorter array. Example: arr1
                    // with 2 rows against arr2 with 3 rows leaves result row 2 as #N/A.
                    if (rr1 >= rows1 || cc1 >= cols1 || rr2 >= rows2 || cc2 >= cols2)
                        ret[r, c] = TFlxFormulaErrorValue.ErrNA;
                    else
                    {
                        // Precedence per cell: arr2 error, then #VALUE! for a non-numeric arr2,
                        // then arr1 error, then #VALUE! for a non-numeric arr1, and only then
                        // OnEnter.
                        if (arr2[rr2, cc2] is TFlxFormulaErrorValue)
                            ret[r, c] = arr2[rr2, cc2];
                        else
                        {
                            double d2;
                            if (!Whitespace(arr2[rr2, cc2], out d2, ignoreEmptyText))
                                ret[r, c] = TFlxFormulaErrorValue.ErrValue;
                            else
                            {
                                if (arr1[rr1, cc1] is TFlxFormulaErrorValue)
                                    ret[r, c] = arr1[rr1, cc1];
                                else
                                {
                                    double d1;
                                    if (!Whitespace(arr1[rr1, cc1], out d1, ignoreEmptyText))
                                        ret[r, c] = TFlxFormulaErrorValue.ErrValue;
                                    else
                                        ret[r, c] = OnEnter(d1, d2);
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Pops one or two operands and dispatches: two doubles go straight to OnEnter, arrays go
        /// to Transport, and other scalars are converted with Whitespace first.
        /// </summary>
        internal override object Evaluate(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TRangeAggregator useField, TEvalState packageFormat, TEvaluationId handleMap)
        {
            object o1 = sheetName.EvaluateNext(useExceptions, packageFormat, handleMap);
            // A one-operand token reuses o1 as the second operand, so OnEnter sees the same value
            // twice and the list is read only once.
            object o2 = FArgCount < 2 ? o1 : sheetName.EvaluateNext(useExceptions, packageFormat, handleMap);
            // An error in o2 is returned before o1 is checked, so when both operands are errors
            // the one popped second is the one reported.
            if (o2 is TFlxFormulaErrorValue) return o2;
            if (o1 is double)
            {
                double d1 = (double)o1;
                if (o2 is double)
                {
                    double d2 = (double)o2;
                    return OnEnter(d1, d2);
                }
            }

            // o2 is known not to be an error here, so an error in o1 can be returned as is.
            if (o1 is TFlxFormulaErrorValue)
                return o1;

            object [,] n1 = o1 as object[,];
            object [,] n2 = o2 as object[,];
            double dd1, dd2;

            if (n1 != null)
            {
                if (n2 == null)
                {
                    double d2;
                    if (!Whitespace(o2, out d2, useExceptions.Dates1904))
                        return TFlxFormulaErrorValue.ErrValue;

                    // A scalar paired with an array is wrapped as a 1x1 array, which Transport
                    // broadcasts over every cell of the other array.
                    n2 = new object[1, 1];
                    n2[0, 0] = d2;

                }
                return Transport(n1, n2, useExceptions.Dates1904);

            }
            if (n2 != null)
            {
                double d1;
                if (!Whitespace(o1, out d1, useExceptions.Dates1904))
                    return TFlxFormulaErrorValue.ErrValue;

                n1 = new object[1, 1];
                n1[0, 0] = d1;
                return Transport(n1, n2, useExceptions.Dates1904);
            }

            // Neither operand is a double pair or an array (for example, text or a boolean), so
            // both must convert or the result is #VALUE!.
            if (!Whitespace(o1, out dd1, useExceptions.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            if (!Whitespace(o2, out dd2, useExceptions.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
            return OnEnter(dd1, dd2);

        }
    }

    /// <summary>
    /// One-operand token whose OnEnter returns the negated value.
    /// </summary>
    internal sealed class Examples : TokenRole
    {
        private Examples(): base(1)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.Exprs;
            }
        }

        protected override object OnEnter(double sub, double first)
        {
            return -sub;
        }

        /// <summary>
        /// Shared instance; the private constructor prevents other instances, and TestNoLock
        /// returns this same object.
        /// </summary>
        internal static readonly Examples IfNoneMatch = new Examples();
    }

    /// <summary>
    /// Two-operand token returning the sum of the two popped values.
    /// </summary>
    internal sealed class GetMoreMessage : TokenRole
    {
        private GetMoreMessage(): base(2)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.ModifierTable;
            }
        }

        protected override object OnEnter(double sub, double first)
        {
            return sub + first;
        }

        internal static readonly GetMoreMessage NumRoundsLeft = new GetMoreMessage();
    }

    /// <summary>
    /// Two-operand token returning the second popped value minus the first popped value.
    /// </summary>
    internal sealed class EnableAll : TokenRole
    {
        private EnableAll(): base(2)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.DoWhilePattern;
            }
        }

        protected override object OnEnter(double sub, double first)
        {
            return first - sub;
        }

        internal static readonly EnableAll EventType = new EnableAll();
    }

    /// <summary>
    /// Two-operand token returning the product of the two popped values.
    /// </summary>
    internal sealed class ResultValue : TokenRole
    {
        private ResultValue(): base(2)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.ZoomFactor;
            }
        }

        protected override object OnEnter(double sub, double first)
        {
            return sub * first;
        }

        internal static readonly ResultValue TagExpr = new ResultValue();
    }

    /// <summary>
    /// Two-argument token that joins the text forms of its arguments; AsWithEndCount evaluates the
    /// arguments and calls SetPinvokeMap with them.
    /// </summary>
    internal sealed class DbConnectionEx : PoiInfo
    {
        private DbConnectionEx(): base(2)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.Arglist;
            }
        }

        internal override object Evaluate(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TRangeAggregator useField, TEvalState packageFormat, TEvaluationId handleMap)
        {
            // Both slots start as empty strings, and each argument is evaluated with
            // Selection.CreateAlways.
            object[] evaluatedArgs = new object[2]{string.Empty, string.Empty};
            return AsWithEndCount(sheetName, useExceptions, packageFormat, handleMap, 2, ref evaluatedArgs, new Selection[2]{Selection.CreateAlways, Selection.CreateAlways}, false);
        }

        /// <summary>
        /// Joins evaluatedArgs[0] then evaluatedArgs[1] after converting each to text with
        /// ReactiveList.ValueToText.
        /// </summary>
        protected override object SetPinvokeMap(TFormulaCellContext useExceptions, object[] evaluatedArgs)
        {
            return ReactiveList.ValueToText(evaluatedArgs[0]) + ReactiveList.ValueToText(evaluatedArgs[1]);
        }

        internal static readonly DbConnectionEx TheHttpMethod = new DbConnectionEx();
    }

    /// <summary>
    /// Two-argument EndpointModel whose ParseRoot accepts a comparison result of zero or less.
    /// </summary>
    internal sealed class LeafOct : EndpointModel
    {
        private LeafOct(): base(2)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.LogPosition;
            }
        }

        protected override bool ParseRoot(int compRes)
        {
            return compRes <= 0;
        }

        internal static readonly LeafOct UserBinPath = new LeafOct();
    }

    /// <summary>
    /// Two-argument EndpointModel whose ParseRoot accepts only a comparison result above zero.
    /// </summary>
    internal sealed class EmptySelection : EndpointModel
    {
        private EmptySelection(): base(2)
        {
        }

        internal override TParsedTokenKind TokenKind
        {
            get
            {
                return TParsedTokenKind.TextResource;
            }
        }

        protected override bool ParseRoot(int compRes)
        {
            return compRes > 0;
        }

        internal static readonly EmptySelection YyFinal = new EmptySelection();
    }

    /// <summary>
    /// Base for cell references: it holds the token kind, provides static wrap and bounds helpers,
    /// and resolves stored coordinates against offsets from the cell context.
    /// </summary>
    internal abstract class RenderStatus : TParsedToken
    {
        /// <summary>
        /// Current token kind. ForController and DeleteAsync change it in place, and TokenKind and
        /// GetCursorPos read it.
        /// </summary>
        protected TParsedTokenKind AllLower;
        internal abstract void DeleteAsync();

        internal RenderStatus(int Parameters, TParsedTokenKind Axes): base(Parameters)
        {
            AllLower = Axes;
        }

        /// <summary>
        /// Largest zero-based row index for the given QueueStats: 16383 or 65535 for the two listed
        /// values, and FlxConsts.Max_Rows for any other.
        /// </summary>
        internal static int ReleaseChunk(QueueStats StatusCode)
        {
            switch (StatusCode)
            {
                case QueueStats.CreatorMaps:
                    return 16383;
                case QueueStats.VisualChild:
                    return 65535;
                default:
                    return FlxConsts.Max_Rows;
            }

        }

        /// <summary>
        /// Wraps arg into 0..max modulo max+1. Example with max 65535: -1 becomes 65535 and 65536
        /// becomes 0.
        /// </summary>
        internal static int EnsureLoaded(int arg, QueueStats ClientId)
        {
            int colsRows = ReleaseChunk(ClientId);

            while (arg < 0) arg += colsRows + 1;
            while (arg > colsRows) arg -= (colsRows + 1);

            return arg;
        }

        /// <summary>
        /// Wraps arg into a signed range centred on zero unless filterValues is set, in which case
        /// arg is returned unchanged. Example with max 65535: num is 32768, the range is
        /// -32768..32767, and 40000 becomes 40000-65536 = -25536.
        /// </summary>
        internal static int BeginPutBlock(int arg, bool filterValues, QueueStats EndCursPosition)
        {
            if (filterValues) return arg;
            int colsRows = ReleaseChunk(EndCursPosition);
            int num = (colsRows + 1) / 2;
            int min = -num;
            int max = num - 1;

            while (arg < min) arg += colsRows + 1;
            while (arg > max) arg -= colsRows + 1;

            return arg;
        }

        /// <summary>
        /// Column form of EnsureLoaded: the maximum is FlxConsts.Max_Columns for PromptNow and 255
        /// otherwise. Example with 255: 256 becomes 0 and -1 becomes 255.
        /// </summary>
        internal static int TestRemoveAt(int arg, QueueStats UserCommand)
        {
            int colsRows = (UserCommand == QueueStats.PromptNow) ? FlxConsts.Max_Columns : 255;

            while (arg < 0) arg += colsRows + 1;
            while (arg > colsRows) arg -= (colsRows + 1);

            return arg;
        }

        /// <summary>
        /// Signed column wrap skipped when BlobBounds is set. Example with max 255: num is 128, the
        /// range is -128..127, and 200 becomes 200-256 = -56.
        /// </summary>
        internal static int GetDriveRoots(int arg, bool BlobBounds, QueueStats previousEventKind)
        {
            if (BlobBounds) return arg;

            int colsRows = (previousEventKind == QueueStats.PromptNow) ? FlxConsts.Max_Columns : 255;
            int num = (colsRows + 1) / 2;
            int min = -num;
            int max = num - 1;

            while (arg < min) arg += colsRows + 1;
            while (arg > max) arg -= colsRows + 1;

            return arg;
        }

        /// <summary>
        /// Same signed wrap with the maximum given directly as specialSum. Example with 9: num is
        /// 5, the range is -5..4, and 7 becomes -3.
        /// </summary>
        internal static int GetDockTarget(int arg, int specialSum)
        {
            int num = (specialSum + 1) / 2;
            int min = -num;
            int max = num - 1;

            while (arg < min) arg += specialSum + 1;
            while (arg > max) arg -= specialSum + 1;

            return arg;
        }

        /// <summary>
        /// True only when sheetIndex is 1..SheetCount and row and col are zero-based indexes no
        /// greater than Max_Rows and Max_Columns.
        /// </summary>
        internal static bool LessThanTest(TFormulaCellContext processStage, int sheetIndex, int row, int col)
        {
            if (sheetIndex < 1 || sheetIndex > processStage.Workbook.SheetCount) return false;

            if (row < 0 || row > FlxConsts.Max_Rows
                || col < 0 || col > FlxConsts.Max_Columns) return false;

            return true;
        }

        internal override TParsedTokenKind TokenKind => AllLower;

        /// <summary>
        /// Changes the kind of this instance rather than a copy and returns the same object.
        /// </summary>
        internal override TParsedToken ForController(TParsedTokenKind specialSum, TTokenCache colFunc)
        {
            AllLower = specialSum;
            return this;
        }

        /// <summary>
        /// Tests the kind mapped by MoveToRVA against four kinds. When it matches, Evaluate and
        /// ReadResolution return #REF! and DeleteAsync leaves the kind unchanged.
        /// </summary>
        internal bool GetRowType()
        {
            TParsedTokenKind refType = MoveToRVA(AllLower);
            return refType is TParsedTokenKind.DllImport or TParsedTokenKind.PortStart or TParsedTokenKind.Boundary or TParsedTokenKind.ElementStart;
        }

        /// <summary>
        /// Equality also requires the same current kind, so a reference whose kind DeleteAsync has
        /// shifted differs from an otherwise equal one.
        /// </summary>
        internal override bool GetCursorPos(TParsedToken CXL)
        {
            if (!base.GetCursorPos(CXL)) return false;
            RenderStatus xCellFormulaRef = CXL as RenderStatus;
            if (xCellFormulaRef == null) return false;
            if (xCellFormulaRef.AllLower != AllLower) return false;
            return true;
        }

        /// <summary>
        /// Base resolution: an absolute coordinate (SecondFractional) is returned as stored, and a
        /// relative one gets sub added; FirstFractional and firstPF are ignored here but used by
        /// SimpleRecord's override.
        /// </summary>
        internal virtual int UpdateSearch(int first, bool FirstFractional, bool SecondFractional, int firstPF, int sub)
        {
            return SecondFractional ? first : first + sub;
        }

        internal virtual int Process32First(int first, bool FirstFractional, bool SecondFractional, int firstPF, int second)
        {
            return SecondFractional ? first : first + second;
        }

        /// <summary>
        /// Row resolution reads its offsets from the context: Emails as firstPF and Opcast as sub.
        /// </summary>
        internal int GoAfter(int first, bool FirstFractional, bool SecondFractional, TFormulaCellContext process)
        {
            return UpdateSearch(first, FirstFractional, SecondFractional, process.Emails, process.Opcast);
        }

        /// <summary>
        /// Column resolution reads TestRead as firstPF and ItemProperty as second.
        /// </summary>
        internal int Intersects(int first, bool FirstFractional, bool SecondFractional, TFormulaCellContext process)
        {
            return Process32First(first, FirstFractional, SecondFractional, process.TestRead, process.ItemProperty);
        }

        internal virtual bool IsPartial => false;
        /// <summary>
        /// Only overrides such as SimpleRecord support this; the base throws an internal error.
        /// </summary>
        internal virtual RenderStatus ToLocalTime(int side1, int side2, QueueStats newSor)
        {
            FlxMessages.ThrowException(FlxErr.ErrInternal);
            return null; //can't reach.
        }

        internal virtual void ChangeValue(int n1, int n2, QueueStats newSor)
        {
        }

        /// <summary>
        /// Shifts n by side2 into 0..side3 or calls DeleteAsync. With fixeds and a negative side2,
        /// n inside side1..side1-side2-1 is marked instead. Example: side1 10 and side2 -3 mark n
        /// 10..12 and move n 15 to 12.
        /// </summary>
        internal void GetIntensity(ref int n, int side1, int side2, int side3, bool fixeds)
        {
            // Works in long so that n + side2 cannot overflow int before the range check.
            long arg = n;
            if (fixeds && side2 < 0 && side1 >= 0 && arg >= side1 && arg < side1 - side2)
            {
                DeleteAsync();
                return;
            }

            arg += side2;
            // On deletion n keeps its old value; only the kind records the removal.
            if (arg < 0 || arg > side3)
            {
                DeleteAsync();
                return;
            }
            n = (int)arg;
        }

    }

    /// <summary>
    /// Single-cell reference holding a zero-based Row and Col, each with its own absolute flag.
    /// </summary>
    internal class ConnectionData: RenderStatus

    {
        internal int Row;
        internal short Col;
        internal bool Absrow;
        internal bool Abscol;

        internal ConnectionData(TParsedTokenKind specialSum, int n1, int n2, bool b1, bool b2): base (0, specialSum)
        {
            Row = n1;
            Col = (short)n2;
            Absrow = b1;
            Abscol = b2;
        }

        /// <summary>
        /// Resolves row and column against the context, rejects out-of-sheet results with #REF!,
        /// and passes the cell as a one-cell range to the aggregator.
        /// </summary>
        internal override object Evaluate(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TRangeAggregator useField, TEvalState packageFormat, TEvaluationId handleMap)
        {
            if (GetRowType())
                return TFlxFormulaErrorValue.ErrRef;

            int r1 = GoAfter(Row, Absrow, Absrow, useExceptions);
            int c1 = Intersects(Col, Abscol, Abscol, useExceptions);

            if (!LessThanTest(useExceptions, (int)useExceptions.Sheet, r1, c1))
                return TFlxFormulaErrorValue.ErrRef;

            // The aggregator receives one-based coordinates, hence the +1 on the zero-based
            // values. The sheet serves as both first and last sheet.
            return useField.OnFailed(useExceptions, "", useExceptions.Sheet, useExceptions.Sheet, r1 + 1, c1 + 1, r1 + 1, c1 + 1, packageFormat, handleMap);
        }

        internal override object ReadResolution(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TEvalState packageFormat, TEvaluationId handleMap)
        {
            if (GetRowType())
                return TFlxFormulaErrorValue.ErrRef;

            int r1 = GoAfter(Row, Absrow, Absrow, useExceptions);
            int c1 = Intersects(Col, Abscol, Abscol, useExceptions);

            if (!LessThanTest(useExceptions, (int)useExceptions.Sheet, r1, c1))
                return TFlxFormulaErrorValue.ErrRef;

            // Returns the resolved cell as a one-based TCellRef in place of its value.
            return new TCellRef(useExceptions.Workbook, useExceptions.Sheet, r1 + 1, c1 + 1);
        }

        internal override bool GetCursorPos(TParsedToken CXL)
        {
            if (!base.GetCursorPos(CXL)) return false;
            ConnectionData xCellFormulaRef = CXL as ConnectionData;
            if (xCellFormulaRef == null) return false;
            if (xCellFormulaRef.Row != Row || xCellFormulaRef.Col != Col
                || xCellFormulaRef.Absrow != Absrow || xCellFormulaRef.Abscol != Abscol) return false;
            return true;
        }

        /// <summary>
        /// Resolves Row with arg as firstPF and no extra offset. In the base class this returns Row
        /// unchanged, and SimpleRecord adds arg.
        /// </summary>
        internal int VisitFieldSig(int arg)
        {
            return UpdateSearch(Row, Absrow, Absrow, arg, 0);
        }

        internal int ReplyNotFound(int arg)
        {
            return Process32First(Col, Abscol, Abscol, arg, 0);
        }

        /// <summary>
        /// Marks the reference as removed by moving its kind up by 6, unless GetRowType already
        /// matches.
        /// </summary>
        internal override void DeleteAsync()
        {
            if (GetRowType())
                return;
            AllLower = (TParsedTokenKind)((int)AllLower + 6);
        }

        internal void RootDirectory(int side1, int side2, int side3, bool side4)
        {
            GetIntensity(ref Row, side1, side2, side3, side4);
        }

        /// <summary>
        /// Col is a short, so it is widened for the ref call and cast back afterwards.
        /// </summary>
        internal void GetJsonPadding(int side1, int side2, int side3, bool side4)
        {
            int n = Col;
            GetIntensity(ref n, side1, side2, side3, side4);
            Col = (short)n;
        }

        /// <summary>
        /// Returns a new object because Row, Col and the kind are changed in place.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
            return new ConnectionData(AllLower, Row, Col, Absrow, Abscol);
        }
    }

    /// <summary>
    /// Cell reference whose relative parts are stored as signed offsets: the constructor wraps them
    /// with BeginPutBlock and GetDriveRoots unless the matching flag is absolute.
    /// </summary>
    internal sealed class SimpleRecord : ConnectionData
    {
        internal SimpleRecord(TParsedTokenKind specialSum, int n1, int n2, bool b1, bool b2, QueueStats newSor) : base(specialSum, BeginPutBlock(n1, b1, newSor), GetDriveRoots(n2, b2, newSor), b1, b2)
        {
        }

        /// <summary>
        /// A relative row becomes Row + firstPF + sub wrapped into 0..max with EnsureLoaded, so a
        /// negative offset reaches a valid row. Example with max 65535: offset -3 at firstPF 1
        /// gives 65534.
        /// </summary>
        internal override int UpdateSearch(int first, bool FirstFractional, bool SecondFractional, int firstPF, int sub)
        {
            return FirstFractional ? base.UpdateSearch(first, FirstFractional, SecondFractional, firstPF, sub) : EnsureLoaded(first + firstPF + sub, QueueStats.PromptNow);
        }

        /// <summary>
        /// Column version of UpdateSearch, wrapped with TestRemoveAt.
        /// </summary>
        internal override int Process32First(int first, bool FirstFractional, bool SecondFractional, int firstPF, int EnvironmentReturned)
        {
            return FirstFractional ? base.Process32First(first, FirstFractional, SecondFractional, firstPF, EnvironmentReturned) : TestRemoveAt(first + firstPF + EnvironmentReturned, QueueStats.PromptNow);
        }

        internal override bool IsPartial => true;

        /// <summary>
        /// Unlike ConnectionData, this moves the kind down by 2.
        /// </summary>
        internal override void DeleteAsync()
        {
            if (GetRowType())
                return;

            AllLower = (TParsedTokenKind)((int)AllLower + -2);

        }

        /// <summary>
        /// Builds a plain ConnectionData with concrete coordinates: relative offsets are added to
        /// side1 and side2 and wrapped, and absolute ones are kept.
        /// </summary>
        internal override RenderStatus ToLocalTime(int side1, int side2, QueueStats ParametersJSON)
        {
            // New kind is the low byte of the current kind minus 8.
            int newType = (byte)(int)TokenKind + 36 - 44;
            int newRow = (Absrow ? Row : EnsureLoaded(Row + side1, ParametersJSON));
            int newCol = (Abscol ? Col : TestRemoveAt(Col + side2, ParametersJSON));
            return new ConnectionData((TParsedTokenKind)newType, newRow, newCol, Absrow, Abscol);
        }

        /// <summary>
        /// Shifts only the relative parts and wraps them back into the signed offset range. Absrow
        /// and Abscol are false inside each branch, so the wrap always applies there.
        /// </summary>
        internal override void ChangeValue(int n1, int n2, QueueStats newSor)
        {
            if (!Absrow)
                Row = BeginPutBlock(Row + n1, Absrow, newSor);

            if (!Abscol)
                Col = (short)GetDriveRoots(Col + n2, Abscol, newSor);
        }

        /// <summary>
        /// Values are re-wrapped through the constructor using PromptNow ranges.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
            return new SimpleRecord(AllLower, Row, Col, Absrow, Abscol, QueueStats.PromptNow);
        }

    }

    /// <summary>
    /// Area reference with two corners (Row0,Col0) and (Row1,Col1), each coordinate having its own
    /// absolute flag.
    /// </summary>
    internal class ActionQueue: RenderStatus
    {
        internal int Row0;
        internal int Row1;
        internal short Col0;
        internal short Col1;
        internal bool Absrow0;
        internal bool Absrow1;
        internal bool Abscol0;
        internal bool Abscol1;
        internal ActionQueue(TParsedTokenKind specialSum, int n1, int n2, bool b1, bool b2, int n3, int n4, bool b3, bool b4) : base(0, specialSum)
        {
            Row0 = n1;
            Col0 = (short)n2;
            Absrow0 = b1;
            Abscol0 = b2;
            Row1 = n3;
            Col1 = (short)n4;
            Absrow1 = b3;
            Abscol1 = b4;
        }

        /// <summary>
        /// Both corners must lie inside the sheet; otherwise the result is #REF! before the
        /// aggregator is called.
        /// </summary>
        internal override object Evaluate(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TRangeAggregator useField, TEvalState packageFormat, TEvaluationId handleMap)
        {
            if (GetRowType())
                return TFlxFormulaErrorValue.ErrRef;

            int r0 = GoAfter(Row0, Absrow0, Absrow0, useExceptions);
            int c0 = Intersects(Col0, Abscol0, Abscol0, useExceptions);
            int r1 = GoAfter(Row1, Absrow1, Absrow1, useExceptions);
            int c1 = Intersects(Col1, Abscol1, Abscol1, useExceptions);

            if (!LessThanTest(useExceptions, (int)useExceptions.Sheet, r0, c0))
                return TFlxFormulaErrorValue.ErrRef;

            if (!LessThanTest(useExceptions, (int)useExceptions.Sheet, r1, c1))
                return TFlxFormulaErrorValue.ErrRef;

            return useField.OnFailed(useExceptions, "", useExceptions.Sheet, useExceptions.Sheet, r0 + 1, c0 + 1, r1 + 1, c1 + 1, packageFormat, handleMap);
        }

        internal override object ReadResolution(TParsedTokenList sheetName, TFormulaCellContext useExceptions, TEvalState packageFormat, TEvaluationId handleMap)
        {
            if (GetRowType())
                return TFlxFormulaErrorValue.ErrRef;

            int r0 = GoAfter(Row0, Absrow0, Absrow0, useExceptions);
            int c0 = Intersects(Col0, Abscol0, Abscol0, useExceptions);
            int r1 = GoAfter(Row1, Absrow1, Absrow1, useExceptions);
            int c1 = Intersects(Col1, Abscol1, Abscol1, useExceptions);

            if (!LessThanTest(useExceptions, (int)useExceptions.Sheet, r0, c0))
                return TFlxFormulaErrorValue.ErrRef;

            if (!LessThanTest(useExceptions, (int)useExceptions.Sheet, r1, c1))
                return TFlxFormulaErrorValue.ErrRef;

            // Returns both corners as one-based TCellRef values, first corner first.
            return new TCellRef[] { new TCellRef(useExceptions.Workbook, useExceptions.Sheet, r0 + 1, c0 + 1), new TCellRef(useExceptions.Workbook, useExceptions.Sheet, r1 + 1, c1 + 1) };
        }

        internal override bool GetCursorPos(TParsedToken CXL)
        {
            if (!base.GetCursorPos(CXL)) return false;
            ActionQueue xXRangyFormulaRef = CXL as ActionQueue;
            if (xXRangyFormulaRef == null) return false;
            if (xXRangyFormulaRef.Row0 != Row0 || xXRangyFormulaRef.Col0 != Col0 || xXRangyFormulaRef.Absrow0 != Absrow0 || xXRangyFormulaRef.Abscol0 != Abscol0) return false;
            if (xXRangyFormulaRef.Row1 != Row1 || xXRangyFormulaRef.Col1 != Col1 || xXRangyFormulaRef.Absrow1 != Absrow1 || xXRangyFormulaRef.Abscol1 != Abscol1) return false;
            return true;
        }

        /// <summary>
        /// The four helpers resolve one corner coordinate each, with arg as firstPF and no extra
        /// offset.
        /// </summary>
        internal int ClearChanges(int arg)
        {
            return UpdateSearch(Row0, Absrow0, Absrow0, arg, 0);
        }

        internal int ApplyCookies(int arg)
        {
            return Process32First(Col0, Abscol0, Abscol0, arg, 0);
        }

        internal int SetRequestSync(int arg)
        {
            return UpdateSearch(Row1, Absrow1, Absrow1, arg, 0);
        }

        internal int Search1(int arg)
        {
            return Process32First(Col1, Abscol1, Abscol1, arg, 0);
        }

        internal override void DeleteAsync()
        {
            if (GetRowType())
                return;

            AllLower = (TParsedTokenKind)((int)AllLower + 6);
        }

        /// <summary>
        /// The four shift helpers run GetIntensity on one bound each; column values go through an
        /// int and back to short.
        /// </summary>
        internal void LiteralTest(int n1, int n2, int n3, bool b1)
        {
            GetIntensity(ref Row0, n1, n2, n3, b1);
        }

        internal void NoCycle(int n1, int n2, int n3, bool b1)
        {
            int n = Col0;
            GetIntensity(ref n, n1, n2, n3, b1);
            Col0 = (short)n;
        }


        internal void CheckExponent(int n1, int n2, int n3, bool b1)
        {
            GetIntensity(ref Row1, n1, n2, n3, b1);
        }

        internal void DocumentBody(int n1, int n2, int n3, bool b1)
        {
            int n = Col1;
            GetIntensity(ref n, n1, n2, n3, b1);
            Col1 = (short)n;
        }

        /// <summary>
        /// Adjusts the area's rows when fclRows.RowCount rows are inserted (positive side3) or
        /// removed (negative side3) at fclRows.Top: areas fully inside a removed band are marked,
        /// and other bounds move.
        /// </summary>
        internal void GetAbstract(int side1, int side3, TXlsCellRange fclRows)
        {
            // For IsPartial tokens, only areas with both rows absolute are adjusted.
            if (IsPartial)
            {
                if (!Absrow0 || !Absrow1) 
                    return;
            }

            if (ClearChanges(side1) >= fclRows.Top)
            {
                // Example: Top 5, RowCount 3 and side3 -1 remove rows 5..7, so an area ending at
                // row 7 is marked because 7 < 5 + 3.
                if (SetRequestSync(side1) < fclRows.Top + fclRows.RowCount * -side3)
                {
                    DeleteAsync();
                    return;
                }

                // The top row moves by side3 * RowCount but no higher than Top. Example: Row0 6
                // with Top 5 and offset -3 gives max(-1, -3) = -1, so Row0 becomes 5.
                LiteralTest(fclRows.Top, 
                    Math.Max(fclRows.Top - ClearChanges(side1), side3 * fclRows.RowCount), FlxConsts.Max_Rows, 
                    false);

                // A bottom row at Max_Rows is left in place; a lower one moves by the full offset
                // (row 10 becomes 7 in the example).
                if (SetRequestSync(side1) < FlxConsts.Max_Rows)
                {
                    CheckExponent(fclRows.Top, side3 * fclRows.RowCount, FlxConsts.Max_Rows, 
                        false);
                    return;
                }
            }

            // Area starting above Top: a bottom row at or below Top moves but stays at least
            // Top-1, so removal trims the area rather than emptying it.
            if (SetRequestSync(side1) < FlxConsts.Max_Rows)
                if (SetRequestSync(side1) >= fclRows.Top)
                    CheckExponent(fclRows.Top,
                        Math.Max(fclRows.Top - SetRequestSync(side1) - 1, side3 * fclRows.RowCount), FlxConsts.Max_Rows,
                        false);
        }

        /// <summary>
        /// Column form of GetAbstract using fclCol.Left and ColCount; it has no IsPartial check.
        /// </summary>
        internal void Reload(int side1, int side3, TXlsCellRange fclCol)
        {
            if (ApplyCookies(side1) >= fclCol.Left)
            {
                if (Search1(side1) < fclCol.Left + fclCol.ColCount * -side3)
                {
                    DeleteAsync();
                    return;
                }

                NoCycle(fclCol.Left,
                    Math.Max(fclCol.Left - ApplyCookies(side1), side3 * fclCol.ColCount), FlxConsts.Max_Columns,
                    false);

                if (Search1(side1) < FlxConsts.Max_Columns)
                {
                    DocumentBody(fclCol.Left, side3 * fclCol.ColCount, FlxConsts.Max_Columns,
                        false);
                    return;
                }
            }

            if (Search1(side1) < FlxConsts.Max_Columns)
                if (Search1(side1) >= fclCol.Left)
                    DocumentBody(fclCol.Left, 
                        Math.Max(fclCol.Left - Search1(side1) - 1, side3 * fclCol.ColCount), FlxConsts.Max_Columns,
                        false);
        }

        /// <summary>
        /// Returns a new object because the corners and the kind are changed in place.
        /// </summary>
        internal override TParsedToken TestNoLock()
		{
            return new ActionQueue(AllLower, Row0, Col0, Absrow0, Abscol0, Row1, Col1, Absrow1, Abscol1);
        }
    }
}
