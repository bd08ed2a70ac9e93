/*
 * Lays out and draws cell text inside a rectangle, working in points. WriteMembers measures the
 * text and fills a LabelsRange of lines, with each width in InputLength and each height in
 * TokenParameter. It can also pad a wildcard character until the line fills the available extent.
 * GetMarshalInfo turns those lines into per-line drawing origins and a covering rectangle, using
 * OnPostScavenge for unrotated text and SetDeleteRole for rotated text, and RoundToOdd can shift
 * such a layout by fixed offsets. BuildTypes sets the clip and draws every line through AddFolder,
 * or word by word through TestAggregate for justified lines, reordering right-to-left text with
 * HandleSkip first.
 */
using System;
using FlexCel.Core;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using FlexCel.Report;
using System.IO;

namespace FlexCel.Render
{
    internal static class Started
    {
        /// <summary>
        /// Computes the overlap of two rectangles into Intersection and returns true only when that
        /// overlap is wider and taller than 0.001 points; Intersection is set even when the result
        /// is false. Example: horizontal spans 0..10 and 5..20 overlap on 5..10.
        /// </summary>
        private static bool PopulateStore(TUIRectangle R1, TUIRectangle R2, out TUIRectangle Intersection)
        {
            Intersection = TUIRectangle.FromLTRB(Math.Max(R1.Left, R2.Left), Math.Max(R1.Top, R2.Top), Math.Min(R1.Right, R2.Right), Math.Min(R1.Bottom, R2.Bottom));
            return Intersection.Left < Intersection.Right - 0.001 && Intersection.Top < Intersection.Bottom - 0.001;
        }

        /// <summary>
        /// Converts an Excel color into a drawable color through the workbook, passing black as the
        /// default color; AddFolder uses it for the color of each rich text run.
        /// </summary>
        private static TUIColor Process(ExcelFile Workbook, TExcelColor Color)
        {
            return Color.ToColor(Workbook, Colors.Black);
        }

        /// <summary>
        /// Fills one X and one Y origin per line of Proc and returns the rectangle the laid-out
        /// text covers. BorderTop is the rotation angle in degrees: 0 selects OnPostScavenge, and
        /// any other value selects SetDeleteRole, which receives ColumnWidthsFpt as the sine and
        /// TerminationMode as the cosine of that angle. TotHeight is passed by reference to the
        /// unrotated path, which may overwrite it with a forced alignment.
        /// </summary>
        internal static FlexCel.Core.TUIRectangle GetMarshalInfo(out double[] YOffsets, out double[] XOffsets, TRichString RText, BundleConfig VAlign, ref TFConsts TotHeight, double Coeff, double BorderTop, TUIRectangle DispRect, double Monotype, TUISize HeightSum, bool Multline, bool LastContainerPersists, double ColumnWidthsFpt, double TerminationMode, LabelsRange Proc, double SingleWith, TVFlxAlignment RemainingPct)
        {
            // Vertical justify and distributed keep single spacing here because BuildTypes spreads
            // the leftover height between lines itself; every other vertical alignment uses
            // SingleWith as the line spacing multiplier.
            double Factor = RemainingPct == TVFlxAlignment.distributed || RemainingPct == TVFlxAlignment.justify ? 1 : SingleWith;
            // True when the first character with a strong direction is right-to-left, per
            // StaleQueries; for multiline text it forces the Employees alignment, which places
            // lines against the right edge.
            bool ForceRTL = StaleQueries(RText.ToString());
            // Both layout methods take their X array first, so YOffsets receives the horizontal
            // positions and XOffsets the vertical ones; RoundToOdd adds its offsets in the same
            // crossed order.
            YOffsets = new double[Proc.Count]; //in points.
            XOffsets = new double[Proc.Count]; //in points.
            if (BorderTop == 0)
                return OnPostScavenge(YOffsets, XOffsets, VAlign, ref TotHeight, Coeff, ref DispRect, Monotype, ref HeightSum, Multline, LastContainerPersists, ForceRTL, Proc, Factor);
            else
                return SetDeleteRole(YOffsets, XOffsets, VAlign, TotHeight, BorderTop, ref DispRect, Monotype, Multline, ColumnWidthsFpt, TerminationMode, Proc, Factor);
        }

        /// <summary>
        /// Lays out unrotated lines. Each Y is the bottom of its line and each X is its left start.
        /// The result spans from the leftmost line start across the full text width and height.
        /// Indent only shifts right- and left-placed lines, not centered ones.
        /// </summary>
        private static TUIRectangle OnPostScavenge(double[] XPos, double[] YPos, BundleConfig VAlign, ref TFConsts HAlign, double Indent, ref TUIRectangle CellRect, double Margin, ref TUISize TextSize, bool Multiline, bool ForceCenter, bool ForceRTL, LabelsRange Lines, double LineSpacing)
        {
            double AcumY = 0;
            double MinX = 0;
            int LastLine = YPos.Length - 1;
            // The block height counts the last line at its natural height and stretches the others
            // by LineSpacing, matching how AcumY advances below. Example: three 10-point lines
            // with TextSize.Height 30 and LineSpacing 1.5 give 10 + 20 * 1.5 = 40. With no lines,
            // the measured height is used as is.
            double TotalHeight = YPos.Length < 1 ? TextSize.Height : Lines[LastLine].TokenParameter + (TextSize.Height - Lines[LastLine].TokenParameter) * LineSpacing;

            for (int i = 0; i < XPos.Length; i++)
            {
                switch (VAlign)
                {
                    case BundleConfig.MergeChunks:
                        // Top alignment puts the first line's bottom one line height below the top
                        // margin.
                        YPos[i] = AcumY + CellRect.Top + Margin + Lines[i].TokenParameter;
                        break;
                    case BundleConfig.LoRange:
                        // Middle alignment centers the whole block. Example: a cell from 0 to 100
                        // with TotalHeight 40 starts the block at 30, so a 10-point first line
                        // gets Y = 40.
                        YPos[i] = AcumY + (CellRect.Top + CellRect.Bottom - TotalHeight) / 2 + Lines[i].TokenParameter;
                        break;
                    default:
                        // Bottom alignment, and any other vertical alignment value, stacks the
                        // block upward from the bottom margin.
                        YPos[i] = AcumY + CellRect.Bottom - Margin - TotalHeight + Lines[i].TokenParameter;
                        break;
                }
                AcumY += Lines[i].TokenParameter * LineSpacing;

                // For multiline text, right-to-left content forces right placement, and
                // ForceCenter is checked afterwards so centering wins; because HAlign is by
                // reference, the caller sees the forced value.
                if (Multiline)
                {
                    if (ForceRTL) HAlign = TFConsts.Employees;
                    if (ForceCenter) HAlign = TFConsts.ResponseCache;
                }

                switch (HAlign)
                {
                    case TFConsts.Employees:
                        // Right placement ends the line at the right margin minus the indent.
                        XPos[i] = CellRect.Right - Margin - Lines[i].InputLength - Indent;
                        break;
                    case TFConsts.ResponseCache:
                        // Centered lines ignore both the margin and the indent.
                        XPos[i] = (CellRect.Left + CellRect.Right - Lines[i].InputLength) / 2;
                        break;
                    default:
                        XPos[i] = CellRect.Left + Margin + 0.72 + Indent;
                        break;
                }

                // MinX keeps the leftmost line start, which becomes the left edge of the returned
                // rectangle; the first line seeds it because MinX starts at 0.
                if (i == 0 || MinX > XPos[i]) MinX = XPos[i];
            }

            // The top edge is the first line's bottom minus its height, or the top margin when
            // there are no lines.
            return new TUIRectangle(MinX, YPos.Length < 1 ? CellRect.Top + Margin : YPos[0] - Lines[0].TokenParameter, TextSize.Width, TotalHeight);
        }

        /// <summary>
        /// Lays out rotated lines, with Angle in degrees and SinAngle and CosAngle taken as its
        /// sine and cosine. A first pass places each line relative to the first and finds StartX,
        /// the horizontal shift that satisfies the alignment. A second pass applies StartX and
        /// unions each line's bounds into the returned rectangle. For negative angles it also moves
        /// each origin to the point where drawing starts.
        /// </summary>
        private static TUIRectangle SetDeleteRole(double[] XPos, double[] YPos, BundleConfig VAlign, TFConsts HAlign, double Angle, ref TUIRectangle CellRect, double Margin, bool Multiline, double SinAngle, double CosAngle, LabelsRange Lines, double LineSpacing)
        {
            TFConsts Align = HAlign;
            // Multiline rotated text ignores the requested alignment. 90 degrees, and angles below
            // 0 other than -90, use Employees (right placement). Other positive angles, and -90,
            // use HasXOffset, which has no case in the switch below and so falls to the
            // left-placement default.
            if (Multiline)
            {
                if (Angle == 90) Align = TFConsts.Employees;
                else if (Angle > 0) Align = TFConsts.HasXOffset;
                else if (Angle != -90) Align = TFConsts.Employees;
                else Align = TFConsts.HasXOffset;
            }

            double StartX = 0;
            double AcumX = 0;
            double MinX = 0;
            double MaxX = 0;

            for (int i = 0; i < Lines.Count; i++)
            {
                // The vertical extent of a rotated line is its height times the cosine plus its
                // width times the sine. Example at 30 degrees for a 100 by 10 line: 8.66 + 50 =
                // 58.66 points.
                double LineH = Lines[i].TokenParameter * CosAngle;
                double LineW = Lines[i].InputLength * SinAngle;
                double TextHeight = Math.Abs(LineW) + LineH;

                switch (VAlign)
                {
                    case BundleConfig.MergeChunks:
                        // Top alignment anchors the line a full rotated height below the top
                        // margin.
                        YPos[i] = CellRect.Top + Margin + TextHeight;
                        break;
                    case BundleConfig.LoRange:
                        // Middle alignment centers the rotated height inside the cell.
                        YPos[i] = (CellRect.Top + CellRect.Bottom + TextHeight) / 2;
                        break;
                    default:
                        YPos[i] = CellRect.Bottom - Margin;
                        break;
                }
                // Negative angles slope downward from the anchor, so the anchor moves up by the
                // rotated height.
                if (Angle < 0) YPos[i] -= TextHeight;

                // The horizontal reach of the line to the right of its anchor comes from its
                // width, and the reach to the left comes from its height.
                double RightExtent = Lines[i].InputLength * CosAngle;
                double LeftExtent = Lines[i].TokenParameter * SinAngle;

                if (i > 0)
                {
                    // Each line steps right by a line height divided by the sine, which is the
                    // horizontal gap between parallel slanted lines; positive angles use the
                    // current line's height and negative ones the previous line's.
                    int PrevLine = Angle > 0 ? i : i - 1;
                    AcumX += Lines[PrevLine].TokenParameter / SinAngle;
                }

                XPos[i] = AcumX;
                // Lines whose anchor Y differs from the first line's slide along the slant by that
                // difference times cos/sin, so all lines stay parallel.
                if (i > 0) XPos[i] += (YPos[0] - YPos[i]) * CosAngle / SinAngle;

                switch (Align)
                {
                    case TFConsts.Employees:
                        {
                            // Right placement keeps the line that reaches furthest right and sets
                            // StartX so that line's right end lands on the right margin.
                            double LineRight = XPos[i] + RightExtent;
                            if (LineRight > MaxX || i == 0)
                            {
                                MaxX = LineRight;
                                StartX = CellRect.Right - Margin - LineRight;
                            }
                            break;
                        }

                    case TFConsts.ResponseCache:
                        {
                            // Centering tracks both extremes; once the last line is seen, it
                            // centers the span MaxX - MinX in the cell, corrected by the first
                            // line's own offset for the sign of the angle.
                            double LineRight = XPos[i] + RightExtent;
                            if (LineRight > MaxX || i == 0) MaxX = LineRight;
                            double LineLeft = XPos[i] - Math.Abs(LeftExtent);
                            if (LineLeft < MinX || i == 0) MinX = LineLeft;

                            if (i == Lines.Count - 1)
                            {
                                if (Angle > 0)
                                    StartX = (CellRect.Left + CellRect.Right - (MaxX - MinX)) / 2 + Lines[0].TokenParameter * SinAngle;
                                else
                                    StartX = (CellRect.Left + CellRect.Right + (MaxX - MinX)) / 2 - Lines[0].InputLength * CosAngle;
                            }
                            break;
                        }

                    default:
                        {
                            // Left placement keeps the line that reaches furthest left and sets
                            // StartX so that line's left end lands on the left margin.
                            double LineLeft = XPos[i] - Math.Abs(LeftExtent);
                            if (LineLeft < MinX || i == 0)
                            {
                                MinX = LineLeft;
                                StartX = CellRect.Left + Margin - LineLeft;
                            }
                            break;
                        }
                }
            }

            double BoundsLeft = 0;
            double BoundsTop = 0;
            double BoundsRight = 0;
            double BoundsBottom = 0;

            for (int i = 0; i < Lines.Count; i++)
            {
                // StartX is only final after every line has been seen, which is why the shift is
                // applied in this second pass.
                XPos[i] += StartX;
                double RightExtent = Lines[i].InputLength * CosAngle;
                double LeftExtent = Lines[i].TokenParameter * SinAngle;
                double HeightExtent = Lines[i].TokenParameter * CosAngle;
                double WidthExtent = Lines[i].InputLength * SinAngle;

                // The first line seeds the bounds because they start at 0.
                if (i == 0)
                {
                    NewLine(XPos[i], YPos[i], Angle, RightExtent, LeftExtent, HeightExtent, WidthExtent, out BoundsLeft, out BoundsTop, out BoundsRight, out BoundsBottom);
                }
                else
                {
                    double LineLeft, LineTop, LineRight, LineBottom;
                    NewLine(XPos[i], YPos[i], Angle, RightExtent, LeftExtent, HeightExtent, WidthExtent, out LineLeft, out LineTop, out LineRight, out LineBottom);
                    BoundsLeft = Math.Min(BoundsLeft, LineLeft);
                    BoundsRight = Math.Max(BoundsRight, LineRight);
                    BoundsTop = Math.Min(BoundsTop, LineTop);
                    BoundsBottom = Math.Max(BoundsBottom, LineBottom);
                }

                // For negative angles, the stored origin moves from the anchor to the drawing
                // start; the bounds were taken before this move.
                if (Angle < 0)
                {
                    YPos[i] += HeightExtent;
                    XPos[i] += LeftExtent;
                }
            }

            return TUIRectangle.FromLTRB(BoundsLeft, BoundsTop, BoundsRight, BoundsBottom);
        }

        /// <summary>
        /// Computes the bounding box of one rotated line anchored at X, Y. For positive angles the
        /// line rises above Y. Otherwise Y is its top and the bottom lies below it, because
        /// WidthExtent is then negative. Example at -30 degrees for a 100 by 10 line: WidthExtent
        /// -50 and HeightExtent 8.66 give Bottom = Y + 58.66.
        /// </summary>
        private static void NewLine(double X, double Y, double Angle, double RightExtent, double LeftExtent, double HeightExtent, double WidthExtent, out double Left, out double Top, out double Right, out double Bottom)
        {
            Left = X - Math.Abs(LeftExtent);
            Right = X + RightExtent;
            if (Angle > 0)
            {
                Top = Y - WidthExtent - HeightExtent;
                Bottom = Y;
            }
            else
            {
                Top = Y;
                Bottom = Y - WidthExtent + HeightExtent;
            }
        }

        /// <summary>
        /// If text has LTR chars, as in numbers, we want to layout it normally, if it only contains RTL chars, we want to reverse the parts that will be layed out by hand (aligned differently), because this code assumes the text has already been reordered in the proper direction.
        /// </summary>
        internal static bool StaleQueries(string Text)
        {
            // Returns at the first character whose class from StartOption.ConvertToInt is 6 or
            // below: classes up to 2, negatives included, give false, and 3 to 6 give true. Other
            // classes are skipped, so an empty or all-skipped string gives false.
            for (int i = 0; i < Text.Length; i++)
            {
                sbyte res = StartOption.ConvertToInt(Text[i]);

                if (res <= 2) //0 ... 2
                    return false;

                if (res <= 6) //3 to 6
                    return true;
            }
            return false;
        }

        /// <summary>
        /// When ForceRTL is set and the text has at least two characters, it is passed through
        /// EmptyCast.ReadSignature; the result is a new TRichString built from the returned plain
        /// string.
        /// </summary>
        internal static FlexCel.Core.TRichString SetValue2(FlexCel.Core.TRichString RichText, bool ForceRTL)
        {
            if (!ForceRTL || RichText == null || RichText.Length < 2) return RichText;

            EmptyCast un = new EmptyCast(MOSS.eUnknown);
            string Buff = un.ReadSignature(RichText.Value);

            // The comparison is ordinal, so only an exact character-for-character match returns
            // the original instance.
            if (string.Equals(RichText.Value, Buff, StringComparison.Ordinal)) return RichText;
            return new TRichString(Buff);

        }

        /// <summary>
        /// Reorders the characters into display order when SaveCompressedData is set; callers in
        /// this class pass OnceToDo as that flag. StartOption.DocInfo receives the whole length as
        /// one segment and returns, for each output position, the source index to take.
        /// </summary>
        internal static FlexCel.Core.TRichString HandleSkip(FlexCel.Core.TRichString RichText, bool SaveCompressedData)
        {
            if (!SaveCompressedData || RichText == null || RichText.Length < 2) return RichText;

            StartOption bo = new StartOption(RichText.Value);
            int[] Data = { RichText.Length };
            int[] Index = bo.DocInfo(Data);

            //see if we really need to reorder. if not, return the same richtext.
            bool identity = true;
            // An identity map, where Index[i] equals i everywhere, means nothing moves, so the
            // original object is returned.
            for (int i = 0; i < Index.Length; i++)
            {
                if (Index[i] != i)
                {
                    identity = false;
                    break;
                }
            }

            if (identity) return RichText;

            char[] Buff = new char[Index.Length];
            for (int i = 0; i < Buff.Length; i++)
            {
                // Example: Index {2, 1, 0} over "abc" builds "cba".
                Buff[i] = RichText[Index[i]];
            }

            return new TRichString(new string(Buff));
        }

        /// <summary>
        /// Shifts a finished layout. The rectangle moves by both offsets, the first array gets the
        /// horizontal offset and the second the vertical one, matching GetMarshalInfo, whose
        /// YOffsets array holds horizontal positions.
        /// </summary>
        internal static void RoundToOdd(ref TUIRectangle PrintArea, double[] YOffsets, double[] XOffsets, double TotalOffsetH, double TotalOffsetV)
        {
            PrintArea.Offset(TotalOffsetH, TotalOffsetV);
            for (int i = 0; i < YOffsets.Length; i++)
            {
                YOffsets[i] += TotalOffsetH;
                XOffsets[i] += TotalOffsetV;
            }
        }

        /// <summary>
        /// Returns the length available to one line of text before wrapping. Unrotated, it is the
        /// width minus both margins. Rotated, it is the height left after both margins and one
        /// line's vertical share, divided by the absolute sine. Example at 45 degrees with height
        /// 100, margin 2 and a 10-point line: (100 - 4 - 7.07) / 0.707 ≈ 125.8. PrintArea is only
        /// read.
        /// </summary>
        private static double TransformBytes(ref TUIRectangle PrintArea, double MarginX, double DegAngle, double LineYOffset)
        {
            if (DegAngle == 0)
                return PrintArea.Width - 2 * MarginX;
            else
            {
                double sin = Math.Sin(DegAngle * Math.PI / 180);
                double cos = Math.Cos(DegAngle * Math.PI / 180);
                return (PrintArea.Height - 2 * MarginX - LineYOffset * cos) / Math.Abs(sin);
            }

        }

        /// <summary>
        /// Measures the text and fills maxs2 with its lines, OriginalSize with the overall size,
        /// and PaddingHeight with the extra value returned by the measuring call. When the
        /// available extent H is computed, TxTotalWidth serves as the rotation angle and
        /// ScaleFactor as the margin.
        /// </summary>
        internal static void WriteMembers(StringMatcher Graphics, SystemUsers FontFamily, double FirLineInd, TUIRectangle PaddingArea, double ScaleFactor, bool Chain2, double TxTotalWidth, bool OnceToDo, TRichString Fonts, TUIFont Handle, TAdaptativeFormats CommentChars, out TUISize OriginalSize, out LabelsRange maxs2, out TextTool PaddingHeight)
        {
            OriginalSize = new TUISize(0,0);
            maxs2 = new LabelsRange();
            PaddingHeight = new TextTool();

            double PrevOffsetY;
            double FWidth;
            double H;

            // Chain2 or OnceToDo hand the text to ColorJob.AddUsing along with the extent H;
            // otherwise the whole text is kept as one line.
            bool TwoPass = Chain2 || OnceToDo;
            if (TwoPass)
            {
                TUISize Empty;

                // A single "M" is measured only for its height, which TransformBytes needs for
                // rotated text before the real lines exist.
                TRichString AllFonts = new TRichString("M");
                Empty = ColorJob.TryInvoke(Graphics, FontFamily, FirLineInd, Handle, AllFonts, out PrevOffsetY);

                H = TransformBytes(ref PaddingArea, ScaleFactor, TxTotalWidth, Empty.Height);

                ColorJob.AddUsing(Graphics, FontFamily, FirLineInd, Fonts, Handle, H, maxs2, out OriginalSize, OnceToDo, PaddingHeight, CommentChars);

            }
            else
            {
                maxs2.Add(new UpdateHelper(Fonts, false, 0, 0, CommentChars)); //if one shot, we always clip the rect.
                FWidth = 0;
                OriginalSize = ColorJob.TryInvoke(Graphics, FontFamily, FirLineInd, Handle, Fonts, out FWidth);
                // The single line stores its measured width and height, which the layout methods
                // read back as InputLength and TokenParameter.
                maxs2[0].InputLength = OriginalSize.Width;
                maxs2[0].TokenParameter = OriginalSize.Height;
               
                H = TransformBytes(ref PaddingArea, ScaleFactor, TxTotalWidth, OriginalSize.Height);

                PaddingHeight.Add(FWidth);
            }   
            if (CommentChars != null && CommentChars.WildcardPos >= 0) //we need to recalculate the margins if we are padding with the wildcard.
            {
                H -= 2 * ScaleFactor;	//Since we'll add lots of characters, make sure we leave the margin
                if (OnceToDo) return;	//if OnceToDo, we are only drawing.
                // Padding only runs when measuring rather than drawing; StopSSH grows the wildcard
                // line toward the reduced extent H.
                StopSSH(Graphics, FontFamily, FirLineInd, Handle, H, maxs2, ref OriginalSize);
            }
        }

        /// <summary>
        /// Finds the first line that has a wildcard pad position and pads it to width CurrLight
        /// through NextInternal. The scan gives up with no padding as soon as it meets a line with
        /// no text or with rich runs, even if a later line has a wildcard.
        /// </summary>
        private static void StopSSH(StringMatcher Url, SystemUsers Resource, double IconSizeY, TUIFont Obj, double CurrLight, LabelsRange Octets, ref TUISize Pin)
        {
            UpdateHelper Update = null;

            foreach (UpdateHelper u in Octets)
            {
                if (u.FieldLayout == null || u.FieldLayout.RTFRunCount > 0)
                    return; //if we are padding RTF, we'll give up justification. (Also, we only check size with simple text, not with rich)

                if (u.NodeFactory != null && u.NodeFactory.WildcardPos >= 0)
                {
                    Update = u;
                    break;
                }
            }

            if (Update == null) return;
            NextInternal(Url, Resource, IconSizeY, Obj, CurrLight, ref Pin, Update);
        }

        /// <summary>
        /// Repeats the character at WildcardPos so the line is as wide as possible while staying
        /// under CurrLight. It then stores the new text, width and position changes in Update, and
        /// widens CurrSize when needed.
        /// </summary>
        internal static void NextInternal(StringMatcher Graphics, SystemUsers FontFamily, double FirLineInd, TUIFont Handle,  double CurrLight, ref TUISize CurrSize, UpdateHelper Update)
        {
            if (Update == null || Update.NodeFactory == null) return;

            int i = Update.NodeFactory.WildcardPos;
            if (i < 0) return;

            string OldS = Update.FieldLayout.ToString();

            string PadChar = "" + OldS[i];
            // A surrogate pair at the pad position is repeated as a whole, so no half character is
            // ever inserted.
            if (DebuggerTarget.ParseString(OldS, i) && i + 1 < OldS.Length) //pad surrogates
                PadChar += OldS[i + 1];
            
            string S = OldS;
            // Starting from the text without the pad character lets the result end up with zero
            // copies of it.
            OldS = OldS.Remove(i, PadChar.Length);

            string ToReturn = OldS;
            double w;
            double sw = Update.InputLength;

            int cts = 0;
            // Each pass measures the candidate; if it fits, it becomes the result and one more
            // copy is inserted for the next pass. The loop ends at the first candidate reaching
            // CurrLight, or after 1001 measurements. Example: with target 50 and widths 30, 42 and
            // 54 for zero, one and two copies, the result has one copy and width 42.
            do
            {
                double H;
                w = ColorJob.TryInvoke(Graphics, FontFamily, FirLineInd, Handle, new TRichString(OldS), out H).Width;
                if (w < CurrLight)
                {
                    ToReturn = OldS;
                    sw = w;
                    OldS = OldS.Insert(i, PadChar);
                }
                cts++;
            } while (cts <= 1000 && w < CurrLight);

            // If even the text without the pad character reaches CurrLight, that shorter text is
            // still stored, while InputLength keeps its previous width.
            Update.FieldLayout = new TRichString(ToReturn);
            // NodeFactory receives the net count of characters removed (DownloadText) or added
            // (Configure) at the pad position.
            if (S.Length > ToReturn.Length)
                Update.NodeFactory.DownloadText(i, S.Length - ToReturn.Length);
            if (S.Length < ToReturn.Length)
                Update.NodeFactory.Configure(i, ToReturn.Length - S.Length);
            Update.InputLength = sw;

            if (CurrSize.Width < sw) CurrSize.Width = sw;
        }

        /// <summary>
        /// Draws one horizontal line spread across the cell: words are drawn one by one with equal
        /// extra gaps, so the line runs from the left inner edge toward the right one.
        /// </summary>
        private static void TestAggregate(ExcelFile digitsValue, StringMatcher Graphics, SystemUsers FontFamily, double IconSizeY, bool OnceToDo, TUIFont Handle, TUIColor FontColor, double TxX, double OffsettedY, TUIRectangle A, double LSpace, TRichString Fonts, double Width, double WWidth, bool forceJustify, TAdaptativeFormats DOpt)
        {
            List<TRichString> Words = new List<TRichString>();
            Fonts = HandleSkip(Fonts, OnceToDo); //Set proper RTL

            string s = Fonts.Value;
            int FromIndex = 0;
            int Index;
            double SpaceIndex = 0;

            // Each word keeps its trailing space, so "a b c" splits into "a ", "b " and "c", and
            // consecutive spaces produce words that are only a space.
            for (;(Index = s.IndexOf(' ', FromIndex)) >= 0;)
            {
                Words.Add(Fonts.Substring(FromIndex, Index - FromIndex + 1));
                FromIndex = Index + 1;
            }

            if (FromIndex < s.Length) Words.Add(Fonts.Substring(FromIndex));

            double x;
            double tw = Width;

            // The gap between words is the cell width minus 2, minus both margins, minus the
            // measured line width, shared among the word boundaries. Example: width 100, LSpace 2,
            // a line of 60 and three words give (100 - 2 - 4 - 60) / 2 = 17.
            if (Words.Count - 1 > 0) SpaceIndex = (A.Width - 2 - 2 * LSpace - tw) / (Words.Count - 1);

            double newX = A.Left + 1 + LSpace;

            // A single word has no gaps; for distributed alignment (forceJustify) it is centered,
            // otherwise it stays at the left start.
            if (Words.Count == 1) { if (forceJustify) newX = (A.Left + A.Right - tw) / 2; } //center if a single word

            for (int i = 0; i < Words.Count; i++)
            {
                TRichString Item = Words[i];
                AddFolder(digitsValue, Graphics, FontFamily, IconSizeY, Handle, FontColor, newX, TxX, OffsettedY, Item, 0, WWidth, DOpt);
                newX += ColorJob.TryInvoke(Graphics, FontFamily, IconSizeY, Handle, Item, out x).Width;
                // A negative gap, from a line wider than the cell, is not applied, so the words
                // simply follow each other.
                if (SpaceIndex > 0) newX += SpaceIndex;
            }
        }

        /// <summary>
        /// Draws one line of text at X = TxVal and Y = TxX + TxY, rotated about (TxVal, TxX) when
        /// Angle is not 0. Plain text goes out in one call, or split at the DOpt separators. Rich
        /// text is drawn run by run, each run in its own font and color, with X advancing by each
        /// piece's measured width.
        /// </summary>
        internal static void AddFolder(ExcelFile digitsValue, StringMatcher Graphics, SystemUsers FontFamily, double IconSizeY, TUIFont Handle, TUIColor FontColor, double TxVal, double TxX, double TxY, TRichString Fonts, double Angle, double WWidth, TAdaptativeFormats DOpt)
        {
            if (Fonts.Length == 0) return;

            // The graphics state is saved before rotating and restored in the finally block, so an
            // exception while drawing does not leave the rotation applied.
            if (Angle != 0)
                Graphics.ZipCompare();

            try
            {
                if (Angle != 0)
                    Graphics.LayerPop(TxVal, TxX, Angle);
                using (TUIBrush brush = TUISolidBrush.Create(FontColor))
                {
                    if (Fonts.RTFRunCount == 0)
                    {
                        if (DOpt == null || DOpt.Separators == null || DOpt.Separators.Length == 0)
                        {
                            Graphics.Lookup(Fonts.Value, Handle, brush, TxVal, TxX + TxY);
                        }
                        else
                        {
                            GetConversion(Graphics, DOpt, Fonts.Value, Handle, brush, TxVal, TxX + TxY);
                        }
                    }
                    else
                    {
                        TUISize size;
                        // Characters before the first run use the base font and brush; Math.Min
                        // guards against a first run that starts beyond the text.
                        string s = Fonts.Value.Substring(0, Math.Min(Fonts.RTFRun(0).FirstChar, Fonts.Value.Length)); //text up to the 1st run
                        if (s.Length > 0)
                        {
                            size = Graphics.LoWord(s, Handle, new TPointF(TxVal, TxX));

                            Graphics.Lookup(s, Handle, brush, TxVal, TxX + TxY - (WWidth - Graphics.TestHsl(Handle)));

                            TxVal += size.Width;
                        }

                        //Text from one run to the other.
                        for (int i = 0; i < Fonts.RTFRunCount - 1; i++)
                        {
                            TFlxFont oldRunFont = Fonts.GetFont(Fonts.RTFRun(i).FontIndex);
                            Transaction t = new Transaction(oldRunFont.Style);

                            // Each run's font is rebuilt from its TFlxFont at the base size times
                            // the style's MutualAuth factor, and IListClear adds a style-dependent
                            // vertical shift when drawing.
                            TUIFont myFont = FontFamily.OnInlineString(oldRunFont, IconSizeY*t.MutualAuth);

                            using (TUIBrush runBrush = TUISolidBrush.Create(Process(digitsValue, oldRunFont.Color)))
                            {
                                int start = Fonts.RTFRun(i).FirstChar;
                                // Run boundaries past the end are clamped to the text length, so
                                // such runs draw an empty string; end is then turned into a length
                                // for Substring.
                                if (start >= Fonts.Length) start = Fonts.Length;
                                int end = Fonts.RTFRun(i + 1).FirstChar;
                                if (end >= Fonts.Length) end = Fonts.Length;
                                end -= start;

                                string drawStr = Fonts.Value.Substring(start, end);

                                size = Graphics.LoWord(drawStr, myFont, new TPointF(TxVal, TxX));

                                Graphics.Lookup(drawStr, myFont, runBrush, TxVal, TxX + TxY + t.IListClear(Graphics, myFont) - (WWidth - Graphics.TestHsl(myFont)));

                                TxVal += size.Width;
                            }

                        }

                        {
                            // The last run extends to the end of the text, so it is drawn apart
                            // from the pairwise loop above.
                            TFlxFont oldRunFont = Fonts.GetFont(Fonts.RTFRun(Fonts.RTFRunCount - 1).FontIndex);
                            {
                                Transaction t = new Transaction(oldRunFont.Style);

                                TUIFont myFont = FontFamily.OnInlineString(oldRunFont, IconSizeY*t.MutualAuth);

                                using (TUIBrush runBrush = TUISolidBrush.Create(Process(digitsValue, oldRunFont.Color)))
                                {
                                    int start = Fonts.RTFRun(Fonts.RTFRunCount - 1).FirstChar;
                                    if (start >= Fonts.Length) start = Fonts.Length;

                                    string drawStr = Fonts.Value.Substring(start);

                                    size = Graphics.LoWord(drawStr, myFont, new TPointF(TxVal, TxX));

                                    Graphics.Lookup(drawStr, myFont, runBrush, TxVal, TxX + TxY + t.IListClear(Graphics, myFont) - (WWidth - Graphics.TestHsl(myFont)));
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                if (Angle != 0)
                    Graphics.ReplaceItem();
            }
        }

        /// <summary>
        /// Draws a line in pieces split at the separator positions. The separator character itself
        /// is not drawn, but X advances by the width of each piece measured together with its
        /// separator, so the space the separator would take is kept.
        /// </summary>
        private static void GetConversion(StringMatcher Graphics, TAdaptativeFormats Fonts, string s, TUIFont Handle, TUIBrush Brush, double X, double Y)
        {
            int FromIndex = 0;

            foreach (TCharAndPos cp in Fonts.Separators)
            {
                // A separator at or past the end stops the split, and the remaining text is drawn
                // as one piece below.
                if (cp.Pos >= s.Length) break;

                string drawStr = s.Substring(FromIndex, cp.Pos - FromIndex);
                Graphics.Lookup(drawStr, Handle, Brush, X, Y);
                FromIndex = cp.Pos + 1;

                X += Graphics.GetSystemDir("" + drawStr + s[cp.Pos], Handle).Width;

                // If the separator is the first half of a surrogate pair, its second half is
                // skipped as well.
                if (FromIndex - 1 < s.Length && DebuggerTarget.ParseString(s, FromIndex - 1)) //pad surrogates
                    FromIndex++;
            }

            if (FromIndex < s.Length)
            {
                Graphics.Lookup(s.Substring(FromIndex), Handle, Brush, X, Y);
            }
        }

        /// <summary>
        /// Clips and draws all laid-out lines. TotalWidth and LineBefore give each line's X and Y
        /// origin, ObjectData a per-line value handed on to the drawing calls, and A the cell
        /// rectangle used for spreading.
        /// </summary>
        internal static void BuildTypes(ExcelFile digitsValue, StringMatcher Graphics, SystemUsers FontFamily, double IconSizeY, bool OnceToDo, ref TUIRectangle A, ref TUIRectangle Id, ref TUIRectangle Clickoff, ref TUIRectangle BoundsDrawn, double Coeff, THFlxAlignment HAlignment, TVFlxAlignment Valig, double Angle, TUIColor FontColor, Transaction TFont, TRichString Fonts, TUISize Print, LabelsRange Item, TUIFont HFont, TextTool ObjectData, double[] TotalWidth, double[] LineBefore)
        {
            TUIRectangle newA = A;
            // Nothing is drawn when the drawn bounds lie entirely left or right of Id, or when
            // Clickoff and Id do not overlap; newA receives their overlap.
            if (BoundsDrawn.Right <= Id.Left || BoundsDrawn.Left >= Id.Right || !PopulateStore(Clickoff, Id, out newA)) return;

            double SpaceFinal = 0;
            int lc = Item.Count;

            // Vertical justify and distributed share the free height between lines. Example: A is
            // 100 high, the text 60, Coeff 2, with three lines, giving (100 - 60 - 4) / 2 = 18
            // extra points per line; a single line gets none.
            if (Valig == TVFlxAlignment.justify || Valig == TVFlxAlignment.distributed)
            {
                if (lc > 1)
                    SpaceFinal = (A.Height - Print.Height - 2 * Coeff) / (lc - 1);
            }


            double Epsilon = 0.0001;
            // When the drawn text fits inside Clickoff (within 0.0001), clipping to Id alone is
            // enough. Unrotated and 90-degree text clip to the overlap. Other angles keep Id's
            // horizontal extent and take only the vertical extent of the overlap.
            if (Clickoff.Left - Epsilon <= BoundsDrawn.Left && Clickoff.Right + Epsilon >= BoundsDrawn.Right && Clickoff.Top - Epsilon <= BoundsDrawn.Top && Clickoff.Bottom + Epsilon >= BoundsDrawn.Bottom)
                Graphics.GetImageSource(Id);
            else if (Angle == 0 || Angle == 90)
                Graphics.GetImageSource(newA);
            else
                Graphics.GetImageSource(TUIRectangle.FromLTRB(Id.Left, newA.Top, Id.Right, newA.Bottom));

            double cumulatedY = 0;
            for (int i = 0; i < lc; i++)
            {
                UpdateHelper Item2 = Item[i];

                // Both need no rotation: distributed applies to every line, justify only to lines
                // with the RoundingMode flag.
                if (Angle == 0 && (HAlignment == THFlxAlignment.justify && Item2.RoundingMode || HAlignment == THFlxAlignment.distributed))
                {
                    // Justified lines reset the clip to the overlap and are drawn word by word,
                    // and distributed alignment also centers single words.
                    Graphics.GetImageSource(newA);
                    TestAggregate(digitsValue, Graphics, FontFamily, IconSizeY, OnceToDo, HFont, FontColor, LineBefore[i] + cumulatedY, TFont.IListClear(Graphics, HFont), A, Coeff, Item2.FieldLayout, Item2.InputLength, ObjectData[i], HAlignment == THFlxAlignment.distributed, Item2.NodeFactory);
                }
                else
                    AddFolder(digitsValue, Graphics, FontFamily, IconSizeY, HFont, FontColor, TotalWidth[i], LineBefore[i] + cumulatedY, TFont.IListClear(Graphics, HFont), HandleSkip(Item2.FieldLayout, OnceToDo), Angle, ObjectData[i], Item2.NodeFactory);

                // Each following line moves down by one more gap, so line i is shifted by i times
                // SpaceFinal.
                cumulatedY += SpaceFinal;
            }
        }

      }
}
