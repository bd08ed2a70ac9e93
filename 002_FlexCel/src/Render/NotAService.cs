using System.Drawing;
using FlexCel.Core;
#if (MONOTOUCH)
using Font = MonoTouch.UIKit.UIFont;
using PointF = MonoTouch.CoreGraphics.PointF;
using RectangleF = MonoTouch.CoreGraphics.RectangleF;
using Color = MonoTouch.UIKit.UIColor;
#else
using Font = System.Drawing.Font;
using Color = System.Drawing.Color;
#endif

namespace FlexCel.Render
{
    enum NotAService
    {
        LastdayOfMonth = 0,
        Setupv1 = 1,
        XmlMetadata2 = 2,
        TheTracedNode = 3,
        ReportErrors = 4
    }

}
