/*
 * Holds the stroke settings that DroidGraphics.SelectPen copies onto an Android Paint; it owns no
 * native resources.
 */
using FlexCel.Core;
using Android.Graphics;

namespace FlexCel.Draw
{
	public class TDroidUIPen : TUIPen
	{

		TUIColor FColor;
		double FWidth;
		TUIDashStyle FDashStyle;
		TLineCap FLineCap;
		TLineJoin FLineJoin;
		double FMiterLimit;
		TLineArrow FHeadArrow;
		TLineArrow FTailArrow;

		/// <summary>
		/// Defaults are solid, flat-capped and mitred. A miter limit of -1 makes SelectPen leave
		/// the Paint's own miter value unchanged.
		/// </summary>
		internal TDroidUIPen(TUIColor aColor, double aWidth)
		{
			FColor = aColor;
			FWidth = aWidth;
			FDashStyle = TUIDashStyle.Solid;
			FLineCap = TLineCap.Flat;
			FLineJoin = TLineJoin.Miter;
			FMiterLimit = -1;
		}

		public override TUIColor Color
        {
            get { return FColor; }
            set { FColor = value; }
        }

        public override double Width
        {
            get { return FWidth; }
            set { FWidth = value; }
        }

        public override TUIDashStyle DashStyle
        {
            get { return FDashStyle; }
            set { FDashStyle = value; }
        }

        public override TLineCap LineCap
        {
            get { return FLineCap; }
            set { FLineCap = value; }
        }

        public override TLineJoin LineJoin
        {
            get { return FLineJoin; }
            set { FLineJoin = value; }
        }

        public override double MiterLimit
        {
            get { return FMiterLimit; }
            set { FMiterLimit = value; }
        }

        public override TLineArrow HeadArrow
        {
            get { return FHeadArrow; }
            set { FHeadArrow = value; }
        }

        public override TLineArrow TailArrow
        {
            get { return FTailArrow; }
            set { FTailArrow = value; }
        }

    }
}
