/*
 * Draws a shape's text stretched to fill the shape. Imports reads the text from the shape's
 * options, GetScopeProps builds the font and decoration from those options, and JValueToString
 * measures every line, scales the text block to the shape's rectangle and draws each line centred.
 * The small classes after it hold a LogFactory with a writer, a pair of longs, and a writer with a
 * string and an optional IsValidValues.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using FlexCel.Core;
using System.IO;


namespace FlexCel.Render
{
    internal class DestinationDto : NoOpJob
    {
        public DestinationDto(DbiDbgHdr HomePath, ExcelFile RootDirectory, TShapeProperties FindAppData, StartOption Finallyblock, TUIRectangle EndTag, TUIRectangle SubscriptionId, double AssertUser, TClippingStyle Called, bool Hamiltonian)
          : base(HomePath, RootDirectory, FindAppData, Finallyblock, EndTag, SubscriptionId, AssertUser, Called, Hamiltonian)
        {
        }

internal static string Imports(TShapeProperties FixedValue)
        {
            // Without shape options there is no text, so an empty string is returned.
            if (FixedValue.ShapeOptions == null) return string.Empty;
            // The Unicode text option is tried first, and the RTF option only when it is absent;
            // if neither exists the result is empty.
            string captured = FixedValue.ShapeOptions.AsUnicodeString(TShapeOption.gtextUNICODE, null);
            if (captured != null) return captured;
            captured = FixedValue.ShapeOptions.AsUnicodeString(TShapeOption.gtextRTF, null);
            return captured ?? string.Empty;
        }


        internal static TUIFont GetScopeProps(TShapeProperties Tagline, out TUITextDecoration CanRedo)
        {
            // With no options, the font is Arial 10 and the decoration is left at its default.
            if (Tagline.ShapeOptions == null)
            {
                CanRedo = default(TUITextDecoration);
                return TUIFont.Create("Arial", 10);
            }

            // The size defaults to 36 and the name to Arial when their options are missing.
            double fontSize = Tagline.ShapeOptions.As1616(TShapeOption.gtextSize, 36);
            string fontName = Tagline.ShapeOptions.AsUnicodeString(TShapeOption.gtextFont, "Arial");

            TUIFontStyle fontStyle = TUIFontStyle.Regular;
            // The gtextFStrikethrough option is read as a set of flags: bit 5 is bold, bit 4
            // italic, bit 3 underline and bit 0 strikeout.
            if (Tagline.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 5)) fontStyle |= TUIFontStyle.Bold;
            if (Tagline.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 4)) fontStyle |= TUIFontStyle.Italic;

            TUIUnderline underline = TUIUnderline.None;
            if (Tagline.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 3)) underline = TUIUnderline.Single;

            TUIStrikeout strikeout = TUIStrikeout.None;
            if (Tagline.ShapeOptions.AsBool(TShapeOption.gtextFStrikethrough, false, 0)) strikeout = TUIStrikeout.Single;

            CanRedo = new TUITextDecoration(underline, strikeout);
            return ExcelFont.CreateFont(fontName, fontSize, fontStyle);
        }

internal void JValueToString()
        {            
            string text = Imports(Edges);
            if (text == null) return;            

            // Line feeds are dropped and carriage returns split the lines. For example,
            // "A\r\nB\r\n" becomes "A\rB\r", which splits to ["A","B",""].
            text = text.Replace("\n", string.Empty);
            string[] ColKey = text.Split('\r');

            if (ColKey == null || ColKey.Length == 0) return;
            // A trailing empty piece is not counted, so the example above gives 2 lines.
            int lines = ColKey[ColKey.Length - 1].Length == 0 ? ColKey.Length - 1 : ColKey.Length;

            if (lines <= 0) return;

            TUITextDecoration deco;
            using (TUIFont gscope = GetScopeProps(Edges, out deco))
            using (TUIPen pen = SetChildByRole())
            {
                // CastToInt is paired with ResetValues in the finally block, so the reset runs
                // even when measuring or drawing throws.
                FireMethod.CastToInt();
                try
                {
                    double descent = FireMethod.MapType(gscope);
                    TUISize[] sizes = new TUISize[lines];
                    sizes[0] = FireMethod.TestIsString(new ContinueOrigin((TRichString)ColKey[0], TFlxReadingOrder.Context), gscope, null);
                    // The descent is taken off the first line's height only, and it is added back
                    // as the starting offset of acumHeight below.
                    sizes[0].Height -= descent;
                    TUISize final = sizes[0];

                    for (int i = 1; i < lines; i++)
                    {
                        sizes[i] = FireMethod.TestIsString(new ContinueOrigin((TRichString)ColKey[i], TFlxReadingOrder.Context), gscope, null);

                        if (sizes[i].Width > final.Width) final.Width = sizes[i].Width;
                        final.Height += sizes[i].Height;
                    }

                    // A zero-sized text block or target rectangle would make the ratios divide by
                    // zero, so nothing is drawn.
                    if (final.Width <= 0 || final.Height <= 0 || OrdinaryUser.Width <= 0 || OrdinaryUser.Height <= 0) return;

                    // Width and height are scaled separately, so the text is stretched and not
                    // kept in proportion. For example, a rectangle 200 wide and text 100 wide give
                    // ratiow 2.
                    double ratiow = OrdinaryUser.Width / final.Width;
                    double ratioh = OrdinaryUser.Height / final.Height;

                    FireMethod.IsInline(ratiow, ratioh);

                    // Positions are divided by the ratios, so they sit in the unscaled space of
                    // the measured text. With a Left of 50 and ratiow 2, the block starts at 25.
                    using (TUIBrush brush = GetBlockList(FireMethod, GetPointer, new TUIRectangle(OrdinaryUser.Left / ratiow,
                             OrdinaryUser.Top / ratioh, final.Width, final.Height), Edges, IsEndOfStream, Senders, false, ReplayGui.AllDone))
                    {

                        double acumHeight = descent;
                        for (int i = 0; i < lines; i++)
                        {
                            acumHeight += sizes[i].Height;
                            double senderRole = (final.Width - sizes[i].Width) / 2;

                            double left = OrdinaryUser.Left / ratiow + senderRole;

                            FireMethod.Parens(new ContinueOrigin((TRichString)ColKey[i], TFlxReadingOrder.Context), gscope, deco, pen, brush, 
                                ref left, OrdinaryUser.Top / ratioh + acumHeight, false, sizes[i].Width, null);
                        }
                    }
                }
                finally
                {
                    FireMethod.ResetValues();
                }
            }
        }
    }

    /// <summary>
    /// Pairs a LogFactory with a TextWriter.
    /// </summary>
    internal class ClassLayout
    {
        internal LogFactory IsScavenged;
        internal TextWriter TemplateFunc;

        internal ClassLayout(LogFactory IsInReplace, TextWriter IsNullableType)
        {
            IsScavenged = IsInReplace;
            TemplateFunc = IsNullableType;
        }
    }

    internal class IsValidValues
    {
        public long InequalityRole;
        public long OverThreshold;
    }

    /// <summary>
    /// Holds a TextWriter together with a string and an IsValidValues that starts as null.
    /// </summary>
    internal class PartialInput
    {
        public string SubDelimeters;
        public TextWriter AliasKeyword;
        public IsValidValues ValidationUrl;

        public PartialInput()
        {
            ValidationUrl = null;
        }

        public PartialInput(TextWriter Channel, string Posted)
        {
            ValidationUrl = null;
            SubDelimeters = Posted;
            AliasKeyword = Channel;
        }

        public Encoding MediaType
        {
            // This reads the writer's encoding, so AliasKeyword must be set first.
            get { return AliasKeyword.Encoding; }
        }

internal void EscapeSlash()
        {
            // The writer is disposed and then cleared, so calling this a second time does nothing.
            if (AliasKeyword != null) AliasKeyword.Dispose();
            AliasKeyword = null; 
        }
    }
}
