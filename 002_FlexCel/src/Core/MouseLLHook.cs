/*
 * Finds a value in a worksheet column range or in the first column of a 2-D array, then returns
 * something read from the winning position. There are two strategies. A linear scan
 * (ConvertImport, InitConnect) returns the first match, or else the best ExactOrLarger or
 * ExactOrSmaller candidate. A binary search (CheckModifier and WithSchedule, IncludeType and
 * IsDigit2) assumes sorted data and, on an equal hit, walks to the first or last equal entry. The
 * search code only picks an index; a Func<int, object> callback built from TestClassMap or
 * WriteEnum turns it into the result. Search values and candidates both pass through
 * TParsedToken.ReadFile before comparison.
 */
using System;
using System.Linq;
using FlexCel.Core;

namespace FlexCel.Core
{
	/// <summary>
	/// The class declares no fields, so each search works only from its parameters and the base
	/// class's hooks.
	/// </summary>
	internal class MouseLLHook : ScriptPack
	{
        internal MouseLLHook(int aId, TParsedTokenKind aNode, TFunctionAndCache aAuthority) :
            base(aId, aNode, aAuthority) { }

        /// <summary>
        /// Reads the cell at position vCol + vRowCount - 1 through Adjust, passing vDateMode as
        /// Adjust's second argument; the override lambdas fill vDateMode with the index the search
        /// chose. For example, vCol = 3 and vRowCount = 2 target position 4, which gives #REF! once
        /// vLastRow is below 4. The checked sum throws OverflowException rather than wrapping.
        /// </summary>
        [return: Alias("TFormulaValue")]
        private static object TestClassMap(ExcelFile vXlsFile, int vRow, int vCol, int vLastRow, int vRowCount, TEvalState vCalcEngine, TEvaluationId vCol0DateMode, int vDateMode)
        {
            if (checked(vCol + vRowCount - 1) > vLastRow) return TFlxFormulaErrorValue.ErrRef;

            return vXlsFile.Adjust(vRow, vDateMode, checked(vCol + vRowCount - 1), -1, vCalcEngine, vCol0DateMode);
        }

        /// <summary>
        /// Treats vIdx as a 1-based column of vArray and clcPartRow as the row the search picked.
        /// With 3 columns, vIdx = 3 reads column 2, while vIdx = 0 or 4 gives #REF! instead of an
        /// IndexOutOfRangeException; the row itself is not range-checked here.
        /// </summary>
        public static object WriteEnum(object[,] vArray, int vIdx, int clcPartRow)
        {
            if (checked(vIdx - 1 >= vArray.GetLength(1) || vIdx - 1 < 0)) return TFlxFormulaErrorValue.ErrRef;
            return vArray[clcPartRow, checked(vIdx - 1)];
        }

        /// <summary>
        /// Linear sheet search in Wildcard mode, in forward order, with #N/A when nothing matches;
        /// the callback reads the result through TestClassMap.
        /// </summary>
        protected override object ReflectCoord(ExcelFile aChild, int aRow, int aCol, int aLastRow, int aRowCount, int aProcessedLength, object aText, int aTimedFindText,
            TEvalState aCalcEngine, TEvaluationId aCol0DateMode)
        {
           return ConvertImport(aChild, aRow, aCol, aLastRow, aRowCount, aProcessedLength, aText, aCalcEngine, aCol0DateMode, false, TLookupMatchMode.Wildcard, TFlxFormulaErrorValue.ErrNA,
                aIndex => TestClassMap(aChild, aRow, aLastRow, aProcessedLength, aTimedFindText, aCalcEngine, aCol0DateMode, aIndex));
        }

        /// <summary>
        /// Linear scan of a sheet column range. The Identifier may answer at once; otherwise rows
        /// are read one by one and the first match is returned through vReadAbc. With no match,
        /// ExactOrLarger and ExactOrSmaller return the best candidate tracked by ScheduleTimer, and
        /// the other modes return vDefaultValue.
        /// </summary>
        public static object ConvertImport(ExcelFile vXlsFile, int vCol, int vRow, int vLastRow, int vProcessedLength, int vRowCount, object vText, TEvalState vCalcEngine, TEvaluationId vCol0DateMode, bool clcTestABC,
            TLookupMatchMode vFindInt32, object vDefaultValue, Func<int, object> vReadAbc)
        {
            // The search value is normalised with the workbook's 1904 date setting, the same call
            // every cell read below gets, so both sides compare in one form.
            object iAreaWasNeverRegular = TParsedToken.ReadFile(vText, vXlsFile.OptionsDates1904);
            int iRowF = 0;
            int iRowL = 0;
            // The bounds go to SendRunnerPage by ref, so every later use of vRow, vLastRow,
            // vProcessedLength and vRowCount sees the values it leaves.
            TParsedToken.SendRunnerPage(ref iRowF, ref iRowL, ref vRow, ref vLastRow, ref vProcessedLength, ref vRowCount);
            bool iCheckAmbiguity = vFindInt32 == TLookupMatchMode.ExactOrLarger || vFindInt32 == TLookupMatchMode.ExactOrSmaller; //if binary searching can't fiind it, the regular ol' way will finish the job.

            int idx;
            // A hit from the Identifier returns straight away with its index and skips the scan.
            if (vXlsFile.Identifier != null && vXlsFile.Identifier.Nonnegative(vCol, vRow, vLastRow, vProcessedLength, vRowCount, iAreaWasNeverRegular, clcTestABC, out idx))
            {
                return vReadAbc(idx);
            }
            if (iCheckAmbiguity && vXlsFile.Identifier != null)
            {
                vXlsFile.Identifier.PauseJobs(vCol, vRow, vLastRow, vProcessedLength, vRowCount, clcTestABC);
            }

            //Ok, now that we have deferred compiled  the ones we could, we are going to have to brute force search
            //the rest.
            int clcMaxRow = Math.Min(vProcessedLength, checked(vXlsFile.GetRowCount(vCol) + 1)); //+1 very important in omega searches.
            // The scan always covers at least vRow. With vRow = 5 and a column of 2 rows, Math.Min
            // gives at most 3, which is raised to 5 so one row is still read.
            if (clcMaxRow < vRow) clcMaxRow = vRow;

            int vFirstRow = vRow;
            int clcFirstStringVal = checked(vRow - 1);
            object vCurrentVal = null;
            int lastGoodIndex = -1;

            // Resuming applies to Exact, ExactOrLarger and ExactOrSmaller, and to Wildcard only
            // when Supervise returns false for the search value.
            if (vXlsFile.Identifier != null && TestAmbiguous(vFindInt32, iAreaWasNeverRegular))
            {
                clcFirstStringVal = vXlsFile.Identifier.DoDecompile(vCol, vRow, vLastRow, vProcessedLength, vRowCount, clcTestABC, checked(vRow - 1));
                vFirstRow = checked(clcFirstStringVal + 1);

                // The approximate modes also take their starting best value and index from
                // ForEachFormat (true for ExactOrLarger, false for ExactOrSmaller), so a candidate
                // from the skipped rows can still win after the loop.
                if (vFindInt32 == TLookupMatchMode.ExactOrLarger) vCurrentVal = vXlsFile.Identifier.ForEachFormat(vCol, vRow, vLastRow, vProcessedLength, vRowCount, clcTestABC, iAreaWasNeverRegular, true, out lastGoodIndex);
                else if (vFindInt32 == TLookupMatchMode.ExactOrSmaller) vCurrentVal = vXlsFile.Identifier.ForEachFormat(vCol, vRow, vLastRow, vProcessedLength, vRowCount, clcTestABC, iAreaWasNeverRegular, false, out lastGoodIndex);
            }

            for (int i = vFirstRow; i <= clcMaxRow; i = checked(i + 1))
            {
                // A reverse search maps the loop counter onto the range backwards. For example,
                // with vRow = 2 and clcMaxRow = 5, i = 2 reads row 5 and i = 5 reads row 2. The first
                // row read stands for the empty rows after the used ones, the last row of the range first.
                int iAdjustedI = clcTestABC ? (i == vRow ? vProcessedLength : checked(vRow + clcMaxRow - i)) : i;

                object iTextThatIsString = TParsedToken.ReadFile(vXlsFile.Adjust(vCol, iAdjustedI, vLastRow, -1, vCalcEngine, vCol0DateMode), vXlsFile.OptionsDates1904);
                if (vXlsFile.Identifier != null && i > clcFirstStringVal)
                {
                    // Passes the mapped row, the loop counter and whether the search is
                    // approximate.
                    vXlsFile.Identifier.TestLengthNine(vCol, vRow, vLastRow, vProcessedLength, vRowCount, clcTestABC, iAdjustedI, iTextThatIsString, i, iCheckAmbiguity);
                }

                // The third argument turns on pattern matching only in Wildcard mode; the first
                // match ends the search with the mapped row.
                if (IsReferenced(iTextThatIsString, iAreaWasNeverRegular, vFindInt32 == TLookupMatchMode.Wildcard)) return vReadAbc(iAdjustedI);
                // A non-matching row may still become the best candidate, and lastGoodIndex then
                // holds its mapped row.
                vCurrentVal = ScheduleTimer(vFindInt32, vCurrentVal, iTextThatIsString, iAreaWasNeverRegular, ref lastGoodIndex, iAdjustedI);
            }

            if (lastGoodIndex != -1)
            {
                // A recorded candidate is only used by the approximate modes; Exact and Wildcard
                // fall back to vDefaultValue even when lastGoodIndex was set.
                if (vFindInt32 == TLookupMatchMode.ExactOrLarger || vFindInt32 == TLookupMatchMode.ExactOrSmaller)
                {
                    return vReadAbc(lastGoodIndex);
                }
            }

            return vDefaultValue;
        }

        /// <summary>
        /// Decides whether the sheet scan may resume from the Identifier's progress. The three
        /// exact-based modes always can, Wildcard only when Supervise is false, and any other mode
        /// never.
        /// </summary>
        private static bool TestAmbiguous(TLookupMatchMode vFindInt32, object vText)
        {
            if (vFindInt32 == TLookupMatchMode.ExactOrLarger || vFindInt32 == TLookupMatchMode.ExactOrSmaller || vFindInt32 == TLookupMatchMode.Exact) return true;
            if (vFindInt32 == TLookupMatchMode.Wildcard) return (!Supervise(vText));
            return false;
        }

        private static bool Supervise(object vList)
        {
            // A non-string value reaches AppendType as null through the as cast.
            return TParsedToken.AppendType(vList as string);
         }

        /// <summary>
        /// Linear array search in Wildcard mode with #N/A as default; the callback reads column
        /// aCmp of the matching row through WriteEnum.
        /// </summary>
        protected override object GetAll(object[,] aArray, object aValue, int aCmp, bool aReverseSearch)
        {
            return InitConnect(aArray, aValue, aReverseSearch, false, TLookupMatchMode.Wildcard, TFlxFormulaErrorValue.ErrNA,
                aIndex => WriteEnum(aArray, aCmp, aIndex));
        }
      
        /// <summary>
        /// Linear scan of column 0, from the top or, with vReverse, from the last row up. It uses
        /// the same match and candidate rules as ConvertImport but without the Identifier. An array
        /// with no rows skips the loop and returns vDefaultValue.
        /// </summary>
        public static object InitConnect(object[,] vArray, object vValue, bool vStringComparison, bool vReverse, TLookupMatchMode vFindInt32, object vDefaultValue, Func<int, object> vReadAbc)
        {
            object storageLocation = TParsedToken.ReadFile(vValue, vStringComparison);
            int arraySize = vArray.GetLength(0);
            object vCurrentVal = null;
            int lastGoodIndex = -1;

            for (int i = 0; i < arraySize; i = checked(i + 1))
            {
                // With 4 rows in reverse order, i = 0 reads row 3 and i = 3 reads row 0.
                int iAdjRow = vReverse ? checked(arraySize - 1 - i) :i;
                object iTextThatIsString = TParsedToken.ReadFile(vArray[iAdjRow, 0], vStringComparison);
                if (IsReferenced(iTextThatIsString, storageLocation, vFindInt32 == TLookupMatchMode.Wildcard)) return vReadAbc(iAdjRow);
                vCurrentVal = ScheduleTimer(vFindInt32, vCurrentVal, iTextThatIsString, storageLocation, ref lastGoodIndex, iAdjRow);
            }

            if (lastGoodIndex != -1)
            {
                if (vFindInt32 == TLookupMatchMode.ExactOrLarger || vFindInt32 == TLookupMatchMode.ExactOrSmaller)
                {
                    return vReadAbc(lastGoodIndex);
                }
            }
           
            return vDefaultValue;
        }

        /// <summary>
        /// Sorted sheet search in ExactOrSmaller mode with #N/A as default; the callback reads the
        /// result through TestClassMap.
        /// </summary>
        protected override object TestIsEm(ExcelFile aChild, int aRow, int aCol, int aLastRow, int aRowCount, int aOperand2Value, object aOperand2String, int aTimedFindText, TEvalState aCalcEngine, TEvaluationId aCol0DateMode)
        {
            return CheckModifier(aChild, aRow, aCol, aLastRow, aRowCount, aOperand2Value, aOperand2String, aCalcEngine, aCol0DateMode, false, true, TLookupMatchMode.ExactOrSmaller, TFlxFormulaErrorValue.ErrNA,
                aIndex => TestClassMap(aChild, aRow, aLastRow, aOperand2Value, aTimedFindText, aCalcEngine, aCol0DateMode, aIndex));
        }

        /// <summary>
        /// Binary-search entry for a sheet range. Wildcard is refused with #VALUE! before anything
        /// is read. Otherwise the value is normalised, the bounds pass through SendRunnerPage by
        /// ref, and WithSchedule searches; its found flag is dropped.
        /// </summary>
        public static object CheckModifier(ExcelFile vXlsFile, int vRow, int vCol, int vLastRow, int vRowCount, int vOperand2Value, object vOperand2String, TEvalState vCalcEngine, TEvaluationId vCol0DateMode, bool vIgnoreMoreResults, bool vLowest, TLookupMatchMode vFindInt32, object vDefaultValue, Func<int, object> vReadAbc)
        {
            if (vFindInt32 == TLookupMatchMode.Wildcard) return TFlxFormulaErrorValue.ErrValue;
            object iAreaWasNeverRegular = TParsedToken.ReadFile(vOperand2String, vXlsFile.OptionsDates1904);
            int clcMinRow = 0;
            int rFirstToCheck = 0;

            TParsedToken.SendRunnerPage(ref clcMinRow, ref rFirstToCheck, ref vCol, ref vLastRow, ref vRowCount, ref vOperand2Value);
            bool vOutOfBounds;
            return WithSchedule(vXlsFile, vRow, vCol, vLastRow, vRowCount, vOperand2Value, iAreaWasNeverRegular, vCalcEngine, vCol0DateMode, vIgnoreMoreResults, vLowest, vFindInt32, vDefaultValue, out vOutOfBounds, vReadAbc, vCol, vRowCount);
        }

        /// <summary>
        /// Recursive binary search over rows vMinRow to vLastRow, kept as a half-open range of
        /// offsets [iFrom, iTo). An equal entry is widened by UrlRequired; a miss turns the
        /// insertion point into an approximate match. vOutOfBounds tells the caller whether this
        /// range supplied the answer.
        /// </summary>
        private static object WithSchedule(ExcelFile vXlsFile, int vRow, int vMinRow, int vCol, int vLastRow, int vRowCount, object vText, TEvalState vCalcEngine, TEvaluationId vCol0DateMode, bool vHighest, bool vIgnoreMoreResults, TLookupMatchMode vFindInt32, object vDefaultValue, out bool vOutOfBounds, Func<int, object> vReadAbc, int clcMinRow, int clcFirstToCheck)
        {
            // With vMinRow = 2 and vLastRow = 6 this gives 5 offsets (0 to 4), and the first
            // midpoint (0 + 5) / 2 = 2 reads row 4.
            int maxIndex = checked(vLastRow - vMinRow + 1);
            int iFrom = 0;
            int iTo = maxIndex;
            while (iFrom < iTo)
            {
                int iCur = checked(iFrom + iTo) / 2;
                object iTextCell = vXlsFile.Adjust(vRow, checked(vMinRow + iCur), vCol, -1, vCalcEngine, vCol0DateMode);
                TFlxFormulaErrorValue iCov = TFlxFormulaErrorValue.ErrNA;
                // An empty cell keeps iCov at #N/A, so like an error it can't be ordered (as in MATCH).
                int iCmp = (iTextCell == null) ? 0 : TParsedToken.Splice(TParsedToken.ReadFile(iTextCell, vXlsFile.OptionsDates1904), vText, out iCov);
                int iCmpAbs;

                // When the comparison reports an error (Splice's no-error marker is 255) or the cell
                // is empty, the values cannot be ordered. The upper part is searched first, then the
                // lower part, and vOutOfBounds from the upper call tells whether it produced the answer.
                if (iCov != NoErrorValue)
                {
                    object iHighResult = WithSchedule(vXlsFile, vRow, checked(vMinRow + iCur + 1), vCol, vLastRow, vRowCount, vText, vCalcEngine, vCol0DateMode, vHighest, vIgnoreMoreResults, vFindInt32, vDefaultValue, out vOutOfBounds, vReadAbc, clcMinRow, clcFirstToCheck);
                    if (vOutOfBounds) return iHighResult;
                    // This call's vOutOfBounds becomes the result flag, so an outer caller learns
                    // whether either part found the answer.
                    return WithSchedule(vXlsFile, vRow, vMinRow, vCol, checked(vMinRow + iCur - 1), vRowCount, vText, vCalcEngine, vCol0DateMode, vHighest, vIgnoreMoreResults, vFindInt32, vDefaultValue, out vOutOfBounds, vReadAbc, clcMinRow, clcFirstToCheck);
                }
                iCmpAbs = iCmp;
                // With vHighest, a comparison of 1 becomes -1, so the search moves right past
                // larger values as it would in a descending list.
                if (vHighest) iCmpAbs = checked(0 - iCmpAbs);

                // Everything before iFrom compares below the value, so when the loop ends iFrom is
                // the first position that does not.
                if (iCmpAbs < 0) iFrom = checked(iCur + 1);
                else if (iCmpAbs == 0)
                {
                    vOutOfBounds = true;
                    // The flag vIgnoreMoreResults | vHighest sets the direction: true walks
                    // forward to the last equal row, false walks back to the first.
                    return vReadAbc(UrlRequired(vText, vXlsFile, vRow, clcMinRow, clcFirstToCheck, vCol, checked(vMinRow + iCur), vIgnoreMoreResults | vHighest, vCalcEngine, vCol0DateMode));
                }
                else iTo = iCur;
            }

            if (vFindInt32 == TLookupMatchMode.Exact)
            {
                // An exact miss reports no answer, so a caller goes on to the lower part.
                vOutOfBounds = false;
                return vDefaultValue;
            }

            // Steps from the insertion point to the entry before it. With 10, 20 and 30 at offsets
            // 0 to 2, searching 25 ends with iFrom = 2 if 20 compares below and 30 above, and
            // ExactOrSmaller moves to 1, picking 20. If every entry compares above, iFrom becomes
            // -1 and nothing is read.
            if ((vFindInt32 == TLookupMatchMode.ExactOrSmaller && !vHighest) || (vFindInt32 == TLookupMatchMode.ExactOrLarger && vHighest)) iFrom = checked(iFrom - 1);

            vOutOfBounds = iFrom >= 0 && !(checked(vMinRow + iFrom) > clcFirstToCheck);
            if (vOutOfBounds)
            {
                object iTextCell = vXlsFile.Adjust(vRow, checked(vMinRow + iFrom), vCol, -1, vCalcEngine, vCol0DateMode);

                // Besides a proper neighbour match, an empty cell is accepted in BuildClient mode
                // unless more results are to be ignored; only a proper match keeps a caller from
                // searching the lower part.
                vOutOfBounds = TParsedToken.BuildPath(iTextCell, vText);
                if (TParsedToken.BuildPath(iTextCell, vText) || (iTextCell == null && !vIgnoreMoreResults && vFindInt32 == TLookupMatchMode.ExactOrLarger))
                    return vReadAbc(checked(vMinRow + iFrom));
            }

            return vDefaultValue;
        }

        /// <summary>
        /// Widens an equal hit at vBoundsRow, forward up to vRightCol when vLowest is set or back
        /// down to earlyRow otherwise. Empty and error cells are skipped, and the walk stops at the
        /// first other cell that does not match. For example, a forward walk from a hit at 6, with
        /// row 7 empty, row 8 equal and row 9 different, returns 8.
        /// </summary>
        private static int UrlRequired(object vText, ExcelFile vXlsFile, int vRow, int earlyRow, int vRightCol, int vLeftCol, int vBoundsRow, bool vLowest, TEvalState vCalcEngine, TEvaluationId vCol0DateMode)
        {
            if (vLowest)
            {
                int iLastGoodMatch = vBoundsRow;
                while (vBoundsRow < vRightCol)
                {
                    vBoundsRow = checked(vBoundsRow + 1);
                    object iString = vXlsFile.Adjust(vRow, vBoundsRow, vLeftCol, -1, vCalcEngine, vCol0DateMode);
                    if (iString == null || iString is TFlxFormulaErrorValue) continue;
                    if (!IsReferenced(iString, vText, false)) return iLastGoodMatch;
                    iLastGoodMatch = vBoundsRow;
                }

                return iLastGoodMatch;
            }
            else
            {
                int iLastGoodMatch = vBoundsRow;
                while (vBoundsRow > earlyRow)
                {
                    vBoundsRow = checked(vBoundsRow - 1);
                    object iString = vXlsFile.Adjust(vRow, vBoundsRow, vLeftCol, -1, vCalcEngine, vCol0DateMode);
                    if (iString == null || iString is TFlxFormulaErrorValue) continue;
                    if (!IsReferenced(iString, vText, false)) return iLastGoodMatch;
                    iLastGoodMatch = vBoundsRow;
                }

                return iLastGoodMatch;
            }
        }

        /// <summary>
        /// Sorted array search in ExactOrSmaller mode with #N/A as default; the callback reads
        /// column aCmp through WriteEnum.
        /// </summary>
        protected override object WriteEndObject(object[,] aArray, object aValue, int aCmp, bool aReverseSearch)
        {
            return IncludeType(aArray, aValue, aReverseSearch, false, true, TLookupMatchMode.ExactOrSmaller, TFlxFormulaErrorValue.ErrNA,
                aIndex => WriteEnum(aArray, aCmp, aIndex));
        }

        /// <summary>
        /// Binary-search entry for an array. Wildcard gives #VALUE!; otherwise the value is
        /// normalised with vStringComparison and every row of column 0 is searched, with the found
        /// flag discarded.
        /// </summary>
        public static object IncludeType(object[,] vArray, object vValue, bool vStringComparison, bool vIgnoreMoreResults, bool vHighest, TLookupMatchMode vFindInt32, object vDefaultValue, Func<int, object> vReadAbc)
        {
            if (vFindInt32 == TLookupMatchMode.Wildcard) return TFlxFormulaErrorValue.ErrValue;
            object iAreaWasNeverRegular = TParsedToken.ReadFile(vValue, vStringComparison);

            return IsDigit2(vArray, 0, vArray.GetLength(0), iAreaWasNeverRegular, vIgnoreMoreResults, vHighest, vFindInt32, vDefaultValue, out bool _, vReadAbc);
        }

        /// <summary>
        /// Array counterpart of WithSchedule: a recursive binary search over rows [vFrom, vTo) of
        /// column 0. It uses the same sign flip and insertion-point handling, widens equal hits
        /// through CheckSwitch, and reports through vFound as WithSchedule does through
        /// vOutOfBounds.
        /// </summary>
        private static object IsDigit2(object[,] vArray, int vFrom, int vTo, object vValue, bool vHighest, bool vIgnoreMoreResults, TLookupMatchMode vFindInt32, object vDefaultValue, out bool vFound, Func<int, object> vReadAbc)
        {
            while (vFrom < vTo)
            {
                int iCur = checked(vFrom + vTo) / 2;
                TFlxFormulaErrorValue iCov;
                int iCmp = TParsedToken.Splice(vArray[iCur, 0], vValue, out iCov);
                if (iCov != NoErrorValue){
                    object iHighResult = IsDigit2(vArray, checked(iCur+1), vTo, vValue, vHighest, vIgnoreMoreResults, vFindInt32, vDefaultValue, out vFound, vReadAbc);
                    if (vFound) return iHighResult;
                    // The lower part ends at iCur, exclusive, so it holds every row before iCur.
                    return IsDigit2(vArray, vFrom, iCur, vValue, vHighest, vIgnoreMoreResults, vFindInt32, vDefaultValue, out vFound, vReadAbc);
                }
            int iCmpAbs = iCmp;
                if (vHighest) iCmpAbs = checked(0 - iCmpAbs);

                if (iCmpAbs < 0) vFrom = checked(iCur + 1);
                else if (iCmpAbs == 0)
                {
                    vFound = true;
                    return vReadAbc(CheckSwitch(vArray, vValue, iCur, vIgnoreMoreResults | vHighest));
                }
                else vTo = iCur;
            }

            if (vFindInt32 == TLookupMatchMode.Exact)
            {
                vFound = false;
                return vDefaultValue;
            }

            // ExactOrLarger on ascending data keeps the insertion point instead of stepping back.
            if ((vFindInt32 == TLookupMatchMode.ExactOrSmaller && !vHighest) || (vFindInt32 == TLookupMatchMode.ExactOrLarger && vHighest)) vFrom = checked(vFrom - 1);

            // A position of -1 (every entry above) or the row count (every entry below) lies
            // outside the array and gives vDefaultValue.
            vFound = vFrom >= 0 && !(vFrom >= vArray.GetLength(0));
            if (vFound)
            {
                object iArrayVal = vArray[vFrom, 0];
                // Only a proper match keeps a caller from searching the lower part, as in WithSchedule.
                vFound = TParsedToken.BuildPath(iArrayVal, vValue);
                if (TParsedToken.BuildPath(iArrayVal, vValue) || (iArrayVal == null && !vIgnoreMoreResults && vFindInt32 == TLookupMatchMode.ExactOrLarger))
                    return vReadAbc(vFrom);
            }

            return vDefaultValue;
        }

        /// <summary>
        /// Widens an equal hit at vIndex across column 0, forward up to the last row when vForward
        /// is set, otherwise back to row 0, skipping null and error entries. It returns the last
        /// matching index before the first other entry, e.g. a forward walk from 2 with equal
        /// entries at 3 and 4 and a different one at 5 returns 4.
        /// </summary>
        private static int CheckSwitch(object[,] vArray, object vValue, int vIndex, bool vForward)
        {
            if (vForward)
            {
                int iLastGoodMatch = vIndex;
                while (vIndex < checked(vArray.GetLength(0) - 1))
                {
                    vIndex = checked(vIndex + 1);
                    object iCell = vArray[vIndex, 0];
                    if (iCell == null || iCell is TFlxFormulaErrorValue) continue;
                    if (!IsReferenced(iCell, vValue, false)) return iLastGoodMatch;
                    iLastGoodMatch = vIndex;
                }

                return iLastGoodMatch;
            }
            else
            {
                int iLastGoodMatch = vIndex;
                while (vIndex > 0)
                {
                    vIndex = checked(vIndex - 1);
                    object iCell = vArray[vIndex, 0];
                    if (iCell == null || iCell is TFlxFormulaErrorValue) continue;
                    if (!IsReferenced(iCell, vValue, false)) return iLastGoodMatch;
                    iLastGoodMatch = vIndex;
                }

                return iLastGoodMatch;
            }
        }
    }
}
