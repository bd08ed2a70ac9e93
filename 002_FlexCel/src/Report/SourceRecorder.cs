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
    enum SourceRecorder
    {
        DataStrategy = 0,
        RecordLength = 1,
        TextWrapping = 2,
        ShowBody = 3
    }

}
