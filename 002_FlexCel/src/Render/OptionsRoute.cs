/*
 * Splits a rich string into display lines and measures them for rendering. ParseFloat walks the
 * text one line-feed-delimited segment at a time and either takes one character per line or asks
 * ParseEmptyText for the largest prefix that fits the width. It then moves the break back to a
 * breaking character and pulls trailing whitespace onto the line. IsMissingType measures each
 * candidate and finished line run by run, growing the height by the largest offset RewindStream
 * returns for the run styles. ParseFloat fills the caller's two lists and returns the overall
 * size.
 */
using System;


using FlexCel.Core;



namespace FlexCel.Render

{
    internal static class OptionsRoute

    {
        #region Parse Text


        /// <summary>
        /// Finds how many characters, starting at LineNameId, fit in RefLength, and writes the
        /// count back to ReceiverRef. It never grows the count when the starting text already fits,
        /// and it never shrinks the count below 1.
        /// </summary>
        internal static void ParseEmptyText(

            MvxConsoleView GradientTo,

            SetOperation NewRecord,

            double HmacKey,





            CecilLoader LocationKind,

            TUIFont IsNotFont,

            double RefLength,

            int LineNameId,



            ref int ReceiverRef



        )

        {
            double SubSubtree;

            // Measures the candidate substring; only its width is used here.
            double ContainsPoint = IsMissingType(
                GradientTo,
                NewRecord,
                HmacKey,
                IsNotFont,
                LocationKind.TranslateLast(LineNameId, ReceiverRef),
                out SubSubtree
            ).Width;

            // Scales the count by the ratio of allowed to measured width. For example, 40
            // characters measuring 200 against a limit of 50 become 10.
            if (ContainsPoint > RefLength)
            {
                //Char width is not the same in all units, so just decreasing by one is not fast enough.

                ReceiverRef = Math.Max((int)Math.Round(ReceiverRef * RefLength / ContainsPoint), 1);
                // The scaled count is adjusted by EventSourced.RoundInPlace on the underlying
                // string value before it is measured again.
                EventSourced.RoundInPlace(LocationKind.Configurators.Value, LineNameId, ref ReceiverRef);



                ContainsPoint = IsMissingType(
                    GradientTo,
                    NewRecord,
                    HmacKey,
                    IsNotFont,
                    LocationKind.TranslateLast(LineNameId, ReceiverRef),
                    out SubSubtree
                ).Width;

                if (ContainsPoint > RefLength)
                {
                    // Still too wide after scaling, so characters are dropped one at a time, each
                    // count passed through EventSourced.DeleteTeam, until it fits or only one
                    // remains.
                    while (ReceiverRef > 1 && ContainsPoint > RefLength)
                    {
                        ReceiverRef--;
                        EventSourced.DeleteTeam(LocationKind.Configurators.Value, LineNameId, ref ReceiverRef);


                        ContainsPoint = IsMissingType(
                        GradientTo,
                        NewRecord,
                        HmacKey,
                        IsNotFont,
                        LocationKind.TranslateLast(LineNameId, ReceiverRef),
                        out SubSubtree
                    ).Width;
                    }

                    // Returning here skips the growing loop below, because the last count fitted
                    // or could shrink no further.
                    return;
                }

                // The scaled count fits, so the loop tries one more character at a time and keeps
                // each one that still measures strictly narrower than the limit.
                while (ContainsPoint < RefLength)
                {
                    // The candidate is kept in a separate variable, so a count that overflows is
                    // measured but never written back to ReceiverRef.
                    int LowString = ReceiverRef + 1;
                    EventSourced.RoundInPlace(LocationKind.Configurators.Value, LineNameId, ref LowString);


                    ContainsPoint = IsMissingType(
                        GradientTo,
                        NewRecord,
                        HmacKey,
                        IsNotFont,
                        LocationKind.TranslateLast(LineNameId, LowString),
                        out SubSubtree
                    ).Width;

                    if (ContainsPoint < RefLength)
                    {
                        ReceiverRef = LowString;
                    }
                }
            }
        }





        /// <summary>
        /// Breaks the text of VideoDuration into lines no wider than FixedBufferTest. It adds one
        /// StartOption per line to Subscribers and that line's measured out value to MaxEntries.
        /// SkippedSegments receives the widest line width and the sum of the line heights.
        /// </summary>
        internal static void ParseFloat(

            MvxConsoleView QueueSizeShrinkable,

            SetOperation InstanceCount,

            double NodeType,





            CecilLoader VideoDuration,

            TUIFont TimerIncrements,

            double FixedBufferTest,



            FactoryHelper Subscribers,





            out TUISize SkippedSegments,





            bool AttributeSetInfo,





            ViewModel5 MaxEntries,





            TAdaptativeFormats CursorPosition

        )

        {
            // Both output lists are cleared first, so they always describe only this call's text.
            Subscribers.Clear();
            MaxEntries.Clear();



            int MaxKey = 0;
            int Shadow = 0;
            string SubSourceInformation = VideoDuration.Configurators.Value;
            SkippedSegments = new TUISize(0, 0);




            // A zero or negative width, or empty text, returns with empty lists and a zero size.
            if (FixedBufferTest <= 0 || SubSourceInformation.Length == 0) return;



            // MaxKey is the start of the current line, and Shadow becomes the number of characters
            // taken for it.
            while (MaxKey < SubSourceInformation.Length)
            {


                // HttpNextToken is the length up to the next line feed, or to the end of the text
                // when no line feed remains.
                int Sub8String = SubSourceInformation.IndexOf((char)10, MaxKey);
                int HttpNextToken = SubSourceInformation.Length - MaxKey;
                if (Sub8String >= 0) HttpNextToken = Sub8String - MaxKey;






                // When AttributeSetInfo is set, each line holds one character, widened only by
                // RoundInPlace.
                if (AttributeSetInfo)
                {
                    Shadow = 1;
                    EventSourced.RoundInPlace(SubSourceInformation, MaxKey, ref Shadow);
                }
                else
                {
                    Shadow = HttpNextToken;
                    // Fitting starts from the whole remaining segment, and ParseEmptyText shrinks
                    // it to the width.
                    ParseEmptyText(
                        QueueSizeShrinkable,
                        InstanceCount,
                        NodeType,
                        VideoDuration,
                        TimerIncrements,
                        FixedBufferTest,
                        MaxKey,
                        ref Shadow
                    );
                    // At least one character is always taken, so the outer loop always advances.
                    if (Shadow <= 0) Shadow = 1;

                    EventSourced.RoundInPlace(SubSourceInformation, MaxKey, ref Shadow);

                    // Sub9String keeps the fitted length, which limits how far breaking characters
                    // may be pulled back onto the line below.
                    int Sub9String = Shadow;
                    int SubVersionString = 1;
                    // SubVersionString is the size of the first character unit after rounding, the
                    // least the backward search may leave on the line.
                    EventSourced.RoundInPlace(SubSourceInformation, MaxKey, ref SubVersionString);



                    //this will move chars outside soft word break but in the same line.
                    if (Shadow < HttpNextToken && Shadow > 0)
                    {
                        // The break falls inside a word only when the character right after the
                        // fitted text is not whitespace.
                        int Sub10String = Shadow;
                        if (!SetCapped(SubSourceInformation[MaxKey + Sub10String]))
                        {
                            // Searches backwards for a breaking character such as a hyphen or a
                            // space; if none is found, the fitted length is kept and the word is
                            // split.
                            while (Sub10String >= SubVersionString)
                            {
                                Sub10String--;
                                if (KeepRetrying(SubSourceInformation[MaxKey + Sub10String]))
                                {
                                    Shadow = Sub10String;
                                    break;
                                }
                            }
                        }
                    }

                    // Moves forward over breaking characters up to the fitted length, so a hyphen
                    // or space found above ends this line.
                    while (Shadow < Sub9String && KeepRetrying(SubSourceInformation[MaxKey + Shadow]))
                    {
                        Shadow++;
                    }


                    // Trailing whitespace is absorbed even past the width, so the next line never
                    // starts with a space.
                    while (Shadow < HttpNextToken && SetCapped(SubSourceInformation[MaxKey + Shadow]))
                    {
                        Shadow++;
                    }
                }



                // Shadow may count the line feed index only through the checks below; the stored
                // text never exceeds the segment length.
                int MergeInterval = Math.Min(HttpNextToken, Shadow);

                // Each line starts with Channels set to true; the checks below clear it for hard
                // breaks.
                Subscribers.Add(new StartOption(
                    VideoDuration.TranslateLast(MaxKey, MergeInterval),
                    true,
                    0,
                    0,
                    TAdaptativeFormats.SetLineInfo(CursorPosition, MaxKey, MergeInterval)));


                // A line ending at a line feed gets Channels cleared. The line feed is skipped
                // unless it is the final character or the segment itself starts with one.
                if ((MaxKey + Shadow < SubSourceInformation.Length) && SubSourceInformation[MaxKey + Shadow] == 10)
                {
                    Subscribers[Subscribers.Count - 1].Channels = false;
                    if (MaxKey + Shadow < SubSourceInformation.Length - 1 && SubSourceInformation[MaxKey] != 10)
                        MaxKey++;
                }

                // The last line of the text is also marked as not soft-wrapped.
                if (Shadow + MaxKey >= SubSourceInformation.Length)
                {
                    Subscribers[Subscribers.Count - 1].Channels = false;
                }


                MaxKey += Shadow;

                double SubSubtree;


                CecilLoader PublishInvokers = Subscribers[Subscribers.Count - 1].StaticFields;
                // The finished line is measured once more to get its size and the out value stored
                // in MaxEntries.
                TUISize QueuedByRef = IsMissingType(QueueSizeShrinkable, InstanceCount, NodeType, TimerIncrements, PublishInvokers, out SubSubtree);

                // An empty line measures zero height, so it takes the height of
                // CecilLoader.PrefixElement instead and still adds vertical space.
                if (QueuedByRef.Height == 0)
                {
                    double SubSubtreeIdString;
                    QueuedByRef.Height = IsMissingType(QueueSizeShrinkable, InstanceCount, NodeType, TimerIncrements, CecilLoader.PrefixElement, out SubSubtreeIdString).Height;
                }


                TUISize SubQualifier = QueuedByRef;
                // When the line ends in a space, its RunningTime width comes from measuring
                // OnLostFocus() of the line. Its height and the total width still use the full
                // measurement.
                if (PublishInvokers != null && PublishInvokers.TestString > 0 && PublishInvokers.ToString()[PublishInvokers.TestString - 1] == ' ')
                {
                    double GradientStops;
                    SubQualifier = IsMissingType(QueueSizeShrinkable, InstanceCount, NodeType, TimerIncrements, PublishInvokers.OnLostFocus(), out GradientStops);
                }

                Subscribers[Subscribers.Count - 1].RunningTime = SubQualifier.Width;


                Subscribers[Subscribers.Count - 1].Router = QueuedByRef.Height;

                MaxEntries.Add(SubSubtree);

                // Lines stack vertically, so heights add up while the width is the widest line.
                if (SkippedSegments.Width < QueuedByRef.Width) SkippedSegments.Width = QueuedByRef.Width;
                SkippedSegments.Height += QueuedByRef.Height;
            }
        }


        /// <summary>
        /// Characters after which a line may break: hyphen, tab, and the listed Unicode spaces and
        /// zero-width characters. Figure space is excluded.
        /// </summary>
        private static bool KeepRetrying(char WithException)

        {
            return
                WithException == '-' ||
                WithException == '\t' ||
                WithException == ' ' ||
                WithException == '\u1680' || //Ogham space mark
                (WithException >= '\u2000' && WithException <= '\u200a' && WithException != '\u2007') || //en quad -> hair space
                WithException == '\u205f' || //medium mathematical space.
                WithException == '\u3000' || //Ideographic space.
                WithException == '\u180e' || //Mongolian vowel separator.
                (WithException >= '\u200b' && WithException <= '\u200d'); //zero width space, non-joiner and joiner.
        }


        /// <summary>
        /// Whitespace that may hang past the line end; the same set as KeepRetrying but without the
        /// hyphen.
        /// </summary>
        private static bool SetCapped(char IsBinary)

        {
            return
                IsBinary == '\t' ||
                IsBinary == ' ' ||
                IsBinary == '\u1680' ||
                (IsBinary >= '\u2000' && IsBinary <= '\u200a' && IsBinary != '\u2007') ||
                IsBinary == '\u205f' ||
                IsBinary == '\u3000' ||
                IsBinary == '\u200b' ||
                IsBinary == '\u200c' ||
                IsBinary == '\u200d' ||
                IsBinary == '\u180e';
        }

        #endregion



        #region Measure



        /// <summary>
        /// Returns the width and height of Ready drawn with Browser, and sets MainRuleSet to the
        /// largest Gather value plus style offset found over its runs.
        /// </summary>
        internal static TUISize IsMissingType(
            MvxConsoleView MapEvent,

            SetOperation DebugInfo,

            double NoIncomingType,



            TUIFont Browser,



            CecilLoader Ready,

            out double MainRuleSet)

        {
            double Local_MaxDesc = MapEvent.Gather(Browser);

            // Text with no runs is measured in one piece with the base font.
            if (Ready.Configurators.RTFRunCount == 0)
            {
                MainRuleSet = Local_MaxDesc;
                return MapEvent.ReplaceWith(Ready, Browser, null);
            }

            // When the first run starts at character 0, no text uses the base font, so its Gather
            // value is dropped from the maximum.
            if (Ready.Configurators.RTFRun(0).FirstChar == 0) Local_MaxDesc = 0;

            double Local_x = 0;
            double Local_y = 0;
            double Local_xtraYSub = 0;
            double Local_xtraYSuper = 0;



            // The delegate is called once per piece, with a null font for text in the base font.
            // Widths add up and heights take the maximum.
            Ready.ToSnapshot(true,
                delegate(string ContentVisible, TFlxFont HttpOnly)
                {
                    CecilLoader SubFix = new CecilLoader((TRichString)ContentVisible, Ready.OffsetPolygons());

                    if (HttpOnly == null)
                    {
                        TUISize VersionConstraint = MapEvent.ReplaceWith(SubFix, Browser, null);
                        Local_x += VersionConstraint.Width;
                        Local_y = Math.Max(Local_y, VersionConstraint.Height);
                    }
                    else
                    {
                        SensorInfo Sub4Object = new SensorInfo(HttpOnly.Style);

                        // A styled run's font is built from NoIncomingType scaled by the style's
                        // Prelude factor.
                        TUIFont Sub2Toast = DebugInfo.IsEolChar(HttpOnly, NoIncomingType * Sub4Object.Prelude);
                        // This runs before the piece is measured, so the offset extremes already
                        // include the current run's style.
                        TemplateFor(
                            MapEvent,
                            ref Local_xtraYSub,
                            ref Local_xtraYSuper,
                            ref Sub4Object,
                            Sub2Toast);


                        TUISize SecondaryAddendumChain = MapEvent.ReplaceWith(SubFix, Sub2Toast, null);
                        Local_x += SecondaryAddendumChain.Width;
                        // Subtracting the most negative offset raises the line height. For
                        // example, a 10-high run with offset -3 counts as 13.
                        Local_y = Math.Max(Local_y, SecondaryAddendumChain.Height - Local_xtraYSuper);

                        Local_MaxDesc = Math.Max(Local_MaxDesc, MapEvent.Gather(Sub2Toast) + Sub4Object.RewindStream(MapEvent, Sub2Toast));
                    }
                }
            );

            MainRuleSet = Local_MaxDesc;
            // The largest positive offset is added once at the end. With offsets -3 and 2 and a
            // 10-high run, the height is 15.
            return new TUISize(Local_x, Local_y + Local_xtraYSub);
        }


        /// <summary>
        /// Keeps EntryPoint as the largest and DesiredWidth as the smallest offset that
        /// RewindStream returns. Both start at 0 in the caller, so they never cross zero.
        /// </summary>
        private static void TemplateFor(MvxConsoleView MemberMapping, ref double EntryPoint, ref double DesiredWidth, ref SensorInfo Representation, TUIFont Shortened)

        {
            double Sub3String = Representation.RewindStream(MemberMapping, Shortened);

            if (Sub3String > EntryPoint) EntryPoint = Sub3String;
            if (Sub3String < DesiredWidth) DesiredWidth = Sub3String;
        }
        #endregion



    }
}
