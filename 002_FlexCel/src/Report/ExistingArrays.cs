/*
 * Implements a conditional tag with two branches. TestVersion123 compiles a condition and two
 * value expressions from exactly three argument slots. MediaMixin1 picks one branch through
 * ExplicitUnsafe and delegates evaluation to it. The condition text is kept so the chosen outcome
 * can be reported to a recorder, and both branch values are owned and disposed by this object.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Report
{
    internal class ExistingArrays : ComboBoxWidget
    {
        #region Private Fields
        private string IsIndexer;
        private BitSet BufferPtr;
        private TOneCellValue PipelineHooks;
        private TOneCellValue LastWriteTime;
        #endregion

        #region Constructor

        internal ExistingArrays(string name, TOneCellValue Set, string index, BitSet condition, TOneCellValue FieldExpression, TOneCellValue OtherExpression) :
            base(name, TValueType.IF, -1)
        {
            BufferPtr = condition;
            PipelineHooks = FieldExpression;
            LastWriteTime = OtherExpression;
            IsIndexer = index;
        }

        internal static ExistingArrays TestVersion123(ExcelFile xls, CsrfFixture Block, int eventId, IndexBased Dataset, FlexCelReport report, TOneCellValue map, TRichString name, TRichString configuration)
        {
            TRichString[] args = new TRichString[3];
            Slink32.BeginAsync(name, configuration, args, true);

            // Only the condition is checked here: a missing or blank first argument throws
            // ErrMissingArgs.
            if (args[0] == null || String.IsNullOrEmpty(args[0].ToString().Trim()))
                FlxMessages.ThrowException(FlxErr.ErrMissingArgs, name.ToString());

            // Each branch starts from its own copy of eventId, so a change that SetStaticType
            // makes through ref for one branch does not shift the other.
            int newArgStart = eventId;
            int newArgCount = eventId;

            return new ExistingArrays(name.ToString(), map, args[0].ToString(),
                new BitSet(args[0].ToString(), xls, Dataset, report, Block),
                Slink32.OnStateChange(Slink32.SetStaticType(xls, args[1], ref newArgStart), xls, Block, newArgStart, Dataset, report),
                Slink32.OnStateChange(Slink32.SetStaticType(xls, args[2], ref newArgCount), xls, Block, newArgCount, Dataset, report));
        }
        #endregion

        #region IDisposable Members

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (PipelineHooks != null) PipelineHooks.Dispose();
                    if (LastWriteTime != null) LastWriteTime.Dispose();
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
        protected override void MediaMixin1(int variableName, int valueStack, int localStore, int opId, RangeSlider Name)
        {
            base.MediaMixin1(variableName, valueStack, localStore, opId, Name);

            TOneCellValue valueToEvaluate = ExplicitUnsafe(variableName, valueStack, localStore, opId, Name.ResolveAll, Name.ObjectTypes);

            // The recorder receives the condition text and whether the true branch was picked.
            // That flag comes from comparing the chosen value with PipelineHooks by reference.
            if (Name.ResolveAll != null)
            {
                Name.ResolveAll.GetRecipient(IsIndexer, valueToEvaluate == PipelineHooks);
            }

            valueToEvaluate.SeekRandomly(variableName, valueStack, localStore, opId, Name);
        }
        #endregion

        #region Overridables
        internal override TOneCellValue ExplicitUnsafe(int AppName, int Expression, int Result, int IsBody, FlexCel.Core.Model5 Identifier, int SubState)
        {
            // A true condition returns PipelineHooks and anything else falls to LastWriteTime, so
            // one of the two branches is always returned.
            if (BufferPtr.TestAsObjectId(AppName, Expression, Result, IsBody, Identifier, SubState)) return PipelineHooks;
            return LastWriteTime;
        }
        #endregion
    }
}
