/*
 * Evaluates a shape's geometry against its bounds. StartPayment first lets LogWithEventID reset
 * two LastFlushed entries for wedge callouts, so later evaluations of the same state see the new
 * values. Unless the shape is TextPlainText, it then draws every path, and it returns the text
 * rectangle computed from the geometry, or the unchanged bounds when there is none. TestCase turns
 * each path into sub-paths of Bézier points, GetDatabase transforms them, and DrawAndFillBeziers
 * draws them with one move flag per sub-path. A single Guid created per StartPayment call is
 * passed to every evaluation.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using FlexCel.Core;

#nullable disable warnings

namespace FlexCel.Render
{
    internal class ProcessHelper : CsvColumn
    {
        #region Constructors
        public ProcessHelper(IFlxGraphics gdiCorrectionMode,
            ExcelFile excelFile,
            TShapeProperties shape,
            BirthDate anchors,
            TUIRectangle bounds,
            TUIRectangle clippingBounds,
            double width,
            TClippingStyle clippingStyle,
            bool autoAnchor,
            bool antiAliasText,
            bool structureAlwaysVisible)
            : base(
                gdiCorrectionMode, excelFile, shape, anchors, bounds, clippingBounds, width, clippingStyle, autoAnchor, antiAliasText, structureAlwaysVisible)
        {
        }
        #endregion Constructors
        internal TUIRectangle StartPayment()
        {
            CV_cookietype state = AcceptLanguage.Reputation;
            // Bounds edges are multiplied by 12700 before evaluation; a left edge of 10 becomes
            // 127000.
            TDrawingRelativeRect rect = new TDrawingRelativeRect(Forwarders.Left * 12700.0, Forwarders.Top * 12700.0, Forwarders.Right * 12700.0, Forwarders.Bottom * 12700.0);
            Guid correlationID = Guid.NewGuid();
            LogWithEventID(AcceptLanguage.ShapeType, state, correlationID, ref rect);
            TUIRectangle correctBounds;

            if (AcceptLanguage.ShapeType != TShapeType.TextPlainText)
            {
                foreach (SparkleSetup sparkleSetup in state.Written1)
                {
                    GetFile(state, sparkleSetup, rect, correlationID);
                }
            }

            // Without NewSegments the bounds are returned as they are, after any paths have been
            // drawn.
            if (state.NewSegments == null) return Forwarders;

            // The four evaluated values are taken as left, top, right and bottom, and
            // EnumProcesses then adjusts the result against the bounds and shape.
            correctBounds = TUIRectangle.FromLTRB(
                state.NewSegments.CallVirt.EndScope(rect, correlationID, 0),
                state.NewSegments.AutoHideSize.IsUTF8(rect, correlationID, 0),
                state.NewSegments.Correct.EndScope(rect, correlationID, 0),
                state.NewSegments.DataStrategy.IsUTF8(rect, correlationID, 0));
            EnumProcesses(ref correctBounds, Forwarders, AcceptLanguage);
            return correctBounds;
        }
        #region Private
        private void LogWithEventID(
            TShapeType SuperProp, CV_cookietype LockStatistics, Guid OPIdentifier,
            ref TDrawingRelativeRect DefaultRadius)
        {
            double x1;
            double y1;
            // Only the three wedge callout types are handled; any other shape type leaves the
            // state untouched. These cases read LastFlushed[0] and [1], so both entries must
            // exist.
            switch (SuperProp)
            {
                case TShapeType.WedgeRectCallout:
                case TShapeType.WedgeRRectCallout:
                    x1 = LockStatistics.LastFlushed[0].SignedRequest.EndSession(0, DefaultRadius, OPIdentifier);
                    y1 = LockStatistics.LastFlushed[1].SignedRequest.EndSession(0, DefaultRadius, OPIdentifier);
                    // When both evaluated values lie strictly inside -50000..50000, they are
                    // replaced by 50000 and 0. For example, (10000, -20000) becomes (50000, 0),
                    // while (60000, 0) is left alone.
                    if (x1 > -50000 && x1 < 50000 && y1 > -50000 && y1 < 50000)
                    {
                        LockStatistics.LastFlushed[0].DieMessage(OPIdentifier, 50000);
                        LockStatistics.LastFlushed[1].DieMessage(OPIdentifier, 0);
                    }
                    return;

                case TShapeType.WedgeEllipseCallout:
                    x1 = LockStatistics.LastFlushed[0].SignedRequest.EndSession(0, DefaultRadius, OPIdentifier);
                    y1 = LockStatistics.LastFlushed[1].SignedRequest.EndSession(0, DefaultRadius, OPIdentifier);
                    double x2 = x1 * x1;
                    double y2 = y1 * y1;
                    double maxLength2 = 50000.0 * 50000.0;
                    if (maxLength2 == 0) return;

                    // Compares squared distance, so no square root is needed: (30000, 30000) gives
                    // 1.8e9, below 2.5e9, and is replaced by (0, 50000), while (40000, 40000)
                    // gives 3.2e9 and is kept.
                    if (x2 + y2 < maxLength2)
                    {
                        LockStatistics.LastFlushed[0].DieMessage(OPIdentifier, 0);
                        LockStatistics.LastFlushed[1].DieMessage(OPIdentifier, 50000);
                    }

                    return;
            }
        }

        private void GetFile(CV_cookietype IsRejected, SparkleSetup Descriptor, TDrawingRelativeRect DnsSafeHost, Guid LastResult)
        {
            List<List<TPointF>> data = new List<List<TPointF>>();
            List<bool> moveTo = new List<bool>();
            TestCase(Descriptor, data, DnsSafeHost, LastResult, moveTo);

            using TUIBrush newBrush = GetTodoHtml(false, Descriptor.Locations);
            using TUIPen pen = TryCombine();
            // The outline is drawn only when SkipCheck is set, and the fill is left out when
            // Locations equals MyModel.DbPath; the brush and pen are disposed when the method
            // ends.
            TUIPen stroke = Descriptor.SkipCheck ? pen : null;
            TUIBrush fill = Descriptor.Locations != MyModel.DbPath ? newBrush : null;

            TPointF[][] points = new TPointF[data.Count][];
            // data and moveTo run in parallel: sub-path i pairs with moveTo[i], and each sub-path
            // is transformed by GetDatabase before drawing.
            for (int i = 0; i < data.Count; i++)
            {
                TPointF[] coordinatePoints = data[i].ToArray();

                GetDatabase(ref coordinatePoints, Forwarders, AcceptLanguage);
                points[i] = coordinatePoints;
            }

            StateLocked.DrawAndFillBeziers(
                stroke, fill, points, moveTo.ToArray(), Password);

        }

        private static void TestCase(SparkleSetup PrivateGetter, List<List<TPointF>> ImageLoader, TDrawingRelativeRect SemicolonToken, Guid ProgressColour, List<bool> HandleColumn)
        {
            // path is the current sub-path that other commands append to, so the commands must
            // begin with Int64N. Otherwise the first other command fails on a null path or an
            // empty flag list.
            List<TPointF> path = null;

            foreach (BaseTableQuery data in PrivateGetter.DwFlags)
            {
                switch (data.InvLogMax)
                {
                    case ShortConstant.StringTable:
                        // Sets the flag of the latest sub-path to true; the next Int64N adds a new
                        // flag starting at false.
                        HandleColumn[HandleColumn.Count - 1] = true;
                        break;

                    case ShortConstant.Int64N:
                        ImageLoader.Add(new List<TPointF>());
                        HandleColumn.Add(false);
                        path = ImageLoader[ImageLoader.Count - 1];
                        WebHost li1 = (WebHost)data;
                        path.Add(new TPointF(
                            li1.ConfirmSend.NameKey.EndScope(SemicolonToken, ProgressColour, PrivateGetter.Disconnecting),
                            li1.ConfirmSend.ExternalHttp.IsUTF8(SemicolonToken, ProgressColour, PrivateGetter.AllOperations)));
                        break;

                    case ShortConstant.RBrace:
                        ProdTypeB line = (ProdTypeB)data;
                        // A straight line becomes a cubic segment P, P, Q, Q; using the end points
                        // as their own control points keeps the points after the start in groups
                        // of three.
                        ExecuteByWiql(path);
                        path.Add(new TPointF(
                            line.CARRET.NameKey.EndScope(SemicolonToken, ProgressColour, PrivateGetter.Disconnecting),
                            line.CARRET.ExternalHttp.IsUTF8(SemicolonToken, ProgressColour, PrivateGetter.AllOperations)));
                        ExecuteByWiql(path);
                        break;

                    case ShortConstant.DraftOrder:
                        MockVimBuffer arc = (MockVimBuffer)data;
                        TPointF startP = path[path.Count - 1];
                        double rx = arc.Locale.LoadResponses(SemicolonToken, ProgressColour, PrivateGetter.Disconnecting, SemicolonToken.Width);
                        double ry = arc.ThisBinding.LoadResponses(SemicolonToken, ProgressColour, PrivateGetter.AllOperations, SemicolonToken.Height);
                        // Angles arrive in 60000ths of a degree; WithBehavior turns 5400000 into
                        // 90 degrees, which is π/2 radians.
                        double startAngle = WithBehavior(arc.AssemblyNames.RequestStartup(0, SemicolonToken, ProgressColour));
                        double sizeAngle = WithBehavior(arc.TypeUri.RequestStartup(0, SemicolonToken, ProgressColour));
                        double endAngle = startAngle + sizeAngle;
                        // For a negative sweep the range is swapped, so ReadTask gets a start not
                        // above the end, and the points are reversed afterwards to run from the
                        // current point.
                        double revStart = sizeAngle < 0 ? endAngle : startAngle;
                        double revEnd = sizeAngle < 0 ? startAngle : endAngle;

                        // normalMax is the distance from the ellipse centre to its edge at
                        // startAngle, rx·ry/√(ry²cos² + rx²sin²); with rx = ry = 100 it is 100.
                        // Zero radii give 0 instead of a division by zero.
                        double normalAngle = Math.Sqrt(ry * ry * Math.Cos(startAngle) * Math.Cos(startAngle) + rx * rx * Math.Sin(startAngle) * Math.Sin(startAngle));
                        double normalMax = normalAngle <= 0 ? 0 : rx * ry / normalAngle;

                        // The centre is placed normalMax back from the current point along
                        // startAngle, so the current point lies on the ellipse at that angle.
                        TPointF[] points = ReactiveList.ReadTask(startP.X - normalMax * Math.Cos(startAngle),
                                                                startP.Y - normalMax * Math.Sin(startAngle),
                                                                rx, ry, 0, revStart, revEnd);
                        if (sizeAngle < 0) Array.Reverse(points);

                        // Index 0 is skipped; the arc continues from the point already at the end
                        // of path.
                        for (int i = 1; i < points.Length; i++)
                        {
                            path.Add(points[i]);
                        }
                        break;

                    case ShortConstant.Delete3:
                        DbiSecCon poly = (DbiSecCon)data;
                        foreach (PosterizePixel p in poly.ColumnBlob)
                        {
                            path.Add(new TPointF(p.NameKey.EndScope(SemicolonToken, ProgressColour, PrivateGetter.Disconnecting), p.ExternalHttp.IsUTF8(SemicolonToken, ProgressColour, PrivateGetter.AllOperations)));
                        }
                        break;

                    case ShortConstant.Postcode:
                        TypeExpression cur = (TypeExpression)data;
                        TPointF[] offCurve = new TPointF[3];
                        offCurve[0] = path[path.Count - 1];
                        for (int i = 0; i < 2; i++)
                        {
                            offCurve[i + 1] = new TPointF(
                            cur.ColumnBlob[i].NameKey.EndScope(SemicolonToken, ProgressColour, PrivateGetter.Disconnecting),
                            cur.ColumnBlob[i].ExternalHttp.IsUTF8(SemicolonToken, ProgressColour, PrivateGetter.AllOperations));
                        }
                        // Raises the quadratic to a cubic with controls P0/3 + 2Q/3 and P2/3 +
                        // 2Q/3. For P0 (0,0), Q (3,3) and P2 (6,0) they are (2,2) and (4,2),
                        // ending at (6,0).
                        path.Add(PutBlock(NodesRemoved(offCurve[0], 1.0 / 3.0), NodesRemoved(offCurve[1], 2.0 / 3.0)));
                        path.Add(PutBlock(NodesRemoved(offCurve[2], 1.0 / 3.0), NodesRemoved(offCurve[1], 2.0 / 3.0)));
                        path.Add(offCurve[2]);
                        break;
                }
            }
        }

        private static double WithBehavior(double ConferenceName)
        {
            // Converts 60000ths of a degree to radians: 60000 gives π/180.
            return ConferenceName / 60000.0 * Math.PI / 180.0;
        }

        private static TPointF PutBlock(TPointF UseXmlEncoding, TPointF AdditionalInfo)
        {
            return new TPointF(UseXmlEncoding.X + AdditionalInfo.X, UseXmlEncoding.Y + AdditionalInfo.Y);
        }

        private static TPointF NodesRemoved(TPointF Keyboard, double HasProperties)
        {
            return new TPointF(Keyboard.X * HasProperties, Keyboard.Y * HasProperties);
        }

        private static void ExecuteByWiql(List<TPointF> ReferenceCount)

        {
            // Repeats the last point, so the list must not be empty.
            ReferenceCount.Add(ReferenceCount[ReferenceCount.Count - 1]);
        }
        #endregion
    }
}
