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
    enum EnumClass
    {
        DraftOrder = -1,
        Csharp3 = -2
    }
    
}
