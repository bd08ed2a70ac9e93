using FlexCel.Core;
using Android.Graphics;

#nullable disable
#pragma warning disable CS3001
namespace FlexCel.Draw
{
	/// <summary>
	/// Holds parallel arrays of ARGB colours and 0..1 stop positions in the form Android gradient
	/// shaders expect; both arrays always have the same length.
	/// </summary>
	internal struct TDroidGradientBlend
	{
		public int[] Colors;
		public float[] ColorLocations;

		public void Set2Colors(TUIColor Color1, TUIColor Color2)
		{
			ColorLocations = new float[]{0, 1};
			Colors = new int[] {(int)(Android.Graphics.Color)Color1, (int)(Android.Graphics.Color)Color2};
		}

		/// <summary>
		/// With Invert, stops are read in reverse and each position p becomes 1 - p, so stops {0:
		/// A, 0.3: B} come out as {0.7: B, 1: A}.
		/// </summary>
		public TUIColorBlend CreateInterpolationColors(bool Invert)
		{
			TUIColorBlend Result = new TUIColorBlend(ColorLocations.Length);
			for (int i = 0; i < Result.Count; i++)
			{
				int pos = Invert ? Result.Count - 1 - i : i;
				Result[i] = new TUIGradientStop(GetPosition(ColorLocations[pos], Invert), new Android.Graphics.Color(Colors[pos]));
			}

			return Result;
		}

		/// <summary>
		/// Performs the same reversal as CreateInterpolationColors, so passing the same Invert flag
		/// to both returns the original stops.
		/// </summary>
		public void SetInterpolationColors(TUIColorBlend value, bool Invert)
		{
			ColorLocations = new float[value.Count];
			Colors = new int[value.Count];
			for (int i = 0; i < value.Count; i++)
			{
				int pos = Invert ? value.Count - 1 - i : i;
				Colors[i] = (int)(Android.Graphics.Color)value[pos].Color;
				ColorLocations[i] = GetPosition(value[pos].Position, Invert);
			}
		}

		private static float GetPosition(double position, bool Invert)
		{
			if (Invert)
				return (float)(1 - position);
			else
				return (float)position;
		}
	}

	/// <summary>
	/// Summary description for TDroidUILinearGradientBrush.
	/// </summary>
	public class TDroidUILinearGradientBrush : TUILinearGradientBrush
	{
		private LinearGradient FBrush;
		private TDroidGradientBlend FBlend;
		private readonly double FRotation;
		private readonly TUIRectangle FRect;
		private TUIColorBlend FInterpolationColors;
		private readonly bool NeedsDispose;
		private readonly bool FIsAngleScalable;


		#region Constructors
 


		/// <summary>
		/// The shader is not built here; it is created lazily on the first SetPaint and rebuilt
		/// after any change to the colours.
		/// </summary>
		internal TDroidUILinearGradientBrush(TUIRectangle CellRect, TUIColor Color1,TUIColor Color2, double aRotation, bool aIsAngleScalable)
		{
			NeedsDispose = true;
			FRect = CellRect;
			FBlend.Set2Colors(Color1, Color2);

			FRotation = aRotation;
			FIsAngleScalable = aIsAngleScalable;
		}

		private void ReleaseGradient()
		{
			if (FBrush != null)
			{
				FBrush.Dispose();
				FBrush = null;
			}
		}

		private void CreateGradient()
		{
			// Returns early when a shader already exists. Anything that changes the blend must
			// call ReleaseGradient first, or the old colours stay in use.
			if (FBrush != null) return;
			// With no stops, no shader is built and SetPaint sets a null shader on the paint.
			if (FBlend.Colors.Length == 0 || FBlend.ColorLocations.Length == 0) return;

			// The gradient runs horizontally through the vertical middle of the rectangle;
			// rotation is applied only through the local matrix.
			float y = (float)((FRect.Top + FRect.Bottom) / 2);
			FBrush = new LinearGradient((float)FRect.Left, y, (float)FRect.Right, y, FBlend.Colors, FBlend.ColorLocations, Shader.TileMode.Repeat);

			if (FRotation != 0)
			{
				// This matrix is not disposed, unlike the one in the texture brush.
				Android.Graphics.Matrix matrix = new Android.Graphics.Matrix();
				double[] tm = TransformElements;
				matrix.SetValues(new float[] {
					(float)tm[0],
					(float)tm[2],
					(float)tm[4],
					(float)tm[1],
					(float)tm[3],
					(float)tm[5],
					0, 0, 1 });

				FBrush.SetLocalMatrix(matrix);
			}
		}
		#endregion

		#region PublicProperties

		/// <summary>
		/// Returns the rectangle that defines this gradient's boundary.
		/// </summary>
		public override TUIRectangle Rectangle
		{
			get {return FRect;}
		}

		/// <summary>
		/// Transformation Matrix (array of 6 doubles composed of mij).
		/// Matrix multiplication is used to set up the brush transform.
		/// Given a point (x, y) in the coordinate system, and a transform matrix M, the transformed point (x', y') is :
		/// <code>
		/// x' = m11 * x + m12 * y + m13
		/// y' = m21 * x + m22 * y + m23
		/// </code>
		/// </summary>
		/// <remarks>For win32 applications, the value of M is determined from the current transform by calling Graphics.Transform. Any subsequent call to Graphics.Transform does not affect the transform property of the LinearGradientBrush object.
		/// If you transform the texture by using the transformElements object parameter, the transformation is applied after the transform in the Graphics object.</remarks>
		public override double[] TransformElements
		{
			get {return CalculateTransformElements(FRect, FRotation, FIsAngleScalable);}
		}

		/// <summary>
		/// Multicolor gradient pattern.
		/// </summary>
		/// <remarks>
		/// The first color is set at position 0, the last at postion 1 and positions must be between 0 and 1.
		/// The array must have at least two entries
		/// Colors can be set from left (0) to right (1) or from right (0) to left (1)
		/// </remarks>
		public override TUIColorBlend InterpolationColors
		{
			get
			{
				// The blend is cached so that repeated reads return the same object until the
				// colours change.
				if (FInterpolationColors == null) FInterpolationColors = FBlend.CreateInterpolationColors(false);
				return FInterpolationColors;
			}
			set
			{
				// The old shader is released before the new stops are stored, so the next SetPaint
				// picks up the new colours.
				FInterpolationColors = value;
				ReleaseGradient();
				FBlend.SetInterpolationColors(value, false);
			}
		}

		/// <summary>
		/// Exchanges the First and Second Colors of the Blend.
		/// </summary>
		public override void InvertBlend()
		{
			ReleaseGradient();
			// Reading InterpolationColors here may fill the cache, so the cache is cleared
			// afterwards to make the next read rebuild it from the inverted blend.
			FBlend.SetInterpolationColors(InterpolationColors, true);
			FInterpolationColors = null;
		}

		#endregion
		#region Privates	
 
		internal override void SetPaint(Paint pnt)
		{
			CreateGradient();
			pnt.SetShader(FBrush);
		}

        internal override void SetPaint(SkiaSharp.SKPaint pnt)
        {
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (FBrush != null && NeedsDispose) FBrush.Dispose();
			}
		}
		#endregion
	}
}
