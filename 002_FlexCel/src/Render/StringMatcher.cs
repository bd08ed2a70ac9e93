using FlexCel.Core;







#if (WPF)
using FSImage = System.Windows.Media.Imaging.BitmapSource;
using FSBrush = System.Windows.Media.Brush;
using FSRectangle = System.Windows.Rect;
using FSPointF = System.Windows.Point;
using FSSizeF = System.Windows.Size;
using FSPen = System.Windows.Media.Pen;
#else
using FSImage = System.Drawing.Image;
using FSBrush = System.Drawing.Brush;
using FSRectangle = System.Drawing.RectangleF;
using FSPointF = System.Drawing.PointF;
using FSSizeF = System.Drawing.SizeF;
using FSPen = System.Drawing.Pen;
#endif

namespace FlexCel.Render
{
    internal class StringMatcher
    {
        public long InsertMarker;

        public long BaseCommit;

        public StringMatcher()
        {
        }
    }
}
