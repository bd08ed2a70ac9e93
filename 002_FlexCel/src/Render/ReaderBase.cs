#pragma warning disable 1591  // Missing XML comment for publicly visible type or member

using System;
using System.Collections.Generic;
using FlexCel.Core;



namespace FlexCel.Render
{
	/// <summary>
	/// Draws a shape whose outline is defined by custom geometry paths.
	/// </summary>
    internal class ReaderBase : CheckedExpr
    {
		#region Constructors
        public ReaderBase(SimpleProperty theApiErrorException, ExcelFile theStatementCall, TShapeProperties theCustomRequestHeaders, EventC theIncludeFiles, TUIRectangle theMaxHtmlReferences, double theSetFlags, TClippingStyle theConnectionFactory) 
			: base(theApiErrorException, theStatementCall, theCustomRequestHeaders, theIncludeFiles, theMaxHtmlReferences, theSetFlags, theConnectionFactory)
		{
		}
		#endregion


        #region Methods
        /// <summary>
        /// Draws every path of the shape and returns the bounds of its text area.
        /// </summary>
        internal TUIRectangle OnPaste()
        {
            Ensure e = CHECKED.IsAddOn;
            // Scales each side of MdFamORAssem by 12700, the number of EMUs per point in
            // DrawingML, to give the rectangle that every geometry value is evaluated against.
            TDrawingRelativeRect robj = new TDrawingRelativeRect(MdFamORAssem.Left * 12700d, MdFamORAssem.Top * 12700d, MdFamORAssem.Right * 12700d, MdFamORAssem.Bottom * 12700d);
            // A new identifier is made for each call and travels into every evaluation below, so
            // all values computed in one draw share it.
            Guid diagramID = Guid.NewGuid();

            // Runs before any path is built, so path coordinates are computed from the nudged
            // adjust values.
            DecompileQuery(CHECKED.ShapeType, e, diagramID, ref robj);

            // Plain-text shapes skip path drawing but still get their text rectangle computed
            // below.
            if (CHECKED.ShapeType != TShapeType.TextPlainText)
            {
                foreach (VolumeInfo so in e.SymKeyMap)
                {
                    BuildObject(e, so, robj, diagramID);
                }
            }
            // Without a text rectangle definition, the shape bounds themselves serve as the text
            // area.
            if (e.Configure == null) return MdFamORAssem;

            // Left and right come from GetConverters, and top and bottom come from ReadString.
            // These are the same x and y evaluators that GetPaths uses for point coordinates.
            TUIRectangle newBoundsF = TUIRectangle.FromLTRB(e.Configure.CurrentChain.GetConverters(robj, diagramID, 0), e.Configure.Provable.ReadString(robj, diagramID, 0), e.Configure.Interpreter.GetConverters(robj, diagramID, 0), e.Configure.Literal.ReadString(robj, diagramID, 0));
            // The rectangle is passed by reference and adjusted in place against the shape bounds
            // and shape before it is returned.
            GetProcessID(ref newBoundsF, MdFamORAssem, CHECKED);
            return newBoundsF;

        }

        /// <summary>
        /// It seems as if DrawingML does not allow points that make a wedge callout to collapse.
        /// Here we tweak coordinates to make sure they are not equal.
        /// </summary>
        private void DecompileQuery(TShapeType name, Ensure dataList, Guid stringClasses, ref TDrawingRelativeRect esbNode)
        {
            // Only the three wedge callout types are handled here; any other shape type leaves the
            // adjust values as they are.
            switch(name)
            {
                case TShapeType.WedgeRectCallout:
                case TShapeType.WedgeRoundRectangleCallout:
                {
                    // The first two adjust values are evaluated against the same rectangle and
                    // Guid that are used for drawing.
                    double x = dataList.Receiving[0].BinderTypeName.TestReturn(0, esbNode, stringClasses);
                    double y = dataList.Receiving[1].BinderTypeName.TestReturn(0, esbNode, stringClasses);
                    //All we need to check is if x ~= 0 and y~= 0.
                    if (x > -50000f && x < 50000f && y > -50000f && y < 50000f)
                    {
                        // Example: x = 10000 and y = -20000 both lie inside the ±50000 box, so
                        // GetBlogDate is handed 50000 for the first value and 0 for the second. If
                        // x were 60000, both would stay untouched.
                        dataList.Receiving[0].GetBlogDate(stringClasses, 50000f);
                        dataList.Receiving[1].GetBlogDate(stringClasses, 0);
                    }
                    return;
                }
                case TShapeType.WedgeEllipseCallout:
                {
                    double x = dataList.Receiving[0].BinderTypeName.TestReturn(0, esbNode, stringClasses);
                    double y = dataList.Receiving[1].BinderTypeName.TestReturn(0, esbNode, stringClasses);

                    double d2 = x * x;
                    double e2 = y * y;
                    // 2.5e9 is 50000 squared, so the test compares the distance from the origin
                    // with 50000 without taking a square root. For example, x = y = 30000 gives
                    // 1.8e9, which is below the limit, so the values are handed 0 and 50000.
                    double lmin2 = 2.5e9;

                    if (d2 + e2 < lmin2)
                    {
                        dataList.Receiving[0].GetBlogDate(stringClasses, 0);
                        dataList.Receiving[1].GetBlogDate(stringClasses, 50000f);
                    }
                break;
                }
            }
        }

        /// <summary>
        /// Draws one path. GetPaths produces its polygons, each one passes through ClearBit with
        /// the shape bounds, and all of them go to TheFirstRoute in a single call.
        /// </summary>
        private void BuildObject(Ensure shapeDef, VolumeInfo path, TDrawingRelativeRect coords, Guid diagramID)
        {
            List<List<TPointF>> polygons = new List<List<TPointF>>();
            bool closed = GetPaths(path, polygons, coords, diagramID);
            // The brush and pen are always created and disposed by the using blocks. This happens
            // even when RowComparer or the fill mode leaves one of them unused and null is passed
            // instead.
            using (TUIBrush brush = ForMessage(false, path.BlendComboBox))
            {
                using (TUIPen pen = EnqueueMessage())
                {
                    TUIPen drawPen = path.RowComparer ? pen : null;
                    TUIBrush fillBrush = path.BlendComboBox != LeafBitfield.IndexSizes ? brush : null;
                    TPointF[][] points = new TPointF[polygons.Count][];
                    for (int i = 0; i < polygons.Count; i++)
                    {
                        TPointF[] p = polygons[i].ToArray();
                        // ClearBit takes the array by reference, so it may replace the array as
                        // well as change its points; whatever it leaves is stored.
                        ClearBit(ref p, MdFamORAssem, CHECKED);
                        points[i] = p;
                    }
                    ViewCache.TheFirstRoute(drawPen, fillBrush, points, CmdPrototype);
                    // OnDelete gets the original pen and the lone polygon only when the path is
                    // outlined, has exactly one polygon and was never closed.
                    if (drawPen != null && points.Length == 1 && !closed)
                    {
                        RunOption.OnDelete(ViewCache, pen, CHECKED, points[0], CmdPrototype);
                    }
                }
            }
        }

        /// <summary>
        /// Converts the segments of a path into polygons. Returns true if the path was closed.
        /// </summary>
        private static bool GetPaths(VolumeInfo path, List<List<TPointF>> polygons, TDrawingRelativeRect coords, Guid diagramID)
        {
            // Once any close segment appears, closed stays true, even if a later moveTo opens a
            // new polygon.
            bool closed = false;
            // current stays null until the first moveTo, so every other segment type needs an
            // earlier moveTo to read from or append to.
            List<TPointF> current = null;
            foreach (MethodData segment in path.RecurMismatch)
            {
                switch (segment.AnalyzedField)
                {
                    case KeywordExpr.TryBlock:
                        // Duplicating the last point, appending the first point and duplicating
                        // again adds a straight edge back to the start, in the same three-point
                        // form that lineTo uses.
                        DuplicateLastPoint(current);
                        current.Add(current[0]);
                        DuplicateLastPoint(current);
                        closed = true;
                        break;

                    case KeywordExpr.EntryPoint:
                    {
                        // Each moveTo starts a fresh polygon, so one path can yield several point
                        // lists.
                        polygons.Add(new List<TPointF>());
                        current = polygons[polygons.Count - 1];
                        EmptyCast moveTo = (EmptyCast)segment;
                        current.Add(new TPointF(moveTo.TimerHandle.Statements.GetConverters(coords, diagramID, path.SawMinusI), moveTo.TimerHandle.SourceSpanVar.ReadString(coords, diagramID, path.Commutes)));
                        break;
                    }

                    case KeywordExpr.SYSCOMMAND:
                    {
                        IsKeyword lineTo = (IsKeyword)segment;
                        // A line is stored as three points (last, new, new), with control points
                        // equal to the endpoints. This keeps each segment in the
                        // start-plus-triplets layout that the curve case also produces.
                        DuplicateLastPoint(current);
                        current.Add(new TPointF(lineTo.NodeStatus.Statements.GetConverters(coords, diagramID, path.SawMinusI), lineTo.NodeStatus.SourceSpanVar.ReadString(coords, diagramID, path.Commutes)));
                        DuplicateLastPoint(current);
                        break;
                    }

                    case KeywordExpr.SecurityType:
                    {
                        QueueMessage arc = (QueueMessage)segment;
                        TPointF last = current[current.Count - 1];
                        double rx = arc.Blocks.TestWhereBIsB(coords, diagramID, path.SawMinusI, coords.Width);
                        double ry = arc.StatusCode.TestWhereBIsB(coords, diagramID, path.Commutes, coords.Height);
                        // Angles arrive in 60000ths of a degree and are converted by
                        // AngleToRadians.
                        double startAngle = AngleToRadians(arc.Selected.ConcatLines(0, coords, diagramID));
                        double sweepAngle = AngleToRadians(arc.WholeLine.ConcatLines(0, coords, diagramID));
                        double endAngle = startAngle + sweepAngle;
                        // A negative sweep is generated from end to start so that the angle range
                        // ascends. It is then reversed so the points still run away from the
                        // current point.
                        bool reversed = sweepAngle < 0;
                        double fromAngle = reversed ? endAngle : startAngle;
                        double toAngle = reversed ? startAngle : endAngle;
                        // This is the ellipse radius at startAngle, r = rx*ry / sqrt(ry²cos² +
                        // rx²sin²), used to step back from the current point to the centre. With
                        // rx = ry = 100 and startAngle 0, r is 100 and the centre lies 100 to the
                        // left of last.
                        double divisor = Math.Sqrt(ry * ry * Math.Cos(startAngle) * Math.Cos(startAngle) + rx * rx * Math.Sin(startAngle) * Math.Sin(startAngle));
                        // If both radii are zero, the divisor is zero and radius falls back to 0
                        // instead of dividing.
                        double radius = divisor <= 0 ? 0 : rx * ry / divisor;
                        TPointF[] arcPoints = OAuthPrincipal.ForAllSettings(last.X - radius * Math.Cos(startAngle), last.Y - radius * Math.Sin(startAngle), rx, ry, 0, fromAngle, toAngle);
                        if (reversed)
                        {
                            Array.Reverse(arcPoints);
                        }
                        // Index 0 is skipped because it lies on the current point, which is
                        // already the last entry.
                        for (int k = 1; k < arcPoints.Length; k++)
                        {
                            current.Add(arcPoints[k]);
                        }
                        break;
                    }

                    case KeywordExpr.Mutator:
                        // These nodes are appended as given, without duplicating the last point
                        // first.
                        foreach (RegExNode node in ((HttpEncoder)segment).ResourceMan)
                        {
                            current.Add(new TPointF(node.Statements.GetConverters(coords, diagramID, path.SawMinusI), node.SourceSpanVar.ReadString(coords, diagramID, path.Commutes)));
                        }
                        break;

                    case KeywordExpr.CurrentVersion:
                    {
                        FragmentData curve = (FragmentData)segment;
                        TPointF[] controlPoints = new TPointF[3];
                        controlPoints[0] = current[current.Count - 1];
                        for (int k = 0; k < 2; k++)
                        {
                            controlPoints[k + 1] = new TPointF(curve.ResourceMan[k].Statements.GetConverters(coords, diagramID, path.SawMinusI), curve.ResourceMan[k].SourceSpanVar.ReadString(coords, diagramID, path.Commutes));
                        }
                        // Converts a quadratic curve to a cubic one: c1 = p0/3 + 2p1/3 and c2 =
                        // p2/3 + 2p1/3. With p0 = (0,0), p1 = (3,3) and p2 = (6,0), this gives c1
                        // = (2,2), c2 = (4,2) and end (6,0).
                        current.Add(AddPoints(ScalePoint(controlPoints[0], 1.0 / 3.0), ScalePoint(controlPoints[1], 2.0 / 3.0)));
                        current.Add(AddPoints(ScalePoint(controlPoints[2], 1.0 / 3.0), ScalePoint(controlPoints[1], 2.0 / 3.0)));
                        current.Add(controlPoints[2]);
                        break;
                    }
                }
            }
            return closed;
        }

        private static double AngleToRadians(double angle)
        {
            // Example: 5400000 / 60000 = 90 degrees, which becomes π/2.
            return angle / 60000d * Math.PI / 180d;
        }

        private static TPointF AddPoints(TPointF p1, TPointF p2)
        {
            return new TPointF(p1.X + p2.X, p1.Y + p2.Y);
        }

        private static TPointF ScalePoint(TPointF p, double factor)
        {
            return new TPointF(p.X * factor, p.Y * factor);
        }

        private static void DuplicateLastPoint(List<TPointF> points)
        {
            // Repeats the final point, so the list must already hold at least one point.
            points.Add(points[points.Count - 1]);
        }
        #endregion
    }
}
