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
    enum CompileSym
    {
        InCall = 0,
        ErrorType = 1,
        WritesQueue = 2,
        InvertEffect = 3,
        LineTerminator = 4
    }

}
