/*
 * Base for an item that keeps a filtered set of attributes read from a source and a list of child
 * items, then writes both through a DotChildA. AddPolygons must run before WriteVariables, because
 * without stored attributes nothing is written at all. The range methods pass each edit on to
 * every non-null child in list order.
 */
using FlexCel.Core;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace FlexCel.XlsAdapter
{
	internal abstract class ResetPassword<T> where T: EnumerableEx
    {
        #region Variables
        /// <summary>
        /// Extra attributes to write.
        /// </summary>
        private FrameRelSym[] RawString;

        /// <summary>
        /// Child items.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays", Justification = "This is a fast performance internal collection.")]
        protected List<T> Alteration;

        /// <summary>
        /// Value written as the cacheId attribute in place of any cacheId value read from the
        /// source.
        /// </summary>
        internal abstract long SortFly{get; }
        #endregion

        #region Methods
        /// <summary>
        /// Creates a new instance of the <see cref="ResetPassword{T}"/> class.
        /// </summary>
        protected ResetPassword()
        {
            Alteration = new List<T>();
        }


        /// <summary>
        /// Replaces RawString with the source's attributes minus id, invalid, refreshOnLoad and
        /// upgradeOnRefresh, so those names are never repeated from the source; when ReserveLeft is
        /// set, an invalid="true" entry is placed first.
        /// </summary>
        protected void AddPolygons(TrieUriRouter Constraints, bool ReserveLeft)
        {
            List<FrameRelSym> Config = new List<FrameRelSym>();
            if (ReserveLeft) Config.Add(new FrameRelSym(string.Empty, "invalid", "true", string.Empty));

            FrameRelSym[] ConfigArray = Constraints.TestSerializer();
            foreach (FrameRelSym r in ConfigArray)
            {
                if (r.StartsWith != "id" && r.StartsWith != "invalid" && r.StartsWith != "refreshOnLoad" && r.StartsWith != "upgradeOnRefresh") Config.Add(r);
            }

            RawString = Config.ToArray();
        }


        /// <summary>
        /// Writes the stored attributes and the child items.
        /// </summary>
        internal void WriteVariables(DotChildA SecondVoice, string IfFlush, bool CutHoles)
        {

            // Returns without writing anything, not even the TryGetHistory call, until AddPolygons
            // has filled RawString.
            if (RawString == null) return;


            SecondVoice.TryGetHistory(IfFlush, true);

            foreach (FrameRelSym r in RawString) 
            {
                // Namespace declaration attributes are skipped.
                if (r.OriginalPath != "http://www.w3.org/2000/xmlns/") 
                {
                    // cacheId is always taken from SortFly, whatever value was read.
                    if (r.StartsWith == "cacheId")
                    {
                        SecondVoice.TransformNode("cacheId", SortFly);
                    }
                    else
                    {
                        SecondVoice.ParseIndexer(r.BaseTp, r.OriginalPath, r.StartsWith, r.DesiredLength);
                    }
                }
            }

            // These two flags are written only when CutHoles is set, since AddPolygons drops any
            // copies read from the source.
            if (CutHoles)
            {
                SecondVoice.TryFinally("refreshOnLoad", true);
                SecondVoice.TryFinally("upgradeOnRefresh", true);
            }
 
            // Children write themselves after the attributes, in list order, before the final
            // MovePointLeft call.
            foreach (T Instructions in Alteration)
            {
                EnumerableEx Locks = Instructions;
                Locks.AddPartCommand(SecondVoice);
            }
            
            SecondVoice.MovePointLeft();
        }


        /// <summary>
        /// Removes apropiate cell formatting.
        /// </summary>
        /// <param name="ErrorToThrow">Range where current format is applied.</param>
        internal void GetCsrfToken(TXlsCellRange ErrorToThrow, int TerminationBlockIndex, int PossibleSkipReasons, ErrorContext PreferredIndexes)
        {
            // Null entries in Alteration are skipped here and in CollectNodes.
            for (int t = 0; t < Alteration.Count; t++) 
            {
                T Instructions = Alteration[t];
                if (Instructions != null) Instructions.TryEvaluateIf(ErrorToThrow, TerminationBlockIndex, PossibleSkipReasons, PreferredIndexes);
            }
        }

        /// <summary>
        /// Moves a range columns and rows.
        /// </summary>
        /// <param name="OutgoingContent">Colunms and rows that moved.</param>
        internal void CollectNodes(int IsVerticalBracket, int KeysAsRegex, CsvColumn OutgoingContent)
        {
            for (int t = 0; t < Alteration.Count; t++) 
            {
                T Instructions = Alteration[t];
                if (Instructions != null) Instructions.Test0x0(IsVerticalBracket, KeysAsRegex, OutgoingContent);
            }
        }


        #endregion
	}
}
