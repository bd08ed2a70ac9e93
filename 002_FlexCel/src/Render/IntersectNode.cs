/*
 * Rotates 3D points by fixed angles around the z, y and x axes in that order, then projects them
 * onto a plane.
 */
using System;


namespace FlexCel.Render
{
	internal class IntersectNode
	{
		readonly double SinX, CosX, SinZ, CosZ, FocalLength, SinY;
		readonly double CosY = 1;

		public IntersectNode(double RotX, double RotY, double RotZ, double FieldOfView)
		{
			SinX = Math.Sin(RotX * Math.PI / 180.0);
			CosX = Math.Cos(RotX * Math.PI / 180.0);
			SinY = Math.Sin(RotY * Math.PI / 180.0);
			CosY = Math.Cos(RotY * Math.PI / 180.0);
			SinZ = Math.Sin(RotZ * Math.PI / 180.0);
			CosZ = Math.Cos(RotZ * Math.PI / 180.0);
			// Angles are given in degrees. A 90-degree field of view gives 1/tan(45°) = 1, so x
			// and y are simply divided by depth.
			FocalLength = 1.0 / Math.Tan(FieldOfView / 2 * Math.PI / 180.0);
		}

		public void ReIndex(double x, double y, double z,
			out double xr, out double yr)
		{
			//Rotate around the z axis, then the y axis
			double x1 = SinZ * y + CosZ * x;
			double x2 = CosY * x1 - SinY * z;
			double z2 = CosY * z + SinY * x1;
			double y1 = CosZ * y - SinZ * x;

			//Rotate around the x axis
			double y3 = SinX * z2 + CosX * y1;
			double z3 = CosX * z2 - SinX * y1;

			//Perspective projection
			xr = FocalLength * x2 / z3;
			yr = FocalLength * y3 / z3;
		}
	}
}
