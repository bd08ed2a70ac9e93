/*
 * Draws a shape's text stretched to fill the shape. SudoOption reads the text and font from the
 * shape options and measures each line. It then scales drawing on Socket so that the text block
 * covers the MarshalAs rectangle, with each line centered horizontally. All measuring and drawing
 * happens between Socket.CheckState and Socket.NilIsNull.
 */
using System;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class SudoOption:GenericReader
    {
        
        public SudoOption(StopHost canvas, ExcelFile workbook, TShapeProperties shapeProperties, RedBranch owner,
            TUIRectangle bounds, double zoom, TClippingStyle clipping)
            :base(canvas, workbook, shapeProperties, owner, bounds, zoom, clipping)
        {
         

        }

        /// <summary>
        /// Prefers the gtextUNICODE option, then gtextRTF; with no options, or with neither value
        /// present, it returns an empty string rather than null.
        /// </summary>
        internal static string CreateFunction(TShapeProperties shapeProperties)
        {
      
            if (shapeProperties.ShapeOptions == null) return string.Empty;

   
            string s = shapeProperties.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            
   
            if (s != null) return s;

           
            s = shapeProperties.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (s != null) return s;

            return string.Empty;
        }

        internal static TUIFont AssertContents(TShapeProperties shapeProperties)
        {
            // Without shape options the font is Arial 10; otherwise size defaults to 36 and name
            // to Arial. AsBool on gtextFStrikethrough with argument 5 adds bold, and with argument
            // 4 adds italic.
            if (shapeProperties.ShapeOptions == null) return TUIFont.Create("Arial", 10.0);
                double d = shapeProperties.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
 
            string fname = shapeProperties.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
            TUIFontStyle fstyle = TUIFontStyle.Regular;
            if (shapeProperties.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5))
                fstyle |= TUIFontStyle.Bold;
            if (shapeProperties.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4))
                fstyle |= TUIFontStyle.Italic;
            return (ExcelFont.CreateFont(fname, d, fstyle));
        }

        internal void Logout()
        {
            string rich = CreateFunction(LayoutEnglish);
            if (rich == null) return;

            // Line feeds are dropped and the text is split on carriage returns, so AB\r\nC\r\n
            // becomes AB, C and an empty piece; the trailing empty piece is skipped and two lines
            // are drawn.
            rich = rich.Replace("\n", string.Empty);
            string[] lines = rich.Split('\r');
            if (lines == null || lines.Length < 1) return;

            int l = (lines[lines.Length - 1].Length == 0) ? lines.Length - 1 : lines.Length; //if no string after last '\r', don't draw it.
            if (l <= 0) return;

            using (TUIFont fnt = AssertContents(LayoutEnglish))
                using (TUIPen pen = GenerateCode())
                {
                    Socket.CheckState();
                    try
                    {
                        double leading = Socket.ClassNameTest(fnt);
                        TUISize[] spacesWidths = new TUISize[l];

                        spacesWidths[0] = Socket.CreateClassMap(new FieldFill((TRichString)lines[0], TFlxReadingOrder.Context), fnt, null);
                        // The leading is subtracted from the first line only. Because v starts at
                        // the leading below, after the first line v equals that line's unreduced
                        // height.
                        spacesWidths[0].Height -= leading;
                        TUISize tm = spacesWidths[0];
                        for (int i = 1; i < l; i++)
                        {
                            spacesWidths[i] = Socket.CreateClassMap(new FieldFill((TRichString)lines[i], TFlxReadingOrder.Context), fnt, null);
                            if (spacesWidths[i].Width > tm.Width) tm.Width = spacesWidths[i].Width;
                            tm.Height += spacesWidths[i].Height;
                        }
                        // Returns before drawing when the measured text or the target rectangle
                        // has no width or height, which also keeps the divisions below away from
                        // zero.
                        if (tm.Width <= 0 || tm.Height <= 0 || MarshalAs.Width <= 0 || MarshalAs.Height <= 0) return;


                        // Each axis is stretched on its own: text 100 wide in a rectangle 200 wide
                        // gives zoomX 2. Positions below are divided by zoomX and zoomY to match
                        // the scale set by SetFieldValue.
                        double zoomX = MarshalAs.Width / tm.Width;
                        double zoomY = MarshalAs.Height / tm.Height;

                        Socket.SetFieldValue(zoomX, zoomY);
                        using (TUIBrush br = GetCredentials(Socket, ThisSym,
                            new TUIRectangle((MarshalAs.Left) / zoomX, MarshalAs.Top / zoomY, tm.Width, tm.Height),
                            LayoutEnglish, Received, Hypotheses, false, Placemark.UsedNamespaces))
                        {
                            double v = leading;
                            for (int i = 0; i < l; i++)
                            {
                                v += spacesWidths[i].Height;
                                double h = ((tm.Width) - spacesWidths[i].Width) / 2;
                                double left = (MarshalAs.Left / zoomX) + h;

                                Socket.PrintModifiers(new FieldFill((TRichString)lines[i], TFlxReadingOrder.Context), fnt, pen, br, ref left, MarshalAs.Top / zoomY + v, false, spacesWidths[i].Width, null);
                            }
                        }
                    }
                    finally
                    {
                        // Sits in finally so that NilIsNull runs after CheckState even when
                        // measuring or drawing throws.
                        Socket.NilIsNull();
                    }

                }
        }
    }
}
