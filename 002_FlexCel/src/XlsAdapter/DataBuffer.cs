/*
 * Copies font properties between a TFlxFont and a set of child elements named b, i, sz, u, scheme
 * and others, each holding its value in a "val" attribute. TestAsGuid reads those children from
 * the reader's current element into rFont. When applyFonts is given, it also flags each property
 * that was present. IncludeModule goes the other way and passes the font to one private helper per
 * property. A non-null af lets most helpers skip properties it does not flag and lets them write
 * explicit "none" or "baseline" values. GetPluralizer converts scheme text for the reader.
 */
namespace FlexCel.XlsAdapter
{
    using System;
    using FlexCel.Core;

    internal static class DataBuffer
    {
        /// <summary>
        /// Updates rFont in place from the children of the reader's current element. Properties
        /// whose elements are absent keep the values they had on entry, so the caller decides the
        /// starting font.
        /// </summary>
        internal static void TestAsGuid(TOpenXmlReader ck, TFlxFont rFont, TFlxApplyFont? applyFonts)
        {
            // The token popped here is what UpdateTab compares against to decide when the loop has
            // reached the end of this element.
            string tab = ck.PopToken();
            // An empty element has no children, so CreateFrom is still called and the method
            // returns before entering the loop.
            if (ck.IsEmptyElement)
            {
                ck.CreateFrom();
                return;
            }
            if (!ck.CreateFrom()) return;

            while (!ck.UpdateTab(tab))
            {
                // The default branch sets this flag so that AsJEnumerable is called only after
                // elements this switch recognised.
                bool handled = false;
                string setV = ck.ReadEntryPoint();
                switch (setV)
                {
                    case "b":
                        // Each toggle element sets its style bit when CanHandleType("val", true)
                        // returns true and clears it otherwise. A false value therefore actively
                        // removes a style the font already had.
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.Bold;
                        else
                            rFont.Style &= ~TFlxFontStyles.Bold;
                        // The applyFonts bit is raised whichever way the style went. A bold
                        // element read as false still counts as defined, which lets IncludeModule
                        // later write it back as an explicit off value.
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Bold;
                        break;
                    case "charset":
                        // The checked cast throws OverflowException for values outside 0 to 255,
                        // for example a charset of 256, instead of silently wrapping.
                        rFont.CharSet = checked((byte)ck.Remember("val", 0));
                        if (applyFonts != null) applyFonts.CharSet = true;
                        break;
                    case "color":
                        // Color parsing is delegated with TAutomaticColor.Font as the second
                        // argument to StoreJob.
                        rFont.Color = TXlsxColorElement.StoreJob(ck, TAutomaticColor.Font);
                        if (applyFonts != null) applyFonts.Color = true;
                        break;
                    case "condense":
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.Condense;
                        else
                            rFont.Style &= ~TFlxFontStyles.Condense;
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Condense;
                        break;
                    case "extend":
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.Extend;
                        else
                            rFont.Style &= ~TFlxFontStyles.Extend;
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Extend;
                        break;
                    case "family":
                        rFont.Family = checked((byte)ck.Remember("val", 0));
                        if (applyFonts != null) applyFonts.Family = true;
                        break;
                    case "i":
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.Italic;
                        else
                            rFont.Style &= ~TFlxFontStyles.Italic;
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Italic;
                        break;
                    case "outline":
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.Outline;
                        else
                            rFont.Style &= ~TFlxFontStyles.Outline;
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Outline;
                        break;
                    // Both element names feed the same Name property. WhatNext chooses between
                    // them again when writing.
                    case "rFont":
                    case "name":
                        rFont.Name = ck.GetAttribute("val");
                        if (applyFonts != null) applyFonts.Name = true;
                        break;
                    case "scheme":
                        string sScheme = ck.GetAttribute("val");
                        rFont.Scheme = GetPluralizer(sScheme);
                        if (applyFonts != null) applyFonts.Scheme = true;
                        break;
                    case "shadow":
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.Shadow;
                        else
                            rFont.Style &= ~TFlxFontStyles.Shadow;
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Shadow;
                        break;
                    case "strike":
                        if (ck.CanHandleType("val", true))
                            rFont.Style |= TFlxFontStyles.StrikeOut;
                        else
                            rFont.Style &= ~TFlxFontStyles.StrikeOut;
                        if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.StrikeOut;
                        break;
                    case "sz":
                        // Sizes are kept in twentieths. A val of 11 gives 220, and 10.5 gives 210.
                        // Math.Round runs before the checked int cast, so fractional points round
                        // to the nearest twentieth. Values beyond the int range throw
                        // OverflowException. The 10 passed to ApplyCondition would give 200 if it
                        // is the value returned.
                        rFont.Size20 = checked((int)Math.Round(ck.ApplyCondition("val", 10d) * 20));
                        if (applyFonts != null) applyFonts.Size20 = true;
                        break;
                    case "u":
                        string sU = ck.GetAttribute("val");
                        switch (sU)
                        {
                            case "none":
                                rFont.Underline = TFlxUnderline.None;
                                break;
                            case "double":
                                rFont.Underline = TFlxUnderline.Double;
                                break;
                            case "doubleAccounting":
                                rFont.Underline = TFlxUnderline.DoubleAccounting;
                                break;
                            case "single":
                                rFont.Underline = TFlxUnderline.Single;
                                break;
                            case "singleAccounting":
                                rFont.Underline = TFlxUnderline.SingleAccounting;
                                break;
                            // Any value not listed above, including a missing attribute, is
                            // treated as a single underline rather than none.
                            default:
                                rFont.Underline = TFlxUnderline.Single;
                                break;
                        }
                        if (applyFonts != null) applyFonts.Underline = true;
                        break;
                    case "vertAlign":
                        string vertAlign = ck.GetAttribute("val");
                        switch (vertAlign)
                        {
                            case "subscript":
                                rFont.Style |= TFlxFontStyles.Subscript;
                                if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Subscript;
                                break;
                            case "superscript":
                                rFont.Style |= TFlxFontStyles.Superscript;
                                if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Superscript;
                                break;
                            // Any other value clears both subscript and superscript and flags both
                            // in applyFonts. This is how a reset to normal position is recorded as
                            // defined.
                            default:
                                rFont.Style &= ~(TFlxFontStyles.Subscript | TFlxFontStyles.Superscript);
                                if (applyFonts != null) applyFonts.StyleEx |= TFlxFontStyles.Subscript | TFlxFontStyles.Superscript;
                                break;
                        }
                        break;
                    // Unrecognised elements go to ClearSelection instead of the AsJEnumerable call
                    // below.
                    default:
                        ck.ClearSelection();
                        handled = true;
                        break;
                }
                if (!handled) ck.AsJEnumerable();
            }
        }

        /// <summary>
        /// Only the exact lowercase strings "major" and "minor" map to a scheme. Anything else,
        /// including null (a C# string switch sends null to default), yields TFontScheme.None.
        /// </summary>
        internal static TFontScheme GetPluralizer(string str)
        {
            switch (str)
            {
                default:
                    return TFontScheme.None;
                case "major":
                    return TFontScheme.Major;
                case "minor":
                    return TFontScheme.Minor;
            }
        }

        /// <summary>
        /// Writes the font's properties in a fixed sequence: the seven toggle styles, then
        /// underline, vertical alignment, size, color, name, family, charset and scheme. allTexts
        /// picks the name element's tag, and firstText is handed only to the color writer.
        /// </summary>
        internal static void IncludeModule(IFlexCelPalette cp, TOpenXmlWriter di, TFlxFont f, bool allTexts, TFlxApplyFont? af, bool firstText)
        {
            // A non-null af marks a partial font, where only flagged properties matter and "off"
            // values may need writing explicitly.
            bool onlyDefined = af != null;
            // JoinStrings receives the element name, whether af flags that style as defined
            // (always false when af is null), and the font's current bit.
            di.JoinStrings("b", onlyDefined && (af!.StyleEx & TFlxFontStyles.Bold) != 0, (f.Style & TFlxFontStyles.Bold) != 0);
            di.JoinStrings("i", onlyDefined && (af!.StyleEx & TFlxFontStyles.Italic) != 0, (f.Style & TFlxFontStyles.Italic) != 0);
            di.JoinStrings("strike", onlyDefined && (af!.StyleEx & TFlxFontStyles.StrikeOut) != 0, (f.Style & TFlxFontStyles.StrikeOut) != 0);
            di.JoinStrings("condense", onlyDefined && (af!.StyleEx & TFlxFontStyles.Condense) != 0, (f.Style & TFlxFontStyles.Condense) != 0);
            di.JoinStrings("extend", onlyDefined && (af!.StyleEx & TFlxFontStyles.Extend) != 0, (f.Style & TFlxFontStyles.Extend) != 0);
            di.JoinStrings("outline", onlyDefined && (af!.StyleEx & TFlxFontStyles.Outline) != 0, (f.Style & TFlxFontStyles.Outline) != 0);
            di.JoinStrings("shadow", onlyDefined && (af!.StyleEx & TFlxFontStyles.Shadow) != 0, (f.Style & TFlxFontStyles.Shadow) != 0);

            TryLoad(di, f, af, onlyDefined);
            GetUsingScope(di, f, af, onlyDefined);
            GetPlugins(di, f, af);
            ChangeValue(cp, di, f, af, firstText);
            WhatNext(di, f, allTexts, af);
            JoinTest(di, f, af, onlyDefined);
            WriteTableHeap(di, f, af, onlyDefined);
            SystemType(di, f, af, onlyDefined);
        }

        /// <summary>
        /// Minor and Major are written whenever af is null or flags Scheme. TFontScheme.None is
        /// written as "none" only for partial fonts, so a full font with no scheme emits nothing.
        /// </summary>
        private static void SystemType(TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af, bool onlyDefined)
        {
            if (af == null || af.Scheme)
            {
                switch (f.Scheme)
                {
                    case TFontScheme.Minor:
                        di.Test1747("scheme");
                        di.LoadBindings("val", "minor");
                        di.BothWays();
                        return;
                    case TFontScheme.Major:
                        di.Test1747("scheme");
                        di.LoadBindings("val", "major");
                        di.BothWays();
                        return;
                    default:
                        if (onlyDefined)
                        {
                            di.Test1747("scheme");
                            di.LoadBindings("val", "none");
                            di.BothWays();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// WriteTableHeap and JoinTest share one rule: a zero value is skipped for a full font but
        /// written for a partial one. With af null and CharSet 0, nothing is written. With CharSet
        /// 1, val 1 is written.
        /// </summary>
        private static void WriteTableHeap(TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af, bool onlyDefined)
        {
            if (af == null || af.CharSet)
            {
                // The non-short-circuit | evaluates both operands, but the result is the same as
                // ||.
                if ((f.CharSet != 0 | onlyDefined))
                {
                    di.Test1747("charset");
                    di.WhatIWantToDo("val", f.CharSet);
                    di.BothWays();
                }
            }
        }

        private static void JoinTest(TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af, bool onlyDefined)
        {
            if (af == null || af.Family)
            {
                if ((f.Family != 0 | onlyDefined))
                {
                    di.Test1747("family");
                    di.WhatIWantToDo("val", f.Family);
                    di.BothWays();
                }
            }
        }

        private static void WhatNext(TOpenXmlWriter di, TFlxFont f, bool allTexts, TFlxApplyFont? af)
        {
            if (af == null || af.Name)
            {
                // allTexts true writes the tag "name"; false writes "rFont". TestAsGuid accepts
                // either tag into Name.
                di.Test1747(allTexts ? "name" : "rFont");
                di.LoadBindings("val", f.Name);
                di.BothWays();
            }
        }

        /// <summary>
        /// Color serialisation is delegated to TXlsxColorElement.PrependNode with the palette and
        /// firstText. Only the surrounding "color" element is written here.
        /// </summary>
        private static void ChangeValue(IFlexCelPalette cp, TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af, bool firstText)
        {
            if (af == null || af.Color)
            {
                di.Test1747("color");
                TXlsxColorElement.PrependNode(cp, di, f.Color, firstText);
                di.BothWays();
            }
        }

        /// <summary>
        /// Converts twentieths back to points and clamps the result to the FlxConsts range. Size20
        /// 220 becomes 11.0. A Size20 of 0 becomes Min_FontSize rather than 0.
        /// </summary>
        private static void GetPlugins(TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af)
        {
            if (af == null || af.Size20)
            {
                di.Test1747("sz");
                double size = f.Size20 / 20.0;
                if (size < FlxConsts.Min_FontSize)
                    size = FlxConsts.Min_FontSize;
                if (size > FlxConsts.Max_FontSize)
                    size = FlxConsts.Max_FontSize;
                di.FindKey("val", size);
                di.BothWays();
            }
        }

        /// <summary>
        /// Runs regardless of af for sub and superscript. Subscript wins if both bits are set. For
        /// partial fonts with neither bit set, "baseline" is written only when af flags either bit,
        /// matching how TestAsGuid flags both on a reset.
        /// </summary>
        private static void GetUsingScope(TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af, bool onlyDefined)
        {
            if ((f.Style & TFlxFontStyles.Subscript) != 0)
            {
                di.Test1747("vertAlign");
                di.LoadBindings("val", "subscript");
                di.BothWays();
            }
            else if ((f.Style & TFlxFontStyles.Superscript) != 0)
            {
                di.Test1747("vertAlign");
                di.LoadBindings("val", "superscript");
                di.BothWays();
            }
            else if (onlyDefined)
            {
                // onlyDefined guarantees af is non-null here, which is what the null-forgiving
                // operators rely on.
                if ((af!.StyleEx & TFlxFontStyles.Subscript) != 0 || (af!.StyleEx & TFlxFontStyles.Superscript) != 0)
                {
                    di.Test1747("vertAlign");
                    di.LoadBindings("val", "baseline");
                    di.BothWays();
                }
            }
        }

        /// <summary>
        /// Underline is considered when af is null or flags Underline. Each named style maps to its
        /// own val text, and None is written as "none" only for partial fonts.
        /// </summary>
        private static void TryLoad(TOpenXmlWriter di, TFlxFont f, TFlxApplyFont? af, bool onlyDefined)
        {
            if (!onlyDefined || af!.Underline)
            {
                switch (f.Underline)
                {
                    // A single underline goes through RemoveFor with a null value instead of the
                    // Test1747, LoadBindings and BothWays sequence the other cases use.
                    case TFlxUnderline.Single:
                        di.RemoveFor("u", null);
                        break;
                    case TFlxUnderline.Double:
                        di.Test1747("u");
                        di.LoadBindings("val", "double");
                        di.BothWays();
                        break;
                    case TFlxUnderline.SingleAccounting:
                        di.Test1747("u");
                        di.LoadBindings("val", "singleAccounting");
                        di.BothWays();
                        break;
                    case TFlxUnderline.DoubleAccounting:
                        di.Test1747("u");
                        di.LoadBindings("val", "doubleAccounting");
                        di.BothWays();
                        break;
                    default:
                        if (onlyDefined)
                        {
                            di.Test1747("u");
                            di.LoadBindings("val", "none");
                            di.BothWays();
                        }
                        break;
                }
            }
        }
    }
}
