/*
 * Writes one page dictionary under the number already held in Pattern.JustADecimal. It links the
 * page to its parent and contents, adds a media box, and adds annotations, marked-content data and
 * struct parents where present.
 */
using System;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class TagReader
    {
        internal static void GetRole(RefundStatus Writer, int Page, IconLoader Pattern, CV_Line Uri, TokenRegistry Props, int mcidNum, int MaxExpand, ref int nextMCID)
        {
            //----/ Store page /----//
            ListItemData.ParseTo(Props, Writer, Pattern.JustADecimal);

            //-----/ CreatePage Page dictionary /----//
            BrowserFixture.ResumeTriggers(Writer);

            //----/ Store the page type, parent, contents and resources /-----//
            BrowserFixture.DeleteCore(Writer, TPdfToken.TypeName, TPdfToken.PageName);
            BrowserFixture.Grouping4(Writer, TPdfToken.ParentName, ListItemData.NestedArray(Page));
            BrowserFixture.Grouping4(Writer, TPdfToken.ContentsName, ListItemData.NestedArray(Pattern.AsyncOneWay.PocoChild));
            // Width and height are scaled by 72/100 before writing, so a width of 850 becomes 612.
            // The box always starts at 0 0.
            BrowserFixture.Grouping4(Writer, TPdfToken.MediaBoxName, TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " + SourceMethod.ScheduleTimer(Pattern.AsyncOneWay.MinLine.Width * 72d / 100d) + " " + SourceMethod.ScheduleTimer(Pattern.AsyncOneWay.MinLine.Height * 72d / 100d) + TPdfTokens.GetString(TPdfToken.CloseArray));

            // The Annots key is written only when TestDropIndex returns true for this page.
            if (Pattern.OrigSeq.TestDropIndex(Uri, mcidNum, MaxExpand))
            {
                //------/ Generate Annot array /------//
                BrowserFixture.Grouping4(Writer, TPdfToken.AnnotsName, Pattern.OrigSeq.CommentsInUrl(Writer, Props, Uri, mcidNum, MaxExpand));
            }

            // nextMCID is passed by ref, so whatever AsyncContinue assigns advances the caller's
            // counter.
            Pattern.KeptRecords.AsyncContinue(Writer, Props, ref nextMCID);

            // A negative CmdLineArgsVar leaves StructParents out of the dictionary.
            if (Pattern.CmdLineArgsVar >= 0)
            {
                //----/ Store struct parents /----//
                BrowserFixture.ClearBit(Writer, TPdfToken.StructParentsName, Pattern.CmdLineArgsVar);
            }

            BrowserFixture.ApplyDefaults(Writer);

            ListItemData.GetNextBatch(Writer);
        }
    }
}
