/*
 * Fills or refreshes a drawing object's rich text from a linked value, then forces the first
 * paragraph to a given alignment. AdditionalDots decides whether to rebuild the text. ParseImport
 * turns the first run into a TxLink field keyed by a fresh braced GUID. CopyUpTo with MatchMethod
 * rebuilds only the first paragraph's properties. The struct holds no state, and results come back
 * through the ref ZipFileName and the bool return.
 */
using FlexCel.Core;
using System;
using System.Globalization;


namespace FlexCel.XlsAdapter
{
    internal struct MetaWrapper
    {
        internal static bool AdditionalDots(ExcelFile OpenIdChannel, Promise UseCheckpoints, TObjectType IntegralSets, bool InnerValidator, TDrawingAlignment ReferenceList, ref TDrawingRichString ZipFileName, ref int CurrentObject)
        {
            if (InnerValidator)
            {
                // In the linked branch there is nothing to show when there is neither a source
                // value nor existing text.
                if (UseCheckpoints == null && ZipFileName == null) return false;
                if (UseCheckpoints != null)
                {
                    var NewIptcHeader = TDrawingRichString.FromRichString(UseCheckpoints.OnPostShutdown(OpenIdChannel), OpenIdChannel,
                                                                 ZipFileName, ReferenceList, false);

                    // Only the first run of the first paragraph changes, and the remaining runs
                    // and paragraphs are kept. With no usable existing text, ParseImport builds a
                    // TxLink field. With an empty new value, the run becomes
                    // default(TDrawingTextRun). Otherwise it takes the new first run.
                    ZipFileName = ZipFileName == null || ZipFileName.ParagraphCount < 1 || ZipFileName.Paragraph(0).TextRunCount < 1
                                                   ? ParseImport(NewIptcHeader, ref CurrentObject)
                                                   : NewIptcHeader == null || NewIptcHeader.ParagraphCount == 0 || NewIptcHeader.Paragraph(0).TextRunCount == 0
                                                         ? ZipFileName.ReplaceParagraph(0, ZipFileName.Paragraph(0).ReplaceRun(0, default(TDrawingTextRun)))
                                                         : ZipFileName.ReplaceParagraph(0, ZipFileName.Paragraph(0).ReplaceRun(0, NewIptcHeader.Paragraph(0).TextRun(0)));
                }
            }
            else
            {
                // In the unlinked branch, text is rebuilt only when none exists or the object is a
                // Comment. Other objects keep their current text untouched.
                if (ZipFileName == null || IntegralSets == TObjectType.Comment)
                {
                    if (UseCheckpoints == null) return false;
                    var NewEntry = UseCheckpoints.OnPostShutdown(OpenIdChannel);
                    ZipFileName = TDrawingRichString.FromRichString(NewEntry, OpenIdChannel, ZipFileName, ReferenceList);
                }
            }

            if (ZipFileName == null)
                return false;
            // Every path that returns true first passes the text through CopyUpTo to apply
            // ReferenceList.
            ZipFileName = CopyUpTo(ZipFileName, ReferenceList);
            return true;
        }

        private static TDrawingRichString ParseImport(TDrawingRichString YieldToken, ref int OnlyInC)
        {
            string NewSelection = GetBookmark(ref OnlyInC);
            // Empty input yields a single paragraph holding one TxLink field with empty text.
            // Otherwise the first run is wrapped as a field that keeps its text and text
            // properties.
            if (YieldToken == null || YieldToken.ParagraphCount == 0 || YieldToken.Paragraph(0).TextRunCount == 0)
                return new TDrawingRichString(new[]
                                                 {
                                                    new TDrawingTextParagraph(new[]{TDrawingTextRun.CreateField("TxLink", NewSelection, "", TDrawingTextProperties.Empty)},
                                                        TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty)
                                                 });
            return YieldToken.ReplaceParagraph(0, YieldToken.Paragraph(0).ReplaceRun(0, 
                TDrawingTextRun.CreateField("TxLink", NewSelection, YieldToken.Paragraph(0).Runs[0].Text, YieldToken.Paragraph(0).Runs[0].TextProperties)));
        }

        private static string GetBookmark(ref int ResourceFiles)
        {
            // Format "B" gives a GUID in braces, and each call yields a new one.
            return Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture);
        }

        private static TDrawingRichString CopyUpTo(TDrawingRichString TrueStatement, TDrawingAlignment AllValues)
        {
            if (TrueStatement != null && TrueStatement.ParagraphCount > 0)
            {
                // Returns the input as is when the alignment already matches or the first
                // paragraph has none set, so a null alignment is never overwritten.
                if (TrueStatement.Paragraph(0).Properties.Algn == AllValues) return TrueStatement;
                if (TrueStatement.Paragraph(0).Properties.Algn == null) return TrueStatement;

                TDrawingParagraphProperties NewProps = MatchMethod(TrueStatement.Paragraph(0).Properties, AllValues);

                TDrawingTextParagraph[] NewParagraphs = new TDrawingTextParagraph[TrueStatement.ParagraphCount];
                // Paragraphs after the first are reused as they are; index 0 is filled below.
                for (int i = 1; i < NewParagraphs.Length; i++)
                {
                    NewParagraphs[i] = TrueStatement.Paragraph(i);
                }
                NewParagraphs[0] = new TDrawingTextParagraph(TrueStatement.Paragraph(0).Runs,
                     NewProps, TrueStatement.Paragraph(0).EndParagraphProperties, TrueStatement.Paragraph(0).UnknownXml);

                return new TDrawingRichString(NewParagraphs);
            }

            return TrueStatement;
        }


        private static TDrawingParagraphProperties MatchMethod(TDrawingParagraphProperties MinHistory, TDrawingAlignment PublishedDate)
        {
            // Copies every paragraph property except alignment, which is replaced by
            // PublishedDate.
            return new TDrawingParagraphProperties(MinHistory.MarL, MinHistory.MarR, MinHistory.Lvl,
                                                                     MinHistory.Indent, PublishedDate,
                                                                     MinHistory.DefTabSz, MinHistory.Rtl,
                                                                     MinHistory.EaLnBrk, MinHistory.FontAlgn,
                                                                     MinHistory.LatinLnBrk, MinHistory.HangingPunct,
                                                                     MinHistory.DefaultTextRunProperties,
                                                                     MinHistory.HasDefaultTextRunProperties);
        }
    }
}
