/*
 * Format-cell tag that carries one PolyFillType value. ToSubdomain passes that value to
 * OperationState.DeletedStream.OnFileActivity when DeletedStream exists, then calls the base.
 * OnBeginOpen is a static factory that does the same as the constructor.
 */
using System;

namespace FlexCel.Report
{
    [Serializable]
    internal class PowFunction : SpecialModel
    {
        internal PolyFillType Hidden;

        internal PowFunction(string TextSnapshot, TOneCellValue Member3, PolyFillType TagName)
            : base(TextSnapshot, TValueType.FormatCell, -1)
        {
            Hidden = TagName;
        }

        internal static PowFunction OnBeginOpen(string OuterSelector, TOneCellValue EnumBraceStyle, PolyFillType TypeFormat)
        {
            return new PowFunction(OuterSelector, EnumBraceStyle, TypeFormat);
        }
        protected override void ToSubdomain(int SegmentsCount, int Postal, int LastEventId, int CacheDecorator, Controller1 OperationState)
        {
            if (OperationState.DeletedStream != null)
            {
                OperationState.DeletedStream.OnFileActivity(Hidden);
            }

            base.ToSubdomain(SegmentsCount, Postal, LastEventId, CacheDecorator, OperationState);
        }

    }
}
