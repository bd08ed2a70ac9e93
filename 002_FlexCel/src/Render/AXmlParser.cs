/*
 * Works out a shape's geometry and draws its paths, then returns a rectangle read from that
 * geometry. GetTextRun scales TabControl1 into page bounds and makes a fresh Guid. The same bounds
 * and Guid are passed to every geometry evaluation. AppendPrintTo runs first and may reset two
 * callout adjust values. BeginPutBlock then draws each path, using EndFile to turn path commands
 * into point lists made from Bezier-style triples. The rectangle comes from the NotExtended
 * guides, and TabControl1 is returned when those are absent.
 */
using System;

using System.Collections.Generic;
using FlexCel.Core;


namespace FlexCel.Render
{
    /// <summary>
    /// Parse shapes. This is a private class, final users should use the PrintSpritzer or DisplaySpritzer classes instead.
    /// </summary>
	internal class AXmlParser: SpritePackage
	{
        public AXmlParser(Action2 act, ExcelFile xls, TShapeProperties shapeDefault, InfoModule info, TUIRectangle anchor, TUIRectangle pageLinkedRect, double horizontalZoom, TClippingStyle clippingStyle, bool antialias)
            : base(act, xls, shapeDefault, info, anchor, pageLinkedRect, horizontalZoom, clippingStyle, antialias)
		{
		}

        /// <summary>
        /// Returns TabControl1 unchanged when the geometry has no NotExtended guides. Otherwise it
        /// builds the rectangle from the left/right (FixedStatement) and top/bottom
        /// (SetConstructor) guides of NotExtended, then passes it through GetValidators.
        /// </summary>
        internal TUIRectangle GetTextRun()
		{
            MatchName textWriter = ThisBinding.JumpList;
            // Each edge of TabControl1 is multiplied by 12700, so a Left of 2 becomes 25400. These
            // scaled units are the ones the geometry guides are evaluated in.
            TDrawingRelativeRect pageBounds = new TDrawingRelativeRect(TabControl1.Left * 12700.0, TabControl1.Top * 12700.0, TabControl1.Right * 12700.0, TabControl1.Bottom * 12700.0);
            Guid textCookiePath = Guid.NewGuid();

            // Runs before any path or guide is evaluated, so the adjusted callout values are used
            // everywhere below.
            AppendPrintTo(ThisBinding.ShapeType, textWriter, textCookiePath, ref pageBounds);

            // Shapes of type TextPlainText skip drawing but still get the rectangle computed
            // below.
            if (ThisBinding.ShapeType != TShapeType.TextPlainText)
            {
                foreach (DataStrategy paths in textWriter.Width)
                {
                    BeginPutBlock(textWriter, paths, pageBounds, textCookiePath);
                }
            }
            if (textWriter.NotExtended == null) return TabControl1; //There are no visible shapes on this shape.

            var blockBounds = TUIRectangle.FromLTRB(textWriter.NotExtended.LockOnInsert.FixedStatement(pageBounds, textCookiePath, 0), textWriter.NotExtended.SlaveOk.SetConstructor(pageBounds, textCookiePath, 0),
                textWriter.NotExtended.AvailableBytes.FixedStatement(pageBounds, textCookiePath, 0), textWriter.NotExtended.ARGLIST.SetConstructor(pageBounds, textCookiePath, 0));
            GetValidators(ref blockBounds, TabControl1, ThisBinding);
            return blockBounds;
        }

        /// <summary>
        /// Only affects the wedge callout types; every other shape type returns without changes.
        /// Both adjust values are evaluated first, and they are overwritten only when the callout
        /// point lies inside the shape.
        /// </summary>
        private void AppendPrintTo(TShapeType shapeType, MatchName lookupStream, Guid myCookie, ref TDrawingRelativeRect pageBounds)
        {
            if (shapeType == TShapeType.WedgeRoundRectangleCallout || shapeType == TShapeType.WedgeRectCallout)
            {
                double bx = lookupStream.StateExecuting[0].PollRate.GetLineIndent(0, pageBounds, myCookie);
                double by = lookupStream.StateExecuting[1].PollRate.GetLineIndent(0, pageBounds, myCookie);
                // Keeps the values unless both lie strictly between -50000 and 50000. For example,
                // (10000, -20000) is reset, but (60000, 0) is kept.
                if (!(bx > -50000 && bx < 50000
                    && by > -50000 && by < 50000))
                    return;

                // Index 0 is set to 50000 and index 1 to 0.
                lookupStream.StateExecuting[0].TestAscending2(myCookie, 50000);
                lookupStream.StateExecuting[1].TestAscending2(myCookie, 0);
                return;
            }

            if (shapeType == TShapeType.WedgeEllipseCallout)
            {
                double bx = lookupStream.StateExecuting[0].PollRate.GetLineIndent(0, pageBounds, myCookie);
                double by = lookupStream.StateExecuting[1].PollRate.GetLineIndent(0, pageBounds, myCookie);
                double bx2 = bx * bx;
                double by2 = by * by;
                // 25E8 is 50000 squared, so the test below checks whether the point lies inside a
                // circle of radius 50000. For example, (30000, 30000) gives 1.8E9, which is below
                // the limit, so it is reset to (0, 50000).
                double r2 = 25E8;
                if (r2 == 0) return;
                if (bx2 + by2 >= r2) return;
                lookupStream.StateExecuting[0].TestAscending2(myCookie, 0);
                lookupStream.StateExecuting[1].TestAscending2(myCookie, 50000);
                return;
            }

        }

        /// <summary>
        /// Converts one path to point arrays and draws them in a single call. Each array goes
        /// through AddParameter, which may replace it before drawing. The pen and brush are
        /// disposed after the call.
        /// </summary>
        private void BeginPutBlock(MatchName paintableStream, DataStrategy lineList, TDrawingRelativeRect blockRect, Guid printCookie)
        {
            List<List<TPointF>> lists = new List<List<TPointF>>();
            List<bool> closed = new List<bool>();
            EndFile(lineList, lists, blockRect, printCookie, closed);

            using (TUIBrush fill2 = GetLines2(false, lineList.Packages))
            using (TUIPen linePen = TestCeil())
            {
                // An outline is drawn only when VaryByType is set, and no fill is used when
                // Packages equals ScopeProps.IntKey.
                TUIPen pen = lineList.VaryByType ? linePen : null;
                TUIBrush fillBrush = lineList.Packages == ScopeProps.IntKey ? null : fill2;
                TPointF[][] linePointsFromList = new TPointF[lists.Count][];
                for (int i = 0; i < lists.Count; i++)
                {
                    TPointF[] linePointsRawData = lists[i].ToArray();
                    AddParameter(ref linePointsRawData, TabControl1, ThisBinding);
                    linePointsFromList[i] = linePointsRawData;
                }

                // The closed flags line up with the point arrays by index, because EndFile adds
                // one flag for each list it starts.
                LockObject.IsLocalUrl(pen, fillBrush, linePointsFromList, closed.ToArray(), ChainLinks);
            }

        }


        /// <summary>
        /// Walks the path commands in order and adds one point list and one closed flag for each
        /// Escalate command. Every other command writes to the most recent list, so the path must
        /// begin with Escalate; otherwise currentList is null or closed is empty. Command kinds not
        /// listed here are ignored.
        /// </summary>
        private static void EndFile(DataStrategy my, List<List<TPointF>> lists, TDrawingRelativeRect bounds, Guid myCookie, List<bool> closed)
        {
            List<TPointF> currentList = null;


            foreach (BlobType h in my.ClrTypes)
            {
                switch (h.EmailTextBox)
                {
                    // Marks the current subpath as closed. The first point is not added again.
                    case MvxReference.CsharpTreeView:
                        {
                            closed[closed.Count - 1] = true;
                            break;
                        }
                    case MvxReference.Escalate:
                        {
                            lists.Add(new List<TPointF>());
                            closed.Add(false);
                            currentList = lists[lists.Count - 1];
                            MediaType moveTo = (MediaType)h;

                            currentList.Add(new TPointF(moveTo.After.ChunkRecs.FixedStatement(bounds, myCookie, my.Created), moveTo.After.EmailTypeUri.SetConstructor(bounds, myCookie, my.Event7prepare)));
                            break;
                        }
                    // A straight line is stored as a degenerate Bezier triple: the previous point
                    // repeated, the target, then the target repeated. From (0,0) to (10,0), the
                    // list gains (0,0), (10,0), (10,0).
                    case MvxReference.WriteThrough:
                        {
                            ConsoleSpinner lineTo = (ConsoleSpinner)h;
                            LoadMembers(currentList);
                            currentList.Add(new TPointF(lineTo.TypeRef.ChunkRecs.FixedStatement(bounds, myCookie, my.Created), lineTo.TypeRef.EmailTypeUri.SetConstructor(bounds, myCookie, my.Event7prepare)));
                            LoadMembers(currentList);
                            break;
                        }
                    // Draws an elliptical arc that begins at the current point. Radii a and b come
                    // from the bounds width and height. Start and sweep angles are converted to
                    // radians.
                    case MvxReference.StateArray:
                        {
                            TileEffect arc = (TileEffect)h;
                            TPointF start = currentList[currentList.Count - 1];

                            double a = arc.ScriptEngine.WriteAndRead(bounds, myCookie, my.Created, bounds.Width);
                            double b = arc.Username.WriteAndRead(bounds, myCookie, my.Event7prepare, bounds.Height);
                            double startAngle = RenameFolder(arc.MethodName.GdkColorAlpha(0, bounds, myCookie));
                            double sweepAngle = RenameFolder(arc.FIsAliased.GdkColorAlpha(0, bounds, myCookie));
                            double endAngle = startAngle + sweepAngle;
                            // With a negative sweep the angles are swapped, so GetFromTo always
                            // gets an increasing range. The result is reversed afterwards so the
                            // points still run from the start angle.
                            bool seppuku = sweepAngle < 0;

                            double beginAngle = seppuku ? endAngle : startAngle;
                            double finalAngle = seppuku ? startAngle : endAngle;

                            //calculate center
                            double ex = Math.Sqrt(b * b * Math.Cos(startAngle) * Math.Cos(startAngle) + a * a * Math.Sin(startAngle) * Math.Sin(startAngle));
                            // Uses the polar radius of an ellipse at startAngle, ab/sqrt(b²cos² +
                            // a²sin²). The center is then the start point minus that radius along
                            // startAngle. With a = b = 100 the radius is 100. A zero ex gives a
                            // radius of 0, so the center is the start point.
                            double sy = ex <= 0 ? 0 : a * b / ex;
                            TPointF[] ovalLine = ToolBarItem.GetFromTo(start.X - sy * Math.Cos(startAngle), start.Y - sy * Math.Sin(startAngle), a, b, 0, beginAngle, finalAngle);
                            if (seppuku) Array.Reverse(ovalLine);
                            // Index 0 of the generated arc is not added.
                            for (int t = 1; t < ovalLine.Length; t++)
                                currentList.Add(ovalLine[t]);

                            break;
                        }
                    case MvxReference.MockConfig:
                        {
                            LocalVarSig moveTo = (LocalVarSig)h;
                            foreach (FakeConsumer b in moveTo.ThisParam)
                                currentList.Add(new TPointF(b.ChunkRecs.FixedStatement(bounds, myCookie, my.Created), b.EmailTypeUri.SetConstructor(bounds, myCookie, my.Event7prepare)));
                            break;
                        }
                    // Raises a quadratic curve to a cubic one. The control points are p0/3 +
                    // 2·p1/3 and p2/3 + 2·p1/3, followed by the end point p2. For p0=(0,0),
                    // p1=(3,3), p2=(6,0), this adds (2,2), (4,2), (6,0).
                    case MvxReference.NoOverwrite:
                        {
                            CecilPdbAddin curveTo = (CecilPdbAddin)h;
                            TPointF[] points = new TPointF[3];
                            points[0] = currentList[currentList.Count - 1];
                            for (int t = 0; t < 2; t++)
                                points[t + 1] = new TPointF(curveTo.ThisParam[t].ChunkRecs.FixedStatement(bounds, myCookie, my.Created), curveTo.ThisParam[t].EmailTypeUri.SetConstructor(bounds, myCookie, my.Event7prepare));

                            currentList.Add(IsOptimized(TheActionName(points[0], 1.0 / 3), TheActionName(points[1], 2.0 / 3)));
                            currentList.Add(IsOptimized(TheActionName(points[2], 1.0 / 3), TheActionName(points[1], 2.0 / 3)));
                            currentList.Add(points[2]);
                            break;
                        }
                }//switch

            }

        }

        /// <summary>
        /// Divides by 60000 to get degrees, then converts to radians. For example, 5400000 becomes
        /// 90 degrees, which is π/2.
        /// </summary>
        private static double RenameFolder(double FirstSegment)
        {
            return FirstSegment / 60000.0 * Math.PI / 180;
        }

        private static TPointF IsOptimized(TPointF p1, TPointF p2)
        {
            return new TPointF(p1.X + p2.X, p1.Y + p2.Y);
        }

        private static TPointF TheActionName(TPointF p1, double k)
        {
            return new TPointF(p1.X * k, p1.Y * k);
        }

        /// <summary>
        /// Repeats the last point. The list must not be empty.
        /// </summary>
        private static void LoadMembers(List<TPointF> p)
        {
            p.Add(p[p.Count - 1]);
        }


    }  



}
