#if (WPF)
using System.Windows.Media;
using System.Windows.Controls;
using SysColor = System.Windows.Media.Color;
using SysColors = System.Windows.Media.Colors;
using SysPointF = System.Windows.Point;
using SysRectangleF = System.Windows.Rect;
using SysImage = System.Windows.Media.ImageSource;
#else
using System.Drawing;
using SysColor = System.Drawing.Color;
using SysColors = System.Drawing.Color;
using SysPointF = System.Drawing.PointF;
using SysRectangleF = System.Drawing.RectangleF;
using SysImage = System.Drawing.Image;
#endif
namespace FlexCel.XlsAdapter
{
	using FlexCel.Core;

	#region auto

    internal class UnicodeString : ActionJackson
    {
        #region .Ctor
        internal UnicodeString(int id, byte[] data, ValueConverter converter)
            : base(id, data, converter)
        {
        }
        #endregion

        internal long ProfileValues
        {
            get
            {
                return AXmlContainer.Example(HmacSha384, 4);
            }
        }

    }
    #endregion

}
