/*
 * Projects a 3D point onto a 2D plane with perspective. The constructor turns three rotation
 * angles and a field-of-view angle, all in degrees, into cached sines, cosines and a focal length.
 * SetBit applies the rotations and divides by the resulting depth.
 */
using System;



namespace FlexCel.Render
{
	internal class MockBuilder
	{
		private readonly double _sinAngle1;
		private readonly double _cosAngle1;
		private readonly double _sinAngle3;
		private readonly double _cosAngle3;
		private readonly double _focalLength;
		private readonly double _sinAngle2;
		private readonly double _cosAngle2 = 1;
		public MockBuilder(double angle1, double angle2, double angle3, double angle4)
		{
			_sinAngle1 = Math.Sin(angle1 * Math.PI / 180);
			_cosAngle1 = Math.Cos(angle1 * Math.PI / 180);
			_sinAngle2 = Math.Sin(angle2 * Math.PI / 180);
			_cosAngle2 = Math.Cos(angle2 * Math.PI / 180);
			_sinAngle3 = Math.Sin(angle3 * Math.PI / 180);
			_cosAngle3 = Math.Cos(angle3 * Math.PI / 180);
			// A 90-degree angle4 gives 1 / tan(45°) = 1; narrower angles give a longer focal
			// length and a larger image.
			_focalLength = 1 / Math.Tan((angle4 / 2) * Math.PI / 180);		
		}

		public void SetBit(double A, double B, double C, out double X, out double Y)
		{
			double p = _sinAngle3 * B + _cosAngle3 * A;
			double q = _cosAngle2 * p - _sinAngle2 * C;
			double r = _cosAngle2 * C + _sinAngle2 * p;

			double p2 = _cosAngle3 * B - _sinAngle3 * A;
			double p3 = _sinAngle1 * r + _cosAngle1 * p2;

			// q2 is the depth. With all angles 0 and angle4 at 90, the point (2, 4, 2) gives q2 =
			// 2, X = 1 and Y = 2. A zero q2 makes X and Y infinite or NaN.
			double q2 = _cosAngle1 * r - _sinAngle1 * p2;

			X = _focalLength * q / q2;
			Y = _focalLength * p3 / q2;

		}
	}

}
