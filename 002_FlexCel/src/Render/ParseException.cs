/*
 * Renders a shape from its custom geometry. CheckCounts evaluates the geometry against the shape
 * bounds, draws every path and returns the rectangle the shape's text should use. A new Guid is
 * made on each call and passed to every guide evaluation, so the values SetPixel sets and the
 * values read while drawing belong to that one call. ShiftOverwrite turns each path's commands
 * into lists of cubic Bezier points, one list per subpath, with one flag per list. LineNumberTest
 * maps those points through BlackBranch.QueryImpl and draws them in a single call.
 */
namespace FlexCel.Render
{
    using System.Collections.Generic;
    using System;
    using FlexCel.Core;

	#region ParseException
    /// <summary>
	/// Draws a shape by filling and stroking the paths of its custom geometry.
	/// </summary>
    internal class ParseException : BlackBranch
    {
        #region Constructors
        public ParseException(IFlxGraphics g,
            ExcelFile workbook, TShapeProperties shape, ToDoLU text, TUIRectangle rect, TUIRectangle clipRect, double zoom, TClippingStyle clipping, bool aliased, bool mustWrite, bool mustFlush):
            base(g, workbook, shape, text, rect, clipRect, zoom, clipping, aliased, mustWrite, mustFlush)
		{
        }
        #endregion

        #region Functions

        internal TUIRectangle CheckCounts()
        {	
			ComLogManager cm = SizeOf.ExtraData;
			// Each edge of LockErr is multiplied by 12700 before the geometry is evaluated, so a
			// Left of 2 becomes 25400.
			TDrawingRelativeRect drawingRelativeRect = new TDrawingRelativeRect(LockErr.Left * 12700, LockErr.Top * 12700, LockErr.Right * 12700, LockErr.Bottom * 12700);
			Guid guid = Guid.NewGuid();
            // SetPixel runs first, so any values it sets for this guid are in place before the
            // paths and the text rectangle are evaluated.
            SetPixel(SizeOf.ShapeType, cm, guid, ref drawingRelativeRect);

            // For TextPlainText no path is drawn. Only the text rectangle is computed.
            if (SizeOf.ShapeType != TShapeType.TextPlainText)
            {
                foreach(var c in cm.LeftNullLifted)
                {
                    LineNumberTest(cm, c, drawingRelativeRect, guid);
                }
            }

            // If the geometry has no text rectangle, the text uses the full shape bounds
            // unchanged.
            if (cm.StartUpTrace == null) 
            {
                return LockErr; 
            }
            // Left and right use GetNLogLevel and top and bottom use TestServers. This is the same
            // x/y split ShiftOverwrite uses for path points.
            TUIRectangle r = TUIRectangle.FromLTRB(cm.StartUpTrace.InXmlTag.GetNLogLevel(drawingRelativeRect, guid, 0.0), cm.StartUpTrace.FrameFunc.TestServers(drawingRelativeRect, guid, 0.0),
                cm.StartUpTrace.AccessDenied.GetNLogLevel(drawingRelativeRect, guid, 0.0), cm.StartUpTrace.InlineType.TestServers(drawingRelativeRect, guid, 0.0));

            BlackBranch.Unquote(ref r, LockErr, SizeOf);

            return r;
		}

        /// <summary>
        /// Only for the three callout shape types, this reads the first two KnownLayer values and
        /// sets new ones for this guid when they fall inside the given limits. All other shape
        /// types return at once.
        /// </summary>
        void SetPixel(TShapeType shapeType, ComLogManager cm, Guid guid, ref TDrawingRelativeRect drawingRelativeRect)
        {
            switch (shapeType)
            {
                case TShapeType.WedgeRectCallout:
                case TShapeType.WedgeRRectCallout:
                    {
                        double cx = cm.KnownLayer[0].HiRange.GetValues(0, drawingRelativeRect, guid);
                        double cy = cm.KnownLayer[1].HiRange.GetValues(0, drawingRelativeRect, guid);

                        // Both values must lie strictly between -50000 and 50000. For example, cx
                        // = 10000 and cy = -20000 qualify, and the values become 50000 and 0.
                        if (cx > -50000 && cx < 50000 && cy > -50000 && cy < 50000)
                        {
                            cm.KnownLayer[0].IsDeleteRight(guid, 50000);
                            cm.KnownLayer[1].IsDeleteRight(guid, 0);
                        }
                    }
                    break;

                case TShapeType.WedgeEllipseCallout:
                    {
                        double cx = cm.KnownLayer[0].HiRange.GetValues(0, drawingRelativeRect, guid);
                        double cy = cm.KnownLayer[1].HiRange.GetValues(0, drawingRelativeRect, guid);

                        // The point must lie inside a circle of radius 50000. For example, cx = cy
                        // = 30000 gives 1.8e9, which is below 2.5e9, so the values become 0 and
                        // 50000.
                        if (cx * cx + cy * cy < 50000.0 * 50000.0)
                        {
                            cm.KnownLayer[0].IsDeleteRight(guid, 0);
                            cm.KnownLayer[1].IsDeleteRight(guid, 50000);
                        }
                    }
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        /// Builds the Bezier lists for one path, then strokes and fills them together with a pen
        /// and brush that are disposed once the draw returns.
        /// </summary>
        void LineNumberTest(ComLogManager cm, SimpleExample path, TDrawingRelativeRect drawingRelativeRect, Guid guid)
        {
            List<List<TPointF>> beziers = new List<List<TPointF>>();
            List<bool> newSegments = new List<bool>();
            ShiftOverwrite(path, beziers, drawingRelativeRect, guid, newSegments);

            using (TUIBrush brush = TestBsonMaxKey(false, path.SudoRequired))
			using (TUIPen pen = GetTypedList())
			{
                // The pen is used only when path.StateNoItems is set. The brush is dropped when
                // the fill setting equals EmitContext.JobFactory.
                TUIPen p = path.StateNoItems ? pen : null;
                TUIBrush b = path.SudoRequired != EmitContext.JobFactory ? brush : null;

                TPointF[][] beziersArray = new TPointF[beziers.Count][];

                for (int i = 0; i < beziers.Count; i++)
                {
                    TPointF[] seg = beziers[i].ToArray();
                    // QueryImpl replaces each segment's array through ref, given the shape bounds
                    // and properties. The result is what gets drawn.
                    BlackBranch.QueryImpl(ref seg, LockErr, SizeOf);
                    beziersArray[i] = seg;
                }

                VoiceName.DrawAndFillBeziers(p, b, beziersArray, newSegments.ToArray(), FINALLY);
            }
        }

        /// <summary>
        /// Walks the path commands in order and appends to the current subpath. Every point except
        /// a move's first point is stored as a cubic Bezier segment: two control points, then an
        /// end point.
        /// </summary>
        static void ShiftOverwrite(SimpleExample e, List<List<TPointF>> TaskName, TDrawingRelativeRect dwgrelRect, Guid guid, List<bool> indicesInt64)
        {
            // This stays null until the first CleanList command, so other point-adding commands
            // need a move before them.
            List<TPointF> ThrowPos = null;
            foreach (var i in e.ExtraHigh)
            {
                switch (i.UnaryMinus)
                {
                    case GeoClass.Client:
                        // Sets the flag of the latest subpath. This needs at least one earlier
                        // CleanList, or the index would be -1.
                        indicesInt64[indicesInt64.Count - 1] = true;
                        break;

                    case GeoClass.CleanList:
                        {
                            // Starts a new subpath with a false flag and its first point.
                            TaskName.Add(new List<TPointF>());
                            indicesInt64.Add(false);
                            ThrowPos = TaskName[TaskName.Count - 1];

                            var m = (GroupMatcher)i;
                            ThrowPos.Add(new TPointF(m.LiteralDate.DirectCall.GetNLogLevel(dwgrelRect, guid, e.NodePool), m.LiteralDate.UsernameKey.TestServers(dwgrelRect, guid, e.PrivateString)));
                            break;
                        }

                    case GeoClass.MdFinal:
                        {
                            var qt = (JsPack)i;
                            // A straight line becomes a cubic whose control points equal its ends.
                            // From P to E this stores P, E, E after the existing P.
                            CreateList(ThrowPos);
                            ThrowPos.Add(new TPointF(qt.Language.DirectCall.GetNLogLevel(dwgrelRect, guid, e.NodePool), qt.Language.UsernameKey.TestServers(dwgrelRect, guid, e.PrivateString)));
                            CreateList(ThrowPos);
                            break;
                        }

                    case GeoClass.CurrentKey:
                        {
                            var ae = (IntegralSet)i;
                            var prev = ThrowPos[ThrowPos.Count - 1];

                            // hr and vr are the arc's horizontal and vertical radii. The fourth
                            // argument is the rectangle's width or height.
                            double hr = ae.ChunkSize.IsMutable(dwgrelRect, guid, e.NodePool, dwgrelRect.Width);
                            double vr = ae.RightWidth.IsMutable(dwgrelRect, guid, e.PrivateString, dwgrelRect.Height);

                            double sa = GetActualType(ae.GuidNull.AppendIndexer(0, dwgrelRect, guid));
                            double sw = GetActualType(ae.Nothing.AppendIndexer(0, dwgrelRect, guid));
                            // The start angle and swing are converted to radians. A negative swing
                            // swaps the start and end so s is at most en, and the points are
                            // reversed afterward.
                            double ea = sa + sw;
                            bool inv = sw < 0;
                            double s = (inv) ? ea : sa;
                            double en = (inv) ? sa : ea;

                            // srd is the ellipse's radius at angle sa, using hr*vr/sqrt(vr²cos² +
                            // hr²sin²). The center is found by stepping srd back from the current
                            // point along sa. With hr = vr = 100, srd is 100. When both radii are
                            // 0, srd is 0.
                            double data = Math.Sqrt((vr * vr) * Math.Cos(sa) * Math.Cos(sa) + (hr * hr) * Math.Sin(sa) * Math.Sin(sa));
                            double srd = (data <= 0) ? 0 : hr * vr / data;

                            TPointF[] pts = CommandHelper.ScalePoint(prev.X - srd * Math.Cos(sa), prev.Y - srd * Math.Sin(sa), hr, vr, 0, s, en);
                            if (inv) Array.Reverse(pts);
                            // The loop starts at 1 because the first arc point is the current
                            // point, which is already in the list.
                            for (int j = 1; j < pts.Length; j++)
                            {
                                ThrowPos.Add(pts[j]);
                            }
                            break;
                        }


                    case GeoClass.Provable:
                        {
                            var q = (Interceptor)i;
                            // Every point of the command is appended in order, without duplicating
                            // anything.
                            foreach (var ai in q.LastValueSent)
                            {
                                ThrowPos.Add(new TPointF(ai.DirectCall.GetNLogLevel(dwgrelRect, guid, e.NodePool), ai.UsernameKey.TestServers(dwgrelRect, guid, e.PrivateString)));
                            }
                            break;
                        }


                    case GeoClass.IntProperty2:
                        {
                            TableQuery q = (TableQuery)i;
                            TPointF[] pts = new TPointF[3];
                            pts[0] = ThrowPos[ThrowPos.Count - 1];
                            for (int j = 0; j < 2; j++)
                            {
                                pts[j + 1] = new TPointF(q.LastValueSent[j].DirectCall.GetNLogLevel(dwgrelRect, guid, e.NodePool), q.LastValueSent[j].UsernameKey.TestServers(dwgrelRect, guid, e.PrivateString));
                            }

                            // Raises a quadratic to a cubic: c1 = p0/3 + 2p1/3 and c2 = p2/3 +
                            // 2p1/3. For p0 = (0,0), p1 = (3,3) and p2 = (6,0), this gives (2,2)
                            // and (4,2), followed by (6,0).
                            ThrowPos.Add(PushBack(Symmetric(pts[0], 1.0 / 3.0), Symmetric(pts[1], 2.0 / 3.0)));
                            ThrowPos.Add(PushBack(Symmetric(pts[2], 1.0 / 3.0), Symmetric(pts[1], 2.0 / 3.0)));
                            ThrowPos.Add(pts[2]);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Divides by 60000 to get degrees, then converts to radians. For example, 5400000 becomes
        /// 90°, which is π/2.
        /// </summary>
        private static double GetActualType(double val)
        {
            return val / 60000.0 * Math.PI / 180.0;
        }

        static TPointF PushBack(TPointF a, TPointF b)
        {
            return new TPointF(a.X + b.X, a.Y + b.Y);
        }

        static TPointF Symmetric(TPointF p, double val)
        {
            return new TPointF(p.X * val, p.Y * val);
        }

        /// <summary>
        /// Repeats the last point. The list must not be empty.
        /// </summary>
        static void CreateList(List<TPointF> dataTable)
        {
            dataTable.Add(dataTable[dataTable.Count - 1]);
        }

        #endregion
    }

	#endregion
}
