/*
 * Helpers that lay out and draw the text of one cell. GetTextRotationAngle, InnerRun, InitObj2 and
 * RemoveRecord turn stored cell settings into an angle and horizontal and vertical alignment
 * sides; InnerRun picks the side from the value's type, and RemoveRecord then overrides it unless
 * the format's alignment is general. OnPostScavenge takes those results, lays out the lines,
 * shrinks or replaces a single line that is too wide, aligns it, lets unwrapped text spill over
 * neighbouring cells, and draws it. OnActivated and GetHashesLine build the replacement line for a
 * number that does not fit.
 */
using System;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    internal partial class TRenderEngine
    {
		/// <summary>
		/// Converts a stored rotation to degrees. Values 0 to 90 are returned as they are, and 91
		/// to 180 become 90 minus the value (135 gives -45, 180 gives -90). Negative values, values
		/// above 180 and 255 all give 0; 255 also sets vertical. Right-to-left text flips the sign,
		/// except for exactly 90 and 180.
		/// </summary>
		internal static double GetTextRotationAngle (int rotation, out bool vertical, bool rightToLeft)
		{
			vertical = rotation == 255;
			double sign = rightToLeft && rotation != 90 && rotation != 180 ? -1 : 1;

			if (rotation < 0) return 0;
			if (rotation <= 90) return sign * rotation;
			if (rotation <= 180) return sign * (90 - rotation);

			return 0;
		}

        /// <summary>
        /// Chooses the default horizontal side from the value's type. Only strings set isText, and
        /// only numbers shown with an empty, "@" or general format set numericValue. In every other
        /// case the caller's isText and numericValue are left as they were.
        /// </summary>
        public static void InnerRun([Alias("TCellValue")] object value,
                                        TFlxFormat format,
                                            ref bool isText,
                                           ref double numericValue,
											ref TAlignSide alignment)
        {
            TCellType cellType = TExcelTypes.ObjectToCellType(value);
            switch (cellType)
            {
                case TCellType.Bool:
                case TCellType.Error:
                    alignment = TAlignSide.SrcPtrs;
                    return;

                case TCellType.String:
                case TCellType.Unknown:
                    TRichString rs = value as TRichString;
                    string s;
                    if (rs != null) s = (string)rs;
                    else s = value as String;

                    // SrcPtrs is the side RemoveRecord gives for centered alignment. Strings whose
                    // text reads right to left take the right side, FastSerializer; other strings
                    // take the left side, EndPoints.
                    if (s != null && TTextAndUnicodeInfo.IsTextRightToLeft(s, true))
                        alignment = TAlignSide.FastSerializer;
                    else
                        alignment = TAlignSide.EndPoints;

                    isText = true;
                    return;

                // With any other format numericValue is left unchanged, so a caller that passed 0
                // keeps 0, and OnActivated draws hashes for 0.
                case TCellType.Number:
                    if (format.Format == null || format.Format.Length == 0 ||
                        format.Format == "@" || string.Equals(format.Format, "general", StringComparison.OrdinalIgnoreCase))
                    {
                        numericValue = Convert.ToDouble(value, System.Globalization.CultureInfo.CurrentCulture);
                    }
                    alignment = TAlignSide.FastSerializer;
                    return;

                default:
                    alignment = TAlignSide.FastSerializer;
                    return;
            }
        }


        /// <summary>
        /// A justified or distributed setting counts as top only when the text is not rotated. With
        /// rotation, and for any alignment not listed, vertAlignment keeps the value the caller
        /// passed.
        /// </summary>
        internal static void InitObj2(TVFlxAlignment vAlign, double rotation,
                                            ref TVAlignSide vertAlignment)
        {
            switch (vAlign)
            {
                case TVFlxAlignment.top:
                    vertAlignment = TVAlignSide.NegPattern;
                    return;

                case TVFlxAlignment.justify:
                case TVFlxAlignment.distributed:
                    if (rotation == 0) { vertAlignment = TVAlignSide.NegPattern; return; }
                    return;

                case TVFlxAlignment.bottom:
                    vertAlignment = TVAlignSide.InDoubleQuote;
                    return;

                case TVFlxAlignment.center:
                    vertAlignment = TVAlignSide.DeviceSubtype;
                    return;
            }
        }

        /// <summary>
        /// General alignment sets isGeneral and leaves alignment untouched, so a side chosen
        /// earlier by cell type, as InnerRun does, stands. Alignments not listed also leave it
        /// unchanged.
        /// </summary>
        internal static void RemoveRecord(THFlxAlignment hAlign, 
                                           ref TAlignSide alignment,
                                           out bool isGeneral)
        {
            isGeneral = false;
            switch (hAlign)
            {
                case THFlxAlignment.left:
                    alignment = TAlignSide.EndPoints;
                    return;

                case THFlxAlignment.center:
                case THFlxAlignment.center_across_selection:
                    alignment = TAlignSide.SrcPtrs;
                    return;

                case THFlxAlignment.general:
                    isGeneral = true;
                    return;


                case THFlxAlignment.right:
                    alignment = TAlignSide.FastSerializer;
                    return;
            }
        }

        /// <summary>
        /// Builds the line of '#' that fits availableWidth, without subtracting any margin. For
        /// example, 50 units with a '#' of width 7 gives 7 characters, 49 wide. If the '#' measures
        /// 0 wide, 15 are used.
        /// </summary>
        private static TTextLine GetHashesLine(IFlxGraphics graphics, InputModel inputModel,
                                               double zoom, TUIFont font,
                                                  double availableWidth)
        {
            TTextAndUnicodeInfo tii = new TTextAndUnicodeInfo("#", TFlxReadingOrder.Context);
            double tWidth;
            TUISize sz = TTextWrapper.MeasureText(graphics, inputModel, zoom, font, tii, out tWidth);
            int maxChars = sz.Width == 0 ? 15 : (int)(availableWidth / sz.Width);
            if (maxChars < 0) maxChars = 0;

            return new TTextLine(new TTextAndUnicodeInfo(new TRichString(new string('#', maxChars)), TFlxReadingOrder.Context),
                false, sz.Width * maxChars, sz.Height, null);
        }

        /// <summary>
        /// Finds, by binary search, the largest count of significant digits from 1 to 16 whose "G"
        /// formatting fits availableWidth minus both margins. For example, the first try is middle
        /// 7, which is G8; if it fits, the next is (15+8)/2 = 11, which is G12. If no count fits,
        /// or the number is 0, it returns hashes instead. The search assumes width grows with the
        /// number of digits.
        /// </summary>
        public static TTextLine OnActivated(IFlxGraphics graphics, InputModel inputModel,
                                               double zoom, TUIFont font,
                                                  double number, double availableWidth,
                                                    double margin)
        {
            if (number == 0)
            {
                return GetHashesLine(graphics, inputModel, zoom, font, availableWidth);
            }

            TUISize lastSz = new TUISize(0, 0);
            TTextAndUnicodeInfo lastTii = null;
            int maxSigDigits = 15;
            int j = 0;
            while(j <= maxSigDigits)
            {
                int middle = (maxSigDigits + j) / 2;
                TTextAndUnicodeInfo tii = new TTextAndUnicodeInfo(new TRichString(number.ToString("G" + (middle + 1).ToString(System.Globalization.CultureInfo.CurrentCulture), System.Globalization.CultureInfo.CurrentCulture)), TFlxReadingOrder.Context);

                double tWidth;
                TUISize sz = TTextWrapper.MeasureText(graphics, inputModel, zoom, font, tii, out tWidth);
                // Too wide, so search fewer digits. Otherwise keep this text as the best so far
                // and try more digits.
                if (sz.Width > (availableWidth - 2 * margin))
                {
                    maxSigDigits = middle - 1;
                }
                else
                {
                    lastTii = tii;
                    lastSz = sz;
                    j = middle + 1;
                }
            }

            if (lastTii != null)
            {
                return new TTextLine(lastTii, false, lastSz.Width, lastSz.Height, null);
            }

            return GetHashesLine(graphics, inputModel, zoom, font, availableWidth);
        }



		internal static void OnPostScavenge(ExcelFile workbook, IFlxGraphics graphics, 
                                                  InputModel inputModel, double zoom, 
												    bool embedFonts, IObjectPositionProvider simulation, 
													  int col, int row, 
                                                             ref TUIRectangle cellRect, ref TUIRectangle clipRect,
                                                               TSpannedCells spannedCells, bool draw,
												                 bool stopEarly, double margin,
																	  bool wrap, bool justified,
																		THFlxAlignment hAlign, TVFlxAlignment vAlign,
																		  double rotation, bool verticalText,
                                                                               TFlxFont font, ref TUIColor fontColor, 
                                                                                 ref TSubSuperscript linkElement, ref TAlignSide hAlignment, 
                                                                                    TVAlignSide vAlignment, double indent,
                                                                                      TTextAndUnicodeInfo text, bool merged,
                                                                                        bool isText, double numericValue,
                                                                                          TAdaptativeFormats adaptiveFormats, bool shrinkToFit,
                                                                                            bool clipText)
        {
            // The font is scaled by both zoom and the size factor of linkElement, and that font is
            // used for both measuring and drawing.
            TUIFont skFont = inputModel.OpenIfClosed(font, linkElement.SizeFactor * zoom);

            TUITextDecoration decoration = ExcelFont.ConvertTextDecoration(font);

            double sin = Math.Sin(rotation * Math.PI / 180);
            double cos = Math.Cos(rotation * Math.PI / 180);
            TUISize textSize;
            TTextLines lines;
            TLineDescents lineData;
            // Adaptive formats take part only in a real draw; measuring passes lay out without
            // them.
            TAdaptativeFormats adaptiveFormatOverride = draw ? adaptiveFormats : null;
            double shrinkFactor = 1;
            // The indent narrows the layout area from the left, so wrapping uses the width left
            // after the indent.
            TUIRectangle indentedRect = new TUIRectangle(cellRect.Left + indent, cellRect.Top, cellRect.Width - indent, cellRect.Height);
            TTextRenderer.LayoutLines(graphics, inputModel, zoom, indentedRect, margin, wrap, rotation, verticalText, text, skFont, adaptiveFormatOverride, out textSize, out lines, out lineData);

            if (lines.Count > 0)
            {
                double[] xOffsets;
                double[] yOffsets;
                if (lines.Count == 1)
                {
                    // Only a single line is fitted. Text that is not shrink-to-fit keeps its
                    // width, so it can spill or be clipped later.
                    if (shrinkToFit || !isText)
                    {
                        double viewportWidth = cellRect.Width;
                        // For rotated text, the room is the length along the baseline that fits in
                        // the cell height. At 90 degrees this is the height itself. At 45 degrees,
                        // a height of 40 and a line of 10 give 40/0.707 - 10 = 46.6.
                        if (rotation != 0)
                            viewportWidth = cellRect.Height / Math.Abs(sin) - lines[0].Height * cos / Math.Abs(sin);

                        if (lines[0].Width > (viewportWidth - 2 * margin))
                        {
                            if (shrinkToFit)
                            {
                                // For example, a room of 100 with margin 2 and a line of 192 gives
                                // a factor of 0.5. The factor never enlarges, and it is passed to
                                // DrawText so the glyphs shrink too.
                                if (lines[0].Width > 0)
                                    shrinkFactor = (viewportWidth - 2 * margin) / lines[0].Width;
                                if (shrinkFactor > 1) shrinkFactor = 1;
                                lines[0].Width *= shrinkFactor;
                                lines[0].Height *= shrinkFactor;
                                textSize.Width *= shrinkFactor;
                                textSize.Height *= shrinkFactor;
                            }
                            else
                            {
                                // A number that is too wide becomes fewer significant digits or
                                // hashes, as in spreadsheet display.
                                lines[0] = OnActivated(graphics, inputModel, zoom, skFont, numericValue, viewportWidth, margin);
                            }
                        }
                    }
                }


                // AlignLines may change hAlignment through ref. This happens before the early
                // return, so measuring callers still receive it.
                TUIRectangle textRect = TTextRenderer.AlignLines(out xOffsets, out yOffsets, text, 
																		  vAlignment, ref hAlignment, 
																		    indent, rotation, 
                                                                              cellRect, margin, 
                                                                                textSize, justified, 
																				  verticalText, sin, cos, lines, workbook.Linespacing, 
																				    vAlign, clipText);


				// Wrapped, merged and shrunk text never spills into other cells, so a measuring
				// call can stop once the text is aligned.
				if ((wrap | merged | shrinkToFit) & stopEarly)
				{
					return;
				}

				TUIRectangle clientRect = new TUIRectangle(cellRect.Left + margin, cellRect.Top, cellRect.Width - 2 * margin, cellRect.Height);
				// Only unwrapped text in a real column, col >= 0, that is not shrunk may extend
				// its clip and text areas over empty neighbouring cells.
				if (!wrap && !merged && col >= 0)
				{
					if (!shrinkToFit)
                    {
						simulation.ExtendOverEmptyCells(col, row, spannedCells, hAlignment, ref clientRect, ref textRect);
					}
				}
                // Empty text skips drawing even when draw is set. When there are no lines at all,
                // nothing is aligned or drawn.
                if (draw && text.Length > 0)
				{
					TTextRenderer.DrawText(workbook, graphics, inputModel, zoom, embedFonts, cellRect, clipRect, clientRect, textRect, margin, hAlign, vAlign, rotation, fontColor, linkElement, textSize, lines, skFont, decoration, lineData, xOffsets, yOffsets, shrinkFactor);
				}
			}
		}
    }
}
