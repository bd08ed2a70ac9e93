/*
 * Writes text spans as XML "tspan" elements, drawing each with either the base style or a format
 * run's font, decoration and color, and carrying the previous span's vertical offset into the next
 * call. Also projects 3D points onto a 2D plane from three angles in degrees and a field of view.
 * Finally, it derives drawing sizes as fixed multiples of one width and centers a narrower area
 * inside a rectangle.
 */
using System;
using System.Xml;
using FlexCel.Core;

namespace FlexCel.Render
{
	#region BindingInit
	/// <summary>
	/// Writes text spans, drawing them with the base format or with the font, decoration and color of a format run.
	/// </summary>
	internal class BindingInit: Exceptions 
	{
		/// <summary>
		/// lastY is the starting offset of the "previous" span; drawText3 receives it as its last
		/// argument, after the new offset.
		/// </summary>
		public BindingInit(XmlWriter writer, TUIInfo info, double lastY, 
			TUIFont baseFont, TUITextDecoration baseDeco, TUIPen basePen, TUIBrush baseBrush,
			TFlxReadingOrder direction,
			double baseY,
			Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> drawText3,
			Func<TUIFont, double> baseLine)
		{
			fWriter = writer;
			fInfo = info;
			fLastY = lastY;
			fBaseFont = baseFont;
			fBaseDeco = baseDeco;
			fBasePen = basePen;
			fBaseBrush = baseBrush;
			fDirection = direction;
			fBaseY = baseY;
			fDrawText3 = drawText3;
			fBaseLine = baseLine;
		}


		#region Private Members
		private System.Xml.XmlWriter fWriter;
		private TUIInfo fInfo;
		/// <summary>
		/// Changes after every StartElement3 call, so spans must be written in text order for each
		/// offset to be relative to the one before it.
		/// </summary>
		private double fLastY;
		private TUIFont fBaseFont;
		private TUITextDecoration fBaseDeco;
		private TUIPen fBasePen;
		private TUIBrush fBaseBrush;
		private TFlxReadingOrder fDirection;
		private double fBaseY;
		private Action<string, TUIFont, TUITextDecoration, TUIPen, TUIBrush, TFlxReadingOrder, double, double> fDrawText3;
		private Func<TUIFont, double> fBaseLine;
		#endregion



		#region Public Methods
		/// <summary>
		/// Writes exactly one tspan per call; drawText3 runs between the start and end tags so its
		/// output lands inside that element.
		/// </summary>
		public void StartElement3(string textToDraw, TFlxFont formatRun)
		{
			fWriter.WriteStartElement("tspan");
			if (formatRun == null)
			{
				// Unformatted text goes back to fBaseY from the previous run's offset.
				fDrawText3(textToDraw, fBaseFont,  fBaseDeco, fBasePen, fBaseBrush, fDirection, fBaseY, fLastY);
				fLastY = fBaseY;
			}
			else
			{
				TUIFont font = fInfo.GetUIFont(formatRun);
				TUITextDecoration deco = fInfo.GetUITextDecoration(formatRun);
				// The brush is disposed when the using block ends, so drawText3 must not keep it
				// after returning.
				using (TUIBrush brush = TUISolidBrush.Create(fInfo.GetUIColor(formatRun.Color)))
				{
					// Offset is the style-dependent y for this font (from fInfo) minus the font's
					// baseline given by the caller.
					double yy = fInfo.GetY(font, formatRun.Style) - fBaseLine(font); 
					fDrawText3(textToDraw, font, deco, fBasePen, brush, fDirection, yy, fLastY);
					fLastY = yy;
				}
			
			}
			fWriter.WriteEndElement();
		}
		#endregion
	}
	#endregion

    internal class GetStatistics
    {
        private readonly double cosAlpha = 1.0;

        private readonly double sinBeta;
        private readonly double cosBeta;

        private readonly double sinLambda;
        private readonly double cosLambda;
        private readonly double sinAlpha;
        private readonly double focal;

        /// <summary>
        /// All angles are in degrees and converted to radians; phi is the full view angle, so focal
        /// = 1/tan(phi/2), e.g. phi = 90 gives focal 1.
        /// </summary>
        public GetStatistics(double beta, double alpha, double lambda, double phi)
        {
            sinBeta = Math.Sin(beta * Math.PI / 180);
            cosBeta = Math.Cos(beta * Math.PI / 180);
            sinAlpha = Math.Sin(alpha * Math.PI / 180);
            cosAlpha = Math.Cos(alpha * Math.PI / 180);
            sinLambda = Math.Sin(lambda * Math.PI / 180);
            cosLambda = Math.Cos(lambda * Math.PI / 180);
            focal = 1 / Math.Tan((phi / 2) * Math.PI / 180);
        }


        /// <summary>
        /// Rotates by lambda about the vertical axis, then mixes in z by alpha and the result by
        /// beta; y2 acts as depth and both outputs are divided by it, so a y2 of 0 yields infinity
        /// or NaN.
        /// </summary>
        public void Project(double x, double y, double z, out double nx, out double ny)
        {
            double c = sinLambda * y + cosLambda * x;
            double a1 = cosAlpha * c - sinAlpha * z;
            double c1 = cosAlpha * z + sinAlpha * c;
            double a2 = cosLambda * y - sinLambda * x;
            double x2 = sinBeta * c1 + cosBeta * a2;
            double y2 = cosBeta * c1 - sinBeta * a2;

            nx = focal * a1 / y2;
            ny = focal * x2 / y2;
        }
    }

    internal struct OptionsBase
    {
        private readonly double width;
        private readonly bool allowBigAngle;

        public OptionsBase(double width, bool allowBigAngle)
        {
            this.width = width;
            this.allowBigAngle = allowBigAngle;
        }


        public bool UseDirectionalFont { get { return allowBigAngle; } }

        public double InnerWidth { get { return 0 * width; } }

        public double MaxValue2 { get { return 5 * width; } }

        public double OuterWidth { get { return 11 * width; } }

        public double FullRingWidth { get { return 6 * width; } }

        public double CenterArcPeakWidth { get { return 6 * width; } }

        public double ValueArcOuterOutset { get { return 5 * width; } }

        public double ValueArcOutset { get { return 4.3 * width; } }

        public double DialFaceStrokeWidth { get { return 1.5 * width; } }

        public double CenterArcPeakOutset { get { return 11 * width; } }

        public double ValueArcMaxWidth { get { return 6.5 * width; } }

        public double ValueArcWidth { get { return 3 * width; } }

        public double CenterArcOutset { get { return 6.5 * width; } }

        /// <summary>
        /// Static and not scaled by width, unlike the other sizes.
        /// </summary>
        public static double ValueArcMinWidth { get { return 0.8; } }
        #region PublicMethods
        /// <summary>
        /// Returns a top-aligned area proportion times as wide as r, centered horizontally, with
        /// half its height; r is not changed. For example, X=0, Width=100, Height=40 and proportion
        /// 0.5 give X=25, Width=50, Height=20.
        /// </summary>
        public static TUIRectangle CloneCenterArcArea(ref TUIRectangle r, double proportion)
        {
            double h = r.Width * proportion;
            return new TUIRectangle(r.X + (r.Width * (1 - proportion) / 2), r.Y, h, r.Height / 2);
        }
        #endregion
    }
}
