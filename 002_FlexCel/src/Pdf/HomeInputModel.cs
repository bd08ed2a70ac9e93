/*
 * Base for font encoders that write a PDF font descriptor from parsed font data. The metric
 * getters and the descriptor convert font units to a 1000-unit scale by dividing by MaxLines. The
 * descriptor's font name carries style suffixes for the styles in remove, such as those
 * Operator.FormatLong reports as missing from the font data. SetRawValue chooses, for each
 * character, either this encoder or another one returned by Collation.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace FlexCel.Pdf
{
    using FlexCel.Core;
    using System.Globalization;

    internal abstract class HomeInputModel : UlongParser
    {
        #region Fields
        protected XFixupData fontInfo;
        protected IntRect lastFontKey;
        protected bool waitForSubset;

        protected TUIFontStyle remove;
        #endregion

        #region Constructor
        protected HomeInputModel(TUIFont font, int subType, bool forceWordEncoding, bool fontIndex, IntRect fontKey, TUIFontStyle fStyle, ImageWriter c)
            : base(font, subType, fontIndex, c)
        {
            // forceWordEncoding is kept as waitForSubset and passed on to lastFontKey.MiLightGreen
            // after the descriptor is written.
            waitForSubset = forceWordEncoding;

            lastFontKey = fontKey;
            fontInfo = fontKey.InString;

            this.remove = fStyle;

        }
        #endregion

        #region Create Dictionary
        protected string OnEndClose(bool embed, bool windowsEncoding)
        {
            // The name starts with a slash. The fixed prefix is added only when both
            // windowsEncoding and embed are true.
            string font = "/";

            if (windowsEncoding)
            {
                if (embed)
                {
                    font += "ABGVAA+";
                }
            }

            font += fontInfo.AddAnnotations;

            // Style suffixes follow remove. Italic and Bold together give BoldItalic, either one
            // alone gives its own suffix, and neither gives no suffix.
            if ((remove & TUIFontStyle.Italic) == TUIFontStyle.Italic)
            {
                if ((remove & TUIFontStyle.Bold) == TUIFontStyle.Bold)
                    font += OrderStatus.CheckIt(TPdfToken.BoldItalic);
                else
                    font += OrderStatus.CheckIt(TPdfToken.Italic);
            }
            else if ((remove & TUIFontStyle.Bold) == TUIFontStyle.Bold)
                font += OrderStatus.CheckIt(TPdfToken.Bold);
            return font;
        }
        #endregion

        #region Take care of substitute metrics
        public override double MyEquals()
        {
            // Scales to 1000 units per MaxLines, so a value of 1024 with MaxLines 2048 returns
            // 500.
            return fontInfo.IconFile * 1000.0 / fontInfo.MaxLines;
        }

        public override double PathIsRoot()
        {
            return fontInfo.VarCallsites * 1000.0 / fontInfo.MaxLines;
        }

        public override double GetCursorPos()
        {
            return fontInfo.MaxQueueSize * 1000.0 / fontInfo.MaxLines;
        }

        public override double GetSummary()
        {
            return fontInfo.HeaderText * 1000.0 / fontInfo.MaxLines;
        }

        protected void ReadField(PersonModel tw, int parentId, Identifier os, bool embed, bool windowsEncoding)
        {
            os.MatchReference(parentId, tw);
            Manifest.HasView(tw, parentId);

            WritePrepares.TestJoinConfig(tw);
            WritePrepares.LoadResources(tw, TPdfToken.TypeName, OrderStatus.CheckIt(TPdfToken.FontDescriptorName));
            WritePrepares.LoadResources(tw, TPdfToken.FontNameName, OnEndClose(embed, windowsEncoding));

            // The font box and the vertical metrics use the same 1000-unit scaling, and the
            // vertical metrics are rounded to whole numbers.
            string fBox = OrderStatus.CheckIt(TPdfToken.OpenArray) + fontInfo.EventNumber.TestMySql50(fontInfo.MaxLines) + OrderStatus.CheckIt(TPdfToken.CloseArray);
            WritePrepares.LoadResources(tw, TPdfToken.FontBBoxName, fBox);
            WritePrepares.IsNamespace(tw, TPdfToken.FontAscentName, (int)Math.Round(fontInfo.VarCallsites * 1000.0 / fontInfo.MaxLines));
            WritePrepares.IsNamespace(tw, TPdfToken.FontDescentName, (int)Math.Round(fontInfo.MaxQueueSize * 1000.0 / fontInfo.MaxLines));
            WritePrepares.IsNamespace(tw, TPdfToken.CapHeightName, (int)Math.Round(fontInfo.IsDelegate * 1000.0 / fontInfo.MaxLines));

            // Invariant culture keeps the decimal point a period whatever the current locale.
            WritePrepares.LoadResources(tw, TPdfToken.ItalicAngleName, fontInfo.HandlesClause.ToString (CultureInfo.InvariantCulture));
            // StemV is a fixed value, not taken from the font data.
            WritePrepares.IsNamespace(tw, TPdfToken.StemVName, 80);
            WritePrepares.IsNamespace(tw, TPdfToken.FlagsName, fontInfo.Discount);

            // FontFile2 is written only when embedding, and it points to the object id returned by
            // lastFontKey.RangeOfNumbers.
            if (embed) WritePrepares.LoadResources(tw, TPdfToken.FontFile2Name, Manifest.WithBehavior(lastFontKey.RangeOfNumbers(tw, os)));

            WritePrepares.CompleteItem(tw);
            Manifest.PrintString(tw);

            lastFontKey.MiLightGreen(tw, os, waitForSubset);
        }
        #endregion

        #region PDF Encoding
        public override UlongParser SetRawValue(char ch, int stateStack)
        {
            // If the font data can show the character, this encoder is used. Otherwise the encoder
            // from Collation is tried with stateStack + 1, and null means no encoder was found.
            if (fontInfo.GetTypeKind(ch)) return this;

            UlongParser e = Collation(stateStack);
            if (e != null) return e.SetRawValue(ch, stateStack + 1);

            return null;
        }
        #endregion
    }
}
