/*
 * Breaks a rich-text paragraph into lines that fit a given width, and measures those lines.
 * GetListeners walks the paragraph and cuts it at each '\n'. Unless wrapping is off, it asks
 * FindTable for the longest slice whose measured width fits, then backs up to a space so words
 * stay whole. FindTable and GetListeners both measure through OpenService, which sums run widths
 * and tracks each run's vertical offset through OnCancel. Results come back in the two lists
 * passed in, with one entry per line in matching order, plus the overall size.
 */
using System;
using System.Security.Permissions;
using FlexCel.Core;

#pragma warning disable
namespace FlexCel.Render
#pragma warning restore
{
    internal static class FieldReference
    {
        /// <summary>
        /// Fits the length in DeptSizeEnum, counted from StartPortOffsetWith, to the width
        /// CreateNamespace. The length is left alone if its slice already fits; otherwise it is
        /// scaled by the width ratio and then stepped one character at a time.
        /// </summary>
        internal static void FindTable(ScaleFactor PrimaryTXAParameters, EofReached FlexMake, double PayCalendar, CV_PMFR32_NVMA ApiChanges, TUIFont CurrentCursor, double CreateNamespace, int StartPortOffsetWith, ref int DeptSizeEnum)
        {
            double Local_LineHeight;
            double textWidth = OpenService(PrimaryTXAParameters, FlexMake, PayCalendar, CurrentCursor, ApiChanges.Quoted2(StartPortOffsetWith, DeptSizeEnum), out Local_LineHeight).Width;
            if (textWidth > CreateNamespace)
            {
                // Proportional first guess, never below 1: a length of 40 measuring 250 against a
                // width of 200 becomes round(40*200/250) = 32.
                DeptSizeEnum = Math.Max((int)Math.Round(DeptSizeEnum * CreateNamespace / textWidth), 1);
                TChartStyleDefaults.TestMapUInt32(ApiChanges.Attempt2.Value, StartPortOffsetWith, ref DeptSizeEnum);

                textWidth = OpenService(PrimaryTXAParameters, FlexMake, PayCalendar, CurrentCursor, ApiChanges.Quoted2(StartPortOffsetWith, DeptSizeEnum), out Local_LineHeight).Width;
                if (textWidth > CreateNamespace)
                {
                    // Still too wide after the guess, so shrink one character at a time, stopping
                    // at length 1 even if that slice does not fit.
                    while (DeptSizeEnum > 1 && textWidth > CreateNamespace)
                    {
                        DeptSizeEnum--;
                        TChartStyleDefaults.ReadNDigits(ApiChanges.Attempt2.Value, StartPortOffsetWith, ref DeptSizeEnum);

                        textWidth = OpenService(PrimaryTXAParameters, FlexMake, PayCalendar, CurrentCursor, ApiChanges.Quoted2 (StartPortOffsetWith, DeptSizeEnum), out Local_LineHeight).Width;
                    }
                    return;
                }

                // The guess fits, so grow while the next longer slice still fits; newLen is only
                // kept when its measured width stays under the limit.
                while (textWidth < CreateNamespace)
                {
                    int newLen = DeptSizeEnum + 1;
                    TChartStyleDefaults.TestMapUInt32(ApiChanges.Attempt2.Value, StartPortOffsetWith, ref newLen);

                    textWidth = OpenService(PrimaryTXAParameters, FlexMake, PayCalendar, CurrentCursor, ApiChanges.Quoted2(StartPortOffsetWith, newLen), out Local_LineHeight).Width;
                    if (textWidth < CreateNamespace)
                        DeptSizeEnum = newLen;
                }
            }
        }

        /// <summary>
        /// Clears ObjectsMeta and OnNodeStartBuild, then refills them with one range and one
        /// baseline per output line. InternalKeyFactory ends up as the widest line's width by the
        /// sum of all line heights.
        /// </summary>
        internal static void GetListeners(ScaleFactor NullSafeNode, EofReached CopyrightFile, double StacktraceString, CV_PMFR32_NVMA LastTransition, TUIFont PickerResult, double ItemColumnTop, SubDestination ObjectsMeta, out TUISize InternalKeyFactory, bool BuildCompleted, UninstallHost OnNodeStartBuild, TAdaptativeFormats AfterBeginRange)
        {
                ObjectsMeta.Clear();
                OnNodeStartBuild.Clear();

                int individualWordLen = 0;
                int thisParagraphLen = 0;
                string paragraph = LastTransition.Attempt2.Value;

                InternalKeyFactory = new TUISize(0, 0);
                // A width of zero or less, or empty text, yields no lines and a zero size.
                if (ItemColumnTop <= 0 || paragraph.Length <= 0) return; //nothing to do.

                while (individualWordLen < paragraph.Length)
                {
                    int lineEnd = paragraph.IndexOf('\n', individualWordLen);
                    int numChars = paragraph.Length - individualWordLen;
                    if (lineEnd >= 0)
                        numChars = lineEnd - individualWordLen;        //Dont include \n.

                    // With BuildCompleted set, lines are not fitted to ItemColumnTop; the length
                    // starts at 1 and is only passed through TestMapUInt32.
                    if (BuildCompleted)
                    {
                        //paragraph is set to not wrap, so we dont have to test the strout.
                        thisParagraphLen = 1;
                        TChartStyleDefaults.TestMapUInt32(paragraph, individualWordLen, ref thisParagraphLen);
                    }
                    else
                    {
                        thisParagraphLen = numChars;
                        FindTable(NullSafeNode, CopyrightFile, StacktraceString, LastTransition, PickerResult, ItemColumnTop, individualWordLen, ref thisParagraphLen);

                        if (thisParagraphLen <= 0) //just one character fits?
                        {
                            thisParagraphLen = 1; //if we dont put something we will go into an infinite loop.
                        }
                        TChartStyleDefaults.TestMapUInt32(paragraph, individualWordLen, ref thisParagraphLen);
                        
                        //We cant break on the middle of a word.
                        int wordEnd = paragraph.IndexOf(' ', individualWordLen, thisParagraphLen);
                        // A space inside the fitted slice means a word boundary exists, so back up
                        // until the character just past the slice is a space, but never below the
                        // adjusted one-character minimum. A slice that already covers the whole
                        // line needs no backing up. Afterwards, spaces right after the slice are
                        // pulled into it, so the next line does not start with them.
                        if (wordEnd >= 0)
                        {
                            int startOfWord = 1;
                            TChartStyleDefaults.TestMapUInt32(paragraph, individualWordLen, ref startOfWord);
                            while (thisParagraphLen > startOfWord && thisParagraphLen < numChars)
                                if (paragraph[individualWordLen + thisParagraphLen] == ' ') break; else thisParagraphLen--;
                        }
                        while (thisParagraphLen < numChars && paragraph[individualWordLen + thisParagraphLen] == ' ') thisParagraphLen++;
                    }

                    //Add this range.
                    int lenNoChars = Math.Min(numChars, thisParagraphLen);
                    // The stored slice is capped at numChars, so it never includes the '\n'.
                    // Labeled starts true, meaning a soft wrap, and is cleared below at hard ends.
                    ObjectsMeta.Add(new FuncLogManager(LastTransition.Quoted2(individualWordLen, lenNoChars), true, 0, 0,
                        TAdaptativeFormats.VerifyArgument(AfterBeginRange, individualWordLen, lenNoChars)));
                    // The slice ends right at a '\n', which is a hard break rather than a wrap, so
                    // Labeled is cleared and the newline is stepped over unless it is the text's
                    // last character.
                    if (individualWordLen + thisParagraphLen < paragraph.Length && paragraph[individualWordLen + thisParagraphLen] == '\n')
                    {
                        ObjectsMeta[ObjectsMeta.Count - 1].Labeled = false;
                        // On an empty line, the forced minimum length of 1 already covers that
                        // line's '\n', so no extra step is taken.
                        if (individualWordLen + thisParagraphLen < paragraph.Length - 1 && paragraph[individualWordLen] != '\n')
                            individualWordLen++; //dont break here, otherwise we would lose info on what is a carrier return and what is a word wrap.
                    }
                    // The last line of the text is also marked as a hard end.
                    if (thisParagraphLen + individualWordLen >= paragraph.Length)
                        ObjectsMeta[ObjectsMeta.Count - 1].Labeled = false;

                    individualWordLen += thisParagraphLen;

                    // get size of this range
                    double baseline = 0;
                    CV_PMFR32_NVMA range = ObjectsMeta[ObjectsMeta.Count - 1].Wildcard;
                    TUISize rangeSize = OpenService(NullSafeNode, CopyrightFile, StacktraceString, PickerResult, range, out baseline);
                    // An empty range measures zero height, so the measured height of
                    // CV_PMFR32_NVMA.IsConstant is used instead and the line still takes vertical
                    // space.
                    if (rangeSize.Height == 0)
                    {
                        double dummy;
                        rangeSize.Height = OpenService (NullSafeNode, CopyrightFile, StacktraceString, PickerResult, CV_PMFR32_NVMA.IsConstant,  out dummy).Height; 
                    }

                    TUISize rangeSizeNoEOS = rangeSize;
                    // When the slice ends with a space, Invmask gets the width of range.Tokenise()
                    // instead. Unlocked and the overall size keep the full range's measurements.
                    if (range != null && range.RotateZoom > 0 && range.ToString()[range.RotateZoom - 1] == ' ')
                    {
                        double dummy;
                        rangeSizeNoEOS = OpenService(NullSafeNode, CopyrightFile, StacktraceString, PickerResult, range.Tokenise(), out dummy);
                    }

                    ObjectsMeta[ObjectsMeta.Count - 1].Invmask = rangeSizeNoEOS.Width;
                    ObjectsMeta[ObjectsMeta.Count - 1].Unlocked= rangeSize.Height;

                    // One baseline per range keeps OnNodeStartBuild index-aligned with
                    // ObjectsMeta.
                    OnNodeStartBuild.Add(baseline);

                    if (InternalKeyFactory.Width < rangeSize.Width)
                        InternalKeyFactory.Width = rangeSize.Width;
                    InternalKeyFactory.Height += rangeSize.Height;
                    
                }
        }

        /// <summary>
        /// Measures a rich string in the given font. Plain text is measured in one call; otherwise
        /// each run from DrawSpline is measured in its own font and the widths are summed. The out
        /// value is the largest of the base font's Combinator value and, for each run, its font's
        /// Combinator value plus its vertical offset.
        /// </summary>
        internal static TUISize OpenService(ScaleFactor MobileDestinationPath, EofReached FeatureArchive, double RawMutability, TUIFont NodeComplete, CV_PMFR32_NVMA StatementChanges, out double CallGenerationFile)
        {
            double Local_MaxDesc = MobileDestinationPath.Combinator(NodeComplete);
            if (StatementChanges.Attempt2.RTFRunCount == 0)
            {
                CallGenerationFile = Local_MaxDesc;
                return MobileDestinationPath.RotateImageCCW(StatementChanges, NodeComplete, null);
            }

            double Local_x = 0;
            double Local_y = 0;

            double Local_xtraYSub = 0; double Local_xtraYSuper = 0;

            StatementChanges.DrawSpline(true, delegate(string LRetryFile, TFlxFont LDebugToken)
                {
                    CV_PMFR32_NVMA task = new CV_PMFR32_NVMA((TRichString)LRetryFile, StatementChanges.WriteAclRoles());
                    TUISize taskSize;
                    if (LDebugToken == null)
                    {
                        taskSize = MobileDestinationPath.RotateImageCCW(task, NodeComplete, null);
                        Local_x += taskSize.Width;
                        Local_y = Math.Max(Local_y, taskSize.Height);
                    }
                    else
                    {
                        // The run font is built at RawMutability scaled by the style's
                        // NotEqualValues, and the run's VkKeyScanEx offset is folded into the
                        // running extremes.
                        ParentMenuAuto sps = new ParentMenuAuto(LDebugToken.Style);
                        TUIFont ts = FeatureArchive.ArrayFields(LDebugToken, RawMutability * sps.NotEqualValues);
                        OnCancel(MobileDestinationPath, ref Local_xtraYSub, ref Local_xtraYSuper, ref sps, ts);

                        taskSize = MobileDestinationPath.RotateImageCCW(task, ts, null);

                        Local_x += taskSize.Width;
                        // Local_xtraYSuper is never above zero, so subtracting it adds headroom: a
                        // run 12 high with an offset of -3 counts as 15.
                        Local_y = Math.Max(Local_y, taskSize.Height - Local_xtraYSuper);

                        Local_MaxDesc = Math.Max(Local_MaxDesc, MobileDestinationPath.Combinator(ts) + sps.VkKeyScanEx(MobileDestinationPath, ts));
                    }
                });

                CallGenerationFile = Local_MaxDesc;
                // The largest positive offset seen is added once, on top of the tallest run
                // height.
                return new TUISize(Local_x, Local_y + Local_xtraYSub);
        }

        /// <summary>
        /// Widens the range from NeedRebuild to LocalKinds to include this run's VkKeyScanEx
        /// offset. OpenService starts both at 0, so LocalKinds stays at or above 0 and NeedRebuild
        /// at or below 0.
        /// </summary>
        private static void OnCancel(ScaleFactor Vector3d, ref double LocalKinds, ref double NeedRebuild, ref ParentMenuAuto BugExpectations, TUIFont MakaloConfirmations)
        {
            double Local_yy = BugExpectations.VkKeyScanEx(Vector3d, MakaloConfirmations);
            if (Local_yy > LocalKinds) LocalKinds = Local_yy;
            if (Local_yy < NeedRebuild) NeedRebuild = Local_yy;
        }
    }
    #pragma warning restore
}
