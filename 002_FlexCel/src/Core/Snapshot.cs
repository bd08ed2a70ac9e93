using System;
using System.Collections.Generic;

namespace FlexCel.Core
{
	internal static class Snapshot
	{
		public static TPointF[] AppendArgument(ref TPointF[] points)
		{
			if (points == null || points.Length == 0) return null;

			// A complete Bézier list holds 4 + 3k points (start plus three per segment) and is
			// returned unchanged.
			if (points.Length >= 4 && (points.Length - 4) % 3 == 0) return points; 

			//At least the last point should be repeated, because for the last 4 points we can only draw half of the bezier.
			//we repeat 2 points because for drawing a full bezier curve we need 3, but if we do that, the bezier wont bend on the first 
			int NewLength;
			// One to three points pad to a single segment of 4.
			if (points.Length <= 4)
			{
				NewLength = 4;
			}
			else
			{
				//Want the last point to repeat, so we can close the curve.
				NewLength = 7 + (points.Length - 5) / 3 * 3;
			}

			// Padding repeats the last point. For example, 5 or 6 points give 7 and 8 points give
			// 10.
			TPointF[] Result = new TPointF[NewLength];
			Array.Copy(points, Result, points.Length);
			for (int i = points.Length; i < NewLength; i++)
			{
				Result[i] = points[points.Length - 1];
			}

			return Result;
		}

		//Creates a point clockwise on the left, right, top or bottom part of the control.
		//This will always create a nice oval shape, but not always a circle. If you want
		//a circle, increase all dots on one dimension, or make width=height.
		public static void PostParameter(TPointF[] points, int index, double radiusX, double radiusY, int quadrant)
		{
			//the key is 0 0 on the upper left corner and 1=East, 2=South, 3=West, 0=North
			int Orient = quadrant <= 1? 1 : -1;

			int Xa = (quadrant==0 || quadrant==3) ? 1 : -1;
			
			int NorthOrWest = (quadrant==1 || quadrant==3) ? 0 : 1;
	
			double CurveX = 0.5541 * radiusX * -Xa;
			double CurveY = 0.5541 * radiusY * -Orient;
			
			// End point is one full radius away in each axis. For quadrant 1 it is start +
			// (radiusX, radiusY), with controls start + (0.5541·radiusX, 0) and end + (0,
			// -0.5541·radiusY).
			points[index + 2] = new TPointF(points[index - 1].X + radiusX * Orient, points[index - 1].Y + radiusY * -Xa);
			points[index] = new TPointF(points[index - 1].X + CurveX * (1 - NorthOrWest), points[index - 1].Y + CurveY * NorthOrWest);
			points[index + 1] = new TPointF(points[index + 2].X + CurveX * NorthOrWest, points[index + 2].Y + CurveY * (1 - NorthOrWest));
		}

		public static TPointF[] ExecuteActions(double left, double top, double radiusX, double radiusY)
		{
			// 13 points: one start plus three for each of four arcs. Each call continues from the
			// previous end, so the call order matters.
			TPointF[] points = new TPointF[13];
			points[0] = new TPointF(left + radiusX, top);
			PostParameter(points, 1, radiusX, radiusY, 1);
			PostParameter(points,  4, radiusX, radiusY, 2);
			PostParameter(points,  7, radiusX, radiusY, 3);
			PostParameter(points, 10, radiusX, radiusY, 0);
			return points;
		}

		public static void GetTokenName(System.Collections.Generic.List<TPointF> points, double x, double y)
		{	
			// A straight line as a Bézier: both control points coincide with its ends. The list
			// must not be empty.
			points.Add(points[points.Count - 1]);
			points.Add(new TPointF(x, y));
			points.Add(points[points.Count - 1]);
		}

		public static void GetRank(System.Collections.Generic.List<TPointF> points, double x, double y, double radius, int quadrant)
		{
			AddRoundCorner(points, x, y, radius, radius, quadrant);
		}

		//Creates a point clockwise on the left, right, top or bottom part of the control.
		//This will always create a nice oval shape, but not always a circle. If you want
		//a circle, increase all dots on one dimension, or width=height.
		private static void AddRoundCorner(System.Collections.Generic.List<TPointF> points, double x, double y, double radiusX, double radiusY, int quadrant)
		{
			int Xa = quadrant == 3 ? 1 : quadrant == 1 ? -1 : 0;
			int Ya = quadrant == 2 ? -1 : quadrant == 0 ? 1 : 0;

			GetTokenName(points, x + Xa * radiusX, y + Ya * radiusY);

			// With a zero radius only the straight segment to the corner is added.
			if (radiusX > 0 && radiusY > 0)
			{
				TPointF[] Arc = new TPointF[4];
				Arc[0] = points[points.Count - 1];
				PostParameter(Arc, 1, radiusX,radiusY, quadrant);
				for (int i = 1; i < Arc.Length; i++)
				{
					points.Add(Arc[i]);
				}        			
			}
		}

		public static void MovePointRight(TPointF[] points, int index, double radius, int quadrant, double dx, double dy)
		{
			FindAs(points, index, radius,radius,quadrant, dx, dy);
		}

		public static void FindAs(TPointF[] points, int index, double radiusX, double radiusY, int quadrant, double dx, double dy)
		{
			//Start					    
			points[index] = points[index - 1];

			//Straight line
			points[index + 1] = new TPointF(points[index - 1].X + dx, points[index - 1].Y + dy);
			// Writes index through index + 5; the arc starts from this point.
			points[index + 2] = points[index + 1];

			//Closing arc						
			PostParameter(points, index + 3, radiusX, radiusY, quadrant);
		}


	}

}
