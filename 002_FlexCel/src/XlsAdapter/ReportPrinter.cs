using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// Per-object settings including hyperlinks, anchor and font.
    /// </summary>
    internal class ReportPrinter
    {
        internal bool Flag1;
        internal bool Flag2;
        internal string Text1;
        internal bool Flag3;
        internal bool Flag4;
        internal string Text2;
        internal TDrawingHyperlink Hyperlink;
        internal TDrawingHyperlink SecondHyperlink;
        internal string Text3;
        internal bool Flag5;
        internal string Text4;
        internal string Text5;
        internal long Id;
        internal TClientAnchor Anchor;
        internal TShapeFont Font;


        #region Members
        /// <summary>
        /// MemberwiseClone shares strings and flags; hyperlinks, anchor and font are copied so
        /// edits on the copy stay local.
        /// </summary>
        internal ReportPrinter OnNormalize()
        {
            ReportPrinter a = (ReportPrinter)MemberwiseClone();
            // Each reference field is optional; a null one stays null in the copy.
            if (Hyperlink != null) a.Hyperlink = Hyperlink.PreCompute();
            if (SecondHyperlink != null) a.SecondHyperlink = SecondHyperlink.PreCompute();
            if (Anchor != null) a.Anchor = (TClientAnchor)Anchor.Clone();
            if (Font != null) a.Font = Font.Clone();
            return a;
        }
        #endregion Members
    }
}
