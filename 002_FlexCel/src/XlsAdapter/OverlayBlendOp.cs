/*
 * Reads the children of a font element into a TFlxFont and writes a font back as such children.
 * While reading, an optional TFlxApplyFont records which properties the element actually set; when
 * writing, the same object limits output to those properties. PopBlock calls the helpers in a
 * fixed order, so the child elements always come out in that sequence. When an apply record is
 * given, neutral values such as no underline, baseline, charset 0 or scheme none are written
 * explicitly so they can override another font, while without one they are mostly left out.
 */
using System;
using FlexCel.Core;
#pragma warning disable CS1591

namespace FlexCel.XlsAdapter
{
    internal static class OverlayBlendOp
    {
		/// <summary>
		/// The element name is taken before reading, so the loop below can tell when its own
		/// closing element has been reached.
		/// </summary>
		internal static void UseTestHost(MemberCache reader, TFlxFont font, TFlxApplyFont applyFont)
		{
			string parentName = reader.InfoFormat();
			// When ClientSample is set, Dominates is called once and no children are read.
			if (reader.ClientSample)
			{
				reader.Dominates();
				return;
			}
			if (!reader.Dominates())
			{
				return;
			}
			// Each pass handles one child; the apply flags are set even when a style is turned
			// off, so an explicit off value is kept apart from an absent element.
			while (!reader.KeyDown5(parentName))
			{
				bool skipped = false;
				switch (reader.GetLeaseState())
				{
					case "b":
						// A missing val counts as true, so a bare b element turns bold on.
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.Bold;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.Bold;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.Bold;
						}
						break;
					case "charset":
						// The checked cast throws OverflowException for a value outside 0 to 255
						// instead of wrapping.
						font.CharSet = checked((byte)reader.OnRowDeleted("val", 0));
						if (applyFont != null)
						{
							applyFont.CharSet = true;
							break;
						}
						break;
					case "color":
						font.Color = EmailCardData.AddColumns(reader, TAutomaticColor.Font);
						if (applyFont != null)
						{
							applyFont.Color = true;
							break;
						}
						break;
					case "condense":
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.Condense;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.Condense;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.Condense;
						}
						break;
					case "extend":
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.Extend;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.Extend;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.Extend;
						}
						break;
					case "family":
						font.Family = checked((byte)reader.OnRowDeleted("val", 0));
						if (applyFont != null)
						{
							applyFont.Family = true;
							break;
						}
						break;
					case "i":
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.Italic;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.Italic;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.Italic;
						}
						break;
					case "outline":
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.Outline;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.Outline;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.Outline;
						}
						break;
					case "rFont":
					case "name":
						font.Name = reader.GetAttribute("val");
						if (applyFont != null)
						{
							applyFont.Name = true;
							break;
						}
						break;
					case "scheme":
						{
							string attribute = reader.GetAttribute("val");
							font.Scheme = OverlayBlendOp.SetLogFactory(attribute);
							if (applyFont != null)
							{
								applyFont.Scheme = true;
							}
							break;
						}
					case "shadow":
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.Shadow;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.Shadow;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.Shadow;
						}
						break;
					case "strike":
						if (reader.Decode("val", true))
						{
							font.Style |= TFlxFontStyles.StrikeOut;
						}
						else
						{
							font.Style &= ~TFlxFontStyles.StrikeOut;
						}
						if (applyFont != null)
						{
							applyFont.StyleEx |= TFlxFontStyles.StrikeOut;
						}
						break;
					case "sz":
						// Sizes are stored in twentieths of a point, with 10 points assumed when
						// val is missing; for example 11.5 becomes 230.
						font.Size20 = checked((int)Math.Round(reader.ArrayUInt("val", 10.0) * 20.0));
						if (applyFont != null)
						{
							applyFont.Size20 = true;
							break;
						}
						break;
					case "u":
						{
							string attribute = reader.GetAttribute("val");
							switch (attribute)
							{
								case "none":
									font.Underline = TFlxUnderline.None;
									break;
								case "double":
									font.Underline = TFlxUnderline.Double;
									break;
								case "doubleAccounting":
									font.Underline = TFlxUnderline.DoubleAccounting;
									break;
								case "single":
									font.Underline = TFlxUnderline.Single;
									break;
								case "singleAccounting":
									font.Underline = TFlxUnderline.SingleAccounting;
									break;
								// Any unrecognized or missing underline value is treated as
								// Single.
								default:
									font.Underline = TFlxUnderline.Single;
									break;
							}
							if (applyFont != null)
							{
								applyFont.Underline = true;
								break;
							}
							break;
						}
					case "vertAlign":
						{
							string attribute = reader.GetAttribute("val");
							switch (attribute)
							{
								case "subscript":
									font.Style |= TFlxFontStyles.Subscript;
									if (applyFont != null)
									{
										applyFont.StyleEx |= TFlxFontStyles.Subscript;
									}
									break;
								case "superscript":
									font.Style |= TFlxFontStyles.Superscript;
									if (applyFont != null)
									{
										applyFont.StyleEx |= TFlxFontStyles.Superscript;
									}
									break;
								// Any value other than subscript or superscript clears both flags
								// and marks both as applied, which is how baseline is recorded.
								default:
									font.Style &= ~(TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
									if (applyFont != null)
									{
										applyFont.StyleEx |= (TFlxFontStyles.Superscript | TFlxFontStyles.Subscript);
									}
									break;
							}
							break;
						}
					default:
						// Unknown children go through ComputeStats and are flagged so that
						// FormatDocument is not also called for them.
						reader.ComputeStats();
						skipped = true;
						break;
				}
				if (!skipped)
				{
					reader.FormatDocument();
				}
			}
		}

        /// <summary>
        /// Only major and minor are mapped; anything else, including null, gives None.
        /// </summary>
        internal static TFontScheme SetLogFactory(string value)
		{
			switch (value)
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
        /// Each style call passes whether the apply record flags that style and whether the font
        /// has it. The order of the helper calls below fixes the order of the written elements: u,
        /// vertAlign, sz, color, name or rFont, family, charset, scheme.
        /// </summary>
        internal static void PopBlock(IFlexCelPalette palette, ViewRenderer writer, TFlxFont font, bool useNameTag, TFlxApplyFont applyFont, bool indexedAsRgb)
		{
			bool hasApplyFont = applyFont != null;
			writer.TestPing("b", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.Bold) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.Bold) != TFlxFontStyles.Normal);
			writer.TestPing("i", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.Italic) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.Italic) != TFlxFontStyles.Normal);
			writer.TestPing("strike", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.StrikeOut) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.StrikeOut) != TFlxFontStyles.Normal);
			writer.TestPing("condense", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.Condense) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.Condense) != TFlxFontStyles.Normal);
			writer.TestPing("extend", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.Extend) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.Extend) != TFlxFontStyles.Normal);
			writer.TestPing("outline", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.Outline) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.Outline) != TFlxFontStyles.Normal);
			writer.TestPing("shadow", hasApplyFont && (applyFont.StyleEx & TFlxFontStyles.Shadow) != TFlxFontStyles.Normal, (font.Style & TFlxFontStyles.Shadow) != TFlxFontStyles.Normal);
			OverlayBlendOp.QuoteWraps(writer, font, applyFont, hasApplyFont);
			OverlayBlendOp.RotateImageCCW(writer, font, applyFont, hasApplyFont);
			OverlayBlendOp.CommonHandle(writer, font, applyFont);
			OverlayBlendOp.UpdateChooser(palette, writer, font, applyFont, indexedAsRgb);
			OverlayBlendOp.AddArrayToSelf(writer, font, useNameTag, applyFont);
			OverlayBlendOp.ValidatePath(writer, font, applyFont, hasApplyFont);
			OverlayBlendOp.GetClassMap(writer, font, applyFont, hasApplyFont);
			OverlayBlendOp.BoolToInt(writer, font, applyFont, hasApplyFont);
		}

		private static void BoolToInt(ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont, bool hasApplyFont)
		{
			// Minor and Major are always written when allowed; None is written only with an apply
			// record, so a plain font with no scheme produces no element.
			if (applyFont == null || applyFont.Scheme)
			{
				switch (font.Scheme)
				{
				case TFontScheme.Minor:
					writer.GetLines1("scheme");
					writer.RewindStream("val", "minor");
					writer.ElemMatch();
					return;
				case TFontScheme.Major:
					writer.GetLines1("scheme");
					writer.RewindStream("val", "major");
					writer.ElemMatch();
					return;
				}
				if (hasApplyFont)
				{
					writer.GetLines1("scheme");
					writer.RewindStream("val", "none");
					writer.ElemMatch();
				}
			}
		}

		private static void GetClassMap(ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont, bool hasApplyFont)
		{
			if (applyFont == null || applyFont.CharSet)
			{
				// Charset 0 is left out unless an apply record is present, in which case it is
				// written so it can override.
				if (font.CharSet != 0 || hasApplyFont)
				{
					writer.GetLines1("charset");
					writer.UpperBound("val", (int)font.CharSet);
					writer.ElemMatch();
				}
			}
		}

		private static void ValidatePath(ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont, bool hasApplyFont)
		{
			if (applyFont == null || applyFont.Family)
			{
				if (font.Family != 0 || hasApplyFont)
				{
					writer.GetLines1("family");
					writer.UpperBound("val", (int)font.Family);
					writer.ElemMatch();
				}
			}
		}

		private static void AddArrayToSelf(ViewRenderer writer, TFlxFont font, bool useNameTag, TFlxApplyFont applyFont)
		{
			if (applyFont == null || applyFont.Name)
			{
				// useNameTag chooses the element name (name or rFont); both carry the font name in
				// val, and the reader accepts either.
				if (useNameTag)
				{
					writer.GetLines1("name");
				}
				else
				{
					writer.GetLines1("rFont");
				}
				writer.RewindStream("val", font.Name);
				writer.ElemMatch();
			}
		}

		private static void UpdateChooser(IFlexCelPalette palette, ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont, bool indexedAsRgb)
		{
			if (applyFont == null || applyFont.Color)
			{
				writer.GetLines1("color");
				EmailCardData.RegexRange(palette, writer, font.Color, indexedAsRgb);
				writer.ElemMatch();
			}
		}

		private static void CommonHandle(ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont)
		{
			if (applyFont == null || applyFont.Size20)
			{
				writer.GetLines1("sz");
				// Size20 is converted back to points and clamped to the FlxConsts limits, so 230
				// is written as 11.5 while values outside the limits are written as the nearest
				// limit.
				double size = (double)font.Size20 / 20.0;
				if (size < FlxConsts.Min_FontSize)
				{
					size = FlxConsts.Min_FontSize;
				}
				if (size > FlxConsts.Max_FontSize)
				{
					size = FlxConsts.Max_FontSize;
				}
				writer.TestBool("val", size);
				writer.ElemMatch();
			}
		}

		private static void RotateImageCCW(ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont, bool hasApplyFont)
		{
			// If both flags are set, subscript wins; these checks do not look at the apply record,
			// so a font with either flag always writes vertAlign.
			if ((font.Style & TFlxFontStyles.Subscript) != TFlxFontStyles.Normal)
			{
				writer.GetLines1("vertAlign");
				writer.RewindStream("val", "subscript");
				writer.ElemMatch();
				return;
			}
			if ((font.Style & TFlxFontStyles.Superscript) != TFlxFontStyles.Normal)
			{
				writer.GetLines1("vertAlign");
				writer.RewindStream("val", "superscript");
				writer.ElemMatch();
				return;
			}
			// Baseline is written only to undo a sub- or superscript that the apply record marks
			// as applied.
			if (hasApplyFont && ((applyFont.StyleEx & TFlxFontStyles.Subscript) != TFlxFontStyles.Normal || (applyFont.StyleEx & TFlxFontStyles.Superscript) != TFlxFontStyles.Normal))
			{
				writer.GetLines1("vertAlign");
				writer.RewindStream("val", "baseline");
				writer.ElemMatch();
			}
		}

		private static void QuoteWraps(ViewRenderer writer, TFlxFont font, TFlxApplyFont applyFont, bool hasApplyFont)
		{
			if (!hasApplyFont || applyFont.Underline)
			{
				switch (font.Underline)
				{
					case TFlxUnderline.Single:
						// Single underline goes through GenTypedArg with a null value, and on
						// reading any val that is not one of the four names also comes back as
						// Single.
						writer.GenTypedArg("u", null);
						return;
					case TFlxUnderline.Double:
						writer.GetLines1("u");
						writer.RewindStream("val", "double");
						writer.ElemMatch();
						return;
					case TFlxUnderline.SingleAccounting:
						writer.GetLines1("u");
						writer.RewindStream("val", "singleAccounting");
						writer.ElemMatch();
						return;
					case TFlxUnderline.DoubleAccounting:
						writer.GetLines1("u");
						writer.RewindStream("val", "doubleAccounting");
						writer.ElemMatch();
						return;
					default:
						// Without an apply record, no underline writes nothing at all.
						if (hasApplyFont)
						{
							writer.GetLines1("u");
							writer.RewindStream("val", "none");
							writer.ElemMatch();
							return;
						}
						break;
				}
			}
		}
    }
}
