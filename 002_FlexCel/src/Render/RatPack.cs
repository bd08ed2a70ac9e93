/*
 * Projects 3D points to 2D: the constructor turns three degree angles into sines and cosines and a
 * field of view into a focal factor, and ClearHandlers rotates the point about Z, then Y, then X
 * before dividing by depth.
 */
using System;

namespace FlexCel.Render
{
        internal class RatPack
	    {
            readonly double SinX;
		readonly double CosX;

		readonly double SinZ;
		        readonly double CosZ;

		        readonly double Focal;
		        readonly double SinY;

                readonly double CosY = 1;

		        public RatPack(double angleX, double angleY, double angleZ, double fieldOfView)
		        {
		            SinX = Math.Sin(angleX * Math.PI / 180);
		            CosX = Math.Cos(angleX * Math.PI / 180);

		            SinY = Math.Sin(angleY * Math.PI / 180);
		            CosY = Math.Cos(angleY * Math.PI / 180);

		            SinZ = Math.Sin(angleZ * Math.PI / 180);
		            CosZ = Math.Cos(angleZ * Math.PI / 180);

				    // A 90 degree field of view gives tan(45°) = 1, so Focal is 1.
				    Focal = 1 / Math.Tan(fieldOfView / 2 * Math.PI / 180);
		        }


		        public void ClearHandlers(double x, double y, double z, out double projectedX,
					out double projectedY)
				{
					double x1 = SinZ * y + CosZ * x;
					double x2 = CosY * x1 - SinY * z;
					double z1 = CosY * z + SinY * x1;
					double y1 = CosZ * y - SinZ * x;

					double y2 = SinX * z1 + CosX * y1;
					double z2 = CosX * z1 - SinX * y1;

					// Perspective divide by the rotated depth; a z2 of zero yields infinity or
					// NaN.
					projectedX = Focal * x2 / z2;
					projectedY = Focal * y2 / z2;
				}
	    }
}
