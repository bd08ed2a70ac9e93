/*
 * Static helpers that build or update a TDrawingRichString from a CombinerFunc and then apply a
 * paragraph alignment. HandleCancel picks the path, and FindOne wraps the first run in a TxLink
 * field with a fresh GUID id. JsonInputIs, with RoundToOdd, rewrites only the first paragraph's
 * alignment.
 */
using System;
using System.Globalization;
using FlexCel.Core;
using FlexCel.XlsAdapter;

namespace FlexCel.XlsAdapter
{
    struct HtmlParser
    {
        

        internal static bool HandleCancel(ExcelFile YieldToken, CombinerFunc ClassOrder, TObjectType SubCategory, bool CurrentTokens, TDrawingAlignment IndexFilePath, ref TDrawingRichString Values3, ref int HasSymbols)
        {
            // With CurrentTokens set, existing text keeps its formatting and only its first run is
            // replaced from ClassOrder. The method returns false when both inputs are null.
            if (CurrentTokens)
            {
                if (ClassOrder == null && Values3 == null) return false;
                if (ClassOrder != null)
                {
                    TDrawingRichString LockedAmount = TDrawingRichString.FromRichString(ClassOrder.ParseLineRange(YieldToken), YieldToken, Values3, IndexFilePath, false);

                    // An existing string with no paragraph or no first run gets a new TxLink field
                    // instead.
                    if (Values3 == null || Values3.ParagraphCount < 1 || Values3.Paragraph(0).TextRunCount < 1)
                    {
                        Values3 = FindOne(LockedAmount, ref HasSymbols);
                    }
                    else
                    {
                        // If the parsed text is empty, the first run becomes a blank
                        // TDrawingTextRun, so the old first run is cleared rather than kept.
                        if (LockedAmount == null || LockedAmount.ParagraphCount == 0 || LockedAmount.Paragraph(0).TextRunCount == 0) Values3 = Values3.ReplaceParagraph(0, Values3.Paragraph(0).ReplaceRun(0, new TDrawingTextRun()));
                        else Values3 = Values3.ReplaceParagraph(0, Values3.Paragraph(0).ReplaceRun(0, LockedAmount.Paragraph(0).TextRun(0)));
                    }
                }
            }
            else
            {
                // Without CurrentTokens, existing text is kept unless it is null or the object is
                // a Comment; a Comment is rebuilt from ClassOrder.
                if (Values3 == null || SubCategory == TObjectType.Comment)
                {
                    if (ClassOrder == null) return false;
                    TRichString NextI = ClassOrder.ParseLineRange(YieldToken);
                    Values3 = TDrawingRichString.FromRichString(NextI, YieldToken, Values3, IndexFilePath);
                }
            }
            // A null ClassOrder on the CurrentTokens path keeps the old text, which is still
            // realigned below.
            if (Values3 == null) return false;

            Values3 = JsonInputIs(Values3, IndexFilePath);
            return true;
        }

        private static TDrawingRichString FindOne(TDrawingRichString TypeLoadHelper, ref int TabIndex)
        {
            string A0B00A = EmitCall(ref TabIndex);
            // An empty source gives one paragraph holding only the field with empty text.
            // Otherwise the field takes the old first run's text and properties.
            if (TypeLoadHelper == null || TypeLoadHelper.ParagraphCount == 0 || TypeLoadHelper.Paragraph(0).TextRunCount == 0)
            {
                return new TDrawingRichString(new[] { new TDrawingTextParagraph(new[] { TDrawingTextRun.CreateField("TxLink", A0B00A, "", TDrawingTextProperties.Empty) }, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty) });
            }

            return TypeLoadHelper.ReplaceParagraph(0, TypeLoadHelper.Paragraph(0).ReplaceRun(0, TDrawingTextRun.CreateField("TxLink", A0B00A, TypeLoadHelper.Paragraph(0).Runs[0].Text, TypeLoadHelper.Paragraph(0).Runs[0].TextProperties)));
        }

        /// <summary>
        /// Format "B" gives the GUID in braces, and each call yields a new id.
        /// </summary>
        private static string EmitCall(ref int InReceive) { return Guid.NewGuid().ToString("B", CultureInfo.InvariantCulture); }

        private static TDrawingRichString JsonInputIs(TDrawingRichString ReadMore, TDrawingAlignment ArchiveEvery)
        {
            // Rebuilds only when the first paragraph has an alignment that differs from the
            // target. A null alignment or a match returns the input unchanged.
            if (ReadMore != null && ReadMore.ParagraphCount > 0 && ReadMore.Paragraph(0).Properties.Algn != ArchiveEvery && ReadMore.Paragraph(0).Properties.Algn != null)
            {
                TDrawingParagraphProperties IsLeft = RoundToOdd(ReadMore.Paragraph(0).Properties, ArchiveEvery);
                TDrawingTextParagraph[] Counter5 = new TDrawingTextParagraph[ReadMore.ParagraphCount];
                // The loop starts at 1 because slot 0 is filled below with the rebuilt first
                // paragraph.
                for (int SECONDS = 1; SECONDS < Counter5.Length; SECONDS++)
                {
                    Counter5[SECONDS] = ReadMore.Paragraph(SECONDS);
                }

                Counter5[0] = new TDrawingTextParagraph(ReadMore.Paragraph(0).Runs, IsLeft, ReadMore.Paragraph(0).EndParagraphProperties, ReadMore.Paragraph(0).UnknownXml);
                return new TDrawingRichString(Counter5);
            }

            return ReadMore;
        }

        private static TDrawingParagraphProperties RoundToOdd(TDrawingParagraphProperties NextMarker, TDrawingAlignment OAuthConsumers)
        {
            // Copies every property and changes only the alignment.
            return new TDrawingParagraphProperties(NextMarker.MarL, NextMarker.MarR, NextMarker.Lvl, NextMarker.Indent, OAuthConsumers, NextMarker.DefTabSz, NextMarker.Rtl, NextMarker.EaLnBrk, NextMarker.FontAlgn, NextMarker.LatinLnBrk, NextMarker.HangingPunct, NextMarker.DefaultTextRunProperties, NextMarker.HasDefaultTextRunProperties);
        }
    }
}
