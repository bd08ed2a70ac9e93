/*
 * Builds point lists from a shape's paths and passes them, with a pen and brush, to TheModel.
 * TestInc scales the GetPointer rectangle by 12700 into relRect and lets NoFormatting reset two
 * values for callout shapes. It then runs IndexOf on each path in world.CommentType, and IndexOf
 * has PageRight turn the path's chunks into point lists. One Guid made per TestInc call goes to
 * every evaluation in that call. TestInc returns GetPointer, or a rectangle evaluated from
 * world.CurveB when that is set.
 */
namespace FlexCel.Render
{
	#region Using Directives
	using System;
	using System.Collections.Generic;
	using FlexCel.Core;
	#endregion //Using Directives

	internal class DataApiClient : Convertible
	{
		#region Variables
		#endregion //Variables

		#region Constructors
		public DataApiClient(LocalBinding binding, ExcelFile workbook, TShapeProperties shapeProps, FromDouble converter, TUIRectangle coords, double value, TClippingStyle clipping)
			: base(binding, workbook, shapeProps, converter, coords, value, clipping)
		{
		}
		#endregion //Constructors

		#region Private Methods
		/// <summary>
		/// Rectangle wedge callouts whose two values both lie strictly within ±50000, such as
		/// (10000, -20000), get 50000 and 0. The ellipse callout instead tests a circle of radius
		/// 50000, so (30000, 30000) qualifies because 1.8e9 &lt; 2.5e9, and gets 0 and 50000. Other
		/// shape types are untouched.
		/// </summary>
		private void NoFormatting(TShapeType BaseType, ClassMap world, Guid guid, ref TDrawingRelativeRect page)
		{
			switch (BaseType)
			{
				case TShapeType.WedgeRectCallout:
				case TShapeType.WedgeRRectCallout:
					{
						double x1 = world.ResolvedEvent[0].Implicit.AddWidgetItem(0, page, guid);
						double y1 = world.ResolvedEvent[1].Implicit.AddWidgetItem(0, page, guid);

						if (x1 > -50000 && x1 < 50000 && y1 > -50000 && y1 < 50000)
						{
							world.ResolvedEvent[0].IsRequest(guid, 50000);
							world.ResolvedEvent[1].IsRequest(guid, 0);
						}
						break;
					}
				case TShapeType.WedgeEllipseCallout:
					{
						double x = world.ResolvedEvent[0].Implicit.AddWidgetItem(0, page, guid);
						double y = world.ResolvedEvent[1].Implicit.AddWidgetItem(0, page, guid);

						double p1 = x * x;
						double p2 = y * y;

						double x2 = 50000d * 50000d;

						if (p1 + p2 < x2)
						{
							world.ResolvedEvent[0].IsRequest(guid, 0);
							world.ResolvedEvent[1].IsRequest(guid, 50000);
						}
						break;
					}
			}
		}

		/// <summary>
		/// The pen is passed only when path.Javascript is set, and the brush only when path.InSend
		/// is not ThingService.TestData. ShowAll also needs a single point list that no
		/// BytesPerRead chunk ended.
		/// </summary>
		private void IndexOf(ClassMap world, DualConverter path, TDrawingRelativeRect relRect, Guid guid)
		{
			List<List<TPointF>> shapePoints = new List<List<TPointF>>();
			bool textAtEnd = PageRight(path, shapePoints, relRect, guid);

			using (TUIBrush backBrush = GetDbPathHash(false, path.InSend))
			{
				using (TUIPen forePen = HandleRequests())
				{
					TUIPen pen = path.Javascript ? forePen : null;
					TUIBrush brush = path.InSend != ThingService.TestData ? backBrush : null;

					TPointF[][] pts = new TPointF[shapePoints.Count][];
					for (int i = 0; i < shapePoints.Count; i++)
					{
						TPointF[] vals = shapePoints[i].ToArray();
						DefWindowProc(ref vals, GetPointer, BReserved);
						pts[i] = vals;
					}

					TheModel.GetDataFields(pen, brush, pts, HasBeenSet);

					if (pen != null && pts.Length == 1 && !textAtEnd)
					{
						ConsoleRunner.ShowAll(TheModel, forePen, BReserved, pts[0], HasBeenSet);
					}
				}
			}
		}
		#endregion //Private Methods
		
		#region Internal Methods
		internal TUIRectangle TestInc()
		{
			ClassMap world = BReserved.SomeField2;
			TDrawingRelativeRect relRect = new TDrawingRelativeRect(GetPointer.Left * 12700d,
				GetPointer.Top * 12700d,
				GetPointer.Right * 12700d,
				GetPointer.Bottom * 12700d);

			Guid guid = Guid.NewGuid();

			NoFormatting(BReserved.ShapeType, world, guid, ref relRect);

			if (BReserved.ShapeType != TShapeType.TextPlainText)
			{
				foreach (DualConverter path in world.CommentType)
					IndexOf(world, path, relRect, guid);
			}

			if (world.CurveB == null) return GetPointer;

			TUIRectangle ret = TUIRectangle.FromLTRB(
					world.CurveB.BindingType.RemoveAll(relRect, guid, 0),
					world.CurveB.TypeArguments.GetHeapSizes(relRect, guid, 0),
					world.CurveB.OrderingRole.RemoveAll(relRect, guid, 0),
					world.CurveB.FindLoops.GetHeapSizes(relRect, guid, 0));
			StreamCopyTo(ref ret, GetPointer, BReserved);
			return ret;
		}

		/// <summary>
		/// Starts a new point list at each StreamName chunk and appends to the latest one for all
		/// other chunks, so a path must open with StreamName or currPoints is null. Segments add
		/// three points each. Returns true once a BytesPerRead chunk is seen.
		/// </summary>
		private static bool PageRight(DualConverter path, List<List<TPointF>> shapePoints, TDrawingRelativeRect relRect, Guid guid)
		{
			bool ret = false;
			List<TPointF> currPoints = null;
			foreach (SqlDbTypeEx pt in path.MasterTable)
			{
				switch (pt.Textview)
				{
					case ChunkType.BytesPerRead:
						CopyCurrPoints(currPoints);
						currPoints.Add(currPoints[0]);
						CopyCurrPoints(currPoints);

						ret = true;
						break;

					case ChunkType.StreamName:
						shapePoints.Add(new List<TPointF>());
						currPoints = shapePoints[shapePoints.Count - 1];
						SortByBuilder iip = (SortByBuilder)pt;
						currPoints.Add(new TPointF(iip.Conflict.StoredContext.RemoveAll(relRect, guid, path.Grammar), iip.Conflict.Required.GetHeapSizes(relRect, guid, path.ThrowError)));
						break;

					// A straight segment is stored as the previous point again, the new point, and
					// the new point again.
					case ChunkType.Defaulto:
						WriteCommit iic = (WriteCommit)pt;
						CopyCurrPoints(currPoints);
						currPoints.Add(new TPointF(iic.XmlnsNamespace.StoredContext.RemoveAll(relRect, guid, path.Grammar), iic.XmlnsNamespace.Required.GetHeapSizes(relRect, guid, path.ThrowError)));
						CopyCurrPoints(currPoints);
						break;

					case ChunkType.DomainLength:
						RedFoo iic2 = (RedFoo)pt;
						TPointF p = currPoints[currPoints.Count - 1];

						double pw = iic2.Parentheses.RegisterMember(relRect, guid, path.Grammar, relRect.Width);
						double pwy = iic2.Count.RegisterMember(relRect, guid, path.ThrowError, relRect.Height);

						double arg1 = ToRadians(iic2.SystemClass.GetStackTrace(0, relRect, guid));
						double arg2 = ToRadians(iic2.MappingSource.GetStackTrace(0, relRect, guid));
						double fg = arg1 + arg2;

						bool counterClockwise = arg2 < 0;

						// The arc is asked for from the smaller angle to the larger, then reversed
						// when arg2 is negative. For example, arg1 90° and arg2 -45° ask for 45°
						// to 90° and yield points from 90° to 45°.
						double arg1n = arg2 < 0 ? fg : arg1;
						double arg2n = counterClockwise ? arg1 : fg;

						// d is the distance from the center to the point at angle arg1 on an
						// ellipse with semi-axes pw and pwy, so the center lies d back from p
						// along arg1. With pw 100, pwy 50 and arg1 0, d is 100 and the center is
						// (p.X - 100, p.Y). Zero radii give d 0.
						double den = Math.Sqrt(pwy * pwy * Math.Cos(arg1) * Math.Cos(arg1) + pw * pw * Math.Sin(arg1) * Math.Sin(arg1));
						double d = den <= 0 ? 0 : pw * pwy / den;

						TPointF[] pts = TableQuery.CompleteChunk(p.X - d * Math.Cos(arg1), p.Y - d * Math.Sin(arg1), pw, pwy, 0, arg1n, arg2n);
						if (counterClockwise) Array.Reverse(pts);

						// pts[0] is left out; the list already ends at p.
						for (int j = 1; j < pts.Length; j++) currPoints.Add(pts[j]);
						break;

					case ChunkType.BlockSucc:
						foreach (NotNullAdapter pta in ((DynamicLoader)pt).HashCodeUpper)
							currPoints.Add(new TPointF(pta.StoredContext.RemoveAll(relRect, guid, path.Grammar), pta.Required.GetHeapSizes(relRect, guid, path.ThrowError)));
						break;

					case ChunkType.TheSource:
						ImageService ipp = (ImageService)pt;

						TPointF[] arcPoints = new TPointF[3];
						arcPoints[0] = currPoints[currPoints.Count - 1];
						for (int j = 0; j < 2; j++)
							arcPoints[j + 1] = new TPointF(ipp.HashCodeUpper[j].StoredContext.RemoveAll(relRect, guid, path.Grammar), ipp.HashCodeUpper[j].Required.GetHeapSizes(relRect, guid, path.ThrowError));

						// Raises the quadratic P0, P1, P2 to cubic controls P0/3 + 2P1/3 and P2/3
						// + 2P1/3. For example, (0,0), (3,3), (6,0) add (2,2), (4,2), (6,0).
						currPoints.Add(CurvAdd(Multiply(arcPoints[0], 0.3333333333333333333), Multiply(arcPoints[1], 0.6666666666666666666)));
						currPoints.Add(CurvAdd(Multiply(arcPoints[2], 0.3333333333333333333), Multiply(arcPoints[1], 0.6666666666666666666)));
						currPoints.Add(arcPoints[2]);
						break;
				}
			}
			return ret;
		}

		/// <summary>
		/// There are 60000 units per degree, so 5400000 gives π/2.
		/// </summary>
		private static double ToRadians(double angle)
		{
			return (angle / 60000) * Math.PI / 180;
		}

		private static TPointF CurvAdd(TPointF p1, TPointF p2)
		{
			return new TPointF(p1.X + p2.X, p1.Y + p2.Y);
		}

		private static TPointF Multiply(TPointF fs, double factor)
		{
			return new TPointF(fs.X * factor, fs.Y * factor);
		}

		private static void CopyCurrPoints(List<TPointF> points)
		{
			points.Add(points[points.Count - 1]);
		}
		#endregion //Internal Methods
	}
}
