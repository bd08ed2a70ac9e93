/*
 * Draws a shape from lists of path commands and returns the rectangle the shape reports for its
 * text. GetForeground passes every subpath to DummyEvent. DummyEvent calls GetIncrement to turn
 * the commands into point lists, then fills and strokes those lists through LockSlim. Every
 * evaluation in one call receives the same reference rectangle and Guid.
 */
using System;
using System.Collections.Generic;

using FlexCel.Core;

namespace FlexCel.Render
{
    internal class CountComparer: SocketProxy
    {
        public CountComparer(StringMatcher UpsilonChar, ExcelFile PropertyTest, TShapeProperties PropertyIdent, ProcSymIa64 VectorType, TUIRectangle CityDomains, double Rhs, TClippingStyle Size)
            : base(UpsilonChar, PropertyTest, PropertyIdent, VectorType, CityDomains, Rhs, Size)
        { }

        internal TUIRectangle GetForeground()
        {
            FakeRequest param = BodyBlock.ThisParam;
            // Each edge of Admins is multiplied by 12700 to form the reference rectangle that
            // coordinates are evaluated against.
            TDrawingRelativeRect R = new TDrawingRelativeRect(Admins.Left * 12700, Admins.Top * 12700, Admins.Right * 12700, Admins.Bottom * 12700);
            Guid innerGuid = Guid.NewGuid();

            foreach (CastTask sp in param.SutProvider)
            {
                DummyEvent(param, sp, R, innerGuid);
            }

            // With no OldPosition the shape's own bounds are returned; otherwise four evaluated
            // edges form the rectangle, which ProcessError then adjusts.
            if (param.OldPosition == null)
            {
                return Admins;
            }

            TUIRectangle ret = TUIRectangle.FromLTRB(param.OldPosition.TargetExt.ParseFatMethod(R, innerGuid, 0), 
                param.OldPosition.DockBarLeft.GetLocalVarSig(R, innerGuid, 0), 
                param.OldPosition.Definitions.ParseFatMethod(R, innerGuid, 0), 
                param.OldPosition.DefaultFlags.GetLocalVarSig(R, innerGuid, 0));

            ProcessError(ref ret, Admins, BodyBlock);
            return ret;
        }

        /// <summary>
        /// The pen is used only when sp.ReadIndex is set, and the brush only when the fill is not
        /// SpecificDomain.ElementType. When there is a pen, the extra GenerateSlug pass runs for
        /// each path, unless the command list held any close command.
        /// </summary>
        private void DummyEvent(FakeRequest param, CastTask sp, TDrawingRelativeRect R, Guid innerGuid)
        {

            List<List<TPointF>> total_path = new List<List<TPointF>>();

            bool ret = GetIncrement(sp, total_path, R, innerGuid);

            using (TUIBrush fillBrush = CommitNext(false, sp.Hash1))
            using (TUIPen penBrush = EnumDiffNumber())
            {
                TUIPen actualPen = sp.ReadIndex ? penBrush : null;
                TUIBrush actualBrush = sp.Hash1 != SpecificDomain.ElementType ? fillBrush : null;

                foreach (List<TPointF> path in total_path)
                {
                    TPointF[] outpath = path.ToArray();

                    BookmarkAdded(ref outpath, Admins, BodyBlock);

                    LockSlim.ModifyBy(actualPen, actualBrush, outpath, DateOnlyString); //If we do not have a pen, we need a brush to paint something.

                    if (actualPen != null && !ret)
                    {
                        TgaExporter.GenerateSlug(LockSlim, penBrush, BodyBlock, outpath, DateOnlyString);
                    }
                }
            }
        }

        /// <summary>
        /// After each start point, a segment adds its points in groups of three, the layout the
        /// quadratic case builds as two control points and an end point. Returns true when any
        /// close command appears. A move command must come first, since every other command reads
        /// currentPath.
        /// </summary>
        private static bool GetIncrement(CastTask sp, List<List<TPointF>> total_path, TDrawingRelativeRect R, Guid innerGuid)
        {
            bool ret = false;

            List<TPointF> currentPath = null;
            

            foreach (UrlModel v in sp.TrackerRaw)
            {
                switch (v.DirectCall)
            {
                // Close adds the current point, the first point and the first point again, a
                // straight segment back to the start.
                case CommandBus.IdlePool:
                    LineRight(currentPath);
                    
                    currentPath.Add(currentPath[0]); //closepath.
                    LineRight(currentPath);

                    ret = true; //immediate paint
                    break;

                case CommandBus.SpecialName:
                    total_path.Add(new List<TPointF>());
                    currentPath = total_path[total_path.Count - 1];

                    LeafClass m = (LeafClass)v;
                    currentPath.Add(new TPointF(m.Something.AbandonMessage.ParseFatMethod(R, innerGuid, sp.Iscarded), m.Something.Idxtype.GetLocalVarSig(R, innerGuid, sp.Location)));
                    break;

                // A line adds the current point, the target and the target again, so both control
                // points sit on the segment's ends.
                case CommandBus.IgnoreCase:
                  EventLogTarget vm = (EventLogTarget)v;

                  LineRight(currentPath);

                  currentPath.Add(new TPointF(vm.Vector.AbandonMessage.ParseFatMethod(R, innerGuid, sp.Iscarded), vm.Vector.Idxtype.GetLocalVarSig(R, innerGuid, sp.Location)));

                  LineRight(currentPath);
                    break;

                // An arc starts at the current point; w and h serve as the ellipse radii, and
                // angles are read as 60000ths of a degree.
                case CommandBus.Localizer:
                        MySpecificDto pa = (MySpecificDto) v;

                        TPointF startPt = currentPath[currentPath.Count - 1];
                        double w = pa.ReadingMode.BreakWords(R, innerGuid, sp.Iscarded, R.Width);
                        double h = pa.Faulted.BreakWords(R, innerGuid, sp.Location, R.Height);
                        
                        double startAngle = NameStyle(pa.InsertCommand.PossibleNames(0, R, innerGuid));
                        double stAng = NameStyle(pa.EndConstructor.PossibleNames(0, R, innerGuid));
                        double stExt = startAngle + stAng;
                        bool isCounterClockwise = stAng < 0;

                        // Both branches pass the smaller angle first; for a negative sweep the
                        // result is reversed so the points still run away from the current point.
                        double swingDegrees = isCounterClockwise ? stExt : startAngle;
                        double startDegrees = isCounterClockwise ? startAngle : stExt;

                        // toCenter is the ellipse radius at startAngle, w*h / sqrt(h²cos² +
                        // w²sin²); stepping back along that angle from startPt gives the center.
                        // For w = h = 10 the ratio is 10 and toCenter is 10; a zero ratio puts the
                        // center at startPt.
                        double ratio = Math.Sqrt((h * h) * Math.Cos(startAngle) * Math.Cos(startAngle) + (w * w) * Math.Sin(startAngle) * Math.Sin(startAngle));

                        double toCenter = ratio <= 0? 0 : (w * h) / ratio;
                        TPointF[] arc = NullableGuid.ConvertCall(startPt.X - toCenter * Math.Cos(startAngle), startPt.Y - toCenter * Math.Sin(startAngle), w, h, 0, swingDegrees, startDegrees);

                        if (isCounterClockwise)
                        {
                            Array.Reverse(arc);
                        }
                        
                        // arc[0] is skipped because it lies at startAngle, the point the path
                        // already ends on.
                        for (int i = 1; i < arc.Length; i++)
                        {
                            currentPath.Add(arc[i]);
                        }
                    
                    break;

                // Cubic points are appended as they are.
                case CommandBus.InvalidScope:
                        NamedEnum bz = (NamedEnum)v;
                        foreach (PathIsNull cb in bz.InputStream)
                        {
                            currentPath.Add(new TPointF(cb.AbandonMessage.ParseFatMethod(R, innerGuid, sp.Iscarded), cb.Idxtype.GetLocalVarSig(R, innerGuid, sp.Location)));
                        }
                    break;

                // Converts a quadratic curve to a cubic one: each control point is one third of an
                // end point plus two thirds of the quadratic control point. For start (0,0),
                // control (3,3) and end (6,0) this adds (2,2), (4,2) and (6,0).
                case CommandBus.ByRefSym:
                        SplatterBrush cmd = (SplatterBrush) v;
                        TPointF[] th = new TPointF[3];
                        th[0] = currentPath[currentPath.Count - 1];
                        for (int i = 0; i < 2; i++)
                        {
                           th[i + 1] = new TPointF( cmd.InputStream[i].AbandonMessage.ParseFatMethod(R, innerGuid, sp.Iscarded), cmd.InputStream[i].Idxtype.GetLocalVarSig(R, innerGuid, sp.Location));
                        }

							currentPath.Add(FastMethod(CloseAll(th[0], 1 / 3.0), CloseAll(th[1], 2 / 3.0)));
							currentPath.Add(FastMethod(CloseAll(th[2], 1 / 3.0), CloseAll(th[1], 2 / 3.0)));
							currentPath.Add(th[2]);

							break;
					}
				}

            return ret;
        }

        /// <summary>
        /// Example: 5400000 / 60000 = 90 degrees, about 1.5708 radians.
        /// </summary>
        private static double NameStyle(double value)
        {
            return value / 60000.0 * Math.PI / 180.0;
        }

        private static TPointF FastMethod(TPointF a, TPointF b)
        {
            return new TPointF(a.X + b.X, a.Y + b.Y);
        }

        private static TPointF CloseAll(TPointF output, double size)
        {
            return new TPointF(output.X * size, output.Y * size);
        }

        /// <summary>
        /// Repeats the last point; the list must not be empty.
        /// </summary>
        private static void LineRight(List<TPointF> obj)
        {
            obj.Add(obj[obj.Count - 1]);
        }
    }
}
