/*
 * Draws a preset shape from its geometry description and works out the rectangle its text should
 * go in. DecodeBlob scales the shape bounds into the geometry's coordinates and may reset callout
 * adjust values. Then, for every shape type except TextPlainText, it turns each path of the
 * geometry into point lists (Consume) and fills or strokes them (WithName). Each path segment is
 * stored as cubic Bezier points: lines and quadratic curves are rewritten as cubic ones, and arcs
 * are taken as generated points. A single Guid created per DecodeBlob call is passed to every
 * guide evaluation and adjust change in that pass.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
	internal class EntityDTO: MemberRefTable
	{
        public EntityDTO(MailTarget CurrentPolicy, ExcelFile FirstRun, TShapeProperties TestServer, UntypedExpr MimeTypes, TUIRectangle EqualsSign, TUIRectangle Valuefff, double TextView, TClippingStyle Claims, bool IndexValue, bool HandlerEnd) : base(CurrentPolicy, FirstRun, TestServer, MimeTypes, EqualsSign, Valuefff, TextView, Claims, IndexValue, HandlerEnd)
        {
        }


        internal TUIRectangle DecodeBlob()
		{
            IdMap1 mods = MemorySet.RecreateState;

            // 12700 is the number of EMUs in a point; all guides below are evaluated against this
            // rectangle.
            TDrawingRelativeRect shapeRect = new TDrawingRelativeRect(WebSocketFunc.Left * 12700.0, WebSocketFunc.Top * 12700.0, WebSocketFunc.Right * 12700.0, WebSocketFunc.Bottom * 12700.0);
            Guid processID = Guid.NewGuid();

            // Runs before any path is built, so adjust values it changes feed both the drawing and
            // the text rectangle.
            GetConsoleMode(MemorySet.ShapeType, mods, processID, ref shapeRect);
            if (MemorySet.ShapeType != TShapeType.TextPlainText)
            {
                foreach (RpcType callout in mods.JsonType)
                {
                    WithName(mods, callout, shapeRect, processID);
                }
            }

            // Without a text rectangle in the geometry, the text uses the whole shape rectangle.
            if (mods.TabSize == null) return WebSocketFunc;

            TUIRectangle textRect = TUIRectangle.FromLTRB
                (mods.TabSize.EventPtr.GetNameForSize(shapeRect, processID, 0),
                mods.TabSize.CbAssemblyInfo.PrintToConsole(shapeRect, processID, 0),
                mods.TabSize.StateSelected.GetNameForSize(shapeRect, processID, 0),
                mods.TabSize.BaseMockUriSsl.PrintToConsole(shapeRect, processID, 0));

            RemoveGotos(ref textRect, WebSocketFunc, MemorySet);

            return textRect;
		}

        /// <summary>
        /// For the three wedge callout types, the first two adjust values are reset to fixed values
        /// when they lie inside a region around the center. Rectangle callouts test the box from
        /// -50000 to 50000 on both values, and ellipse callouts test the circle of radius 50000.
        /// Other shape types are left unchanged.
        /// </summary>
        private void GetConsoleMode(TShapeType Expiry, IdMap1 AllFoldings, Guid ProgressSpeed, ref TDrawingRelativeRect WhatsNearby)
        {
            switch (Expiry)
            {
                case TShapeType.WedgeRectCallout:
                case TShapeType.WedgeRRectCallout:
                    double w = AllFoldings.Inputs[0].MethodDecl.BuildModules(0, WhatsNearby, ProgressSpeed);
                    double h = AllFoldings.Inputs[1].MethodDecl.BuildModules(0, WhatsNearby, ProgressSpeed);

                    // Example: w = 10000 and h = -20000 are both inside the range, so the adjusts
                    // become 50000 and 0; w = 70000 leaves them as they are.
                    if (w > -50000 && w < 50000 && h > -50000 && h < 50000)
                    {
                        AllFoldings.Inputs[0].OneWayBind(ProgressSpeed, 50000);
                        AllFoldings.Inputs[1].OneWayBind(ProgressSpeed, 0);
                    }
                    break;

                case TShapeType.WedgeEllipseCallout:
                    double x = AllFoldings.Inputs[0].MethodDecl.BuildModules(0, WhatsNearby, ProgressSpeed);
                    double y = AllFoldings.Inputs[1].MethodDecl.BuildModules(0, WhatsNearby, ProgressSpeed);

                    double x2 = x * x;
                    double y2 = y * y;
                    double r = 50000;
                    double r2 = r * r;
                    if (r == 0) return;
                    // Example: x = y = 30000 gives 1.8e9, less than r2 = 2.5e9, so the adjusts
                    // become 0 and 50000.
                    if (x2 + y2 < r2)
                    {
                        AllFoldings.Inputs[0].OneWayBind(ProgressSpeed, 0);
                        AllFoldings.Inputs[1].OneWayBind(ProgressSpeed, 50000);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Builds the point lists for one path, then draws them all in one call. The outline pen is
        /// used only when the path's MinValue flag is set, and the fill brush is dropped when the
        /// fill mode is FubuMode.IsPressed. Each point list goes through GetStream with the shape
        /// rectangle before drawing.
        /// </summary>
        private void WithName(IdMap1 UserQuestion, RpcType LastLineNumber, TDrawingRelativeRect GuidNull, Guid ControlWorkQ)
        {
            List<List<TPointF>> pathPoints = new List<List<TPointF>>();
            List<bool> frames = new List<bool>();
            Consume(LastLineNumber, pathPoints, GuidNull, ControlWorkQ, frames);

            using (TUIBrush fillBrush = Aggregate(false, LastLineNumber.Scalar))
            using (TUIPen linePen = OpenNextPage())
            {
                TUIPen pen = (LastLineNumber.MinValue) ? linePen : null;
                TUIBrush brush = (LastLineNumber.Scalar != FubuMode.IsPressed) ? fillBrush : null;
                TPointF[][] points = new TPointF[pathPoints.Count][];
                for (int i = 0; i < pathPoints.Count; i++)
                {
                    TPointF[] p = (pathPoints[i]).ToArray();
                    GetStream(ref p, WebSocketFunc, MemorySet);
                    points[i] = p;
                }
                MockLog.InOrder(pen, brush, points, frames.ToArray(), StartX);
            }
        }

		/// <summary>
		/// Walks a path's commands in order, appending one point list per sub-path to IsSilhouette
		/// and one flag per sub-path to TitleCaps. Commands after a NoMangle append to the list it
		/// started. X coordinates are resolved against the path's WindowsCE and Y coordinates
		/// against its Length.
		/// </summary>
		private static void Consume(RpcType ContentToShow, List<List<TPointF>> IsSilhouette, TDrawingRelativeRect Unchecked, Guid Locality, List<bool> TitleCaps)
		{
            List<TPointF> path = null;
            foreach(EnumParser c in ContentToShow.Alias)
			{
				switch (c.FlagStatic)
				{
                    case EventMessage.PreLiteral:
                        // Marks the most recent sub-path; the flag list is handed to the drawing
                        // call together with the points.
                        TitleCaps[TitleCaps.Count - 1] = true;
                        break;

                    case EventMessage.NoMangle:
                        IsSilhouette.Add(new List<TPointF>());
                        TitleCaps.Add(false);
                        path = IsSilhouette[IsSilhouette.Count -1];
                        IndexerExpr moveto = (IndexerExpr)c;
                        path.Add(new TPointF(moveto.Grocery.LocalIndex.GetNameForSize(Unchecked, Locality, ContentToShow.WindowsCE),
                            moveto.Grocery.TfEofPosition.PrintToConsole(Unchecked, Locality, ContentToShow.Length)));


                        break;


                    case EventMessage.Extensions:
						LogHost lineTo = (LogHost)c;
                        // A straight line is stored as a cubic segment whose control points sit on
                        // its ends: going from P to Q, the list gains P, Q, Q.
                        SmartBind(path);
                        path.Add(new TPointF(lineTo.IfNoneMatch.LocalIndex.GetNameForSize(Unchecked, Locality, ContentToShow.WindowsCE),
                            lineTo.IfNoneMatch.TfEofPosition.PrintToConsole(Unchecked, Locality, ContentToShow.Length)));
                        SmartBind(path);
						break;

                    case EventMessage.Property:
                        FooConnection arc = (FooConnection)c;

                        TPointF last = path[path.Count - 1];

                        double wr = arc.MdPublic.AssertHasFile(Unchecked, Locality, ContentToShow.WindowsCE, Unchecked.Width);
                        double hr = arc.BeginObject.AssertHasFile(Unchecked, Locality, ContentToShow.Length, Unchecked.Height);

                        // Angles are in 60000ths of a degree; StepOut turns them into radians.
                        double st = StepOut(arc.DatabaseStatus.TestUpdateAll(0, Unchecked, Locality));
                        double se = StepOut(arc.EscapePressed.TestUpdateAll(0, Unchecked, Locality));

                        double delta = st + se;
                        
                        bool isReverse = se < 0;

                        // GetMemberType gets the two angles in increasing order. For a negative
                        // swing they are swapped here and the points reversed afterwards, so the
                        // path still runs from st toward st + se.
                        double realSt = isReverse ? delta : st;
                        double realSw = isReverse ? st : delta;

                        // minf is the radius of the wr-by-hr ellipse along angle st, so
                        // subtracting it from the current point gives the center that puts the
                        // arc's start there; for a circle (wr = hr = r) it is just r.
                        double f = Math.Sqrt(hr * hr * Math.Cos(st) * Math.Cos(st) + wr * wr * Math.Sin(st) * Math.Sin(st));
                        double minf = (f <= 0) ? 0 : (wr * hr) / f;

                        TPointF[] pts = ScriptPack.GetMemberType(last.X - minf * Math.Cos(st), last.Y - minf * Math.Sin(st), wr, hr, 0, realSt, realSw);

                        if (isReverse)
                        {
                        	Array.Reverse(pts);
                        }

                        // The first generated point is skipped rather than appended after the
                        // current point.
                        for (int i = 1; i < pts.Length; i++)
                        {
                            path.Add(pts[i]);
                        }

						break;
						
					case EventMessage.TypeMembers:
                        // These points are added as they come, with no duplication.
                        foreach(NullAccessor b in ((CV_SourceFile)c).MemberNames)
						{
                            path.Add(new TPointF(b.LocalIndex.GetNameForSize(Unchecked, Locality, ContentToShow.WindowsCE),
                                b.TfEofPosition.PrintToConsole(Unchecked, Locality, ContentToShow.Length)));
						}

						break;

                    case EventMessage.DateTimePrompt:
                        SiblingType bezier = (SiblingType)c;
                        TPointF[] v = new TPointF[3];

                        v[0] = path[path.Count - 1];

                        for (int i = 0; i < 2; i++)
                        {
                            v[i + 1] = new TPointF(bezier.MemberNames[i].LocalIndex.GetNameForSize(Unchecked, Locality, ContentToShow.WindowsCE),
                                bezier.MemberNames[i].TfEofPosition.PrintToConsole(Unchecked, Locality, ContentToShow.Length));
                        }
                        // Raises the quadratic curve to a cubic one, with control points v0/3 +
                        // 2v1/3 and v2/3 + 2v1/3. Example: v0 (0,0), v1 (3,3), v2 (6,0) give
                        // (2,2), (4,2) and the end point (6,0).
                        path.Add(AssertOutput(IsValidLambda(v[0], 1.0 / 3), IsValidLambda(v[1], 2.0 / 3)));
                        path.Add(AssertOutput(IsValidLambda(v[2], 1.0 / 3), IsValidLambda(v[1], 2.0 / 3)));
                        path.Add(v[2]);

                        break;
				}
			}
		}

        /// <summary>
        /// Example: 5400000 is 90 degrees, which gives π/2.
        /// </summary>
        private static double StepOut(double InStandbyMode)
		{
            return InStandbyMode / 60000.0 * Math.PI / 180;
		}


        private static TPointF AssertOutput(TPointF SeatInfo, TPointF ProxyUrl)
        {
            return new TPointF(SeatInfo.X + ProxyUrl.X, SeatInfo.Y + ProxyUrl.Y);
        }


        private static TPointF IsValidLambda(TPointF AXFormats, double Invoked)
        {
            return new TPointF(AXFormats.X * Invoked, AXFormats.Y * Invoked);
        }

        /// <summary>
        /// Appends a copy of the last point; the list must not be empty.
        /// </summary>
        private static void SmartBind(List<TPointF> ConferenceName)
        {
            ConferenceName.Add(ConferenceName[ConferenceName.Count - 1]);
        }
	}
}
