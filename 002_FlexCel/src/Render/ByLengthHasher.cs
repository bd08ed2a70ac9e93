/*
 * Draws a shape described as a list of path commands. TestPrimaryKey scales the frame, hands each
 * path in the fixture's Batch to ScanAssembly, and then derives an inner rectangle from four
 * guides when Semicolon is set. ScanAssembly asks LShiftLong to turn one path's commands into
 * point lists, one list per PlWithMeta command. It then transforms each list and draws it with a
 * pen and a brush, leaving out either one when the path disables it. Lines, closes and quadratic
 * curves are emitted as three points each, with lines repeating their end point, the same layout
 * the quadratic-to-cubic conversion produces.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ByLengthHasher : ParensFixture
    {
		public ByLengthHasher(OrderItem String3, ExcelFile Object2, TShapeProperties DeltaSinceLast, FileType Int16Property, TUIRectangle ClassSize, double RegisterText, TClippingStyle BaseReader) : base(String3, Object2, DeltaSinceLast, Int16Property, ClassSize, RegisterText, BaseReader)
        {
           
        }

        internal TUIRectangle TestPrimaryKey()
        {
            MixFixture pathStyle = FastDecode.OptionIndex;
            // The frame is ImplFlags scaled by 12700 per unit, and these same bounds feed every
            // guide lookup and the arc radii below.
            TDrawingRelativeRect bounds = new TDrawingRelativeRect(ImplFlags.Left * 12700d, ImplFlags.Top * 12700d, ImplFlags.Right * 12700d, ImplFlags.Bottom * 12700d);
			// A single Guid per call is passed to every guide evaluation in all paths and in the
			// inner rectangle.
			Guid SnapshotTime = Guid.NewGuid();
			foreach (Artist a in pathStyle.Batch)
            {
                ScanAssembly(pathStyle, a, bounds, SnapshotTime);
            }


            // With no Semicolon, the frame is returned as it was given, untransformed.
            if (pathStyle.Semicolon == null) return ImplFlags;

            // Left and right use LookupAll and top and bottom use GetLastLine, the same X and Y
            // split that LShiftLong uses for points.
            TUIRectangle result = TUIRectangle.FromLTRB(pathStyle.Semicolon.Container.LookupAll(bounds, SnapshotTime, 0d), pathStyle.Semicolon.ItemsMoved.GetLastLine(bounds, SnapshotTime, 0d), pathStyle.Semicolon.ErrMsgFormat.LookupAll(bounds, SnapshotTime, 0d), pathStyle.Semicolon.Indexes.GetLastLine(bounds, SnapshotTime, 0d));
            HandleProvider(ref result, ImplFlags, FastDecode);

            return result;
        }

        private void ScanAssembly(MixFixture Magenta, Artist ValueIndex, TDrawingRelativeRect ItemLayouts, Guid SnapshotTime)
        {
            //Fill the points.
            List<List<TPointF>> points = new List<List<TPointF>>();
            // The flag covers the whole path, so one close command marks every subpath of it as
            // closed.
            bool foundCloseFigure = LShiftLong(ValueIndex, points, ItemLayouts, SnapshotTime);

            using (TUIBrush Brush = OnInlineBranch(false, ValueIndex.ImageHeight))
            using (TUIPen Pen = LanguageParse())
            {
                // Stroke is dropped unless ScopedCode is set, and fill is dropped when ImageHeight
                // equals PluginName.
                TUIPen GraphicsPen = (ValueIndex.ScopedCode ? Pen : null);
                TUIBrush GraphicsBrush = (ValueIndex.ImageHeight != MixinsFixture.PluginName ? Brush : null);

                foreach (List<TPointF> l in points)
                {
                    TPointF[] pts = l.ToArray();
                    GetSubSystem(ref pts, ImplFlags, FastDecode);

                    MinimumAge.LoadFromJson(GraphicsPen, GraphicsBrush, pts, MethodDefSig);

                    // TestNotEmpty runs only for stroked paths that contain no close command.
                    if (GraphicsPen != null && !foundCloseFigure)
                        Whatever.TestNotEmpty(MinimumAge, Pen, FastDecode, pts, MethodDefSig);
                }
            }
        }

        private static bool LShiftLong(Artist HasEquals, List<List<TPointF>> PublicProperty, TDrawingRelativeRect ProjectItems, Guid Entries)
        {
            bool foundCloseFigure = false;
            // pts stays null until the first PlWithMeta, and every other command reads or appends
            // to it, so a path must begin with PlWithMeta.
            List<TPointF> pts = null;

            foreach (RunBuilder c in HasEquals.EndNode)
            {
                switch (c.LoadedState)
                {
                    case ModelDto.GetterCache:
                        // Close appends last, first, first, which is a straight segment back to
                        // the start, e.g. from (5,5) to (0,0) it adds (5,5),(0,0),(0,0).
                        TestMySql65(pts);
						pts.Add(pts[0]);
						TestMySql65(pts);
						foundCloseFigure = true;
                        break;

                    case ModelDto.PlWithMeta:
                        PublicProperty.Add(new List<TPointF>());
                        pts = PublicProperty[PublicProperty.Count - 1];
                        ErrorDialog mt = (ErrorDialog)c;
                        pts.Add(new TPointF(mt.ReadBatchSize.GotoStatements.LookupAll(ProjectItems, Entries, HasEquals.RestParm), mt.ReadBatchSize.NotReady.GetLastLine(ProjectItems, Entries, HasEquals.MessageNumber)));
                        break;

                    case ModelDto.Prefixes:
                        OpCodeInfo l = (OpCodeInfo)c;
						TestMySql65(pts);
						// Sandwiched between the two duplicates, the target point forms a
						// three-point straight segment from the current point.
						pts.Add(new TPointF(l.Password.GotoStatements.LookupAll(ProjectItems, Entries, HasEquals.RestParm), l.Password.NotReady.GetLastLine(ProjectItems, Entries, HasEquals.MessageNumber)));
						TestMySql65(pts);
						break;

                    case ModelDto.ReadPoint:
                        DotChildC z = (DotChildC)c;
                        TPointF lastPt = pts[pts.Count - 1];
						double a = z.PreviewPlace.ToUInt64(ProjectItems, Entries, HasEquals.RestParm, ProjectItems.Width);
						double b = z.OrderIds.ToUInt64(ProjectItems, Entries, HasEquals.MessageNumber, ProjectItems.Height);
						// Angles are converted from 60000ths of a degree to radians before use.
						double start = EvalComplete(z.HasNothing.TestDropDups(0, ProjectItems, Entries));
						double end = EvalComplete(z.Order.TestDropDups(0, ProjectItems, Entries));

                        // sweepAngle is the end angle, start plus swing. For a negative swing the
                        // bounds are swapped so init is below final, and the points are reversed
                        // afterwards so they still begin at the current point.
                        double sweepAngle = start + end;
                        bool neg = end < 0;
                        double initAngle = neg ? sweepAngle : start;
                        double finalAngle = neg ? start : sweepAngle;

						// offsetDist is the ellipse radius at angle start, which locates the
						// centre from the current point. With a=b=10 and start=0, offset=10 and
						// offsetDist=10, so the centre is 10 units left of lastPt.
						double offset = Math.Sqrt(b * b * Math.Cos(start) * Math.Cos(start) + a * a * Math.Sin(start) * Math.Sin(start));
						double offsetDist = offset <= 0 ? 0 : a * b / offset;

						TPointF[] arc = LoggedEndpoint.IsDelegate(lastPt.X - offsetDist * Math.Cos(start), lastPt.Y - offsetDist * Math.Sin(start), a, b, 0, initAngle, finalAngle);

                        if (neg) Array.Reverse(arc);

						// arc[0] is skipped because it coincides with the current point.
						for (int j = 1; j < arc.Length; j++)
                            pts.Add(arc[j]);
                        break;

                    case ModelDto.Algorithm:
                        ImageLinks s = (ImageLinks)c;
                        foreach (ReactiveObject sh in s.Conneg)
                        {
                            pts.Add(new TPointF(sh.GotoStatements.LookupAll(ProjectItems, Entries, HasEquals.RestParm), sh.NotReady.GetLastLine(ProjectItems, Entries, HasEquals.MessageNumber)));
                        }
                        break;

                    case ModelDto.LastTop:
                        LiteralExpr qb = (LiteralExpr)c;

                        TPointF[] bz = new TPointF[3];
                        bz[0] = pts[pts.Count - 1];
                        for (int j = 0; j < 2; j++)
                        {
                            bz[j + 1] = new TPointF(qb.Conneg[j].GotoStatements.LookupAll(ProjectItems, Entries, HasEquals.RestParm), qb.Conneg[j].NotReady.GetLastLine(ProjectItems, Entries, HasEquals.MessageNumber));
                        }

                        // The quadratic is raised to cubic with controls P0/3+2P1/3 and
                        // P2/3+2P1/3. For P0=(0,0), P1=(3,3), P2=(6,0) this gives (2,2) and (4,2).
                        pts.Add(GetIndexName(Replace2(bz[0], 1 / 3.0), Replace2(bz[1], 2 / 3.0)));
                        pts.Add(GetIndexName(Replace2(bz[2], 1 / 3.0), Replace2(bz[1], 2 / 3.0)));
                        pts.Add(bz[2]);
                        break;
                }
            }

            return foundCloseFigure;
        }

        private static double EvalComplete(double DefaultRadius)
        {
            // Example: 5400000 becomes 90 degrees, which is π/2.
            return DefaultRadius / 60000d * Math.PI / 180.0;
        }

        private static TPointF GetIndexName(TPointF EndRegexType, TPointF FavoriteNumber)
        {
            return new TPointF(EndRegexType.X + FavoriteNumber.X, EndRegexType.Y + FavoriteNumber.Y);
        }

        private static TPointF Replace2(TPointF CompareTo, double MetaInfo)
        {
            return new TPointF(CompareTo.X * MetaInfo, CompareTo.Y * MetaInfo);
        }

		private static void TestMySql65(List<TPointF> Counter5)
		{
			// Repeats the last point, and throws if the list is empty.
			Counter5.Add(Counter5[Counter5.Count - 1]);
		}
    }
}
