/*
 * Lays out and draws the text of a cell. The text is first reordered for bidirectional display,
 * then measured and split into lines. Each line then gets its position for straight or rotated
 * text, and finally each line is drawn inside a clipping rectangle. UsesFormatter fills an
 * OffOnConverter list of CommandResult lines, storing each line's width in CurrentMembers and its
 * height in SelectNone. GroupContains reads those sizes to produce X and Y position arrays and a
 * bounding rectangle. GetConnection takes the same lines and arrays and draws each line, either
 * word by word (ConnectSslTo) or as one phrase (SafeGetValue). The three steps must run in that
 * order over the same line list.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.Render
{
    internal static class SourceObject
    {
        /// <summary>
        /// Intersects two rectangles by taking the larger left/top and the smaller right/bottom,
        /// and returns true only when the overlap is more than 0.001 wide and high. For example,
        /// (0,0,10,10) and (5,5,20,20) give (5,5,10,10) and true, while rectangles that only touch
        /// at an edge give false.
        /// </summary>
        static private bool MultiModules(TUIRectangle LeftMost, TUIRectangle NoDefaultValue, out TUIRectangle CronExpression)
        {
            CronExpression = TUIRectangle.FromLTRB(Math.Max(LeftMost.Left, NoDefaultValue.Left), Math.Max(LeftMost.Top, NoDefaultValue.Top), Math.Min(LeftMost.Right, NoDefaultValue.Right), Math.Min(LeftMost.Bottom, NoDefaultValue.Bottom));

            return CronExpression.Left < CronExpression.Right - 0.001 && CronExpression.Top < CronExpression.Bottom - 0.001;
        }

        /// <summary>
        /// Resolves an Excel colour against the workbook, handing black to ToColor as the fallback
        /// colour.
        /// </summary>
        static private TUIColor InitAllTasks(ExcelFile xls, TExcelColor busId)
        {
            return busId.ToColor(xls, Colors.Black);
        }

        /// <summary>
        /// Returns the input unchanged when the flag is off, the text is null, or the text is
        /// shorter than two characters. Otherwise PutConvention converts the text.
        /// </summary>
        internal static TRichString FindTypeNode(TRichString CommandParameter, bool aggregateChild, TFlxReadingOrder SiblingIndex, RestRequest context)
        {
            if (!aggregateChild || CommandParameter == null || CommandParameter.Length < 2) return CommandParameter;

            string str = context.PutConvention(CommandParameter.Value);
            // When the conversion changes nothing (ordinal comparison), the same instance comes
            // back, so its formatting runs are kept. A changed string is rebuilt as plain text
            // with no runs.
            if (string.Equals(CommandParameter.Value, str, StringComparison.Ordinal)) return CommandParameter;

            return new TRichString(str);
        }

        /// <summary>
        /// Reorders a rich string from logical order into visual (display) order and rebuilds its
        /// font runs to match. Text shorter than two characters, or a call with the flag off, is
        /// returned as is.
        /// </summary>
        internal static HomeView RemoveTopLevel(HomeView value, bool UseSync, ExcelFile xls, TUIFont Destinations, TUITextDecoration FilterOptions, TUIColor ContentLabel, double ScaleFactor)
        {
            if (!UseSync || value == null || value.SEMICOLON == null || value.TestDatabase < 2) return value;

            // Maps the reading order onto the level BsonBuffer expects: context becomes -1,
            // left-to-right 0 and right-to-left 1. Any other value keeps -1.
            sbyte aBidi = -1;
            switch (value.InsertUser())
            {
                case TFlxReadingOrder.Context:
                    aBidi = -1;
                    break;
                case TFlxReadingOrder.LeftToRight:
                    aBidi = 0;
                    break;
                case TFlxReadingOrder.RightToLeft:
                    aBidi = 1;
                    break;
            }

            var bBidi = new BsonBuffer(value.SEMICOLON.Value, aBidi);

            // The single-entry array passes the text length, so the whole string is treated as one
            // line. From the indexing below, vw[i] is the logical index of the character shown at
            // visual position i, and vl is read per logical index.
            int[] tVisualMapping = new int[] { value.TestDatabase };
            int[] vw = bBidi.ExistsImpl(tVisualMapping);
            sbyte[] vl = bBidi.RuntimeErrorId;

            //Test if level array is all left to right.
            bool AllLeft = true;
            // An identity map means nothing moved. In that case the original object is returned,
            // which keeps its runs untouched.
            for(int i = 0; i < vw.Length; i++)
            {
                if (vw[i] != i) { AllLeft = false; break; }
            }

            if (AllLeft) return value;

            char[] rVal = new char[vw.Length];
            var rRuns = new List<TRTFRun>();
            int lastFont = -1;
            int cc = value.SEMICOLON.RTFRunCount;

            // Builds the visual string one position at a time. TestQuartz558 gets each character
            // together with a flag that is true when that character's level is 3 to 6.
            for (int i = 0; i < rVal.Length; i++)
            {
                rVal[i] = LocationsBag.TestQuartz558(value.SEMICOLON[vw[i]], RemoveUnused(vl[vw[i]]));

                int FontI = value.SEMICOLON.GetFontForChar(vw[i]);

                // A character with no run of its own (-1) gets a font built from the cell's font
                // and added to the workbook. At position 0 no run is added, so that character
                // falls back to the string's default font.
                if (FontI == -1 && i > 0)
                {
                    int subsitutefont = TestOkTrue(xls, Destinations, ContentLabel, FilterOptions, ScaleFactor);
                    // A run is only started when the font index differs from the previous
                    // position's, so neighbouring characters that share a font share one run.
                    // Negative indexes are never added as runs.
                    if (lastFont != subsitutefont)
                    {
                        if (subsitutefont >= 0) rRuns.Add(new TRTFRun(i, subsitutefont));
                        lastFont = subsitutefont;
                    }
                }

                // FontI is a run index and is only used when it lies inside the run list. The
                // run's FontIndex becomes the new run's font.
                if (FontI >= 0 && FontI < cc)
                {
                    int o_nwFontI = value.SEMICOLON.RTFRun(FontI).FontIndex;
                    if (lastFont != o_nwFontI)
                    {
                        if (o_nwFontI >= 0) rRuns.Add(new TRTFRun(i, o_nwFontI));
                        lastFont = o_nwFontI;
                    }
                }
            }

            // Keeps the original StatePaused value on the reordered text.
            return new HomeView(new TRichString(new string(rVal), rRuns, xls), value.StatePaused);
        }

        /// <summary>
        /// True only for levels 3, 4, 5 and 6.
        /// </summary>
        static private bool RemoveUnused(sbyte cChar)
        {
            return cChar >= 3 && cChar <= 6;
        }

        /// <summary>
        /// Creates a TFlxFont from the UI font, colour, decoration and scale, registers it with the
        /// workbook, and returns the index that AddFont gives back. The callers use that index as a
        /// run's font.
        /// </summary>
        static private int TestOkTrue(ExcelFile xls, TUIFont cFont, TUIColor TextColor, TUITextDecoration TextDecoration, double TextScale)
        {
            TFlxFont fnt = ExcelFont.CreateFont(cFont, TextColor, TextDecoration, TextScale);
            return xls.AddFont(fnt);
        }

        /// <summary>
        /// Moves the rectangle and every position pair by the same offset. A null X array skips
        /// both arrays. When X is not null, YPatch must be at least as long as it.
        /// </summary>
        static internal void StripNamespace(ref TUIRectangle InlinePaste, double[] XBackwardsCompatible, double[] YPatch, double Xfinal, double YTarget)
        {
            InlinePaste.Offset(Xfinal, YTarget);
            if (XBackwardsCompatible != null)
            {
                for (int i = 0; i < XBackwardsCompatible.Length; i++)
                {
                    XBackwardsCompatible[i] += Xfinal;
                    YPatch[i] += YTarget;
                }
            }
        }

        /// <summary>
        /// Returns the length a line may use. At angle 0 this is the rectangle's width minus the
        /// margin on both sides. At other angles it is the height, less both margins and the line
        /// height times the cosine, divided by the absolute sine. For example, at 90° with height
        /// 100, margin 2 and line height 12, the result is about 96.
        /// </summary>
        static private double OnClosing(ref TUIRectangle RestMethod, double Category, double Element, double Linktype)
        {
            if (Element == 0) return RestMethod.Right - RestMethod.Left - 2 * Category;

            double sinal = (Math.Sin(Element * Math.PI / 180));
            double cosal = (Math.Cos(Element * Math.PI / 180));
            return (RestMethod.Height - 2 * Category - Linktype * cosal) / Math.Abs(sinal);
        }

        /// <summary>
        /// Measures the text and splits it into lines. When either flag is set, a sample text
        /// (HomeView.CbProlog) is measured for its line height, the usable length is computed, and
        /// TaggedError breaks the text into lines. Otherwise the whole text stays as one line whose
        /// measured width and height go into entry 0.
        /// </summary>
        internal static void UsesFormatter(MailTarget BuyModel, JsonException ValueItems, double ListKind, TUIRectangle DigitalSign, double Export, bool Console, double Desktop, 
            bool PdfChunk, HomeView Email, TUIFont GetItem, TAdaptativeFormats truEvery, out TUISize FlipDateTimeColumn, out OffOnConverter OffOnConverter, out Preferences Preferences)
        {
            FlipDateTimeColumn = new TUISize(0, 0);
            OffOnConverter = new OffOnConverter();
            Preferences = new Preferences();
            double Xrot;
            if (Console | PdfChunk)
            {
                double maxAngleRot;
                // Only the height of this sample measurement is used, to size the usable line
                // length before wrapping.
                TUISize QueryParams = MixinMatch.AskListType(BuyModel, ValueItems, ListKind, GetItem, HomeView.CbProlog, out maxAngleRot);
                double uXcos = QueryParams.Height;
                Xrot = OnClosing(ref DigitalSign, Export, Desktop, uXcos);

                MixinMatch.TaggedError(BuyModel, ValueItems, ListKind, Email, GetItem, Xrot, OffOnConverter, out FlipDateTimeColumn, PdfChunk, Preferences, truEvery);
            }
            else
            {
                // Single-line case: the one CommandResult holds the full text. The value returned
                // through AskListType's out parameter goes into Preferences, one entry per line.
                OffOnConverter.Add(new CommandResult(Email, false, 0, 0, truEvery));
                double Yrot = 0;
                FlipDateTimeColumn = MixinMatch.AskListType(BuyModel, ValueItems, ListKind, GetItem, Email, out Yrot);
                OffOnConverter[0].CurrentMembers = FlipDateTimeColumn.Width;
                OffOnConverter[0].SelectNone = FlipDateTimeColumn.Height;
                Xrot = OnClosing(ref DigitalSign, Export, Desktop, FlipDateTimeColumn.Height);
                Preferences.Add(Yrot);
            }

            // When the formats name a wildcard position, the usable length shrinks by another two
            // margins. Outside the second flag's case, the wildcard line is then padded out to
            // that length.
            if (truEvery != null && truEvery.WildcardPos >= 0)
            {
                Xrot -= 2 * Export;
                if (!PdfChunk) FindLambda(BuyModel, ValueItems, ListKind, GetItem, Xrot, OffOnConverter, ref FlipDateTimeColumn);
            }
        }

        /// <summary>
        /// Looks for the first line whose format has a wildcard position. If the search meets a
        /// line with no text or with formatting runs, including the matching line itself, it stops
        /// and nothing is padded.
        /// </summary>
        private static void FindLambda(MailTarget cm, JsonException XRequest, double e, TUIFont Font, double YRequest, OffOnConverter result, ref TUISize TotalInnerReturn)
        {
            CommandResult mCp = null;
            foreach (CommandResult m in result)
            {
                if (m.AllSpecInt == null || m.AllSpecInt.SEMICOLON.RTFRunCount > 0) return;

                if (m.PositionEvent != null && m.PositionEvent.WildcardPos >= 0)
                {
                    mCp = m;

                    break;
                }
            }

            if (mCp == null) return;

            ForData(cm, XRequest, e, Font, YRequest, ref TotalInnerReturn, mCp);
        }


        /// <summary>
        /// Fills a line by repeating the character at the wildcard position until the line would
        /// reach YRequest. For example, with "Total*" and the cut at 5, the loop measures "Total",
        /// then "Total*", "Total**" and so on, and keeps the last string that was still narrower
        /// than YRequest.
        /// </summary>
        internal static void ForData(MailTarget cp, JsonException wwsCr, double e, TUIFont Font, double YRequest, ref TUISize TotalInnerReturn, CommandResult mCp)
        {
            if (mCp == null || mCp.PositionEvent == null) return;
            int cutPoint = mCp.PositionEvent.WildcardPos;
            if (cutPoint < 0) return;

            string s = mCp.AllSpecInt.ToString();
            string fas = string.Empty + s[cutPoint].ToString();
            //Also wrap other char if it is a sorrogate.
            if (PowerSetting.Reload(s, cutPoint) && cutPoint + 1 < s.Length)
                fas += s[cutPoint + 1].ToString();

            string initial = s;

            // Measuring starts from the text with the wildcard character removed. If even that is
            // too wide, locking stays as this shorter text and mw keeps the line's old width.
            s = s.Remove(cutPoint, fas.Length);
            string locking = s;

            double maxW;
            double mw = mCp.CurrentMembers;
            int cycles = 0;
            // Each pass that fits records the string and its width, then inserts one more copy.
            // The loop ends at the first measurement that is not narrower, or after 1001
            // measurements.
            do
            {
                double Height;
                maxW = MixinMatch.AskListType(cp, wwsCr, e, Font, new HomeView(new TRichString(s), mCp.AllSpecInt.StatePaused), out Height).Width;
                if (maxW < YRequest)
                {
                    locking = s;
                    mw = maxW;
                    s = s.Insert(cutPoint, fas);
                }
                cycles++;
            }
            while (cycles <= 1000 && maxW < YRequest);

            mCp.AllSpecInt = new HomeView(new TRichString(locking), mCp.AllSpecInt.StatePaused);
            // The wildcard position data is told how many characters were removed or added at
            // cutPoint, so that it stays aligned with the new text.
            if (initial.Length > locking.Length)
                mCp.PositionEvent.GetSqlName(cutPoint, initial.Length - locking.Length);
            if (initial.Length < locking.Length)
                mCp.PositionEvent.Matching(cutPoint, locking.Length - initial.Length);


            mCp.CurrentMembers = mw;
            // The overall text size only grows here, so padding one line can widen the whole
            // block.
            if (TotalInnerReturn.Width < mw) TotalInnerReturn.Width = mw;
        }

        /// <summary>
        /// Computes each line's X (mr) and Y (xr) position and returns the rectangle the text
        /// occupies.
        /// </summary>
        internal static TUIRectangle GroupContains(out double[] mr, out double[] xr, HomeView hJsonObject, PosterizePixel UseCache, ref MessageHeader CseQuery, double StackTraceDump,
            double ReceivedBytes, TUIRectangle SubscriptionFrame, double WorldState, TUISize MethodReflectionArea, bool ByteArray, bool InitialPath, double OpcodeIDField, 
            double RequestProcessor, OffOnConverter RtCkUnnamed, double TnxmlnsField, TUIRectangle RAlign, TVFlxAlignment EvalunateThread, bool encoding)
        {
            // Vertically justified or distributed text uses a spacing factor of 1. The extra gap
            // for those alignments is added later, at draw time.
            double Xsin = (EvalunateThread == TVFlxAlignment.distributed || EvalunateThread == TVFlxAlignment.justify) ? 1 : TnxmlnsField;
            mr = new double[RtCkUnnamed.Count];
            xr = new double[RtCkUnnamed.Count];

            // A zero value here takes the straight-text path. Any other value is handed to
            // GetAction, which tests it against 90 and -90.
            if (ReceivedBytes == 0)
                return GetPrimary(mr, xr, UseCache, ref CseQuery, StackTraceDump, ref SubscriptionFrame, WorldState, ref MethodReflectionArea, ByteArray, InitialPath, hJsonObject.LastYYValue, RtCkUnnamed, Xsin);
            else
                return GetAction(mr, xr, UseCache, CseQuery, ReceivedBytes, ref SubscriptionFrame, WorldState, ByteArray, OpcodeIDField, RequestProcessor, RtCkUnnamed, Xsin, encoding);
        }

        /// <summary>
        /// Places unrotated lines. Y positions grow from the anchor set by the vertical alignment,
        /// and X positions come from the horizontal alignment.
        /// </summary>
        private static TUIRectangle GetPrimary(double[] myLogRatio, double[] myMp, PosterizePixel UseCache, ref MessageHeader CEffect, double StackTraceDump, ref TUIRectangle arAlign,
            double EvalMaybeError, ref TUISize MethodReflectionArea, bool ByteArray, bool InitialPath, bool OpcodeIDField, OffOnConverter RtCkUnnamed, double TnxmlnsField)
        {

            double RH = 0; //Sum of all heights
            double MinW = 0;

            // AM is the block height: the last line's height plus the rest of the area's height
            // scaled by the spacing. For example, three 10-high lines in a 30-high area with
            // spacing 1.2 give 10 + 20×1.2 = 34. With no lines, AM is the area height.
            double AM = (myMp.Length < 1 ? MethodReflectionArea.Height : RtCkUnnamed[myMp.Length - 1].SelectNone + (MethodReflectionArea.Height - RtCkUnnamed[myMp.Length - 1].SelectNone) * TnxmlnsField);
            for (int i = 0; i < myLogRatio.Length; i++)
            {
                switch (UseCache)
                {
                    case PosterizePixel.V10aVersion:
                        // Each Y includes the line's own height, so it marks the bottom of that
                        // line. RH holds the spaced heights of the lines above it.
                        myMp[i] = RH + arAlign.Top + EvalMaybeError + RtCkUnnamed[i].SelectNone;
                        break;
                    case PosterizePixel.StartedDialog:
                        myMp[i] = RH + (arAlign.Top + arAlign.Bottom - AM) / 2 + RtCkUnnamed[i].SelectNone;
                        break;
                    default:
                        myMp[i] = RH + arAlign.Bottom - EvalMaybeError - AM + RtCkUnnamed[i].SelectNone;
                        break;
                }

                RH += RtCkUnnamed[i].SelectNone * TnxmlnsField;

                // Because CEffect is passed by ref, these overrides also change the caller's
                // alignment. When both flags are set, the second assignment wins.
                if (ByteArray)
                {
                    if (OpcodeIDField) CEffect = MessageHeader.SetProperty;
                    if (InitialPath) CEffect = MessageHeader.Splorg;
                }

                switch (CEffect)
                {
                    case MessageHeader.Splorg:
                        myLogRatio[i] = (arAlign.Left + arAlign.Right - RtCkUnnamed[i].CurrentMembers) / 2;
                        break;
                    case MessageHeader.SetProperty:
                        myLogRatio[i] = arAlign.Right - EvalMaybeError - RtCkUnnamed[i].CurrentMembers - StackTraceDump;
                        break;
                    default:
                        // Left alignment adds a fixed 0.72 beyond the margin and indent.
                        myLogRatio[i] = arAlign.Left + EvalMaybeError + 0.72 + StackTraceDump;
                        break;
                }

                if (i == 0 || MinW > myLogRatio[i])
                    MinW = myLogRatio[i];
            }

            // The rectangle's left edge is the smallest X, and its top is the first line's Y minus
            // that line's height. Width and height come from the measured area and AM.
            return new TUIRectangle(MinW, myMp.Length < 1 ? arAlign.Top + EvalMaybeError : myMp[0] - RtCkUnnamed[0].SelectNone, MethodReflectionArea.Width, AM);
        }

        /// <summary>
        /// Places rotated lines. Each line's Y comes first, then its X as a running offset. A
        /// second pass shifts every X by the alignment offset and builds the bounding box.
        /// </summary>
        private static TUIRectangle GetAction(double[] proc, double[] notNull, PosterizePixel UseCache, MessageHeader PublishConstants, double VBraceOpen, ref TUIRectangle defProperty, double MaximumFilters,
            bool HideInFormMode, double ExpOne, double CounIteratorPosition, OffOnConverter RtCkUnnamed, double ProcIndex, bool validate)
        {
            MessageHeader CEffect = PublishConstants;
            // Under this flag the horizontal alignment follows the angle: exactly 90 or a negative
            // angle other than -90 gives SetProperty, and any other positive angle or exactly -90
            // gives Poly1Idx. The last flag swaps those two results.
            if (HideInFormMode)
            {
                if (VBraceOpen == 90) CEffect = MessageHeader.SetProperty;
                else if (VBraceOpen > 0) CEffect = MessageHeader.Poly1Idx;
                else if (VBraceOpen == -90) CEffect = MessageHeader.Poly1Idx;
                else CEffect = MessageHeader.SetProperty;

                if (validate)
                {
                    if (CEffect == MessageHeader.SetProperty) CEffect = MessageHeader.Poly1Idx;
                    else if (CEffect == MessageHeader.Poly1Idx) CEffect = MessageHeader.SetProperty;
                }
            }

            double MinX = 0, SizeX = 0, MaxX = 0, SizeHch = 0;
            for (int i = 0; i < RtCkUnnamed.Count; i++)
            {
                double CurOHch = RtCkUnnamed[i].SelectNone * CounIteratorPosition;

                // sp is the vertical extent of a rotated line: the width scaled by one factor plus
                // the height scaled by the other.
                double sp = Math.Abs(RtCkUnnamed[i].CurrentMembers * ExpOne) + CurOHch;
                switch (UseCache)
                {
                    case PosterizePixel.V10aVersion:
                        notNull[i] = defProperty.Top + MaximumFilters + sp;
                        break;
                    case PosterizePixel.StartedDialog:
                        notNull[i] = (defProperty.Top + defProperty.Bottom + sp) / 2;
                        break;
                    default:
                        notNull[i] = defProperty.Bottom - MaximumFilters;
                        break;
                }

                // For negative angles the anchor is moved up by the line's extent.
                if (VBraceOpen < 0)
                    notNull[i] -= sp;

                double CurWidth = RtCkUnnamed[i].CurrentMembers * CounIteratorPosition;
                double CurWHch = RtCkUnnamed[i].SelectNone * ExpOne;

                if (i > 0)
                {
                    // The X offset collects line heights divided by ExpOne. For angles at or below
                    // zero it uses the previous line's height, for positive angles the current
                    // line's.
                    int IdxTest = (VBraceOpen <= 0) ? i - 1 : i;
                    double hHeight = RtCkUnnamed[IdxTest].SelectNone / ExpOne;
                    SizeHch += hHeight;
                }

                proc[i] = SizeHch;

                // Lines whose Y anchor differs from the first line's are moved along X in
                // proportion, so that the lines stay parallel.
                if (i > 0)
                    proc[i] += (notNull[0] - notNull[i]) * CounIteratorPosition / ExpOne;


                // Centring needs the full horizontal span, so SizeX is only computed once the last
                // line has been seen.
                if (CEffect == MessageHeader.Splorg)
                {
                    double srightA = proc[i] + CurWidth;
                    if (srightA > MaxX || i == 0)
                        MaxX = srightA;

                    double tleftA = proc[i] - Math.Abs(CurWHch);
                    if (tleftA < MinX || i == 0)
                        MinX = tleftA;

                    if (i == RtCkUnnamed.Count - 1)
                    {
                        if (VBraceOpen <= 0)
                        {
                            double yCorr = RtCkUnnamed[0].CurrentMembers * CounIteratorPosition;
                            SizeX = (defProperty.Left + defProperty.Right + (MaxX - MinX)) / 2 - yCorr;
                        }
                        else
                        {
                            double yCorr = RtCkUnnamed[0].SelectNone * ExpOne;
                            SizeX = (defProperty.Left + defProperty.Right - (MaxX - MinX)) / 2 + yCorr;
                        }
                    }
                }
                else if (CEffect == MessageHeader.SetProperty)
                {
                    double nx = proc[i] + CurWidth;
                    if (i == 0 || MaxX < nx)
                    {
                        MaxX = nx;
                        SizeX = defProperty.Right - MaximumFilters - nx;
                    }
                }
                else //Left align
                {
                    double sleftA = proc[i] - Math.Abs(CurWHch);
                    if (i == 0 || MinX > sleftA)
                    {
                        MinX = sleftA;
                        SizeX = defProperty.Left + MaximumFilters - sleftA;
                    }
                }
            }

            // From GetViewCore's outputs these four hold left, top, right and bottom, in that
            // order.
            double minY = 0;
            double minHch = 0;
            double maxY = 0;
            double maxHch = 0;
            for (int i = 0; i < RtCkUnnamed.Count; i++)
            {
                // The second pass swaps which factor scales width and which scales height compared
                // with the first pass.
                proc[i] += SizeX;
                double CurOwidth = RtCkUnnamed[i].CurrentMembers * CounIteratorPosition;
                double CurOHch = RtCkUnnamed[i].SelectNone * ExpOne;

                double CurWidth = RtCkUnnamed[i].SelectNone * CounIteratorPosition;
                double CurWHch = RtCkUnnamed[i].CurrentMembers * ExpOne;

                if (i == 0)
                    GetViewCore(proc[i], notNull[i], VBraceOpen, CurOwidth, CurOHch, CurWidth, CurWHch, out minY, out minHch, out maxY, out maxHch);
                else
                {
                    double ntop, nleft, nright, nbottom;
                    GetViewCore(proc[i], notNull[i], VBraceOpen, CurOwidth, CurOHch, CurWidth, CurWHch, out ntop, out nleft, out nright, out nbottom);
                    minY = Math.Min(minY, ntop);
                    maxY = Math.Max(maxY, nright);
                    minHch = Math.Min(minHch, nleft);
                    maxHch = Math.Max(maxHch, nbottom);

                }
                // For negative angles the positions are moved after the box is computed, so the
                // box uses the unshifted values.
                if (VBraceOpen < 0)
                {
                    notNull[i] += CurWidth;
                    proc[i] += CurOHch;
                }
            }

            return TUIRectangle.FromLTRB(minY, minHch, maxY, maxHch);
        }


        /// <summary>
        /// Computes one line's box. Left is x minus the absolute first extent, and right is x plus
        /// the width. For positive angles the box ends at y and reaches up by the two extents;
        /// otherwise it starts at y. For example, a positive angle with y=100 and extents 5 and 20
        /// gives top 75 and bottom 100.
        /// </summary>
        static private void GetViewCore(double OneLeft, double PriBorderColor, double ApplyColor, double CurE, double LeftRightFlip, double LeftBottomFlip, double BottomRightFlip, out double LeftOuterX,
                    out double ApplyCrop, out double MCPLength, out double reserveSpace)
        {
            LeftOuterX = (OneLeft) - Math.Abs(LeftRightFlip);
            MCPLength = OneLeft + CurE;
            if (ApplyColor > 0)
            {
                ApplyCrop = PriBorderColor - BottomRightFlip - LeftBottomFlip;
                reserveSpace = PriBorderColor;
            }
            else
            {
                ApplyCrop = PriBorderColor;
                reserveSpace = PriBorderColor - BottomRightFlip + LeftBottomFlip;
            }
        }

        /// <summary>
        /// Draws one line spread word by word across the box. The Y position and offset arrive in
        /// the parameters named Italic and FontUnderline.
        /// </summary>
        static private void ConnectSslTo(ExcelFile xls, MailTarget ParentValue, JsonException DynamicUrl, double Ratio, bool ResetOnCloseConnection, TUIFont FontName,
            TUITextDecoration FontStyle, TUIColor Color, double Italic, double FontUnderline, TUIRectangle InputMask, double ValueColumn, HomeView LabelTitle,
            double TextLinks, double TargetToken, bool DivElement, TAdaptativeFormats Output)
        {
            var Expando = new List<TRichString>();

            HomeView BidiHidden = RemoveTopLevel(LabelTitle, ResetOnCloseConnection, xls, FontName, FontStyle, Color, 1 / Ratio);
            string txt = BidiHidden.SEMICOLON.Value;
            int wpos = 0; int n = 0;
            // Splits on spaces and keeps each trailing space with its word. The text after the
            // last space becomes a final word without one.
            while ((n = txt.IndexOf(' ', wpos)) >= 0)
            {
                Expando.Add(BidiHidden.SEMICOLON.Substring(wpos, n - wpos + 1));
                wpos = n + 1;
            }
            if (wpos < txt.Length) Expando.Add(BidiHidden.SEMICOLON.Substring(wpos));

            double Width; //not used.
            double NewType = TextLinks;
            double boundW = 0; //bound words
            // The spare room is shared among the gaps between words. For example, a width of 200,
            // margin 4, line width 150 and 4 words give (200-2-8-150)/3 ≈ 13.3 extra per gap.
            if (Expando.Count - 1 > 0)
                boundW = (InputMask.Width - 2 - 2 * ValueColumn - NewType) / (Expando.Count - 1);

            double llPos = InputMask.Left + 1 + ValueColumn;

            // A single word under the distributed flag starts from the midpoint formula instead of
            // the left margin.
            if (Expando.Count == 1 && DivElement)
                llPos = (InputMask.Left + InputMask.Right - 2 - 2 * ValueColumn - NewType) / 2;

            for (int i = 0; i < Expando.Count; i++)
            {
                var s = new HomeView(Expando[i], BidiHidden.StatePaused);
                // Words are drawn unrotated and unscaled. The position advances by each word's
                // measured width through ShowAuth, plus the gap when the gap is positive.
                SafeGetValue(xls, ParentValue, DynamicUrl, Ratio, FontName, FontStyle, Color, llPos, TextLinks, Italic, FontUnderline, s, 0, TargetToken, Output, 1);

                double wChar = MixinMatch.AskListType(ParentValue, DynamicUrl, Ratio, FontName, s, out Width).Width;

                llPos += ParentValue.ShowAuth(wChar, BidiHidden.InsertUser());
                if (boundW > 0) llPos += boundW;
            }
        }

        /// <summary>
        /// Draws one phrase at a position, optionally rotated about that position and with its font
        /// scaled by Dots. An empty phrase draws nothing.
        /// </summary>
        internal static void SafeGetValue(ExcelFile xls, MailTarget cp, JsonException XRequest, double Vcos, TUIFont Font, TUITextDecoration Allow, TUIColor co,
            double Xpos, double LineWidth, double Ypos, double YOffset, HomeView Phrase, double Angle, double LineDescent, TAdaptativeFormats fmts, double Dots)
        {
            if (Phrase.SEMICOLON.Length == 0) return;

            if (Angle != 0) cp.ReplaceMode2(); //Any font change will reset this, we need to restore.
            try
            {
                // The rotation set here is undone in the outer finally, so it is undone even when
                // drawing throws.
                if (Angle != 0) cp.AllTaskGroups(Xpos, Ypos, Angle);

                // Plain text (no runs) goes through EvenModTwoPow. When Dots is below 1, a
                // temporary smaller font is created first and disposed after use.
                using (TUIBrush TextBrush = TUISolidBrush.Create(co))
                {
                    if (Phrase.SEMICOLON.RTFRunCount == 0)
                    {
                        if (Dots < 1)
                        {
                            using (TUIFont ScaledFont = GetLabel(Font, Dots))
                            {
                                EvenModTwoPow(cp, ScaledFont, Allow, Xpos, Ypos, LineWidth, YOffset, Phrase, fmts, TextBrush);
                            }
                        }
                        else
                            EvenModTwoPow(cp, Font, Allow, Xpos, Ypos, LineWidth, YOffset, Phrase, fmts, TextBrush);
                    }
                    else
                    {
                        TUIFont ScaledFont = Font;
                        if (Dots < 1)
                            ScaledFont = GetLabel(Font, Dots);

                        try
                        {
                            // Rich text takes one of two routes. The first passes FindType
                            // callbacks that work out each run's font, decoration, Y and colour.
                            // The second walks the segments with Teardown and draws each one,
                            // advancing Xpos by ref.
                            if (cp.EmptySubject)
                                cp.FindType(Phrase, ScaledFont, Allow, null, TextBrush,
                                    ref Xpos, Ypos + YOffset - (LineDescent - cp.UpdateFoldings(ScaledFont)), false, LineWidth,
                                    new SourceFoo((FindAppData) => { GetQuery convert = new GetQuery(FindAppData.Style); return XRequest.IsSendBlocked(FindAppData, Vcos * convert.Sender * Dots); },
                                        (FindAppData) => ExcelFont.ConvertTextDecoration(FindAppData),
                                        (PublicKeyToken, Styles) => { GetQuery convert = new GetQuery(Styles); return Ypos + convert.ExtractDate(cp, PublicKeyToken) - (LineDescent - cp.UpdateFoldings(PublicKeyToken)); },
                                        SourceFiles => InitAllTasks(xls, SourceFiles)));
                            else
                            {
                                Phrase.Teardown(true, delegate(string EmptyGuid, TFlxFont CreatedDate)
                                {
                                    var NavType = new HomeView((TRichString)EmptyGuid, Phrase.InsertUser());
                                    // A segment with no font uses the phrase's (possibly scaled)
                                    // font and brush.
                                    if (CreatedDate == null) //Default font
                                    {
                                        cp.AsToggleValue(NavType, ScaledFont, Allow,
                                            TextBrush, ref Xpos, Ypos + YOffset - (LineDescent - cp.UpdateFoldings(ScaledFont)), true, LineWidth, null);
                                        return;
                                    }

                                    // Other segments get a font sized Vcos × style factor × Dots,
                                    // their own decoration and colour, and a Y moved by
                                    // ExtractDate for that style. Each segment creates and
                                    // disposes its own brush.
                                    GetQuery fStyles = new GetQuery(CreatedDate.Style);
                                    TUIFont lFont = XRequest.IsSendBlocked(CreatedDate, Vcos * fStyles.Sender * Dots);
                                    TUITextDecoration tt = ExcelFont.ConvertTextDecoration(CreatedDate);
                                    TUIColor tc = InitAllTasks(xls, CreatedDate.Color);
                                    using (TUIBrush TxBrush = TUISolidBrush.Create(tc))
                                    {
                                        cp.AsToggleValue(NavType, lFont, tt,
                                            TxBrush, ref Xpos, Ypos + fStyles.ExtractDate(cp, lFont) - (LineDescent - cp.UpdateFoldings(lFont)), true, LineWidth, null);
                                    }
                                }
                                );
                            }
                        }
                        finally
                        {
                            // Only a font created here is disposed. The caller's font is never
                            // disposed.
                            if (!object.ReferenceEquals(ScaledFont, Font) && ScaledFont != null) ScaledFont.Dispose();
                        }
                    }
                }
            }
            finally
            {
                if (Angle != 0) cp.IsDayExcluded();
            }
        }

        /// <summary>
        /// Returns a new font scaled by the factor, less 0.1 and never below 1 point. For example,
        /// 10 pt at 0.5 gives 4.9 pt. The caller owns and disposes it.
        /// </summary>
        static private TUIFont GetLabel(TUIFont Parameter, double publicKeyToken)
        {
            double nSize = Parameter.SizeInPoints * publicKeyToken - 0.1;
            if (nSize < 1) nSize = 1;
            return TUIFont.Create(Parameter.Name, nSize, Parameter.Style);
        }

        private static void EvenModTwoPow(MailTarget cp, TUIFont Font, TUITextDecoration Decoration, double Xpos, double Ypos, double LineWidth, double YOffset,
            HomeView txt, TAdaptativeFormats Manager, TUIBrush BrushPL)
        {
            // With no separator positions the text is drawn in one call. Otherwise it is drawn
            // piece by piece between the separators.
            if (Manager == null || Manager.Separators == null || Manager.Separators.Length == 0)
            {
                cp.AsToggleValue(txt, Font, Decoration,
                    BrushPL, ref Xpos, Ypos + YOffset, false, LineWidth, null);
            }
            else
            {
                UpdateTestPlan(cp, Manager, (string)txt.SEMICOLON, Font, Decoration, BrushPL, Xpos, Ypos + YOffset, LineWidth, txt.InsertUser(), txt.StatePaused);
            }
        }

        /// <summary>
        /// Draws the text between separator positions without the separator character itself. After
        /// each piece, X advances by ShowAuth applied to the width of that piece together with its
        /// separator.
        /// </summary>
        static private void UpdateTestPlan(MailTarget cp, TAdaptativeFormats FriendParam, string FriendId, TUIFont DayEntryHTML, TUITextDecoration MergeLayerUp, TUIBrush LongValue,
                    double ValueCols, double YCols, double DHeight, TFlxReadingOrder IsAsync, TFlxReadingOrder InetAddresses)
        {
            int i = 0;
            foreach (TCharAndPos p in FriendParam.Separators)
            {
                // Separators at or past the end of the text stop the loop. The positions are read
                // in order and each one is taken as the end of the current piece.
                if (p.Pos >= FriendId.Length) break;

                string q = FriendId.Substring(i, p.Pos - i);
                var qs = new HomeView((TRichString)q, InetAddresses);
                cp.AsToggleValue(qs, DayEntryHTML, MergeLayerUp,
                        LongValue, ref ValueCols, YCols, false, DHeight, null);

                var qs2 = new HomeView((TRichString)(q + FriendId[p.Pos].ToString()), InetAddresses);
                double tW = cp.SmartFormat(qs2, DayEntryHTML, null).Width;
                ValueCols += cp.ShowAuth(tW, IsAsync);

                i = p.Pos + 1;

                // When the separator starts a surrogate pair, its second half is skipped too.
                if (i - 1 < FriendId.Length && PowerSetting.Reload(FriendId, i - 1)) i++; //Combined surrogate
            }

            // Whatever remains after the last separator is drawn only if it is non-empty.
            var last = new HomeView((TRichString)FriendId.Substring(i), InetAddresses);
            if (i < FriendId.Length)
                cp.AsToggleValue(last, DayEntryHTML, MergeLayerUp,
                   LongValue, ref ValueCols, YCols, false, DHeight, null);
        }

        /// <summary>
        /// Draws all the lines of a cell, but only when the cell's rectangles overlap the visible
        /// area. Each line is drawn at its Y plus any extra vertical gap.
        /// </summary>
        internal static void GetConnection(ExcelFile xls, MailTarget cp, JsonException XRequest, double Ratio, bool ResetOnCloseConnection, TUIRectangle MaxPHeight, TUIRectangle MaxPWidth, 
            TUIRectangle  LPHeight, TUIRectangle LPWidth, double VContent, THFlxAlignment HContentTruncManager, TVFlxAlignment VContentTruncManager, double Angle, TUIColor Color, 
            GetQuery fStyles, TUISize FlipDDDTT, OffOnConverter orwDef, TUIFont Font, TUITextDecoration Allow, Preferences Preferences, double[] XPositions, double[] YPositions, double Dots)
        {
            TUIRectangle OutMax = MaxPHeight;
            if (LPWidth.Right > MaxPWidth.Left && LPWidth.Left < MaxPWidth.Right)
            {
                if (MultiModules(LPHeight, MaxPWidth, out OutMax))
                {
                    double HContentUp = 0;                    
                    int n = orwDef.Count;
                    // Vertical justify or distributed spreads the unused height evenly between the
                    // lines. For example, height 100, text 70, margin 5 and 3 lines give
                    // (100-70-10)/2 = 10 extra per line. A single line gets none.
                    if (VContentTruncManager == TVFlxAlignment.justify || VContentTruncManager == TVFlxAlignment.distributed)
                    {
                        if (n > 1)
                        {
                            HContentUp = (MaxPHeight.Height - FlipDDDTT.Height - 2 * VContent) / (n - 1);
                        }
                    }

                    // The clip choice depends on containment, checked with a 0.0001 tolerance. A
                    // fully contained rectangle clips to the visible area. Angles 0 and 90 clip to
                    // the overlap. Other angles take their horizontal extent from the visible area
                    // and their vertical extent from the overlap.
                    if (LPHeight.Left - 0.0001 <= LPWidth.Left && LPHeight.Right + 0.0001 >= LPWidth.Right &&
                        LPHeight.Top - 0.0001 <= LPWidth.Top && LPHeight.Bottom + 0.0001 >= LPWidth.Bottom)
                    {
                        cp.Percent1(MaxPWidth);
                    }
                    else if (Angle == 0 || Angle == 90)
                        cp.Percent1(OutMax);
                    else
                        cp.Percent1(TUIRectangle.FromLTRB(MaxPWidth.Left, OutMax.Top, MaxPWidth.Right, OutMax.Bottom));

                    double HContentU = 0;
                    for (int i = 0; i < n; i++)
                    {
                        CommandResult r = orwDef[i];
                        // Only unrotated text is spread word by word: distributed text always, justify
                        // only on lines with the flag set.
                        if (Angle == 0 && (HContentTruncManager == THFlxAlignment.justify && r.Mscorlib || HContentTruncManager == THFlxAlignment.distributed))
                        {
                            // The clip is set again before each word-spread line. ConnectSslTo
                            // then places the words across MaxPHeight, using the width of the
                            // original line.
                            cp.Percent1(OutMax);
                            ConnectSslTo(xls, cp, XRequest, Ratio, ResetOnCloseConnection, Font, Allow, Color, YPositions[i] + HContentU, fStyles.ExtractDate(cp, Font), MaxPHeight,
                                VContent, r.AllSpecInt, r.CurrentMembers, Preferences[i], HContentTruncManager == THFlxAlignment.distributed, r.PositionEvent);
                        }
                        else
                        {
                            // Straight lines are reordered for display first, with the font scale
                            // 1/Ratio. Preferences[i] serves as the line's descent value here.
                            SafeGetValue(xls, cp, XRequest, Ratio, Font, Allow, Color, XPositions[i], r.CurrentMembers, YPositions[i] + HContentU, fStyles.ExtractDate(cp, Font),
                                RemoveTopLevel(r.AllSpecInt, ResetOnCloseConnection, xls, Font, Allow, Color, (1 / Ratio)), Angle, Preferences[i], r.PositionEvent, Dots);
                        }
                        HContentU += HContentUp;
                    }
                }
            }
        }

    }


}
