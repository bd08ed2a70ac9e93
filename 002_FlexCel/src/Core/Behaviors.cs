/*
 * Implements a set of spreadsheet text, number and date formula functions as token classes. Most
 * override Evaluate and pull their arguments from the TParsedTokenList with EvaluateNext in
 * reverse order, last argument first. Any argument that is a TFlxFormulaErrorValue is returned
 * unchanged. When an argument arrives as an object[,] array, the function computes each cell into
 * a result array and wraps it with TParsedToken.SetFullName. The date and time classes move
 * between DateTime and serial doubles through FlxDateTime, passing the cell context's Dates1904
 * flag.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.Globalization;
namespace FlexCel.Core
{
    #region Classes
    /// <summary>
    /// Returns a number as currency text with f decimals.
    /// </summary>
    internal sealed class ReloadBehavior : TFunctionToken
    {
        internal ReloadBehavior(int Scales, TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(Scales, Sizes, Tolerance)
        {
        }

        /// <summary>
        /// Pops the optional digit count f first, then the number. It rounds with StartPeek(n, f)
        /// and formats with the .NET "C" specifier. Because that specifier is limited to 0..15
        /// digits here, any extra digits are added as literal zeros.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            // The default of two digits applies when only the number is given, because then
            // nothing is popped before it.
            int f = 2;
            if (FArgCount > 1)
            {
                object arg2 = Storage.EvaluateNext(Clr, Typename, Address);
                if (arg2 is TFlxFormulaErrorValue) return arg2;
                TFlxFormulaErrorValue error;
                if (!TParsedToken.SpecTestSub(arg2, out f, out error))
                    return error;
            }
            
            // Only an upper bound is checked here. A negative f passes through to StartPeek, and
            // only the format digits are clamped.
            if (f > 127)
                return TFlxFormulaErrorValue.ErrValue;

            object arg1 = Storage.EvaluateNext(Clr, Typename, Address);
            if (arg1 is TFlxFormulaErrorValue) return arg1;
            double n;
            if (!TParsedToken.TryHandleChar(arg1, out n, Clr.Dates1904))
                return TFlxFormulaErrorValue.ErrValue;


            // e is the digit count given to the format string, while f stays unclamped for
            // rounding and padding. For example, f = -2 gives e = 0, and f = 20 gives e = 15.
            int e = f;
            if (e < 0) e = 0;
            if (e > 15) e = 15;

            n = TParsedToken.StartPeek(n, f);
            // The culture is cloned so that the pattern change below is made on a private writable
            // copy rather than on the shared current culture.
            CultureInfo localFormat = (CultureInfo)CultureInfo.CurrentCulture.Clone();
            // The negative-currency layout is overridden only when FlxConsts.Definition is
            // v97_2003. Otherwise the culture's own pattern is kept.
            if (FlxConsts.Definition == TExcelVersion.v97_2003) localFormat.NumberFormat.CurrencyNegativePattern = 12;
            string s = n.ToString("C" + e.ToString(CultureInfo.InvariantCulture), localFormat);
            // This pads the text past the 15 digits that .NET produced. For example, f = 18 gives
            // "C15" output followed by "000".
            if (f > e) s += new string('0', f - e);
            return s;
        }
    }

    /// <summary>
    /// Returns the position of a text inside another, ignoring case.
    /// </summary>
    internal sealed class PrepareFlags : TFunctionToken
    {
        internal PrepareFlags(int Scales, TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(Scales, Sizes, Tolerance)
        {
        }

        /// <summary>
        /// The arguments are, in order, the text to find, the text to search and an optional start
        /// position. They are popped in reverse. Each pop may return an error or give an array
        /// through its out parameter, and arrays switch the function to cell-by-cell evaluation.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            object[,] previous = null;
            object[,] format = null;
            object[,] style = null;
            
            // The start position defaults to 1 when there is no third argument. Otherwise
            // Commands2 fills it or returns an error object.
            int numberFormatipos = 0;
            if (FArgCount > 2)
            {
                object param3 = TParsedToken.Commands2(Storage, Clr, Typename, Address, ref numberFormatipos, out previous);
                if (param3 != null) return param3;
            }
            else numberFormatipos = 1;

            string numberFormatsep = String.Empty;
            object param2 = TParsedToken.EndClearPages(Storage, Clr, Typename, Address, ref numberFormatsep, out format);
            if (param2 != null) return param2;

            string numberFormatstr = String.Empty;
            object param1 = TParsedToken.EndClearPages(Storage, Clr, Typename, Address, ref numberFormatstr, out style);
            if (param1 != null) return param1;

            // If any of the three arguments was an array, OnDeleteLine sizes the result. For each
            // cell, the helpers pick that cell's value from each array or the scalar. When a
            // helper returns false, the remaining work for that cell is skipped.
            if (previous != null || format != null || style != null)
            {
                object[,] result;
                TParsedToken.OnDeleteLine(ref previous, ref format, ref style, numberFormatipos, numberFormatsep, numberFormatstr, out result);

                for (int r = 0; r < result.GetLength(0); r++)
                    for (int c = 0; c < result.GetLength(1); c++)
                    {
                        if (!TParsedToken.EnumerateKeys(ref result, ref previous, r, c, out numberFormatipos)) continue;
                        if (!TParsedToken.SerializeValue(ref result, ref format, r, c, out numberFormatsep)) continue;
                        if (!TParsedToken.SerializeValue(ref result, ref style, r, c, out numberFormatstr)) continue;
                        result[r, c] = GetSignature(numberFormatstr, numberFormatsep, numberFormatipos);
                    }
                return TParsedToken.SetFullName(result);
            }

            return GetSignature(numberFormatstr, numberFormatsep, numberFormatipos);
        }
        /// <summary>
        /// The start position must lie between 1 and the searched text's length plus 1. For "abc",
        /// a start of 4 is accepted and a start of 5 or 0 gives ErrValue. An empty find text
        /// returns the start position itself.
        /// </summary>
        private static object GetSignature(string TableName, string ServiceModel, int NestedRoutes)
        {
            if (NestedRoutes - 1 < 0 || NestedRoutes - 1 > ServiceModel.Length)
                return TFlxFormulaErrorValue.ErrValue;

            if (TableName.Length == 0)
                return (double)NestedRoutes;
     
            // GetExpression is given the 0-based start and a case-insensitive comparison under the
            // current culture. A non-negative return is treated as a 0-based index.
            int sepPos = TypeSerializer.GetExpression(TableName, ServiceModel, NestedRoutes - 1, StringComparison.CurrentCultureIgnoreCase);
                        
            // The result is converted to 1-based. For example, an index of 1 is reported as 2.
            if (sepPos >= 0) return (double)sepPos + 1;

            return TFlxFormulaErrorValue.ErrValue;
        }

    }
    /// <summary>
    /// Formats a value as text using a number format.
    /// </summary>
    internal sealed class StubBehavior : TFunctionToken
    {
        /// <summary>
        /// The base is always given an argument count of 2, so both the value and the format are
        /// required.
        /// </summary>
        internal StubBehavior(TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(2, Sizes, Tolerance)
        {
        }
        /// <summary>
        /// The format text is popped first because it is the second argument. The value is popped
        /// after it.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            object param1 = Storage.EvaluateNext(Clr, Typename, Address);
            if (param1 is TFlxFormulaErrorValue) return param1;

            string nfs = ReactiveList.ValueToText(param1);

            object param2 = Storage.EvaluateNext(Clr, Typename, Address);
            if (param2 is TFlxFormulaErrorValue) return param2;

            double val = 0;
            bool valueIdempotent = false;
            // Only doubles, strings, rich strings and null that convert to a number are replaced
            // by that double. Other kinds that convert keep their original object, so the
            // formatter sees their own type.
            if (TParsedToken.TryHandleChar(param2, out val, Clr.Dates1904))
            {
                valueIdempotent = param2 is double || param2 is string || param2 is TRichString || param2 == null;
                if (valueIdempotent)
                param2 = val;
            }
            // An empty format gives empty text only for those numeric-like values. Other values
            // still go through the formatter.
            if (valueIdempotent && String.IsNullOrEmpty(nfs)) return String.Empty;

            // FlexCelConfig.LocalizedTEXTFunction decides whether format symbols follow the
            // current culture or the invariant culture.
            CultureInfo localFormat = FlexCelConfig.LocalizedTEXTFunction ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture;
            TUIColor col = TUIColor.Empty;
            bool applySpecialFormatting = false;
            bool hasColor = false;
            TAdaptativeFormats formatChange;
            int formatNo;
            // Only the text of the formatter's result is returned. The color, the
            // special-formatting flag, the format number and the adaptive-format outputs are
            // discarded.
            return TFlxNumberFormat.AsRedirect(localFormat, param2, nfs, ref col, null, default(EnumUtils), out hasColor, out applySpecialFormatting, out formatNo, out formatChange, false, "###################", false).ToString();
        }
    }
    /// <summary>
    /// Converts a value or an array to text.
    /// </summary>
    internal sealed class DbUtil : TFunctionToken
    {
        internal DbUtil(int Scales, TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(Scales, Sizes, Tolerance)
        {
        }

        /// <summary>
        /// The optional second argument, the mode, must convert to exactly 0 or 1. Anything else,
        /// including text that does not convert, gives ErrValue.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            double Arguments = 0;

            if (ArgCount > 1)
            {
                object p2 = Storage.EvaluateNext(Clr, Typename, Address);
                if (p2 is TFlxFormulaErrorValue) return p2;

                bool good = TParsedToken.TryHandleChar(p2, out Arguments, Clr.Dates1904);

                if (!good || (Arguments != 0 && Arguments != 1))
                    return TFlxFormulaErrorValue.ErrValue;
            }

            // If the next token waiting in Storage is an MD5Wrapper, the function returns ErrValue
            // before the first argument is evaluated.
            if (Storage.Delete4() is MD5Wrapper)
                return TFlxFormulaErrorValue.ErrValue;

            // Unlike the other functions, the first argument is evaluated with
            // PositionMode.TheDescription rather than plain EvaluateNext.
            object param1 = Storage.EvaluateNextWith(Clr, PositionMode.TheDescription, Typename, Address);
            if (param1 is TFlxFormulaErrorValue) return param1;

            string returnValue;

            object[,] values = param1 as object[,];
            // Array cells are joined row by row, each turned to text by GuidMapping.Update3D. A
            // separator from TestUnixEpoch goes before every cell except the very first.
            if (values != null)
            {
                StringBuilder sb = new StringBuilder();
                for (int r = 0; r < values.GetLength(0); r++)
                    for (int c = 0; c < values.GetLength(1); c++)
                    {
                        if (r != 0 || c != 0)
                            sb.FillProperties(TestUnixEpoch(c, Arguments));
                        string val = GuidMapping.Update3D(Clr, values[r, c], Arguments);
                        sb.FillProperties(val);
                    }
                returnValue = sb.ToString();
            }
            else returnValue = GuidMapping.Update3D(Clr, param1, Arguments);

            // Mode 0 returns the joined text as is. Mode 1 wraps it in the formula tokens that
            // open and close an array.
            if (Arguments == 0) return returnValue;
            return TFormulaMessages.TokenChar(TFormulaToken.fmOpenArray) + returnValue + TFormulaMessages.TokenChar(TFormulaToken.fmCloseArray);
        }

        /// <summary>
        /// Chooses the separator placed before a cell from the mode and the cell's column. Mode 0
        /// ignores the column and gives "; " when the culture decimal separator is ",", or ", "
        /// otherwise. Mode 1 gives a row separator at column 0 and a column separator elsewhere,
        /// switching to "\\" when either would clash with the decimal separator. For a 2x2 array a,
        /// b, c, d with "." as decimal and mode 1, this gives "a,b;c,d" before wrapping.
        /// </summary>
        private static string TestUnixEpoch(int CStateib, double SaveBounds)
        {
            bool SaveBoundsThis = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ",";
            bool SaveBoundsThis2 = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator == ";";

            if (SaveBounds == 0)
            {
                if (SaveBoundsThis) return "; ";
                return ", ";
            }
            else
            {
                if (CStateib == 0)
                {
                    if (SaveBoundsThis2) return "\\";
                    return ";";
                }
                if (SaveBoundsThis) return "\\";
                return ",";
            }
        }
    }
    /// <summary>
    /// Base for functions that return the text before or after a delimiter.
    /// </summary>
    internal abstract class ETaggedRequest : TFunctionToken
    {
        internal ETaggedRequest(int Scales, TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(Scales, Sizes, Tolerance)
        {
        }

        /// <summary>
        /// prms gives starting values for six argument slots, and the GetFreshStats array lists a
        /// kind for each slot. SetPinvokeMap below reads the same six slots by index.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            object[] prms = new object[] { String.Empty, String.Empty, Factory.ElementResult, false, false, TFlxFormulaErrorValue.ErrNA };
            return DeployElevated(Storage, Clr, Typename, Address, ArgCount, ref prms, new GetFreshStats[] { GetFreshStats.HttpPortJson, GetFreshStats.IsAttached, GetFreshStats.Replacement, GetFreshStats.OrderId, GetFreshStats.OrderId, GetFreshStats.Replacement }, false);
        }
        /// <summary>
        /// Recs holds, in order: the text, the delimiters as a string[,], the instance number (a
        /// Factory value means none was given), the punctuation flag, the end-counts-as-match flag
        /// and the value to return when nothing is found.
        /// </summary>
        protected override object SetPinvokeMap(TFormulaCellContext Clr, object[] Recs)
        {
            string buff = (string)Recs[0];
            string[,] words = (string[,])Recs[1];
            int whatToFind = 1;
            if (Recs[2] is TFlxFormulaErrorValue) return Recs[2];
            TFlxFormulaErrorValue error;
            // This is true when Recs[2] holds a real value rather than a Factory marker. Only then
            // is the value converted to an int and checked against the text length. Otherwise the
            // instance number stays 1.
            bool whatToFindIsDefault = !(Recs[2] is Factory);
            if (whatToFindIsDefault && !TParsedToken.SpecTestSub(Recs[2], out whatToFind, out error))
                return error;
            bool skipPunct = (bool)Recs[3];
            bool startAtSelection = (bool)Recs[4];
            // An error placed in the not-found slot is kept as an error object. Any other value is
            // turned into text.
            object whatToReturn = Recs[5] is TFlxFormulaErrorValue? Recs[5] : ReactiveList.ValueToText(Recs[5]);

            // An instance of 0 has no meaning in either direction.
            if (whatToFind == 0)
                return TFlxFormulaErrorValue.ErrValue;

            // An empty delimiter matches at once with length 0, at the start of the text for a
            // positive instance or at its end for a negative one.
            if (CreateIndex(words))
            {
                int startPos = whatToFind > 0 ? 0 : buff.Length;
		            return IsChangeIntent(buff, startPos, 0);
            }
            
            // This check runs after CreateIndex has returned for any null or empty delimiter, so
            // every delimiter read in InvalidateAll is non-null.
            if (whatToFindIsDefault && !InvalidateAll(whatToFind, buff, words))
			   return TFlxFormulaErrorValue.ErrValue;

            // The matcher receives the delimiters, the inverse of the punctuation flag and whether
            // to scan backward. MDCTest1 gives the match length at a position, or a value of 0 or
            // less when there is no match.
            NLogHttpModule wbc = new NLogHttpModule(words, !skipPunct, whatToFind < 0);

            int len = 0;
            int occ = 0;
            
            // For a forward scan, i is advanced at the top of the loop, and after a match it jumps
            // so that the next test starts right after the match, so matches never overlap. For
            // "a--b--c" with delimiter "--" and instance 2, the first match is at 1, i becomes 2,
            // and the second match at 4 gives IsChangeIntent(buff, 4, 2).
            if (whatToFind > 0)
            {
                for (int i = -1; i + 1 < buff.Length; )
                {
                    i++;
                    len = wbc.MDCTest1(buff, i);
                    if (len <= 0) continue;
                    occ++;
                    if (occ == whatToFind) return IsChangeIntent(buff, i, len);
                    i += len - 1;
                }

                // The end of the text counts as one more match of length 0. With "a-b", delimiter
                // "-" and instance 2, this returns IsChangeIntent(buff, 3, 0).
                if (startAtSelection)
                {
                    occ++;
                    if (occ == whatToFind)
                        return IsChangeIntent(buff, buff.Length, 0);
                }
            }
            
            // For a backward scan, the match length found at i is treated as ending at i, so the
            // match starts at i - len + 1. With "a-b-c", delimiter "-" and instance -1, the match
            // is at 3.
            if (whatToFind < 0)
            {
                for (int i = buff.Length; i > 0; )
                {
                    i--;
                    len = wbc.MDCTest1(buff, i);
                    if (len <= 0) continue;
                    occ++;
                    if (occ == -whatToFind) return IsChangeIntent(buff, i - len + 1, len);
                    i -= len - 1;
                }

                // Mirrors the forward case: the start of the text counts as one more match at
                // position 0.
                if (startAtSelection)
                {
                    occ++;
                    if (occ == -whatToFind)
                        return IsChangeIntent(buff, 0, 0);
                }
            }

            // When no match is found, the sixth slot is returned, which defaults to ErrNA.
            return whatToReturn;
        }

        /// <summary>
        /// Returns true when any delimiter is null or empty. An array with no cells returns false.
        /// </summary>
        private bool CreateIndex(string[,] ut)
        {
            //string is empty -> we are using default.
            for (int r = 0; r < ut.GetLength(0); r++)
                for (int c = 0; c < ut.GetLength(1); c++)
                    if (String.IsNullOrEmpty(ut[r, c])) return true;
            return false;
        }

        /// <summary>
        /// Returns true when at least one delimiter plus the absolute instance number fits within
        /// the text length plus 1. For a text of length 5 and instance 3, "--" passes because 2 + 3
        /// ≤ 6, while a 4-character delimiter alone fails because 7 &gt; 6.
        /// </summary>
        private static bool InvalidateAll(int AbandonAppend, string AssemblyId, string[,] GCFinalize)
        {
            if (GCFinalize == null) return false;

            for (int r = 0; r < GCFinalize.GetLength(0); r++)
                for (int c = 0; c < GCFinalize.GetLength(1); c++)
                    if (GCFinalize[r, c].Length + Math.Abs(AbandonAppend) <= AssemblyId.Length + 1) return true;

            return false;
        }

        /// <summary>
        /// Subclasses build the returned text from the source text, the match start and the match
        /// length.
        /// </summary>
        internal abstract string IsChangeIntent(string JestMockThis, int TotalFrames, int CleanReceiptBody);
    }
    /// <summary>
    /// Holds four ints. The constructor assigns its parameters to the fields in declaration order.
    /// </summary>
    internal struct CompileResult
    {
        public int DelegateTypes;
        public int BuffPosition;
        public int LessThan;
        public int Cres3;

        public CompileResult(int Var, int DuplicateAssemblyReferenceDetector, int MethodHasNoSignature, int MethodHasNoName)
        {
            DelegateTypes = Var;
            BuffPosition = DuplicateAssemblyReferenceDetector;
            LessThan = MethodHasNoSignature;
            Cres3 = MethodHasNoName;
        }
    }
    /// <summary>
    /// Converts text to a number.
    /// </summary>
    internal sealed class NullDispatcher : TFunctionToken
    {
        internal NullDispatcher(TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(1, Sizes, Tolerance)
        {
        }

        /// <summary>
        /// Takes exactly one argument. SetMode reports whether it is an array and, if so, supplies
        /// the value cells and a result array of the same shape.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            object param1 = Storage.EvaluateNext(Clr, Typename, Address);
            if (param1 is TFlxFormulaErrorValue) return param1;


            object[,] result;
            object[,] values;
            if (TParsedToken.SetMode(param1, out result, out values))
            {
                for (int r = 0; r < result.GetLength(0); r++)
                    for (int c = 0; c < result.GetLength(1); c++)
                        result[r, c] = MakePrimitive(values[r, c], Clr.Dates1904);
                return TParsedToken.SetFullName(result);
            }
            return MakePrimitive(param1, Clr.Dates1904);
        }
 
        /// <summary>
        /// Empty text and booleans give ErrValue. Other text is parsed first as a number in the
        /// current culture and then as a date, which is turned into a serial value. A DateTime is
        /// turned into a serial value directly, and any other value goes through TryHandleChar.
        /// </summary>
        private static object MakePrimitive(object Mode, bool TokenChecker)
        {
            string s = Mode as string;
            if (s != null)
            {
                if (s.Length == 0) return TFlxFormulaErrorValue.ErrValue;

                double dResult = 0;
                if (BaseType.TryParseNumber(s, CultureInfo.CurrentCulture, out dResult))
                    return dResult;

                DateTime d;
                if (BaseType.TryParseDate(s, TokenChecker, out d))
                    return FlxDateTime.ToOADate(d, TokenChecker);

                //boolean values are not valid here.
                return TFlxFormulaErrorValue.ErrValue;
            }
            if (Mode is bool)
                return TFlxFormulaErrorValue.ErrValue;
            if (Mode is DateTime)
                return FlxDateTime.ToOADate((DateTime)Mode, TokenChecker);

            double val = 0;
            if (TParsedToken.TryHandleChar(Mode, out val, TokenChecker))
                return val;
            
            return TFlxFormulaErrorValue.ErrValue;
        }
     
    }
    /// <summary>
    /// Converts text to a number using the given decimal and group separators.
    /// </summary>
    internal sealed class LinearClamped : TFunctionToken
    {
        internal LinearClamped(int Scales, TParsedTokenKind Sizes, TFunctionAndCache Tolerance)
            : base(Scales, Sizes, Tolerance)
        {
        }

        /// <summary>
        /// The arguments are the text, then an optional decimal separator, then an optional group
        /// separator, popped in reverse. A missing separator comes from the current culture, and
        /// cDefault is set only when the group separator was not given.
        /// </summary>
        internal override object Evaluate(TParsedTokenList Storage, TFormulaCellContext Clr, TRangeAggregator Matrix, TEvalState Typename, TEvaluationId Address)
        {
            char newDecimal;
            char newGroup;
            char[,] newGroupArr = null;
            char[,] mask = null;
            bool cDefault = false;
            object pEmpty = null;
            object any = null;
            if (FArgCount > 2)
            {
                // WordFromBlank returns false only for an error argument, which is kept in pEmpty
                // to be returned later.
                if (!WordFromBlank(Storage, Clr, Typename, Address, out newGroup, out mask, out pEmpty)) { mask = null; newGroup = '\0'; }
            }
            else
            {
                newGroup = TestOneMinKey(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
                cDefault = true;
            }

            if (FArgCount > 1)
            {
                if (!WordFromBlank(Storage, Clr, Typename, Address, out newDecimal, out newGroupArr, out any)) { newGroupArr = null; newDecimal = '\0'; }
            }
            else
            {
                newDecimal = TestOneMinKey(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
            }

            object param1 = Storage.EvaluateNext(Clr, Typename, Address);
            if (param1 is TFlxFormulaErrorValue) return param1;

            // Separator errors are reported only after the first argument has also been popped. An
            // error in the first argument wins, then one in the decimal argument, then one in the
            // group argument.
            if (any != null) return any;
            if (pEmpty != null) return pEmpty;

            object[,] result;
            object[,] values;
            // The function works cell by cell when the text or either separator is an array.
            // Scalars are treated as 1x1 arrays, and the result takes the largest size in each
            // dimension.
            if (TParsedToken.IsBaseProperty(param1, out values) || newGroupArr != null || mask != null)
            {
                IsCoreTable(ref values, ref newGroupArr, ref mask, param1, newDecimal, newGroup, out result);
                for (int r = 0; r < result.GetLength(0); r++)
                    for (int c = 0; c < result.GetLength(1); c++)
                    {
                        object v;
                        char g, n;
                        if (!TParsedToken.OnPaste(ref result, ref values, r, c, out v)) continue;
                        if (!TParsedToken.CheckNotNull(ref result, ref newGroupArr, r, c, out g)) continue;
                        if (!TParsedToken.CheckNotNull(ref result, ref mask, r, c, out n)) continue;

                        result[r, c] = ForwardRequest(v, g, n, Clr.Dates1904, cDefault);
                    }
                return TParsedToken.SetFullName(result);
            }

            return ForwardRequest(param1, newDecimal, newGroup, Clr.Dates1904, cDefault);
        }
        
        /// <summary>
        /// Raises both sizes to at least 1 and then to the array's own sizes. The first ref tracks
        /// dimension 0 and the second tracks dimension 1. A 3x1 value array with a 1x2 separator
        /// array gives 3x2.
        /// </summary>
        internal static void AddIssue(char[,] Meta, ref int SuspendedThreadsIterStack, ref int Classroom)
        {
            if (SuspendedThreadsIterStack < 1) SuspendedThreadsIterStack = 1;
            if (Classroom < 1) Classroom = 1;

            if (Meta == null) return;
            if (Meta.GetLength(0) > SuspendedThreadsIterStack) SuspendedThreadsIterStack = Meta.GetLength(0);
            if (Meta.GetLength(1) > Classroom) Classroom = Meta.GetLength(1);
        }
        /// <summary>
        /// SetName turns the main value into an array in Map, and any separator that was a single
        /// character becomes a 1x1 array. This gives every input the same shape for the per-cell
        /// helpers.
        /// </summary>
        private void IsCoreTable(ref object[,] Map, ref char[,] Decimals, ref char[,] MoreDecimals, object MainTable, char DecimalSep, char GroupSep, out object[,] Result)
        {
            TParsedToken.SetName(ref Map, MainTable);

            GetCurrentKey(ref Decimals, DecimalSep);
            GetCurrentKey(ref MoreDecimals, GroupSep);

            int rows = 1;
            int cols = 1;
            TParsedToken.OnInlineInt32(Map, ref cols, ref rows);
            AddIssue(Decimals, ref cols, ref rows);
            AddIssue(MoreDecimals, ref cols, ref rows);

            Result = new object[cols, rows];
        }
        /// <summary>
        /// Pops one separator argument. An error goes to err and the method returns false. An array
        /// fills arr1 with the first character of each cell, and a scalar sets newGroup.
        /// </summary>
        private bool WordFromBlank(TParsedTokenList Storage, TFormulaCellContext Clr, TEvalState Typename, TEvaluationId Address, out char newGroup, out char[,] arr1, out object err)
        {
            err = null;
            arr1 = null;
            newGroup = '\0';

            object param2 = Storage.EvaluateNext(Clr, Typename, Address);
            if (param2 is TFlxFormulaErrorValue) { err = param2; return false; }

            object[,] values;
            if (RemoveFlag(param2, out arr1, out values))
            {
                for (int r = 0; r < arr1.GetLength(0); r++)
                    for (int c = 0; c < arr1.GetLength(1); c++)
                        arr1[r, c] = TestOneMinKey(values[r, c]);
            }
            else
                newGroup = TestOneMinKey(param2);
            return true;
        }

        /// <summary>
        /// Wraps a single character in a 1x1 array, but only when no array was supplied.
        /// </summary>
        internal static void GetCurrentKey(ref char[,] SuspendedMethodFromGroup, char SuspendedMethodResult)
        {
            if (SuspendedMethodFromGroup == null)
            {
                SuspendedMethodFromGroup = new char[1, 1];
                SuspendedMethodFromGroup[0, 0] = SuspendedMethodResult;
            }
        }
        /// <summary>
        /// A Factory value or empty text gives '\0', which ForwardRequest later rejects. Otherwise
        /// only the first character is kept, so a longer separator is cut to its first character.
        /// </summary>
        private static char TestOneMinKey(object CapCube)
        {
            if (CapCube is Factory)
                return '\0';
            string val = ReactiveList.ValueToText(CapCube);
            if (String.IsNullOrEmpty(val))
                return '\0';

            return val[0];
        }
        /// <summary>
        /// Returns false for anything that is not an object[,]. Otherwise it allocates a char array
        /// of the same shape, left as '\0' until the caller fills it.
        /// </summary>
        internal static bool RemoveFlag(object CommandName, out char[,] SuspendedMethodBefore, out object[,] SuspendedMethodAfter)
        {
            SuspendedMethodAfter = null;
            SuspendedMethodBefore = null;
            SuspendedMethodAfter = CommandName as object[,];
            if (SuspendedMethodAfter == null) return false;

            SuspendedMethodBefore = new char[SuspendedMethodAfter.GetLength(0), SuspendedMethodAfter.GetLength(1)];
            return true;
        }

        /// <summary>
        /// Time is the decimal separator and Result is the group separator. The text is first
        /// rewritten so that it uses those characters, then group characters and percent or sign
        /// marks are removed, and finally it is parsed with a culture clone that uses the same two
        /// characters.
        /// </summary>
        private static object ForwardRequest(object TestCommand, char Time, char Result, bool Childs, bool I)
        {
                    
            if (Result == '\0')
                return TFlxFormulaErrorValue.ErrValue;

            if (Time == '\0')
                return TFlxFormulaErrorValue.ErrValue;

            // This applies only when the group separator was defaulted. With a culture that uses
            // "." for groups and "," for decimals, a decimal of "." matches the culture group
            // separator, so the group switches to ",".
            if (I && Time == Result)
            { //we autoswap decimal and grouping when both are the same.
				if (Time.ToString() == CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
					Result = TestOneMinKey(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator);
				else 
					Result = TestOneMinKey(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator);
            }

            // Equal separators cannot be told apart, so they are rejected after the swap attempt.
            if (Time == Result)
                return TFlxFormulaErrorValue.ErrValue;

            double val = 0;
            string s = TestCommand as string;
            if (s != null)
            {
                s = s.Replace(" ", ""); //in case something is converted to text and back.

                // The culture's decimal separator is rewritten to the requested one unless the
                // requested group character is itself the culture decimal separator or the
                // requested decimal character is a digit.
                if (Result.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator && !Char.IsNumber(Time))
                    s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, Time.ToString());

                // The culture's group separator is rewritten to the requested one unless that
                // would turn it into the requested decimal separator.
                if (Time.ToString() != CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator)
                    s = s.Replace(CultureInfo.CurrentCulture.NumberFormat.NumberGroupSeparator, Result.ToString());

                int lastGroupSeparatorPos = s.LastIndexOf(Result);
                int lastDecimalPos = s.LastIndexOf(Time);

                // A group separator after the decimal separator is rejected. With a culture using
                // "." for decimals and "," for groups, and those same separators requested,
                // "1.234,5" has "," at 5 after "." at 1 and gives ErrValue.
                if (lastGroupSeparatorPos >= 0 && lastDecimalPos >= 0 && lastGroupSeparatorPos > lastDecimalPos)
                    return TFlxFormulaErrorValue.ErrValue;

                s = s.Replace(Result.ToString(), "");

                bool x;
                double percents = ReadPIMapping(ref s, out x);
                // Text that is empty after stripping gives 0, unless a sign was the only thing in
                // it. So "" and "%" give 0, while "+" gives ErrValue.
                if (s.Length == 0)
                {
                    if (x) return TFlxFormulaErrorValue.ErrValue;
                    return 0;
                }

                double dResult = 0;
                DateTime d;

                // All three decimal and group separator pairs are set, so the parse below uses the
                // requested characters in every number style.
                CultureInfo numDecSep = (CultureInfo)CultureInfo.CurrentCulture.Clone();
                numDecSep.NumberFormat.NumberDecimalSeparator = Time.ToString();
                numDecSep.NumberFormat.CurrencyDecimalSeparator = Time.ToString();
                numDecSep.NumberFormat.PercentDecimalSeparator = Time.ToString();
                numDecSep.NumberFormat.NumberGroupSeparator = Result.ToString();
                numDecSep.NumberFormat.CurrencyGroupSeparator = Result.ToString();
                numDecSep.NumberFormat.PercentGroupSeparator = Result.ToString();

                // The parsed number is scaled by the factor from ReadPIMapping, which also carries
                // the sign that was stripped.
                if (BaseType.TryParseNumber(s, numDecSep, out dResult))
                    return dResult * percents;

                if (BaseType.TryParseDate(s, Childs, out d))
                    return FlxDateTime.ToOADate(d, Childs);

                //boolean values are not valid here.
                return TFlxFormulaErrorValue.ErrValue;
            }
            if (TestCommand is bool)
                return TFlxFormulaErrorValue.ErrValue;
            if (TestCommand is DateTime)
                return FlxDateTime.ToOADate((DateTime)TestCommand, Childs);

            if (TParsedToken.TryHandleChar(TestCommand, out val, Childs))
                return val;

            return TFlxFormulaErrorValue.ErrValue;
        }
        /// <summary>
        /// Strips a leading sign, leading percent signs and trailing percent signs from the text
        /// and returns the factor they stand for. L reports whether a sign was seen. Examples: "-5"
        /// gives "5" and -1, "+%50" gives "50" and 0.01, and "5%%" gives "5" and 0.0001.
        /// </summary>
        private static double ReadPIMapping(ref string Ignores, out bool L)
        {
            double divisor = 1;

            L = false;
            int skip = 0;
            //we want to skip names like +%50 -> if we do not skip the +, we will ask for the replace of the %, and it will result in true -> divide by 100
            if (Ignores.Length > 0 && (Ignores[0] == '-' || Ignores[0] == '+'))
            {
                if (Ignores[0] == '-')
                    divisor = -divisor;
                skip++;
                L = true;
            }

            int skip1 = 0;
            while (Ignores.Length > skip && Ignores[skip] == '%')
            {
                skip++;
                skip1++;
                // A second leading percent returns 1 before the Substring call, leaving the text
                // unchanged so that the parse sees the percent signs.
                if (skip1 > 1) return 1;
                divisor /= 100.0;
            }

            Ignores = Ignores.Substring(skip);

            int skipEnd = 0;
            while (Ignores.Length > skipEnd && Ignores[Ignores.Length - 1 - skipEnd] == '%')
            {
                skipEnd++;
                divisor /= 100.0;
            }

            Ignores = Ignores.Substring(0, Ignores.Length - skipEnd);

            // With no sign and no percent signs, the factor is 1. With a sign only, it is 1 or -1.
            if (skip + skipEnd == 0) return 1;

            return divisor;
        }
    }
    /// <summary>
    /// Converts a text to a date.
    /// </summary>
    internal sealed class OAuthControl : BoolConstant
    {
        internal OAuthControl(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(Sizes, Match)
        {
        }
        /// <summary>
        /// Parses the text as a date and keeps only the whole-day part of its serial value. Text
        /// that does not parse gives ErrValue.
        /// </summary>
        protected override object ParseScript(string Comment, bool CanExecuteInit)
        {
            DateTime D;
            if (!BaseType.TryParseDate(Comment, CanExecuteInit, out D))
                return TFlxFormulaErrorValue.ErrValue;
            return Math.Floor(FlxDateTime.ToOADate(D, CanExecuteInit));
        }
    }    

    /// <summary>
    /// Returns the day of a date.
    /// </summary>
    internal sealed class TabStrip : TUnaryNumberFunction
    {
        internal TabStrip(TParsedTokenKind ReloadBehavior, TFunctionAndCache Match)
            : base(ReloadBehavior, Match)
        {
        }
        /// <summary>
        /// Converts the serial value to a DateTime and returns its day of the month as a double.
        /// </summary>
        protected override object MinusKey1(double HasFired, bool IsArg)
        {
            return (double)FlxDateTime.FromOADate(HasFired, IsArg).Day;
        }
    }
    /// <summary>
    /// Returns the year of a date.
    /// </summary>
    internal sealed class CountedTagger : TUnaryNumberFunction
    {
        internal CountedTagger(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(Sizes, Match)
        {
        }

        /// <summary>
        /// Same conversion as the day function, returning the year as a double.
        /// </summary>
        protected override object MinusKey1(double Date, bool CanExecuteInit)
        {
            return (double)FlxDateTime.FromOADate(Date, CanExecuteInit).Year;
        }
    }
    /// <summary>
    /// Builds a time from hours, minutes and seconds.
    /// </summary>
    internal sealed class RestFnImpl : EntityProperty
    {
        internal RestFnImpl(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(3, Sizes, Match)
        {
        }

        /// <summary>
        /// Index 0 feeds the seconds, index 1 the minutes and index 2 the hours. Excess seconds
        /// carry into minutes, excess minutes carry into hours, and hours wrap at 24. Seconds 90,
        /// minutes 59 and hours 25 give 02:00:30, which is 7230/86400 ≈ 0.08368 of a day.
        /// </summary>
        protected override object CommitAll(double[] AssemblyId, bool ReplaceIssuer)
        {
            TFlxFormulaErrorValue error;
            int SendInt32;
            if (!TParsedToken.ApplyInputType(AssemblyId[0], out SendInt32, out error)) return TFlxFormulaErrorValue.ErrNum;
            int Minutes;
            if (!TParsedToken.ApplyInputType(AssemblyId[1], out Minutes, out error)) return TFlxFormulaErrorValue.ErrNum;
            int Hours;
            if (!TParsedToken.ApplyInputType(AssemblyId[2], out Hours, out error)) return TFlxFormulaErrorValue.ErrNum;

            DateTime d = new DateTime(1, 1, 1, (Hours + (Minutes + SendInt32 / 60) / 60) % 24, (Minutes + SendInt32 / 60) % 60, SendInt32 % 60);
            double retVal = FlxDateTime.ToOADate(d, false, false);
            // Subtracting the floor keeps only the fraction of the day, which removes the base
            // date of year 1.
            return retVal - Math.Floor(retVal);
        }
    }
    /// <summary>
    /// Converts a text to a time.
    /// </summary>
    internal sealed class ConstantFold : BoolConstant
    {
        internal ConstantFold(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(Sizes, Match)
        {
        }
        protected override object ParseScript(string Carriers, bool CanExecuteInit)
        {
            DateTime D;
            if (!BaseType.TryParseDate(Carriers, CanExecuteInit, out D))
                return TFlxFormulaErrorValue.ErrValue;
            // The whole-day part is subtracted, so only the time of day, from 0 up to but not
            // including 1, is returned.
            return FlxDateTime.ToOADate(D, CanExecuteInit, false) - Math.Floor(FlxDateTime.ToOADate(D, CanExecuteInit, false));
        }
    }
    /// <summary>
    /// Returns the hour of a date.
    /// </summary>
    internal sealed class RatioOps : TUnaryNumberFunction
    {
        internal RatioOps(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(Sizes, Match)
        {
        }     
        /// <summary>
        /// Returns the hour (0 to 23) of the converted DateTime as a double.
        /// </summary>
        protected override object MinusKey1(double Date, bool CanExecuteInit)
        {
            return (double)FlxDateTime.FromOADate(Date, CanExecuteInit).Hour;
        }
    }
    /// <summary>
    /// Returns the minute of a date.
    /// </summary>
    internal sealed class Department : TUnaryNumberFunction
    {
        internal Department(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(Sizes, Match)
        {
        }
        /// <summary>
        /// Returns the minute (0 to 59) of the converted DateTime as a double.
        /// </summary>
        protected override object MinusKey1(double DateTime, bool Use1904Date)
        {
            return (double)FlxDateTime.FromOADate(DateTime, Use1904Date).Minute;
        }
    }
    /// <summary>
    /// Returns the second of a date.
    /// </summary>
    internal sealed class TcpType : TUnaryNumberFunction
    {
        internal TcpType(TParsedTokenKind Sizes, TFunctionAndCache Match)
            : base(Sizes, Match)
        {
        }

        /// <summary>
        /// Returns the second (0 to 59) of the converted DateTime as a double. Fractions of a
        /// second are dropped by DateTime.Second.
        /// </summary>
        protected override object MinusKey1(double Date, bool Use1904Date)
        {
            return (double)FlxDateTime.FromOADate(Date, Use1904Date).Second;
        }
    }
    #endregion
}
