/*
 * Works out where a single shape's geometry lands on the page and draws its outline and fill
 * paths. EndOfWord is the entry point. It scales the shape rectangle by 12700 into geometry units
 * and creates a fresh Guid that serves as the calculation id for every guide evaluation in this
 * pass. It then lets AdjustCallout move a callout tip that falls inside the shape. For each path,
 * DrawPath calls BuildPath to turn path commands into Bezier point lists and then draws them.
 * Finally it returns the geometry's text rectangle, or the plain shape rectangle when none is
 * defined.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Calculates and draws the Bounding box of a single object.
	/// </summary>
	internal class DebuggerObject : BytesFormatter
	{
		public DebuggerObject(CommentBug canvas, ExcelFile xls, TShapeProperties shape, RouteBuilder routeBuilder, TUIRectangle shapeRect, double scale, TClippingStyle clippingStyle) :
			base(canvas, xls, shape, routeBuilder, shapeRect, scale, clippingStyle)
		{
		}

		
		internal TUIRectangle EndOfWord()
		{
			// The geometry object is shared by AdjustCallout, DrawPath and the text-rectangle
			// step, so callout adjustments made first are seen by the later steps.
			TChartStyleEntry reader = CodeWScopeCode.String3;
			TDrawingRelativeRect bounds = new TDrawingRelativeRect(RecordsCount.Left*12700d, RecordsCount.Top*12700d, RecordsCount.Right*12700d, RecordsCount.Bottom*12700d);
			// A new id per call makes the guide evaluations below belong to this one pass; the
			// same id is passed everywhere so they share results.
			Guid rng = Guid.NewGuid();
			AdjustCallout(CodeWScopeCode.ShapeType, reader, rng, ref bounds);

            // Plain-text shapes skip drawing their paths, but still get their text rectangle
            // computed below.
            if (CodeWScopeCode.ShapeType != TShapeType.TextPlainText)
            {
                foreach (PropertyHelper prop in reader.BytesRead)
                {
                    DrawPath(reader, prop, bounds, rng);
                }
            }

			// Without a text rectangle in the geometry, the unscaled shape rectangle is returned
			// as is.
			if (reader.NotStarted == null) return this.RecordsCount;

			// The four guide values are evaluated against the scaled bounds; ReadTypeID then maps
			// the rectangle back using the shape rectangle and shape.
			TUIRectangle re = TUIRectangle.FromLTRB(reader.NotStarted.OpenIdBox.FindHomeChain(bounds, rng, 0), reader.NotStarted.LengthRequired.RaiseTick(bounds, rng, 0),
				reader.NotStarted.PushedToken.FindHomeChain(bounds, rng, 0), reader.NotStarted.INFINITE.RaiseTick(bounds, rng, 0));
			ReadTypeID(ref re, this.RecordsCount, this.CodeWScopeCode);

			return re;
		}

		private void AdjustCallout(TShapeType shapeType, TChartStyleEntry geometry, Guid calcId, ref TDrawingRelativeRect shapeBounds)
        {
			// Only the three wedge callout types are touched; any other shape type leaves the
			// adjust values unchanged.
			switch (shapeType)
			{
				case TShapeType.WedgeRectCallout:
				case TShapeType.WedgeRRectCallout:
					{
						double tx = geometry.ViewFactory[0].ConsumerId.SpinCpu(0, shapeBounds, calcId);
						double ty = geometry.ViewFactory[1].ConsumerId.SpinCpu(0, shapeBounds, calcId);
						// A tip whose two adjust values both lie strictly within ±50000 is
						// replaced by (50000, 0). For example, (10000, -20000) is reset, while
						// (60000, 0) is kept.
						if (tx > -50000d && tx < 50000d && ty > -50000d && ty < 50000d)
						{
							//Adjust
							geometry.ViewFactory[0].TableTraffic(calcId, 50000d);
							geometry.ViewFactory[1].TableTraffic(calcId, 0);
						}
					}
					break;
                case TShapeType.WedgeEllipseCallout:
					{
						double tx = geometry.ViewFactory[0].ConsumerId.SpinCpu(0, shapeBounds, calcId);
						double ty = geometry.ViewFactory[1].ConsumerId.SpinCpu(0, shapeBounds, calcId);
						// The elliptical test uses squared distance: for tx=10000 and ty=20000,
						// 1e8+4e8=5e8, which is below 50000²=2.5e9, so the tip is moved to (0,
						// 50000).
						double x2 = tx * tx;
						double y2 = ty * ty;
						double err2 = 50000;
						err2 = err2 * err2;
						if (err2 == 0) return;
						if (x2 + y2 < err2)
						{
							//Adjust
							geometry.ViewFactory[0].TableTraffic(calcId, 0);
							geometry.ViewFactory[1].TableTraffic(calcId, 50000d);
						}
					}
					break;
			}
		}

		private void DrawPath(TChartStyleEntry geometry, PropertyHelper pathInf, TDrawingRelativeRect realBounds, Guid calcId)
		{
			List<List<TPointF>> localPath = new List<List<TPointF>>();

			// needsEnd is true when any subpath was closed; the arrow step below uses it.
			bool needsEnd = BuildPath(pathInf, localPath, realBounds, calcId);

			using (TUIBrush fillBrush = TestRgb(false, pathInf.Builders))
			using (TUIPen strokePen = ScriptExecutor())
			{
                // The stroke pen is used only when the path asks for a stroke, and the fill brush
                // only when the fill mode differs from MinusAssign; a null pen or brush leaves
                // that part undrawn.
                TUIPen pen = pathInf.LastRight ? strokePen : null;
                TUIBrush brush = pathInf.Builders != NestedSource.MinusAssign ? fillBrush : null;

				TPointF[][] pa = new TPointF[localPath.Count][];
				for (int i = 0; i < localPath.Count; i++)
				{
					TPointF[] paths = localPath[i].ToArray();
					// Each subpath is mapped from geometry units into drawing coordinates before
					// the points are passed to the canvas.
					BoxArgs(ref paths, this.RecordsCount, this.CodeWScopeCode);
					pa[i] = paths;
				}
				
				Sharded.OperatorPlus(pen, brush, pa, this.FakePublisher);

				// Arrowheads are tried only for a stroked path with a single subpath that was
				// never closed.
				if (pen != null && pa.Length == 1 && !needsEnd)
				{
					//We try to use the end and start arrows from the map. (Hack for arrows)
                    StartOption.GuessType(this.Sharded, strokePen, this.CodeWScopeCode, pa[0], this.FakePublisher);
				}
			}
		}

		/// <summary>
		/// Emits each subpath as a cubic Bezier list: a start point followed by groups of two
		/// control points and an end point. Every command other than a move needs an earlier move,
		/// because currentLoop starts null.
		/// </summary>
		private static bool BuildPath(PropertyHelper pathInf, List<List<TPointF>> localPath, TDrawingRelativeRect realBounds, Guid calcId)
		{
			bool needsEnd = false;
			List<TPointF> currentLoop = null;
			
			foreach (JpegFormat pth in pathInf.CurrentEncoder)
			{
				switch (pth.StartTime)
				{
					case Reflection.IsMapReduce:
						// A close is written as a straight Bezier back to the first point: last,
						// last, first, first.
						RepeatLastPoint(currentLoop);
						currentLoop.Add(currentLoop[0]);
						RepeatLastPoint(currentLoop);

						needsEnd = true;
						break;
					case Reflection.DaysOfMonth:
						localPath.Add(new List<TPointF>());
						currentLoop = localPath[localPath.Count-1];
						GenericContext eTo = (GenericContext)pth;
						currentLoop.Add(new TPointF(eTo.EnumeratorType.EditorOptions.FindHomeChain(realBounds, calcId, pathInf.StateDeleted), eTo.EnumeratorType.SecondEventId.RaiseTick(realBounds, calcId, pathInf.CreatorMaps)));
						break;
					// A line from P to Q becomes the straight Bezier P, P, Q, Q, using the point
					// already in the list as the start.
					case Reflection.Emit2Data:
						ChunkType eT = (ChunkType)pth;
						RepeatLastPoint(currentLoop);
						currentLoop.Add(new TPointF(eT.Database.EditorOptions.FindHomeChain(realBounds, calcId, pathInf.StateDeleted), eT.Database.SecondEventId.RaiseTick(realBounds, calcId, pathInf.CreatorMaps)));
						RepeatLastPoint(currentLoop);
						break;
					case Reflection.ShortInlineR:
						QValue xarc = (QValue)pth;
						TPointF last1 = currentLoop[currentLoop.Count - 1];
						double radx = xarc.ServiceCtor.FixtureSetup(realBounds, calcId, pathInf.StateDeleted, realBounds.Width);
						double rady = xarc.QuoteArray.FixtureSetup(realBounds, calcId, pathInf.CreatorMaps, realBounds.Height);
						double fstAngle = ToRadians(xarc.INTEGER.AtomHat1(0, realBounds, calcId));
						double swAngle1 = ToRadians(xarc.Property1.AtomHat1(0, realBounds, calcId));
						double endAngle = fstAngle + swAngle1;
						bool rev = swAngle1 < 0;
						// A negative sweep is generated from the end angle to the start angle and
						// then reversed, so the points still run in drawing order.
						double currAngle = swAngle1 < 0 ? endAngle : fstAngle;
						double dstAngle = rev ? fstAngle : endAngle;

						//Adjust startpoint.
						double tar = Math.Sqrt(rady * rady * Math.Cos(fstAngle) * Math.Cos(fstAngle) + radx * radx * Math.Sin(fstAngle) * Math.Sin(fstAngle));
						double offset = tar <= 0 ? 0 : radx*rady/tar;
						TPointF[] arc = InstallOption.EndProperty(last1.X - offset * Math.Cos(fstAngle), last1.Y - offset * Math.Sin(fstAngle), radx, rady, 0, currAngle, dstAngle);
						if (rev) Array.Reverse(arc);

						// Index 0 repeats the current point, which is already in the list, so it
						// is skipped.
						for (int i = 1; i < arc.Length; i++)
						{
                            currentLoop.Add(arc[i]);
						}
						break;
					case Reflection.AllTypeMaps:
						// These points are added as given, since they are already Bezier control
						// and end points.
						foreach (TableUtilities point in ((JEnumerable)pth).TypeMembers)
						{
							currentLoop.Add(new TPointF(point.EditorOptions.FindHomeChain(realBounds, calcId, pathInf.StateDeleted),point.SecondEventId.RaiseTick(realBounds, calcId, pathInf.CreatorMaps)));
						}
						break;
					case Reflection.Rankdir:
						ConditionType uc = (ConditionType)pth;
						TPointF[] allPt = new TPointF[3];
						allPt[0] = currentLoop[currentLoop.Count - 1];
						for (int i = 0; i < 2; i++)
						{
							allPt[i + 1] = new TPointF(uc.TypeMembers[i].EditorOptions.FindHomeChain(realBounds, calcId, pathInf.StateDeleted),uc.TypeMembers[i].SecondEventId.RaiseTick(realBounds, calcId, pathInf.CreatorMaps));
						}

						// A quadratic curve is raised to cubic form with c1 = p0/3 + 2p1/3 and c2
						// = p2/3 + 2p1/3. For example, p0=(0,0), p1=(3,3) and p2=(6,0) give
						// c1=(2,2) and c2=(4,2).
						currentLoop.Add(AddPoints(ScalePoint(allPt[0],1.0/3), ScalePoint(allPt[1],2.0/3)));
						currentLoop.Add(AddPoints(ScalePoint(allPt[2],1.0/3), ScalePoint(allPt[1],2.0/3)));
						currentLoop.Add(allPt[2]);
						break;
				}
			}
			return needsEnd;
		}

		private static double ToRadians(double angle)
		{
			// Angles are in 60000ths of a degree: 5400000 gives 90°, which is π/2.
			return (angle / 60000)*Math.PI/180.0;
		}

		private static TPointF AddPoints(TPointF p1, TPointF p2)
		{
			return new TPointF(p1.X + p2.X, p1.Y + p2.Y);
		}

		private static TPointF ScalePoint(TPointF p, double factor)
		{
			return new TPointF(p.X * factor, p.Y * factor);

		}

		private static void RepeatLastPoint(List<TPointF> points)
		{
			points.Add(points[points.Count-1]);
		}
	}
}
