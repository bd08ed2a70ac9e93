/*
 * Writes the PDF page dictionary for the current page. It writes Type /Page, a Parent reference
 * built from kidsNo, and a Contents reference and MediaBox taken from the page's CurrentMethod. It
 * then adds optional annotations, the entries written by TransEnd, and StructParents when set, and
 * closes the dictionary.
 */
using FlexCel.Core;

namespace FlexCel.Pdf
{
    internal static class ExistsCommand
    {
        internal static void ToInt64(GoogleClient hdr, int kidsNo, PopType curPage, FacebookIdName objectSupport, FailFastLogger xref, 
            int pageIndex, int pageCount, ref int ToolBar)
        {
            PersonForXml.Base64Encode(xref, hdr, curPage.NickNames);
            QueryBlock.KillCursor(hdr);
            QueryBlock.CalcMD5(hdr, TPdfToken.TypeName, TPdfToken.PageName);
            QueryBlock.TestPullQuery(hdr, TPdfToken.ParentName, PersonForXml.MapAliases(kidsNo));
            QueryBlock.TestPullQuery(hdr, TPdfToken.ContentsName, PersonForXml.MapAliases(curPage.CurrentMethod.VOLATILE));
            // The MediaBox runs from the origin to the scaled width and height; the factor 72/100
            // turns a dimension of 850 into 612.
            QueryBlock.TestPullQuery(hdr, TPdfToken.MediaBoxName, Subscriptions.FixupElement( TPdfToken.OpenArray) + "0 0 " +
                StepDefinition.IsAjaxRequest(curPage.CurrentMethod.Certificate.Width * 72.0 / 100.0) + " " +
                StepDefinition.IsAjaxRequest(curPage.CurrentMethod.Certificate.Height * 72.0/100.0) + 
                Subscriptions.FixupElement(TPdfToken.CloseArray));

            // The Annots entry is written only when VarType reports annotations for this page
            // index and count.
            if (curPage.VarType.IsType(objectSupport, pageIndex, pageCount))
            {
                QueryBlock.TestPullQuery(hdr, TPdfToken.AnnotsName, curPage.VarType.CreateValue(hdr, xref, objectSupport, pageIndex, pageCount));
            }
            // ToolBar is passed by reference so the call can update the caller's counter.
            curPage.TransEnd.CountSnapshot(hdr, xref, ref ToolBar);

            // A negative Declarators value means the page gets no StructParents entry.
            if (curPage.Declarators >= 0)
            {
                QueryBlock.AddOnce(hdr, TPdfToken.StructParentsName, curPage.Declarators);
            }
            QueryBlock.AddPart(hdr);
            PersonForXml.IsOverridden(hdr);

        }

    }
}
