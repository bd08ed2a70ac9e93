#if MONOMAC
using MonoMac.CoreGraphics;
#else
using CoreGraphics;
#endif
using FlexCel.Core; using FlexCel.Draw;

namespace FlexCel.Draw 
{
	/// <summary>
	/// Represents a pen used to stroke different objects.
	/// </summary>
	public class TOSXUIPen: TUIPen
	{
		private TUIColor FColor;
		private double FWidth;
		TUIDashStyle FDashStyle;
		private TLineCap FLineCap;
		private TLineJoin FLineJoin;
		private double FMiterLimit;
		private TLineArrow FHeadArrow;
		private TLineArrow FTailArrow;


		internal TOSXUIPen(TUIColor aColor, double aWidth)
		{
			FColor = aColor;
			FWidth = aWidth;
			FDashStyle = TUIDashStyle.Solid;
			FLineCap = TLineCap.Flat;
			FLineJoin = TLineJoin.Miter;
			FMiterLimit = -1;
		}

		/// <summary>
		/// Gets or sets the <see cref="TUIColor"/> of this Pen.
		/// </summary>
		public override TUIColor Color
		{
			get{return FColor;}
			set{FColor = value;}
		}

		/// <summary>
		/// Gets or sets the width of this pen. The width is measured in points.
		/// </summary>
		public override double Width
		{
			get { return FWidth; }
			set { FWidth = value; }
		}

		/// <summary>
		/// Gets or sets the <see cref="TUIDashStyle"/> for this pen.
		/// </summary>
		public override TUIDashStyle DashStyle
		{
					get{return FDashStyle;}
					set{FDashStyle = value;}
		}

		/// <summary>
		/// Gets or sets a value specifying the line cap style for the ends in a dash line.
		/// </summary>
		public override TLineCap LineCap
		{
					get{return FLineCap;}
					set{FLineCap = value;}
		}

		/// <summary>
		/// Gets or sets the join style for the ends of two consecutive lines drawn with this pen.
		/// </summary>
		public override TLineJoin LineJoin
		{
					get{return FLineJoin;}
					set{FLineJoin = value;}
		}

		/// <summary>
		/// Gets or sets the limit of the thickness of the joint on a mitered corner.
		/// </summary>
		public override double MiterLimit
		{
			get {return FMiterLimit;}
			set {FMiterLimit = value;}
		}

		/// <summary>
		/// Gets or sets the <see cref="TLineArrow"/> style that will end a line.
		/// </summary>
		public override TLineArrow HeadArrow 
		{
			get	 { return FHeadArrow;}
			set { FHeadArrow = value;}
		}

		/// <summary>
		/// Gets or sets the <see cref="TLineArrow"/> style that will start a line.
		/// </summary>
		public override TLineArrow TailArrow 
		{
			get	 { return FTailArrow;}
			set { FTailArrow = value;}
		}
    }
}
