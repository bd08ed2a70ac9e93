/*
 * Decides the rich text an object shows when it may be linked to text elsewhere, then forces the
 * first paragraph to the requested alignment. BindCommand updates ff by reference and returns
 * false when neither a link nor existing text yields anything. For drawings, linked text either
 * becomes a TxLink field with a new GUID through LongMinValue or replaces the first run of
 * existing text. ComputeHeader and MapAliases then rebuild only the first paragraph, and only when
 * its alignment differs.
 */
using FlexCel.Core;
using System;
using System.Globalization;

namespace FlexCel.XlsAdapter;

internal struct MvxStoreSetup
{
    internal static bool BindCommand(ExcelFile xls, TTextObjectData txLink, TObjectType eObjectType, bool bIsDrawing, TDrawingAlignment xAlignment, ref TDrawingRichString ff, ref int xLinkId)
    {
        if (bIsDrawing)
        {
            if (txLink is null && ff == null) //A shape may not be linked at all, and this is valid, so there is no need to raise an error or even add it in TxLinks.
                return false;
            if (txLink != null)
            {
                TDrawingRichString fmt = TDrawingRichString.FromRichString(txLink.TestUnmap(xls), xls, ff, xAlignment, false);
                // When ff has no first run, the linked text becomes a TxLink field. Otherwise ff's
                // first run is swapped for the link's first run, or for an empty default run if
                // the link has none.
                if (ff is null || ff.ParagraphCount < 1 || ff.Paragraph(0).TextRunCount < 1)
                {
                    ff = LongMinValue(fmt, ref xLinkId);
                }
                else
                {
                    if (fmt is null || fmt.ParagraphCount < 1 || fmt.Paragraph(0).TextRunCount < 1)
                        ff = ff.ReplaceParagraph(0, ff.Paragraph(0).ReplaceRun(0, default(TDrawingTextRun)));
                    else
                        ff = ff.ReplaceParagraph(0, ff.Paragraph(0).ReplaceRun(0, fmt.Paragraph(0).TextRun(0)));
                }
            }
        }
        else if (ff is null || eObjectType == TObjectType.Comment)//when importing comments ff will not be null but they will be handled in Comment class, not here
        {
            if (txLink is null)
                return false;
            // Here ff is rebuilt from the linked text alone. A non-null ff of any other object
            // type skips this step and is only aligned.
            TRichString drawRich = txLink.TestUnmap(xls);
            ff = TDrawingRichString.FromRichString(drawRich, xls, ff, xAlignment);
        }

        if (ff is null)
            return false;

        ff = ComputeHeader(ff, xAlignment);

        return true;
    }

 
    private static TDrawingRichString LongMinValue(TDrawingRichString tdrawingrichstring, ref int xLinkId)
    {
        string guid = ClearData(ref xLinkId);
        // Empty input yields one paragraph holding a field with empty text. Otherwise the first
        // run becomes a field that keeps that run's text and properties.
        if (tdrawingrichstring is null || tdrawingrichstring.ParagraphCount == 0 || tdrawingrichstring.Paragraph(0).TextRunCount == 0)
            return new TDrawingRichString(new TDrawingTextParagraph[] { new TDrawingTextParagraph(new TDrawingTextRun[] { TDrawingTextRun.CreateField("TxLink", guid, "", TDrawingTextProperties.Empty) }, TDrawingParagraphProperties.Empty, TDrawingTextProperties.Empty) });
        return tdrawingrichstring.ReplaceParagraph(0, tdrawingrichstring.Paragraph(0).ReplaceRun(0, TDrawingTextRun.CreateField("TxLink", guid, tdrawingrichstring.Paragraph(0).Runs[0].Text, tdrawingrichstring.Paragraph(0).Runs[0].TextProperties)));
    }


    private static string ClearData(ref int xLinkId)
    {
        Guid g = Guid.NewGuid();
        // Each call gives a fresh GUID in the braced "B" form: 32 hex digits in hyphenated groups.
        return g.ToString("B", CultureInfo.InvariantCulture);
    }

    private static TDrawingRichString ComputeHeader(TDrawingRichString ff, TDrawingAlignment xAlignment)
    {
        if (ff != null && ff.ParagraphCount > 0)
        {
            // A null alignment on the first paragraph also leaves ff untouched.
            if (ff.Paragraph(0).Properties.Algn == xAlignment || ff.Paragraph(0).Properties.Algn == null)
                return ff;

            TDrawingParagraphProperties p = MapAliases(ff.Paragraph(0).Properties, xAlignment);

            TDrawingTextParagraph[] newPar = new TDrawingTextParagraph[ff.ParagraphCount];
            // Copying starts at index 1 because slot 0 receives the rebuilt first paragraph below.
            for (int i = 1; i < newPar.Length; i++)
                newPar[i] = ff.Paragraph(i);

            newPar[0] = new TDrawingTextParagraph(ff.Paragraph(0).Runs, p, ff.Paragraph(0).EndParagraphProperties, ff.Paragraph(0).UnknownXml);

            return new TDrawingRichString(newPar);
        }
        return ff;
    }

    private static TDrawingParagraphProperties MapAliases(TDrawingParagraphProperties p, TDrawingAlignment xAlignment)
    {
        // Every argument is copied from p except the alignment, which xAlignment replaces.
        return new TDrawingParagraphProperties
            (
                p.MarL,
                p.MarR,
                p.Lvl,
                p.Indent,
                xAlignment,
                p.DefTabSz,
                p.Rtl,
                p.EaLnBrk,
                p.FontAlgn,
                p.LatinLnBrk,
                p.HangingPunct,
                p.DefaultTextRunProperties,
                p.HasDefaultTextRunProperties
            );
    }
}
