/*
 * Immutable settings record filled once by its constructor; only the array field is writable, and
 * it holds a copy of the caller's array.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Holds the data for a pen, or a brush.
    /// </summary>
    internal class ZoomBlurData
    {
        internal readonly TUIColor NotModified304;
        internal readonly LinkedResource DataChunkBulk;
        internal double[] AllowContinue;
        internal readonly double CodeTypeMask;
        internal readonly TUIHatchStyle TextView;
        internal readonly TUIColor Percentage;

        internal readonly double COMMITTING;
        internal readonly TUIDashStyle Chars;
        internal readonly TLineCap ParentModule;
        internal readonly TLineJoin UnitTest;

        /// <summary>
        /// Arguments are not in field order: InitString goes to CodeTypeMask and ProductName to
        /// COMMITTING.
        /// </summary>
        internal ZoomBlurData(TUIColor LayoutNames, LinkedResource PadCharacter, TUIHatchStyle WriteLog, TUIColor Histogram, double InitString, TUIDashStyle SuggestedState, TLineCap Dependency, TLineJoin PaddingBottom, double ProductName, double[] IsThis)
        {
            NotModified304 = LayoutNames;
            TextView = WriteLog;
            Percentage = Histogram;
            CodeTypeMask = InitString;
            DataChunkBulk = PadCharacter;
            Chars = SuggestedState;
            ParentModule = Dependency;
            UnitTest = PaddingBottom;
            COMMITTING = ProductName;
            // The array is cloned, so later changes to the caller's array do not reach this
            // object, and a null array throws here. The field itself is not readonly and can be
            // replaced.
            AllowContinue = (double[])IsThis.Clone();
        }
    }

}
