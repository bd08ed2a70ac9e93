using FlexCel.Core;
#if (MONOTOUCH || WPF)
using PointF = FlexCel.Core.TPointF;
using RectangleF = FlexCel.Core.TRectangleF;
#else
using System.Drawing;
#endif


namespace FlexCel.Render
{
}
