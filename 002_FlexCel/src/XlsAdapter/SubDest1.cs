/*
 * Holds the settings of one drawing object, with a copy method that gives the copy its own
 * hyperlink, anchor and font objects.
 */
using FlexCel.Core;
using FlexCel.Render;

namespace FlexCel.XlsAdapter
{
    internal class SubDest1
    {
        internal bool CurveR;
        internal bool WrittenPos;
        internal string PrefixElement;
        internal bool InstanceFields;
        internal bool CaptureRaw;
        internal string YOrigin;
        internal TDrawingHyperlink Requests = null;
        internal TDrawingHyperlink RequestStream = null;
        internal string ActionRunner;
        internal bool CurrentPos;
        internal string StickyVisible;
        internal string LayoutText;
        internal long Parmcount;
        internal TClientAnchor RuleType = null;
        internal TShapeFont MdAssem = null;

        internal SubDest1 RandomShuffle()
        {
            // MemberwiseClone copies the value fields and string references. The four object
            // fields are then replaced with the results of LoadResource or Clone when set, and
            // null fields stay null.
            SubDest1 SourceManiPedi = (SubDest1)MemberwiseClone();
            if (Requests != null) SourceManiPedi.Requests = Requests.LoadResource();
            if (RequestStream != null) SourceManiPedi.RequestStream = RequestStream.LoadResource();
            if (RuleType != null) SourceManiPedi.RuleType = (TClientAnchor)RuleType.Clone();
            if (MdAssem != null) SourceManiPedi.MdAssem = MdAssem.Clone();

            return SourceManiPedi;
        }
    }
}
