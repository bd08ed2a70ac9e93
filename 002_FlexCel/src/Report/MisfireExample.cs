/*
 * Evaluates a switch-style report expression: a selector value is compared with a list of case
 * values, and the value expression paired with the first matching case is evaluated. GetFileBytes
 * parses the argument list into BlackBranch entries, each holding the case text, its compiled case
 * expression and its result expression. GetTables evaluates the selector and picks a branch.
 * PercentEncode evaluates that branch, or yields #N/A when nothing matches. Dispose releases the
 * selector and every branch result.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System;

namespace FlexCel.Report
{
    internal class MisfireExample : OAuthStrings
    {
        /// <summary>
        /// Value that MemberFullName's error output is compared against; any other error value
        /// makes BuildPath report a non-match instead of failing.
        /// </summary>
        private const TFlxFormulaErrorValue NoError = (TFlxFormulaErrorValue)255;

        /// <summary>
        /// Workbook 1904 flag, applied through ConvertToAllowedObject to both sides of every
        /// comparison.
        /// </summary>
        private readonly bool OverlayStatic;
        private readonly TOneCellValue CompletionList;
        private readonly BlackBranch[] NotModified;

        internal MisfireExample(string PreferTable, TOneCellValue StrokeText, TOneCellValue IsBsonArray, BlackBranch[] RouteType, bool CharValue)
            : base(PreferTable, TValueType.SWITCH, -1)
        {
            CompletionList = IsBsonArray;
            NotModified = RouteType;
            OverlayStatic = CharValue;
        }

        internal static MisfireExample GetFileBytes(ExcelFile BusinessPhones, MouseHover Called, int CurrentPC, PanoramaTile TypeOfToken, FlexCelReport IsInt32, TOneCellValue HasError, TRichString InputProperty, TRichString FullNames)
        {
            var Args = new List<TRichString>();
            AtomController.OnFileActivity(InputProperty, FullNames, Args);

            // Selector plus at least one case/result pair is required.
            if (Args.Count < 3) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, InputProperty.ToString());

            // Entry count is Args.Count / 2. For 5 arguments (selector, c1, r1, c2, r2), i=0 gives
            // k=1 < 4, so the entry pairs Args[1] with Args[2]; i=1 gives k=3, pairing Args[3]
            // with Args[4]. For 4 arguments (selector, c1, r1, d), i=1 gives k=3, which is not <
            // 3, so Args[3] becomes the default result.
            BlackBranch[] SwitchStatement = new BlackBranch[Args.Count / 2];

            for (int i = 0; i < SwitchStatement.Length; i++)
            {
                int k = 1 + i * 2;
                if (k < Args.Count  - 1)
                {
                    SwitchStatement[i].IsReadMode = Args[k].ToString();
                    SwitchStatement[i].Synchronized = new Authority(Args[k].ToString(), BusinessPhones, TypeOfToken, IsInt32, Called);
                    k++;
                }
                else
                {
                    // A default entry has no case expression, and GetTables treats a null
                    // Synchronized as an unconditional match.
                    SwitchStatement[i].IsReadMode = "(default)";
                }

                // DoneAsync takes the position by ref, so each argument parse starts from its own
                // copy of CurrentPC.
                int BaseElements = CurrentPC;
                SwitchStatement[i].EndCol = AtomController.TestEndArray(AtomController.DoneAsync(BusinessPhones, Args[k], ref BaseElements), BusinessPhones, Called, BaseElements, TypeOfToken, IsInt32);
            }

            int StatsPeriod = CurrentPC;
            return new MisfireExample(InputProperty.ToString(), HasError, AtomController.TestEndArray(AtomController.DoneAsync(BusinessPhones, Args[0], ref StatsPeriod), BusinessPhones, Called, StatsPeriod, TypeOfToken, IsInt32), SwitchStatement, BusinessPhones.OptionsDates1904);
        }

        protected override void Dispose(bool InnerSelector)
        {
            try
            {
                if (InnerSelector)
                {
                    if (CompletionList != null) CompletionList.Dispose();
                    if (NotModified != null)
                    {
                        for (int i = 0; i < NotModified.Length; i++)
                        {
                            if (NotModified[i].EndCol != null) NotModified[i].EndCol.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(InnerSelector);
            }
        }

        protected override void PercentEncode(int Successor, int NumberOne, int SyncingFolder, int PublicBlobName, MvxStoreSetup IsAllDay)
        {
            base.PercentEncode(Successor, NumberOne, SyncingFolder, PublicBlobName, IsAllDay);
            
            TOneCellValue ActiveFormula = GetTables(Successor, NumberOne, SyncingFolder, PublicBlobName, IsAllDay.MD5Hash, IsAllDay.Vshape);
            if (ActiveFormula == null)
            {
                IsAllDay.VarianceMask = TFlxFormulaErrorValue.ErrNA;
                return;
            }
            ActiveFormula.GetFakeEvents(Successor, NumberOne, SyncingFolder, PublicBlobName, IsAllDay);
        }

        internal override TOneCellValue GetTables(int Bodychassis, int LearnMoreLink, int FauxPrefixPath, int WholeSalePrice, BirthDate RangeValidator, int TaskIndexes)
        {
            var Tag2 = new MvxStoreSetup(RangeValidator);
            // The selector is evaluated into a fresh MvxStoreSetup built from RangeValidator, so
            // the caller's result slot is not overwritten.
            CompletionList.GetFakeEvents(Bodychassis, LearnMoreLink, FauxPrefixPath, WholeSalePrice, Tag2);

            for (int i = 0; i < NotModified.Length; i++)
            {
                // Entries are scanned in order and a case expression is evaluated only until the
                // first match. A default placed before later cases would hide them.
                if (NotModified[i].Synchronized == null || BuildPath(Tag2.VarianceMask, NotModified[i].Synchronized.RoundingNeeded(Bodychassis, LearnMoreLink, FauxPrefixPath, WholeSalePrice, RangeValidator, TaskIndexes)))
                {
                    // When a log target exists, it records the selector value and the matched case
                    // text.
                    if (RangeValidator != null) RangeValidator.GetStringValue("(switch)" + Tag2.VarianceMask.TestOneTwo() + " = " + NotModified[i].IsReadMode, true);
                    return NotModified[i].EndCol;
                }
            }
            return null;
        }

        /// <summary>
        /// Two values count as equal only when MemberFullName returns 0 and reports no error.
        /// </summary>
        private bool BuildPath(object ContainerPort, object AddingSnapshot)
        {
            TFlxFormulaErrorValue Error;
            int Result = HistoryPad.MemberFullName(TExcelTypes.ConvertToAllowedObject(ContainerPort, OverlayStatic), TExcelTypes.ConvertToAllowedObject(AddingSnapshot, OverlayStatic), out Error);
            if (Error != NoError) return false;
            return 0 == Result;
        }
    }
}
