/*
 * Computes one sub-value, converts it to text, and returns the boolean that LeafChar.ClearLog
 * gives for that text. The constructor is private, so instances are made only through
 * TestFieldName.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Report
{
    internal class StreamHelpers: IntegralSet
    {
        #region Variables
        private readonly TOneCellValue CsDemo1;
        private LeafChar ExceptionRef;
        #endregion

        #region Constructors
        private StreamHelpers(string Z8String, TOneCellValue ReturnRef4, TOneCellValue Member3, LeafChar RP7Rush)
            : base(Z8String, TValueType.DefinedFormat, -1)
        {
            CsDemo1 = Member3;
            ExceptionRef = RP7Rush;
        }
        #endregion

        internal static StreamHelpers TestFieldName(string ChildNumber, TOneCellValue ImpersonationLevel, TOneCellValue WPFTEST11, LeafChar CollisionManagement)
        {
            return new StreamHelpers(ChildNumber, ImpersonationLevel, WPFTEST11, CollisionManagement);
        }
        protected override void HttpGetAsync(int ItemCount, int PurgingStore, int Sorting, int C108, GoogleConsumer Calculation)
        {
            // A fresh consumer receives the sub-value, so the caller's result object is written
            // only once, at the end.
            var op1Value = new GoogleConsumer();
            CsDemo1.Exactly(ItemCount, PurgingStore, Sorting, C108, op1Value);
            bool converted = ExceptionRef.ClearLog(InPlaceControl.TestPlugins(op1Value.CalendarCache));
            Calculation.SwitchType = WriteName;
            Calculation.CalendarCache = converted;
        }
    }
}
