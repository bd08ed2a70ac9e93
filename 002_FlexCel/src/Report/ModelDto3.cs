/*
 * Picks the value of the first condition that holds, from a list of condition and value pairs of
 * the IFS kind. BinaryRead parses the arguments into pairs, and each pair holds the condition
 * text, a FlowBranching for the condition and a parsed cell value. FromObjectUri tests the pairs
 * in order. IsNullOrZero evaluates the chosen value into the DynamicDrop, or stores ErrNA when no
 * condition matches. Dispose releases the parsed values that the pairs hold.
 */
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class ModelDto3 : SearchPanel
    {
        private readonly UnknownType[] ReadOps;

        internal ModelDto3(string setType, TOneCellValue documentLine, UnknownType[] itemBox)
            : base(setType, TValueType.IFS, -1)
        {
            ReadOps = itemBox;
        }

        internal static ModelDto3 BinaryRead(ExcelFile xls, MainStrings mainFolder, int recordNum, MasterWithList theGuid1, FlexCelReport referenceList, TOneCellValue numberToLimit, TRichString beforeRequest, TRichString spaRoom15)
        {
            List<TRichString> args = new List<TRichString>();
            ActionLog.ObjectFromYaml(beforeRequest, spaRoom15, args);

            if (args.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, beforeRequest.ToString());
            // Arguments come as condition then value, so at least two and an even count are
            // needed. Four arguments give two pairs: args[0] with args[1], and args[2] with
            // args[3].
            if (args.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, beforeRequest.ToString());
            var ret = new UnknownType[args.Count / 2];

            for (int i = 0; i < ret.Length; i++)
            {
                ret[i].Normal = args[i * 2].ToString();
                ret[i].ReferenceId = new FlowBranching(args[i * 2].ToString(), xls, theGuid1, referenceList, mainFolder);
                // ap is reset to recordNum for each pair, so no value starts from what the
                // previous Listen call left in ap.
                int ap = recordNum;
                ret[i].ParentContext = ActionLog.DisableAsync(ActionLog.Listen(xls, args[i * 2 + 1], ref ap), xls, mainFolder, ap, theGuid1, referenceList);
            }
            return new ModelDto3(beforeRequest.ToString(), numberToLimit, ret);
        }

        protected override void Dispose(bool managed)
        {
            try
            {
                if (managed && ReadOps != null)
                    for (int i = 0; i < ReadOps.Length; i++)
                        if (ReadOps[i].ParentContext != null)
                            ReadOps[i].ParentContext.Dispose();
            }
            finally
            {
                base.Dispose(managed);
            }
        }

        protected override void IsNullOrZero(int i1, int value2v, int value3, int value4, DynamicDrop valToReturn2)
        {
            base.IsNullOrZero(i1, value2v, value3, value4, valToReturn2);
            TOneCellValue pc = FromObjectUri(i1, value2v, value3, value4, valToReturn2.SpanStack, valToReturn2.LoadFactorPerc);
            // When no condition matches, the cell gets #N/A rather than an empty value.
            if (pc == null) { valToReturn2.NextRoleIndex = TFlxFormulaErrorValue.ErrNA; return; }
            pc.Test2x1x0(i1, value2v, value3, value4, valToReturn2);
        }

        /// <summary>
        /// Returns the value of the first pair whose condition passes, so an earlier pair wins when
        /// several hold. When a ForeignKey is given, the matching condition text is recorded on it
        /// first. A null result means no pair matched.
        /// </summary>
        internal override TOneCellValue FromObjectUri(int row, int col, int hColInd, int vRowInd, ForeignKey direct, int active)
        {
            for (int i = 0; i < ReadOps.Length; i++)
            {
                if (ReadOps[i].ReferenceId.MultiplyTest(row, col, hColInd, vRowInd, direct, active))
                {
                    if (direct != null) direct.GenerateId(ReadOps[i].Normal, true);
                    return ReadOps[i].ParentContext;
                }
            }
            return null;
        }
    }
}
