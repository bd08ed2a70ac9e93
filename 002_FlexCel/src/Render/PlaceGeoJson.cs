using System;
using FlexCel.Core;
using System.IO;
using System.Drawing.Drawing2D;
#if COREFONTS
using FlxFont = FlexCel.Drawing.FlxFont;
#elif (WPF)
using FlxFont = System.Windows.Media.FontFamily;
#else
using FlxFont = System.Drawing.Font;
#endif
using FlexCel.Pdf;
using System.Drawing;

namespace FlexCel.Render
{
    internal class PlaceGeoJson
    {
        private readonly IFlxGraphics Xls;
        private readonly double Zoom;
        const double ArrowKnobSizePct = 0.5;

        public PlaceGeoJson(IFlxGraphics Xls, double Zoom)
        {
            this.Xls = Xls;
            this.Zoom = Zoom;
        }

        public void ReplaceAll(double Padding, bool AddCombinedInserts, TUIRectangle ClippingRectangle, TDrawingConditionalFormatDataBar DataBar)
        {
            double PDFPadding = 0;
            if (this.Zoom > 1) PDFPadding = Padding;
            else PDFPadding = Padding * this.Zoom;

            TUIRectangle r = DataBar.Rectangle;
            double fillWidth = (ClippingRectangle.Width - PDFPadding * 2) * r.Width;
            if (fillWidth < 0) return;
            if (DataBar.AxisColor.IsEmpty && fillWidth == 0) return;

            double fillHeight = (ClippingRectangle.Height - PDFPadding * 2) * r.Height;
            if (fillHeight <= 0) return;

            TUIRectangle rFill = new TUIRectangle(ClippingRectangle.Left + PDFPadding + (ClippingRectangle.Width - PDFPadding * 2) * r.Left,
                ClippingRectangle.Top + PDFPadding + (ClippingRectangle.Height - PDFPadding * 2) * r.Top,
                fillWidth,
                fillHeight);


            Xls.SetClipReplace(ClippingRectangle);
            if (fillWidth > 0)
            {
                using (TUIPen pen = FillBorderPen(DataBar.BorderColor, AddCombinedInserts))
                using (TUIBrush brush = FillFillBrush(rFill, DataBar.FillColor, DataBar.IsGradient, DataBar.IsRightToLeft))
                {
                    Xls.DrawAndFillRectangle(pen, brush, rFill.Left, rFill.Top, rFill.Width, rFill.Height);
                }
            }

            if (!DataBar.AxisColor.IsEmpty)
            {
                using (TUIPen pen2 = TUIPen.Create(DataBar.AxisColor, ArrowKnobSizePct))
                {
                    pen2.DashStyle = TUIDashStyle.Dot;

                    double axisPos = DataBar.IsRightToLeft ? DataBar.Rectangle.Right : DataBar.Rectangle.Left;

                    double x = ClippingRectangle.Left + PDFPadding + (ClippingRectangle.Width - 2 * PDFPadding) * axisPos;
                    Xls.DrawLine(pen2, x, ClippingRectangle.Top, x, ClippingRectangle.Bottom);
                }
            }
        }

        private TUIPen FillBorderPen(TUIColor BorderColor, bool AddCombinedInserts)
        {
            if (BorderColor.IsEmpty || AddCombinedInserts) return null;
            return TUIPen.Create(BorderColor, ArrowKnobSizePct);
        }

        private TUIBrush FillFillBrush(TUIRectangle r, TUIColor FillColor, bool IsGradient, bool IsRightToLeft)
        {
            if (FillColor.IsEmpty) return null;
            if (IsGradient)
            {
                if (IsRightToLeft) return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(255, 255, 255), FillColor, 0, false);
                else return TUILinearGradientBrush.Create(r, FillColor, TUIColor.FromArgb(255, 255, 255), 0, false);
            }
            return TUISolidBrush.Create(FillColor);
        }

        public void SetStatus(TUIRectangle r, TCondFmtIconSet IconSet, int IconType)
        {
            switch (IconSet)
            {
                case TCondFmtIconSet.Set3Arrows:
                    Draw3Arrows(r, IconType);
                    break;

                case TCondFmtIconSet.Set3ArrowsGray:
                    Draw3ArrowsGray(r, IconType);
                    break;

                case TCondFmtIconSet.Set3Flags:
                    Draw3Flags(r, IconType);
                    break;

                case TCondFmtIconSet.Set3TrafficLights1:
                    Draw3TrafficLights1(r, IconType);
                    break;

                case TCondFmtIconSet.Set3TrafficLights2:
                    Draw3TrafficLights2(r, IconType);
                    break;

                case TCondFmtIconSet.Set3Signs:
                    Draw3Signs(r, IconType);
                    break;

                case TCondFmtIconSet.Set3Symbols:
                    Draw3Symbols(r, IconType);
                    break;

                case TCondFmtIconSet.Set3Symbols2:
                    Draw3Symbols2(r, IconType);
                    break;

                case TCondFmtIconSet.Set4Arrows:
                    Draw4Arrows(r, IconType);
                    break;

                case TCondFmtIconSet.Set4ArrowsGray:
                    Draw4ArrowsGray(r, IconType);
                    break;

                case TCondFmtIconSet.Set4RedToBlack:
                    Draw4RedToBlack(r, IconType);
                    break;

                case TCondFmtIconSet.Set4Rating:
                    Draw4Rating(r, IconType);
                    break;

                case TCondFmtIconSet.Set4TrafficLights:
                    Draw4TrafficLights(r, IconType);
                    break;

                case TCondFmtIconSet.Set5Arrows:
                    Draw5Arrows(r, IconType);
                    break;

                case TCondFmtIconSet.Set5ArrowsGray:
                    Draw5ArrowsGray(r, IconType);
                    break;

                case TCondFmtIconSet.Set5Rating:
                    Draw5Rating(r, IconType);
                    break;

                case TCondFmtIconSet.Set5Quarters:
                    Draw5Quarters(r, IconType);
                    break;

                case TCondFmtIconSet.Set3Triangles:
                    Draw3Triangles(r, IconType);
                    break;

                case TCondFmtIconSet.Set3Stars:
                    Draw3Stars(r, IconType);
                    break;

                case TCondFmtIconSet.Set5Boxes:
                    Draw5Boxes(r, IconType);
                    break;
            }
        }

        private void Draw3Arrows(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                Draw3ArrowIcon(IconType, pen, brush, r);
            }
        }

        private void Draw3ArrowsGray(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = GrayBrush(r))
            using (TUIPen pen = GrayPen())
            {
                Draw3ArrowIcon(IconType, pen, brush, r);
            }
        }

        private void Draw3Flags(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                DrawFlag(pen, brush, r);
            }
        }

        private void Draw3TrafficLights1(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                DrawCircle(pen, brush, r);
            }
        }

        private void Draw3TrafficLights2(TUIRectangle r, int IconType)
        {
            using (TUIPen pen1 = TUIPen.Create(Colors.Black, Zoom))
            {
                DrawRoundedBox(pen1, Xls.BrushesBlack, r);
            }

            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                DrawCircle(pen, brush, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
            }
        }

        private void Draw3Signs(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                Draw3SignsIcon(IconType, pen, brush, r);
            }
        }

        private void Draw3Symbols(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                Draw3SymbolsIcon(IconType, pen, brush, r);
            }
        }

        private void Draw3Symbols2(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                Draw3Symbols2Icon(IconType, pen, brush, r);
            }
        }

        private void Draw4Arrows(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ArrowBrush4(r, IconType))
            using (TUIPen pen = ArrowPen4(IconType))
            {
                Draw4ArrowIcon(IconType, pen, brush, r);
            }
        }

        private void Draw4ArrowsGray(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = GrayBrush(r))
            using (TUIPen pen = GrayPen())
            {
                Draw4ArrowIcon(IconType, pen, brush, r);
            }
        }

        private void Draw4RedToBlack(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = RedToBlackBrush(IconType))
            using (TUIPen pen = RedToBlackPen(IconType))
            {
                DrawCircle(pen, brush, r);
            }
        }

        private void Draw4Rating(TUIRectangle r, int IconType)
        {
            using (TUIPen pen1 = BluePen())
            using (TUIPen pen2 = LightGrayPen())
            using (TUIBrush fill1 = BlueBrush(r))
            using (TUIBrush fill2 = LightGrayBrush())
            {
                DrawRatingBars(r, IconType + 1, pen1, pen2, fill1, fill2);
            }
        }

        private void Draw4TrafficLights(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = TrafficLightBrush4(r, IconType))
            using (TUIPen pen = TrafficLightPen4(IconType))
            {
                DrawCircle(pen, brush, r);
            }
        }

        private void Draw5Arrows(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ArrowBrush5(r, IconType))
            using (TUIPen pen = ArrowPen5(IconType))
            {
                Draw5ArrowIcon(IconType, pen, brush, r);
            }
        }

        private void Draw5ArrowsGray(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = GrayBrush(r))
            using (TUIPen pen = GrayPen())
            {
                Draw5ArrowIcon(IconType, pen, brush, r);
            }
        }

        private void Draw5Rating(TUIRectangle r, int IconType)
        {
            using (TUIPen pen1 = BluePen())
            using (TUIPen pen2 = LightGrayPen())
            using (TUIBrush fill1 = BlueBrush(r))
            using (TUIBrush fill2 = LightGrayBrush())
            {
                DrawRatingBars(r, IconType, pen1, pen2, fill1, fill2);
            }
        }

        private void Draw5Quarters(TUIRectangle r, int IconType)
        {
            TUIColor col = TUIColor.FromArgb(50 + 30, 50 + 30, 50 + 30);
            using (TUISolidBrush greyBrush = TUISolidBrush.Create(col))
            using (TUIPen pen = DefinePen(col))
            {
                switch (IconType)
                {
                    case 0:
                        DrawCircle(pen, Xls.BrushesWhite, r);
                        break;
                    case 1:
                        DrawCircle(pen, Xls.BrushesWhite, r);
                        DrawPie(null, greyBrush, r, -Math.PI / 2, 0);
                        break;
                    case 2:
                        DrawCircle(pen, Xls.BrushesWhite, r);
                        DrawPie(null, greyBrush, r, -Math.PI / 2, Math.PI / 2);
                        break;
                    case 3:
                        DrawCircle(pen, Xls.BrushesWhite, r);
                        DrawPie(null, greyBrush, r, -Math.PI / 2, Math.PI);
                        break;
                    case 4:
                        DrawCircle(pen, greyBrush, r);
                        break;
                }
            }
        }

        private void Draw3Triangles(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = ColorBrush3(r, IconType))
            using (TUIPen pen = ColorPen3(IconType))
            {
                Draw3TrianglesIcon(IconType, pen, brush, r);
            }
        }

        private void Draw3Stars(TUIRectangle r, int IconType)
        {
            using (TUIBrush brush = YellowBrush(r))
            using (TUIPen pen = YellowPen())
            using (TUIPen grayPen = LightGrayPen())
            {
                Draw3StarsIcon(IconType, grayPen, pen, brush, r);
            }
        }

        private void Draw5Boxes(TUIRectangle r, int IconType)
        {
            using (TUIPen pen1 = BluePen())
            using (TUIPen pen2 = LightGrayPen())
            using (TUIBrush fill1 = BlueBrush(r))
            using (TUIBrush fill2 = LightGrayBrush())
            {
                DrawBoxes(r, IconType, pen1, pen2, fill1, fill2);
            }
        }

        private TUIBrush BlackBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, true);
        }

        private TUIPen BlackPen()
        {
            return DefinePen(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush BlueBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(77, 130, 184), TUIColor.FromArgb(87, 140, 194), -45, true);
        }

        private TUIPen BluePen()
        {
            return DefinePen(TUIColor.FromArgb(50 + 7, 110, 164));
        }

        private TUIPen GrayPen()
        {
            return DefinePen(TUIColor.FromArgb(64, 64, 64));
        }

        private TUIBrush GrayBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, true);
        }

        private TUIPen LightGrayPen()
        {
            return DefinePen(TUIColor.FromArgb(162, 162, 162));
        }

        private TUIBrush LightGrayBrush()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        private TUIPen RedPen()
        {
            return DefinePen(TUIColor.FromArgb(144, 39, 27));
        }

        private TUIPen DefinePen(TUIColor c)
        {
            return TUIPen.Create(c, ArrowKnobSizePct * Zoom);
        }

        private TUIPen DefinePen(TUIColor c, double width)
        {
            return TUIPen.Create(c, width);
        }

        private TUIBrush RedBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(216, 99, 68), TUIColor.FromArgb(226, 109, 78), -45, true);
        }

        private TUIPen GreenPen()
        {
            return DefinePen(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GreenBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(118, 167, 151), TUIColor.FromArgb(128, 177, 161), -45, true);
        }

        private TUIPen YellowPen()
        {
            return DefinePen(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush YellowBrush(TUIRectangle r)
        {
            return TUILinearGradientBrush.Create(r, TUIColor.FromArgb(234, 194, 130), TUIColor.FromArgb(244, 204, 140), -45, true);
        }

        private TUIPen ColorPen3(int IconType)
        {
            switch (IconType)
            {
                case 0:
                    return RedPen();
                case 1:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        private TUIBrush ColorBrush3(TUIRectangle r, int IconType)
        {
            switch (IconType)
            {
                case 0:
                    return RedBrush(r);
                case 1:
                    return YellowBrush(r);
                default:
                    return GreenBrush(r);
            }
        }

        private TUIPen ArrowPen4(int IconType)
        {
            if (IconType == 0) return RedPen();
            if (IconType == 1 || IconType == 2) return YellowPen();
            return GreenPen();
        }

        private TUIBrush ArrowBrush4(TUIRectangle r, int IconType)
        {
            if (IconType == 0) return RedBrush(r);
            if (IconType == 1 || IconType == 2) return YellowBrush(r);
            return GreenBrush(r);
        }

        private TUIPen TrafficLightPen4(int IconType)
        {
            switch (IconType)
            {
                case 0:
                    return BlackPen();
                case 1:
                    return RedPen();
                case 2:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        private TUIBrush TrafficLightBrush4(TUIRectangle r, int IconType)
        {
            switch (IconType)
            {
                case 0:
                    return BlackBrush(r);
                case 1:
                    return RedBrush(r);
                case 2:
                    return YellowBrush(r);
                default:
                    return GreenBrush(r);
            }
        }

        private TUIPen ArrowPen5(int IconType)
        {
            if (IconType == 0) return RedPen();
            if (IconType >= 1 && IconType <= 3) return YellowPen();
            return GreenPen();
        }

        private TUIBrush ArrowBrush5(TUIRectangle r, int IconType)
        {
            if (IconType == 0) return RedBrush(r);
            if (IconType >= 1 && IconType <= 3) return YellowBrush(r);
            return GreenBrush(r);
        }

        private TUIBrush RedToBlackBrush(int IconType)
        {
            switch (IconType)
            {
                case 0:
                    return TUISolidBrush.Create(TUIColor.FromArgb(80, 80, 80));
                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(177, 177, 177));
                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(237, 185, 171));
                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(216, 99, 68));
            }
        }

        private TUIPen RedToBlackPen(int IconType)
        {
            int delta = 20;
            switch (IconType)
            {
                case 0:
                    return DefinePen(TUIColor.FromArgb(80 - delta, 80 - delta, 80 - delta));
                case 1:
                    return DefinePen(TUIColor.FromArgb(177 - delta, 177 - delta, 177 - delta));
                case 2:
                    return DefinePen(TUIColor.FromArgb(237 - delta, 185 - delta, 171 - delta));
                default:
                    return DefinePen(TUIColor.FromArgb(216 - delta, 99 - delta, 68 - delta));
            }
        }

        private static TPointF[] GetPoints(TUIRectangle r, int[] points, double maxcoord)
        {
            TPointF[] ret = new TPointF[points.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                double left = r.Left + points[i * 2] * r.Width / maxcoord;
                ret[i] = new TPointF(left, r.Top + points[i * 2 + 1] * r.Height / maxcoord);
            }
            return ret;
        }

        private static TPointF[] ReverseArrow(TUIRectangle r, int[] points, double maxcoord, bool isClosed)
        {
            TPointF[] ret = new TPointF[points.Length / 2 + 2];
            for (int i = 0; i < ret.Length - 2; i++)
            {
                double left = isClosed ? r.Right - points[i * 2] * r.Width / maxcoord : r.Left + points[i * 2] * r.Width / maxcoord;
                ret[i] = new TPointF(left, r.Top + points[i * 2 + 1] * r.Height / maxcoord);
            }
            ret[ret.Length - 2] = ret[0];
            ret[ret.Length - 1] = new TPointF(ret[0].X, r.Top + r.Height / 2);
            return ret;
        }

        private static TPointF[] GetHalfArrow(TUIRectangle r, int[] points, double maxcoord)
        {
            TPointF[] ret = new TPointF[points.Length - 2];
            for (int i = 0; i < points.Length / 2; i++)
            {
                double left = r.Left + points[i * 2] * r.Width / maxcoord;
                ret[i] = new TPointF(left, r.Top + points[i * 2 + 1] * r.Height / maxcoord);
            }

            for (int i = 1; i < points.Length / 2 - 1; i++)
            {
                double left = r.Right - points[i * 2] * r.Width / maxcoord;
                ret[ret.Length - i] = new TPointF(left, r.Top + points[i * 2 + 1] * r.Height / maxcoord);
            }
            return ret;
        }

        private void DrawArrowDown(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            Xls.DrawAndFillPolygon(pen, brush, ArrowPoints(r));
        }

        private static TPointF[] ArrowPoints(TUIRectangle r)
        {
            return GetPoints(r, new int[] { 25, 0, 39, 0, 39, 40, 58, 20, 58, 40, 32, 64, 6, 40, 6, 20, 25, 40 }, 64);
        }

        private void DrawArrowUp(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            RotateArrow(pen, brush, r, 180);
        }

        private void DrawArrowRight(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            RotateArrow(pen, brush, r, -90);
        }

        private void RotateArrow(TUIPen pen, TUIBrush brush, TUIRectangle r, double angle)
        {
            TPointF[] points = ArrowPoints(r);

            double cosAngle = Math.Cos(angle * Math.PI / 180);
            double sinAngle = Math.Sin(angle * Math.PI / 180);
            double ox = r.Left + r.Width / 2;
            double oy = r.Top + r.Height / 2;
            TPointF[] newPoints = new TPointF[points.Length];
            for (int i = 0; i < points.Length; i++)
            {
                double x = points[i].X;
                double y = points[i].Y;
                double relX = x - ox;
                double relY = y - oy;
                double newRelX = relX * cosAngle - relY * sinAngle;
                double newRelY = relX * sinAngle + relY * cosAngle;
                newPoints[i] = new TPointF(ox + newRelX, oy + newRelY);
            }

            Xls.DrawAndFillPolygon(pen, brush, newPoints);
        }

        private void Draw3ArrowIcon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawArrowDown(pen, brush, r);
                    break;
                case 1:
                    DrawArrowRight(pen, brush, r);
                    break;
                case 2:
                    DrawArrowUp(pen, brush, r);
                    break;
            }
        }

        private void Draw4ArrowIcon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawArrowDown(pen, brush, r);
                    break;
                case 1:
                    RotateArrow(pen, brush, r, -45);
                    break;
                case 2:
                    RotateArrow(pen, brush, r, -135);
                    break;
                case 3:
                    DrawArrowUp(pen, brush, r);
                    break;
            }
        }

        private void Draw5ArrowIcon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawArrowDown(pen, brush, r);
                    break;
                case 1:
                    RotateArrow(pen, brush, r, -45);
                    break;
                case 2:
                    DrawArrowRight(pen, brush, r);
                    break;
                case 3:
                    RotateArrow(pen, brush, r, -135);
                    break;
                case 4:
                    DrawArrowUp(pen, brush, r);
                    break;
            }
        }

        private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double dx = r.Width / 8;
            double dy = r.Height / 8;
            double poleWidth = dx / 2;
            double offset;
            using (TUIPen polePen = DefinePen(TUIColor.FromArgb(80, 80, 80), poleWidth))
            {
                Xls.DrawLine(polePen, r.Left + dx, r.Top, r.Left + dx, r.Bottom);
            }
            offset = poleWidth + 0.25;
            Xls.DrawAndFillPolygon(pen, brush, new TPointF[] { new TPointF(r.Left + dx + offset, r.Top + 0.5 * Zoom), new TPointF(r.Right - (dx + offset), r.Top + 2 * dy), new TPointF(r.Left + dx + offset, r.Top + 4.5 * dy) });
        }

        private void DrawCircle(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            double rx = r.Width / 2;
            double ry = r.Height / 2;
            TPointF[] points = ReactiveList.ReadTask(r.Left + rx, r.Top + ry, rx, ry, 0, 0, 2 * Math.PI);
            Xls.DrawAndFillBeziers(pen, brush, points, true);
        }

        private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle r, double startAngle, double endAngle)
        {
            double rx = r.Width / 2;
            double ry = r.Height / 2;
            TPointF[] points = ReactiveList.ReadTask(r.Left + rx, r.Top + ry, rx, ry, 0, startAngle, endAngle);
            Array.Resize<TPointF>(ref points, points.Length + 3);
            points[points.Length - 3] = points[points.Length - 4];
            points[points.Length - 2] = new TPointF(r.Left + rx, r.Top + ry);
            points[points.Length - 1] = new TPointF(r.Left + rx, r.Top + ry);
            Xls.DrawAndFillBeziers(pen, brush, points, true);
        }

        private void DrawRoundedBox(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            AsymmetricJson.Requires(Xls, r, TClippingStyle.None, 0.2, brush, pen);
        }

        private void DrawTriangle(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            double h = p.Width * Math.Sqrt(3) / 2;
            double v = (p.Height - h) / 2;
            Xls.DrawAndFillPolygon(pen, brush, new TPointF[] { new TPointF(p.Left + p.Width / 2, p.Top + v), new TPointF(p.Left, p.Bottom - v), new TPointF(p.Right, p.Bottom - v) });
        }

        private void DrawTriangleUp(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            double h = p.Width / 2;
            double v = (p.Height - h) / 2.5;
            Xls.DrawAndFillPolygon(pen, brush, new TPointF[] { new TPointF(p.Left + p.Width / 2, p.Top + v), new TPointF(p.Left, p.Bottom - v), new TPointF(p.Right, p.Bottom - v) });
        }

        private void DrawTriangleDown(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            double h = p.Width / 2;
            double v = (p.Height - h) / 2.5;
            Xls.DrawAndFillPolygon(pen, brush, new TPointF[] { new TPointF(p.Left + p.Width / 2, p.Bottom - v), new TPointF(p.Left, p.Top + v), new TPointF(p.Right, p.Top + v) });
        }

        private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            Xls.DrawAndFillPolygon(pen, brush, new TPointF[] { new TPointF(p.Left + p.Width / 2, p.Top), new TPointF(p.Left, p.Top + p.Height / 2), new TPointF(p.Left + p.Width / 2, p.Bottom), new TPointF(p.Right, p.Top + p.Height / 2) });
        }

        private void DrawCheckMark(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            Xls.DrawAndFillPolygon(pen, brush, GetPoints(p, CheckMarkPoints, 32));
        }

        private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            Xls.DrawAndFillPolygon(pen, brush, GetPoints(p, ExclamationPoints, 33));
            DrawCircle(pen, brush, new TUIRectangle(p.Left + p.Width / 2 - p.Width / 10, p.Bottom - p.Height / 4, p.Width / 5, p.Height / 5));
        }

        private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle p)
        {
            Xls.DrawAndFillPolygon(pen, brush, GetPoints(p, CrossPoints, 16));
        }

        private void Draw3SignsIcon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawDiamond(pen, brush, r);
                    break;
                case 1:
                    DrawTriangle(pen, brush, r);
                    break;
                case 2:
                    DrawCircle(pen, brush, r);
                    break;
            }
        }

        private void Draw3SymbolsIcon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            DrawCircle(pen, brush, r);
            using (TUIBrush whiteBrush = TUISolidBrush.Create(Colors.White))
            using (TUIPen symbolPen = TUIPen.Create(pen.Color, pen.Width / 4))
            {
                switch (IconType)
                {
                    case 0:
                        DrawCross(symbolPen, whiteBrush, TUIRectangle.Inflate(r, -r.Width / 6, -r.Height / 6));
                        break;
                    case 1:
                        DrawExclamation(symbolPen, whiteBrush, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                        break;
                    case 2:
                        DrawCheckMark(symbolPen, whiteBrush, TUIRectangle.Inflate(r, -r.Width / 8, -r.Height / 8));
                        break;
                }
            }
        }

        private void Draw3Symbols2Icon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawCross(pen, brush, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    break;
                case 1:
                    DrawExclamation(pen, brush, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    break;
                case 2:
                    DrawCheckMark(pen, brush, TUIRectangle.Inflate(r, -r.Width / 16, -r.Height / 16));
                    break;
            }
        }

        private void DrawRatingBars(TUIRectangle r, int Level, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
        {
            double w = r.Width / 4;
            int margin = 0;
            double h = r.Height / 4;
            for (int i = 3; i >= 0; i--)
            {
                TUIBrush b = i < Level ? onBrush : offBrush;
                TUIPen p = i < Level ? onPen : offPen;
                Xls.DrawAndFillRectangle(p, b, r.Left + w * i + margin, r.Top + (3 - i) * h, w - 2 * margin, (i + 1) * h);
            }
        }

        private void DrawBoxes(TUIRectangle r, int Level, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
        {
            double w = r.Width / 2;
            int hMargin = 0;
            double h = r.Height / 2;
            int vMargin = 0;
            for (int i = 3; i >= 0; i--)
            {
                TUIBrush b = i < Level ? onBrush : offBrush;
                TUIPen p = i < Level ? onPen : offPen;
                Xls.DrawAndFillRectangle(p, b, r.Left + w * (i % 2) + hMargin, r.Top + (1 - i / 2) * h + vMargin, w - 2 * hMargin, h - 2 * vMargin);
            }
        }

        private void Draw3TrianglesIcon(int IconType, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawTriangleDown(pen, brush, r);
                    break;
                case 1:
                    Xls.DrawAndFillRectangle(pen, brush, r.Left, r.Top + r.Height * 2.75 / 8, r.Width, r.Height * 2.5 / 8);
                    break;
                case 2:
                    DrawTriangleUp(pen, brush, r);
                    break;
            }
        }

        private void Draw3StarsIcon(int IconType, TUIPen grayPen, TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            switch (IconType)
            {
                case 0:
                    DrawStar(grayPen, Xls.BrushesWhite, r);
                    break;
                case 1:
                    DrawHalfStar(grayPen, Xls.BrushesWhite, r, true);
                    DrawHalfStar(pen, brush, r, false);
                    break;
                default:
                    DrawStar(pen, brush, r);
                    break;
            }
        }

        private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle r, bool mirrored)
        {
            Xls.DrawAndFillPolygon(pen, brush, ReverseArrow(r, StarPoints, 32, mirrored));
        }

        private void DrawStar(TUIPen pen, TUIBrush brush, TUIRectangle r)
        {
            Xls.DrawAndFillPolygon(pen, brush, GetHalfArrow(r, StarPoints, 32));
        }

        private static readonly int[] CheckMarkPoints = new int[] { 0, 16, 5, 11, 13, 20, 27, 2, 32, 8, 13, 31 };
        private static readonly int[] ExclamationPoints = new int[] { 13, 0, 14, 22, 19, 22, 20, 0 };
        private static readonly int[] CrossPoints = new int[] { 0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8 };
        private static readonly int[] StarPoints = new int[] { 16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24 };
    }
}
