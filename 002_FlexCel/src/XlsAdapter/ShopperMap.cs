/*
 * Holds a list of ToolBoxWidget nodes and fans operations out over it. AddDefinition, ContainsItem
 * and OnPaste each walk the list in index order. They pass their arguments unchanged to
 * TestMatches, AsDictionary and GetSplitValues on every non-null node, and each node forwards them
 * on to its own child elements.
 */
using System.Collections.Generic;

namespace FlexCel.XlsAdapter
{
    internal class ShopperMap<K, T> 
        where K: UriElement
        where T: ToolBoxWidget<K>
    {
        private List<T> SpecialOpCode;
        internal ShopperMap()
        {
            SpecialOpCode = new List<T>();
        }

        /// <summary>
        /// Returns the live list rather than a copy, so items a caller adds or removes change what
        /// the forwarding loops visit.
        /// </summary>
        internal List<T> MatchCaseText { get { return SpecialOpCode; } }

        internal void AddDefinition(FlexCel.Core.TXlsCellRange Configs, int HasStackTrace, int SampleSize, UnfocusEffect RefireCount)
        {
            for (int Col = 0; Col < MatchCaseText.Count; Col++)
            {
                T Link = MatchCaseText[Col];
                // Null slots are allowed in the list and are skipped.
                if (Link != null) Link.TestMatches(Configs, HasStackTrace, SampleSize, RefireCount);
            }
        }

        internal void ContainsItem(FlexCel.Core.TXlsCellRange FieldHandle, int OptionName, int Political, UnfocusEffect IsEmptyElement)
        {
            for (int Col = 0; Col < MatchCaseText.Count; Col++)
            {
                T Link = MatchCaseText[Col];
                if (Link != null) Link.AsDictionary(FieldHandle, OptionName, Political, IsEmptyElement);
            }

        }

        internal virtual void HeaderValueFor(ShopperMap<K, T> OldNode, ReadIndexStats IsSized)
        {
            for (int Col = 0; Col < SpecialOpCode.Count; Col++)
            {
            }
        }

        internal void OnPaste(int Calendarname, int HandlerName, CorSymVarFlag PointerAddress)
        {
            for (int Col = 0; Col < MatchCaseText.Count; Col++)
            {
                T Link = MatchCaseText[Col];
                if (Link != null) Link.GetSplitValues(Calendarname, HandlerName, PointerAddress);
            }

        }
    }
}
