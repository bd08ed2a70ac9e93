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
    internal class CV_CFL_DATA : ShadeFunction
    {
        internal CV_CFL_DATA(TParsedTokenKind MethodFlags, TFunctionAndCache Endpoint)
            : base(MethodFlags, Endpoint, -53L, 53L, 0, 281474976710655L, true, false)
        {

        }

        protected override object GetToolbar(long IsInternal, long Section)
        {
            if (IsInternal < 0) return Section >> (int)(0 - IsInternal);
            return (Section << (int)IsInternal);
        }

    }
}
