/*
 * Reads a font description from the XML node reader into a TFlxFont and writes one back out
 * through MethodInput. HandleMaximize walks the child elements of the current node and sets each
 * font property it recognizes. When a TFlxApplyFont is passed, it also marks that property as
 * applied. AppendToMember goes the other way: it emits the style toggles first, then calls the
 * private writers in a fixed order. Each writer skips its property when an apply mask is given and
 * that property is not marked. BeginResize maps scheme strings for the reader.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal static class HomogenizeEx
    {
        /// <summary>
        /// ScaleYToObject must be positioned on the font node. ColumnsStart is updated in place, so
        /// properties absent from the node keep the values it already had. BigEndian may be null,
        /// in which case nothing records which properties were read.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)] internal static void HandleMaximize(NodeData ScaleYToObject, TFlxFont ColumnsStart, TFlxApplyFont BigEndian)
        {
            // Captured before any child is read and passed to AddMembers on each pass; the loop
            // stops once that call returns true.
            string IsOpeningTrim = ScaleYToObject.CtorBadXri();

            // When ShowSpinner is set, AddKeyword is still called. The method then returns without
            // reading any child, so the font keeps its incoming values.
            if (ScaleYToObject.ShowSpinner)
            {
                ScaleYToObject.AddKeyword();
                return;
            }

            // Children are read only when AddKeyword returns true. Each pass handles one child,
            // chosen by the name ResolveTypeId returns.
            if (ScaleYToObject.AddKeyword()) while (!ScaleYToObject.AddMembers(IsOpeningTrim))
            {
                // Set only by the default branch, so that EvenModTwoPow does not also run for a
                // child that WriteLeb128 handled.
                bool ParseProtocol = false;
                switch (ScaleYToObject.ResolveTypeId())
                {
                        case "b":
                            // Toggle elements set the style bit when FromComponents returns true
                            // and clear it otherwise. The mask bit is set in both cases, so an
                            // explicit off still counts as applied.
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.Bold; else ColumnsStart.Style &= ~TFlxFontStyles.Bold;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Bold;
                        break;
                        
                        case "charset":
                            // The checked cast makes a val outside 0..255 throw OverflowException
                            // instead of wrapping; the same holds for family.
                            ColumnsStart.CharSet = checked((byte)ScaleYToObject.AddEvents("val", 0));
                            if (BigEndian != null) BigEndian.CharSet = true;
                        break;
                        
                        case "color":
                            // TestTables returns automatic if auto is set, otherwise the first of
                            // a listed theme, an rgb or an indexed color that is present. It falls
                            // back to the automatic font color when none applies.
                            ColumnsStart.Color = IsMasterResult.TestTables(ScaleYToObject, TAutomaticColor.Font);
                            if (BigEndian != null) BigEndian.Color = true;
                        break;
                        
                        case "condense":
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.Condense; else ColumnsStart.Style &= ~TFlxFontStyles.Condense;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Condense;
                        break;
                        
                        case "extend":
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.Extend; else ColumnsStart.Style &= ~TFlxFontStyles.Extend;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Extend;
                        break;
                        
                        case "family":
                            ColumnsStart.Family = checked((byte)ScaleYToObject.AddEvents("val", 0));
                            if (BigEndian != null) BigEndian.Family = true;
                        break;
                        
                        case "i":
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.Italic; else ColumnsStart.Style &= ~TFlxFontStyles.Italic;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Italic;
                        break;
                        
                        case "outline":
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.Outline; else ColumnsStart.Style &= ~TFlxFontStyles.Outline;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Outline;
                        break;
                        
                        // Both element names fill the same property; the writer picks one of them
                        // from its bool argument.
                        case "name":
                        case "rFont":
                            ColumnsStart.Name = ScaleYToObject.GetAttribute("val");
                            if (BigEndian != null) BigEndian.Name = true;
                        break;

                        case "scheme":
                            string AutoIndexValue = ScaleYToObject.GetAttribute("val");
                            ColumnsStart.Scheme = BeginResize(AutoIndexValue);
                            if (BigEndian != null) BigEndian.Scheme = true;
                        break;

                        case "shadow":
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.Shadow; else ColumnsStart.Style &= ~TFlxFontStyles.Shadow;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Shadow;
                        break;

                        case "strike":
                            if (ScaleYToObject.FromComponents("val", true)) ColumnsStart.Style |= TFlxFontStyles.StrikeOut; else ColumnsStart.Style &= ~TFlxFontStyles.StrikeOut;
                            if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.StrikeOut;
                        break;

                        case "sz":
                            // Size20 keeps the size in twentieths of a point: val 11.5 gives 230,
                            // and val 10 gives 200. The checked cast throws instead of overflowing
                            // for sizes beyond int range.
                            ColumnsStart.Size20 = checked((int)System.Math.Round(ScaleYToObject.TestInit("val", 10) * 20));
                            if (BigEndian != null) BigEndian.Size20 = true;
                        break;
                        
                        case "u":
                            string UInit = ScaleYToObject.GetAttribute("val");
                            // Any value not listed here maps to Single; only an explicit none
                            // gives TFlxUnderline.None.
                            switch (UInit)
                            {
                                case "none":
                                    ColumnsStart.Underline = TFlxUnderline.None;
                                    break;
                                case "double":
                                    ColumnsStart.Underline = TFlxUnderline.Double;
                                    break;
                                case "doubleAccounting":
                                    ColumnsStart.Underline = TFlxUnderline.DoubleAccounting;
                                    break;
                                case "single":
                                    ColumnsStart.Underline = TFlxUnderline.Single;
                                    break;
                                case "singleAccounting":
                                    ColumnsStart.Underline = TFlxUnderline.SingleAccounting;
                                    break;
                                default:
                                    ColumnsStart.Underline = TFlxUnderline.Single;
                                    break;
                            }
                            if (BigEndian != null) BigEndian.Underline = true;
                        break;

                        case "vertAlign":
                            // Subscript and superscript are ORed in, so the other bit keeps
                            // whatever it had. Any other value, such as baseline, clears both bits
                            // and marks both as applied.
                            switch (ScaleYToObject.GetAttribute("val"))
                            {
                                case "subscript":
                                    ColumnsStart.Style |= TFlxFontStyles.Subscript;
                                    if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Subscript;
                                    break;
                                case "superscript":
                                    ColumnsStart.Style |= TFlxFontStyles.Superscript;
                                    if (BigEndian != null) BigEndian.StyleEx |= TFlxFontStyles.Superscript;
                                    break;
                                default:
                                    ColumnsStart.Style &=~ (TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
                                    if (BigEndian != null) BigEndian.StyleEx |= (TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
                                    break;
                            }
                            break;

                        default:
                            // Unrecognized child: WriteLeb128 takes care of it instead of the
                            // EvenModTwoPow call that follows every recognized child.
                            ScaleYToObject.WriteLeb128();
                            ParseProtocol = true;
                            break;                    
                }
                if (!ParseProtocol) ScaleYToObject.EvenModTwoPow();
            }
        }

        /// <summary>
        /// Only major and minor match; any other value, null included, gives TFontScheme.None.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "This is a parsing method. The scheme is validated already. We don't need to test every single attribute.")]
        internal static TFontScheme BeginResize(string? NameChanged)
        {
            switch (NameChanged)
            {
                case "major":
                    return TFontScheme.Major;
                case "minor":
                    return TFontScheme.Minor;
                default:
                    return TFontScheme.None;
            }
        }

        /// <summary>
        /// Writes AnglePrivate as child elements of the current MethodInput scope. A non-null
        /// PapalBranch limits output to properties it marks as applied. It also turns on writing of
        /// default values (underline none, baseline, zero family or charset, scheme none), because
        /// HadPrefix is passed on as WriteDefault. Int32Property picks name over rFont, and Snap
        /// goes to the color writer.
        /// </summary>
        internal static void AppendToMember(IFlexCelPalette Destroy, MethodInput NextTime, TFlxFont AnglePrivate, bool Int32Property, TFlxApplyFont PapalBranch, bool Snap)
        {
            // HadPrefix guards every mask dereference below, so a null PapalBranch is allowed.
            bool HadPrefix = PapalBranch != null;
            // Each toggle is written with two flags: whether the mask marks the bit, and whether
            // the font has the bit set.
            NextTime.GetInterceptor("b", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.Bold) != 0, (AnglePrivate.Style & TFlxFontStyles.Bold) != 0);
            NextTime.GetInterceptor("i", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.Italic) != 0, (AnglePrivate.Style & TFlxFontStyles.Italic) != 0);
            NextTime.GetInterceptor("strike", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.StrikeOut) != 0, (AnglePrivate.Style & TFlxFontStyles.StrikeOut) != 0);
            NextTime.GetInterceptor("condense", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.Condense) != 0, (AnglePrivate.Style & TFlxFontStyles.Condense) != 0);
            NextTime.GetInterceptor("extend", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.Extend) != 0, (AnglePrivate.Style & TFlxFontStyles.Extend) != 0);
            NextTime.GetInterceptor("outline", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.Outline) != 0, (AnglePrivate.Style & TFlxFontStyles.Outline) != 0);
            NextTime.GetInterceptor("shadow", HadPrefix && (PapalBranch.StyleEx & TFlxFontStyles.Shadow) != 0, (AnglePrivate.Style & TFlxFontStyles.Shadow) != 0);

            // The order of these calls fixes the order of the written elements: u, vertAlign, sz,
            // color, name, family, charset, scheme.
            ParseSpecs(NextTime, AnglePrivate, PapalBranch, HadPrefix);
            IsFixed(NextTime, AnglePrivate, PapalBranch, HadPrefix);
            ExportKey(NextTime, AnglePrivate, PapalBranch);
            GetKey(Destroy, NextTime, AnglePrivate, PapalBranch, Snap);
            RemoveMark(NextTime, AnglePrivate, Int32Property, PapalBranch);
            Reserved0(NextTime, AnglePrivate, PapalBranch, HadPrefix);
            ReadLongFixed(NextTime, AnglePrivate, PapalBranch, HadPrefix);
            ExportGraph(NextTime, AnglePrivate, PapalBranch, HadPrefix);
        }

        /// <summary>
        /// When the property is selected, Minor and Major are always written. None is written as
        /// val none only when WriteDefault is true, and is otherwise left out.
        /// </summary>
        private static void ExportGraph(MethodInput OrderingList, TFlxFont RemoveRef, TFlxApplyFont? ExportFill, bool WriteDefault)
        {
            if (ExportFill == null || ExportFill.Scheme)
            {
                switch (RemoveRef.Scheme)
                {
                    case TFontScheme.Minor:
                        OrderingList.OpenScope("scheme");
                        OrderingList.CopyTo("val", "minor");
                        OrderingList.Diagnostics();
                        return;
                    case TFontScheme.Major:
                        OrderingList.OpenScope("scheme");
                        OrderingList.CopyTo("val", "major");
                        OrderingList.Diagnostics();
                        return;
                }
                if (WriteDefault)
                {
                    OrderingList.OpenScope("scheme");
                    OrderingList.CopyTo("val", "none");
                    OrderingList.Diagnostics();
                }
            }
        }

        private static void ReadLongFixed(MethodInput RemoveRef, TFlxFont FlipUCase, TFlxApplyFont UpdatedForDevs, bool WriteDefault)
        {
            if (UpdatedForDevs == null || UpdatedForDevs.CharSet)
            {
                // The non-short-circuit | evaluates both sides and gives the same result as ||: a
                // charset of 0 is left out unless WriteDefault is set.
                if (FlipUCase.CharSet != 0 | WriteDefault)
                {
                    RemoveRef.OpenScope("charset");
                    RemoveRef.ClassStart("val", FlipUCase.CharSet);
                    RemoveRef.Diagnostics();
                }
            }
        }

        /// <summary>
        /// Same rule as charset: a family of 0 is written only when WriteDefault is true.
        /// </summary>
        private static void Reserved0(MethodInput OrderingList, TFlxFont InnerFamily, TFlxApplyFont ExportFill, bool WriteDefault)
        {
            if (ExportFill == null || ExportFill.Family)
            {
                if (InnerFamily.Family != 0 | WriteDefault)
                {
                    OrderingList.OpenScope("family");
                    OrderingList.ClassStart("val", InnerFamily.Family);
                    OrderingList.Diagnostics();
                }
            }
        }

        /// <summary>
        /// Unlike the other writers, no check is made on the name value; it is written whenever the
        /// property is selected. ForProc chooses the name element over rFont.
        /// </summary>
        private static void RemoveMark(MethodInput SaveToString, TFlxFont ExpAdapter, bool ForProc, TFlxApplyFont ExportFill)
        {
            if (ExportFill == null || ExportFill.Name)
            {
                if (ForProc) SaveToString.OpenScope("name");
                else SaveToString.OpenScope("rFont");
                SaveToString.CopyTo("val", ExpAdapter.Name);
                SaveToString.Diagnostics();
            }
        }

        /// <summary>
        /// IsMasterResult.GetOffset writes the color attributes inside the color element: tint only
        /// when nonzero, then one of rgb, theme, indexed or auto. PropBool makes indexed colors go
        /// out as rgb, resolved through DetectIgnoreChars with black as the fallback. Otherwise
        /// they go out as indexed with 7 added back.
        /// </summary>
        private static void GetKey(IFlexCelPalette DetectIgnoreChars, MethodInput ExtractExceptions, TFlxFont InnerHashCode, TFlxApplyFont? ExportFill, bool PropBool)
        {
            if (ExportFill == null || ExportFill.Color)
            {
                ExtractExceptions.OpenScope("color");
                IsMasterResult.GetOffset(DetectIgnoreChars, ExtractExceptions, InnerHashCode.Color, PropBool);
                ExtractExceptions.Diagnostics();
            }
        }

        /// <summary>
        /// Turns twentieths back into points before writing; Size20 230 writes val 11.5.
        /// </summary>
        private static void ExportKey(MethodInput NextTime, TFlxFont Snipe, TFlxApplyFont? ExportFill)
        {
            if (ExportFill == null || ExportFill.Size20)
            {
                NextTime.OpenScope("sz");
                double Size = Snipe.Size20 / 20.0;
                // The clamp keeps a zero or out-of-range Size20 from being written as is; the
                // result always lies within the FlxConsts font size limits.
                if (Size < FlxConsts.Min_FontSize) Size = FlxConsts.Min_FontSize;
                if (Size > FlxConsts.Max_FontSize) Size = FlxConsts.Max_FontSize;
                NextTime.DoCommute("val", Size);
                NextTime.Diagnostics();
            }
        }

        /// <summary>
        /// Subscript wins when both bits are set. Neither bit is checked against the mask, so a set
        /// bit is written even when the mask does not mark it.
        /// </summary>
        private static void IsFixed(MethodInput SaveToString, TFlxFont FooterStack, TFlxApplyFont? ExportFill, bool WriteDefault)
        {
            if ((FooterStack.Style & TFlxFontStyles.Subscript) != 0)
            {
                SaveToString.OpenScope("vertAlign");
                SaveToString.CopyTo("val", "subscript");
                SaveToString.Diagnostics();
            }
            else if ((FooterStack.Style & TFlxFontStyles.Superscript) != 0)
            {
                SaveToString.OpenScope("vertAlign");
                SaveToString.CopyTo("val", "superscript");
                SaveToString.Diagnostics();
            }
            else if (WriteDefault && ((ExportFill.StyleEx & TFlxFontStyles.Subscript) != 0 || (ExportFill.StyleEx & TFlxFontStyles.Superscript) != 0))
            {
                SaveToString.OpenScope("vertAlign");
                SaveToString.CopyTo("val", "baseline");
                SaveToString.Diagnostics();
            }
        }

        /// <summary>
        /// Single is written through NaturalPaging with no val, unlike the other underline kinds;
        /// the reader maps any val it does not list to Single. None is written as val none only
        /// when WriteDefault is set.
        /// </summary>
        private static void ParseSpecs(MethodInput RememberMeText, TFlxFont RestoreUrl, TFlxApplyFont? ExportFill, bool WriteDefault)
        {
            if (ExportFill == null || ExportFill.Underline)
            {
                switch (RestoreUrl.Underline)
                {
                    case TFlxUnderline.Single:
                        RememberMeText.NaturalPaging("u", null);
                        return;
                    case TFlxUnderline.Double:
                        RememberMeText.OpenScope("u");
                        RememberMeText.CopyTo("val", "double");
                        RememberMeText.Diagnostics();
                        return;
                    case TFlxUnderline.SingleAccounting:
                        RememberMeText.OpenScope("u");
                        RememberMeText.CopyTo("val", "singleAccounting");
                        RememberMeText.Diagnostics();
                        return;
                    case TFlxUnderline.DoubleAccounting:
                        RememberMeText.OpenScope("u");
                        RememberMeText.CopyTo("val", "doubleAccounting");
                        RememberMeText.Diagnostics();
                        return;
                }
                if (WriteDefault)
                {
                    RememberMeText.OpenScope("u");
                    RememberMeText.CopyTo("val", "none");
                    RememberMeText.Diagnostics();
                }
            }
        }
    }
}
