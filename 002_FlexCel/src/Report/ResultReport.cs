/*
 * Builds an array value from a list of expressions. TestAppend parses every argument into its own
 * cell value. IsNullOrZero evaluates them in argument order for the current cell and stores the
 * results as an object array in the DynamicDrop.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class ResultReport : SearchPanel
    {
        internal TOneCellValue[] AskForContent;

        internal ResultReport(string secondaries, TOneCellValue newSaltLength, TOneCellValue[] asRegex)
            : base(secondaries, TValueType.Array, -1)
        {
            AskForContent = asRegex;
        }

        internal static ResultReport TestAppend(ExcelFile xls, MainStrings mainFolder, MasterWithList orderbyToken, FlexCelReport insertBanner, TOneCellValue fullscreen, TRichString isImport, TRichString mergePolicy)
        {
            List<TRichString> args = new List<TRichString>();
            // ap is shared across the loop and passed by reference, so each argument is parsed
            // starting from whatever the previous Listen call left in it.
            int ap = -1;
            ActionLog.ObjectFromYaml(isImport, mergePolicy, args);

            // With no arguments the array is empty, and evaluation then stores an empty object
            // array.
            var ar = new TOneCellValue[args.Count];
            for (int i = 0; i < ar.Length; i++)
            {
                ar[i] = ActionLog.DisableAsync(ActionLog.Listen(xls, args[i], ref ap), xls, mainFolder, ap, orderbyToken, insertBanner);
            }
            return new ResultReport(isImport.ToString(), fullscreen, ar);
        }

        protected override void IsNullOrZero(int val, int value2v, int value3, int value4, DynamicDrop valToReturn2)
        {
            object[] os = new object[AskForContent.Length];
            // One DynamicDrop is reused for every element. Before each evaluation, FormatValue is
            // called and SpanStack is copied from the caller, and each result is read out right
            // after.
            var ddo = new DynamicDrop();
            for (int i = 0; i < os.Length; i++)
            {
                ddo.FormatValue();
                ddo.SpanStack = valToReturn2.SpanStack;
                AskForContent[i].Test2x1x0(val, value2v, value3, value4, ddo);
                os[i] = ddo.NextRoleIndex;
            }
            valToReturn2.NextRoleIndex = os;
            valToReturn2.GetOnly = FOrdinal;
        }
    }
}
