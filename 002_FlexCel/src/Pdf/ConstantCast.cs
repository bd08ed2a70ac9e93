/*
 * Models one sheet's structure element in a tagged PDF. InnerIndent is the sheet element's own
 * object id. A positive table count creates a MiniNode for the table and row elements, and
 * HasBeenSet collects runs of child ids added through EnsureBuffers. SetCaretPos writes the tables
 * and rows first, then the sheet element, whose role comes from the sheet type.
 */
using FlexCel.Core;
using System.Collections.Generic;

namespace FlexCel.Pdf
{
    internal class ConstantCast
    {
        public readonly int InnerIndent;
        public List<TObjectIdRun> HasBeenSet = new List<TObjectIdRun>();
        private readonly MiniNode SpecOpts = null;
        private readonly TSheetType LocalRaw;

        internal ConstantCast(int CurrentExtents, int DeletedSize, int IsUnknownBang, int UseRegexText, int IncludeFiles, bool KnownTypes, TSheetType Counter)
        {
            InnerIndent = CurrentExtents;
            LocalRaw = Counter;
            // A table count of zero or less leaves SpecOpts null, so Permanant is false and
            // GetFakePeoples does nothing.
            if (DeletedSize > 0) SpecOpts = new MiniNode(DeletedSize, IsUnknownBang, UseRegexText, IncludeFiles, KnownTypes);
        }

        internal void SetCaretPos(int BeforeMap, IPdfTagger EventFilter)
        {
            if (SpecOpts != null) SpecOpts.GetStoryboard(InnerIndent, EventFilter);
            // BeforeMap is the sheet element's parent; the table elements written just before use
            // InnerIndent as their parent.
            EventFilter.AddStructTag(InnerIndent, BeforeMap, GetKids(), MatchIndexer(), null);
        }

        private string MatchIndexer()
        {
            switch (LocalRaw)
            {
                case TSheetType.Chart:
                    return @"Chartsheet";
                case TSheetType.Dialog:
                    return "Dialogsheet";
                case TSheetType.Macro:
                    return "Macrosheet";

                default:
                    return "Worksheet";
            }
        }

        /// <summary>
        /// Yields table ids first, then every run in insertion order; tables at 10 and 11 plus a
        /// run (20, 3) give 10, 11, 20, 21, 22.
        /// </summary>
        private IEnumerable<int> GetKids()
        {
            int i;
            if (SpecOpts != null)
            {
                for (i = 0; i < SpecOpts.IsRemote; i++)
                {
                    yield return SpecOpts.DecimalCtorInt + i;
                }
            }

            for (i = 0; i < HasBeenSet.Count; i++)
            {
                for (int k = 0; k < HasBeenSet[i].ErrorCount; k++)
                {
                    yield return HasBeenSet[i].INTEGER + k;
                }
            }
        }
 
        /// <summary>
        /// Gives the first row element id; it needs SpecOpts, so callers check Permanant first.
        /// </summary>
        internal int DelayBind()
        {
            return SpecOpts.SatFactor;
        }

        internal void GetFakePeoples(int Negotiate, int RequestLimit, int DbProvider)
        {
            // Rows with no cells and sheets without a table are skipped.
            if (DbProvider == 0 || SpecOpts == null) return;
            SpecOpts.TestCStringId(Negotiate, RequestLimit, DbProvider);
        }

        public bool Permanant
        {
            get
            {
                return SpecOpts != null;
            }
        }

		internal void EnsureBuffers(TObjectIdRun HasResources)
		{
			HasBeenSet.Add(HasResources);
		}
    }

}
