/*
 * Draws a preset shape's geometry through the HomeController base and returns a rectangle.
 * SetArguments scales the shape's bounds, lets GetNextHi rewrite callout adjust values, and then
 * draws each path unless the shape is TextPlainText. IsSystemStream turns each path into point
 * lists through NameStartsWith, maps them with JTokenWriter and passes them to RebootComputer. One
 * Guid is created per SetArguments call and passed to every evaluation in that call. The result is
 * LogRecord itself, or a rectangle built from User32's four evaluated values.
 */
namespace FlexCel.Render
{
	internal class ZoomTool :HomeController
	{
		public ZoomTool(FlexCel.Core.FileScanJob job, FlexCel.Core.ExcelFile defaultController, FlexCel.Core.TShapeProperties shape, Topics result, FlexCel.Core.TUIRectangle rect, double valueType, FlexCel.Core.TClippingStyle rendering):
			base(job, defaultController, shape, result, rect, valueType, rendering)
		{
		}
		internal FlexCel.Core.TUIRectangle SetArguments()
		{
			FlexCel.Core.ParentModel vml = RetReg.LastIndexSize;

			// Each side of LogRecord is multiplied by 12700, so a Left of 2 becomes 25400.
			FlexCel.Core.TDrawingRelativeRect shapeAdjust = new FlexCel.Core.TDrawingRelativeRect(this.LogRecord.Left*12700d, this.LogRecord.Top*12700d, this.LogRecord.Right*12700d, this.LogRecord.Bottom*12700d);
			System.Guid rnd = System.Guid.NewGuid();

			// This runs before any path is evaluated, so the paths see adjust values that
			// GetNextHi has rewritten.
			this.GetNextHi(RetReg.ShapeType, vml, rnd, ref shapeAdjust);

			if (RetReg.ShapeType != FlexCel.Core.TShapeType.TextPlainText)
			{
				foreach (FlexCel.Core.TextDocument d in vml.VarianceRole)
				{
					this.IsSystemStream(vml, d, shapeAdjust, rnd);
				}
			}

			// With no User32 section, the shape's own LogRecord is returned unchanged.
			if (vml.User32 == null)
			{
				return this.LogRecord;
			}

			FlexCel.Core.TUIRectangle rd = FlexCel.Core.TUIRectangle.FromLTRB(vml.User32.Structure.JoinStrings(shapeAdjust, rnd, 0), vml.User32.Functions.UrlDecode(shapeAdjust, rnd, 0), vml.User32.AttributeName.JoinStrings(shapeAdjust, rnd, 0), vml.User32.Request.UrlDecode(shapeAdjust, rnd, 0));
			// rd is adjusted in place through the ref parameter, using LogRecord and RetReg.
			HomeController.NestedArray(ref rd, this.LogRecord, RetReg);
			return rd;
		}
		/// <summary>
		/// For wedge callouts, reads the first two adjust values; if the point they give lies near
		/// the centre, it overwrites them through OnCreated. Other shape types are left alone.
		/// </summary>
		private void GetNextHi(FlexCel.Core.TShapeType swtShape, FlexCel.Core.ParentModel vml, System.Guid rnd, ref FlexCel.Core.TDrawingRelativeRect parentWidth)
		{
			switch (swtShape)
			{
				case FlexCel.Core.TShapeType.WedgeRectCallout:
				case FlexCel.Core.TShapeType.WedgeRRectCallout:
				{
					double xx = vml.NodeContent[0].Users.ValidateHex(0, parentWidth, rnd);
					double yy = vml.NodeContent[1].Users.ValidateHex(0, parentWidth, rnd);

					// The bounds are strict: xx=10000 with yy=-20000 is reset to 50000 and 0, but
					// xx=50000 keeps its values.
					if (xx > -50000 && xx < 50000 && yy > -50000 && yy < 50000)
					{
						vml.NodeContent[0].OnCreated(rnd, 50000);
						vml.NodeContent[1].OnCreated(rnd, 0);
					}
				}
					return;
				case FlexCel.Core.TShapeType.WedgeEllipseCallout:
				{
					double xx = vml.NodeContent[0].Users.ValidateHex(0, parentWidth, rnd);
					double yy = vml.NodeContent[1].Users.ValidateHex(0, parentWidth, rnd);
					double xx2 = xx*xx, yy2 = yy*yy;
					const double R = 50000.0*50000.0;

					// Compares the squared distance with 50000 squared, which avoids a square
					// root: xx=30000 and yy=30000 give 1.8e9, which is below 2.5e9, so the values
					// become 0 and 50000.
					if (xx2 + yy2 < R)
					{
						vml.NodeContent[0].OnCreated(rnd, 0);
						vml.NodeContent[1].OnCreated(rnd, 50000);
					}
				}
					return;
				default:
					return;
			}
		}
		/// <summary>
		/// Draws one path: it builds the point lists, then hands them to
		/// RebootComputer.FromNewFormat together with the shape's brush and pen.
		/// </summary>
		private void IsSystemStream(FlexCel.Core.ParentModel vml, FlexCel.Core.TextDocument d, FlexCel.Core.TDrawingRelativeRect shapeAdjust, System.Guid rnd)
		{
			System.Collections.Generic.List<System.Collections.Generic.List<FlexCel.Core.TPointF>> points = new System.Collections.Generic.List<System.Collections.Generic.List<FlexCel.Core.TPointF>>();
			bool gradientDone = NameStartsWith(d, points, shapeAdjust, rnd);

			// The brush and pen are disposed only when the using blocks end, after both drawing
			// calls.
			using (FlexCel.Core.TUIBrush br = this.Split2(false, d.PrimaryContext))
			{
				using (FlexCel.Core.TUIPen pn = this.ExplicitUnsafe())
				{
					// Both objects are always created; these references alone decide whether
					// FromNewFormat receives the pen and the brush.
					FlexCel.Core.TUIPen pp = d.Parsers ? pn : null;
					FlexCel.Core.TUIBrush bb = d.PrimaryContext != FlexCel.Core.AssetBase.FamANDAssem ? br : null;

					FlexCel.Core.TPointF[][] pointsA = new FlexCel.Core.TPointF[points.Count][];
					for (int i = 0; i < points.Count; i++)
					{
						FlexCel.Core.TPointF[] points2 = points[i].ToArray();
						// Each sub-path is copied to an array and mapped in place through the ref
						// parameter.
						HomeController.JTokenWriter(ref points2, this.LogRecord, this.RetReg);
						pointsA[i] = points2;
					}
					this.RebootComputer.FromNewFormat(pp, bb, pointsA, this.ErrorOccurred);

					// This runs only when there is a pen and exactly one sub-path; a close command
					// anywhere in the path sets gradientDone and skips the call.
					if (pp != null && pointsA.Length == 1 && !gradientDone)
					{
						this.BadJob2.Unprocessed(RebootComputer, pn, RetReg, pointsA[0], ErrorOccurred);
					}
				}
			}
		}
		/// <summary>
		/// Walks the commands and builds one point list per sub-path, returning true if any close
		/// command was seen. After a sub-path's start, each line or close appends three points: a
		/// copy of the current point, the end point, and a copy of the end point. That is the same
		/// count the quadratic case appends. A move command has to come first, because every other
		/// case uses current.
		/// </summary>
		private static bool NameStartsWith(FlexCel.Core.TextDocument shape, System.Collections.Generic.List<System.Collections.Generic.List<FlexCel.Core.TPointF>> points, FlexCel.Core.TDrawingRelativeRect shapeAdjust, System.Guid rnd)
		{
			bool gradientDone = false;
			System.Collections.Generic.List<FlexCel.Core.TPointF> current = null;
			foreach (FlexCel.Core.MongoDBRef r in shape.EmptyObjects)
			{
				switch (r.TestNoChange)
				{
					case FlexCel.Core.NullCaseClause.ChunkId:
						// Closing draws a line back to current[0], the first point of the
						// sub-path.
						GetXrdElements(current);
						current.Add(current[0]);
						GetXrdElements(current);
						gradientDone = true;
						break;
					case FlexCel.Core.NullCaseClause.ErrorList:
						points.Add(new System.Collections.Generic.List<FlexCel.Core.TPointF>());
						current = points[points.Count - 1];
						FlexCel.Core.FixedStatement mt = (FlexCel.Core.FixedStatement) r;
						current.Add(new FlexCel.Core.TPointF(mt.Clipboard.LocalConstant.JoinStrings(shapeAdjust, rnd, shape.StreamsStream), mt.Clipboard.ElseIf.UrlDecode(shapeAdjust, rnd, shape.Temporary)));
						break;
					case FlexCel.Core.NullCaseClause.CARRET:
						FlexCel.Core.MergeResult mr = (FlexCel.Core.MergeResult) r;
						GetXrdElements(current);
						current.Add(new FlexCel.Core.TPointF(mr.BaseMockUri.LocalConstant.JoinStrings(shapeAdjust, rnd, shape.StreamsStream), mr.BaseMockUri.ElseIf.UrlDecode(shapeAdjust, rnd, shape.Temporary)));
						GetXrdElements(current);
						break;
					case FlexCel.Core.NullCaseClause.ParentGroup:
						FlexCel.Core.PossibleMatch arc = (FlexCel.Core.PossibleMatch) r;

						// center holds the current point, where the arc begins; the ellipse centre
						// passed to ReadNumber is derived from it.
						FlexCel.Core.TPointF center = current[current.Count - 1];

						double xradius = arc.CursorZoom.TestUpdateInfo(shapeAdjust, rnd, shape.StreamsStream, shapeAdjust.Width);
						double yradius = arc.EvalContext.TestUpdateInfo(shapeAdjust, rnd, shape.Temporary, shapeAdjust.Height);
						double startAngle = CreateBlobs(arc.MinCharacters.BucketSort(0, shapeAdjust, rnd));
						double sweepAngle = CreateBlobs(arc.QuarterBlock.BucketSort(0, shapeAdjust, rnd));
						double endAngle = startAngle + sweepAngle;


						bool reversed;
						double sa, ea;
						// A negative sweep becomes an increasing range by swapping the angles, and
						// reversed records the swap so the points can be flipped back afterwards.
						if (sweepAngle >= 0)
						{
							reversed = false;
							sa = startAngle;
							ea = endAngle;
						}
						else
						{
							reversed = true;
							sa = endAngle;
							ea = startAngle;

						}

						// sa2 is the polar radius of the ellipse at startAngle, and with xradius =
						// yradius = r it equals r. Stepping back from the current point by sa2
						// along startAngle gives the centre, so the arc begins at the current
						// point. A zero ratio gives a radius of 0 rather than a division by zero.
						double ratio = System.Math.Sqrt((yradius*yradius)*System.Math.Cos(startAngle)*System.Math.Cos(startAngle) + (xradius*xradius)*System.Math.Sin(startAngle)*System.Math.Sin(startAngle));
						double sa2 = ratio <= 0 ? 0 : xradius*yradius/ratio;
						FlexCel.Core.TPointF[] pts = MethodTable.ReadNumber(center.X - sa2*System.Math.Cos(startAngle), center.Y - sa2*System.Math.Sin(startAngle), xradius, yradius, 0, sa, ea);
						if (reversed)
						{
							System.Array.Reverse(pts);
						}
						for (int i = 1; i < pts.Length; i++)
						{
							current.Add(pts[i]);
						}
						break;
					case FlexCel.Core.NullCaseClause.Committed:
						// Every point of the command is evaluated and appended in order, without
						// duplication.
						foreach (FlexCel.Core.MockDbCommand vp in ((FlexCel.Core.HelpActions) r).LastPrepareId)
						{
							current.Add(new FlexCel.Core.TPointF(vp.LocalConstant.JoinStrings(shapeAdjust, rnd, shape.StreamsStream), vp.ElseIf.UrlDecode(shapeAdjust, rnd, shape.Temporary)));
						}
						break;
					case FlexCel.Core.NullCaseClause.DivideInteger:
						FlexCel.Core.EmittedLinkTo bs = (FlexCel.Core.EmittedLinkTo) r;
						// pts2 holds the current point, the control point and the end point.
						FlexCel.Core.TPointF[] pts2 = new FlexCel.Core.TPointF[3];
						pts2[0] = current[current.Count - 1];
						for (int i = 0; i < 2; i++)
						{
							pts2[i + 1] = new FlexCel.Core.TPointF(bs.LastPrepareId[i].LocalConstant.JoinStrings(shapeAdjust, rnd, shape.StreamsStream), bs.LastPrepareId[i].ElseIf.UrlDecode(shapeAdjust, rnd, shape.Temporary));
						}

						const double ARC_SENTINEL = 0.6666666666666666;
						const double ARC_SENTINEL2 = 0.3333333333333333;

						// The two added points are P0/3 + 2P1/3 and P2/3 + 2P1/3, the control
						// points of the cubic equal to this quadratic; with P0=(0,0), P1=(3,3) and
						// P2=(6,0), they are (2,2) and (4,2).
						current.Add(ZoomTool.TestExplain(ZoomTool.WriteType(pts2[0], ARC_SENTINEL2), ZoomTool.WriteType(pts2[1], ARC_SENTINEL)));
						current.Add(ZoomTool.TestExplain(ZoomTool.WriteType(pts2[2], ARC_SENTINEL2), ZoomTool.WriteType(pts2[1], ARC_SENTINEL)));
						current.Add(pts2[2]);
						break;
				}
			}
			return gradientDone;
		}
		/// <summary>
		/// Treats the value as 60000ths of a degree and returns radians, so 5400000 gives 90
		/// degrees, about 1.5708.
		/// </summary>
		private static double CreateBlobs(double f)
		{
			return f/60000.0*System.Math.PI/180.0;
		}
		/// <summary>
		/// Adds the two points component by component.
		/// </summary>
		private static FlexCel.Core.TPointF TestExplain(FlexCel.Core.TPointF point, FlexCel.Core.TPointF point2)
		{
			return new FlexCel.Core.TPointF(point.X + point2.X, point.Y + point2.Y);
		}
		/// <summary>
		/// Scales both coordinates by t.
		/// </summary>
		private static FlexCel.Core.TPointF WriteType(FlexCel.Core.TPointF f, double t)
		{
			return new FlexCel.Core.TPointF(f.X*t, f.Y*t);
		}
		/// <summary>
		/// Appends a copy of the last point, so the list must not be empty.
		/// </summary>
		private static void GetXrdElements(System.Collections.Generic.List<FlexCel.Core.TPointF> current)
		{
			current.Add(current[current.Count - 1]);
		}
	}
}
