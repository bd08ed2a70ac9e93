/*
 * Chooses one of several pre-built cell values by testing conditions in order and taking the value
 * of the first condition that holds. ToRoute parses the tag text once into condition/value pairs.
 * At fill time AppendLabel runs the base step and asks BuildRegEx for the matching pair. That
 * pair's value then writes its own result, or the cell gets ErrNA when no condition matches.
 * Dispose releases the value of every pair.
 */
#region Using directives

using System;
using System.Collections.Generic;
using FlexCel.Core;
#endregion

namespace FlexCel.Report
{
    internal class ChildDto : EnumSerializer
    {
        #region Private
        /// <summary>
        /// Condition/value pairs in the order they were written. BuildRegEx relies on that order,
        /// so the first true condition wins even when later ones also hold.
        /// </summary>
        private readonly TFChunkDb[] NumberOrders;
        #endregion

        internal ChildDto(string Underscores, TOneCellValue CausesDirty, TFChunkDb[] ReflectionName)
            : base(Underscores, TValueType.IFS, -1)
        {
            NumberOrders = ReflectionName;
        }


        internal static ChildDto ToRoute(ExcelFile VolumeInfo, MetroImage TheTextBox, int TheProperty, Charge IntendedFiles, FlexCelReport SpaPackage3, TOneCellValue EnumBraceStyle, TRichString Comments, TRichString OPIdentifier)
        {
            List<TRichString> testArgs = new List<TRichString>();
            PanoramaGroup.BaseTestMethod((TRichString)Comments, (TRichString)OPIdentifier, testArgs);

            // Arguments alternate condition, value. Four arguments give two pairs, while a single
            // argument or an odd count such as five is rejected.
            if (testArgs.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, Comments.ToString());
            if (testArgs.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, Comments.ToString());

            TFChunkDb[] IsCaseSensitive = new TFChunkDb[testArgs.Count / 2];
            for (int i = 0; i < IsCaseSensitive.Length; i++)
            {
                // The even-index argument is both kept as text, for reporting through IsDelegate,
                // and compiled into the condition.
                IsCaseSensitive[i].IsDoubleColon = testArgs[i * 2].ToString();
                IsCaseSensitive[i].Conventions = new AdhocOutliner(testArgs[i * 2].ToString(), VolumeInfo, IntendedFiles, SpaPackage3, TheTextBox);

                // rowPos is reset for every pair because TransformToCss takes it by ref and may
                // move it, so each value starts from TheProperty.
                int rowPos = TheProperty;
                IsCaseSensitive[i].CheckGreen = PanoramaGroup.StringifyHtml(PanoramaGroup.TransformToCss(VolumeInfo, testArgs[i * 2 + 1], ref rowPos), VolumeInfo, TheTextBox, rowPos, IntendedFiles, SpaPackage3);
            }

            return new ChildDto(Comments.ToString(), EnumBraceStyle, IsCaseSensitive);
        }

        protected override void Dispose(bool RightMost)
        {
            try
            {
                if (RightMost)
                {
                    if (NumberOrders != null)
                    {
                        for (int i = 0; i < NumberOrders.Length; i++)
                        {
                            if (NumberOrders[i].CheckGreen != null) NumberOrders[i].CheckGreen.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(RightMost);
            }
        }



        protected override void AppendLabel(int Editor, int LowerDashes, int Numeric, int FriendlyName, JsonScanner CorrelationId)
        {
            base.AppendLabel(Editor, LowerDashes, Numeric, FriendlyName, CorrelationId);

            TOneCellValue cellFormula = BuildRegEx(Editor, LowerDashes, Numeric, FriendlyName, CorrelationId.ReadKey, CorrelationId.TimerHandle);
            // No condition held, so the cell gets #N/A instead of a value.
            if (cellFormula == null) { CorrelationId.TestLogger = TFlxFormulaErrorValue.ErrNA; return; }
            cellFormula.FlushTest(Editor, LowerDashes, Numeric, FriendlyName, CorrelationId);
        }

        internal override TOneCellValue BuildRegEx(int FalseBool, int ZoomCollection, int SmtpServer, int ParentHwnd, OAuthElement MarkMap, int Tomorrow)
        {
            for (int i = 0; i < NumberOrders.Length; i++)
            {
                if (NumberOrders[i].Conventions.GetPropSig(FalseBool, ZoomCollection, SmtpServer, ParentHwnd, MarkMap, Tomorrow))
                {
                    // Reports the matched condition's text as taken before its value is returned.
                    if (MarkMap != null) MarkMap.IsDelegate(NumberOrders[i].IsDoubleColon, true);
                    return NumberOrders[i].CheckGreen;
                }
            }

            return null;
        }

    }

}
