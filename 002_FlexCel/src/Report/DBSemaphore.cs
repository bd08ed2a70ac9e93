/*
 * Implements a report tag with several branches. LoadResource turns the tag's arguments into
 * condition/value pairs. MediaMixin1 then asks ExplicitUnsafe for the first pair whose condition
 * holds and hands evaluation to that pair's compiled value. The pairs array is built once, read on
 * every evaluation, and owns the compiled values, which Dispose releases.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Report
{
    internal class DBSemaphore : ComboBoxWidget
    {
        OptionsRoute[] StatIndex;

        internal DBSemaphore(string name, TOneCellValue Set, OptionsRoute[] pairs) :
            base(name, TValueType.IFS, -1)
        {
            StatIndex = pairs;
        }

        internal static DBSemaphore LoadResource(ExcelFile xls, CsrfFixture Block, int eventId, IndexBased Dataset, FlexCelReport report, TOneCellValue map, TRichString name, TRichString configuration)
        {
            List<TRichString> args = new List<TRichString>(2);
            Slink32.TestMapRegex(name, configuration, args);

            // At least one pair is required, and an odd count would leave a condition without a
            // value. For example, 4 arguments give 2 pairs, while 3 arguments throw
            // ErrArgsMustBeEven.
            if (args.Count < 2) FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name.ToString());
            if (args.Count % 2 != 0) FlxMessages.ThrowException(FlxErr.ErrArgsMustBeEven, name.ToString());

            OptionsRoute[] pairs = new OptionsRoute[args.Count / 2];
            for (int i = 0; i < pairs.Length; i++)
            {
                // Argument 2i is the condition text, kept as a string for reporting and also
                // compiled into a BitSet. Argument 2i+1 is that branch's value expression.
                pairs[i].EnabledToRun = args[i * 2].ToString();
                pairs[i].HandlerBMock = new BitSet(args[i * 2].ToString(), xls, Dataset, report, Block);
                // Each value is compiled from its own copy of eventId, because SetStaticType may
                // advance the counter through ref and that change must not carry into the next
                // pair.
                int newArgWalk = eventId;
                pairs[i].StateHandler = Slink32.OnStateChange(Slink32.SetStaticType(xls, args[i * 2 + 1], ref newArgWalk), xls, Block, newArgWalk, Dataset, report);
            }
            return new DBSemaphore(name.ToString(), map, pairs);
        }
        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (StatIndex != null)
                    {
                        // Only the compiled values are disposed here, and base.Dispose still runs
                        // in the finally block if one of them throws.
                        for (int i = 0; i < StatIndex.Length; i++)
                        {
                            if (StatIndex[i].StateHandler != null) StatIndex[i].StateHandler.Dispose();
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Calculates the value for the field.
        /// </summary>
        protected override void MediaMixin1(int actionPiece, int fooValue, int eventCounter, int extraArgName, RangeSlider Fields)
        {
            base.MediaMixin1(actionPiece, fooValue, eventCounter, extraArgName, Fields);

            TOneCellValue valueToEvaluate = ExplicitUnsafe(actionPiece, fooValue, eventCounter, extraArgName, Fields.ResolveAll, Fields.ObjectTypes);

            // No condition matched, so the cell gets the #N/A error instead of a value.
            if (valueToEvaluate == null)
            {
                Fields.RelationalMask = TFlxFormulaErrorValue.ErrNA;
                return;
            }

            valueToEvaluate.SeekRandomly(actionPiece, fooValue, eventCounter, extraArgName, Fields);
        }
        #endregion

        #region Overridables
        internal override TOneCellValue ExplicitUnsafe(int RuleType, int RuleCount, int StatusMessage,
            int Phase9, FlexCel.Core.Model5 OnExpression, int AssignCount)
        {
            // Conditions are tested in argument order and the first true one wins, so a later pair
            // is reached only when every earlier condition is false.
            for (int i = 0; i < StatIndex.Length; i++)
            {
                if (StatIndex[i].HandlerBMock.TestAsObjectId(RuleType, RuleCount, StatusMessage, Phase9, OnExpression, AssignCount))
                {
                    // When a recorder is supplied, the matching condition text is reported to it
                    // with a true flag before its value is returned.
                    if (OnExpression != null) OnExpression.GetRecipient(StatIndex[i].EnabledToRun, true);
                    return StatIndex[i].StateHandler;
                }
            }
            return null;
        }
        #endregion
    }
}
