/*
 * Draws a list of shape paths with an optional pen and brush, and works out where a label goes.
 * NewNonce makes one Guid and a viewport scaled from Calls, and hands both to DrawShape for each
 * entry in ModifyRoutes. It then derives the label rectangle from the same viewport. DrawShape
 * uses BuildPaths to turn each entry's commands into point lists, passes them through GetConsumer,
 * and draws each one. Lines, closes and quadratic curves become groups of three points after a
 * start point.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class InputMessage : ValueMapping
	{
		public InputMessage(ExpressionNode expression, ExcelFile workbook, TShapeProperties shapeProperties, NullAccessor accessor, TUIRectangle bounds, double scale, TClippingStyle clippingStyle)
			: base(expression, workbook, shapeProperties, accessor, bounds, scale, clippingStyle)
		{
		}

		#region Shapes
		/// <summary>
		/// Draws the shapes first, in ModifyRoutes order. When TypeLoaded is set, it returns the
		/// label rectangle after DownloadBytes adjusts it against Calls and ReturnPressed;
		/// otherwise it returns Calls unchanged.
		/// </summary>
		internal TUIRectangle NewNonce()
		{
			Indentation Indentation = ReturnPressed.CanSplit;
			// Multiplies each edge of Calls by 12700, so the shape formulas and the label formulas
			// below are evaluated in the same scaled space.
			TDrawingRelativeRect textViewport = new TDrawingRelativeRect(Calls.Left * 12700d, Calls.Top * 12700d, Calls.Right * 12700d, Calls.Bottom * 12700d);
			Guid Guid = Guid.NewGuid(); //we will reuse this for all the shapes in this row.


			foreach (Configure ShapeFormat in Indentation.ModifyRoutes)
			{
				DrawShape(Indentation, ShapeFormat, textViewport, Guid);
			}

			if (Indentation.TypeLoaded != null)
			{
				TUIRectangle labelViewport = TUIRectangle.FromLTRB
				(
					Indentation.TypeLoaded.IsScavenged.ReadDocument(textViewport, Guid, 0),
					Indentation.TypeLoaded.MoveAllForward.HasValue(textViewport, Guid, 0),
					Indentation.TypeLoaded.NewBsonString.ReadDocument(textViewport, Guid, 0),
					Indentation.TypeLoaded.Ab12Tag.HasValue(textViewport, Guid, 0)
				);
				DownloadBytes(ref labelViewport, Calls, ReturnPressed);
				return labelViewport;
			}
			return Calls;
		}

		private void DrawShape(Indentation ext, Configure ShapeFormat, TDrawingRelativeRect DrawingViewport, Guid Guid)
		{

			List<List<TPointF>> FillArea = new List<List<TPointF>>();
			bool NoFill = BuildPaths(ShapeFormat, FillArea, DrawingViewport, Guid);

			// The using blocks dispose the brush and pen once every area of this shape has been
			// drawn.
			using (TUIBrush Brush = EmitCode(false, ShapeFormat.InitCollection))
			using (TUIPen Pen = AnalyzeCtor())
			{
				TUIPen LinePen = ShapeFormat.EnvVar1Value ? Pen : null;
				TUIBrush FillBrush = ShapeFormat.InitCollection != BsonBuffer.SendingBytes ? Brush : null;

				foreach (List<TPointF> Area in FillArea)
				{
					TPointF[] AreaArray = Area.ToArray();
					// GetConsumer takes the array by ref and may replace it, so the array it
					// leaves is the one that gets drawn.
					GetConsumer(ref AreaArray, Calls, ReturnPressed);
					Signed.EnqueueSend(LinePen, FillBrush, AreaArray, CbStkMax);
					// The extra ProjectFields pass runs only for shapes with a pen whose
					// BuildPaths result was false, which means no close command was met.
					if (LinePen != null && !NoFill)
						InvalidLogger.ProjectFields(Signed, Pen, ReturnPressed, AreaArray, CbStkMax);
				}
			}
		}

		/// <summary>
		/// Returns true once any close command is seen. Every path must begin with the Opcast case,
		/// which creates CurrentPath; any other command coming first would index a null list.
		/// </summary>
		private static bool BuildPaths(Configure ShapeFormat, List<List<TPointF>> ExternAreas, TDrawingRelativeRect DrawingViewport, Guid Guid)
		{
			bool IsOpen = false;
			List<TPointF> CurrentPath = null;
			foreach (HttpMultipart Point in ShapeFormat.Results)
			{
				switch (Point.Offset)
				{
					case TDrawnLabelBoxes.Registered:
						// Adds last, first, first: a straight segment back to the start, written
						// as a three-point group.
						RepeatLastPoint(CurrentPath);
						CurrentPath.Add(CurrentPath[0]);
						RepeatLastPoint(CurrentPath);
						IsOpen = true;
						break;

					case TDrawnLabelBoxes.Opcast:
						ExternAreas.Add(new List<TPointF>());
						CurrentPath = ExternAreas[ExternAreas.Count - 1];
						AnyNode Move = (AnyNode)Point;
						CurrentPath.Add(new TPointF(Move.ExSubject.Scanner.ReadDocument(DrawingViewport, Guid, ShapeFormat.AccountId), Move.ExSubject.Geometry.HasValue(DrawingViewport, Guid, ShapeFormat.FnDo11)));
						break;

					case TDrawnLabelBoxes.Ambdata:
						EntityWithNoId Line = (EntityWithNoId)Point;
						// Padding the new point with copies of both ends gives control points
						// equal to the endpoints, so the curve drawn is a straight line.
						RepeatLastPoint(CurrentPath);
						CurrentPath.Add(new TPointF(Line.Propery.Scanner.ReadDocument(DrawingViewport, Guid, ShapeFormat.AccountId), Line.Propery.Geometry.HasValue(DrawingViewport, Guid, ShapeFormat.FnDo11)));
						RepeatLastPoint(CurrentPath);
						break;

					case TDrawnLabelBoxes.AfterStart:
						LeaseDuration Arc = (LeaseDuration)Point;
						TPointF StartPoint = CurrentPath[CurrentPath.Count - 1];

						double RadiusX = Arc.PermuteLookup.ClearImpl(DrawingViewport, Guid, ShapeFormat.AccountId, DrawingViewport.Width);
						double RadiusY = Arc.FileSystem.ClearImpl(DrawingViewport, Guid, ShapeFormat.FnDo11, DrawingViewport.Height);

						double Angle1 = AngleToRadians(Arc.VerifierBox.TryModify(0, DrawingViewport, Guid));
						double Angle2 = AngleToRadians(Arc.ValidTypes.TryModify(0, DrawingViewport, Guid));
						// Angle1 is the start and Angle2 the signed sweep, so their sum is the end
						// angle. A negative sweep swaps start and end, so the span runs from the
						// smaller angle.
						double AngleDif = Angle1 + Angle2;

						bool Clockwise = Angle2 < 0;
						double StartAngle = Clockwise ? AngleDif : Angle1;
						double EndAngle = Clockwise ? Angle1 : AngleDif;

						// gamma is the ellipse radius in the direction of Angle1, and stepping
						// back from StartPoint by it gives the centre. With RadiusX = RadiusY = 5,
						// both ellipseRot and gamma are 5. The check stops a division by zero when
						// both radii are 0.
						double ellipseRot = Math.Sqrt(RadiusY * RadiusY * Math.Cos(Angle1) * Math.Cos(Angle1) + RadiusX * RadiusX * Math.Sin(Angle1) * Math.Sin(Angle1));

						double gamma = ellipseRot <= 0 ? 0 : RadiusX * RadiusY / ellipseRot;

						TPointF tempCenter = new TPointF(StartPoint.X - gamma * Math.Cos(Angle1), StartPoint.Y - gamma * Math.Sin(Angle1));
						TPointF[] arc = FakePolicy3.FolderExists(tempCenter.X, tempCenter.Y, RadiusX, RadiusY, 0, StartAngle, EndAngle);

						//Clockwise rotation in arcs does not work... see http://msdn.microsoft.com/en-us/library/system.drawing.drawing2d.graphicspath.addarc.aspx
						if (Clockwise)
							Array.Reverse(arc);

						// Starts at 1 and leaves out the arc's first point, because StartPoint is
						// already the last point in the path.
						for (int a = 1; a < arc.Length; a++)
							CurrentPath.Add(arc[a]);
						break;

					case TDrawnLabelBoxes.BindingModes:
						ClassWithGuid Bezier = (ClassWithGuid)Point;
						foreach (SlowStream APoint in Bezier.KeywordsVar)
						{
							CurrentPath.Add(new TPointF(APoint.Scanner.ReadDocument(DrawingViewport, Guid, ShapeFormat.AccountId), APoint.Geometry.HasValue(DrawingViewport, Guid, ShapeFormat.FnDo11)));

						}
						break;

					case TDrawnLabelBoxes.PropertyCustom: 
						Win32Exception Quad = (Win32Exception)Point;
						TPointF[] TempArray = new TPointF[3];
						TempArray[0] = CurrentPath[CurrentPath.Count - 1];
						for (int a = 0; a < 2; a++)
						{
							TempArray[a + 1] = new TPointF(Quad.KeywordsVar[a].Scanner.ReadDocument(DrawingViewport, Guid, ShapeFormat.AccountId), Quad.KeywordsVar[a].Geometry.HasValue(DrawingViewport, Guid, ShapeFormat.FnDo11));
						}

						// Raises the quadratic curve to a cubic one: each control point is one
						// third of an end point plus two thirds of the quadratic control point.
						// For P0 = (0,0), Q = (3,3) and P2 = (6,0), this gives (2,2) and (4,2).
						CurrentPath.Add(Add(Mult(TempArray[0], 0.3333333333333333), Mult(TempArray[1], 0.6666666666666666)));
						CurrentPath.Add(Add(Mult(TempArray[2], 0.3333333333333333), Mult(TempArray[1], 0.6666666666666666)));
						CurrentPath.Add(TempArray[2]);
						break;
				};
			}

			return IsOpen;
		}

		private static double AngleToRadians(double Angle)
		{
			// Dividing by 60000 gives degrees, which are then turned into radians: 5400000 becomes
			// 90 degrees, then PI/2.
			return (Angle / 60000) * Math.PI / 180;
		}


		private static TPointF Add(TPointF Name, TPointF AttributeName)
		{
			return new TPointF(Name.X + AttributeName.X, Name.Y + AttributeName.Y);
		}

		private static TPointF Mult(TPointF FuncToNotify, double ErrorMessage)
		{
			return new TPointF(FuncToNotify.X * ErrorMessage, FuncToNotify.Y * ErrorMessage);
		}

		private static void RepeatLastPoint(List<TPointF> PInfoArray)
		{
		    // Throws on an empty list, so the caller must already have added at least one point.
		    PInfoArray.Add(PInfoArray[PInfoArray.Count - 1]);
		}

		#endregion
	}
}
