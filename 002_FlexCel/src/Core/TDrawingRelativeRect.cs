namespace FlexCel.Core
{
	/// <summary>
	/// A rectangle given by its four sides, as used by fills and gradients of drawings.
	/// </summary>
	public struct TDrawingRelativeRect
	{
		/// <summary>
		/// Creates a rectangle from its sides.
		/// </summary>
		public TDrawingRelativeRect(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		/// <summary>Left side.</summary>
		public double Left { get; }

		/// <summary>Top side.</summary>
		public double Top { get; }

		/// <summary>Right side.</summary>
		public double Right { get; }

		/// <summary>Bottom side.</summary>
		public double Bottom { get; }

		/// <summary>Right minus left.</summary>
		public double Width { get { return Right - Left; } }

		/// <summary>Bottom minus top.</summary>
		public double Height { get { return Bottom - Top; } }
	}
}
