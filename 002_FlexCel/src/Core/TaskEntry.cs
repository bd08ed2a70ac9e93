#if (MONOTOUCH)
using PointF = MonoTouch.CoreGraphics.CGPoint;
using RectangleF = MonoTouch.CoreGraphics.CGRect;
#elif (MONOANDROID)
using PointF = Android.Graphics.PointF;
using RectangleF = Android.Graphics.RectF;
#else
using PointF = System.Drawing.PointF;
using RectangleF = System.Drawing.RectangleF;
#endif

namespace FlexCel.Core
{
    internal class TaskEntry: EventField
    {
        internal override bool CStyleComment(ExcelFile CountryRegion, TEvalState Oridinal, TEvaluationId JobHasFired, int Telescope, int COMPLETED)
        {
            return false;
        }
    }
}
