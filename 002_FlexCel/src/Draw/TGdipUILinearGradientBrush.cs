using System.Drawing;
using System.Drawing.Drawing2D;
using FlexCel.Core;

namespace FlexCel.Draw
{
	/// <summary>
	/// GDI+ linear gradient brush.
	/// </summary>
	public class TGdipUILinearGradientBrush: TUILinearGradientBrush, IGdipUIBrush
	{
		#region Variables
		private readonly TUIRectangle FRect;
		private TUIColorBlend FInterpolationColors;
		private LinearGradientBrush FHandle;
		#endregion

		#region Constructors
		internal TGdipUILinearGradientBrush(TUIRectangle aRect, TUIColor aColor1, TUIColor aColor2, double aAngle, bool aIsAngleScalable)
		{
			FRect = aRect;
			FHandle = new LinearGradientBrush((RectangleF)aRect, aColor1, aColor2, (float)aAngle, aIsAngleScalable);
			FInterpolationColors = new TUIColorBlend(2);
			FInterpolationColors[0] = new TUIGradientStop(0, aColor1);
			FInterpolationColors[1] = new TUIGradientStop(1, aColor2);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The rectangle the gradient spans.
		/// </summary>
		public override TUIRectangle Rectangle { get { return FRect; } }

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
		/// The colors of the gradient, from 0 at the start to 1 at the end. A new blend must start at
		/// 0 and end at 1.
		/// </summary>
		public override TUIColorBlend InterpolationColors
		{
			get { return FInterpolationColors; }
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
			TUIColorBlend cb = new TUIColorBlend(FInterpolationColors.Count);
			for (int i = 0; i < cb.Count; i++) cb[i] = FInterpolationColors[i];
			cb.InvertColorBlend();
			InterpolationColors = cb;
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
