/*
 * Draws a shape's gtext string inside the shape's rectangle, stretched to fill it. CreateRule
 * pulls the text from the shape options, ReadSections builds the font, and IListSyncRoot measures
 * every line and scales the canvas so the text block matches CreationDate. It then draws each line
 * centred. The drawing uses LineNode, PropertyMap and CreationDate inherited from JsonCodec.
 * PropertyMap.ResolveDbPath must come before any measuring or drawing, and PrepareMessage runs
 * after it in a finally block.
 */
using FlexCel.Core;
using System;

namespace FlexCel.Render
{
    internal class DebugType : JsonCodec
    {
        public DebugType(CommandRunner MainQueue, ExcelFile ShowAsPopup, TShapeProperties DependencyType, CV_LineSection ConditionType, TUIRectangle EndTime, double OwnerType, TClippingStyle IsCharSetAnsi)
            : base(MainQueue, ShowAsPopup, DependencyType, ConditionType, EndTime, OwnerType, IsCharSetAnsi)
        {
        }

        /// <summary>
        /// Prefers the Unicode text option and falls back to the RTF one; it returns an empty
        /// string rather than null when neither is present.
        /// </summary>
        internal static String CreateRule(TShapeProperties MetaData)
        {
            if (MetaData.ShapeOptions == null) return string.Empty;
            string Text;

            Text = MetaData.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (Text != null) return Text;

            Text = MetaData.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (Text != null) return Text;

            return string.Empty;
        }

        internal static TUIFont ReadSections(TShapeProperties Flushes)
        {
            if (Flushes.ShapeOptions == null) return TUIFont.Create("Arial", 10); //Just in case, but this does not happen, as this was previously filtered.

            // Size is read with As1616 and defaults to 36; the font name defaults to Arial.
            double FontSize = Flushes.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string FontName = Flushes.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

            TUIFontStyle FontStyle = TUIFontStyle.Regular;

            // The same option is read at two bit positions: the third argument 5 sets Bold and 4
            // sets Italic.
            if (Flushes.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) FontStyle |= TUIFontStyle.Bold;
            if (Flushes.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) FontStyle |= TUIFontStyle.Italic;

            return ExcelFont.CreateFont(FontName, FontSize, FontStyle);
        }

        internal void IListSyncRoot()
        {
            string Text = CreateRule(this.LineNode);
            if (Text == null) return;

            // Only '\r' separates lines. For example, "AB\r\nCD\r" becomes "AB\rCD\r", which
            // splits into ["AB","CD",""].
            Text = Text.Replace("\n", string.Empty);
            String[] Lines = Text.Split(new char[] { '\r' });
            if (Lines == null || Lines.Length <= 0) return; //mosnt be very empty string

            // A trailing empty piece is dropped, so both "AB\rCD" and "AB\rCD\r" give two lines.
            int LinesCount = Lines[Lines.Length - 1].Length == 0 ? Lines.Length - 1 : Lines.Length; //allow last line to be separated with \r or not;

            if (LinesCount <= 0) return;


            using (TUIFont F = ReadSections(this.LineNode))
            using (TUIPen P = ToIterator())
            {
                // Paired with PrepareMessage in the finally block, so the early return below and
                // any exception still restore the canvas.
                PropertyMap.ResolveDbPath();
                try
                {
                    double VertSpace = PropertyMap.ForwardRequest(F);
                    TUISize[] LineSizes = new TUISize[LinesCount];
                    LineSizes[0] = PropertyMap.WarningEnable(Lines[0], F);
                    // The first line's height is reduced by VertSpace, and drawing later starts
                    // its Shift at VertSpace.
                    LineSizes[0].Height -= VertSpace;
                    TUISize TextSize = LineSizes[0];

                    int L;
                    // Block width is the widest line, and block height is the sum of the line
                    // heights.
                    for (L = 1; L < LinesCount; L++)
                    {
                        LineSizes[L] = PropertyMap.WarningEnable(Lines[L], F);
                        if (LineSizes[L].Width > TextSize.Width) TextSize.Width = LineSizes[L].Width;
                        TextSize.Height += LineSizes[L].Height;
                    }

                    // Nothing is drawn when the text or the target rectangle has no area, which
                    // also keeps the divisions below from dividing by zero.
                    if (TextSize.Width <= 0 || TextSize.Height <= 0 || CreationDate.Width <= 0 || CreationDate.Height <= 0) return;

                    // For example, a 200x50 rectangle with 100x25 text gives sX=2 and sY=2. After
                    // CutRange, positions are divided by those factors so they land inside the
                    // rectangle.
                    double sX = CreationDate.Width / TextSize.Width;
                    double sY = CreationDate.Height / TextSize.Height;

                    PropertyMap.CutRange(sX, sY);

                    using(TUIBrush B = JsonCodec.WriteGuidHeap(PropertyMap, ReadSide, new TUIRectangle(CreationDate.Left / sX, CreationDate.Top / sY, TextSize.Width, TextSize.Height), this.LineNode, this.IsSelected, this.MinCharacters, false, GridBrush.Emit1StreamId))
                    {
                        double Shift = VertSpace;
                        for (int i = 0; i < LinesCount; i++)
                        {
                            // Shift grows by each line's height before the line is drawn, so every
                            // line's y position includes its own height.
                            Shift += LineSizes[i].Height;
                            // Centres the line. A 100-wide block with a 60-wide line gives an
                            // offset of 20.
                            double PosWithin = (TextSize.Width - LineSizes[i].Width) / 2;

                            PropertyMap.Delete1(Lines[i], F, P, B, CreationDate.Left / sX + PosWithin, CreationDate.Top / sY + Shift, TFlxReadingOrder.Context);
                        }
                    }
                }
                finally
                {
                    PropertyMap.PrepareMessage();
                }
            }
        }
    }
}
