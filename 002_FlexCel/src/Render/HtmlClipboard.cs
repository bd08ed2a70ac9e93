using System;
using System.IO;
using FlexCel.Core;



#if (WPF)
using FlexCel.Adapters.WPF_Adapter;
using System.Windows;
#elif (MONOMAC)
using FlexCel.Adapters.Mac_Adapter;
using MonoMac.AppKit;
#elif (MONOTOUCH)
using FlexCel.Adapters.Mac_Adapter;
using MonoTouch.UIKit;
using MonoTouch.CoreGraphics;
using MonoTouch.CoreText;
#else
using FlexCel.Adapters.GDI_Adapter;
using System.Drawing;
#endif

#if MONOMAC
using UIImage = MonoMac.AppKit.NSImage;
#endif

namespace FlexCel.Render
{
	class HtmlClipboard
	{
        static readonly int[] CheckPoints = new int[] {0, 5, 1, 4, 3, 5, 5, 0, 8, 0, 3, 8};
        static readonly int[] CrossPoints = new int[] {0, 3, 3, 0, 8, 5, 13, 0, 16, 3, 11, 8, 16, 13, 13, 16, 8, 11, 3, 16, 0, 13, 5, 8};
        static readonly int[] HalfStarPoints = new int[] {16, 2, 12, 13, 1, 13, 10, 20, 6, 31, 16, 24};

        private GroupBy Canvas;

        public HtmlClipboard(GroupBy canvas)
        {
            Canvas = canvas;
        }

        public void EndRenewLease(TUIRectangle coords, TCondFmtIconSet iconSet, int iconIndex)
		{
			switch (iconSet)
			{
				case TCondFmtIconSet.Set3Arrows:
                    Draw3Arrows(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3ArrowsGray:
                    Draw3ArrowsGray(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3Flags:
                    Draw3Flags(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights1:
                    Draw3TrafficLights1(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3TrafficLights2:
                    Draw3TrafficLights2(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3Signs:
                    Draw3Signs(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3Symbols:
                    Draw3Symbols(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3Symbols2:
                    Draw3Symbols2(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set4Arrows:
                    Draw4Arrows(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set4ArrowsGray:
                    Draw4ArrowsGray(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set4RedToBlack:
                    Draw4RedToBlack(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set4Rating:
                    Draw4Rating(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set4TrafficLights:
                    Draw4TrafficLights(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set5Arrows:
                    Draw5Arrows(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set5ArrowsGray:
                    Draw5ArrowsGray(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set5Rating:
                    Draw5Rating(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set5Quarters:
                    Draw5Quarters(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3Triangles:
                    Draw3Triangles(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set3Stars:
					Draw3Stars(coords, iconIndex);
					break;

				case TCondFmtIconSet.Set5Boxes:
                    Draw5Boxes(coords, iconIndex);
					break;
			}
		}

        #region Icon sets
        private void Draw3Arrows(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawArrow3(iconIndex, pen, brush, coords);
            }
        }

        private void Draw3ArrowsGray(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GrayBrush(coords))
            using (var pen = GrayPen())
            {
                DrawArrow3(iconIndex, pen, brush, coords);
            }
        }

        private void Draw3Flags(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawFlag(pen, brush, coords);
            }
        }

        private void Draw3TrafficLights1(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawCircle(pen, brush, coords);
            }
        }

        private void Draw3TrafficLights2(TUIRectangle coords, int iconIndex)
        {
            DrawRoundedRectangle(Canvas.IgnoreProxy, Canvas.LeftExpression, coords);
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawCircle(pen, brush, TUIRectangle.Inflate(coords, -coords.Width / 8, -coords.Height / 8));
            }
        }

        private void Draw3Signs(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawSign(iconIndex, pen, brush, coords);
            }
        }

        private void Draw3Symbols(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawCircledSymbol(iconIndex, pen, brush, coords);
            }
        }

        private void Draw3Symbols2(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawSymbol(iconIndex, pen, brush, coords);
            }
        }

        private void Draw4Arrows(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush4(coords, iconIndex))
            using (var pen = GetColorPen4(iconIndex))
            {
                DrawArrow4(iconIndex, pen, brush, coords);
            }
        }

        private void Draw4ArrowsGray(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GrayBrush(coords))
            using (var pen = GrayPen())
            {
                DrawArrow4(iconIndex, pen, brush, coords);
            }
        }

        private void Draw4RedToBlack(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetRedToBlackBrush(iconIndex))
            using (var pen = GetRedToBlackPen(iconIndex))
            {
                DrawCircle(pen, brush, coords);
            }
        }

        private void Draw4Rating(TUIRectangle coords, int iconIndex)
        {
            using (var onPen = BluePen())
            using (var offPen = LightGrayPen())
            using (var onBrush = BlueBrush(coords))
            using (var offBrush = LightGrayBrush())
            {
                DrawRatingBars(coords, iconIndex + 1, onPen, offPen, onBrush, offBrush);
            }
        }

        private void Draw4TrafficLights(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetTrafficLightBrush4(coords, iconIndex))
            using (var pen = GetTrafficLightPen4(iconIndex))
            {
                DrawCircle(pen, brush, coords);
            }
        }

        private void Draw5Arrows(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush5(coords, iconIndex))
            using (var pen = GetColorPen5(iconIndex))
            {
                DrawArrow5(iconIndex, pen, brush, coords);
            }
        }

        private void Draw5ArrowsGray(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GrayBrush(coords))
            using (var pen = GrayPen())
            {
                DrawArrow5(iconIndex, pen, brush, coords);
            }
        }

        private void Draw5Rating(TUIRectangle coords, int iconIndex)
        {
            using (var onPen = BluePen())
            using (var offPen = LightGrayPen())
            using (var onBrush = BlueBrush(coords))
            using (var offBrush = LightGrayBrush())
            {
                DrawRatingBars(coords, iconIndex, onPen, offPen, onBrush, offBrush);
            }
        }

        private void Draw5Quarters(TUIRectangle coords, int iconIndex)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawCircle(Canvas.IgnoreProxy, Canvas.ModeKind, coords);
                    break;

                case 1:
                    DrawCircle(Canvas.IgnoreProxy, Canvas.ModeKind, coords);
                    DrawPie(Canvas.IgnoreProxy, Canvas.LeftExpression, coords, -Math.PI / 2, 0);
                    break;

                case 2:
                    DrawCircle(Canvas.IgnoreProxy, Canvas.ModeKind, coords);
                    DrawPie(Canvas.IgnoreProxy, Canvas.LeftExpression, coords, -Math.PI / 2, Math.PI / 2);
                    break;

                case 3:
                    DrawCircle(Canvas.IgnoreProxy, Canvas.ModeKind, coords);
                    DrawPie(Canvas.IgnoreProxy, Canvas.LeftExpression, coords, -Math.PI / 2, Math.PI);
                    break;

                case 4:
                    DrawCircle(Canvas.IgnoreProxy, Canvas.LeftExpression, coords);
                    break;
            }
        }

        private void Draw3Triangles(TUIRectangle coords, int iconIndex)
        {
            using (var brush = GetColorBrush3(coords, iconIndex))
            using (var pen = GetColorPen3(iconIndex))
            {
                DrawTriangle3(iconIndex, pen, brush, coords);
            }
        }

        private void Draw3Stars(TUIRectangle coords, int iconIndex)
        {
            using (var starBrush = YellowBrush(coords))
            using (var starPen = YellowPen())
            using (var emptyPen = LightGrayPen())
            {
                DrawStar(iconIndex, emptyPen, starPen, starBrush, coords);
            }
        }

        private void Draw5Boxes(TUIRectangle coords, int iconIndex)
        {
            using (var onPen = BluePen())
            using (var offPen = LightGrayPen())
            using (var onBrush = BlueBrush(coords))
            using (var offBrush = LightGrayBrush())
            {
                DrawBoxes(coords, iconIndex, onPen, offPen, onBrush, offBrush);
            }
        }
        #endregion

        #region Drawing tools.
        private TUIBrush BlackBrush(TUIRectangle coords)
        {
            return TUILinearGradientBrush.Create(coords, TUIColor.FromArgb(85, 85, 85), TUIColor.FromArgb(0, 0, 0), -45, false);
        }

        private TUIPen BlackPen()
        {
            return CreatePen(TUIColor.FromArgb(0, 0, 0));
        }

        private TUIBrush BlueBrush(TUIRectangle coords)
        {
            return TUILinearGradientBrush.Create(coords, TUIColor.FromArgb(122, 152, 183), TUIColor.FromArgb(48, 94, 142), -45, false);
        }

        private TUIPen BluePen()
        {
            return CreatePen(TUIColor.FromArgb(0, 46, 95));
        }

        private TUIPen GrayPen()
        {
            return CreatePen(TUIColor.FromArgb(64, 64, 64));
        }

        private TUIBrush GrayBrush(TUIRectangle coords)
        {
            return TUILinearGradientBrush.Create(coords, TUIColor.FromArgb(190, 190, 190), TUIColor.FromArgb(150, 150, 150), -45, false);
        }

        private TUIPen LightGrayPen()
        {
            return CreatePen(TUIColor.FromArgb(162, 162, 162));
        }

        private TUIBrush LightGrayBrush()
        {
            return TUISolidBrush.Create(TUIColor.FromArgb(213, 213, 213));
        }

        private TUIPen RedPen()
        {
            return CreatePen(TUIColor.FromArgb(144, 39, 27));
        }

        private static TUIPen CreatePen(TUIColor color)
        {
            return TUIPen.Create(color, 0.5);
        }

        private TUIBrush RedBrush(TUIRectangle coords)
        {
            return TUILinearGradientBrush.Create(coords, TUIColor.FromArgb(250, 170, 170), TUIColor.FromArgb(240, 100, 100), -45, false);
        }

        private TUIPen GreenPen()
        {
            return CreatePen(TUIColor.FromArgb(35, 95, 30));
        }

        private TUIBrush GreenBrush(TUIRectangle coords)
        {
            return TUILinearGradientBrush.Create(coords, TUIColor.FromArgb(120, 200, 140), TUIColor.FromArgb(70, 180, 100), -45, false);
        }

        private TUIPen YellowPen()
        {
            return CreatePen(TUIColor.FromArgb(200, 175, 80));
        }

        private TUIBrush YellowBrush(TUIRectangle coords)
        {
            return TUILinearGradientBrush.Create(coords, TUIColor.FromArgb(255, 235, 180), TUIColor.FromArgb(255, 215, 75), -45, false);
        }

        private TUIPen GetColorPen3(int iconIndex)
        {
            switch (iconIndex)
            {
                case 0:
                    return RedPen();
                case 1:
                    return YellowPen();
                default:
                    return GreenPen();
            }
        }

        private TUIBrush GetColorBrush3(TUIRectangle coords, int iconIndex)
        {
            switch (iconIndex)
            {
                case 0:
                    return RedBrush(coords);
                case 1:
                    return YellowBrush(coords);
                default:
                    return GreenBrush(coords);
            }
        }

        private TUIPen GetColorPen4(int iconIndex)
        {
            if (iconIndex == 0)
            {
                return RedPen();
            }

            if (iconIndex == 1 || iconIndex == 2)
            {
                return YellowPen();
            }

            return GreenPen();
        }

        private TUIBrush GetColorBrush4(TUIRectangle coords, int iconIndex)
        {
            if (iconIndex == 0)
            {
                return RedBrush(coords);
            }

            if (iconIndex == 1 || iconIndex == 2)
            {
                return YellowBrush(coords);
            }

            return GreenBrush(coords);
        }

        private TUIPen GetTrafficLightPen4(int iconIndex)
        {
            switch (iconIndex)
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

        private TUIBrush GetTrafficLightBrush4(TUIRectangle coords, int iconIndex)
        {
            switch (iconIndex)
            {
                case 0:
                    return BlackBrush(coords);

                case 1:
                    return RedBrush(coords);

                case 2:
                    return YellowBrush(coords);

                default:
                    return GreenBrush(coords);
            }
        }

        private TUIPen GetColorPen5(int iconIndex)
        {
            if (iconIndex == 0)
            {
                return RedPen();
            }

            if (iconIndex >= 1 && iconIndex <= 3)
            {
                return YellowPen();
            }

            return GreenPen();
        }

        private TUIBrush GetColorBrush5(TUIRectangle coords, int iconIndex)
        {
            if (iconIndex == 0)
            {
                return RedBrush(coords);
            }

            if (iconIndex >= 1 && iconIndex <= 3)
            {
                return YellowBrush(coords);
            }

            return GreenBrush(coords);
        }

        private TUIBrush GetRedToBlackBrush(int iconIndex)
        {
            switch (iconIndex)
            {
                case 0:
                    return TUISolidBrush.Create(Colors.Black);

                case 1:
                    return TUISolidBrush.Create(TUIColor.FromArgb(191, 191, 191));

                case 2:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 141, 137));

                default:
                    return TUISolidBrush.Create(TUIColor.FromArgb(255, 0, 0));
            }
        }

        private TUIPen GetRedToBlackPen(int iconIndex)
        {
            return null;
        }

        #endregion

        #region Drawing shapes

        private static TPointF[] PathFromPoints(TUIRectangle coords, int[] points, double scale)
        {
            TPointF[] ret = new TPointF[points.Length / 2];
            for (int i = 0; i < ret.Length; i++)
            {
                double x = coords.Left + (points[i * 2] * coords.Width) / scale;
                ret[i] = new TPointF(x, coords.Top + (points[i * 2 + 1] * coords.Height) / scale);
            }
            return ret;
        }

        private static TPointF[] HalfStarPath(TUIRectangle coords, int[] points, double scale, bool mirrored)
        {
            TPointF[] ret = new TPointF[points.Length / 2 + 2];
            for (int i = 0; i < ret.Length - 2; i++)
            {
                double x = mirrored ? coords.Right - (points[i * 2] * coords.Width) / scale : coords.Left + (points[i * 2] * coords.Width) / scale;
                ret[i] = new TPointF(x, coords.Top + (points[i * 2 + 1] * coords.Height) / scale);
            }

            ret[ret.Length - 2] = ret[0];
            ret[ret.Length - 1] = new TPointF(ret[0].X, coords.Top + coords.Height / 2);
            return ret;
        }

        private static TPointF[] StarPath(TUIRectangle coords, int[] points, double scale)
        {
            TPointF[] ret = new TPointF[points.Length - 2];

            for (int i = 0; i < points.Length / 2; i++)
            {
                double x = coords.Left + points[i * 2] * coords.Width / scale;
                ret[i] = new TPointF(x, coords.Top + points[i * 2 + 1] * coords.Height / scale);
            }
            for (int i = 1; i < points.Length / 2 - 1; i++)
            {
                double x = coords.Right - points[i * 2] * coords.Width / scale;
                ret[ret.Length - i] = new TPointF(x, coords.Top + points[i * 2 + 1] * coords.Height / scale);
            }

            return ret;
        }

        private void DrawDownArrow(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush, DownArrowPoints(coords));
        }

        private static TPointF[] DownArrowPoints(TUIRectangle coords)
        {
            return new TPointF[]
                {
                    new TPointF(coords.Left + coords.Width / 4, coords.Top),
                    new TPointF(coords.Right - coords.Width / 4, coords.Top),
                    new TPointF(coords.Right - coords.Width / 4, coords.Top + coords.Height / 2),
                    new TPointF(coords.Right, coords.Top + coords.Height / 2),
                    new TPointF(coords.Left + coords.Width / 2, coords.Bottom),
                    new TPointF(coords.Left, coords.Top + coords.Height / 2),
                    new TPointF(coords.Left + coords.Width / 4, coords.Top + coords.Height / 2),
                };
        }

        private void DrawUpArrow(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush,
                new TPointF[]
                            {
                                new TPointF(coords.Left + coords.Width / 4, coords.Bottom),
                                new TPointF(coords.Right - coords.Width / 4, coords.Bottom),
                                new TPointF(coords.Right - coords.Width / 4, coords.Top + coords.Height / 2),
                                new TPointF(coords.Right, coords.Top + coords.Height / 2),
                                new TPointF(coords.Left + coords.Width / 2, coords.Top),
                                new TPointF(coords.Left, coords.Top + coords.Height / 2),
                                new TPointF(coords.Left + coords.Width / 4, coords.Top + coords.Height / 2),
                            });
        }

        private void DrawRightArrow(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush,
                new TPointF[]
                        {
                            new TPointF(coords.Left, coords.Top + coords.Height / 4),
                            new TPointF(coords.Left, coords.Bottom - coords.Height / 4),
                            new TPointF(coords.Left + coords.Width / 2, coords.Bottom - coords.Height / 4),
                            new TPointF(coords.Left + coords.Width / 2, coords.Bottom),
                            new TPointF(coords.Right, coords.Top + coords.Height / 2),
                            new TPointF(coords.Left + coords.Width / 2, coords.Top),
                            new TPointF(coords.Left + coords.Width / 2, coords.Top + coords.Height / 4),
                        }
                );
        }

        private void DrawRotatedDownArrow(TUIPen pen, TUIBrush brush, TUIRectangle coords, double angle)
        {
            TPointF[] arrow = DownArrowPoints(coords);
            double cosAngle = Math.Cos(angle * Math.PI / 180);
            double sinAngle = Math.Sin(angle * Math.PI / 180);
            double cx = coords.Left + coords.Width / 2;
            double cy = coords.Top + coords.Height / 2;
            TPointF[] points = new TPointF[arrow.Length];
            for (int i = 0; i < arrow.Length; i++)
            {
                double x = arrow[i].X;
                double y = arrow[i].Y;

                double tx = x - cx;
                double ty = y - cy;

                points[i] = new TPointF(cx + (tx * cosAngle - ty * sinAngle), cy + (tx * sinAngle + ty * cosAngle));
            }
            Canvas.TestGetOptions(pen, brush, points);
        }

        private void DrawArrow3(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawDownArrow(pen, brush, coords);
                    break;

                case 1:
                    DrawRightArrow(pen, brush, coords);
                    break;

                case 2:
                    DrawUpArrow(pen, brush, coords);
                    break;
            }
        }

        private void DrawArrow4(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawDownArrow(pen, brush, coords);
                    break;

                case 1:
                    DrawRotatedDownArrow(pen, brush, coords, -45);
                    break;

                case 2:
                    DrawRotatedDownArrow(pen, brush, coords, -135);
                    break;

                case 3:
                    DrawUpArrow(pen, brush, coords);
                    break;
            }
        }

        private void DrawArrow5(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawDownArrow(pen, brush, coords);
                    break;

                case 1:
                    DrawRotatedDownArrow(pen, brush, coords, -45);
                    break;

                case 2:
                    DrawRightArrow(pen, brush, coords);
                    break;

                case 3:
                    DrawRotatedDownArrow(pen, brush, coords, -135);
                    break;

                case 4:
                    DrawUpArrow(pen, brush, coords);
                    break;
            }
        }

        private void DrawFlag(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            double marginW = coords.Width / 8;
            double marginH = coords.Height / 8;

            using (TUIPen polePen = GrayPen())
            {
                Canvas.GetJsonText(polePen, coords.Left + marginW, coords.Top + marginH, coords.Left + 2 * marginW, coords.Bottom - marginH);
            }

            Canvas.AdditionalDots(pen, brush, new TPointF[]
					{
						new TPointF(coords.Left + marginW, coords.Top + marginH), 
						new TPointF(coords.Left + 2 * marginW, coords.Top + marginH / 2), 
						new TPointF(coords.Left + 5 * marginW, coords.Top + 3 * marginH / 2), 
						new TPointF(coords.Right - 2 * marginW, coords.Top + 2 * marginH),
						new TPointF(coords.Left + 5 * marginW, coords.Top + 7 * marginH / 2), 
						new TPointF(coords.Left + 2 * marginW, coords.Top + 5 * marginH / 2), 
						new TPointF(coords.Left + 3 * marginW / 2, coords.Top + 9 * marginH / 2), 
						new TPointF(coords.Left + 3 * marginW / 2, coords.Top + 9 * marginH / 2), 
						new TPointF(coords.Left + 3 * marginW / 2, coords.Top + 9 * marginH / 2), 
						new TPointF(coords.Left + marginW, coords.Top + marginH), 
					}
				);
        }

        private void DrawCircle(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            double halfWidth = (coords.Width) / 2;
            double halfHeight = (coords.Height) / 2;

            TPointF[] polys = PanoramaTile.GetEventLog(coords.Left + halfWidth, coords.Top + halfHeight,
                                          halfWidth, halfHeight, 0, 0, 2 * Math.PI);
            Canvas.AdditionalDots(pen, brush, polys);
        }

        private void DrawPie(TUIPen pen, TUIBrush brush, TUIRectangle coords, double startAngle, double sweepAngle)
        {
            double halfWidth = (coords.Width) / 2;
            double halfHeight = (coords.Height) / 2;

            TPointF[] polys = PanoramaTile.GetEventLog(coords.Left + halfWidth, coords.Top + halfHeight,
                                          halfWidth, halfHeight, 0, startAngle, sweepAngle);
            Array.Resize(ref polys, polys.Length + 3);
            polys[polys.Length - 3] = polys[polys.Length - 4];
            polys[polys.Length - 2] = new TPointF(coords.Left + halfWidth, coords.Top + halfHeight);
            polys[polys.Length - 1] = new TPointF(coords.Left + halfWidth, coords.Top + halfHeight);
            Canvas.AdditionalDots(pen, brush, polys);
        }

        private void DrawRoundedRectangle(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            TextTool.NumberConst(Canvas, coords, TClippingStyle.None, 0.2, brush, pen);
        }
        
        private void DrawTriangle(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            double triangleSide = coords.Width * Math.Sqrt(3) / 2;
            double trianglePadding = (coords.Height - triangleSide) / 2;
            Canvas.TestGetOptions(pen, brush,
                new TPointF[]
                        {
                            new TPointF(coords.Left + coords.Width / 2, coords.Top + trianglePadding),
                                new TPointF(coords.Left, coords.Bottom - trianglePadding),
                                new TPointF(coords.Right, coords.Bottom - trianglePadding),
                        }
                );
        }

        private void DrawUpTriangle(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            double triangleSide = coords.Width / 2;
            double trianglePadding = (coords.Height - triangleSide) / 2;
            Canvas.TestGetOptions(pen, brush,
                new TPointF[]
                        {
                            new TPointF(coords.Left + coords.Width / 2, coords.Top + trianglePadding),
                                new TPointF(coords.Left, coords.Bottom - trianglePadding),
                                new TPointF(coords.Right, coords.Bottom - trianglePadding),
                        }
                );
        }

        private void DrawDownTriangle(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            double triangleSide = coords.Width / 2;
            double trianglePadding = (coords.Height - triangleSide) / 2;
            Canvas.TestGetOptions(pen, brush,
                new TPointF[]
                        {
                            new TPointF(coords.Left + coords.Width / 2, coords.Bottom - trianglePadding),
                                new TPointF(coords.Left, coords.Top + trianglePadding),
                                new TPointF(coords.Right, coords.Top + trianglePadding),
                        }
                );
        }

        private void DrawDiamond(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush,
                new TPointF[]
							{
								new TPointF(coords.Left + coords.Width / 2, coords.Top),
									new TPointF(coords.Left, coords.Top + coords.Height / 2),
									new TPointF(coords.Left + coords.Width / 2, coords.Bottom),
									new TPointF(coords.Right, coords.Top + coords.Height / 2),
							}
				);
        }

        private void DrawCheck(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush, PathFromPoints(coords, CheckPoints, 8));
        }

        private void DrawExclamation(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TransformUri(pen, brush, coords.Left + (coords.Width * 3 / 8), coords.Top, coords.Width * 2 / 8, coords.Height * 4.5 / 8);
            Canvas.TransformUri(pen, brush, coords.Left + (coords.Width * 3 / 8), coords.Top + (coords.Height * 6 / 8), coords.Width * 2 / 8, coords.Height * 2 / 8);
        }

        private void DrawCross(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush, PathFromPoints(coords, CrossPoints, 16));
        }

        private void DrawSign(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawDiamond(pen, brush, coords);
                    break;

                case 1:
                    DrawTriangle(pen, brush, coords);
                    break;

                case 2:
                    DrawCircle(pen, brush, coords);
                    break;
            }
        }

        private void DrawCircledSymbol(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            DrawCircle(pen, brush, coords);
            using (TUIBrush symbolBrush = TUISolidBrush.Create(Colors.White))
            using (TUIPen symbolPen = TUIPen.Create(pen.Color, pen.Width / 4))
                switch (iconIndex)
                {
                    case 0:
                        DrawCross(symbolPen, symbolBrush, TUIRectangle.Inflate(coords, -coords.Width / 6, -coords.Height / 6));
                        break;
                    case 1:
                        DrawExclamation(symbolPen, symbolBrush, TUIRectangle.Inflate(coords, -coords.Width / 8, -coords.Height / 8));
                        break;
                    case 2:
                        DrawCheck(symbolPen, symbolBrush, TUIRectangle.Inflate(coords, -coords.Width / 8, -coords.Height / 8));
                        break;
                }
        }

        private void DrawSymbol(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
			switch (iconIndex)
			{
				case 0:       
                    DrawCross(pen, brush, TUIRectangle.Inflate(coords, -coords.Width / 16, -coords.Height / 16));
					break;

				case 1:
                    DrawExclamation(pen, brush, TUIRectangle.Inflate(coords, -coords.Width / 16, -coords.Height / 16));
					break;

				case 2:
                    DrawCheck(pen, brush, TUIRectangle.Inflate(coords, -coords.Width / 16, -coords.Height / 16));
			        break;
			}
        }
        #endregion

        #region Bars and boxes
        private void DrawRatingBars(TUIRectangle coords, int activeCount, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
        {
            double w = coords.Width / 4;
            double margin = coords.Width / 20;
            double h = coords.Height / 4;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush b = i < activeCount ? onBrush : offBrush;
                TUIPen pen = i < activeCount ? onPen : offPen;

                Canvas.TransformUri(pen, b, coords.Left + w * i + margin, coords.Top + (3 - i) * h, w - 2 * margin, (i + 1) * h);
            }
        }

        private void DrawBoxes(TUIRectangle coords, int activeCount, TUIPen onPen, TUIPen offPen, TUIBrush onBrush, TUIBrush offBrush)
        {
            double w = coords.Width / 2;
            double marginX = coords.Width / 20;
            double h = coords.Height / 2;
            double marginY = coords.Height / 20;
            for (int i = 0; i < 4; i++)
            {
                TUIBrush b = i < activeCount ? onBrush : offBrush;
                TUIPen p = i < activeCount ? onPen : offPen;

                Canvas.TransformUri(p, b, coords.Left + w * (i % 2) + marginX, coords.Top + (i / 2) * h + marginY, w - 2 * marginX, h - 2 * marginY);
            }
        }
        #endregion

        #region Triangles and stars

        private void DrawTriangle3(int iconIndex, TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawDownTriangle(pen, brush, coords);
                    break;

                case 1:
                    Canvas.TransformUri(pen, brush, coords.Left, coords.Top + coords.Height * 3 / 8, coords.Width, coords.Height * 2 / 8);
                    break;

                case 2:
                    DrawUpTriangle(pen, brush, coords);
                    break;
            }
        }

        private void DrawStar(int iconIndex, TUIPen emptyPen, TUIPen starPen, TUIBrush starBrush, TUIRectangle coords)
        {
            switch (iconIndex)
            {
                case 0:
                    DrawFullStar(emptyPen, Canvas.ModeKind, coords);
                    break;

                case 1:
                    DrawHalfStar(emptyPen, Canvas.ModeKind, coords, true);
                    DrawHalfStar(starPen, starBrush, coords, false);
                    break;

                default:
                    DrawFullStar(starPen, starBrush, coords);
                    break;
            }
        }

        private void DrawHalfStar(TUIPen pen, TUIBrush brush, TUIRectangle coords, bool mirrored)
        {
            Canvas.TestGetOptions(pen, brush, HalfStarPath(coords, HalfStarPoints, 32, mirrored));
        }

        private void DrawFullStar(TUIPen pen, TUIBrush brush, TUIRectangle coords)
        {
            Canvas.TestGetOptions(pen, brush, StarPath(coords, HalfStarPoints, 32));
        }
        #endregion
    }
}
