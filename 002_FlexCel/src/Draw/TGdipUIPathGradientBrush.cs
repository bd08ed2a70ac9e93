using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ path gradient brush over a rectangle or the ellipse inside it.
	/// </summary>
	public class TGdipUIPathGradientBrush: TUIPathGradientBrush, IGdipUIBrush
	{
		#region Variables
		private readonly TUIRectangle FRect;
		private readonly bool FIsRectangular;
		private TUIColorBlend FInterpolationColors;
		private TUIColor FSurroundColor;
		private PathGradientBrush FHandle;
		#endregion

		#region Constructors
		internal TGdipUIPathGradientBrush(bool aIsRectangular, TUIRectangle aRect, TPointF aCenterPoint)
		{
			FRect = aRect;
			FIsRectangular = aIsRectangular;
			using (GraphicsPath gp = new GraphicsPath())
			{
				if (aIsRectangular) gp.AddRectangle((RectangleF)aRect); else gp.AddEllipse((RectangleF)aRect);
				FHandle = new PathGradientBrush(gp);
			}
			FHandle.CenterPoint = (PointF)aCenterPoint;
			FSurroundColor = FHandle.SurroundColors[0];
		}
		#endregion

		#region Properties
		/// <summary>
		/// The rectangle the gradient spans.
		/// </summary>
		public override TUIRectangle Rectangle { get { return FRect; } }

		/// <summary>
		/// True when the border is the rectangle, false when it is the ellipse inside it.
		/// </summary>
		public override bool IsRectangular { get { return FIsRectangular; } }

		/// <summary>
		/// The transform of the gradient as [m11, m12, m21, m22, dx, dy].
		/// </summary>
		public override double[] TransformElements
		{
			get
			{
				using (Matrix m = FHandle.Transform)
				{
					return TGdipUIColorBlend.Elements(m);
				}
			}
		}

		/// <summary>
		/// The colors from the border (0) to the center (1). Until one is set, the blend goes from
		/// the surround color to the center color.
		/// </summary>
		public override TUIColorBlend InterpolationColors
		{
			get
			{
				if (FInterpolationColors != null) return FInterpolationColors;
				TUIColorBlend Result = new TUIColorBlend(2);
				Result[0] = new TUIGradientStop(0, SurroundColor);
				Result[1] = new TUIGradientStop(1, CenterColor);
				return Result;
			}
			set
			{
				FHandle.InterpolationColors = TGdipUIColorBlend.ToGdip(value);
				FInterpolationColors = value;
			}
		}

		/// <summary>
		/// Reverses the gradient.
		/// </summary>
		public override void InvertBlend()
		{
			TUIColorBlend Src = InterpolationColors;
			TUIColorBlend cb = new TUIColorBlend(Src.Count);
			for (int i = 0; i < cb.Count; i++) cb[i] = Src[i];
			cb.InvertColorBlend();
			InterpolationColors = cb;
		}

		/// <summary>
		/// Where the center color is.
		/// </summary>
		public override TPointF CenterPoint
		{
			get { return FHandle.CenterPoint; }
			set { FHandle.CenterPoint = (PointF)value; }
		}

		/// <summary>
		/// Color at the center.
		/// </summary>
		public override TUIColor CenterColor
		{
			get { return FHandle.CenterColor; }
			set { FHandle.CenterColor = value; }
		}

		/// <summary>
		/// Color at the border.
		/// </summary>
		public override TUIColor SurroundColor
		{
			get { return FSurroundColor; }
			set
			{
				FHandle.SurroundColors = new Color[] { value };
				FSurroundColor = value;
			}
		}

		/// <summary>
		/// The GDI+ brush.
		/// </summary>
		public Brush Handle { get { return FHandle; } }
		#endregion

		/// <summary>
		/// Frees the GDI+ brush.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && FHandle != null)
			{
				FHandle.Dispose();
				FHandle = null;
			}
			base.Dispose(disposing);
		}
	}
}
