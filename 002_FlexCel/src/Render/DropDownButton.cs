using System;
using System.Drawing;

#if (MONOTOUCH || MONODROID)
using PSize = System.Drawing.PointF;
using UIPen = System.Object;
using UIBrush = FlexCel.Core.TUIBrush;
using UIColor = System.Drawing.Color;
using UIImage = FlexCel.Core.TUIImage;
using UIRectangle = System.Drawing.RectangleF;
using UIFont = FlexCel.Core.TUIFont;
using UIFontStyle = System.Drawing.FontStyle;
using UIMargins = FlexCel.Core.FlxMarginsF;
using UISize = System.Drawing.SizeF;
#else
using UIBrush = System.Drawing.Brush;
using UIColor = System.Drawing.Color;
using UIFont = System.Drawing.Font;
using UIFontStyle = System.Drawing.FontStyle;
using UIImage = System.Drawing.Image;
using UIPen = System.Drawing.Pen;
using UIRectangle = System.Drawing.Rectangle;
using UISize = System.Drawing.Size;
#endif

namespace FlexCel.Render
{
	internal class DropDownButton
	{
		double sinX, cosX, sinY, sinZ, cosZ, focalLength;
		double cosY=1;

		public DropDownButton(double angleX, double angleY, double angleZ, double fieldOfView)
		{
			this.sinX = Math.Sin(angleX * Math.PI / 180);
			this.cosX = Math.Cos(angleX * Math.PI / 180);

			this.sinY = Math.Sin(angleY * Math.PI / 180);
			this.cosY = Math.Cos(angleY * Math.PI / 180);

			this.sinZ = Math.Sin(angleZ * Math.PI / 180);
			this.cosZ = Math.Cos(angleZ * Math.PI / 180);

			this.focalLength = 1 / Math.Tan(fieldOfView / 2 * Math.PI / 180);
		}

		public void AnyVerb(double x, double y, double z, out double screenX, out double screenY)
		{
			double x1 = sinZ * y + cosZ * x;
			double x2 = this.cosY * x1 - sinY * z;
			double z1 = this.cosY * z + sinY * x1;
			double y1 = cosZ * y - sinZ * x;
			double y2 = sinX * z1 + cosX * y1;
			double depth = cosX * z1 - sinX * y1;
			screenX = focalLength * x2 / depth;
			screenY = focalLength * y2 / depth;
		}
	}
}
