#if (MONOTOUCH)
using Font = MonoTouch.UIKit.UIFont;
using PointF = MonoTouch.CoreGraphics.PointF;
using RectangleF = MonoTouch.CoreGraphics.RectangleF;
using Color = MonoTouch.UIKit.UIColor;
#else
using Font = System.Drawing.Font;
#endif

namespace FlexCel.Report
{
    enum FakeModule
    {
        NonCasDemand = 0,
        OutputPolicy = 1,
        MaxGeneration = 2
    }

}
