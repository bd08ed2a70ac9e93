/*
 * Holds one grouping node's row index, its sheet kind, an optional LeafNestType and a list of
 * child states, and emits structure tags for them. OnLeaveScript first lets the LeafNestType write
 * its own tags, then adds this node's tag. That tag's children are the LeafNestType's table
 * numbers followed by each child's number range. Children must be added through CanMatch before
 * OnLeaveScript, because CreateCommand reads the list while the tag is written.
 */
using System.Collections.Generic;
using FlexCel.Core;

namespace FlexCel.Pdf
{
    /// <summary>
    /// Class that stores a Row Grouping node and all its descendants.
    /// </summary>
    internal class GotoCase
    {
        public readonly int TypeResolver;
        public List<VNodeState> StartedDialog = new List<VNodeState>();
        private readonly LeafNestType DataCrc;
        private readonly TSheetType DoWhile;

        internal GotoCase(int aRow, int aFirstRow, int aFirstCol, int aLastCol, int aLastRow, bool showDetails, TSheetType aCommandSuffix)
        {
            TypeResolver = aRow;
            DoWhile = aCommandSuffix;

            // A first row of zero or below creates no LeafNestType and leaves DataCrc null, which
            // the later members check.
            if (aFirstRow > 0)
            {
                DataCrc = new LeafNestType(aFirstRow, aFirstCol, aLastCol, aLastRow, showDetails);
            }
        }

        internal void CanMatch(VNodeState aPrevChild)
        {
            StartedDialog.Add(aPrevChild);
        }

        internal void OnLeaveScript(int aObjNum, IPdfTagger aPdfTagger)
        {
            if (DataCrc != null)
            {
                DataCrc.GetSpan(TypeResolver, aPdfTagger);
            }
            aPdfTagger.AddStructTag(TypeResolver, aObjNum, CreateCommand(), SetGamma(), null);
        }

        private string SetGamma()
        {
            // Any sheet kind other than Chart, Dialog or Macro is written with the worksheet role.
            switch (DoWhile)
            {
                case TSheetType.Chart:
                    return "Chartsheet";
                case TSheetType.Dialog:
                    return "Dialogsheet";
                case TSheetType.Macro:
                    return "Macrosheet";
                case TSheetType.Other:
                default:
                    return "Worksheet";
            }
        }

        /// <summary>
        /// Yields ILanguage consecutive numbers from UnprotectThunk, then RetryPolicies consecutive
        /// numbers from each child's Descendants. For example, UnprotectThunk 10, ILanguage 2 and
        /// one child at 40 with count 3 yield 10, 11, 40, 41, 42.
        /// </summary>
        private IEnumerable<int> CreateCommand()
        {
            if (DataCrc != null)
            {
                for (int i = 0; i < DataCrc.ILanguage; i++)
                {
                    yield return DataCrc.UnprotectThunk + i;
                }
            }

            for (int i = 0; i < StartedDialog.Count; i++)
            {
                for (int k = 0; k < StartedDialog[i].RetryPolicies; k++)
                {
                    yield return StartedDialog[i].Descendants + k;
                }
            }
        }

        internal int GetProperty()
        {
            // Throws NullReferenceException when the node has no LeafNestType, so check
            // ShowMinimized first.
            return DataCrc.LargerSize;
        }


        internal void DoResolveName(int aObjNum, int aMemberImg, int aDuplicatedImg)
        {
            // A zero third argument is ignored, as is any call on a node without a LeafNestType.
            if (aDuplicatedImg == 0 || DataCrc == null)
            {
                return;
            }
            DataCrc.IsWindow(aObjNum, aMemberImg, aDuplicatedImg);
        }

        public bool ShowMinimized
        {
            get { return DataCrc != null; }
        }
    }
}
