/*
 * Holds the working state of one label: a rectangle wrapped in CodeAction, the TDataLabel, a
 * number, a flag and line options, plus further layout fields. CollectTitle produces the copies
 * that JsonPosition uses when it gives group default labels to a specific series.
 */
using FlexCel.Core;

namespace FlexCel.Render
{
    internal class ReadProcessor
    {
        internal CodeAction UnsafeScope;
        internal TDataLabel VirtualMethod;
        internal double OriginName;
        internal bool PtMinTrackSize;
        [Borrower]internal ChartLineOptions InternalIpJson;
        internal Customer EndColumnKey;
        internal UpdateHelper Lifetime;
        internal double KeyName;
        internal double FixedYear;
        internal TPointF FakeDnsIpsJson;
        internal TUIRectangle DockBarLeft;
        internal bool IoDispatcher;
        internal int LabelInputHist;
        [Borrower] internal UserCast StaticField;
        [Borrower] internal UserCast Remove;
        internal JoinClause HandleSize;

        internal ReadProcessor(TUIRectangle ItemBox, TDataLabel SpaFacial, double IsLifted, bool IsInValidState, ChartLineOptions TypeOfParsing)
        {
            // Both CodeAction flags start false through its one-argument constructor.
            UnsafeScope = new CodeAction(ItemBox);
            VirtualMethod = SpaFacial;
            OriginName = IsLifted;
            EndColumnKey = Customer.LastLineStart;
            Lifetime = UpdateHelper.InvalidMarker;
            PtMinTrackSize = IsInValidState;
            InternalIpJson = TypeOfParsing;
        }

        /// <summary>
        /// MemberwiseClone copies value fields and shares references. The label, line options and
        /// HandleSize are then replaced by copies, so they are separate objects from the source's.
        /// StaticField, Remove and the other reference fields remain shared with the source.
        /// </summary>
        public ReadProcessor CollectTitle()
        {
            ReadProcessor clone = (ReadProcessor)MemberwiseClone();
            if (VirtualMethod != null)
                clone.VirtualMethod = (TDataLabel)VirtualMethod.Clone();
            if (InternalIpJson != null)
                clone.InternalIpJson = (ChartLineOptions)InternalIpJson.Clone();
            if (HandleSize != null)
                clone.HandleSize = HandleSize.CheckModifier();
            return clone;
        }
    }
}
