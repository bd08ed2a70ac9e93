/*
 * Turns a shape's geometry into drawn outlines and returns the rectangle its text should use.
 * HtmlTemplateId drives the work: it scales the shape's rectangle, may reset some callout adjust
 * values through AsLinked, and then draws each geometry segment with StripNamespace. GetData turns
 * each segment's commands into point lists, which are then transformed and passed to one drawing
 * call. The last three classes only hold values handed to their constructors.
 */
using System;
using FlexCel.Core;
using System.IO;

namespace FlexCel.Render
{

    using FlexCel.Core;
	internal class HslaFixture: SettingStatus
	{
        public HslaFixture(CV_CFL_DATA structuredId, ExcelFile xf, TShapeProperties shapePath, RgbFunction configValue, TUIRectangle shapeBBox, TUIRectangle requestedClip, double scale, TClippingStyle cs, bool f)
            : base(structuredId, xf, shapePath, configValue, shapeBBox, requestedClip, scale, cs, f)
        { }

        /// <summary>
        /// Returns ReferenceRegex unchanged when the geometry has no InvertedList. Otherwise it
        /// evaluates that list's four guides against the scaled bounds and passes the result
        /// through SettingStatus.IgnoreResponse.
        /// </summary>
        internal TUIRectangle HtmlTemplateId()
        {
            WithSym32 geo = AwaitCapable.ToPath;

            // Every geometry guide below is evaluated against these bounds, which are
            // ReferenceRegex scaled by 12700 on all four edges.
            TDrawingRelativeRect bounds = new TDrawingRelativeRect(this.ReferenceRegex.Left * 12700,
                this.ReferenceRegex.Top * 12700,
                this.ReferenceRegex.Right * 12700,
                this.ReferenceRegex.Bottom * 12700);

            Guid id = Guid.NewGuid();
            // The adjust values are reset before any segment or text guide reads them, so both use
            // the same values. The same Guid is passed to every evaluation for this call.
            AsLinked(AwaitCapable.ShapeType, geo, id, ref bounds);

            // TextPlainText shapes skip drawing but still get a text rectangle.
            if (AwaitCapable.ShapeType != TShapeType.TextPlainText)
            {
                foreach (GeneralDTO seg in geo.NotSpecified)
                {
                    StripNamespace(geo, seg, bounds, id);
                }
            }

            if (geo.InvertedList == null) return ReferenceRegex;
            TUIRectangle Result = TUIRectangle.FromLTRB(
                geo.InvertedList.FForwarder.CreateType(bounds, id, 0), 
                geo.InvertedList.BlockedJobs.AsInterfaces(bounds, id, 0),
                geo.InvertedList.AnimationTimer.CreateType(bounds, id, 0),
                geo.InvertedList.ConfigsDefault.AsInterfaces(bounds, id, 0));
            SettingStatus.IgnoreResponse(ref Result, ReferenceRegex, AwaitCapable);
            return Result;
        }

        /// <summary>
        /// Only three shape types are affected. When a callout's two adjust values fall in a region
        /// near the centre, it swaps in fixed values. Other types are left untouched.
        /// </summary>
        private void AsLinked(TShapeType st, WithSym32 wp, Guid id, ref TDrawingRelativeRect bounds)
        {
            if (st == TShapeType.CallOutLineAccentBar || st == TShapeType.CallOutRightAngleLine)
            {
                double v0 = wp.DragSize[0].TimeoutPeriod.LogError(0, bounds, id);
                double v1 = wp.DragSize[1].TimeoutPeriod.LogError(0, bounds, id);
                const double limit = 50000;
                const double apex = 50000;
                // Both values must lie strictly between -50000 and 50000. For example, (49999,
                // -10) is reset to (50000, 0), while (50000, 0) is already on the edge and is
                // kept.
                if (v0 > -limit && v0 < limit && v1 > -limit && v1 < limit)
                {
                    wp.DragSize[0].Test1x2x1(id, apex);
                    wp.DragSize[1].Test1x2x1(id, 0);
                }
            }
            else if (st == TShapeType.WedgeEllipseCallout)
            {
                double v0 = wp.DragSize[0].TimeoutPeriod.LogError(0, bounds, id);
                double v1 = wp.DragSize[1].TimeoutPeriod.LogError(0, bounds, id);
                double v00 = v0 * v0;
                double v11 = v1 * v1;

                const double r2 = 50000.0 * 50000.0;
                // This tests whether the point lies strictly inside a circle of radius 50000. For
                // example, (30000, 40000) gives 900000000 + 1600000000 = 2500000000, which equals
                // r2, so it is not reset. Moving to (30000, 39999) falls inside and is reset to
                // (0, 50000).
                if (v00 + v11 < r2)
                {
                    wp.DragSize[0].Test1x2x1(id, 0);
                    wp.DragSize[1].Test1x2x1(id, 50000);
                }
            }
        }

        /// <summary>
        /// Builds one outline per sub-path, with a matching closed flag. Brush and pen are disposed
        /// as soon as the single drawing call returns.
        /// </summary>
        private void StripNamespace(WithSym32 wp, GeneralDTO at, TDrawingRelativeRect bounds, Guid id)
        {
            System.Collections.Generic.List<System.Collections.Generic.List<TPointF>> pathList = new System.Collections.Generic.List<System.Collections.Generic.List<TPointF>>();
            System.Collections.Generic.List<bool> closeList = new System.Collections.Generic.List<bool>();
            GetData(at, pathList, bounds, id, closeList);

            using (TUIBrush brush = AddStatement(false, at.WcfAccessToken))
            {
                using (TUIPen pen = PassThruList())
                {
                    // The pen is used only when IgnoreIfNull is set. The brush is dropped when the
                    // fill equals HoistedField.NamedArguments, so an outline can be drawn with
                    // neither pen nor brush.
                    TUIPen usedPen = at.IgnoreIfNull? pen : null;
                    TUIBrush usedBrush = at.WcfAccessToken != HoistedField.NamedArguments? brush : null;

                    TPointF[][] outline = new TPointF[pathList.Count][];
                    for (int i = 0; i < pathList.Count; i++)
                    {
                        TPointF[] p = pathList[i].ToArray();
                        // Each sub-path is transformed separately, in place, before it is stored.
                        TryDestruct(ref p, ReferenceRegex, AwaitCapable);
                        outline[i] = p;
                    }
                    CommentRegEx.GetCommand(usedPen, usedBrush, outline, closeList.ToArray(), PairSplitter);
                }
            }
        }


        /// <summary>
        /// Each sub-path starts with one point and then grows by three points per segment. Lines,
        /// quadratics and arcs are all reshaped into that triple form, so every curve type ends on
        /// the segment's end point.
        /// </summary>
        private static void GetData(GeneralDTO geometry, System.Collections.Generic.List<System.Collections.Generic.List<TPointF>> pathList, TDrawingRelativeRect bounds, Guid id, System.Collections.Generic.List<bool> closeList)
        {
            System.Collections.Generic.List<TPointF> path = null;

            foreach (PragmaCmd curCmd in geometry.Int32N)
            {
                switch (curCmd.Prepared)
                {
                    case SortedTable.TypeGen:
                        // This needs an earlier move-to. Without one, closeList is empty and the
                        // index -1 throws.
                        closeList[closeList.Count - 1] = true;
                        break;

                    case SortedTable.Specials:
                        pathList.Add(new System.Collections.Generic.List<TPointF>());
                        closeList.Add(false);
                        path = pathList[pathList.Count - 1];
                        ViewModel3 mt = (ViewModel3)curCmd;

                        path.Add(new TPointF(
                            mt.ExpectedType.Bitmask.CreateType(bounds, id, geometry.SourceSpan),
                            mt.ExpectedType.LiteralDate.AsInterfaces(bounds, id, geometry.CellSize)));
                        break;

                    case SortedTable.Methods:
                        RecurExpr lt = (RecurExpr)curCmd;
                        // A line from A to B is stored as A, B, B: the repeated current point, the
                        // target, and the target again. This keeps the three-point step that the
                        // other cases produce.
                        CreateTeam(path);

                        path.Add(new TPointF(
                            lt.Subsystems.Bitmask.CreateType(bounds, id, geometry.SourceSpan),
                            lt.Subsystems.LiteralDate.AsInterfaces(bounds, id, geometry.CellSize)));

                        CreateTeam(path);
                        break;

                    case SortedTable.ReturnTo:
                        FilterInput aco = (FilterInput)curCmd;
                        TPointF lastPoint = path[path.Count - 1];

                        double hr = aco.Offsets.OnValueChanged(bounds, id, geometry.SourceSpan, bounds.Width);
                        double vr = aco.ChildModels.OnValueChanged(bounds, id, geometry.CellSize, bounds.Height);


                        // The start angle and sweep are read in the units that NestedLambda
                        // converts. A negative sweep marks a clockwise arc.
                        double stAng = NestedLambda(aco.GetterBuilder.IgnoreGate(0, bounds, id));
                        double swAng = NestedLambda(aco.PerTrial.IgnoreGate(0, bounds, id));
                        double enAng = stAng + swAng;
                        bool clockWise = swAng < 0;
                        double swAngCC = clockWise ? enAng : stAng;
                        double swAngC = clockWise ? stAng : enAng;

                        // This is the ellipse's radius at the start angle. The centre is placed so
                        // that the point at stAng lies on the current point. For example, with hr
                        // = vr = 100 and stAng = 0, rad = 100 and dArc = 100, so the centre sits
                        // 100 to the left of the current point. When both radii are 0, dArc stays
                        // 0.
                        double rad = Math.Sqrt(vr * vr * Math.Cos(stAng) * Math.Cos(stAng) + hr * hr * Math.Sin(stAng) * Math.Sin(stAng));
                        double dArc = rad <= 0 ? 0 : hr * vr / rad;
                        TPointF[] arc = ActionLog.RunAsPrompt(lastPoint.X - dArc * Math.Cos(stAng), lastPoint.Y - dArc * Math.Sin(stAng), hr, vr, 0, swAngCC, swAngC);

                        // The arc is generated from the smaller angle to the larger one. Reversing
                        // it makes a clockwise arc still begin at the current point.
                        if (clockWise) Array.Reverse(arc);

                        // The first returned point is skipped because the path already ends at the
                        // arc's start.
                        for (int i = 1; i < arc.Length; i++)
                        {
                            path.Add(arc[i]);
                        }

                        break;

                    case SortedTable.Rotate90CCW:
                        SampleDialog ac = (SampleDialog)curCmd;

                        foreach (ResolveResult stp in ac.Runtime)
                        {
                            path.Add(new TPointF(
                                stp.Bitmask.CreateType(bounds, id, geometry.SourceSpan), 
                                stp.LiteralDate.AsInterfaces(bounds, id, geometry.CellSize)));
                        }
                        break;

                    case SortedTable.IsInChar:
                        NormalBlendOp ar = (NormalBlendOp)curCmd;
                        TPointF[] arPoints = new TPointF[3];
                        arPoints[0] = path[path.Count - 1];

                        for (int i = 0; i < 2; i++)
                        {
                            arPoints[i + 1] = new TPointF(
                                ar.Runtime[i].Bitmask.CreateType(bounds, id, geometry.SourceSpan), 
                                ar.Runtime[i].LiteralDate.AsInterfaces(bounds, id, geometry.CellSize));

                        }
                        
                        // This raises the quadratic to a cubic. The controls are P0/3 + 2P1/3 and
                        // P2/3 + 2P1/3. For example, P0 = (0,0), P1 = (3,3) and P2 = (6,0) give
                        // controls (2,2) and (4,2), followed by the end point (6,0).
                        path.Add(SaveChanges(AsUInt32Test(arPoints[0], 1.0 / 3.0), AsUInt32Test(arPoints[1], 2.0 / 3.0)));
                        path.Add(SaveChanges(AsUInt32Test(arPoints[2], 1.0 / 3.0), AsUInt32Test(arPoints[1], 2.0 / 3.0)));
                        path.Add(arPoints[2]);
                        break;
                }
            }
        }

        /// <summary>
        /// Divides by 60000 and converts degrees to radians. For example, 5400000 gives 90 degrees,
        /// which is about 1.5708.
        /// </summary>
        private static double NestedLambda(double b2)
        {
            return b2 / 60000.0 * Math.PI / 180;
        }


        private static TPointF SaveChanges(TPointF a, TPointF b)
        {
            return new TPointF(a.X + b.X, a.Y + b.Y);
        }

        private static TPointF AsUInt32Test(TPointF a, double n)
        {
            return new TPointF(a.X * n, a.Y * n);
        }

        private static void CreateTeam(System.Collections.Generic.List<TPointF> paths)
        {
            // Repeats the last point and throws if the list is empty. A line-to therefore needs a
            // move-to before it.
            paths.Add(paths[paths.Count - 1]);
        }

    }

    /// <summary>
    /// Stores the workbook, a tag, an integer setting, the cell ranges, an export state and a flag
    /// exactly as passed in.
    /// </summary>
    internal class MemberGetter
    {

        [Borrower]
        internal ExcelFile FieldLayout;
        internal int TheRoute;
        internal TXlsCellRange[] Graph;
        internal THtmlExportState IsPressed;
        internal string DefTag;
        internal bool GlowEffect;

        internal MemberGetter(ExcelFile xls, string defTag, int copyAll, TXlsCellRange[] ranges, THtmlExportState nuSpec, bool verbose)
        {
            this.FieldLayout = xls;
            this.DefTag = defTag;
            this.TheRoute = copyAll;
            this.Graph = ranges;
            this.IsPressed = nuSpec;
            this.GlowEffect = verbose;
        }

        /// <summary>
        /// Each call creates a new CompareFiles that writes to the given writer and uses DefTag.
        /// </summary>
        internal CompareFiles TryGetOneEntry(TextWriter output)
        {
            return new CompareFiles(output, DefTag);
        }
    }

    /// <summary>
    /// Pairs a command with a text writer so the two can be passed around together.
    /// </summary>
    internal class LeafFriendCls
    {
        internal SQLiteCommand MaxAgeToken;
        internal TextWriter TheUrl;

        internal LeafFriendCls(SQLiteCommand undeleteQuery, TextWriter client)
        {
            MaxAgeToken = undeleteQuery;
            TheUrl = client;
        }
    }
    /// <summary>
    /// Two public counters. Both start at zero because the constructor sets nothing.
    /// </summary>
    internal class ExecutorBase
    {
        public long ObjectCreation;
        public long SingleInstance;

        public ExecutorBase()
        {
        }
    }
}
