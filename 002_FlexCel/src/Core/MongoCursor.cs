/*
 * Evaluates a formula over two ranges. The first range's top row names criteria columns and its
 * lower rows hold criteria. The second range's top row holds headers and its lower rows hold data.
 * CalcNewSizes reads both ranges and a column selector, then maps criteria headers to data columns
 * by their text (TestParse, Unprotect). CompileResults builds the criteria rows into the shared
 * BaseAuto, and GetMetaInfo then scans the data rows through MembersDefault and GoSomewhere.
 * Subclasses decide through GetFieldSig what to do with each matching row's selected cell and when
 * to stop.
 */
using System;
using System.Data.Common;
using FlexCel.Core;
using System.Globalization;



#nullable disable
namespace FlexCel.Core
{
    internal abstract class MongoCursor : TFunctionToken
    {
        /// <summary>
        /// Sentinel compared against the AsClose result; any other value is an error and is
        /// returned unchanged.
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// GetMetaInfo calls this with the selected cell of each data row that meets the criteria.
        /// A non-null return ends the scan and becomes the result, while null lets the scan
        /// continue.
        /// </summary>
        protected abstract object GetFieldSig(object CompletionData, BaseAuto HasEndTag);
        protected MongoCursor(TParsedTokenKind SpaceId, TFunctionAndCache KnownKeys) : base(3, SpaceId, KnownKeys)
        {
        }

        /// <summary>
        /// Takes from the token list, in order, the criteria range, the column selector and the
        /// data range. It returns an error value, or what GetMetaInfo returns, which is null when
        /// GetFieldSig never returned a value.
        /// </summary>
        internal object CalcNewSizes(TParsedTokenList LastWarning, BaseAuto EmployeeId, TFormulaCellContext IsInfoEnabled, TEvalState AsObjectId, TEvaluationId JobRunTime)
        {
            object range1Obj = LastWarning.TestMonthShift(IsInfoEnabled, AsObjectId, JobRunTime);
            if (range1Obj is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;
            TCellRef firstHelper = null;
            TCellRef lastHelper = null;
            TFlxFormulaErrorValue err = TParsedToken.AsClose(range1Obj, out firstHelper, out lastHelper, TFlxFormulaErrorValue.ErrValue);
            if (err != NoError) return err;

            // Both ends of the range must share Defaulto and FireMethod, otherwise the result is
            // ErrValue.
            if (firstHelper.Defaulto != lastHelper.Defaulto || firstHelper.FireMethod != lastHelper.FireMethod) return TFlxFormulaErrorValue.ErrValue;

            // The range needs a header row plus at least one more row, so a single-row range fails
            // here.
            if (firstHelper.GetterRole >= lastHelper.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            // The selector may be header text or a number; an error value from it is passed
            // through as is.
            object toObj = LastWarning.EvaluateNextWith(IsInfoEnabled, PositionMode.TheDescription, AsObjectId, JobRunTime);
            if (toObj is TFlxFormulaErrorValue) return toObj;
            object range2Obj = LastWarning.TestMonthShift(IsInfoEnabled, AsObjectId, JobRunTime);
            if (range2Obj is TFlxFormulaErrorValue) return TFlxFormulaErrorValue.ErrValue;

            TCellRef fromHelper = null;
            TCellRef toHelper = null;
            err = TParsedToken.AsClose(range2Obj, out fromHelper, out toHelper, TFlxFormulaErrorValue.ErrValue);
            if (err != NoError) return err;

            if (fromHelper.Defaulto != toHelper.Defaulto || fromHelper.FireMethod != toHelper.FireMethod) return TFlxFormulaErrorValue.ErrValue;

            if (fromHelper.GetterRole >= toHelper.GetterRole) return TFlxFormulaErrorValue.ErrValue;

            int startCol = -1;
            // A text selector is matched case-insensitively against the data range's header row,
            // and the first match gives a 1-based position. For data columns 3 to 7, text found in
            // column 5 gives startCol 3.
            if (toObj is string str)
            {
                for (int i = fromHelper.Scrollable; i <= toHelper.Scrollable; i = checked(i + 1))
                {
                    if (string.Equals(str, Convert.ToString(fromHelper.Defaulto.Adjust(fromHelper.FireMethod, fromHelper.GetterRole, i, -1, AsObjectId, JobRunTime), CultureInfo.CurrentCulture), StringComparison.OrdinalIgnoreCase))
                    {
                        startCol = checked(i - fromHelper.Scrollable + 1);
                        break;
                    }
                }
            }
            else
            {
                // A numeric selector is converted using the workbook's 1904 date setting and
                // floored, so 2.9 picks the second column.
                if (!TParsedToken.Whitespace(toObj, out double d, IsInfoEnabled.Dates1904)) return TFlxFormulaErrorValue.ErrValue;
                startCol = checked((int)Math.Floor(d));
            }
            // The position must lie within 1 to the range width; text with no match leaves
            // startCol at -1 and fails here.
            if (startCol <= 0 || startCol > checked(toHelper.Scrollable - fromHelper.Scrollable + 1)) return TFlxFormulaErrorValue.ErrValue;

            // The header map must exist before CompileResults, which uses it to turn criteria
            // headers into data columns.
            Tokens cellValue2Col = TestParse(IsInfoEnabled.Workbook, fromHelper, toHelper, AsObjectId, JobRunTime);
            CompileResults(IsInfoEnabled.Workbook, EmployeeId, firstHelper, lastHelper, cellValue2Col, AsObjectId, JobRunTime, fromHelper.GetterRole);
            // Converts back to an absolute column, so the earlier example gives 3 + 3 - 1 = 5.
            return GetMetaInfo(IsInfoEnabled.Workbook, EmployeeId, fromHelper, toHelper, checked(fromHelper.Scrollable + startCol - 1), AsObjectId, JobRunTime);
        }

        /// <summary>
        /// Maps each non-empty header text in the data range's top row to its absolute column. With
        /// duplicate headers the leftmost column is kept, because later ones are not stored.
        /// </summary>
        private static Tokens TestParse(ExcelFile MagicDate, TCellRef AssignmentsId, TCellRef AcceptCharset, TEvalState UniversalTime, TEvaluationId Uppercase)
        {
            Tokens ret = new Tokens();

            for (int col = AssignmentsId.Scrollable; col <= AcceptCharset.Scrollable; col = checked(col + 1))
            {
                object cellVal = TParsedToken.ReadFile(AssignmentsId.Defaulto.Adjust(AssignmentsId.FireMethod, AssignmentsId.GetterRole, col, -1, UniversalTime, Uppercase), MagicDate.OptionsDates1904);
                if (cellVal != null)
                {
                    string val = Convert.ToString(cellVal, CultureInfo.CurrentCulture);
                    if (val != null && val.Length != 0 && !ret.ContainsKey(val)) ret[val] = col;
                }
            }

            return ret;
        }

        /// <summary>
        /// For each column of the criteria header row, stores the matching data column, or -1 when
        /// the text is not in the map. Index 0 is the criteria range's leftmost column.
        /// </summary>
        private static int[] Unprotect(ExcelFile Include, TCellRef PagePos, TCellRef EncodedMacKey, Tokens CustomState, TEvalState IsCapped, TEvaluationId CurrentHeader)
        {
            int[] ret = new int[checked(EncodedMacKey.Scrollable - PagePos.Scrollable + 1)];
            for (int col = PagePos.Scrollable; col <= EncodedMacKey.Scrollable; col = checked(col + 1))
            {
                string val = Convert.ToString(TParsedToken.ReadFile(PagePos.Defaulto.Adjust(PagePos.FireMethod, PagePos.GetterRole, col, -1, IsCapped, CurrentHeader), Include.OptionsDates1904), CultureInfo.CurrentCulture);
                if (CustomState.TryGetValue(val, out int newCol)) ret[checked(col - PagePos.Scrollable)] = newCol; else ret[checked(col - PagePos.Scrollable)] = -1;
            }

            return ret;
        }

        /// <summary>
        /// Stores one array per criteria row below the header, so rows 1 to 4 give three arrays.
        /// Each array is as wide as the criteria range, but entries are packed from index 0 through
        /// cx. Unused trailing slots stay null, and GoSomewhere treats that as the end of the row.
        /// </summary>
        private static void CompileResults(ExcelFile InKeyword, BaseAuto AddingSnapshot, TCellRef ViewState, TCellRef TriggerFlags, Tokens String2, TEvalState OpenTime, TEvaluationId ContentToShow, int ImageFormats)
        {
            int[] colMap = Unprotect(InKeyword, ViewState, TriggerFlags, String2, OpenTime, ContentToShow);
            AddingSnapshot.StaticField = new EventField[checked(TriggerFlags.GetterRole - ViewState.GetterRole)][];
            int rx = 0;
            for (int r = checked(ViewState.GetterRole + 1); r <= TriggerFlags.GetterRole; r = checked(r + 1))
            {
                int cx = 0;
                AddingSnapshot.StaticField[rx] = new EventField[checked(TriggerFlags.Scrollable - ViewState.Scrollable + 1)];
                for (int c = ViewState.Scrollable; c <= TriggerFlags.Scrollable; c = checked(c + 1))
                {
                    int col2 = colMap[checked(c - ViewState.Scrollable)];
                    // For an unmatched header, the raw cell is read; a formula becomes a
                    // GreenFunction tied to this row and column and to the data range's first row
                    // (ImageFormats).
                    if (col2 < 0)
                    {
                        object value = ViewState.Defaulto.TestFileDoes(ViewState.FireMethod, r, c, -1, OpenTime, ContentToShow);
                        if (value != null)
                        {
                            if (value is TFormula f)
                            {
                                AddingSnapshot.StaticField[rx][cx] = new GreenFunction(f.ReverseOrder, ViewState.Defaulto, ViewState.FireMethod, new TypeTuple(r, 0, c, 0), ImageFormats);
                                cx = checked(cx + 1);
                            }
                            else
                            {
                                // Empty values under an unmatched header are skipped. Any other
                                // constant puts a GsaslException in slot 0 and stops filling the
                                // row.
                                if (TParsedToken.UpdateSeats(value, out bool isEmpty))
                                {
                                    if (isEmpty) continue;
                                }
                                AddingSnapshot.StaticField[rx][0] = new GsaslException();
                                break;
                            }
                        }
                    }
                    else
                    {
                        // For a matched header, the cell value becomes a condition on data column
                        // col2 through RemoveChain.
                        object cellVal1 = TParsedToken.ReadFile(ViewState.Defaulto.Adjust(ViewState.FireMethod, r, c, -1, OpenTime, ContentToShow), InKeyword.OptionsDates1904);
                        if (cellVal1 != null)
                        {
                            AddingSnapshot.StaticField[rx][cx] = SpecBaseBase.RemoveChain(cellVal1, col2, true); cx = checked(cx + 1);
                        }
                    }
                }
                rx = checked(rx + 1);
            }
        }

        /// <summary>
        /// A criteria row passes only if every entry before the first null passes CheckError for
        /// the given data row; an empty or all-null row passes.
        /// </summary>
        private static bool GoSomewhere(ExcelFile Iterators, TEvalState OsVersion, TEvaluationId FirstInWins, int TestRegister, int BundleInit, EventField[] ToDoSynonym)
        {

            for (int i = 0; i < ToDoSynonym.Length; i = checked(i + 1))
            {
                EventField item = ToDoSynonym[i];
                if (item == null) return true;
                if (!item.CheckError(Iterators, OsVersion, FirstInWins, TestRegister, BundleInit)) return false;
            }

            return true;
        }

        /// <summary>
        /// Criteria rows are alternatives, so a data row matches if any one of them passes. With no
        /// criteria rows it never matches.
        /// </summary>
        private static bool MembersDefault(ExcelFile CurrentPalette, TEvalState SignUpLinkText, TEvaluationId Height, BaseAuto History, int SourceBarValue, int BoolPrimitive)
        {
            for (int i = 0; i < History.StaticField.Length; i = checked(i + 1))
            {
                if (GoSomewhere(CurrentPalette, SignUpLinkText, Height, SourceBarValue, BoolPrimitive, History.StaticField[i])) return true;
            }

            return false;
        }

        /// <summary>
        /// Scans the data rows below the header from top to bottom and returns the first non-null
        /// GetFieldSig result, or null after the last row.
        /// </summary>
        private object GetMetaInfo(ExcelFile NoSpellCheck, BaseAuto ViewDispatcher, TCellRef JobFactory, TCellRef ResponseFlag, int LineContent, TEvalState UseDBLocks, TEvaluationId TrimWhiteSpace)
        {
            for (int row = checked(JobFactory.GetterRole + 1); row <= ResponseFlag.GetterRole; row = checked(row + 1))
            {
                if (MembersDefault(JobFactory.Defaulto, UseDBLocks, TrimWhiteSpace, ViewDispatcher, JobFactory.FireMethod, row))
                {
                    // Only matching rows read the cell in the selected column.
                    object cellVal2 = TParsedToken.ReadFile(JobFactory.Defaulto.Adjust(JobFactory.FireMethod, row, LineContent, -1, UseDBLocks, TrimWhiteSpace), NoSpellCheck.OptionsDates1904);
                    object retVal = GetFieldSig(cellVal2, ViewDispatcher);
                    if (retVal != null) return retVal;
                }
            }

            return null;
        }
    }
}
