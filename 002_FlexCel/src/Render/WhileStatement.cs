/*
 * Lays out and paints a block of possibly rotated text, one line at a time. WaitForResult measures
 * the text and fills a ContinueType list of InMemoryBus lines, where TheMedia holds each line's
 * width and CloseOutput its height, plus a parallel ShadeFunction list of per-line values. A line
 * may carry a wildcard position; ProcessOptions repeats that character until the line fills the
 * available width. DatePartial turns the lines into per-line X and Y arrays and a bounding
 * rectangle, choosing a horizontal or a rotated layout. GetTableNames then clips and draws each
 * line through PhaseOne or DrawImageTop, which split rich text into font runs, separators or
 * words.
 */
using System;
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Render
{
    /// <summary>
    /// Holds no state: every method works only on its arguments and ref/out values, so callers must
    /// size the coordinate arrays to match the line list themselves.
    /// </summary>
    internal static class WhileStatement
    {
        #region Auxiliary Methods
        /// <summary>
        /// Intersects the two rectangles by taking the larger left and top and the smaller right
        /// and bottom; for example (0,0,10,10) and (5,5,20,20) give (5,5,10,10) and true. The
        /// result counts as non-empty only when both sides exceed 0.001, so rectangles that merely
        /// touch along an edge return false. The out rectangle is assigned even then, possibly with
        /// left past right.
        /// </summary>
        private static bool ResolveFile(TUIRectangle EndpointOrder, TUIRectangle IgnoreIfNull, out TUIRectangle Nonces)
        {
            Nonces = TUIRectangle.FromLTRB(Math.Max(EndpointOrder.Left, IgnoreIfNull.Left), Math.Max(EndpointOrder.Top, IgnoreIfNull.Top), Math.Min(EndpointOrder.Right, IgnoreIfNull.Right), Math.Min(EndpointOrder.Bottom, IgnoreIfNull.Bottom));
            return Nonces.Left < Nonces.Right - 0.001 && Nonces.Top < Nonces.Bottom - 0.001;
        }

        /// <summary>
        /// Resolves a workbook colour against the file, with black passed as the second argument;
        /// PhaseOne uses it for the brush of each rich-text run.
        /// </summary>
        private static TUIColor OrTest(ExcelFile ConnectFailure, TExcelColor FormName)
        {
            return FormName.ToColor(ConnectFailure, Colors.Black);
        }
        #endregion

        #region Public Static Methods
        /// <summary>
        /// The first character whose WebPair.SetFlyValue class is 6 or less decides the result: 2
        /// or less gives false, 3 to 6 gives true. Characters above 6 are skipped. An empty string,
        /// or one made only of such characters, returns false. DatePartial uses the answer as the
        /// right-to-left flag for horizontal alignment.
        /// </summary>
        internal static bool Extract(string Greeting)
        {
            for (int i = 0; i < Greeting.Length; i++)
            {
                sbyte Direction = WebPair.SetFlyValue(Greeting[i]);
                if (Direction <= 2) return false;
                if (Direction <= 6) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the input itself when the flag is off, the text is null or it has fewer than two
        /// characters. Otherwise the plain value is rewritten by RemoveTrigger. An ordinally equal
        /// result hands back the original instance, keeping its formatting runs. Any change yields
        /// a new plain TRichString that carries no runs.
        /// </summary>
        internal static TRichString CompareNew(TRichString IsVerbatim, bool PropertyNotSet, TFlxReadingOrder DefaultLayout)
        {
            if (!PropertyNotSet || IsVerbatim == null || IsVerbatim.Length < 2) return IsVerbatim;
            int Control = 0;
            LoadedAssembly Digits = new LoadedAssembly(Control + 8);
            string Result = Digits.RemoveTrigger(IsVerbatim.Value);
            if (string.Equals(IsVerbatim.Value, Result, StringComparison.Ordinal)) return IsVerbatim;
            return new TRichString(Result);
        }

        /// <summary>
        /// Reorders characters into display order when RefreshToken is set. The reading order maps
        /// to a forced direction: 0 for left-to-right, 1 for right-to-left, -1 for any other value.
        /// Unchanged text returns the same instance with its runs; reordered text becomes a new
        /// plain string without runs.
        /// </summary>
        internal static TRichString BeginLoadState(TRichString IsSecure, bool RefreshToken, TFlxReadingOrder Optimization)
        {
            if (!RefreshToken || IsSecure == null || IsSecure.Length < 2) return IsSecure;

            sbyte forceDir = -1;
            switch (Optimization)
            {
                case TFlxReadingOrder.LeftToRight:
                    forceDir = 0;
                    break;

                case TFlxReadingOrder.RightToLeft:
                    forceDir = 1;
                    break;
            }

            WebPair Ar = new WebPair(IsSecure.Value, forceDir);
            // A single break position equal to the text length treats the whole string as one
            // line.
            var pos = new int[] { IsSecure.Length };
            // Each entry gives the source index for that display position, so for "abc" the map
            // [2,1,0] builds "cba".
            int[] SortedToOriginal = Ar.NestedArray(pos);

            // An identity map means nothing moves, which avoids allocating a string and keeps the
            // rich runs.
            bool SameOrder = true;
            for (int i = 0; i < SortedToOriginal.Length; i++)
            {
                if (SortedToOriginal[i] != i)
                {
                    SameOrder = false;
                    break;
                }
            }
            if (SameOrder) return IsSecure;

            char[] r = new char[SortedToOriginal.Length];

            for (int i = 0; i < r.Length; i++)
            {
                r[i] = IsSecure[SortedToOriginal[i]];
            }
            return new TRichString(new string(r));
        }

        /// <summary>
        /// Moves the rectangle and every X and Y coordinate by the same offset. Details must be at
        /// least as long as Histogram.
        /// </summary>
        internal static void InsertExamples(ref TUIRectangle PersistNull, double[] Histogram, double[] Details, double NSDiag, double BaseText)
        {
            PersistNull.Offset(NSDiag, BaseText);

            for (int i = 0; i < Histogram.Length; i++)
            {
                Histogram[i] += NSDiag;
                Details[i] += BaseText;
            }
        }

        /// <summary>
        /// Returns the length a line may use. At angle 0 this is the width less padding on both
        /// sides. Otherwise it is (height - 2*padding - lineHeight*cos)/|sin|: height 100, padding
        /// 2, line height 10 gives 96 at 90 degrees and about 125.8 at 45 degrees. The angle must
        /// be exactly 0 for the first branch, and the rectangle is not modified.
        /// </summary>
        private static double FindToken(ref TUIRectangle AutoIndexId, double Committed, double NestingLevel, double Favicon)
        {
            if (NestingLevel == 0)
                return AutoIndexId.Right - AutoIndexId.Left - 2 * Committed;
            else
            {
                var sinA = Math.Sin(NestingLevel * Math.PI / 180);
                var cosA = Math.Cos(NestingLevel * Math.PI / 180);

                return (AutoIndexId.Height - 2 * Committed - Favicon * cosA) / Math.Abs(sinA);
            }
        }

        /// <summary>
        /// Measures the text and fills the line list (Street2), the overall size (JoinVariable) and
        /// the per-line values (EnumProperty). If either flag is set, the text goes through
        /// OAuthToken.TestOutReduce using an available length from FindToken; otherwise it stays
        /// one line. A wildcard in ImplClassName then shrinks that length by padding, and whenever
        /// PassedModules is false it expands the wildcard through GetHostAddress.
        /// </summary>
        internal static void WaitForResult(OrderItem ClientId, ControlColor SerializedType, double IsGenericTask, TUIRectangle SnapshotAge, double OhlohUser, bool IsResolved, double Member1,
            bool PassedModules, TRichString ArgTypes, TUIFont Features, TAdaptativeFormats ImplClassName,
            out TUISize JoinVariable, out ContinueType Street2, out ShadeFunction EnumProperty)
        {
            // Every out value gets an initial object here, since the branches below only fill or
            // replace them.
            JoinVariable = new TUISize(0, 0);
            Street2 = new ContinueType();
            EnumProperty = new ShadeFunction();

            double RectAngle;

            if (IsResolved || PassedModules)
            {
                double AutoDetect;
                // Only the height of a measured "M" in this font is used, as a line height known
                // before the text has been split.
                double DefaultSessionTokenLifetime = OAuthToken.TestFindModulo(ClientId, SerializedType, IsGenericTask, Features, new TRichString("M"), out AutoDetect).Height;

                //To avoid text cropping we need to calculate a first approximation using the default line spacing
                RectAngle = FindToken(ref SnapshotAge, OhlohUser, Member1, DefaultSessionTokenLifetime);
                // Fills Street2 and EnumProperty in place and returns the overall size; RectAngle
                // is the length each line may occupy.
                OAuthToken.TestOutReduce(ClientId, SerializedType, IsGenericTask, ArgTypes, Features, RectAngle, Street2, out JoinVariable, PassedModules, EnumProperty, ImplClassName);
                
            }
            else 
            {
                // The whole text becomes one line; its size is written into it right after
                // measuring.
                Street2.Add(new InMemoryBus(ArgTypes, false, 0, 0, ImplClassName));
                double AutoDetect = 0;
                JoinVariable = OAuthToken.TestFindModulo(ClientId, SerializedType, IsGenericTask, Features, ArgTypes, out AutoDetect);
                // Later code reads TheMedia as a line's width and CloseOutput as its height, both
                // for stacking lines and for horizontal alignment.
                Street2[0].TheMedia = JoinVariable.Width;
                Street2[0].CloseOutput = JoinVariable.Height;
                // RectAngle is only used below if a wildcard is present.
                RectAngle = FindToken(ref SnapshotAge, OhlohUser, Member1, JoinVariable.Height);

                // One entry per line, in step with Street2; GetTableNames passes entry i to the
                // drawing of line i.
                EnumProperty.Add(AutoDetect);
            }

            if (ImplClassName != null && ImplClassName.WildcardPos >= 0)
            {
                // With OhlohUser padding 2, a length of 96 becomes 92.
                RectAngle = RectAngle - 2 * OhlohUser;
                if (!PassedModules) GetHostAddress(ClientId, SerializedType, IsGenericTask, Features, RectAngle, Street2, ref JoinVariable);
            }

        }

        /// <summary>
        /// Finds the first line whose TopPadding has a wildcard and expands it. The loop returns
        /// before that point if any line it visits, including the matching one, has no text or has
        /// rich-text runs, so expansion only happens on plain text.
        /// </summary>
        private static void GetHostAddress(OrderItem OnSerialized, ControlColor NamespaceCount, double MoreData, TUIFont BaseURI, double AddressFamily, ContinueType IsOnProvider, ref TUISize InStandbyMode)
        {
            InMemoryBus WildLine = null;
            foreach (InMemoryBus FixInfo in IsOnProvider)
            {
                if (FixInfo.Ifaces == null || FixInfo.Ifaces.RTFRunCount > 0) return;
                if (FixInfo.TopPadding != null && FixInfo.TopPadding.WildcardPos >= 0)
                {
                    WildLine = FixInfo;
                    break;
                }
            }
            if (WildLine == null) return;
            ProcessOptions(OnSerialized, NamespaceCount, MoreData, BaseURI, AddressFamily, ref InStandbyMode, WildLine);
        }

        /// <summary>
        /// Fills a line by repeating its wildcard character. The character at WildcardPos is
        /// removed, taking the following character too when SparkleConfig.OutputJson1 holds there.
        /// Copies are then re-inserted one at a time while the measured width stays under
        /// SchedulerType. With a limit of 100, a base width of 60 and 15 per copy, widths run 60,
        /// 75, 90 and stop at 105, so two copies remain at width 90.
        /// </summary>
        internal static void ProcessOptions(OrderItem IsObsolete, ControlColor LockHandler, double IndexCounters, TUIFont LastReading, double SchedulerType, ref TUISize IsInDesignTime, InMemoryBus RawDocument)
        {
            if (RawDocument == null || RawDocument.TopPadding == null) return;

            //find which exactly is the wildcard
            int wildCardBeginPos = RawDocument.TopPadding.WildcardPos;
            if (wildCardBeginPos < 0) return;

            // ToString keeps only the plain characters; the line is rebuilt below as plain text.
            string str = RawDocument.Ifaces.ToString();
            string wordRepeater = "" + str[wildCardBeginPos];
            if (SparkleConfig.OutputJson1(str, wildCardBeginPos) && wildCardBeginPos + 1 < str.Length) wordRepeater += str[wildCardBeginPos + 1];

            string orig = str;
            str = str.Remove(wildCardBeginPos, wordRepeater.Length);

            // If even zero copies do not fit, best stays the stripped string while definitive
            // keeps the line's old width.
            string best = str;
            double aprox;
            double definitive = RawDocument.TheMedia;
            // At most 1001 measurements are made, so a measurement that never reaches the limit
            // still ends.
            for (int i = 0; i <= 1000; i++)  //avoids infinite loops
            {
                double AutoDetect;
                aprox = OAuthToken.TestFindModulo(IsObsolete, LockHandler, IndexCounters, LastReading, new TRichString(str), out AutoDetect).Width;
                if (aprox < SchedulerType)
                {
                    best = str;
                    definitive = aprox;

                    str = str.Insert(wildCardBeginPos, wordRepeater);
                }
                else break;
            }

            RawDocument.Ifaces = new TRichString(best);
            // The wildcard's positions are shifted by the change in length: UpdateSizes when the
            // text shrank, ApplyTransform when it grew, for example ApplyTransform(pos, 1) when
            // one copy became two.
            if (orig.Length > best.Length) RawDocument.TopPadding.UpdateSizes(wildCardBeginPos, orig.Length - best.Length);
            if (orig.Length < best.Length) RawDocument.TopPadding.ApplyTransform(wildCardBeginPos, best.Length - orig.Length);

            RawDocument.TheMedia = definitive;

            // The overall width only ever grows here, never shrinks.
            if (IsInDesignTime.Width < definitive) IsInDesignTime.Width = definitive;
        }
        #endregion

        /// <summary>
        /// Computes per-line X (RequestUrl) and Y (Parameters) positions and returns the rectangle
        /// the text covers. Justified and distributed vertical alignment use a spacing factor of 1;
        /// other alignments use AfterMap. Angle 0 uses the horizontal layout in RegisterTypes; any
        /// other angle uses HeaderValueFor.
        /// </summary>
        internal static TUIRectangle DatePartial(out double[] RequestUrl, out double[] Parameters, TRichString BackContent, UnixUtils Coolness, ref FileChunk AllRules,
            double IssueDate, double IsCovariant, TUIRectangle SymbolStream, double MD5Checksum, TUISize Repository, bool PageCount, bool SyntaxErrors, double RelativePath,
            double CorrelationId, ContinueType InvalidXri, double AfterMap, TVFlxAlignment NewLine)
        {
            double space = NewLine == TVFlxAlignment.distributed || NewLine == TVFlxAlignment.justify ? 1 : AfterMap;
            // The right-to-left flag comes from the first character that Extract finds decisive.
            bool RightToLeft = Extract(BackContent.ToString());
            RequestUrl = new double[InvalidXri.Count];
            Parameters = new double[InvalidXri.Count];

            TUIRectangle RectAngle;
            if (IsCovariant == 0)
            {
                RectAngle = RegisterTypes(RequestUrl, Parameters, Coolness, ref AllRules, IssueDate, ref SymbolStream, MD5Checksum, ref Repository, PageCount, SyntaxErrors, RightToLeft, InvalidXri, space);
            }
            else
            {
                RectAngle = HeaderValueFor(RequestUrl, Parameters, Coolness, AllRules, IsCovariant, ref SymbolStream, MD5Checksum, PageCount, RelativePath, CorrelationId, InvalidXri, space);
            }
            return RectAngle;
        }

        /// <summary>
        /// Lays out unrotated lines top to bottom. Each line's Y is the bottom of its own line, and
        /// each X follows the horizontal alignment. When HandleSize is set, FavoriteSiteId forces
        /// Linked and Encodings forces OAuthPanel; Encodings is checked second, so it wins if both
        /// are set. The forced value is written back through QueueCount.
        /// </summary>
        private static TUIRectangle RegisterTypes(double[] OtherGuid, double[] StateValue, UnixUtils NewImageHeight, ref FileChunk QueueCount,
           double Detector, ref TUIRectangle ParentNode, double RelatedSymbols,
           ref TUISize IsSelected, bool HandleSize,
           bool Encodings, bool FavoriteSiteId, ContinueType CreditText, double FilteredItems)
        {
            TUIRectangle Json;
            double sumH = 0;
            double minX = 0;
            // The last line counts at full height and the rest are scaled by the spacing factor:
            // three lines of 10 in a height of 30 with factor 1.5 give 10 + 20*1.5 = 40.
            double totH = StateValue.Length < 1 ? IsSelected.Height : CreditText[StateValue.Length - 1].CloseOutput + (IsSelected.Height - CreditText[StateValue.Length - 1].CloseOutput) * FilteredItems;

            for (int i = 0; i < OtherGuid.Length; i++)
            {
                switch (NewImageHeight)
                {
                    case UnixUtils.AppsReadonly:
                        // Top alignment starts below the top padding; each line's Y adds its own
                        // height to the space already used.
                        StateValue[i] = sumH + ParentNode.Top + RelatedSymbols + CreditText[i].CloseOutput;
                        break;

                    case UnixUtils.CryptoPassword:
                        // Centred alignment places the whole block of height totH midway between
                        // top and bottom.
                        StateValue[i] = sumH + (ParentNode.Top + ParentNode.Bottom - totH) / 2 + CreditText[i].CloseOutput;
                        break;

                    default:
                        StateValue[i] = sumH + ParentNode.Bottom - RelatedSymbols - totH + CreditText[i].CloseOutput;
                        break;
                }
                // Only the spacing-scaled height accumulates, so the gap between lines grows with
                // the factor.
                sumH += CreditText[i].CloseOutput * FilteredItems;

                FileChunk NewQueueCount = QueueCount;
                if (HandleSize)
                {
                    if (FavoriteSiteId)
                    {
                        NewQueueCount = FileChunk.Linked;
                        QueueCount = NewQueueCount;
                    }
                    if (Encodings)
                    {
                        NewQueueCount = FileChunk.OAuthPanel;
                        QueueCount = NewQueueCount;
                    }
                }

                switch (NewQueueCount)
                {
                    case FileChunk.Linked:
                        // Right alignment subtracts padding, the line width and Detector from the
                        // right edge.
                        OtherGuid[i] = ParentNode.Right - RelatedSymbols - CreditText[i].TheMedia - Detector;
                        break;

                    case FileChunk.OAuthPanel:
                        // Centred lines ignore padding and Detector.
                        OtherGuid[i] = (ParentNode.Left + ParentNode.Right - CreditText[i].TheMedia) / 2;
                        break;

                    default:
                        // Left alignment adds padding, a fixed 0.72 and Detector to the left edge.
                        OtherGuid[i] = ParentNode.Left + RelatedSymbols + 0.72 + Detector;
                        break;
                }

                // Keeps the leftmost X for the returned rectangle.
                if (i == 0 || minX > OtherGuid[i]) minX = OtherGuid[i];
            }
            // The top is the first line's Y less its height, or top plus padding when there are no
            // lines; width and height come from the measured size and totH.
            Json = new TUIRectangle(minX, StateValue.Length < 1 ? ParentNode.Top + RelatedSymbols : StateValue[0] - CreditText[0].CloseOutput, IsSelected.Width, totH);
            return Json;
        }

        /// <summary>
        /// Lays out rotated lines. Every line's vertical extent is computed from its width and
        /// height, each scaled by one of AccessorFirst and NextInChain. Each line then gets a Y
        /// from the vertical alignment and an X offset along the stack. A final pass shifts all X
        /// values by the alignment offset and merges the per-line bounds from SetTypeface into the
        /// returned rectangle.
        /// </summary>
        private static TUIRectangle HeaderValueFor(double[] FoundAsset, double[] NextChar, UnixUtils CausesDirty, FileChunk LightColor,
            double MaximumItems, ref TUIRectangle NotMapped2,
            double Cookies, bool StartPosition,
            double NextInChain, double AccessorFirst, ContinueType QueueLimit, double SitePrecedence)
        {
            FileChunk hAlign = LightColor;
            // When StartPosition is set the alignment depends on the angle: 90 and any negative
            // angle except -90 give Linked. Other positive angles and -90 give MockLogger, which
            // the switch below handles in its default branch.
            if (StartPosition)
            {
                if (MaximumItems == 90) hAlign = FileChunk.Linked;
                else if (MaximumItems > 0) hAlign = FileChunk.MockLogger;
                else if (MaximumItems == -90) hAlign = FileChunk.MockLogger;
                else hAlign = FileChunk.Linked;
            }

            double offX = 0;
            double upDownWidth = 0;

            double CatLength = 0;
            double maxX = 0;
            double minX = 0;

            for (int i = 0; i < QueueLimit.Count; i++)
            {
                double EmptyGuid = QueueLimit[i].CloseOutput * AccessorFirst;
                double InstanceId = QueueLimit[i].TheMedia * NextInChain;

                // ProjectMembers is the line's vertical extent, for example |8*0.5| + 4*1 = 8 with
                // the values shown as multipliers.
                double ProjectMembers = Math.Abs(InstanceId) + EmptyGuid;
                switch (CausesDirty)
                {
                    case UnixUtils.AppsReadonly:
                        NextChar[i] = NotMapped2.Top + Cookies + ProjectMembers;
                        break;

                    case UnixUtils.CryptoPassword:
                        NextChar[i] = (NotMapped2.Top + NotMapped2.Bottom + ProjectMembers) / 2;
                        break;

                    default:
                        // Bottom alignment puts the line's start at the bottom padding; negative
                        // angles then subtract the extent, as at 333.
                        NextChar[i] = NotMapped2.Bottom - Cookies;
                        break;
                }
                if (MaximumItems < 0) NextChar[i] -= ProjectMembers;

                double bw = QueueLimit[i].TheMedia * AccessorFirst;
                double aw = QueueLimit[i].CloseOutput * NextInChain;

                if (i > 0)
                {
                    // Positive angles step by the current line's height and others by the previous
                    // one's; the first line stays at 0.
                    int PrefPanel = MaximumItems > 0 ? i : i - 1;
                    double FullIncidentHeader = QueueLimit[PrefPanel].CloseOutput / NextInChain;
                    CatLength += FullIncidentHeader;
                }

                FoundAsset[i] = CatLength;
                if (i > 0)
                {
                    // Lines whose Y differs from the first are moved along X so the text keeps
                    // following the rotated direction.
                    FoundAsset[i] += (NextChar[0] - NextChar[i]) * AccessorFirst / NextInChain;
                }

                switch (hAlign)
                {
                    // Right alignment keeps the furthest right edge and sets the offset that moves
                    // it onto the right padding.
                    case FileChunk.Linked:
                        double MaybeLocale = FoundAsset[i] + bw;
                        if (MaybeLocale > maxX || i == 0)
                        {
                            maxX = MaybeLocale;
                            offX = NotMapped2.Right - Cookies - MaybeLocale;
                        }
                        break;

                    case FileChunk.OAuthPanel:
                        double CanSeesItemMaturity = FoundAsset[i] + bw;
                        if (CanSeesItemMaturity > maxX || i == 0)
                        {
                            maxX = CanSeesItemMaturity;
                        }
                        double SchemaOffset = FoundAsset[i] - Math.Abs(aw);
                        if (SchemaOffset < minX || i == 0)
                        {
                            minX = SchemaOffset;
                        }

                        // Centring waits for the last line, when the full span (maxX - minX) is
                        // known; the first line's size then corrects for where the stack starts.
                        if (i == QueueLimit.Count - 1)
                        {
                            if (MaximumItems > 0)
                            {
                                double ReadReceiptVolumeId = QueueLimit[0].CloseOutput * NextInChain;
                                offX = (NotMapped2.Left + NotMapped2.Right - (maxX - minX)) / 2 + ReadReceiptVolumeId;
                            }
                            else
                            {
                                double PowerLicense = QueueLimit[0].TheMedia * AccessorFirst;
                                offX = (NotMapped2.Left + NotMapped2.Right + (maxX - minX)) / 2 - PowerLicense;
                            }
                        }
                        break;

                    default:
                        // Left alignment tracks the leftmost edge and sets the offset that moves
                        // it onto the left padding.
                        double LastUsedRefreshOffset = FoundAsset[i] - Math.Abs(aw);
                        if (LastUsedRefreshOffset < minX || i == 0)
                        {
                            minX = LastUsedRefreshOffset;
                            offX = NotMapped2.Left + Cookies - LastUsedRefreshOffset;
                        }
                        break;
                }
            }

            double minY = 0;
            double maxY = 0;
            double minH = 0;
            double maxH = 0;

            // The offset is applied before measuring bounds, so the bounds describe the final
            // positions.
            for (int i = 0; i < QueueLimit.Count; i++)
            {
                FoundAsset[i] += offX;

                double bw = QueueLimit[i].TheMedia * AccessorFirst;
                double aw = QueueLimit[i].CloseOutput * NextInChain;
                double bh = QueueLimit[i].CloseOutput * AccessorFirst;
                double ah = QueueLimit[i].TheMedia * NextInChain;

                if (i == 0)
                {
                    SetTypeface(FoundAsset[i], NextChar[i], MaximumItems, bw, aw, bh, ah, out minY, out maxY, out minH, out maxH);
                }
                else
                {
                    SetTypeface(FoundAsset[i], NextChar[i], MaximumItems, bw, aw, bh, ah, out double minY1, out double maxY1, out double minH1, out double maxH1);
                    // Despite their names, minY holds the leftmost edge, maxY the top, minH the
                    // rightmost edge and maxH the bottom, matching the FromLTRB call below.
                    minY = Math.Min(minY, minY1);
                    minH = Math.Max(minH, minH1);
                    maxY = Math.Min(maxY, maxY1);
                    maxH = Math.Max(maxH, maxH1);
                }

                // For negative angles the stored origin moves after the bounds are taken, so the
                // rectangle uses the unshifted point.
                if (MaximumItems < 0)
                {
                    NextChar[i] += bh;
                    FoundAsset[i] += aw;
                }
            }

            var Json = TUIRectangle.FromLTRB(minY, maxY, minH, maxH);
            return Json;
        }

        /// <summary>
        /// Returns the bounds of one rotated line from its start point. Left is x less the absolute
        /// InstanceId and right is x plus EmptyGuid. For positive angles the line extends upward
        /// from y, otherwise downward. Starting at (10, 50) with EmptyGuid 8, InstanceId 3,
        /// Controls 4 and CustomType 6, a positive angle gives left 7, right 18, top 40 and bottom
        /// 50.
        /// </summary>
        private static void SetTypeface(double MatchCase, double TextLines, double IsPositive, double EmptyGuid, double InstanceId, double Controls, double CustomType,
            out double AllowedMethods, out double FullNames, out double InToken, out double SymbolFile)
        {
            AllowedMethods = MatchCase - Math.Abs(InstanceId);
            InToken = MatchCase + EmptyGuid;

            if (IsPositive > 0)
            {
                FullNames = TextLines - CustomType - Controls;
                SymbolFile = TextLines;
            }
            else
            {
                FullNames = TextLines;
                SymbolFile = TextLines - CustomType + Controls;
            }
        }

        #region Render
        /// <summary>
        /// Draws a line word by word so that leftover width is shared between the words. The text
        /// is first reordered, then split after every space, so each word keeps its trailing space.
        /// Value3 is the text's total width. With width 100, padding 2, text width 60 and three
        /// words, each gap is (100-2-4-60)/2 = 17. A single word is centred only when OriginalItems
        /// is set.
        /// </summary>
        private static void DrawImageTop(ExcelFile InvalidEmail, OrderItem DetailColumn, ControlColor ClientApp, double FireTimestamp, bool DateTime3, TUIFont IsBsonSymbol,
            TUIColor EscapedValue, double IsPublished, double EndColumn, TUIRectangle SessionMode, double RelyingParty, TRichString PurgingStore, double Value3,
            double AsBsonMaxKey, bool OriginalItems, TAdaptativeFormats Phones, TFlxReadingOrder RetryPolicy)
        {
            List<TRichString> Oj = new List<TRichString>();

            PurgingStore = BeginLoadState(PurgingStore, DateTime3, RetryPolicy);

            string s = PurgingStore.Value;
            int startpos = 0;
            int pos = 0;
            while ((pos = s.IndexOf(' ', startpos)) >= 0)
            {
                Oj.Add(PurgingStore.Substring(startpos, pos - startpos + 1));
                startpos = pos + 1;
            }
            if (startpos < s.Length) Oj.Add(PurgingStore.Substring(startpos));

            double w;
            double tw = Value3;

            double GreetingLog = 0;
            if (Oj.Count - 1 > 0) GreetingLog = (SessionMode.Width - 2 - 2 * RelyingParty - tw) / (Oj.Count - 1);
            double x = SessionMode.Left + 1 + RelyingParty;
            if (Oj.Count == 1 && OriginalItems) x = (SessionMode.Left + SessionMode.Right - 2 - 2 * RelyingParty - tw) / 2;

            for (int i = 0; i < Oj.Count; i++)
            {
                TRichString tmp = Oj[i];
                // Words are drawn without rotation (angle 0), and x advances by each word's
                // measured width plus the gap when it is positive.
                PhaseOne(InvalidEmail, DetailColumn, ClientApp, FireTimestamp, IsBsonSymbol, EscapedValue, x, IsPublished, EndColumn, tmp, 0, AsBsonMaxKey, Phones, RetryPolicy);
                x += OAuthToken.TestFindModulo(DetailColumn, ClientApp, FireTimestamp, IsBsonSymbol, tmp, out w).Width;
                if (GreetingLog > 0) x += GreetingLog;
            }
        }

        /// <summary>
        /// Draws one line at Values5, AssignmentsId. A non-zero StrokeShape wraps drawing in
        /// GetIndices and EmitCleanup, with NumberComplex in finally, so the pairing holds even if
        /// drawing throws. Plain text goes out in one call, or per separator through StoreNonce.
        /// Rich text is drawn as the part before the first run, then each run in its own scaled
        /// font and colour, advancing x by the measured width.
        /// </summary>
        internal static void PhaseOne(ExcelFile ForeignKeysSql, OrderItem IsOnlyOneWord, ControlColor NewScreenshot, double DoIndent, TUIFont DefaultKey, TUIColor TitleBar,
            double Values5, double AssignmentsId, double BindableWidth, TRichString MaxForwards, double StrokeShape, double ListName, TAdaptativeFormats RegisterMap, TFlxReadingOrder IndexSizes)
        {
            if (MaxForwards.Length == 0) return;
            if (StrokeShape != 0) IsOnlyOneWord.GetIndices();
            try
            {
                if (StrokeShape != 0) IsOnlyOneWord.EmitCleanup(Values5, AssignmentsId, StrokeShape);


                using (TUIBrush OnReleaseBrush = TUISolidBrush.Create(TitleBar))
                {
                    if (MaxForwards.RTFRunCount == 0)
                    {
                        if (RegisterMap == null || RegisterMap.Separators == null || RegisterMap.Separators.Length == 0) IsOnlyOneWord.TextBoxLoaded(MaxForwards.Value, DefaultKey, OnReleaseBrush, Values5, AssignmentsId + BindableWidth, IndexSizes);
                        else
                        {
                            StoreNonce(IsOnlyOneWord, RegisterMap, MaxForwards.Value, DefaultKey, OnReleaseBrush, Values5, AssignmentsId + BindableWidth, IndexSizes);
                        }
                    }
                    else
                    {
                        TUISize run;
                        // Clamping FirstChar to the length keeps Substring in range when a run
                        // starts past the text.
                        string sNoColors = MaxForwards.Value.Substring(0, Math.Min(MaxForwards.RTFRun(0).FirstChar, MaxForwards.Value.Length));
                        if (sNoColors.Length > 0)
                        {
                            run = IsOnlyOneWord.HeaderNameFor(sNoColors, DefaultKey, new TPointF(Values5, AssignmentsId));
                            // The vertical position is adjusted by the difference between the
                            // line's value (ListName) and the font's own value from ValidateToken.
                            IsOnlyOneWord.TextBoxLoaded(sNoColors, DefaultKey, OnReleaseBrush, Values5, AssignmentsId + BindableWidth - (ListName - IsOnlyOneWord.ValidateToken(DefaultKey)), IndexSizes);
                            Values5 += run.Width;
                        }

                        for (int i = 0; i < MaxForwards.RTFRunCount - 1; i++)
                        {
                            var fnt = MaxForwards.GetFont(MaxForwards.RTFRun(i).FontIndex);
                            var over = new NancyContext(fnt.Style);

                            TUIFont font = NewScreenshot.EmptyToNull(fnt, DoIndent * over.ClientType);
                            using (TUIBrush brush = TUISolidBrush.Create(OrTest(ForeignKeysSql, fnt.Color)))
                            {
                                // Each run spans from its FirstChar to the next run's FirstChar,
                                // both clamped to the length, so a run at the end has length 0.
                                int firstAplIndex = MaxForwards.RTFRun(i).FirstChar;
                                if (firstAplIndex >= MaxForwards.Length) firstAplIndex = MaxForwards.Length;
                                int aplLength = MaxForwards.RTFRun(i + 1).FirstChar;
                                if (aplLength >= MaxForwards.Length) aplLength = MaxForwards.Length;
                                aplLength -= firstAplIndex;

                                string str = MaxForwards.Value.Substring(firstAplIndex, aplLength);
                                run = IsOnlyOneWord.HeaderNameFor(str, font, new TPointF(Values5, AssignmentsId));
                                IsOnlyOneWord.TextBoxLoaded(str, font, brush, Values5, AssignmentsId + over.ToGdkColor(IsOnlyOneWord, font) - (ListName - IsOnlyOneWord.ValidateToken(font)), IndexSizes);
                                Values5 += run.Width;
                            }
                        }

                        // The last run has no following run, so it takes everything to the end of
                        // the text.
                        TFlxFont f = MaxForwards.GetFont(MaxForwards.RTFRun(MaxForwards.RTFRunCount - 1).FontIndex);
                        var o = new NancyContext(f.Style);
                        TUIFont font1 = NewScreenshot.EmptyToNull(f, DoIndent * o.ClientType);
                        using TUIBrush brush1 = TUISolidBrush.Create(OrTest(ForeignKeysSql, f.Color));
                        int firstAplIndex1 = MaxForwards.RTFRun(MaxForwards.RTFRunCount - 1).FirstChar;
                        if (firstAplIndex1 >= MaxForwards.Length) firstAplIndex1 = MaxForwards.Length;
                        string str1 = MaxForwards.Value.Substring(firstAplIndex1);
                        run = IsOnlyOneWord.HeaderNameFor(str1, font1, new TPointF(Values5, AssignmentsId));
                        IsOnlyOneWord.TextBoxLoaded(str1, font1, brush1, Values5, AssignmentsId + o.ToGdkColor(IsOnlyOneWord, font1) - (ListName - IsOnlyOneWord.ValidateToken(font1)), IndexSizes);
                    }
                }
            }
            finally
            {
                if (StrokeShape != 0) IsOnlyOneWord.NumberComplex();
            }
        }

        /// <summary>
        /// Draws text split at the separator positions, skipping each separator character but
        /// advancing x by the width of segment plus separator. Positions must be ascending and no
        /// earlier than the previous segment's end, or Substring gets a negative length. A
        /// separator at or past the end stops the loop, and the remaining text is drawn afterwards.
        /// </summary>
        private static void StoreNonce(OrderItem AfterRequest, TAdaptativeFormats MessageHandler, string CanShutdown, TUIFont AllFolders, TUIBrush Channels, double ReadPreference, double FriendlyDate, TFlxReadingOrder CurrentChunk)
        {
            int startpos = 0;
            foreach (TCharAndPos cp in MessageHandler.Separators)
            {
                if (cp.Pos >= CanShutdown.Length) break;

                string s = CanShutdown.Substring(startpos, cp.Pos - startpos);
                AfterRequest.TextBoxLoaded(s, AllFolders, Channels, ReadPreference, FriendlyDate, CurrentChunk);

                startpos = cp.Pos + 1;


                ReadPreference += AfterRequest.TypesOf(s + CanShutdown[cp.Pos], AllFolders).Width;
                if (startpos - 1 < CanShutdown.Length && SparkleConfig.OutputJson1(CanShutdown, startpos - 1)) startpos++; //high surrogate + normal character
            }

            if (startpos < CanShutdown.Length)
            {
                AfterRequest.TextBoxLoaded(CanShutdown.Substring(startpos), AllFolders, Channels, ReadPreference, FriendlyDate, CurrentChunk);
            }
        }

        #endregion

        #region Recognize
        /// <summary>
        /// Draws all lines of one text block into the target. Nothing is drawn unless
        /// DoFlowAnalysis overlaps Configure horizontally and Boundary meets Configure. Under
        /// justified or distributed vertical alignment, the spare height is spread between lines:
        /// height 100, text 70, padding 2 and 4 lines add 26/3 ≈ 8.67 per gap. Each line is then
        /// drawn as distributed words or as a single run.
        /// </summary>
        internal static void GetTableNames(ExcelFile CanonicalXri, OrderItem LastCheckpoint, ControlColor IsInCallback, double GetName, bool HandleColumn,
            ref TUIRectangle BadExtension, ref TUIRectangle Configure, ref TUIRectangle Boundary,
            ref TUIRectangle DoFlowAnalysis, double RangeStop, THFlxAlignment DefaultAccents, TVFlxAlignment TagSet, double FinalValue,
            TUIColor Quotes, NancyContext TraceEventType, TRichString PressAnyKey, TUISize SubProperty1, ContinueType EncodedMacKey,
            TUIFont IsPrimary, ShadeFunction Property3, double[] LetKeyword, double[] OptionValues, TFlxReadingOrder GreaterThan)
        {
            TUIRectangle Json = BadExtension;

            if (DoFlowAnalysis.Right > Configure.Left && DoFlowAnalysis.Left < Configure.Right)
            {
                if (ResolveFile(Boundary, Configure, out Json))
                {
                    double toAdd = 0;
                    int tl = EncodedMacKey.Count;

                    if (TagSet == TVFlxAlignment.justify || TagSet == TVFlxAlignment.distributed)
                    {
                        if (tl > 1)
                        {
                            toAdd = (BadExtension.Height - SubProperty1.Height - 2 * RangeStop) / (tl - 1);
                        }
                    }

                    const double Precision = 0.0001;
                    // When Boundary holds DoFlowAnalysis within 0.0001, the clip is Configure.
                    // Otherwise it is the intersection at angles 0 and 90, or Configure's
                    // horizontal span with the intersection's vertical span at other angles.
                    if (Boundary.Left - Precision <= DoFlowAnalysis.Left && Boundary.Right + Precision >= DoFlowAnalysis.Right &&
                    Boundary.Top - Precision <= DoFlowAnalysis.Top && Boundary.Bottom + Precision >= DoFlowAnalysis.Bottom)
                    {
                        LastCheckpoint.OverloadName(Configure);
                    }
                    else
                        if (FinalValue == 0 || FinalValue == 90) LastCheckpoint.OverloadName(Json);
                    else LastCheckpoint.OverloadName(TUIRectangle.FromLTRB(Configure.Left, Json.Top, Configure.Right, Json.Bottom));


                    double D = 0;
                    for (int i = 0; i < tl; i++)
                    {
                        // Line i is drawn i*toAdd lower than its computed Y, through D.
                        InMemoryBus Property2 = EncodedMacKey[i];
                        // Word spacing applies only to horizontal text: always under distributed
                        // alignment, and under justified alignment only on lines flagged for it.
                        if (FinalValue == 0 && ((DefaultAccents == THFlxAlignment.justify && Property2.SyncRoot) || DefaultAccents == THFlxAlignment.distributed))
                        {
                            // Word-spaced lines are clipped to the intersection, whichever clip
                            // was chosen above.
                            LastCheckpoint.OverloadName(Json);
                            DrawImageTop(CanonicalXri, LastCheckpoint, IsInCallback, GetName, HandleColumn, IsPrimary, Quotes, OptionValues[i] + D, TraceEventType.ToGdkColor(LastCheckpoint, IsPrimary), BadExtension, RangeStop, Property2.Ifaces, Property2.TheMedia, Property3[i], DefaultAccents == THFlxAlignment.distributed, Property2.TopPadding, GreaterThan);
                        }
                        else
                        {
                            // Single-run drawing uses the computed X and receives the reordered
                            // text here, since PhaseOne does not reorder it itself.
                            PhaseOne(CanonicalXri, LastCheckpoint, IsInCallback, GetName, IsPrimary, Quotes, LetKeyword[i], OptionValues[i] + D, TraceEventType.ToGdkColor(LastCheckpoint, IsPrimary), BeginLoadState(Property2.Ifaces, HandleColumn, GreaterThan), FinalValue, Property3[i], Property2.TopPadding, GreaterThan);
                        }

                        D += toAdd;
                    }
                }
            }
        }
        #endregion

    }
}
