/*
 * Draws a shape's text art. The text stored in the shape options is split into lines, and each
 * line is measured with a font built from the same options. The block is then scaled in both
 * directions to fill the shape's rectangle, with each line centered. ZipCompare and ReplaceItem
 * bracket the drawing in try/finally.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class PdbSlot: SocketProxy
    {
       public PdbSlot(StringMatcher UpsilonChar, ExcelFile PropertyTest, TShapeProperties PropertyIdent, ProcSymIa64 VectorType, TUIRectangle CityDomains, double Rhs, TClippingStyle Size)
            : base(UpsilonChar, PropertyTest, PropertyIdent, VectorType, CityDomains, Rhs, Size)
        { }

        /// <summary>
        /// Prefers the Unicode text option and falls back to the RTF one; returns an empty string
        /// when neither exists or the shape has no options.
        /// </summary>
        internal static string HasEvents(TShapeProperties Member2)
        {
            if (Member2.ShapeOptions == null) return string.Empty;

            string db = Member2.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (db != null) return db;

            string rs = Member2.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            if (rs != null) return rs;
           
            return string.Empty;
        }

        /// <summary>
        /// Size is read as a 16.16 value with a default of 18. The same option gives bold when the
        /// flag argument is 5 and italic when it is 4. Arial 10 is used when there are no options.
        /// </summary>
        internal static TUIFont InsertRecords(TShapeProperties OutputCache)
        {
            if (OutputCache.ShapeOptions == null) return TUIFont.Create("Arial", 10);
            double size = OutputCache.ShapeOptions.As1616(TShapeOption.gtextSize, 72.0/2.0);
            string name = OutputCache.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");
            TUIFontStyle style = TUIFontStyle.Regular;
            if (OutputCache.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5))
                style |= TUIFontStyle.Bold;
            if (OutputCache.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4))
                style |= TUIFontStyle.Italic;
            return ExcelFont .CreateFont (name, size, style);
        }

        internal void AddToken()
        {
            string art = HasEvents(BodyBlock);

            if (art == null) return;
            art = art.Replace("\n", string.Empty);
            string[] split = art.Split('\r');
            if (split == null || split.Length <= 0) return;

            // Example: "AB\r\nCD\r\n" becomes "AB\rCD\r", splits into "AB", "CD" and "", and n is
            // 2; an empty string gives n = 0 and nothing is drawn.
            int n = split[split.Length - 1].Length == 0 ? split.Length - 1 : split.Length; //Check if there is a \r at the end...

            if (n <= 0) return;

            
            using (TUIFont textFont = InsertRecords(BodyBlock))
            using (TUIPen outline = EnumDiffNumber())
            {
                LockSlim.ZipCompare();
                try
                {
                    // halfH is taken off the first line's height in the total, but curY starts at
                    // halfH, so the first line is still drawn at its full measured offset.
                    double halfH = LockSlim.ForceAbort( textFont);

                    TUISize[] lines = new TUISize[n];
                    lines[0] = LockSlim.AddBody(split[0], textFont);

                    lines[0].Height -= halfH;
                    TUISize ext = lines[0];

                    for (int i = 1; i < n; i++)
                    {
                        lines[i] = LockSlim.AddBody(split[i], textFont);

                        if (lines[i].Width > ext.Width)
                        {
                            ext.Width = lines[i].Width;
                        }
                        ext.Height += lines[i].Height;
                    }

                    if (ext.Width <= 0 || ext.Height <= 0 || Admins.Width <= 0 || Admins.Height <= 0)
                    {
                        return;
                    }

                    // Example: a 200-wide rectangle holding text 100 wide gives xs = 2; once
                    // Separator3 scales by 2, Admins.Left / xs maps back to the rectangle's real
                    // left edge.
                    double xs = Admins.Width / ext.Width;
                    double ys = Admins.Height / ext.Height;

                    LockSlim.Separator3(xs, ys);


                    using (TUIBrush bg = SocketProxy.MembersDefault(LockSlim, PerTrial, new TUIRectangle(Admins.Left / xs, Admins.Top / ys, ext.Width, ext.Height), BodyBlock, DummyThis, LoginName, false, SpecificDomain.SourceVar))
                    {
                        double curY = halfH;
                        for (int i = 0; i < n; i++)
                        {
                            // curY grows before each line is drawn, so each line's y is the bottom
                            // of its measured box; xDist centers narrower lines inside the widest
                            // one.
                            curY += lines[i].Height;
                            double xDist = (ext.Width - lines[i].Width)/2;

                            LockSlim.CreateDb(split[i], textFont, outline, bg, Admins.Left / xs + xDist, Admins.Top / ys + curY);
                        }
                    }
                }
                finally
                {
                    LockSlim.ReplaceItem();
                }
            }
        }
    }
}
