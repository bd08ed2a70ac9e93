/*
 * Carries the settings of a drawing object: flags, texts, two hyperlinks, an anchor, a theme font
 * and a long value. OnNormalize starts with MemberwiseClone, so strings and value fields come from
 * that shallow copy. It then replaces the hyperlink, anchor and font references with clones where
 * they are not null.
 */
using FlexCel.Core;

namespace FlexCel.XlsAdapter
{
    internal class ReportPrinter
    {
        internal bool FHidden;
        internal bool Lock;
        internal string AltText;
        internal bool Print;
        internal bool Published;
        internal string Macro;
        internal TDrawingHyperlink SourceStep;
        internal TDrawingHyperlink NullResult;
        internal string ShapeName;
        internal bool LockAspectRatio;
        internal string Title;
        internal string Invariant;
        internal long StaticFields;
        internal TClientAnchor Anchor;
        internal TShapeFont ShapeThemeFont;


        #region Members
        internal ReportPrinter OnNormalize()
        {
            ReportPrinter a = (ReportPrinter)MemberwiseClone();
            // Each null check leaves a missing reference as the null that MemberwiseClone already
            // copied, so nothing is cloned for it.
            if (SourceStep != null) a.SourceStep = TDrawingHyperlink.CloneLink(SourceStep);
            if (NullResult != null) a.NullResult = TDrawingHyperlink.CloneLink(NullResult);
            if (Anchor != null) a.Anchor = (TClientAnchor)Anchor.Clone();
            if (ShapeThemeFont != null) a.ShapeThemeFont = (TShapeFont)ShapeThemeFont.Clone();
            return a;
        }
        #endregion Members
    }
}
