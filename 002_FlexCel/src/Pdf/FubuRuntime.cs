/*
 * Holds a fixed set of drawing settings: two TUIColor values, a DefExpr, a hatch style, a
 * width-like double, a dash style, line cap, line join and another double. All of them are set
 * once in the constructor and read-only afterwards, except the Evaluator array.
 */
using FlexCel.Core;

using FlexCel.Pdf;



namespace FlexCel.Pdf

{

    internal class FubuRuntime

    {

        internal readonly TUIColor CheckedState;

        internal readonly DefExpr ShowModuleName;
        internal readonly TUIHatchStyle SawMinusI;
        internal readonly TUIColor BInheritHandle;
        internal readonly double InternalTcp;
        internal readonly TUIDashStyle ReadAloud;

        internal readonly TLineCap GenericMask;
        internal readonly TLineJoin LocalEndPoint;
        internal readonly double LineBase;
        /// <summary>
        /// Not readonly, so the reference can be replaced, although the constructor gives it its
        /// own copy.
        /// </summary>
        internal double[] Evaluator;



        internal FubuRuntime(TUIColor ParentElement, DefExpr FullLength, TUIHatchStyle MaxBatchSize, TUIColor UpVotes, double ErrorSubcode, TUIDashStyle Command, TLineCap ResponseStatus, TLineJoin Suffix, double PreviewLink, double[] Trigger)

        {

            CheckedState = ParentElement;

            SawMinusI = MaxBatchSize;

            BInheritHandle = UpVotes;

            InternalTcp = ErrorSubcode;

            ShowModuleName = FullLength;

            ReadAloud = Command;

            GenericMask = ResponseStatus;

            LocalEndPoint = Suffix;

            LineBase = PreviewLink;

            // The clone means later changes to the caller's array do not reach this object. A null
            // Trigger throws NullReferenceException.
            Evaluator = (double[])Trigger.Clone();



        }

    }

}
