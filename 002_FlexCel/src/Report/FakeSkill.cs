/*
 * Evaluates a report expression a chosen number of times, where each pass turns the previous
 * result into text and parses that text as a new expression. ReadUInt64 splits the tag arguments
 * into the starting expression and an optional count, and builds a FlowBranching for each.
 * IsNullOrZero evaluates the count for each cell, reruns the expression chain and stores the final
 * value in the DynamicDrop. The borrowed workbook, master list, report and strings are kept so
 * that new FlowBranching objects can be built during evaluation.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class FakeSkill : SearchPanel
    {
        /// <summary>
        /// Parsed from the first argument; it starts every evaluation chain.
        /// </summary>
        private readonly FlowBranching EpochPosition;
        /// <summary>
        /// Parsed from the optional second argument that gives the number of passes; null when only
        /// one argument was given, which means a single pass.
        /// </summary>
        private readonly FlowBranching NlogAssembly;

        [Borrower]
        private readonly ExcelFile RowComparer;
        [Borrower]
        private readonly MasterWithList FiltersGoHere;
        [Borrower]
        private readonly FlexCelReport AfterTaskAdded;
        [Borrower]
        private readonly MainStrings Labelloc;


        internal FakeSkill(string attendance, TOneCellValue indentCaseBody, FlowBranching colorReference, FlowBranching caption, ExcelFile secondary, MasterWithList siteBase, FlexCelReport canInvoke, MainStrings lineId)
            : base(attendance, TValueType.Evaluate, -1)
        {
            EpochPosition = colorReference;
            NlogAssembly = caption;
            RowComparer = secondary;
            FiltersGoHere = siteBase;
            AfterTaskAdded = canInvoke;
            Labelloc = lineId;
        }

        /// <summary>
        /// Accepts one or two arguments; fewer raises ErrMissingArgs and more raises
        /// ErrTooMuchArgs, both with the full tag text.
        /// </summary>
        internal static FakeSkill ReadUInt64(string reviews, TRichString sensorDataType, TOneCellValue renderContext, ExcelFile isBuiltIn, MasterWithList infoLink, FlexCelReport remoteUsername, MainStrings preComments)
        {
            List<TRichString> args = new List<TRichString>();
            ActionLog.ObjectFromYaml(reviews, sensorDataType, args);

            if (args.Count < 1) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, reviews);
            if (args.Count > 2) FlxMessages.ThrowException(FlxErr.ErrTooMuchArgs, reviews);

            FlowBranching nlogAssembly = null;
            if (args.Count > 1)
            {
                nlogAssembly = new FlowBranching(args[1].ToString(), isBuiltIn, infoLink, remoteUsername, preComments);
            }

            FlowBranching colorReference = new FlowBranching(args[0].ToString(), isBuiltIn, infoLink, remoteUsername, preComments);

            return new FakeSkill(reviews, renderContext, colorReference, nlogAssembly, isBuiltIn, infoLink, remoteUsername, preComments);
        }

        protected override void IsNullOrZero(int valueHInd, int vRowInd, int value3, int value4, DynamicDrop valToReturn2)
        {
            // The count must evaluate to a number. The cast truncates it toward zero, so 2.9 gives
            // two passes. A zero or negative count leaves the loop empty and still gives one
            // evaluation.
            int loopCount = 1;
            if (NlogAssembly != null)
            {
                object o = NlogAssembly.AsWrite(valueHInd, vRowInd, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc);
                if (!(o is double))
                {
                    FlxMessages.ThrowException(FlxErr.ErrInvalidValue3, "loop-count", SearchPane.AddScope(o));
                }
                loopCount = (int)(double)o;
            }
            FlowBranching ct = EpochPosition;
            // Example: a count of 3 rebuilds ct twice from the text of its own result, and the
            // third evaluation below becomes the cell value.
            for (int i = 0; i < loopCount - 1; i++)
            {
                ct = new FlowBranching(SearchPane.AddScope(ct.AsWrite(valueHInd, vRowInd, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc)), RowComparer, FiltersGoHere, AfterTaskAdded, Labelloc);
            }
            valToReturn2.NextRoleIndex = ct.AsWrite(valueHInd, vRowInd, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc);
            valToReturn2.GetOnly = FOrdinal;
        }

        internal override TOneCellValue TestOkZero()
        {
            return EpochPosition.FindAnyProject();
        }
    }
}
