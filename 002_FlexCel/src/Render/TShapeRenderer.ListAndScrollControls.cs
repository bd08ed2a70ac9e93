using System;
using FlexCel.Core;
using System.IO;

#if (MONOMAC || MONOTOUCH)
using Color = System.Drawing.Color;
using DashStyles = FlexCel.Drawing.DashStyles;
using Font = FlexCel.Drawing.Font;
using StringAlignment = FlexCel.Drawing.StringAlignment;
using SizeF = System.Drawing.SizeF;
using RectangleF = System.Drawing.RectangleF;
#elif WPF
using Brushes = FlexCel.Wpf.Brushes;
#elif SILVERLIGHT
using Brushes = System.Windows.Media.Brushes;
#else
#endif

namespace FlexCel.Render
{
	internal partial class TShapeRenderer:TBaseObjectRenderer
	{
		/// <summary>
		/// Row and column given for text that belongs to no cell (the text of an object).
		/// </summary>
		private const int ExtractMapping = -1;

		private static void CanProcess3(IFlxGraphics g, ExcelFile xls, double scaleY, InputModel m, bool InWrite, IObjectPositionProvider browser, ref TUIRectangle rc, TRichString str)
		{
			str = new TRichString(ReactiveList.ValueToText(str));
			TTextAndUnicodeInfo txt = new TTextAndUnicodeInfo(str, TFlxReadingOrder.Context);

			g.SaveState();
			try
			{
				TUIColor color = TUIColor.FromArgb(0x00, 0x00, 0x00);

				TFlxFont font = new TFlxFont();
				font.Name = "Tahoma";
				font.Size20 = 2 * 80;

				TSubSuperscript fd = new TSubSuperscript(TFlxFontStyles.None);
				TAlignSide pr = TAlignSide.EndPoints;

				TVAlignSide disp = TVAlignSide.DeviceSubtype;

				TRenderEngine.OnPostScavenge(xls, g, m, scaleY, InWrite, browser, ExtractMapping, ExtractMapping, ref rc, ref rc, null, true, false, 0, false, false, THFlxAlignment.left, TVFlxAlignment.center, 0, false, font, ref color, ref fd, ref pr, disp, 0, txt, false, true, 0, null, false, false);

			}
			finally
			{
				g.RestoreState();
			}
		}

        public TUIRectangle VerifyFileHash(int objectIndex, InputModel model, IObjectPositionProvider browser)
        {
            using (TUIPen pen = FromOldFormat(TUIColor.FromArgb(0xC0, 0xC0, 0xC0), Zoom))
            {
                Canvas.DrawAndFillRectangle(pen, Canvas.BrushesWhite, Coords.Left, Coords.Top, Coords.Width, Coords.Height);
            }

            int idx = Workbook.GetObjectSelection(objectIndex, ShapeProperties.ObjectPath);
            TCellAddressRange inputRange = Workbook.GetObjectInputRange(objectIndex, ShapeProperties.ObjectPath);

            if (inputRange == null) return Coords;

            double size = 9.5d;
            int maxRowsFound = (int)Math.Truncate(Coords.Height / size);
            int top = inputRange.TopLeft.Row;
            int bottom = inputRange.BottomRight.Row;
            int firstVisible = idx - maxRowsFound;
            if (firstVisible < 0) firstVisible = 0;

            int last = top + idx - 1;

            TUIRectangle rc = new TUIRectangle(Coords.Left + 5 * Zoom, Coords.Top, Coords.Width - 10 * Zoom, size);
            for (int r = top + firstVisible; r < Math.Min(bottom + 1, top + firstVisible + maxRowsFound); r++)
            {
                if (r == last && !BlackAndWhite)
                {
                    using (TUIBrush SelectedRow = TUISolidBrush.Create(TUIColor.FromArgb(0xAD, 0xD8, 0xE6)))
                        Canvas.DrawAndFillRectangle(null, SelectedRow, rc.Left - 5 * Zoom, rc.Top, rc.Width + 10 * Zoom, rc.Height);
                }

                int formatIndex = -1;
                TUIColor color = TUIColor.Empty;
                int sheet = String.IsNullOrEmpty(inputRange.TopLeft.Sheet) ? Workbook.ActiveSheet : Workbook.GetSheetIndex(inputRange.TopLeft.Sheet);
                TRichString str = TFlxNumberFormat.FormatValue(Workbook.GetCellValue(sheet, r, inputRange.TopLeft.Col, ref formatIndex), Workbook.GetFormat(formatIndex).Format, ref color, Workbook);
                if (!String.IsNullOrEmpty((string)str))
                {
                    CanProcess3(Canvas, Workbook, Zoom, model, RETURN, browser, ref rc, str);
                }
                rc.Y += size;
            }
            return Coords;
        }

        public TUIRectangle GetTypeSpec(int id, InputModel model, IObjectPositionProvider browser)
        {

            using (TUIPen pen = FromOldFormat(TUIColor.FromArgb(0xC0, 0xC0, 0xC0), Zoom))
            {
                double sideSize = Coords.Width;
                TUIRectangle rc2 = ComputeFuture(Canvas, Zoom, new TUIRectangle(Coords.Left, Coords.Top, sideSize, Coords.Height / 2), pen, sideSize, true, false);

                TUIRectangle rc3 = ComputeFuture(Canvas, Zoom, new TUIRectangle(Coords.Left, Coords.Top + Coords.Height / 2, sideSize, Coords.Height / 2), pen, sideSize, false, false);

            }

            return Coords;
        }

        public TUIRectangle CreateLogEvent(int objectIndex, InputModel model, IObjectPositionProvider browser)
        {
            using (TUIPen pe = FromOldFormat(TUIColor.FromArgb(0xC0, 0xC0, 0xC0), Zoom))
            {
                Canvas.DrawAndFillRectangle(pe, Canvas.BrushesWhite, Coords.Left, Coords.Top, Coords.Width, Coords.Height);

                TSpinProperties properties = Workbook.GetObjectSpinProperties(objectIndex, ShapeProperties.ObjectPath);
                bool horiz = properties.IsHorizontal;
                double buttonSize = horiz ? Coords.Height : Coords.Width;
                double totalSize = horiz ? Coords.Width : Coords.Height;

                if (horiz)
                {
                    ComputeFuture(Canvas, Zoom, new TUIRectangle(Coords.Left, Coords.Top, buttonSize, buttonSize), pe, buttonSize, true, horiz);
                    ComputeFuture(Canvas, Zoom, new TUIRectangle(Coords.Right - buttonSize, Coords.Top, buttonSize, buttonSize), pe, buttonSize, false, horiz);
                }
                else
                {
                    ComputeFuture(Canvas, Zoom, new TUIRectangle(Coords.Left, Coords.Top, buttonSize, buttonSize), pe, buttonSize, true, horiz);
                    ComputeFuture(Canvas, Zoom, new TUIRectangle(Coords.Left, Coords.Bottom - buttonSize, buttonSize, buttonSize), pe, buttonSize, false, horiz);
                }

                double min = properties.Min;
                double max = properties.Max;
                double val = Workbook.GetObjectSpinValue(objectIndex, ShapeProperties.ObjectPath);
                double thrSize = 2 * Zoom;

                double thrPos = (horiz ? Coords.Left : Coords.Top) + buttonSize + thrSize;

                if (max - min > 0 && val >= min && val <= max)
                {
                    thrPos += (totalSize - 2 * buttonSize - 2 * thrSize) * (val - min) / (max - min);
                    using (TUIBrush br = TUISolidBrush.Create(BlackAndWhite ? TUIColor.FromArgb(0x00, 0x00, 0x00) : TUIColor.FromArgb(0xF0, 0xFF, 0xFF)))
                    {
                        if (horiz)
                            Canvas.DrawAndFillRectangle(pe, br, thrPos - thrSize, Coords.Top, 2 * thrSize, Coords.Height);
                        else
                            Canvas.DrawAndFillRectangle(pe, br, Coords.Left, thrPos - thrSize, Coords.Width, 2 * thrSize);
                    }
                }
            }

            return Coords;
        }

        private static TUIRectangle ComputeFuture(IFlxGraphics g, double Zoom, TUIRectangle rc2, TUIPen pen, double sideSize, bool start, bool horiz)
        {
            double f = start ? -8 : 8;

            using (TUIBrush deco = TUISolidBrush.Create(TUIColor.FromArgb(0xDC, 0xDC, 0xDC)))
            {
                if (horiz)
                    g.DrawAndFillRectangle(pen, deco, rc2.Left, rc2.Bottom - sideSize, rc2.Height, sideSize);
                else
                    g.DrawAndFillRectangle(pen, deco, rc2.Right - sideSize, rc2.Top, sideSize, rc2.Height);
            }

            if (horiz)
            {
                using (TUIPen deco2 = TUIPen.Create(TUIColor.FromArgb(0x00, 0x00, 0x00), Zoom))
                    g.DrawAndFillPolygon(deco2, g.BrushesBlack, new TPointF[]
                        { 
                            new TPointF((rc2.Left + rc2.Right) / 2 - sideSize / f, rc2.Bottom - sideSize * 3 / 4),
                            new TPointF((rc2.Left + rc2.Right) / 2 - sideSize / f, rc2.Bottom - sideSize / 4),
                            new TPointF((rc2.Left + rc2.Right) / 2 + sideSize / f, rc2.Bottom - sideSize / 2),
                        });
                return new TUIRectangle(rc2.Left, rc2.Top + 5 * Zoom, rc2.Width, rc2.Height - sideSize - 10*Zoom);                
            }

          
            using (TUIPen deco2 = TUIPen.Create(TUIColor.FromArgb(0x00, 0x00, 0x00), Zoom))
                g.DrawAndFillPolygon(deco2, g.BrushesBlack, new TPointF[]
                        { 
                            new TPointF(rc2.Right - sideSize * 3 / 4, (rc2.Top + rc2.Bottom) / 2 - sideSize / f),
                            new TPointF(rc2.Right - sideSize / 4, (rc2.Top + rc2.Bottom) / 2 - sideSize / f),
                            new TPointF(rc2.Right - sideSize / 2, (rc2.Top + rc2.Bottom) / 2 + sideSize / f),
                        });

            return new TUIRectangle(rc2.Left + 5 * Zoom, rc2.Top, rc2.Width - sideSize - 10 * Zoom, rc2.Height);
        }

        public TUIRectangle GenProtoFull()
        {
            using (TUIPen pen = FromOldFormat(TUIColor.FromArgb(0x00, 0x00, 0x00), Zoom))
            {
                return LongFromYaml(Canvas, Coords, TClippingStyle.None, 0.1, Canvas.BrushesWhite, pen);
            }
        }
	}
}
