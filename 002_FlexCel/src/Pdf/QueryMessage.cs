/*
 * Writes one page object: its type, parent and contents references, a MediaBox built from the
 * paper size, annotations when there are any, whatever page.BeforeStop adds, and StructParents
 * when it is set.
 */
namespace FlexCel.Pdf
{
    internal static class QueryMessage
    {
        #region Static Methods
        internal static void InvokeMethod(AbstractParser pw, int parent, WhereChildA page, Lifted links, LayerActions objStm, int scaleX, int scaleY, ref int stackLength)
        {
            Refund.EndBreakLease(objStm, pw, page.OnceProp);
            NamingStyle.GetPort(pw);
            NamingStyle.GetBlobStorage(pw, TPdfToken.TypeName, TPdfToken.PageName);
            NamingStyle.WriteName(pw, TPdfToken.ParentName, Refund.Selector(parent));
            NamingStyle.WriteName(pw, TPdfToken.ContentsName, Refund.Selector(page.Array0.SystemFilename));
            // Each size is scaled by 72/100 with the origin at 0 0; for example, width 850 and
            // height 1100 give a box of 612 by 792.
            NamingStyle.WriteName(
                pw, 
                TPdfToken.MediaBoxName, 
                CommandBinder.GetAccessToken(TPdfToken.OpenArray) 
                + "0 0 "
                + PInvoke.SplitValues(page.Array0.StateStack.Width * 72d / 100d) 
                + " "
                + PInvoke.SplitValues(page.Array0.StateStack.Height * 72d / 100d) 
                + CommandBinder.GetAccessToken(TPdfToken.CloseArray));
            


            // Annots is written only when GetScopeUri reports annotations for these links and
            // scales.
            if (page.BindingParser.GetScopeUri(links, scaleX, scaleY))
                NamingStyle.WriteName(pw, TPdfToken.AnnotsName, page.BindingParser.CreateClassMap(pw, objStm, links, scaleX, scaleY));

            page.BeforeStop.AddPolicies(pw, objStm, ref stackLength);

            // The default of -1 means no StructParents entry is written.
            if (page.Handler1Mock >= 0)
                NamingStyle.CreateTypeface(pw, TPdfToken.StructParentsName, page.Handler1Mock);

            NamingStyle.AddParameter(pw);

            Refund.SpeedTest(pw);
        }

        #endregion
    }
}
