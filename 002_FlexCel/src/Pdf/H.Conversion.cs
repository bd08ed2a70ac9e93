/*
 * Writes the dictionary object for one page. The page's Type, Parent, Contents and MediaBox
 * entries are always written. Annots, StructParents and Tabs are written only when their
 * conditions hold. The page's resource data is written through its FakePosition, sharing a counter
 * with the caller so numbering carries on across pages.
 */
using System;
using System.Text;
using FlexCel.Core;
using System.IO;
using FlexCel.Render;
using FlexCel.Pdf;

namespace FlexCel.Pdf
{
    internal static class Planerator
    {
        internal static void DoSwitch(SecondChrome writer, int parentId, CopyInput page, TileData fieldData, PopType xref, int pageIndex, int pageCount, ref int resourceCounter)
        {
			{
				BodyExpr.ErrorMessage4(xref, writer, page.r54a83f793c6c4a02bb9937f0c0dace61);
				NLogApiMerger.GetTokenSecret(writer);

				NLogApiMerger.HandleCreated(writer, TPdfToken.TypeName, TPdfToken.PageName);
				NLogApiMerger.Intercept(writer, TPdfToken.ParentName, BodyExpr.NameContains(parentId));
				NLogApiMerger.Intercept(writer, TPdfToken.ContentsName, BodyExpr.NameContains(page.CacheResolver.ColumnExtract));

				// The MediaBox scales the stored paper width and height by 72/100, so a width of
				// 850 and a height of 1100 give a box of 0 0 612 792.
				string s = TPdfTokens.GetString(TPdfToken.OpenArray) + "0 0 " + PdfConvert.CoordToString(page.CacheResolver.MetaWriteRoles.Width * 72.0 / 100.0) + " " + PdfConvert.CoordToString(page.CacheResolver.MetaWriteRoles.Height * 72.0 / 100.0) + TPdfTokens.GetString(TPdfToken.CloseArray);

				NLogApiMerger.Intercept(writer, TPdfToken.MediaBoxName, s);
				// The Annots entry is written only when the page's annotation list reports entries
				// for this page index and count.
				if (page.UsedNonces.UnmapSimple(fieldData, pageIndex, pageCount))
				{
					NLogApiMerger.Intercept(writer, TPdfToken.AnnotsName, page.UsedNonces.SetIndexerTest(writer, xref, fieldData, pageIndex, pageCount));
				}

                // The counter is passed by ref, so whatever this page consumes is seen by the next
                // page's call.
                page.FakePosition.ExtractOrderBy(writer, xref, ref resourceCounter);

                // A negative value means no StructParents index was assigned to this page.
                if (page.TxtUsername >= 0)
					NLogApiMerger.SetEnd(writer, TPdfToken.StructParentsName, page.TxtUsername);

				// The Tabs entry /S is added only when the writer's Dissoc value is nonzero.
				if (writer.Dissoc != 0)
					NLogApiMerger.Intercept(writer, TPdfToken.TabsName, "/S");

                NLogApiMerger.AddFieldLayout(writer);

                BodyExpr.SetUnchecked(writer);
			}
        }
    }

}
