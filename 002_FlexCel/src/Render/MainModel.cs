/*
 * Measures, positions and draws a block of possibly rich text inside a cell rectangle, treating
 * one input as an angle in degrees. IncludeMethods builds an Actions list of lines and stores each
 * line's measured width in IsectStart and height in EsConnection. ConvertArray turns those sizes
 * into matching per-line X and Y arrays, through TestBsonNull when the angle is zero and
 * TestGuidRefId otherwise. BindOrderBy then sets the clip and draws each line with PreventInput1,
 * or with GoSomewhere when words must be spread across the width. The Actions list and both arrays
 * are indexed together by line, so they must come from the same layout pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using FlexCel.Core;

namespace FlexCel.Render
{
	/// <summary>
	/// Holds no fields; every method works only on its arguments and the objects passed to it.
	/// </summary>
	internal static class MainModel
	{
		/// <summary>
		/// Writes the overlap of the two rectangles to NonSerialized even when there is none. The
		/// method returns true only when that overlap is wider and taller than 0.001, so
		/// edge-touching rectangles such as [0,10] and [10,20] give Left = Right = 10 and count as
		/// not intersecting.
		/// </summary>
		private static bool GetTypeCode(TUIRectangle LoadedScripts, TUIRectangle InvalidUri, out TUIRectangle NonSerialized)
		{
            NonSerialized = TUIRectangle.FromLTRB(Math.Max(LoadedScripts.Left, InvalidUri.Left), Math.Max(LoadedScripts.Top, InvalidUri.Top),
                Math.Min(LoadedScripts.Right, InvalidUri.Right), Math.Min(LoadedScripts.Bottom, InvalidUri.Bottom));
			return NonSerialized.Left < NonSerialized.Right - 0.001 && NonSerialized.Top < NonSerialized.Bottom - 0.001;
		}

        /// <summary>
        /// Converts a workbook color to a drawing color, passing Colors.Black as the second
        /// argument of ToColor.
        /// </summary>
        private static TUIColor VerifyHost(ExcelFile PendingInvite, TExcelColor PhysicalPath)
        {
            return PhysicalPath.ToColor(PendingInvite, Colors.Black);
        }

        /// <summary>
        /// Scans the characters in order and lets the first one with a classification of 6 or below
        /// decide the result: 2 or below gives false, 3 to 6 gives true. Characters classified
        /// above 6 are skipped, so an empty string, or one made only of such characters, gives
        /// false. ConvertArray uses the result as its IsRTL flag.
        /// </summary>
        internal static bool RoundUp(string SkipLockedRows)
        {
            for (int i = 0; i < SkipLockedRows.Length; i++)
            {
                sbyte Res = InformationDto.HasAnyClaim(SkipLockedRows[i]);
                if (Res <= 2) return false;
                if (Res <= 6) return true;
            }

            return false;
        }

        /// <summary>
        /// Returns the input untouched when the flag is off, the text is null, or it has fewer than
        /// 2 characters. Otherwise the text goes through AsyncHelpers(8).SetWriteRole.
        /// </summary>
        internal static TRichString AddDirectory(TRichString MinLevel, bool ChildRules, TFlxReadingOrder MethodGroup)
        {
            if (!ChildRules || MinLevel == null || MinLevel.Length < 2) return MinLevel;
            string TextWithMark = new AsyncHelpers(8).SetWriteRole(MinLevel.Value);
            // An ordinal match means nothing changed, so the original object is kept along with
            // its formatting runs. The replacement built below is made from the plain string only,
            // so it has no runs.
            if (String.Equals(MinLevel.Value, TextWithMark, StringComparison.Ordinal)) return MinLevel;

            return new TRichString(TextWithMark);
        }

        /// <summary>
        /// Reorders the characters of a line for display. InformationDto computes a map where
        /// Ends[i] is the source index of the character shown at position i. An identity map
        /// returns the original object, keeping its runs. Any other map builds a new run-less
        /// string, so Ends = {2,1,0} turns "abc" into "cba". The same guards as AddDirectory skip
        /// null text, text shorter than 2 characters, or a cleared flag.
        /// </summary>
        internal static TRichString InPlaceMulAdd(TRichString ILStart, bool MessageType, TFlxReadingOrder InnerException)
        {
            if (!MessageType || ILStart == null || ILStart.Length < 2) return ILStart;

            // Starts at -1 so that any reading order not listed below is handled like Context.
            sbyte TDir = -1;
            switch (InnerException)
            {
                case TFlxReadingOrder.Context: TDir = -1; break;
                case TFlxReadingOrder.LeftToRight: TDir = 0; break;
                case TFlxReadingOrder.RightToLeft: TDir = 1; break;
            }

            var b = new InformationDto(ILStart.Value, TDir);
            // A single break at the text length makes the whole string one segment for
            // TryMoveToAnyOf.
            int[] Offsets = new int[] { ILStart.Length };
            var Ends = b.TryMoveToAnyOf(Offsets);

            bool Equal = true;
            for (int i = 0; i < Ends.Length; i++)
            {
                if (Ends[i] != i)
                {
                    Equal = false;
                    break;
                }
            }
            if (Equal) return ILStart;

            // The output has Ends.Length characters, and each one is picked through the map.
            char[] Cs = new char[Ends.Length];
            for (int i = 0; i < Cs.Length; i++)
            {
                Cs[i] = ILStart[Ends[i]];
            }
            return new TRichString(new string(Cs));
        }

        /// <summary>
        /// Moves the rectangle, which the caller sees through ref, and every X and Y entry by the
        /// same offset. ClrType must be at least as long as TestLogger, because both are indexed by
        /// the same counter.
        /// </summary>
        internal static void TestUnaryMinus(ref TUIRectangle TraceLog, double[] TestLogger, double[] ClrType, double IsSerializable, double ByteArray)
        {
            TraceLog.Offset(IsSerializable, ByteArray);
            for (int i = 0; i < TestLogger.Length; i++)
            {
                TestLogger[i] += IsSerializable;
                ClrType[i] += ByteArray;
            }
        }

        /// <summary>
        /// Returns the width available for a line of text. At angle 0 this is the rectangle width
        /// less the margin on both sides. For other angles the usable height, less IDontWork times
        /// the cosine, is divided by |sine|. For example, a height of 100, margin 2, angle 45 and
        /// IDontWork 10 give (96 - 7.07) / 0.707 ≈ 125.8, and angle 90 gives 96 - 10·cos 90° ≈ 86.
        /// </summary>
        private static double BindThenBy(ref TUIRectangle EpochNumber, double ResponseUri, double AllowDocking, double IDontWork)
        {
            if (AllowDocking == 0) return EpochNumber.Right - EpochNumber.Left - 2 * ResponseUri;
            double Sin = Math.Sin(AllowDocking * Math.PI / 180);
            double Cos = Math.Cos(AllowDocking * Math.PI / 180);

            return (EpochNumber.Height - 2 * ResponseUri - IDontWork * Cos) / Math.Abs(Sin);
        }

        /// <summary>
        /// Measures VersionFile into lines. When Aggregator or TokenAccessKey is set,
        /// ServiceRemoved.CachedValues fills SeatTypeId, ViewportWidth and ConventionPack against
        /// the computed width. Otherwise the whole text becomes one line. Callers pass the outputs
        /// on to ConvertArray and BindOrderBy.
        /// </summary>
        internal static void IncludeMethods(BulkUpdater Levels, MetricsLevel InnerContent, double Steppers, TUIRectangle AutoScroll, double Variables,
            bool Aggregator, double SuperClassMap, bool TokenAccessKey, TRichString VersionFile, TUIFont ThisName, TAdaptativeFormats ContextKey,
            out TUISize ViewportWidth, out Actions SeatTypeId, out CsvQuotingMode ConventionPack)
        {
            // Every out value is set before branching, so each path, including the early return,
            // leaves them assigned.
            ViewportWidth = new TUISize(0, 0);
            SeatTypeId = new Actions();
            ConventionPack = new CsvQuotingMode();

            double Width, MWidth;
            if (Aggregator || TokenAccessKey)
            {
                // The call first writes MWidth through its out parameter, and then the assignment
                // replaces it with the height measured for "M". That height is what BindThenBy
                // receives as the per-line term.
                MWidth = ServiceRemoved.SimpleType(Levels, InnerContent, Steppers, ThisName, new TRichString("M"), out MWidth).Height;
                Width = BindThenBy(ref AutoScroll, Variables, SuperClassMap, MWidth);
                // TokenAccessKey and ContextKey are passed through, so CachedValues receives the
                // same settings that the wildcard handling below reacts to.
                ServiceRemoved.CachedValues(Levels, InnerContent, Steppers, VersionFile, ThisName, Width, SeatTypeId, out ViewportWidth, TokenAccessKey, ConventionPack, ContextKey);
            }
            else
            {
                // Single-line path: one PersonWrapper holds the whole text. Its measured size is
                // stored right after, because AddSeats and the positioning code read IsectStart as
                // width and EsConnection as height.
                SeatTypeId.Add(new PersonWrapper(VersionFile, false, 0, 0, ContextKey));
                double FirstWidth = 0;
                ViewportWidth = ServiceRemoved.SimpleType(Levels, InnerContent, Steppers, ThisName, VersionFile, out FirstWidth);
                SeatTypeId[0].IsectStart = ViewportWidth.Width;
                SeatTypeId[0].EsConnection = ViewportWidth.Height;

                // Unlike the branch above, this one feeds the text's own measured height into the
                // available-width formula.
                Width = BindThenBy(ref AutoScroll, Variables, SuperClassMap, ViewportWidth.Height);
                ConventionPack.Add(FirstWidth);
            }

            // A WildcardPos of 0 or more marks a character to repeat. The width first loses both
            // margins, and then the first line carrying the mark is filled out to it.
            if (ContextKey != null && ContextKey.WildcardPos >= 0)
            {
                Width -= 2 * Variables;
                // With TokenAccessKey set, the width is reduced but no repetition is done here.
                if (TokenAccessKey) return;
                IsSubtypeOf(Levels, InnerContent, Steppers, ThisName, Width, SeatTypeId, ref ViewportWidth);
            }
        }

        /// <summary>
        /// Finds the first line whose EmptyBuffer carries a wildcard position. The scan gives up
        /// entirely if that line, or any line before it, has no text or has formatting runs.
        /// </summary>
        private static void IsSubtypeOf(BulkUpdater StatusLine, MetricsLevel YadisLocation, double ListenPort,
            TUIFont MissingElement, double Iteration, Actions IsSetter, ref TUISize Counter9)
        {
            PersonWrapper Anchor = null;
            foreach (var Seat in IsSetter)
            {
                if (Seat.FOrdinal == null || Seat.FOrdinal.RTFRunCount > 0) return; //if there is non text in the header we ignore it to keep things simple.
                if (Seat.EmptyBuffer != null && Seat.EmptyBuffer.WildcardPos >= 0)
                {
                    Anchor = Seat;
                    break;
                }
            }

            if (Anchor == null) return;

            AddSeats(StatusLine, YadisLocation, ListenPort, MissingElement, Iteration, ref Counter9, Anchor);
        }

        /// <summary>
        /// Grows or shrinks the repeated character at WildcardPos so that the line stays just under
        /// RequestEmail wide. The character is removed, the text is measured, and while the width
        /// is below the target the text is accepted and one more copy is inserted. For "X*Y" with
        /// target 30 and widths 10, 20, 30 for zero, one and two stars, the result is "X*Y".
        /// FOrdinal must be non-null, which IsSubtypeOf guarantees.
        /// </summary>
        internal static void AddSeats(BulkUpdater Recoverable, MetricsLevel OnDeserialized, double FullLength,
            TUIFont CreatedOn, double RequestEmail, ref TUISize Instance, PersonWrapper DefaultLocator)
        {
            if ( DefaultLocator == null || DefaultLocator.EmptyBuffer == null) return;
            int P = DefaultLocator.EmptyBuffer.WildcardPos;
            
            // A negative position means there is nothing to repeat.
            if (P < 0) return;

            string Txt = DefaultLocator.FOrdinal.ToString();
            // When MessagePart.TestClone holds at P, the repeated unit is two characters, and both
            // are removed and inserted together.
            string Old = Txt[P].ToString();
            if (MessagePart.TestClone(Txt, P))
            {
                if (P + 1 < Txt.Length) Old += Txt[P + 1];
            }

            string OldText = Txt;
            Txt = Txt.Remove(P, Old.Length);
            // If even the text without the character reaches the target, this stripped text is
            // kept, and ValidWidth keeps the width stored before.
            string ValidText = Txt;

            double NewWidth;
            double ValidWidth = DefaultLocator.IsectStart;

            int N = 0;
            // Measures at most 1001 times, because N is incremented before the N <= 1000 check.
            do
            {
                double d;
                NewWidth = ServiceRemoved.SimpleType(Recoverable, OnDeserialized, FullLength, CreatedOn, new TRichString(Txt), out d).Width;

                if (NewWidth < RequestEmail)
                {
                    ValidText = Txt;
                    ValidWidth = NewWidth;
                    Txt = Txt.Insert(P, Old);
                }
                N++;
            } while (N <= 1000 && NewWidth < RequestEmail);

            DefaultLocator.FOrdinal = new TRichString(ValidText);
            // EmptyBuffer is told how many characters were removed or added at P, so that its
            // positions follow the new text.
            if (OldText.Length > ValidText.Length)
            {
                DefaultLocator.EmptyBuffer.ApplyPaging(P, OldText.Length - ValidText.Length);
            }
            if (OldText.Length < ValidText.Length)
            {
                DefaultLocator.EmptyBuffer.SetLoadedEvent(P, ValidText.Length - OldText.Length);
            }

            DefaultLocator.IsectStart = ValidWidth;

            // The overall size can only grow here; a shorter line never reduces Instance.Width.
            if (Instance.Width < ValidWidth) Instance.Width = ValidWidth;
        }

        /// <summary>
        /// Computes each line's X into IsReusable and Y into IsNested, and returns the bounding
        /// rectangle of the text. Both arrays are sized to the number of lines in IsLiteral. A
        /// MidName of 0 selects the unrotated layout, and any other angle selects the rotated one.
        /// NumberUpdated and CompleteCalled are only used by the rotated path, and Uptime and
        /// Ethnicity only by the other.
        /// </summary>
        internal static TUIRectangle ConvertArray(out double[] IsReusable, out double[] IsNested, TRichString IsDeclared, 
            OrderTotal LongCaption, ref DoublePoint IgnoreAreaUrl, double EndKey, double MidName,
            TUIRectangle UpdateDelay, double IsStatic, TUISize Uptime, bool ConferenceName, bool Ethnicity, double NumberUpdated,
            double CompleteCalled, Actions IsLiteral, double DefaultLayout, TVFlxAlignment DefaultLabel)
        {
            // For justify or distributed vertical alignment the line-spacing factor is forced to
            // 1, because BindOrderBy adds its own per-line step for those alignments.
            double MaxFP = (DefaultLabel == TVFlxAlignment.distributed || DefaultLabel == TVFlxAlignment.justify) ? 1.0 : DefaultLayout;
            // The text's direction flag is passed on as Trigger, where it can force the horizontal
            // alignment.
            bool IsRTL = RoundUp(IsDeclared.ToString());

            IsReusable = new double[IsLiteral.Count];
            IsNested = new double[IsLiteral.Count];

            if (MidName == 0.0) return TestBsonNull(IsReusable, IsNested, LongCaption, ref IgnoreAreaUrl, EndKey, ref UpdateDelay,
                IsStatic, ref Uptime, ConferenceName, Ethnicity, IsRTL,
                IsLiteral, MaxFP);

            return TestGuidRefId(IsReusable, IsNested, LongCaption, IgnoreAreaUrl, MidName, ref UpdateDelay,
                IsStatic, ConferenceName, NumberUpdated, CompleteCalled, IsLiteral, MaxFP);
        }

        /// <summary>
        /// Unrotated layout. Each Y is the bottom of its line, and H accumulates line heights times
        /// the spacing factor IsConstructor. With three lines of height 10, factor 1.2 and top 0,
        /// the Ys are 10, 22 and 34.
        /// </summary>
        private static TUIRectangle TestBsonNull(double[] TargetProperty, double[] NullableGuid, OrderTotal SelectedNodes, ref DoublePoint AsToken, double EndCharacters,
            ref TUIRectangle TimeToLive, double EventParsing, ref TUISize IndexCount, bool Employee, bool SelectedThread, bool Trigger, Actions UniqueID, double IsConstructor)
        {
            TUIRectangle R;
            double H = 0;
            double L = 0;
            // The spacing factor applies to every line but the last. In the example above this
            // gives 10 + 20 × 1.2 = 34. With no lines, the whole measured height is used.
            double TotalHeight = NullableGuid.Length < 1 ? IndexCount.Height : Convert.ToDouble(UniqueID[NullableGuid.Length - 1].EsConnection) + (IndexCount.Height - UniqueID[NullableGuid.Length - 1].EsConnection) * IsConstructor;

            for (int i = 0; i < TargetProperty.Length; i++)
            {
                switch (SelectedNodes)
                {
                    // EnabledDefault stacks from top plus margin, Biography centres the block, and
                    // any other value stacks up from bottom less margin.
                    case OrderTotal.EnabledDefault: NullableGuid[i] = H + TimeToLive.Top + EventParsing + UniqueID[i].EsConnection; break;
                    case OrderTotal.Biography: NullableGuid[i] = H + (TimeToLive.Top + TimeToLive.Bottom - TotalHeight) / 2 + UniqueID[i].EsConnection; break;
                    default: NullableGuid[i] = H + TimeToLive.Bottom - EventParsing - TotalHeight + UniqueID[i].EsConnection; break;
                }

                H += Convert.ToDouble(UniqueID[i].EsConnection) * IsConstructor;

                DoublePoint Ah = AsToken;
                // When Employee is set, RTL text forces right alignment and SelectedThread forces
                // centring. The later check wins, and the choice is written back through AsToken
                // for the caller.
                if (Employee)
                {
                    if (Trigger) Ah = AsToken = DoublePoint.Clipboard;
                    if (SelectedThread) Ah = AsToken = DoublePoint.ReadImmediate;
                }

                switch (Ah)
                {
                    // Right alignment subtracts the line width and EndCharacters from the right
                    // edge less margin. Centring ignores the margin and EndCharacters.
                    case DoublePoint.Clipboard: TargetProperty[i] = TimeToLive.Right - EventParsing - UniqueID[i].IsectStart - EndCharacters; break;
                    case DoublePoint.ReadImmediate: TargetProperty[i] = (TimeToLive.Left + TimeToLive.Right - UniqueID[i].IsectStart) / 2; break;
                    // Left-aligned lines start after the margin, a fixed 0.18 * 4 and
                    // EndCharacters.
                    default: TargetProperty[i] = TimeToLive.Left + EventParsing + 0.18 * 4 + EndCharacters; break;
                }

                // L tracks the smallest X and becomes the left of the returned rectangle.
                if (i == 0 || L > TargetProperty[i]) L = TargetProperty[i];
            }

            // The top is the first line's Y less its height, or top plus margin when there are no
            // lines. The width comes from IndexCount, not from the line positions.
            R = new TUIRectangle(L, NullableGuid.Length < 1 ? TimeToLive.Top + EventParsing : NullableGuid[0] - UniqueID[0].EsConnection, IndexCount.Width, TotalHeight);
            return R;
        }

        /// <summary>
        /// Rotated layout in two passes. The first pass finds each line's Y and its unshifted X,
        /// and works out the shift L1 that applies the horizontal alignment. The second pass
        /// applies L1 and unions the boxes of all lines. StringC divides the X step, so it must be
        /// non-zero whenever there are two or more lines. With no lines, the result is an all-zero
        /// rectangle.
        /// </summary>
        private static TUIRectangle TestGuidRefId(double[] HasFields, double[] OnlyFor, OrderTotal RegistrantName, DoublePoint Lifetime, double Scalar,
            ref TUIRectangle OperationType, double CommandMode, bool WarningAssert, double StringC, double Acknowledged, Actions MergeLayerDown, double NameToken)
        {
            DoublePoint Ah = Lifetime;
            // With Employee set, the alignment follows the angle: exactly 90 or any negative angle
            // other than -90 gives Clipboard, while positive angles and -90 give Declare. Declare
            // has no case of its own below, so it takes the default branch.
            if (WarningAssert)
            {
                if (Scalar == 90) Ah = DoublePoint.Clipboard;
                else if (Scalar > 0) Ah = DoublePoint.Declare;
                else if (Scalar == -90) Ah = DoublePoint.Declare;
                else Ah = DoublePoint.Clipboard;
            }


            double L1 = 0;
            double L2 = 0;

            double RMin = 0;
            double RMax = 0;

            //Width calc
            for (int i = 0; i < MergeLayerDown.Count; i++)
            {
                //Length related stuff
                double Offset1 = MergeLayerDown[i].EsConnection * Acknowledged;
                double Offset2 = MergeLayerDown[i].IsectStart * StringC;

                // Offset combines the line's width and height scaled by the two factors, and is
                // the vertical extent used for alignment.
                double Offset = Math.Abs(Offset2) + Offset1;

                switch (RegistrantName)
                {
                    case OrderTotal.EnabledDefault: OnlyFor[i] = OperationType.Top + CommandMode + Offset; break;
                    case OrderTotal.Biography: OnlyFor[i] = (OperationType.Top + OperationType.Bottom + Offset) / 2; break;
                    default: OnlyFor[i] = OperationType.Bottom - CommandMode; break;
                }
                // For negative angles the line starts its Offset higher than for positive ones.
                if (Scalar < 0) OnlyFor[i] -= Offset;

                double RadiusPara = MergeLayerDown[i].IsectStart * Acknowledged; //rlen
                double RadiusPerp = - MergeLayerDown[i].EsConnection * StringC; //-rs

                // From the second line on, X advances by one line height divided by StringC.
                // Positive angles use the current line's height and negative ones the previous
                // line's height.
                if (i > 0)
                {
                    int k;
                    if (Scalar > 0) k = i; else k = i - 1;

                    double RPerpB = (double)MergeLayerDown[k].EsConnection / StringC;  //stroke length perp

                    L2 += RPerpB;
                }

                HasFields[i] = L2;
                // Corrects X for the difference between this line's Y and the first line's Y.
                if (i > 0) HasFields[i] += (OnlyFor[0] - OnlyFor[i]) * Acknowledged / StringC;

                switch (Ah)
                {
                    // Right alignment: the line reaching furthest right sets L1, so that this edge
                    // lands on the right of the rectangle less the margin.
                    case DoublePoint.Clipboard:
                        double RightEdge = HasFields[i] + RadiusPara;

                        if (RightEdge > RMax || i == 0)
                        {
                            RMax = RightEdge;
                            double PosForeColor = OperationType.Right - CommandMode - RightEdge;
                            L1 = PosForeColor;
                        }
                        break;
                    // Centring needs the full extent, so L1 is set only at the last line, from
                    // RMax - RMin and an offset taken from the first line.
                    case DoublePoint.ReadImmediate:
                        double R = HasFields[i] + RadiusPara;
                        if (R > RMax || i == 0) RMax = R;
                        double L = HasFields[i] - Math.Abs(RadiusPerp);
                        if (L < RMin || i == 0)
                        {
                            RMin = L;
                        }

                        if (i == MergeLayerDown.Count - 1)
                        {
                            if (Scalar > 0)
                            {
                                double H = MergeLayerDown[0].EsConnection * StringC;
                                L1 = (OperationType.Left + OperationType.Right - (RMax - RMin)) / 2 + H;
                            }
                            else
                            {
                                double H = MergeLayerDown[0].IsectStart * Acknowledged;
                                L1 = (OperationType.Left + OperationType.Right + (RMax - RMin)) / 2 - H;
                            }
                        }
                        break;
                    // Left alignment: the line reaching furthest left sets L1, so that this edge
                    // lands on the left of the rectangle plus the margin.
                    default:
                        double ThdLeft = HasFields[i] - Math.Abs(RadiusPerp);
                        if (ThdLeft < RMin || i == 0)
                        {
                            RMin = ThdLeft;
                            double Len = OperationType.Left + CommandMode - ThdLeft;
                            L1 = Len;
                        }
                        break;
                }

            }

            //Offset by calc.
            double XMin = 0;
            double YMin = 0;

            double XMax = 0;
            double YMax = 0;

            // XMin, YMin, XMax and YMax are replaced by the first line's box and then only widened
            // by later lines.
            for (int i = 0; i < MergeLayerDown.Count; i++)
            {
                HasFields[i] += L1; //X offset
                double RadiusPara = MergeLayerDown[i].IsectStart * Acknowledged; //rlen
                double RadiusPerp = MergeLayerDown[i].EsConnection * StringC; //rs
                double ColPerp = MergeLayerDown[i].EsConnection * Acknowledged;
                double ColPara = MergeLayerDown[i].IsectStart * StringC;

                if (i == 0)
                    SortArray(HasFields[i], OnlyFor[i], Scalar, RadiusPara, RadiusPerp, ColPerp, ColPara, out XMin, out YMin, out XMax, out YMax);
                else
                {
                    double xMin, yMin, xMax, yMax;
                    SortArray(HasFields[i], OnlyFor[i], Scalar, RadiusPara, RadiusPerp, ColPerp, ColPara, out xMin, out yMin, out xMax, out yMax);

                    XMin = Math.Min(XMin, xMin);
                    XMax = Math.Max(XMax, xMax);
                    YMin = Math.Min(YMin, yMin);
                    YMax = Math.Max(YMax, yMax);
                }


                // For negative angles the stored start point moves by the line's perpendicular
                // extent after its box has been taken.
                if (Scalar < 0)
                {
                    OnlyFor[i] += ColPerp;
                    HasFields[i] += RadiusPerp;
                }
            }


            return TUIRectangle.FromLTRB(XMin, YMin, XMax, YMax);
        }

        /// <summary>
        /// Computes one line's box from its start point. Left is x - |OrderDate| and right is x +
        /// TestDatabase. A positive Stylizer puts the box above y, and otherwise it extends from y.
        /// For example, x 10, y 50, Stylizer 30, TestDatabase 40, OrderDate 5, IndentString 8 and
        /// TotalTime 20 give left 5, top 22, right 50 and bottom 50.
        /// </summary>
        private static void SortArray(double ExpiresColumn, double ManagedType, double Stylizer, double TestDatabase, double OrderDate, double IndentString,
            double TotalTime, out double IsWarnEnabled, out double IsEndElement, out double ParsedName, out double Forwarders)
        {
            IsWarnEnabled = ExpiresColumn - Math.Abs(OrderDate);
            ParsedName = ExpiresColumn + TestDatabase;
            if (Stylizer > 0)
            {
                IsEndElement = ManagedType - TotalTime - IndentString; ;
                Forwarders = ManagedType;
            }
            else
            {
                IsEndElement = ManagedType;
                Forwarders = ManagedType - TotalTime + IndentString;
            }
        }

        /// <summary>
        /// Draws one line with its words spread evenly across the rectangle. Each word is drawn
        /// unrotated and at full font size, because the Slider argument is 0 and the EditMode
        /// argument is 1.
        /// </summary>
        private static void GoSomewhere(ExcelFile ProjectionId, BulkUpdater IsResuming, MetricsLevel SubValue, double ServiceBus, bool RemovalLength,
            TUIFont Expressions, TUIColor WriteEncoding, double CurrentProcess, double AsBsonSymbol, TUIRectangle PreviousUrl,
            double IsAssembly, TRichString HasRows, double RequestTraces, double InMemorySize, bool MapValue,
            TAdaptativeFormats Coffeescript, TFlxReadingOrder CanShutdown)
        {
            List<TRichString> Words = new List<TRichString>();

            // Reordering is done before splitting, so words are cut from the displayed order.
            HasRows = InPlaceMulAdd(HasRows, RemovalLength, CanShutdown);
            string s = HasRows.Value;
            int i = 0;
            int j;
            // Each word keeps its trailing space, so "a bb c" splits into "a ", "bb " and "c".
            // Consecutive spaces produce words made only of a space.
            while ((j = s.IndexOf(' ', i)) >= 0)
            {
                Words.Add(HasRows.Substring(i, j - i + 1));
                i = j + 1;
            }

            if (i < s.Length) Words.Add(HasRows.Substring(i));

            double W;

            double ItWidth = RequestTraces;

            double WordSeparatorWidth = 0;
            // The gap is the rectangle width, less 2, both margins and the line's measured width,
            // shared among the gaps between words. A single word needs no gap.
            if (Words.Count - 1 > 0)
            {
                WordSeparatorWidth = (PreviousUrl.Width - 2 - 2 * IsAssembly - ItWidth) / (Words.Count - 1);
            }

            double W0 = PreviousUrl.Left + 1.0 + IsAssembly;
            // A single word is centred only in the distributed case, and otherwise starts at the
            // left margin.
            if (Words.Count == 1)
            {
                if (MapValue) W0 = (PreviousUrl.Left + PreviousUrl.Right - ItWidth) / 2;
            }

            for (int k = 0; k < Words.Count; k++)
            {
                TRichString w2 = Words[k];
                PreventInput1(ProjectionId, IsResuming, SubValue, ServiceBus,
                    Expressions, WriteEncoding, W0,
                    CurrentProcess, AsBsonSymbol, w2,
                    0, InMemorySize, Coffeescript, CanShutdown, 1);
                W0 += ServiceRemoved.SimpleType(IsResuming, SubValue, ServiceBus,
                    Expressions, w2, out W).Width;
                // A negative gap, meaning the text is wider than the room, is not applied, so
                // words then follow on at their own widths.
                if (WordSeparatorWidth > 0) W0 += WordSeparatorWidth;
            }
        }

        /// <summary>
        /// Draws one line at (StringValue, AcceptEncoding + OnExpression). Plain text is drawn in
        /// one call. For rich text, the part before the first run is drawn in the base font, and
        /// then each run is drawn in its own font and color, with X advancing by each measured
        /// width. An EditMode below 1 shrinks the base font.
        /// </summary>
        internal static void PreventInput1(ExcelFile InsertMode, BulkUpdater CurrentManager, MetricsLevel TheItems, double IsSynthetic,
            TUIFont AllowedMethods, TUIColor NextSibling, double StringValue, double AcceptEncoding,
            double OnExpression, TRichString LastFinished, double Slider, double Creates,
            TAdaptativeFormats ColorOutLow, TFlxReadingOrder DefaultOffset, double EditMode)
        {
            if (LastFinished.Length == 0) return;

            // A non-zero angle brackets the drawing with MakeRegion and GetIndex. The call in the
            // finally block keeps the two paired even when drawing throws.
            if (Slider != 0)
                CurrentManager.MakeRegion();

            try
            {

                if (Slider != 0)
                    CurrentManager.GetSignarture(StringValue, AcceptEncoding, Slider);

                using (TUIBrush MainBrush = TUISolidBrush.Create(NextSibling))
                {

                    if (LastFinished.RTFRunCount == 0)
                    {
                        if (EditMode < 1)
                        {
                            using (TUIFont FontSmall = CreateNodes(AllowedMethods, EditMode))
                            {
                                SwapSides(CurrentManager, FontSmall, StringValue, AcceptEncoding, OnExpression, LastFinished, ColorOutLow, DefaultOffset, MainBrush);
                            }
                        }
                        else
                        {
                            SwapSides(CurrentManager, AllowedMethods, StringValue, AcceptEncoding, OnExpression, LastFinished, ColorOutLow, DefaultOffset, MainBrush);
                        }
                    }
                    else
                    {
                        // Script is either the caller's font or a shrunk copy, and only the copy
                        // is disposed in the finally block below.
                        TUIFont Script = AllowedMethods;
                        if (EditMode < 1)
                            Script = CreateNodes(AllowedMethods, EditMode);

                        try
                        {
                            // The prefix ends at the first run's start, clamped to the text length
                            // so that Substring cannot overrun.
                            string s = LastFinished.Value.Substring(0, Math.Min(LastFinished.RTFRun(0).FirstChar, LastFinished.Value.Length));
                            double x;

                            // In the AddCollection call, the base-font segment's Y subtracts
                            // Creates less the font's own MoveCaretRight value. Each run does the
                            // same with its own font, plus its ResolveForIL term.
                            if (s.Length > 0)
                            {
                                x = CurrentManager.ForeachLine(s, Script, new TPointF(StringValue, AcceptEncoding)).Width;

                                CurrentManager.AddCollection(s, Script, MainBrush, StringValue,
                                    AcceptEncoding + OnExpression - (Creates - CurrentManager.MoveCaretRight(Script)),
                                    DefaultOffset);
                                StringValue += x;
                            }

                            // Each run but the last spans to the next run's start. Both bounds are
                            // clamped to the text length, so a run starting past the end draws an
                            // empty string.
                            for (int i = 0; i < LastFinished.RTFRunCount - 1; i++)
                            {
                                TFlxFont lf = LastFinished.GetFont(LastFinished.RTFRun(i).FontIndex);
                                NodeEndPoints Tnodeep = new NodeEndPoints(lf.Style);

                                // The run font's size is scaled by IsSynthetic, the style factor
                                // and EditMode together.
                                TUIFont fs = TheItems.TestDistinctDZ(lf, IsSynthetic * Tnodeep.DayOfMonth * EditMode);

                                using (TUIBrush MainBrush2 = TUISolidBrush.Create(VerifyHost(InsertMode, lf.Color)))
                                {
                                    int FirstChar = LastFinished.RTFRun(i).FirstChar;
                                    if (FirstChar >= LastFinished.Length) FirstChar = LastFinished.Length;

                                    int NextChar = LastFinished.RTFRun(i + 1).FirstChar;
                                    if (NextChar >= LastFinished.Length) NextChar = LastFinished.Length;

                                    NextChar -= FirstChar;

                                    string s2 = LastFinished.Value.Substring(FirstChar, NextChar);

                                    x = CurrentManager.ForeachLine(s2, fs, new TPointF(StringValue, AcceptEncoding)).Width;

                                    CurrentManager.AddCollection(s2, fs, MainBrush2, StringValue,
                                        AcceptEncoding + Tnodeep.ResolveForIL(CurrentManager, fs) - (Creates - CurrentManager.MoveCaretRight(fs)),
                                        DefaultOffset);

                                    StringValue += x;
                                }
                            }

                            {
                                // The last run has no successor and takes the rest of the text.
                                TFlxFont lf = LastFinished.GetFont(LastFinished.RTFRun(LastFinished.RTFRunCount - 1).FontIndex);
                                NodeEndPoints Tnodeep = new NodeEndPoints(lf.Style);

                                {
                                    TUIFont fs = TheItems.TestDistinctDZ(lf, IsSynthetic * Tnodeep.DayOfMonth * EditMode);

                                    using (TUIBrush MainBrush2 = TUISolidBrush.Create(VerifyHost(InsertMode, lf.Color)))
                                    {
                                        int FirstChar = LastFinished.RTFRun(LastFinished.RTFRunCount - 1).FirstChar;
                                        if (FirstChar >= LastFinished.Length) FirstChar = LastFinished.Length;

                                        string s2 = LastFinished.Value.Substring(FirstChar);

                                        x = CurrentManager.ForeachLine(s2, fs, new TPointF(StringValue, AcceptEncoding)).Width;

                                        CurrentManager.AddCollection(s2, fs, MainBrush2, StringValue,
                                            AcceptEncoding + Tnodeep.ResolveForIL(CurrentManager, fs) - (Creates - CurrentManager.MoveCaretRight(fs)),
                                            DefaultOffset);
                                    }
                                }
                            }
                        }
                        finally
                        {
                            if (Script != AllowedMethods && Script != null)
                                Script.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (Slider != 0)
                    CurrentManager.GetIndex();
            }
        }

        /// <summary>
        /// Makes a font scaled by the factor and reduced by 0.1, but never below 1. For example, 10
        /// pt at 0.8 gives 7.9, and 1 pt at 0.5 gives 1. The caller owns the returned font and must
        /// dispose it.
        /// </summary>
        private static TUIFont CreateNodes(TUIFont Jobgroup, double SessionHandle)
        {
            double sz = Jobgroup.SizeInPoints * SessionHandle - 0.1;
            if (sz < 1) sz = 1;
            return TUIFont.Create(Jobgroup.Name, sz, Jobgroup.Style);
        }

        /// <summary>
        /// Draws plain text at Y + IsCount. It hands off to RemoveLast when separator positions are
        /// given.
        /// </summary>
        private static void SwapSides(BulkUpdater IsReplicaSet, TUIFont Renderers, double BoundType, double SourceTypeID, double IsCount, TRichString HasChildNodes,
            TAdaptativeFormats OnlyInC, TFlxReadingOrder TableEndpoint, TUIBrush InMainThread)
        {
            if (OnlyInC == null || OnlyInC.Separators == null || OnlyInC.Separators.Length == 0)
            {
                IsReplicaSet.AddCollection(HasChildNodes.Value, Renderers, InMainThread, BoundType, SourceTypeID + IsCount, TableEndpoint);
                return;
            }

            RemoveLast(IsReplicaSet, OnlyInC, HasChildNodes.Value, Renderers, InMainThread, BoundType, SourceTypeID + IsCount, TableEndpoint);
        }

        /// <summary>
        /// Draws the text in pieces, leaving out the character at each separator position. X
        /// advances by the width of each piece plus its separator. For example, "ab|cd" with a
        /// separator at 2 draws "ab", moves X on by the width of "ab|", then draws "cd". Positions
        /// must be ascending, because a position before the current start makes Substring throw.
        /// </summary>
        private static void RemoveLast(BulkUpdater IsBsonArray, TAdaptativeFormats TestStream, string FloatValue, TUIFont Website,
            TUIBrush UpdatedTime, double IsDisabled, double ForeignKeysSql, TFlxReadingOrder IsConnected)
        {
            int start = 0;
            foreach (TCharAndPos cp in TestStream.Separators)
            {
                // Separators at or past the end of the text end the loop, and the remainder is
                // drawn afterwards.
                if (cp.Pos >= FloatValue.Length) break;
                string s = FloatValue.Substring(start, cp.Pos - start);
                IsBsonArray.AddCollection(s, Website, UpdatedTime, IsDisabled, ForeignKeysSql, IsConnected); ;
                start = cp.Pos + 1;

                IsDisabled += IsBsonArray.ForUpdate(s + FloatValue[cp.Pos], Website).Width;

                // When the separator is a two-character unit according to MessagePart.TestClone,
                // its second character is skipped too.
                if (start - 1 < FloatValue.Length && MessagePart.TestClone(FloatValue, start - 1)) start++;
            }

            if (start < FloatValue.Length)
                IsBsonArray.AddCollection(FloatValue.Substring(start), Website, UpdatedTime, IsDisabled, ForeignKeysSql, IsConnected);
        }

        /// <summary>
        /// Clips and draws every line. X comes from MethodInfos and Y from NonceContext plus a
        /// growing step. Nothing is drawn unless MinSize overlaps ThrowException horizontally and
        /// ProxyType truly intersects ThrowException; that intersection becomes R1. Because of
        /// short-circuiting, GetTypeCode is not reached when the horizontal test fails.
        /// </summary>
        internal static void BindOrderBy(ExcelFile NumberOfFiles, BulkUpdater Balance, MetricsLevel IsDefType, double IsChecked, bool Religion,
            ref TUIRectangle ExternalUrl, ref TUIRectangle ThrowException, ref TUIRectangle ProxyType, ref TUIRectangle MinSize, double IsReadOnly,
            THFlxAlignment AllModes, TVFlxAlignment DequeueCount, double HasStackTrace, TUIColor Street2,
            NodeEndPoints TextForeground, TRichString QueryOperators, TUISize Modulo,
            Actions TrackingCommit, TUIFont DomainWildcard, CsvQuotingMode Widget, double[] MethodInfos,
            double[] NonceContext, TFlxReadingOrder QueryCompleted, double Disallow)
        {
            //I cannot just use Intersect because of the y position being chaged.
            TUIRectangle R1 = ExternalUrl;
            if (MinSize.Right > ThrowException.Left && MinSize.Left < ThrowException.Right && GetTypeCode(ProxyType, ThrowException, out R1))
            {
                double w = 0;
                int NumSeats = TrackingCommit.Count;
                // With justify or distributed vertical alignment and two or more lines, each line
                // is pushed down by an equal share of the spare height. For example, height 100,
                // text height 40, margin 2 and 4 lines give (100 - 40 - 4) / 3 ≈ 18.67.
                if (DequeueCount == TVFlxAlignment.justify || DequeueCount == TVFlxAlignment.distributed)
                {
                    if (NumSeats > 1)
                    {
                        w = (ExternalUrl.Height - Modulo.Height - 2 * IsReadOnly) / (NumSeats - 1);
                    }
                }

                // SmallEps lets a ProxyType that contains MinSize within rounding still count as
                // containing it.
                const double SmallEps = 0.0001;
                if (ProxyType.Left - SmallEps <= MinSize.Left &&
                    ProxyType.Right + SmallEps >= MinSize.Right &&
                    ProxyType.Top - SmallEps <= MinSize.Top &&
                    ProxyType.Bottom + SmallEps >= MinSize.Bottom)
                {
                    Balance.InitEntities(ThrowException); //doing this way, we don't clip exactly in the end, but rounding errors will get lines on wrong order.
                }
                else if (HasStackTrace == 0 || HasStackTrace == 90)
                {
                    // At 0 or 90 degrees the clip is the intersection itself. At other angles the
                    // full ThrowException width is kept and only R1's top and bottom are used.
                    Balance.InitEntities(R1);
                }
                else
                {
                    Balance.InitEntities(TUIRectangle.FromLTRB(ThrowException.Left, R1.Top, ThrowException.Right, R1.Bottom));
                }

                double YProjection = 0;
                for (int i = 0; i < NumSeats; i++)
                {
                    // Word spreading is used only at angle 0: for justify when the line's Concat
                    // flag is set, and for every line when the alignment is distributed. It starts
                    // from ExternalUrl's left rather than from MethodInfos.
                    PersonWrapper ColSeats = TrackingCommit[i];
                    //I don't draw the last line on an edge distributed paragraph.
                    if (HasStackTrace == 0 && ((AllModes == THFlxAlignment.justify && ColSeats.Concat) || (AllModes == THFlxAlignment.distributed)))
                    {
                        // R1 is passed to InitEntities again before the words are spread.
                        Balance.InitEntities(R1);
                        //Here wa want to get the width with justified. That can only be done with real window.
                        GoSomewhere(NumberOfFiles, Balance, IsDefType, IsChecked, Religion,
                            DomainWildcard, Street2, NonceContext[i] + YProjection, TextForeground.ResolveForIL(Balance, DomainWildcard),
                            ExternalUrl, IsReadOnly, ColSeats.FOrdinal, ColSeats.IsectStart, Widget[i], AllModes == THFlxAlignment.distributed, ColSeats.EmptyBuffer, QueryCompleted);
                    }
                    else
                    {
                        // All other lines are reordered first and then drawn at the layout X, with
                        // HasStackTrace as the angle and Disallow as the font scale.
                        PreventInput1(NumberOfFiles, Balance, IsDefType, IsChecked,
                            DomainWildcard, Street2, MethodInfos[i],
                            NonceContext[i] + YProjection, TextForeground.ResolveForIL(Balance, DomainWildcard), InPlaceMulAdd(ColSeats.FOrdinal, Religion, QueryCompleted),
                            HasStackTrace, Widget[i], ColSeats.EmptyBuffer, QueryCompleted, Disallow);

                    }
                    // The step accumulates, so line i is moved down by i times w.
                    YProjection += w;
                }
            }
        }


    }
}
