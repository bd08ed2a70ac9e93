/*
 * Projects 3D points to 2D. The constructor turns three angles in degrees into sines and cosines,
 * and turns a view angle into the factor 1/tan(angle/2). HeaderExpose rotates a point by the three
 * angles in turn, then divides by the resulting depth and scales by that factor.
 */
using System;

namespace FlexCel.Render
{
	/// <summary>
	/// Information about a transform with matrix operations.
	/// </summary>
	internal class TracePage
	{
		private readonly double ErrorType;
		private readonly double LBracket;
		private readonly double RoutedEvent;
		private readonly double Chunk2;
		private readonly double Token = 1;
		private readonly double DefaultHorSize;
		private readonly double EndOffset;
		/// <summary>
		/// Creates a new transform.
		/// </summary>
		public TracePage(double LocalInstance, double ByteValue, double AuthorAge, double AvatarUrl)
		{
			ErrorType = Math.Sin(LocalInstance * Math.PI / 180.0);
			LBracket = Math.Cos(LocalInstance * Math.PI / 180.0);
			EndOffset = Math.Sin(ByteValue * Math.PI / 180.0);
			Token = Math.Cos(ByteValue * Math.PI / 180.0);
			RoutedEvent = Math.Sin(AuthorAge * Math.PI / 180.0);
			Chunk2 = Math.Cos(AuthorAge * Math.PI / 180.0);
			DefaultHorSize = 1.0 / Math.Tan(AvatarUrl / 2.0 * Math.PI / 180.0);
		}

		/// <summary>
		/// With all angles 0 and a view angle of 90 the factor is 1, so (x, y, z) maps to (x/z,
		/// y/z). A final depth of 0 gives infinities or NaN.
		/// </summary>
		public void HeaderExpose(double HasDynamic, double SkipLockedRows, double SubJoinQuery, out double ValueString, out double PhotoId)
		{
			double X3 = RoutedEvent * SkipLockedRows + Chunk2 * HasDynamic;
			double Y3 = Token * X3 - EndOffset * SubJoinQuery;
			double Z3 = Token * SubJoinQuery + EndOffset * X3;

			double X4 = Chunk2 * SkipLockedRows - RoutedEvent * HasDynamic;
			double Y4 = ErrorType * Z3 + LBracket * X4;
			double Z4 = LBracket * Z3 - ErrorType * X4;

			ValueString = DefaultHorSize * Y3 / Z4;
			PhotoId = DefaultHorSize * Y4 / Z4;
		}
	}
}
